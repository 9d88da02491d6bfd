/*
 * Covers how a normal game ends and its special cases: gem revives, the new-record and result
 * pages, pause, the tutorial and the guided first game, five-tile merges with a flying carry and a
 * diamond tile, and fragment rewards from chains. Saved builds the preferences for resuming a game
 * with a given board, cards and extra keys. Settle, DropAll and TeachDrop step frames until play
 * reaches a state. Each test owns its GameHost through using, and the fragment test makes a fresh
 * host for each pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EndgameTests
{
    const string Run = "UIRoot/UIGameRun/";
    const string Revive = "UIRoot/UIGameResurrection/Static_Image_Bg/";
    const string Teach = "UIRoot/UIGameTeach/";

    /// <summary>A saved game to resume: a board in columns (line 0 first; by default 3 and 9 as a checkerboard, so no
    /// card of +-1, +-2 on a tile not played before makes a merge), its cards, 60 gems, score 500 against a best of 100.</summary>
    static Action<GamePlayerPrefsManager> Saved(int[] cards, int[][] board = null, Action<GamePlayerPrefsManager> more = null)
    {
        return p =>
        {
            // Marks a saved game for PlayNormal to resume.
            p.SaveData("HaveGame", 1);
            // 60 gems. The first revive takes 15 (leaving 45), the second takes 25 (leaving 20),
            // and a diamond adds 1 (making 61).
            p.SaveData("PlayerToken", 60);
            // A score of 500 above a best of 100 makes the ending a new record unless "more"
            // lowers GameScore.
            p.SaveData("GameScore", 500);
            p.SaveData("PlayerScore", 100);
            p.SaveData("PlayerRevive", 2);
            p.SaveData("GameMaxNumber", 11);
            // The board is given as columns. The default puts 3 where column plus line is even and
            // 9 elsewhere: (0,0) holds 3 and (0,1) holds 9.
            p.SaveMergeNumberInfo(board != null ? board.Select(c => c.ToList()).ToList()
                : Enumerable.Range(0, 5).Select(c => Enumerable.Range(0, 5).Select(l => (c + l) % 2 == 0 ? 3 : 9).ToList()).ToList());
            p.SaveCardNumberInfo(cards.ToList());
            // Runs last, so it can overwrite any key above, for example GameScore 50.
            more?.Invoke(p);
        };
    }


    /// <summary>Frames until the condition holds (a chain may go on through random refills), at most a minute of play.</summary>
    static void Settle(Func<bool> done)
    {
        // 3600 frames, about a minute at 60 frames a second. The check after the loop fails the
        // test if play never settles.
        for (int i = 0; i < 3600 && !done(); i++) Player.Frame();
        Assert.True(done());
    }

    /// <summary>Drops every card left, each on its own tile of the given line.</summary>
    static void DropAll(GameHost host, int line)
    {
        // c goes up with each drop, so the cards land in columns 0, 1, 2 and so on. The loop stops
        // once the hand is empty.
        for (int c = 0; GameHost.Game.cardCtrls.Count > 0; c++) host.DropCard(c, line, 1.5f);
    }

    [Fact]
    public void OutOfCardsRevivesForFifteenThenTwentyFiveGems()
    {
        using GameHost host = new GameHost();
        host.PlayNormal(Saved(new[] { 1 }));
        // The only card is played, which empties the hand. The first revive page offers ads and
        // the first buy, but not the second buy.
        host.DropCard(0, 0);
        Assert.True(GameHost.Shown<UIGameResurrection>());
        Assert.True(GameHost.Active(Revive + "Button_WatchAds"));
        Assert.False(GameHost.Active(Revive + "Button_SecondBuyRes"));
        // 60 - 15 = 45 gems, both in memory and saved. Five new cards arrive and dragging resumes.
        host.Click(Revive + "Button_FirstBuyRes");
        Assert.False(GameHost.Shown<UIGameResurrection>());
        Assert.Equal(45, GameData.GameToken);
        Assert.Equal(45, GameHost.Prefs.GetIntData("PlayerToken"));
        Assert.Equal(5, GameHost.Game.cardCtrls.Count);
        Assert.True(GameHost.Game.isDrag);

        // Playing all five cards empties the hand again, so now only the second buy is offered.
        DropAll(host, 2);
        Assert.True(GameHost.Shown<UIGameResurrection>());
        Assert.False(GameHost.Active(Revive + "Button_FirstBuyRes"));
        host.Click(Revive + "Button_SecondBuyRes");
        // 45 - 25 = 20 gems, and the two saved revives are used up.
        Assert.Equal(20, GameHost.Prefs.GetIntData("PlayerToken"));
        Assert.Equal(0, GameHost.Prefs.GetIntData("PlayerRevive"));
        Assert.Equal(5, GameHost.Game.cardCtrls.Count);
        host.DropCard(0, 4);
        Assert.Equal(4, GameHost.Game.cardCtrls.Count);
        // A card still plays after the second revive, and the score stays at 500.
        Assert.Equal("500", host.Text(Run + "Anchors_Up/Text_Score"));
    }

    [Fact]
    public void RefusingTheReviveEndsTheGameWithNewRecordResultHomeAndContinue()
    {
        using GameHost host = new GameHost();
        host.PlayNormal(Saved(new[] { 1 }));
        host.DropCard(0, 0, 1f);
        Assert.True(GameHost.Shown<UIGameResurrection>());
        // The close button stays hidden at first and appears within two seconds.
        Assert.False(GameHost.Active(Revive + "Button_Close"));
        host.Run(2f);
        host.Click(Revive + "Button_Close");
        // 500 beats the best of 100, so the new-record page comes first. After five seconds the
        // result page shows 500 as the new saved best.
        Assert.True(GameHost.Shown<UIGameNewRecord>());
        Assert.Equal("500", host.Text("UIRoot/UIGameNewRecord/Text/Text_Score"));
        host.Run(5f);
        Assert.False(GameHost.Shown<UIGameNewRecord>());
        Assert.True(GameHost.Shown<UIGameResult>());
        Assert.Equal("500", host.Text("UIRoot/UIGameResult/Text_Score"));
        Assert.Equal("BEST:500", host.Text("UIRoot/UIGameResult/Text_MaxScore"));
        Assert.Equal(500, GameHost.Prefs.GetIntData("PlayerScore"));
        host.Click("UIRoot/UIGameResult/Button_Home");
        Assert.True(GameHost.Shown<UIGameStart>());
        Assert.False(GameHost.Shown<UIGameRun>());

        // no new best: straight to the result; Continue plays again once the interstitial has answered
        host.PlayNormal(Saved(new[] { 1 }, more: p => p.SaveData("GameScore", 50)));
        int games = GameData.GameCount;
        host.DropCard(0, 0);
        host.Click(Revive + "Button_Close");
        Assert.False(GameHost.Shown<UIGameNewRecord>());
        Assert.Equal("50", host.Text("UIRoot/UIGameResult/Text_Score"));
        Assert.Equal("BEST:100", host.Text("UIRoot/UIGameResult/Text_MaxScore"));
        // Continue first shows the "Again" interstitial, then a new game with score 0, one more
        // game counted, five cards and 25 tiles.
        host.Click("UIRoot/UIGameResult/Button_Continue");
        host.Run(2f);
        Assert.Contains(host.Log, l => l.Contains("OnShowAdInterstitial Again"));
        Assert.True(GameHost.Shown<UIGameRun>());
        Assert.False(GameHost.Shown<UIGameResult>());
        Assert.Equal(0, GameHost.Game.curScore);
        Assert.Equal(games + 1, GameData.GameCount);
        Assert.Equal(5, GameHost.Game.cardCtrls.Count);
        Assert.Equal(25, GameHost.Board().Length);
    }

    [Fact]
    public void PauseShowsTheInterstitialThenContinueRestartOrHome()
    {
        using GameHost host = new GameHost();
        host.PlayNormal(Saved(new[] { 1, 1, 1 }));
        int[] board = GameHost.Board();
        int games = GameData.GameCount;
        // Opening pause logs the "Pause" interstitial. The page shows the current score and the
        // best.
        host.Click(Run + "Anchors_Up/Button_Pause");
        Assert.Contains(host.Log, l => l.Contains("OnShowAdInterstitial Pause"));
        Assert.True(GameHost.Shown<UIGamePause>());
        Assert.Equal("500", host.Text("UIRoot/UIGamePause/Score_Text"));
        Assert.Equal("BEST:100", host.Text("UIRoot/UIGamePause/MaxScore_Text"));
        // The remove-ads purchase is attempted and logged as unpaid.
        host.Click("UIRoot/UIGamePause/Button_NoAds");
        Assert.Contains("[SDK] OnBuyGoogs mp_removeads 3.99 0 -> unpaid", host.Log);
        // Continue leaves the board and the three cards untouched.
        host.Click("UIRoot/UIGamePause/Button_Continue");
        Assert.False(GameHost.Shown<UIGamePause>());
        Assert.Equal(board, GameHost.Board());
        Assert.Equal(3, GameHost.Game.cardCtrls.Count);

        host.Click(Run + "Anchors_Up/Button_Pause");
        // Reset starts a new game with score 0 and counts it. The 500 that beat the best of 100 is
        // saved as the best.
        host.Click("UIRoot/UIGamePause/Button_Reset");
        host.Run(2f);
        Assert.True(GameHost.Shown<UIGameRun>());
        Assert.Equal(0, GameHost.Game.curScore);
        Assert.Equal(500, GameHost.Prefs.GetIntData("PlayerScore"));
        Assert.Equal(games + 1, GameData.GameCount);
        Assert.Equal(5, GameHost.Game.cardCtrls.Count);

        host.Click(Run + "Anchors_Up/Button_Pause");
        // Home closes both pause and the run and returns to the start page.
        host.Click("UIRoot/UIGamePause/Button_Home");
        Assert.True(GameHost.Shown<UIGameStart>());
        Assert.False(GameHost.Shown<UIGameRun>());
        Assert.False(GameHost.Shown<UIGamePause>());
    }

    /// <summary>UIGameTeach's front card (at the first card place) onto its tile of the given column.</summary>
    static void TeachDrop(GameHost host, int column)
    {
        // Single fails unless exactly one card lies within 1 unit of the first card place.
        Transform card = host.Find(Teach + "Anchors_Center/CardFrame").GetComponentsInChildren<CardRaycast>()
            .Select(r => r.transform).Single(t => Vector3.Distance(t.localPosition, UIGameTeach.DragCardPosition[0]) < 1f);
        // The tile in the given column. Single fails if that column has no tile or more than one.
        MergeRaycast tile = host.Find(Teach + "Anchors_Center/MergeFrame").GetComponentsInChildren<MergeRaycast>()
            .Single(r => r.mergeItem.ColumnIndex == column);
        Player.Drag(card.gameObject, Player.ScreenPosition(tile.transform));
        // Waits three seconds for the drop and its effects to finish before the next step.
        host.Run(3f);
    }

    [Fact]
    public void TutorialTeachesThreeDragsThenGuidesTheFirstGame()
    {
        using GameHost host = new GameHost().Launch();
        Assert.True(GameHost.Active(Teach + "Anchors_Center/Image_Arrow01") && GameHost.Active(Teach + "Static_Text_01"));
        // The first two drops go on column 1. Step one's text stays up after the first drop, and
        // the second drop moves on to step two.
        TeachDrop(host, 1);
        Assert.True(GameHost.Active(Teach + "Static_Text_01"));
        TeachDrop(host, 1);
        Assert.True(GameHost.Active(Teach + "Anchors_Center/Image_Arrow02") && GameHost.Active(Teach + "Static_Text_02"));
        Assert.False(GameHost.Active(Teach + "Static_Text_01"));
        Assert.False(GameHost.Active(Teach + "Button_Continue"));
        // The third drop goes on column 2 and ends with a 7 on the teaching board, which shows the
        // continue text.
        TeachDrop(host, 2);
        Assert.True(GameHost.Active(Teach + "Static_Text_03"));
        Assert.False(GameHost.Active(Teach + "Static_Text_02"));
        Assert.Equal(7, host.Find(Teach + "Anchors_Center/MergeFrame").GetComponentInChildren<MergeRaycast>().mergeItem.Number);
        // Continue leads into the first game in course mode, with the course guide's first finger
        // showing.
        host.Click(Teach + "Button_Continue");
        host.Run(2f);

        GameManager game = GameHost.Game;
        Assert.True(GameHost.Shown<UIGameRun>());
        Assert.True(game.isCourse);
        Assert.True(GameHost.Shown<UIGameCourse>());
        Assert.True(GameHost.Active("UIRoot/UIGameCourse/Image_Finger01"));
        host.DropCard(1, 2);
        Assert.Equal(2, game.mergeItemCtrls[1][2].Number);
        Assert.Equal(2, game.CourseStep);
        Assert.True(GameHost.Active("UIRoot/UIGameCourse/Image_Finger02"));
        Assert.Equal(0, GameHost.Prefs.GetIntData("GameCourse"));
        host.DropCard(2, 2, 0f);
        // The second guided drop sets off merges, so the test waits until dragging is allowed
        // again. By then the course has ended, GameCourse is saved as 1, and the tips page shows.
        Settle(() => game.isDrag);
        Assert.False(GameHost.Shown<UIGameCourse>());
        Assert.False(game.isCourse);
        Assert.Equal(1, GameHost.Prefs.GetIntData("GameCourse"));
        Assert.True(GameHost.Shown<UIGameTips>());
        Assert.Equal(GameStaticData.CourseTips, host.Text("UIRoot/UIGameTips/Text/Text_Tips"));
        host.Click("UIRoot/UIGameTips/Static_Image");
        Assert.False(GameHost.Shown<UIGameTips>());

        // The relaunch opens the challenge and daily reward pages. They are closed so the start
        // page's settings button can be clicked, and the beginner guide then reopens the tutorial
        // at step one.
        host.Launch();
        UIManager.Instance.ClosePage<UIGameChallenge>();
        UIManager.Instance.ClosePage<UIGameDailyReward>();
        Assert.False(GameHost.Shown<UIGameTeach>());
        host.Click("UIRoot/UIGameStart/Anchors_Up/Button_Animation/ButtonFrame/Button_Settings");
        host.Click("UIRoot/UIGameSetting/Button_BeginnerGuide");
        Assert.True(GameHost.Shown<UIGameTeach>());
        Assert.True(GameHost.Active(Teach + "Static_Text_01"));
    }

    [Fact]
    public void CardOnATileTheTutorialForbidsGoesBackAndChangesNothing()
    {
        using GameHost host = new GameHost().Launch();
        // Skipping the tutorial goes straight to the guided first game.
        host.Click(Teach + "Anchors_UpRight/Button_Skip");
        host.Run(2f);
        GameManager game = GameHost.Game;
        int[] board = GameHost.Board();
        CardCtrl front = game.cardCtrls[0];
        // On both forbidden tiles, DetectionCourse refuses the drop. The board, the front card and
        // its place, the hand of five, the course step, the merge step and all highlights stay as
        // they were.
        foreach ((int c, int l) in new[] { (2, 2), (0, 0) })
        {
            Assert.False(game.DetectionCourse(game.mergeItemCtrls[c][l].gameobject.GetComponent<MergeRaycast>()));
            host.DropCard(c, l);
            Assert.Equal(board, GameHost.Board());
            Assert.Same(front, game.cardCtrls[0]);
            Assert.Equal(5, game.cardCtrls.Count);
            Assert.Equal((Vector3)UIGameRun.DragCardPosition[0], front.transform.localPosition);
            Assert.Equal(1, game.CourseStep);
            Assert.True(GameHost.Shown<UIGameCourse>());
            Assert.True(game.isDrag);
            Assert.Equal(0, game.mergeStep);
            Assert.DoesNotContain(game.mergeItemCtrls.SelectMany(col => col), m => m.gameobject.transform.Find("HighLight").gameObject.activeSelf);
        }
    }

    [Fact]
    public void MergeOfFiveSendsTheCarryToTheSmallestTileAndADiamondPaysAGem()
    {
        using GameHost host = new GameHost();
        int[][] board =
        {
            new[] { 1, 31, 30, 31, 30 }, new[] { 32, 33, 10, 33, 32 }, new[] { 34, 10, 9, 10, 34 },
            new[] { 36, 37, 10, 37, 36 }, new[] { 38, 39, 38, 39, 38 },
        };
        host.PlayNormal(Saved(new[] { 1, 1 }, board, p =>
        {
            p.SaveDiamondInfo(new List<DiamondMergeData> { new DiamondMergeData { ColumnIndex = 1, LineIndex = 2 } });
            p.SaveData("PlayerLevel", 30); // the last level: no level-up gem
        }));
        GameManager game = GameHost.Game;
        Assert.True(game.mergeItemCtrls[1][2].isDiamond);
        host.DropCard(2, 2, 0f);

        // frame by frame until the carry lands: the tile it lands on held the board's smallest number and goes up by one
        CarryCtrl carry = null;
        Dictionary<MergeItemCtrl, int> before = null;
        List<Vector3> path = new List<Vector3>();
        // Runs up to 600 frames, until a carry has appeared and gone again. Each frame records the
        // carry's position and a snapshot of every tile's number taken before the step, so the
        // last snapshot shows the board just before the carry landed.
        for (int frame = 0; frame < 600 && (carry == null || game.curCarry != null); frame++)
        {
            carry = carry ?? game.curCarry;
            if (carry != null) path.Add(carry.transform.localPosition);
            before = game.mergeItemCtrls.SelectMany(col => col).ToDictionary(m => m, m => m.Number);
            Player.Frame();
        }
        Assert.NotNull(carry);
        Assert.Null(game.curCarry);
        // Exactly one tile went up by one, and it held the smallest number on the board (here the
        // 1).
        MergeItemCtrl raised = before.Keys.Single(m => m.Number == before[m] + 1);
        Assert.Equal(before.Values.Min(), before[raised]);
        Assert.True(Vector3.Distance(raised.transform.position, carry.transform.position) < 1f);
        // from the middle column to line 0 of the leftmost one: the path bows to its usual side; only a carry that starts in the leftmost column turns it
        Vector3 way = path[path.Count - 1] - path[0];
        // Adds up the 2D cross product of the overall direction with each point's offset from the
        // start. A negative sum puts the path on the clockwise side of the straight line.
        Assert.True(path.Sum(p => way.x * (p.y - path[0].y) - way.y * (p.x - path[0].x)) < 0f);
        Assert.Equal(11, game.mergeItemCtrls[2][1].Number);

        Settle(() => game.isDrag);
        host.Run(1f);
        // The diamond pays one gem (60 to 61) and is gone from the board.
        Assert.Equal(61, GameData.GameToken);
        Assert.Equal(61, GameHost.Prefs.GetIntData("PlayerToken"));
        Assert.Equal(1, game.rewardDiamond);
        Assert.DoesNotContain(game.mergeItemCtrls.SelectMany(col => col), m => m.isDiamond);
        Assert.Equal("61", host.Text(Run + "Anchors_UpRight/Diamond/Text_Num"));
    }

    [Fact]
    public void ChainOfFourFromLevelFiveGivesFragmentsAtMostOnceAMinute()
    {
        // +1 on the 9 makes three 10s; each merge lets the next row fall in beside it: 11s, 12s, 13s
        int[][] board =
        {
            new[] { 30, 31, 30, 31, 30 }, new[] { 10, 11, 40, 41, 40 }, new[] { 9, 12, 13, 42, 43 },
            new[] { 10, 11, 12, 13, 44 }, new[] { 32, 33, 32, 33, 32 },
        };
        foreach (bool minuteAgo in new[] { true, false })
        {
            using GameHost host = new GameHost();
            host.PlayNormal(Saved(new[] { 1, 1 }, board, p => p.SaveData("PlayerLevel", 5)));
            // Puts the last fragment time 61 seconds back, so a minute has passed. The other pass
            // keeps the game's own time and expects no fragments.
            if (minuteAgo) GameHost.Game.lastDebrisDate = DateTime.Now.AddSeconds(-61);
            host.DropCard(2, 0, 0f);
            Settle(() => GameHost.Game.isDrag);
            Assert.Equal(14, GameHost.Game.mergeItemCtrls[1][0].Number);
            if (minuteAgo)
            {
                int got = GameHost.Game.debrisCount;
                // The chain pays 1 to 3 fragments, and the same count is kept in memory, in saved
                // preferences and on the double button's label.
                Assert.InRange(got, 1, 3);
                Assert.Equal(got, GameData.DebrisCount);
                Assert.Equal(got, GameHost.Prefs.GetIntData("DebrisCount"));
                Assert.Equal(got.ToString(), host.Text(Run + "Anchors_UpLeft/Button_Double/Text_Num"));
            }
            else
            {
                // With less than a minute since the last fragments, none are saved and the double
                // button stays hidden.
                Assert.Equal(0, GameHost.Prefs.GetIntData("DebrisCount"));
                Assert.False(GameHost.Active(Run + "Anchors_UpLeft/Button_Double"));
            }
        }
    }
}
