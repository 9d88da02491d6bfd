/*
 * Drives the menu pages end to end through GameHost. Each test launches on a fresh save, usually
 * with a prefs setup applied before a relaunch, clicks UI objects by their hierarchy paths and
 * runs frames. It then checks both the live GameData values and what the save holds, which is why
 * gems are read as GameData.GameToken and as Token. host.Log gathers the game's lines and is
 * cleared before a step whose lines are counted, and the mail tests wait with RunUntil because the
 * server answers over HTTP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    const string Settings = "UIRoot/UIGameStart/Anchors_Up/Button_Animation/ButtonFrame/Button_Settings";
    /// <summary>
    /// Prefixes end in a slash so a child name is appended directly; Skin names the cloned skin
    /// cards and is followed by "[i]" for the card at position i.
    /// </summary>
    const string S = "UIRoot/UIGameSetting/";
    const string E = "UIRoot/UIGameEmail/";
    const string Skin = "UIRoot/UIGameSkin/ScrollView/Content/Skin(Clone)";
    const string Daily = "UIRoot/UIGameDailyReward/";

    /// <summary>
    /// Local midnight days back, formatted with the current culture that GameHost sets to de-DE;
    /// the sign-in test expects the game to store today's date in this same text form.
    /// </summary>
    static string DaysAgo(int days) => DateTime.Now.Date.AddDays(-days).ToString();
    /// <summary>
    /// The gem count as saved; asserting it next to GameData.GameToken catches a change that is
    /// shown but never written.
    /// </summary>
    static int Token => GameHost.Prefs.GetIntData("PlayerToken");

    /// <summary>The start page alone (the daily reward and challenge pages that open with it closed).</summary>
    static void Home()
    {
        UIManager.Instance.ClosePage<UIGameChallenge>();
        UIManager.Instance.ClosePage<UIGameDailyReward>();
    }

    /// <summary>A host whose mail server does not write into Log (it writes from its own thread while tests read Log).</summary>
    static int DaysMarked() => Enumerable.Range(0, 7).Count(i => GameHost.Active(Daily + "Content/Child" + i + "/Static_Image"));

    [Fact]
    public void DailyRewardOpensOnANewDayAndGetAddsTheDaysGemsOnce()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        // A fresh played save has no sign-in record, so the page opens on day 1 with no earlier
        // day marked.
        host.Run(1f);
        Assert.True(GameHost.Shown<UIGameDailyReward>());
        Assert.Equal(0, DaysMarked());
        Assert.Equal("x30", host.Text(Daily + "Content/Child6/Text_Num"));
        GameObject get = host.Find(Daily + "Button_Get");
        host.Click(Daily + "Button_Get");
        // The taken reward's button can no longer be clicked, which keeps the day's gems from
        // being added twice.
        Assert.False(Player.Click(get));
        host.Run(1f);
        // 25 is the 20 gems a new save starts with plus the 5 of day 1.
        Assert.Equal(25, GameData.GameToken);
        Assert.Equal(25, Token);
        Assert.Equal(1, DaysMarked());
        Assert.True(GameHost.Active(Daily + "Image_Geted"));
    }

    /// <summary>
    /// Each row saves a sign-in daysAgo days back with lastDay as the last day taken, and names the
    /// day the page should offer, 0 for none.
    /// </summary>
    [Theory]
    [InlineData(0, 3, 0)] // same day: the page does not open
    [InlineData(1, 3, 4)] // next day: day 4
    [InlineData(2, 3, 1)] // a missed day: day 1 again
    [InlineData(1, 7, 1)] // after day 7: day 1
    public void DailyRewardCycle(int daysAgo, int lastDay, int day)
    {
        using GameHost host = new GameHost().LaunchPlayed(p => p.SaveSignInData(DaysAgo(daysAgo), lastDay));
        host.Run(1f);
        Assert.Equal(day != 0, GameHost.Shown<UIGameDailyReward>());
        if (day == 0) return;
        // Days before the offered one show as taken: for row (1, 3, 4), days 1 to 3 are marked.
        Assert.Equal(day - 1, DaysMarked());
        host.Click(Daily + "Button_Get");
        host.Run(1f);
        // For row (1, 3, 4): 20 starting gems plus the RewardNum configured for day 4.
        Assert.Equal(20 + GameStaticDataManager.GetDailyRewardBaseDays(day).RewardNum, GameData.GameToken);
        GameHost.Prefs.GetSignInData(out string date, out int count);
        // Get rewrites the record to today's date and the day just taken, which the next launch
        // compares against.
        Assert.Equal((DaysAgo(0), day), (date, count));
    }

    /// <summary>A board of 3s and 4s in a checker pattern and +1 cards: the first drop on a 3 merges.</summary>
    static void MergeBoard(GamePlayerPrefsManager p)
    {
        // HaveGame 1 makes Play resume this board instead of dealing a new one.
        p.SaveData("HaveGame", 1);
        // Tile (c,l) holds 3 when c+l is even and 4 when odd. A +1 on (0,0) turns its 3 into 4,
        // which touches the 4s at (1,0) and (0,1), so three equal tiles merge into 5 or more.
        p.SaveMergeNumberInfo(Enumerable.Range(0, 5).Select(c => Enumerable.Range(0, 5).Select(l => 3 + (c + l) % 2).ToList()).ToList());
        p.SaveCardNumberInfo(new List<int> { 1, 1, 1, 1, 1 });
    }

    static bool MergeShakes(GameHost host)
    {
        host.PlayNormal(MergeBoard);
        // Cleared first, so an OnShock line found below comes from this drop.
        host.Log.Clear();
        host.DropCard(0, 0);
        Assert.True(GameHost.Game.mergeItemCtrls[0][0].Number >= 5);
        return host.Log.Any(l => l.StartsWith("[SDK] OnShock"));
    }

    [Fact]
    public void SettingsSwitchSoundMusicAndVibrationAndKeepThemAcrossARestart()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        Home();
        host.Click(Settings);
        Assert.Equal("UID:" + GameData.ID, host.Text(S + "Text_UserID"));
        SoundManage sound = Singleton<SoundManage>.Instance;
        Assert.False(sound.BgAS.mute || sound.EffAS.mute);
        host.Click(S + "Button_SoundOpen");
        host.Click(S + "Button_MusicOpen");
        // Each switch is a pair of buttons where the visible one names the current state; a click
        // swaps it for the other, turning sound and music off and vibration on here.
        host.Click(S + "Button_ShockClose");
        Assert.True(GameHost.Active(S + "Button_SoundClose") && GameHost.Active(S + "Button_MusicClose") && GameHost.Active(S + "Button_ShockOpen"));
        Assert.False(GameHost.Active(S + "Button_SoundOpen") || GameHost.Active(S + "Button_MusicOpen") || GameHost.Active(S + "Button_ShockClose"));
        // Sound and music off together mute both the music source BgAS and the effects source
        // EffAS.
        Assert.True(sound.BgAS.mute && sound.EffAS.mute);
        host.Click(S + "Button_Black");
        Assert.True(GameHost.Shown<UIGameStart>());
        Assert.False(GameHost.Shown<UIGameSetting>());

        // With vibration on, a merge logs OnShock; the Launch below starts over from the run page
        // this leaves.
        Assert.True(MergeShakes(host));
        host.Log.Clear();
        host.Launch();
        // The saved switches hold on the next launch: with sound muted, starting the game logs no
        // "[Audio]" line.
        Assert.DoesNotContain(host.Log, l => l.StartsWith("[Audio]"));
        // Read again so the asserts look at the instance the new launch uses.
        sound = Singleton<SoundManage>.Instance;
        Assert.True(sound.BgAS.mute && sound.EffAS.mute);
        Home();
        host.Click(Settings);
        Assert.True(GameHost.Active(S + "Button_SoundClose") && GameHost.Active(S + "Button_MusicClose") && GameHost.Active(S + "Button_ShockOpen"));
        host.Log.Clear();
        host.Click(S + "Button_SoundClose");
        // Turning sound back on logs exactly the background music; the click on this button logs
        // no button sound.
        Assert.Equal(new[] { "[Audio] GameBGM" }, host.Log);
        host.Click(S + "Button_MusicClose");
        host.Click(S + "Button_ShockOpen");
        Assert.False(sound.BgAS.mute || sound.EffAS.mute);
        Assert.Contains("[Audio] Button", host.Log);
        // Vibration off again: the same merge logs no OnShock.
        Assert.False(MergeShakes(host));
    }

    [Fact]
    public void SkinsUnlockByLevelBuyWithGemsAndUseChangesTilesAndBackground()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        Home();
        host.Click("UIRoot/UIGameStart/Anchors_Down/Button_Skin");
        Assert.Equal(GameStaticDataManager.skinDataDic.Values.Select(s => s.SkinName), Enumerable.Range(0, 3).Select(i => host.Text(Skin + "[" + i + "]/Static_Text_Name")));
        Assert.True(GameHost.Active(Skin + "[0]/Unlock/Image_InUse"));
        // Card 1 is locked by player level 3 and card 2 by a price of 100 gems.
        Assert.Equal("LEVEL 3", host.Text(Skin + "[1]/Lock/LevelUnlock/Static_Text_Name"));
        Assert.Equal("100", host.Text(Skin + "[2]/Lock/GemsUnlock/Text_Gems"));
        // The 20 gems of a new save can't pay 100: the shop opens, no gem is taken and the owned
        // list stays at skin 1.
        host.Click(Skin + "[2]/Lock/GemsUnlock/Button_Get");
        Assert.True(GameHost.Shown<UIGameShop>());
        Assert.Equal(20, Token);
        Assert.Equal(new[] { 1 }, GameHost.Prefs.GetSkinsData());

        // PlayerLevel 3 unlocks card 1, so its Unlock part with Button_Use is shown.
        host.LaunchPlayed(p => p.SaveData("PlayerLevel", 3));
        Home();
        host.Click("UIRoot/UIGameStart/Anchors_Down/Button_Skin");
        host.Click(Skin + "[1]/Unlock/Button_Use");
        // Using a skin moves the in-use mark to it and gives the previous card a Use button again.
        Assert.True(GameHost.Active(Skin + "[1]/Unlock/Image_InUse"));
        Assert.True(GameHost.Active(Skin + "[0]/Unlock/Button_Use"));
        host.Click("UIRoot/UIGameSkin/Button_Close");
        host.Click("UIRoot/UIGameStart/Anchors_Down/Button_Start");
        host.Run(2f);
        Assert.Equal("Skin2", GameHost.Game.mergeItemCtrls[2][2].gameobject.GetComponent<Image>().sprite.texture.name);
        Assert.Equal(ColorTool.HexToColor("#3A1E33"), GameHost.Page<UIGameRun>().gameobject.GetComponent<Image>().color);

        host.Launch();
        // The choice survives a launch; SkinIndex is the card position plus one, so card 1 is skin
        // 2.
        Assert.Equal(2, GameData.SkinIndex);
        Assert.Equal("Skin2", host.Find("UIRoot/UIGameStart/Anchors_Up/MAX_Box/Image_Box").GetComponent<Image>().sprite.texture.name);
    }

    [Fact]
    public void ASkinBoughtTwiceIsPaidOnce()
    {
        using GameHost host = new GameHost().LaunchPlayed(p => p.SaveData("PlayerToken", 150));
        Home();
        host.Click("UIRoot/UIGameStart/Anchors_Down/Button_Skin");
        // Kept so it can be clicked again after the purchase has replaced it.
        GameObject buy = host.Find(Skin + "[2]/Lock/GemsUnlock/Button_Get");
        host.Click(Skin + "[2]/Lock/GemsUnlock/Button_Get");
        Assert.False(Player.Click(buy));
        host.Click(Skin + "[0]/Unlock/Button_Use");
        host.Click(Skin + "[2]/Unlock/Button_Use");
        // 150 less one 100-gem price leaves 50; switching skins after buying costs nothing.
        Assert.Equal(50, GameData.GameToken);
        host.Launch();
        Assert.Equal(50, Token);
        // The starting skin 1 and bought card 2, saved as 3 by the same position-plus-one rule.
        Assert.Equal(new[] { 1, 3 }, GameHost.Prefs.GetSkinsData());
        Assert.Equal(3, GameData.SkinIndex);
    }

    [Fact]
    public void MailIsMarkedListedAndReceivedOnceAndTheServerDownLeavesNoMail()
    {
        using GameHost host = new GameHost(new Mail(1, "Welcome gift", 20), new Mail(2, "Sorry", 5));
        host.LaunchPlayed();
        // Port 9 is a closed port, so no mail arrives: no prompt dot, the "no email" text and no
        // Get button.
        host.Launch("http://127.0.0.1:9/web");
        Home();
        host.Click(Settings);
        Assert.False(GameHost.Active(S + "Button_Email/Image_Prompt"));
        host.Click(S + "Button_Email");
        Assert.True(GameHost.Active(E + "Static_Image_Bg/Text_NoEmail"));
        Assert.False(GameHost.Active(E + "Button_Get"));

        host.Launch();
        Assert.True(host.RunUntil(() => GameHost.Game.mailList.Count == 2));
        Home();
        host.Click(Settings);
        Assert.True(GameHost.Active(S + "Button_Email/Image_Prompt"));
        host.Click(S + "Button_Email");
        const string Grid = E + "Static_Image_Bg/Scroll View/Grid/Email(Clone)";
        Assert.Equal(new[] { "x20", "x5" }, new[] { host.Text(Grid + "[0]/Item/Text_Num"), host.Text(Grid + "[1]/Item/Text_Num") });
        Assert.Equal("Sorry", host.Text(Grid + "[1]/Text_Email"));
        Assert.False(GameHost.Active(E + "Static_Image_Bg/Text_NoEmail"));
        // One Get takes both mails: 20 + 5 on top of the 20 starting gems gives 45.
        Assert.True(Player.Click(host.Find(E + "Button_Get")));
        Assert.True(host.RunUntil(() => GameHost.Game.mailList.Count == 0));
        host.Run(2f);
        // The server's pending list is empty, so the receipt reached the server and not just the
        // local list.
        Assert.Empty(host.Mail.Pending);
        Assert.Equal(45, GameData.GameToken);
        Assert.Equal(45, Token);
        // Receiving closes the mail page; reopening it shows the empty state again.
        Assert.False(GameHost.Shown<UIGameEmail>());
        Assert.False(GameHost.Active(S + "Button_Email/Image_Prompt"));
        host.Click(S + "Button_Email");
        Assert.True(GameHost.Active(E + "Static_Image_Bg/Text_NoEmail"));
        Assert.False(GameHost.Active(Grid + "[0]"));
    }

    [Fact]
    public void ReceiveWithAFailedRequestKeepsTheMail()
    {
        using GameHost host = new GameHost(new Mail(1, "Welcome gift", 20));
        bool refused = false;
        // Replaces the handler that fills MailLog with a flag set once the server sees a receive
        // request on the /down path.
        host.Mail.Log = line => refused |= line.Contains("/down?cmd=center.receive");
        host.LaunchPlayed();
        Assert.True(host.RunUntil(() => GameHost.Game.mailList.Count == 1));
        Home();
        host.Click(Settings);
        host.Click(S + "Button_Email");
        // Changed after the mails were listed, so the listing used the working path and the
        // receive request goes to /down.
        GameStaticData.ServerUrl = host.Mail.Url.Replace("/web", "/down");
        Assert.True(Player.Click(host.Find(E + "Button_Get")));
        Assert.True(host.RunUntil(() => refused));
        host.Run(2f);
        // The failed receive keeps the mail in the game and on the server, adds no gems and leaves
        // the page open with the mail listed.
        Assert.Single(GameHost.Game.mailList);
        Assert.Single(host.Mail.Pending);
        Assert.Equal(20, GameData.GameToken);
        Assert.True(GameHost.Shown<UIGameEmail>());
        Assert.Equal("x20", host.Text(E + "Static_Image_Bg/Scroll View/Grid/Email(Clone)/Item/Text_Num"));
    }

    [Fact]
    public void LotteryFreeAdAndGemSpinsTurnStopAndAddTheWonGemsOnce()
    {
        // LotteryCount 0: what GameStateStart.DetectionLottery (never called) sets before it opens the page
        using GameHost host = new GameHost().LaunchPlayed(p => p.SaveData("LotteryCount", 0));
        Home();
        UIManager.Instance.ShowPage<UIGameLottery>();
        const string L = "UIRoot/UIGameLottery/";
        Transform wheel = host.Find(L + "Lottery/Image_Lottery").transform;
        // The spins in the order the buttons are used, each with its gem cost: free, ad, then 2
        // gems.
        foreach ((string button, int cost) in new[] { ("Button_FreeSpin", 0), ("Button_WatchAds", 0), ("Button_Diamond", 2) })
        {
            int before = GameData.GameToken;
            host.Click(L + "Button_Anchors/" + button);
            float z = wheel.eulerAngles.z;
            host.Run(0.5f);
            Assert.NotEqual(z, wheel.eulerAngles.z);
            host.Run(9f);
            z = wheel.eulerAngles.z;
            host.Run(1f);
            // Nine seconds on, the wheel has stopped: its angle holds over another second.
            Assert.Equal(z, wheel.eulerAngles.z);
            // The test reads the win from six 60-degree sectors: an angle of 178 gives round(2.97)
            // = 3 gems, one of 350 gives 6 % 6 = 0.
            int prize = (int)Math.Round(z / 60f) % 6;
            Assert.Equal(before - cost + prize, GameData.GameToken);
            Assert.Equal(GameData.GameToken, Token);
            Assert.False(GameHost.Active(L + "Button_Anchors/" + button));
        }
        Assert.Contains("[SDK] OnShowAdRewarded Lottery", host.Log);
        Assert.True(GameHost.Active(L + "Button_Anchors/Static_Text"));
        host.Click(L + "Button_Close");
        Assert.False(GameHost.Shown<UIGameLottery>());
    }

    [Fact]
    public void NotAdsClosesAndBuyAsksBilling()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        UIManager.Instance.ShowPage<UIGameNotAds>();
        host.Click("UIRoot/UIGameNotAds/Request/Static_Image_Bg/Button_Buy");
        // The price is logged as 3.99 with a point although the culture is de-DE; the purchase
        // comes back unpaid, so NotAds stays 0.
        Assert.Contains("[SDK] OnBuyGoogs mp_removeads 3.99 0 -> unpaid", host.Log);
        Assert.Equal(0, GameHost.Prefs.GetIntData("NotAds"));
        host.Click("UIRoot/UIGameNotAds/Request/Static_Image_Bg/Button_Refuse");
        Assert.False(GameHost.Shown<UIGameNotAds>());
    }

    [Fact]
    public void PlayerPageBackStartGameAndTheEightHourFreeGemTimer()
    {
        const string P = "UIRoot/UIGamePlayer/";
        using GameHost host = new GameHost().LaunchPlayed();
        Home();
        UIManager.Instance.ShowPage<UIGamePlayer>();
        Assert.False(GameHost.Shown<UIGameStart>());
        host.Click(P + "Button_GiveMoney");
        Assert.Contains("[SDK] OnShowAdRewarded TokenReward", host.Log);
        Assert.False(GameHost.Active(P + "Button_GiveMoney"));
        // "07:59:5" holds when the eight-hour countdown started within the last ten seconds.
        Assert.StartsWith("07:59:5", host.Text(P + "Image_Received/Text_Time"));
        host.Click(P + "Button_Black");
        Assert.True(GameHost.Shown<UIGameStart>());
        Assert.False(GameHost.Shown<UIGamePlayer>());

        // The countdown's start is saved under TokenReward, so after a relaunch it still reads
        // 07:59 and some seconds.
        host.Launch();
        UIManager.Instance.ShowPage<UIGamePlayer>();
        Assert.StartsWith("07:59:", host.Text(P + "Image_Received/Text_Time"));
        UIManager.Instance.ClosePage<UIGamePlayer>();
        // The page is closed, the start moved to eight hours less two seconds ago, then reopened
        // so it reads the new value with two seconds left.
        GameHost.Prefs.SaveData("TokenReward", DateTime.Now.AddHours(-8).AddSeconds(2).ToString());
        UIManager.Instance.ShowPage<UIGamePlayer>();
        Assert.True(GameHost.Active(P + "Image_Received"));
        host.Run(3f);
        // After three seconds the countdown has run out: the timer hides and the button is back.
        Assert.False(GameHost.Active(P + "Image_Received"));
        Assert.True(GameHost.Active(P + "Button_GiveMoney"));

        host.Click(P + "Button_StartGame");
        host.Run(2f);
        Assert.True(GameHost.Shown<UIGameRun>());
        // Start Game on this page starts a run with a full board.
        Assert.Equal(25, GameHost.Game.mergeItemCtrls.Sum(c => c.Count));
    }

    [Fact]
    public void LoadingSliderFollowsSetSliderValue()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        UIManager.Instance.ShowPage<UIGameLoading>();
        GameHost.Page<UIGameLoading>().SetSliderValue(0.4f);
        Assert.Equal(0.4f, host.Find("UIRoot/UIGameLoading/Slider").GetComponent<Slider>().value);
        GameHost.Page<UIGameLoading>().SetSliderValue(1f);
        Assert.Equal(1f, host.Find("UIRoot/UIGameLoading/Slider").GetComponent<Slider>().value);
    }
}
