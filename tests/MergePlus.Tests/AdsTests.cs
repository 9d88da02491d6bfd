/*
 * Drives the game through GameHost and checks the ad, billing, subscription and prompt flows in
 * two ways: by the "[SDK] ..." lines that the PlatformUtil stub logs, and by gem and fragment
 * counts read both from GameData and from saved prefs. The stub answers ads and paid purchases on
 * a later frame, so many steps call host.Run before checking. Billing stays unpaid unless Pay()
 * has marked the next purchase paid. SdkCallBackRules calls SDKCallBack directly to test message
 * handling without the stub. The interstitial gate is 300 seconds, so tests call OpenGate before
 * each later step that must show one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsTests
{
    const string Start = "UIRoot/UIGameStart/";
    const string Run = "UIRoot/UIGameRun/";
    const string Grid = "UIRoot/UIGameShop/Static_Image_Bg/Scroll View/Grid/";
    const string Sub = "UIRoot/UIGameSubscription/";

    static int Int(string key) => GameHost.Prefs.GetIntData(key);
    static int Token => Int("PlayerToken");
    /// <summary>
    /// Convert.ToDateTime parses the saved string, and .Date drops the time of day, so checks can
    /// compare against DateTime.Now.Date plus whole days or months.
    /// </summary>
    static DateTime SubscribeEnd => Convert.ToDateTime(GameHost.Prefs.GetStringData("SubscribeDate")).Date;
    static int Count(GameHost host, string line) => host.Log.Count(l => l == line);
    /// <summary>
    /// Calls the handler at once, skipping the stub's one-frame delay, so the message's effect can
    /// be checked with no host.Run in between.
    /// </summary>
    static void Sdk(string message) => Singleton<GameSdkManager>.Instance.SDKCallBack(message);
    static void Pay() => PlatformUtil.Instance().PayNextPurchase();
    /// <summary>
    /// SdkCallBackRules shows that 300 s passes the gate and 299 s does not, so this makes the next
    /// interstitial due.
    /// </summary>
    static void OpenGate() => GameHost.Game.lastInterstitialDate = DateTime.Now.AddSeconds(-300);

    /// <summary>Tile (c,l) holds 10+5c+l (none equal) unless set.</summary>
    /// <summary>A saved run of challenge 3 (two 7s, 10 gems), today's tasks 1, 3, 5 open.</summary>
    static Action<GamePlayerPrefsManager> SavedChallenge(int step, int[] cards, params (int c, int l, int n)[] set) => p =>
    {
        p.SaveChallengeTask(new List<int> { 1, 3, 5 });
        // Each of the three listed tasks is saved with progress 0.
        foreach (int t in new[] { 1, 3, 5 }) p.SaveTasksData(t.ToString(), 0);
        p.SaveData("HaveChallenge", 1);
        p.SaveData("ChallengeIndex", 3);
        p.SaveData("ChallengeStep", step);
        p.SaveData("ChallengeReviveCount", 1);
        p.SaveChallengeMergeNumberInfo(GameHost.DistinctBoard(set));
        p.SaveChallengeCardNumberInfo(cards.ToList());
    };

    [Fact]
    public void FreeGemByAdGivesOneGemWithTheRewardPageAndWaitsTenMinutes()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        string free = Start + "Anchors_UpRight/ButtonFrame/Button_FreeDiamond";
        // Before nextFreeDate is reached, the button does not take the click.
        Assert.False(Player.Click(host.Find(free)));
        GameHost.Game.nextFreeDate = DateTime.Now;
        // One short run lets the page notice the new date before the click.
        host.Run(0.1f);
        Assert.True(Player.Click(host.Find(free)));
        host.Run(0.1f);
        Assert.Contains("[SDK] OnShowAdRewarded TokenReward", host.Log);
        Assert.True(GameHost.Shown<UIGameReward>());
        host.Run(2f);
        Assert.False(GameHost.Shown<UIGameReward>());
        // The starting 20 gems plus one, both in memory and in prefs.
        Assert.Equal((21, 21), (GameData.GameToken, Token));
        // The countdown starting with "9:5" shows the ten-minute wait has just begun.
        Assert.StartsWith("9:5", host.Text(free + "/Text_Time"));
        Assert.False(Player.Click(host.Find(free)));

        GameHost.Game.nextFreeDate = DateTime.Now;
        host.Click(Start + "Anchors_Down/Button_Start");
        host.Run(2f);
        host.Click(Run + "Anchors_UpRight/Button_FreeDiamond");
        host.Run(2f);
        // The run page's free-gem button adds another gem, 21 + 1 = 22.
        Assert.Equal((22, 22), (GameData.GameToken, Token));
        Assert.StartsWith("9:5", host.Text(Run + "Anchors_UpRight/Button_FreeDiamond/Text_Time"));
    }

    [Fact]
    public void ReviveByAdInBothResurrectionPagesRefillsTheCards()
    {
        using GameHost host = new GameHost().PlayNormal(p => { GameHost.SavedGame(new[] { 1 })(p); p.SaveData("PlayerRevive", 2); });
        host.DropCard(4, 4);
        Assert.True(GameHost.Shown<UIGameResurrection>());
        host.Click("UIRoot/UIGameResurrection/Static_Image_Bg/Button_WatchAds");
        Assert.Contains("[SDK] OnShowAdRewarded ReviveReward", host.Log);
        Assert.False(GameHost.Shown<UIGameResurrection>());
        // The hand is refilled to five cards, and the 20 gems are unchanged, so a revive by ad
        // costs no gems.
        Assert.Equal((5, 1, 20), (GameHost.Game.cardCtrls.Count, GameHost.Game.ReviveCount, Token));
        Assert.True(GameHost.Game.isDrag);

        // The same flow in a challenge run, with its own page and reward tag.
        host.LaunchPlayed(SavedChallenge(1, new[] { 1 }));
        host.Run(2f);
        host.DropCard(4, 4);
        Assert.True(GameHost.Shown<UIGameChallengeResurrection>());
        host.Click("UIRoot/UIGameChallengeResurrection/Static_Image_Bg/Button_WatchAds");
        Assert.Contains("[SDK] OnShowAdRewarded ChallengeReviveReward", host.Log);
        Assert.False(GameHost.Shown<UIGameChallengeResurrection>());
        Assert.Equal((5, 5, 20), (GameHost.Game.cardCtrls.Count, GameHost.Game.challengeStep, Token));
    }

    [Fact]
    public void AdsDoubleTheDailyLevelUpChallengeFragmentAndFoundGemRewards()
    {
        // daily reward, day 1 (5 gems): doubled to 10
        using GameHost host = new GameHost().LaunchPlayed();
        host.Click("UIRoot/UIGameDailyReward/Button_Double");
        host.Run(1f);
        Assert.Contains("[SDK] OnShowAdRewarded DoubleDailyReward", host.Log);
        // Day 1 gives 5 gems and the ad doubles it to 10: 20 + 10 = 30.
        Assert.Equal((30, 30), (GameData.GameToken, Token));
        Assert.False(GameHost.Active("UIRoot/UIGameDailyReward/Button_Double"));

        // level up (one gem): the ad gives two
        host.PlayNormal(GameHost.SavedGame(new[] { 1, 1, 1, 1, 1 }, (0, 0, 1), (1, 0, 2), (2, 0, 2)));
        host.DropCard(0, 0);
        Assert.True(GameHost.Shown<UIGameLevelUp>());
        host.Click("UIRoot/UIGameLevelUp/Level/Button_WatchAds");
        Assert.False(GameHost.Shown<UIGameLevelUp>());
        Assert.True(GameHost.Shown<UIGameReward>());
        host.Run(2f);
        // 30 + 2 = 32 once the reward page has closed.
        Assert.Equal((32, 32), (GameData.GameToken, Token));

        // fragments after a chain of four merges from level 5: the ad adds as many again
        host.PlayNormal(p =>
        {
            GameHost.SavedGame(new[] { 1, 1, 1, 1, 1 }, (0, 0, 4), (1, 0, 5), (2, 0, 5), (1, 1, 6), (2, 1, 6), (1, 2, 7), (2, 2, 7), (1, 3, 8), (2, 3, 8))(p);
            p.SaveData("PlayerLevel", 5);
        });
        // The last fragment time is set a minute back before the drop; after it the test expects
        // between 1 and 3 fragments.
        GameHost.Game.lastDebrisDate = DateTime.Now.AddSeconds(-60);
        host.DropCard(0, 0, 10f);
        int debris = GameHost.Game.debrisCount;
        Assert.InRange(debris, 1, 3);
        Assert.Equal(debris, GameData.DebrisCount);
        host.Click(Run + "Anchors_UpLeft/Button_Double");
        Assert.Contains("[SDK] OnShowAdRewarded DoubleDebris", host.Log);
        // The double button adds the same count again, in memory and in prefs, then hides itself.
        Assert.Equal((2 * debris, 2 * debris), (GameData.DebrisCount, Int("DebrisCount")));
        Assert.False(GameHost.Active(Run + "Anchors_UpLeft/Button_Double"));

        // gems found in a game, at its end (UIGameMoreGems): the ad adds them again, then the result
        host.PlayNormal(p => { GameHost.SavedGame(new[] { 1 })(p); p.SaveData("RewardDiamond", 3); p.SaveData("PlayerToken", 20); });
        host.DropCard(4, 4);
        Assert.True(GameHost.Shown<UIGameMoreGems>());
        host.Click("UIRoot/UIGameMoreGems/Static_Image_Bg/Button_WatchAds");
        host.Run(2f);
        // The saved 20 plus the 3 gems found during the game: 23.
        Assert.Equal((23, 23), (GameData.GameToken, Token));
        Assert.False(GameHost.Shown<UIGameMoreGems>());
        Assert.True(GameHost.Shown<UIGameResult>());

        // a won challenge (10 gems): the ad gives 20 and goes home
        host.LaunchPlayed(p => { SavedChallenge(10, new[] { 1 }, (0, 0, 7), (4, 0, 7))(p); p.SaveData("PlayerToken", 20); });
        host.Run(3f);
        Assert.True(GameHost.Active("UIRoot/UIGameChallengeResult/Win"));
        host.Click("UIRoot/UIGameChallengeResult/Win/Button_WatchAdsGet");
        Assert.Contains("[SDK] OnShowAdRewarded DoubleChallenge", host.Log);
        host.Run(3f);
        // 20 + 20 = 40, and the game has returned to the start state.
        Assert.Equal((40, 40), (GameData.GameToken, Token));
        Assert.Equal(GameStateEnum.Start, GameStateManager.Instance.gameState);
    }

    [Fact]
    public void InterstitialsLeadOnFromPausePlayAgainHomeAndARefusedChallengeRevive()
    {
        using GameHost host = new GameHost().PlayNormal(p => p.SaveData("PlayerLevel", 15));
        host.Click(Run + "Anchors_Up/Button_Pause");
        // No OpenGate here: the first interstitial after launch is already due.
        Assert.Contains("[SDK] OnShowAdInterstitial Pause", host.Log);
        Assert.True(GameHost.Shown<UIGamePause>());

        int games = GameData.GameCount;
        // The pause interstitial just shown closed the 300 s gate, so it is reopened before each
        // later step that must show one.
        OpenGate();
        host.Click("UIRoot/UIGamePause/Button_Reset");
        Assert.Contains("[SDK] OnShowAdInterstitial Again", host.Log);
        host.Run(2f);
        Assert.True(GameHost.Shown<UIGameRun>() && !GameHost.Shown<UIGamePause>());
        // Play Again counts as a new game.
        Assert.Equal(games + 1, GameData.GameCount);

        // Home from level 15 offers the subscription; closing it leads home
        OpenGate();
        host.Click(Run + "Anchors_Up/Button_Pause");
        host.Click("UIRoot/UIGamePause/Button_Home");
        Assert.True(GameHost.Shown<UIGameSubscription>());
        OpenGate();
        host.Click(Sub + "Button_Close");
        Assert.Contains("[SDK] OnShowAdInterstitial GoHome", host.Log);
        Assert.Equal(GameStateEnum.Start, GameStateManager.Instance.gameState);
        Assert.True(GameHost.Shown<UIGameStart>());

        host.LaunchPlayed(SavedChallenge(1, new[] { 1 }));
        host.Run(2f);
        host.DropCard(4, 4);
        // Refusing the challenge revive shows the Result interstitial and then the lose panel.
        host.Click("UIRoot/UIGameChallengeResurrection/Static_Image_Bg/Button_Close");
        Assert.Contains("[SDK] OnShowAdInterstitial Result", host.Log);
        Assert.True(GameHost.Active("UIRoot/UIGameChallengeResult/Lose"));
    }

    [Fact]
    public void BackgroundAndBackShowsAnInterstitialAtMostEveryFiveMinutesAndABannerTwoMinutesAfterStart()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        // At 118 s no banner yet; by 120 s the banner is shown.
        host.Run(118f);
        Assert.DoesNotContain("[SDK] OnShowAdBanner", host.Log);
        host.Run(2f);
        Assert.Contains("[SDK] OnShowAdBanner", host.Log);
        // Two background-and-back cycles about a second apart; the 300 s gate lets only the first
        // one show an interstitial.
        for (int i = 0; i < 2; i++)
        {
            Player.Pause(true);
            host.Run(0.5f);
            Player.Pause(false);
            host.Run(0.5f);
        }
        Assert.Equal(1, Count(host, "[SDK] OnShowAdInterstitial AppPause"));
        Assert.True(GameHost.Shown<UIGameStart>());
    }

    [Fact]
    public void ShopPacksAndRemoveAdsAskBillingAndOnlyAPaidAnswerGrants()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        host.Click(Start + "Anchors_Down/Button_Shop");
        foreach (string item in new[] { "ShopItem1", "ShopItem2", "ShopItem3", "NoAds" }) host.Click(Grid + item + "/Button_Buy");
        // Each pack goes to billing with its id, price and type 1, and the stub answers unpaid, so
        // no gems are granted.
        Assert.Equal(new[] { "gems1 3.99", "gems2 5.99", "gems3 9.99", "mp_removeads 3.99" }.Select(g => "[SDK] OnBuyGoogs " + g + " 1 -> unpaid"),
            host.Log.Where(l => l.StartsWith("[SDK] OnBuyGoogs")));
        Assert.Equal((20, 0), (Token, Int("NotAds")));

        int gems = 20;
        // Paid packs: 20 + 80 = 100, + 200 = 300, + 400 = 700. Each run of one second lets the
        // stub's answer arrive a frame later. A paid purchase closes the shop, so it is reopened
        // at the end of each loop.
        foreach ((int item, int add) in new[] { (1, 80), (2, 200), (3, 400) })
        {
            Pay();
            host.Click(Grid + "ShopItem" + item + "/Button_Buy");
            host.Run(1f);
            gems += add;
            Assert.Equal((gems, gems), (GameData.GameToken, Token));
            Assert.False(GameHost.Shown<UIGameShop>());
            host.Click(Start + "Anchors_Down/Button_Shop");
        }
        Pay();
        host.Click(Grid + "NoAds/Button_Buy");
        Assert.Equal(1, Int("NotAds"));
        Assert.Contains("[SDK] OnCloseAdBanner", host.Log);

        // no banner, no interstitial from then on
        host.Log.Clear();
        // A relaunch past the 120 s banner time, a pause and return, and the pause page, none of
        // which may bring an ad once NotAds is 1.
        host.Launch();
        host.Run(121f);
        Player.Pause(true);
        Player.Pause(false);
        host.Click(Start + "Anchors_Down/Button_Start");
        host.Click(Run + "Anchors_Up/Button_Pause");
        Assert.True(GameHost.Shown<UIGamePause>());
        Assert.DoesNotContain(host.Log, l => l.StartsWith("[SDK] OnShowAdBanner") || l.StartsWith("[SDK] OnShowAdInterstitial"));
    }

    [Fact]
    public void SubscriptionAsksBillingOpensTheLinksAndAPaidWeekGivesGemsEachDayUntilItsEnd()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        host.Click(Start + "Anchors_Right/Button_Subscription");
        foreach (string b in new[] { "Button_Week", "Button_Month", "Button_Restore", "Button_PrivacyPolicy", "Button_Server" }) host.Click(Sub + b);
        // Week and month use type 0; Restore with nothing set up only logs; the two link buttons
        // open the same address.
        Assert.Contains("[SDK] OnBuySubscribe week_subscribe 4.99 0 -> unpaid", host.Log);
        Assert.Contains("[SDK] OnBuySubscribe month_subscribe 9.99 0 -> unpaid", host.Log);
        Assert.Contains("[SDK] OnRestoreIAP -> nothing to restore", host.Log);
        Assert.Equal(2, Count(host, "[App] OpenURL http://policy.example/proto.html"));
        Assert.Equal((0, 20), (Int("Subscribe"), Token));

        // paid: a week and three trial days, 50 gems now
        Pay();
        host.Click(Sub + "Button_Week");
        // 20 + 50 = 70 at once; the end is 7 + 3 = 10 days ahead.
        Assert.Equal((1, 70, 70), (Int("Subscribe"), Token, GameData.GameToken));
        Assert.Equal(DateTime.Now.Date.AddDays(10), SubscribeEnd);

        // a start two days later gives 50 a day
        GameHost.Prefs.SaveData("SubscribeGive", DateTime.Now.Date.AddDays(-2).ToString());
        host.Launch();
        Assert.Equal((1, 170), (Int("Subscribe"), Token));

        // an end in a later month keeps it; an end passed ends it
        DateTime today = DateTime.Now.Date;
        // An end on the first of next month keeps Subscribe at 1. An end of today minus a month
        // plus a day has already passed, so the subscription and its date are cleared. Neither
        // launch gives more gems, which stay at 170.
        GameHost.Prefs.SaveData("SubscribeDate", new DateTime(today.Year, today.Month, 1).AddMonths(1).ToString());
        host.Launch();
        Assert.Equal(1, Int("Subscribe"));
        GameHost.Prefs.SaveData("SubscribeDate", today.AddMonths(-1).AddDays(1).ToString());
        host.Launch();
        Assert.Equal((0, ""), (Int("Subscribe"), GameHost.Prefs.GetStringData("SubscribeDate")));
        Assert.Equal(170, Token);
    }

    [Fact]
    public void GemFactoryShowsFragmentsOutOfTwoHundredAndCollectAsksBillingFromAHundred()
    {
        using GameHost host = new GameHost().LaunchPlayed(p => { p.SaveData("PlayerLevel", 5); p.SaveData("DebrisCount", 99); });
        const string F = "UIRoot/UIGameGemFactory/";
        host.Click(Start + "Anchors_UpRight/ButtonFrame/Button_GemFactory");
        Assert.Equal(("99", "80"), (host.Text(F + "Static_Description/Text_1.25"), host.Text(F + "Static_Description/Text_1")));
        // The bar is filled 99 / 200 = 0.495.
        Assert.Equal(99 / 200f, host.Find(F + "ProgressBar/Image_ProgressBar").GetComponent<Image>().fillAmount);
        Assert.False(GameHost.Active(F + "Button_UnLock"));
        Assert.True(GameHost.Active(F + "Image_Lock"));
        host.Click(F + "Button_Close");

        GameData.DebrisCount = 150;
        host.Click(Start + "Anchors_UpRight/ButtonFrame/Button_GemFactory");
        host.Click(F + "Button_UnLock");
        Assert.Contains("[SDK] OnBuyGoogs gembox 2.99 1 -> unpaid", host.Log);
        // The unpaid answer leaves both the 150 fragments and the 20 gems as they were.
        Assert.Equal((150, 20), (GameData.DebrisCount, Token));
        Pay();
        host.Click(F + "Button_UnLock");
        Assert.False(GameHost.Shown<UIGameGemFactory>());
        // A paid collect spends all 150 fragments for 120 gems, giving 20 + 120 = 140;
        // SdkCallBackRules expects 80 for 100, the same 0.8 gems per fragment.
        Assert.Equal((0, 140, 140), (Int("DebrisCount"), Token, GameData.GameToken));
    }

    [Fact]
    public void RateAndNoAdsPromptsFollowTheResultAndLeadToTheStoreAndTheShop()
    {
        // the first result, after ten games: both prompts
        using GameHost host = new GameHost().PlayNormal(p => { GameHost.SavedGame(new[] { 1 })(p); p.SaveData("GameCount", 10); });
        host.DropCard(4, 4);
        Assert.True(GameHost.Shown<UIGameResult>() && GameHost.Shown<UIGameEvaluate>() && GameHost.Shown<UIGameNoAdsPromotion>());
        host.Click("UIRoot/UIGameEvaluate/Static_Image_Bg/Star/Button_Ok");
        Assert.Contains("[SDK] OnGoAppStore https://play.google.com/store/apps/details?id=com.example.blockpuzzle", host.Log);
        Assert.False(GameHost.Shown<UIGameEvaluate>());
        host.Click("UIRoot/UIGameNoAdsPromotion/Button_GotoShop");
        Assert.True(GameHost.Shown<UIGameShop>() && !GameHost.Shown<UIGameNoAdsPromotion>());

        // the same day, at level 20, past a score step: the rate prompt only
        host.PlayNormal(p => { GameHost.SavedGame(new[] { 1 })(p); p.SaveData("GameScore", 50001); p.SaveData("PlayerScore", 90000); p.SaveData("FirstStar", 1); p.SaveData("PlayerLevel", 20); });
        host.DropCard(4, 4);
        Assert.True(GameHost.Shown<UIGameResult>() && GameHost.Shown<UIGameEvaluate>() && !GameHost.Shown<UIGameNoAdsPromotion>());
        Assert.Equal(50000, Int("FirstStar"));

        // a day later: the no-ads prompt again (level 20), no rate prompt below the next step
        host.PlayNormal(p => { GameHost.SavedGame(new[] { 1 })(p); p.SaveData("NoAdsTipsTime", DateTime.Now.AddDays(-1).ToString()); p.SaveData("GameCount", 0); });
        host.DropCard(4, 4);
        Assert.True(GameHost.Shown<UIGameResult>() && !GameHost.Shown<UIGameEvaluate>() && GameHost.Shown<UIGameNoAdsPromotion>());
    }

    [Fact]
    public void StartPagePraiseAndShareReachTheSdkAndTheRankButtonStaysHidden()
    {
        using GameHost host = new GameHost().LaunchPlayed(p => p.SaveData("PlayerScore", 345));
        host.Run(0.5f);
        const string Frame = Start + "Anchors_Up/Button_Animation/ButtonFrame/";
        host.Click(Frame + "Button_Praise");
        host.Click(Frame + "Button_Share");
        Assert.Contains("[SDK] OnGoAppStore https://play.google.com/store/apps/details?id=com.torvedor.BlockPuzzle", host.Log);
        string shared = host.Log.Single(l => l.StartsWith("[SDK] OnNativeShare"));
        // The shared text must be one of the messages formatted with the score 345, sent with an
        // image.
        Assert.Contains(shared, GameStaticData.msgArr.Select(m => "[SDK] OnNativeShare \"" + string.Format(m, 345) + "\" with image"));
        Assert.False(GameHost.Active(Frame + "Button_Rank"));
    }

    [Fact]
    public void SdkCallBackRules()
    {
        using GameHost host = new GameHost().LaunchPlayed();
        // The shop is open so the billing answers can close it.
        UIManager.Instance.ShowPage<UIGameShop>();

        // an unknown message and a reward with count 0 do nothing
        Sdk("Hello 1 TokenReward");
        Sdk("Rewarded 0 TokenReward");
        host.Run(2f);
        Assert.Equal((20, 20), (Token, GameData.GameToken));
        Assert.Null(GameHost.Page<UIGameReward>());

        // each purchase id, as billing answers it
        long now = TimeTool.ConvertDateTimeToInt(DateTime.Now);
        // Running totals: 20 + 80 = 100, + 200 = 300, + 400 = 700, month + 50 = 750; the week
        // after the month leaves 750. Subscribe stays 1 with an end 7 days from today.
        foreach ((string id, int token) in new[] { ("gems1", 100), ("gems2", 300), ("gems3", 700), ("month_subscribe", 750), ("week_subscribe", 750) })
        {
            Sdk("BuyGoods " + id + " " + now);
            host.Run(1.5f);
            Assert.Equal((token, token), (Token, GameData.GameToken));
        }
        Assert.Equal((1, DateTime.Now.Date.AddDays(7)), (Int("Subscribe"), SubscribeEnd));
        GameData.DebrisCount = 100;
        Sdk("BuyGoods gembox");
        // 100 fragments become 80 gems, 750 + 80 = 830, and the fragment count is reset to 0.
        Assert.Equal((830, 0), (Token, GameData.DebrisCount));
        Sdk("BuyGoods mp_removeads");
        Assert.Equal(1, Int("NotAds"));

        // restore: an expired subscription is not restored, a live one is
        host.Launch();
        GameHost.Prefs.SaveData("Subscribe", 0);
        // A week bought 8 days ago has ended, so Subscribe stays 0. The month restore set up
        // through the stub and the shop's restore button sets 2, with an end one month ahead.
        Sdk("RestoreIAP week_subscribe " + TimeTool.ConvertDateTimeToInt(DateTime.Now.AddDays(-8)));
        Assert.Equal(0, Int("Subscribe"));
        PlatformUtil.Instance().PayNextRestore("month_subscribe", now);
        UIManager.Instance.ShowPage<UIGameShop>();
        host.Click(Grid + "NoAds/Button_Restore");
        Assert.Equal((2, DateTime.Now.Date.AddMonths(1)), (Int("Subscribe"), SubscribeEnd));

        // the interstitial gate: at most every 300 s, never with ads removed or a subscription; the page comes all the same
        foreach ((int notAds, int subscribe, double ago, bool ad) in new[] { (0, 0, 300.0, true), (0, 0, 299.0, false), (1, 0, 300.0, false), (0, 2, 300.0, false) })
        {
            host.Log.Clear();
            GameHost.Prefs.SaveData("NotAds", notAds);
            GameHost.Prefs.SaveData("Subscribe", subscribe);
            UIManager.Instance.ClosePage<UIGamePause>();
            GameHost.Game.lastInterstitialDate = DateTime.Now.AddSeconds(-ago);
            GameHost.Game.ShowInterstitial("Pause");
            host.Run(0.5f);
            Assert.Equal(ad, host.Log.Contains("[SDK] OnShowAdInterstitial Pause"));
            Assert.True(GameHost.Shown<UIGamePause>());
        }
    }
}
