using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    const string Run = "UIRoot/UIGameRun/";

    static MergeItemCtrl Tile(int c, int l) => GameHost.Game.mergeItemCtrls[c][l];
    static int[] Cards() => GameHost.Game.cardCtrls.Select(c => c.Number).ToArray();
    /// <summary>
    /// Tells a removed tile from the one that fell into its place, since both are read at the same
    /// column and line.
    /// </summary>
    static bool OnBoard(MergeItemCtrl m) => GameHost.Game.mergeItemCtrls.Any(col => col.Contains(m));

    [Fact]
    public void PlayDropsCardsMergesChainsRefillsAndVanishes()
    {
        using GameHost host = new GameHost();
        // Level 20 so the experience bar's scale at that level, 2500, is checked below.
        host.PlayNormal(p => { GameHost.SavedGame(new[] { 1, -1, 2, -2, 1 }, (0, 0, 4), (1, 0, 5), (2, 0, 5), (1, 1, 6), (2, 1, 6), (4, 0, 1))(p); p.SaveData("PlayerLevel", 20); });
        GameManager game = GameHost.Game;
        Assert.Equal((GameStateEnum.Run, GameStateEnum.Start), (GameStateManager.Instance.gameState, GameStateManager.Instance.LastGameState.state));
        // Lowered to 2 so the second drop of this test already makes a diamond.
        game.diamondNeedStep = 2;
        Assert.Equal(25, GameHost.Board().Length);
        Assert.Equal("+1", host.Text(Run + "Anchors_Center/CardFrame/Card(Clone)[4]/Text_Num"));

        // 4+1 = 5 merges with the two 5s into 6, which chains with the two 6s that fall in beside it: 7
        host.DropCard(0, 0, 8f);
        Assert.Equal(7, Tile(0, 0).Number);
        Assert.All(game.mergeItemCtrls, col => Assert.Equal(5, col.Count));
        Assert.Equal(new[] { 10 + 5 + 2, 10 + 10 + 2 }, new[] { Tile(1, 0).Number, Tile(2, 0).Number });
        // The three 5s and three 6s give at least 150 + 180 = 330, the floor the experience check
        // below uses too.
        Assert.True(game.curScore >= 50 * 3 + 60 * 3);
        Assert.Equal(game.curScore.ToString(), host.Text(Run + "Anchors_Up/Text_Score"));
        Assert.Equal(20, GameData.Level);
        Assert.True(GameData.Exp >= 330);
        Assert.Equal((float)GameData.Exp / 2500, host.Find(Run + "Anchors_Up/Level/Image_ProgressBar").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(7, game.curMaxNumber);
        Assert.Equal(7, GameHost.Prefs.GetIntData("GameMaxNumber"));
        Transform strip = host.Find(Run + "Anchors_Up/NormalTarget/ScrollView/Viewport/Content").transform;
        Assert.True(strip.GetChild(6).Find("Image_NumGrayBg").GetComponent<Animator>().enabled);
        Assert.Equal(1f, strip.GetChild(5).Find("Image_NumGrayBg/Image_Num").GetComponent<Image>().fillAmount);
        // The front card is used up and the other four move forward.
        Assert.Equal(new[] { -1, 2, -2, 1 }, Cards().Take(4));
        Assert.Equal(5, game.cardCtrls.Count);
        Assert.All(game.cardCtrls, c => Assert.True(c.gameobject.activeSelf));
        // isDrag true means the board takes drags again once the merges have settled.
        Assert.Equal(1, game.mergeStep);
        Assert.True(game.isDrag);

        // let go away from the board: the card goes back to the front place
        Player.Drag(game.cardCtrls[0].gameobject, new Vector2(100, 100));
        host.Run(1f);
        Assert.Equal(-1, game.cardCtrls[0].Number);
        Assert.Equal((Vector3)UIGameRun.DragCardPosition[0], game.cardCtrls[0].transform.localPosition);
        Assert.Equal(1, game.mergeStep);

        // 1-1 = 0: the tile vanishes, the column falls and refills; the second drop reaches diamondNeedStep
        host.DropCard(4, 0);
        Assert.Equal(31, Tile(4, 0).Number);
        Assert.Equal(5, game.mergeItemCtrls[4].Count);
        Assert.Equal(new[] { 2, -2, 1 }, Cards().Take(3));
        // After this drop four cards remain.
        Assert.Equal(4, game.cardCtrls.Count);
        // The diamond lands at (4,4), the top of the column just refilled.
        Assert.True(Tile(4, 4).isDiamond);
        Assert.True(game.isHaveDiamond);
    }

    [Fact]
    public void LevelUpShowsTheNewLevelAndCloseGivesItsGem()
    {
        using GameHost host = new GameHost();
        // 1+1 = 2 joins the two 2s beside it into a 3, with enough experience for level 2.
        host.PlayNormal(GameHost.SavedGame(new[] { 1, 1, 1, 1, 1 }, (0, 0, 1), (1, 0, 2), (2, 0, 2)));
        host.DropCard(0, 0);
        Assert.Equal(3, Tile(0, 0).Number);
        Assert.Equal(2, GameData.Level);
        Assert.True(GameHost.Shown<UIGameLevelUp>());
        Assert.Equal("2", host.Text("UIRoot/UIGameLevelUp/Level/Text_Level"));
        Assert.Equal("2", host.Text(Run + "Anchors_Up/Level/Text_LevelNow"));
        // The level-up gem is not paid while the page is shown.
        Assert.Equal(20, GameData.GameToken);

        Assert.True(Player.Click(host.Find("UIRoot/UIGameLevelUp/Level/Button_Close")));
        Assert.False(GameHost.Shown<UIGameLevelUp>());
        // Close swaps the level-up page for the reward page, which closes itself within two
        // seconds and pays one gem: 20 + 1 = 21, in memory, in the save and on the counter.
        Assert.True(GameHost.Shown<UIGameReward>());
        host.Run(2f);
        Assert.False(GameHost.Shown<UIGameReward>());
        Assert.Equal(21, GameData.GameToken);
        Assert.Equal(21, GameHost.Prefs.GetIntData("PlayerToken"));
        Assert.Equal("21", host.Text(Run + "Anchors_UpRight/Diamond/Text_Num"));
    }

    [Fact]
    public void HammerAndRainbowPayTheirGemsOrOpenTheShopWhenShort()
    {
        using GameHost host = new GameHost();
        // 35 gems pay the hammer's 10 and then the rainbow's 20, leaving 5, too few for either
        // again.
        host.PlayNormal(p => { GameHost.SavedGame(new[] { 1, 1, 1, 1, 1 }, (0, 0, 1), (4, 0, 1))(p); p.SaveData("PlayerToken", 35); });
        GameManager game = GameHost.Game;

        MergeItemCtrl hit = Tile(3, 0);
        host.Click(Run + "Anchors_Right/Button_Hammer");
        Assert.True(game.isHammer);
        Assert.True(GameHost.Shown<UIGameMask>());
        Assert.True(Player.Click(hit.gameobject));
        host.Run(3f);
        Assert.False(OnBoard(hit));
        Assert.Equal(26, Tile(3, 0).Number);
        Assert.Equal(25, GameData.GameToken);
        Assert.False(game.isHammer);
        Assert.False(GameHost.Shown<UIGameMask>());

        MergeItemCtrl[] ones = { Tile(0, 0), Tile(4, 0) };
        host.Click(Run + "Anchors_Right/Button_Rainbow");
        Assert.True(game.isRainbow);
        // The rainbow on a 1 removes both 1s set above, at (0,0) and (4,0).
        Assert.True(Player.Click(ones[1].gameobject));
        host.Run(3f);
        Assert.DoesNotContain(ones, OnBoard);
        Assert.Equal((11, 31), (Tile(0, 0).Number, Tile(4, 0).Number));
        Assert.Equal(5, GameData.GameToken);
        Assert.Equal(5, GameHost.Prefs.GetIntData("PlayerToken"));
        Assert.Equal("5", host.Text(Run + "Anchors_UpRight/Diamond/Text_Num"));

        // short of gems: the shop opens, nothing is armed or paid
        foreach (string tool in new[] { "Button_Hammer", "Button_Rainbow" })
        {
            host.Click(Run + "Anchors_Right/" + tool);
            Assert.True(GameHost.Shown<UIGameShop>());
            UIManager.Instance.ClosePage<UIGameShop>();
        }
        Assert.False(game.isHammer || game.isRainbow);
        Assert.True(game.isDrag);
        Assert.Equal(5, GameData.GameToken);
    }

    [Fact]
    public void ResumeBringsBackTheSavedBoardCardsScoreAndDiamond()
    {
        using GameHost host = new GameHost();
        host.PlayNormal(p =>
        {
            GameHost.SavedGame(new[] { 1, -2, 2, -1, 1 }, (0, 0, 1), (1, 0, 2), (2, 0, 2))(p);
            p.SaveData("GameScore", 40);
            p.SaveData("PlayerLevel", 20);
            p.SaveDiamondInfo(new List<DiamondMergeData> { new DiamondMergeData { ColumnIndex = 1, LineIndex = 3 } });
        });
        // the save comes back as saved
        Assert.Equal(new[] { 1, 11, 12, 13, 14, 2, 16, 17, 18, 19, 2, 21, 22, 23, 24 }, GameHost.Board().Take(15));
        Assert.Equal(new[] { 1, -2, 2, -1, 1 }, Cards());
        Assert.Equal(40, GameHost.Game.curScore);
        Assert.Equal("40", host.Text(Run + "Anchors_Up/Text_Score"));
        Assert.True(Tile(1, 3).isDiamond);
        Assert.True(GameHost.Game.isHaveDiamond);

        // a merge under the diamond tile moves it down one place; then quit and start again
        host.DropCard(0, 0);
        int[] board = GameHost.Board(), cards = Cards();
        int score = GameHost.Game.curScore, gems = GameData.GameToken;
        Assert.True(Tile(1, 2).isDiamond);
        Assert.True(score > 40);
        // With no setup, LaunchPlayed only writes GameCourse, so Play resumes the game just
        // played.
        host.PlayNormal();
        Assert.True(GameHost.Shown<UIGameRun>());
        Assert.Equal(board, GameHost.Board());
        Assert.Equal(cards, Cards());
        Assert.Equal(score, GameHost.Game.curScore);
        Assert.Equal(score.ToString(), host.Text(Run + "Anchors_Up/Text_Score"));
        Assert.Equal(gems, GameData.GameToken);
        Assert.Equal(new[] { (1, 2) }, GameHost.Game.mergeItemCtrls.SelectMany(col => col).Where(m => m.isDiamond).Select(m => (m.ColumnIndex, m.LineIndex)));
        Assert.True(GameHost.Game.isHaveDiamond);
    }

    [Fact]
    public void SavedBoardListsSkipAnEmptyColumnAndAnEmptyBoardLeavesNoList()
    {
        using GameHost host = new GameHost().Launch();
        GamePlayerPrefsManager p = GameHost.Prefs;
        foreach ((Action<List<List<int>>> save, Func<List<List<int>>> get, string key) in new (Action<List<List<int>>>, Func<List<List<int>>>, string)[]
            { (p.SaveMergeNumberInfo, p.GetMergeNumberInfo, "MergeNumberList"), (p.SaveChallengeMergeNumberInfo, p.GetChallengeMergeNumberInfo, "ChallengeMergeNumberList") })
        {
            save(new List<List<int>> { new List<int>(), new List<int> { 3, 4 } });
            // A column with no tiles is left out, so the list read back has a single column.
            Assert.Equal(new[] { 3, 4 }, get().Single());
            save(new List<List<int>>());
            // An empty board leaves its key out of the raw SaveData string.
            Assert.DoesNotContain("\"" + key + "\"", PlayerPrefs.GetString("SaveData"));
        }
    }

    [Fact]
    public void MergeTakesThreeOrMoreTouchingEqualTilesAlongChainsToTheBoardEdges()
    {
        using GameHost host = new GameHost();
        // a snake of four 8s in the top right corner (only (4,3) touches (4,4)), and a pair of 7s on the left edge
        host.PlayNormal(GameHost.SavedGame(new[] { 1, 1, 1, 1, 1 }, (4, 4, 8), (4, 3, 8), (3, 3, 8), (3, 2, 8), (0, 1, 7), (0, 2, 7)));
        MergeItemCtrl[] pair = { Tile(0, 1), Tile(0, 2) };
        Assert.All(pair, m => Assert.True(OnBoard(m) && m.Number == 7));
        Assert.False(GameHost.Page<UIGameRun>().GetMergeItemsBaseTarget(0, 1, false));
        // The four 8s merged into a 9 at (4,3) with no card dropped.
        Assert.Equal(9, Tile(4, 3).Number);
        Assert.Equal((25, 26, 29), (Tile(3, 0).Number, Tile(3, 1).Number, Tile(3, 2).Number));
        Assert.Equal((30, 31, 32), (Tile(4, 0).Number, Tile(4, 1).Number, Tile(4, 2).Number));
        Assert.True(GameHost.Game.curScore >= 8 * 10 * 2 * 4);

        // a new game's board (GameManager.GetMergeItemsBaseTarget) has no two touching equal tiles
        GameHost.Prefs.SaveData("HaveGame", 0);
        host.PlayNormal();
        for (int c = 0; c < 5; c++)
            for (int l = 0; l < 5; l++)
            {
                // Each tile is compared with its right and upper neighbour, which covers every
                // touching pair once.
                if (c < 4) Assert.NotEqual(Tile(c, l).Number, Tile(c + 1, l).Number);
                if (l < 4) Assert.NotEqual(Tile(c, l).Number, Tile(c, l + 1).Number);
            }
        Assert.Equal(5, GameHost.Game.cardCtrls.Count);
    }
}
