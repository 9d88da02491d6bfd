/*
 * Launches the game through a GameHost, drives it with simulated time, and checks what the player
 * would see and what is stored. It covers the first-launch profile and tutorial, the start screen
 * with daily reward, challenge and mail for a returning player, mail failing without stopping the
 * start, saved data surviving a relaunch, and static tables loading in full. The assertions read
 * static state such as GameHost.Game, GameHost.Prefs, GameData.ID and the GameStaticDataManager
 * dictionaries, which is current only for the latest Launch. Each host sits in a using statement
 * so it is disposed when its test ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchMakesTheProfileAndOpensTheTutorial()
    {
        using GameHost host = new GameHost().Launch();
        Assert.DoesNotContain(Player.Roots(), r => r.name == "Logo");
        Assert.Contains(Player.Roots(), r => r.name == "GameLogic");
        // The prefs file holds the save as a JSON string under "SaveData", so it is parsed twice:
        // once for the file and once for that string.
        JsonData save = JsonMapper.ToObject(JsonMapper.ToObject(File.ReadAllText(host.PrefsPath))["SaveData"].ToString());
        // A new profile gets a non-empty ID, 20 tokens, level 1 and skin 1.
        Assert.NotEqual("", save["PlayerID"].ToString());
        Assert.Equal("20", save["PlayerToken"].ToString());
        Assert.Equal("1", save["PlayerLevel"].ToString());
        Assert.Equal("1", save["PlayerSkin"].ToString());
        Assert.True(GameHost.Shown<UIGameTeach>());
        Assert.Null(GameHost.Page<UIGameStart>());

        // a drag without both coordinates, or a time that is no number, shows the commands and the start goes on
        foreach (string line in new[] { "drag UIRoot/UIGameTeach 847", "run 2s" })
        {
            // A fresh writer for each command keeps the help comparison from picking up output
            // from the previous one.
            StringWriter output = new StringWriter();
            // "847" gives only one coordinate for the drag, and "2s" is not a plain number.
            Assert.True(GameStart.Command(line, output));
            Assert.Equal(GameStart.Help, output.ToString().Trim());
        }
    }

    [Fact]
    public void LaunchAfterTheTutorialShowsStartDailyRewardChallengeAndMail()
    {
        using GameHost host = new GameHost(new Mail(1, "Gift", 20));
        // The first launch creates the profile and its ID, so that ID can be compared after the
        // relaunch as a returning player.
        host.Launch();
        string id = GameData.ID;
        host.LaunchPlayed(p => p.SaveData("PlayerScore", 345));
        host.Run(1f);
        Assert.Equal(id, GameData.ID);
        Assert.True(GameHost.Shown<UIGameStart>());
        // The score saved before the relaunch, 345, appears on the start screen.
        Assert.Equal("345", host.Text("UIRoot/UIGameStart/Anchors_Up/Score/Text_Score"));
        // This is the same 20 that a new profile receives as PlayerToken.
        Assert.Equal("20", host.Text("UIRoot/UIGameStart/Anchors_Up/Button_Animation/Diamond/Text_Num"));
        Assert.True(GameHost.Shown<UIGameDailyReward>());
        Assert.True(GameHost.Shown<UIGameChallenge>());
        // RunUntil advances the game until the condition holds and reports whether it did.
        Assert.True(host.RunUntil(() => GameHost.Game.mailList.Count > 0));
        Assert.Equal(20, GameHost.Game.mailList.Single().rewardCount);
        // The mail request log must name the same player identity.
        Assert.Contains(host.MailLog, l => l.Contains("center.getReward") && l.Contains("identity=" + id));
    }

    [Fact]
    public void StartGoesOnWithoutMailWhenTheServerIsDown()
    {
        using GameHost host = new GameHost(new Mail(1, "Gift", 20));
        host.LaunchPlayed();
        // The loopback URL points at port 9, where no mail server is expected to answer.
        host.Launch("http://127.0.0.1:9/web");
        // No mail arrives within a limit of 1000, and the start screen still appears.
        Assert.False(host.RunUntil(() => GameHost.Game.mailList.Count > 0, 1000));
        Assert.True(GameHost.Shown<UIGameStart>());
        Assert.Empty(GameHost.Game.mailList);
    }

    [Fact]
    public void SaveKeepsValuesTasksAndBoardAcrossARestart()
    {
        using GameHost host = new GameHost().Launch();
        GamePlayerPrefsManager prefs = GameHost.Prefs;
        prefs.SaveData("PlayerScore", 1234);
        prefs.SaveData("SubscribeDate", "2026-12-10");
        prefs.SaveTasksData("4", 1);
        prefs.SaveTasksData("5", 0);
        prefs.SaveMergeNumberInfo(new List<List<int>> { new List<int> { 1, 2 }, new List<int> { 3 } });
        prefs.SaveCardNumberInfo(new List<int> { 1, -2 });
        prefs.SaveDiamondInfo(new List<DiamondMergeData> { new DiamondMergeData { ColumnIndex = 2, LineIndex = 3 } });
        host.Launch();
        // The relaunch creates a new prefs manager, so reads must come from it and not from the
        // old reference.
        prefs = GameHost.Prefs;
        Assert.Equal(1234, prefs.GetIntData("PlayerScore"));
        Assert.Equal("2026-12-10", prefs.GetStringData("SubscribeDate"));
        Assert.Equal(1, prefs.GetTaskData("4"));
        Assert.Equal(0, prefs.GetTaskData("5"));
        // A task that was never saved reads as 0.
        Assert.Equal(0, prefs.GetTaskData("6"));
        // Flattening checks only the stored numbers, so [[1,2],[3]] is compared as 1, 2, 3.
        Assert.Equal(new[] { 1, 2, 3 }, prefs.GetMergeNumberInfo().SelectMany(c => c));
        Assert.Equal(new[] { 1, -2 }, prefs.GetCardNumberInfo());
        DiamondMergeData diamond = prefs.GetDiamondMergeData().Single();
        Assert.Equal((2, 3), (diamond.ColumnIndex, diamond.LineIndex));
    }

    [Fact]
    public void StaticDataLoadsEveryShippedTableWhole()
    {
        using GameHost host = new GameHost().Launch();
        // When resourcesPath is null, the Resources folder beside the test binaries is used
        // instead.
        string data = Path.Combine(Player.resourcesPath ?? Path.Combine(System.AppContext.BaseDirectory, "Resources"), "Data");
        int Rows(string table) => JsonMapper.ToObject(File.ReadAllText(Path.Combine(data, table + ".json"))).Count;
        Assert.Equal(Rows("AudioData"), GameStaticDataManager.audioDataDic.Count);
        Assert.Equal(Rows("LevelData"), GameStaticDataManager.levelDataDic.Count);
        Assert.Equal(Rows("SkinData"), GameStaticDataManager.skinDataDic.Count);
        Assert.Equal(Rows("ChallengeData"), GameStaticDataManager.challengeDataDic.Count);
        Assert.Equal(Rows("DailyRewardData"), GameStaticDataManager.dailyRewardDataDic.Count);
        // All three difficulties 1, 2 and 3 are present, and no others.
        Assert.Equal(new[] { 1, 2, 3 }, GameStaticDataManager.challengeDataDic.Values.Select(c => c.Difficult).Distinct().OrderBy(d => d));
        // The daily rewards cover continuous days 1 to 7, in that order.
        Assert.Equal(Enumerable.Range(1, 7), GameStaticDataManager.dailyRewardDataDic.Values.Select(d => d.ContinuousDay));
        Assert.All(GameStaticDataManager.skinDataDic.Values, s => Assert.Equal(s.ID, s.Index));
    }
}
