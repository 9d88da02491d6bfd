/*
 * Drives the daily challenge end to end inside a hosted game. Each test first seeds saved
 * preferences, then launches, reads UI text and sprites by their hierarchy path, and plays with
 * card drops, clicks and timed runs of frames. Tasks sets up today's three tasks. SavedRun adds a
 * mid-run of task 3 on top of them, so a test can start with a chosen number of moves left and a
 * chosen card queue. Each test then follows one path: playing, winning, reviving, losing,
 * resuming, weekly rewards, a finished task, and the day and week rollover.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChallengeTests
{
    /// <summary>
    /// Paths are built by joining these prefixes with child names, so each prefix has to end with a
    /// slash.
    /// </summary>
    const string Page = "UIRoot/UIGameChallenge/";
    const string Run = "UIRoot/UIGameRun/";
    /// <summary>
    /// The two in-run labels the tests read to follow the run, for example "25 moves" and the
    /// target progress "0/2".
    /// </summary>
    const string Moves = Run + "Anchors_Center/Challenge_Text_RemainingTimes";
    const string Progress = Run + "Anchors_Up/Challenge_TargetProgress/Text_Num";

    /// <summary>Today's tasks 1, 3, 5 (one per difficulty; task 3: two tiles of 7 in 25 moves, 10 gems), none done.</summary>
    static void Tasks(GamePlayerPrefsManager p)
    {
        // The three ids come back in this order, and the second one (task 3) is shown in the Task2
        // slot.
        p.SaveChallengeTask(new List<int> { 1, 3, 5 });
        // 0 marks a task as not done. After a win, GetTaskData("3") reads 1.
        foreach (int t in new[] { 1, 3, 5 }) p.SaveTasksData(t.ToString(), 0);
    }

    /// <summary>A saved run of task 3: a 7 by +1 on (0,0) and one by +1 on (4,0); the other tiles never merge.</summary>
    static Action<GamePlayerPrefsManager> SavedRun(int step, params int[] cards) => p =>
    {
        // Tasks goes first so the challenge page still has today's tasks when the run ends.
        Tasks(p);
        // 50 gems. The win adds 10 and leaves 60, and the 30-gem revive leaves 20.
        p.SaveData("PlayerToken", 50);
        // These two keys together mark a saved run of task 3 for the launch to resume.
        p.SaveData("HaveChallenge", 1);
        p.SaveData("ChallengeIndex", 3);
        // Step is the number of moves left. For example, SavedRun(1, 1, 1) leaves one move and two
        // cards of 1.
        p.SaveData("ChallengeStep", step);
        p.SaveData("ChallengeFillCount", 20);
        p.SaveData("ChallengeReachCount", 0);
        p.SaveData("ChallengeReviveCount", 1);
        // Columns 0 and 4 start 5, 6, 6. A +1 card on the 5 makes three 6s, which merge into one 7
        // for the target. Every other number differs from its neighbours.
        p.SaveChallengeMergeNumberInfo(new List<List<int>> { new List<int> { 5, 6, 6, 10, 11 }, new List<int> { 12, 13, 14, 15, 16 },
            new List<int> { 17, 18, 19, 20, 21 }, new List<int> { 22, 23, 24, 25, 26 }, new List<int> { 5, 6, 6, 27, 28 } });
        // The card queue, front first. SavedRun(10, 1) leaves one card with ten moves, so the
        // cards run out before the moves do.
        p.SaveChallengeCardNumberInfo(cards.ToList());
    };

    /// <summary>
    /// Compared with names such as "Num_07" to check which number a tile or target image shows.
    /// </summary>
    static string Sprite(GameHost host, string path) => host.Find(path).GetComponent<Image>().sprite.name;
    /// <summary>
    /// Fires a button's onClick directly instead of clicking it, so it also reaches a button that
    /// is hidden. The tests use this to show that a hidden button has no effect even when its
    /// handler runs.
    /// </summary>
    static void Invoke(string pathInPage) => GameHost.Page<UIGameChallenge>().transform.Find(pathInPage).GetComponent<Button>().onClick.Invoke();

    [Fact]
    public void PlayingATaskShowsItsTargetAndCountsMovesDown()
    {
        using GameHost host = new GameHost().LaunchPlayed(Tasks);
        // With tasks saved, the launch opens the challenge page. Task2 describes task 3: two 7s in
        // 25 moves for 10 gems, not yet done.
        Assert.True(GameHost.Shown<UIGameChallenge>());
        Assert.Equal("Merge 2 tiles of 7 in 25 moves", host.Text(Page + "Task2/Text_Target"));
        Assert.Equal("Num_07", Sprite(host, Page + "Task2/Image_Num"));
        Assert.Equal("10", host.Text(Page + "Task2/Text_Reward"));
        Assert.False(GameHost.Active(Page + "Task2/Image_Done"));

        // Player.Click reports whether the click landed on the button.
        Assert.True(Player.Click(host.Find(Page + "Task2/Button_Play")));
        Assert.False(GameHost.Shown<UIGameChallenge>());
        Assert.True(GameHost.Shown<UIGameTarget>());
        Assert.Equal("Merge 2 tiles of 7 in 25 moves", host.Text("UIRoot/UIGameTarget/Image_ChallengeTarget/Text_Target"));
        Assert.Equal("0/2", host.Text("UIRoot/UIGameTarget/Image_ChallengeTarget/Text_TargetNum"));
        Assert.Equal("Num_07", Sprite(host, "UIRoot/UIGameTarget/Image_ChallengeTarget/Image_NumBox"));
        // The target panel closes by itself within three seconds and play begins on a 5 by 5 board
        // with five cards.
        host.Run(3f);
        Assert.False(GameHost.Shown<UIGameTarget>());
        Assert.Equal((GameType.Challenge, 3), (GameHost.Game.gameType, GameHost.Game.challengeIndex));
        Assert.Equal("25 moves", host.Text(Moves));
        Assert.Equal("0/2", host.Text(Progress));
        Assert.Equal(25, GameHost.Board().Length);
        Assert.Equal(5, GameHost.Game.cardCtrls.Count);

        // Each drop costs one move (25 to 24). The move count is also saved to ChallengeStep,
        // which a relaunch resumes from.
        host.DropCard(2, 2);
        Assert.Equal("24 moves", host.Text(Moves));
        Assert.Equal(24, GameHost.Prefs.GetIntData("ChallengeStep"));
    }

    [Fact]
    public void TargetTilesFlyToTheTargetAndTheWinPaysTheRewardAndMarksTheTaskDone()
    {
        using GameHost host = new GameHost().LaunchPlayed(SavedRun(25, 1, 1, 1, 1, 1));
        // Gives the saved run time to load before the first drag.
        host.Run(2f);
        Transform effects = host.Find(Run + "Anchors_Center/MergeEffectFrame").transform;
        Vector3 target = host.Find(Run + "Anchors_Up/Challenge_TargetProgress/Image_Num").transform.position;
        Player.Drag(GameHost.Game.cardCtrls[0].gameobject, Player.ScreenPosition(GameHost.Game.mergeItemCtrls[0][0].transform));
        Transform flying = null;
        // Polls up to 300 frames for an active clone in the effect frame showing Num_07, which is
        // the 7 flying off to the target.
        for (int i = 0; i < 300 && flying == null; i++)
        {
            Player.Frame();
            flying = Enumerable.Range(0, effects.childCount).Select(effects.GetChild)
                .FirstOrDefault(t => t.gameObject.activeSelf && t.name == "MergeItem(Clone)" && t.GetComponent<Image>().sprite.name == "Num_07");
        }
        Assert.NotNull(flying);
        float start = Vector3.Distance(flying.position, target);
        host.Run(0.3f);
        // Within 0.3 seconds the flying tile must close at least a tenth of its distance to the
        // target image.
        Assert.True(Vector3.Distance(flying.position, target) < start * 0.9f);
        host.Run(3f);
        // Once it lands, progress reads 1/2, no 7 is left on the board, and one move has been
        // spent.
        Assert.Equal("1/2", host.Text(Progress));
        Assert.DoesNotContain(7, GameHost.Board());
        Assert.Equal("24 moves", host.Text(Moves));

        // The same merge in column 4 makes the second 7, so the Win panel opens straight after the
        // drop.
        host.DropCard(4, 0);
        Assert.True(GameHost.Shown<UIGameChallengeResult>());
        Assert.True(GameHost.Active("UIRoot/UIGameChallengeResult/Win") && !GameHost.Active("UIRoot/UIGameChallengeResult/Lose"));
        Assert.Equal("10", host.Text("UIRoot/UIGameChallengeResult/Win/Reward/Text_GemNum"));
        // The task is saved as done before the reward is collected.
        Assert.Equal(1, GameHost.Prefs.GetTaskData("3"));
        host.Click("UIRoot/UIGameChallengeResult/Win/Button_Get");
        host.Run(3f);
        Assert.Equal(GameStateEnum.Start, GameStateManager.Instance.gameState);
        // 50 + 10 = 60 gems, both in memory and in saved preferences.
        Assert.Equal(60, GameData.GameToken);
        Assert.Equal(60, GameHost.Prefs.GetIntData("PlayerToken"));
        Assert.True(GameHost.Shown<UIGameStart>() && GameHost.Shown<UIGameChallenge>());
        Assert.True(GameHost.Active(Page + "Task2/Image_Done"));
        Assert.False(GameHost.Active(Page + "Task2/Button_Play"));
        // One win puts the weekly count at 1 of 21.
        Assert.Equal("1/21", host.Text(Page + "Week/Text_Count"));
        Assert.Equal(1, GameHost.Prefs.GetIntData("ChallengeSuccessCount"));
    }

    [Fact]
    public void OutOfMovesThirtyGemsGiveFiveMovesAndFullCardsThatARestartKeeps()
    {
        using GameHost host = new GameHost().LaunchPlayed(SavedRun(1, 1, 1));
        host.Run(2f);
        // The drop spends the last move while the target is still 0/2, so the revive page opens.
        host.DropCard(2, 0);
        Assert.True(GameHost.Shown<UIGameChallengeResurrection>());
        Assert.Equal("0/2", host.Text("UIRoot/UIGameChallengeResurrection/Static_Image_Bg/Text_Num"));
        // The first buy takes 30 of the 50 gems. It gives 5 moves and a full hand of five cards,
        // and dragging is allowed again.
        host.Click("UIRoot/UIGameChallengeResurrection/Static_Image_Bg/Button_FirstBuyRes");
        Assert.False(GameHost.Shown<UIGameChallengeResurrection>());
        Assert.Equal(20, GameData.GameToken);
        Assert.Equal("5 moves", host.Text(Moves));
        Assert.Equal(5, GameHost.Game.cardCtrls.Count);
        Assert.True(GameHost.Game.isDrag);

        // Relaunching resumes the revived state (5 moves, 5 cards), which shows the revive was
        // saved.
        host.Launch();
        host.Run(2f);
        Assert.True(GameHost.Shown<UIGameRun>());
        Assert.Equal("5 moves", host.Text(Moves));
        Assert.Equal(5, GameHost.Game.cardCtrls.Count);
    }

    [Theory]
    [InlineData("Button_TryAgain")]
    [InlineData("Button_Home")]
    [InlineData("Button_Back")]
    public void OutOfCardsRefusedShowsTheLosePanel(string button)
    {
        using GameHost host = new GameHost().LaunchPlayed(SavedRun(10, 1));
        host.Run(2f);
        // The only card is played, so the cards run out with moves still left. Closing the revive
        // page refuses the revive.
        host.DropCard(2, 0);
        host.Click("UIRoot/UIGameChallengeResurrection/Static_Image_Bg/Button_Close");
        Assert.True(GameHost.Shown<UIGameChallengeResult>());
        Assert.True(GameHost.Active("UIRoot/UIGameChallengeResult/Lose") && !GameHost.Active("UIRoot/UIGameChallengeResult/Win"));
        host.Click("UIRoot/UIGameChallengeResult/Lose/" + button);
        host.Run(2f);
        Assert.False(GameHost.Shown<UIGameChallengeResult>());
        // Try Again starts task 3 fresh: 25 moves, 0/2 and five cards.
        if (button == "Button_TryAgain")
        {
            Assert.True(GameHost.Shown<UIGameRun>());
            Assert.Equal((GameType.Challenge, 3), (GameHost.Game.gameType, GameHost.Game.challengeIndex));
            Assert.Equal("25 moves", host.Text(Moves));
            Assert.Equal("0/2", host.Text(Progress));
            Assert.Equal(5, GameHost.Game.cardCtrls.Count);
            return;
        }
        // Home and Back both return to the start state. Only Back leaves the challenge page open,
        // and the task stays not done.
        Assert.Equal(GameStateEnum.Start, GameStateManager.Instance.gameState);
        Assert.True(GameHost.Shown<UIGameStart>());
        Assert.Equal(button == "Button_Back", GameHost.Shown<UIGameChallenge>());
        Assert.Equal(0, GameHost.Prefs.GetTaskData("3"));
    }

    [Fact]
    public void LeavingMidChallengeAndStartingAgainBringsTheRunBack()
    {
        using GameHost host = new GameHost().LaunchPlayed(SavedRun(10, 1, 1, 1));
        host.Run(2f);
        // Makes one move before recording the board, cards and labels that the relaunch has to
        // restore exactly.
        host.DropCard(2, 2);
        int[] board = GameHost.Board();
        int[] cards = GameHost.Game.cardCtrls.Select(c => c.Number).ToArray();
        (string moves, string progress) = (host.Text(Moves), host.Text(Progress));

        host.Launch();
        host.Run(2f);
        Assert.True(GameHost.Shown<UIGameRun>());
        Assert.Equal((GameType.Challenge, 3), (GameHost.Game.gameType, GameHost.Game.challengeIndex));
        Assert.Equal(board, GameHost.Board());
        Assert.Equal(cards, GameHost.Game.cardCtrls.Select(c => c.Number));
        Assert.Equal((moves, progress), (host.Text(Moves), host.Text(Progress)));
    }

    [Fact]
    public void WeeklyRewardIsTakenOnceOnlyAtItsCountAndTheMarkGoes()
    {
        using GameHost host = new GameHost().LaunchPlayed(p => p.SaveData("ChallengeSuccessCount", 6));
        // The mark on the start page's challenge button shows that a weekly reward can be
        // collected.
        Assert.True(GameHost.Active("UIRoot/UIGameStart/Anchors_Down/Button_Challenge/Button_Image/Image_Reward"));
        Assert.Equal("6/21", host.Text(Page + "Week/Text_Count"));
        Assert.False(GameHost.Active(Page + "Week/Reward2/Button_Get"));
        // Running the hidden handler for reward 2 still saves nothing for it.
        Invoke("Week/Reward2/Button_Get");
        Assert.Equal(0, GameHost.Prefs.GetIntData("ChallengeReceiveReward2"));

        host.Click(Page + "Week/Reward1/Button_Get");
        host.Run(1f);
        // After claiming reward 1 the player holds 26 gems, and ChallengeReceiveReward1 is saved
        // as 1.
        Assert.Equal(26, GameData.GameToken);
        Assert.Equal(1, GameHost.Prefs.GetIntData("ChallengeReceiveReward1"));
        Assert.True(GameHost.Active(Page + "Week/Reward1/Image_Geted"));
        Assert.False(GameHost.Active(Page + "Week/Reward1/Button_Get"));
        // Running the claimed button's handler again pays nothing, so the saved total stays 26.
        Invoke("Week/Reward1/Button_Get");
        host.Run(2f);
        Assert.Equal(26, GameHost.Prefs.GetIntData("PlayerToken"));

        host.Click(Page + "Button_Close");
        Assert.True(GameHost.Shown<UIGameStart>());
        // With nothing left to collect, the mark on the start page is gone.
        Assert.False(GameHost.Active("UIRoot/UIGameStart/Anchors_Down/Button_Challenge/Button_Image/Image_Reward"));
    }

    [Fact]
    public void ADoneTaskCannotBePlayedAgain()
    {
        using GameHost host = new GameHost().LaunchPlayed(p => { Tasks(p); p.SaveTasksData("3", 1); });
        Assert.True(GameHost.Active(Page + "Task2/Image_Done"));
        Assert.False(GameHost.Active(Page + "Task2/Button_Play"));
        Assert.True(GameHost.Active(Page + "Task1/Button_Play"));
        // The handler of the hidden Play button starts no game, and the challenge page stays open.
        Invoke("Task2/Button_Play");
        host.Run(1f);
        Assert.Equal(GameStateEnum.Start, GameStateManager.Instance.gameState);
        Assert.NotEqual(GameType.Challenge, GameHost.Game.gameType);
        Assert.True(GameHost.Shown<UIGameChallenge>());
    }

    [Fact]
    public void ANewDayPicksNewTasksAndANewWeekResetsTheCountAndTheRewards()
    {
        using GameHost host = new GameHost();
        // All of yesterday's tasks are done, sign-in was yesterday, the week has 10 wins and
        // reward 1 has been claimed.
        host.LaunchPlayed(p =>
        {
            Tasks(p);
            foreach (string t in new[] { "1", "3", "5" }) p.SaveTasksData(t, 1);
            p.SaveSignInTime(DateTime.Now.Date.AddDays(-1).ToString());
            p.SaveData("ChallengeSuccessCount", 10);
            p.SaveData("ChallengeReceiveReward1", 1);
        });
        // A new day picks new tasks, one for each difficulty 1, 2 and 3 in that order, all not
        // done.
        Assert.Equal(new[] { 1, 2, 3 }, GameData.ChallengeTask.Select(t => GameStaticDataManager.GetChallengeDataBaseIndex(t).Difficult));
        Assert.All(GameData.ChallengeTask, t => Assert.Equal(0, GameHost.Prefs.GetTaskData(t.ToString())));
        Assert.True(GameHost.Shown<UIGameChallenge>());
        Assert.All(new[] { 1, 2, 3 }, i => Assert.True(GameHost.Active(Page + "Task" + i + "/Button_Play")));
        // A new day keeps the weekly count and the claimed reward.
        Assert.Equal("10/21", host.Text(Page + "Week/Text_Count"));
        Assert.Equal(1, GameHost.Prefs.GetIntData("ChallengeReceiveReward1"));

        List<int> tasks = GameData.ChallengeTask;
        // Moving SignInMonday back a week starts a new week on relaunch. Same-day tasks are kept,
        // while the count and all three reward flags are reset.
        GameHost.Prefs.SaveData("SignInMonday", DateTime.Now.Date.AddDays(-7).ToString());
        host.Launch();
        Assert.Equal(tasks, GameData.ChallengeTask);
        Assert.Equal(0, GameData.ChallengeSuccessCount);
        Assert.Equal("0/21", host.Text(Page + "Week/Text_Count"));
        Assert.All(new[] { 1, 2, 3 }, i => Assert.Equal(0, GameHost.Prefs.GetIntData("ChallengeReceiveReward" + i)));
        Assert.False(GameHost.Active(Page + "Week/Reward1/Image_Geted"));
    }
}
