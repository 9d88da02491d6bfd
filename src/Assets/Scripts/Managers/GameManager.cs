/*
 * Holds the shared state of one play session: mode, pause and tutorial flags, score and token
 * display, timers, the grid of merge items and the row of cards. GetGameData loads the stored
 * profile into GameData and resets the ad and reward timers. Random helpers build weighted pools
 * for card numbers and debris counts, and pick merge numbers and challenge tasks. The grid helpers
 * find cells next to a target that match its number. The Save methods turn the grid and cards into
 * plain numbers for GamePlayerPrefsManager. ShowInterstitial rate-limits ads using
 * lastInterstitialDate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : Singletion<GameManager>
{
    public GameType gameType;
    /// <summary>
    /// 游戏是否运行
    /// </summary>
    public bool isRun;
    /// <summary>
    /// 游戏是否修复
    /// </summary>
    public bool isRevice;
    /// <summary>
    /// 是否暂停
    /// </summary>
    public bool isPause;
    /// <summary>
    /// 游戏是否结束
    /// </summary>
    public bool isFinish;
    /// <summary>
    /// 复活的次数
    /// </summary>
    public int ReviveCount;
    //补全的次数
    public int FillCount;
    /// <summary>
    /// 是否在教程时间
    /// </summary>
    public bool isCourse;
    /// <summary>
    /// 教程的步数
    /// </summary>
    public int CourseStep;
    /// <summary>
    /// 当前分数
    /// </summary>
    public int curScore;
    /// <summary>
    /// 当前金币
    /// </summary>
    public float curToken;
    /// <summary>
    /// 速度
    /// </summary>
    public float interval;
    /// <summary>
    /// 判断是否更新
    /// </summary>
    public bool isUpdateToken;
    /// <summary>
    /// 下次免费时间
    /// </summary>
    public DateTime nextFreeDate;
    /// <summary>
    /// 上次插屏时间
    /// </summary>
    public DateTime lastInterstitialDate;
    /// <summary>
    /// Set by GetGameData to 600 seconds before the current time; lastDebrisDate starts at the
    /// current time.
    /// </summary>
    public DateTime levelUpInterstitialDate;
    public DateTime lastDebrisDate;
    /// <summary>
    /// 当前最大值
    /// </summary>
    public int curMaxNumber;
    /// <summary>
    /// 当前的卡牌
    /// </summary>
    public CarryCtrl curCarry;
    /// <summary>
    /// 能否拖动
    /// </summary>
    public bool isDrag;

    /// <summary>
    /// 是否使用锤子
    /// </summary>
    public bool isHammer;
    /// <summary>
    /// 是否使用彩虹
    /// </summary>
    public bool isRainbow;
    /// <summary>
    /// 合并的步长
    /// </summary>
    public int mergeStep;
    /// <summary>
    /// 是否拥有钻石
    /// </summary>
    public bool isHaveDiamond;
    /// <summary>
    /// 钻石的需求步长
    /// </summary>
    public int diamondNeedStep;
    /// <summary>
    /// 奖励的钻石
    /// </summary>
    public int rewardDiamond;
    /// <summary>
    /// 是否操作中
    /// </summary>
    public bool isOperation;
    /// <summary>
    /// 连锁消除的次数
    /// </summary>
    public int chainStep;
    /// <summary>
    /// 上次被当做目标的个体
    /// </summary>
    public MergeItemCtrl lastTarget;
    /// <summary>
    /// 碎片个数
    /// </summary>
    public int debrisCount;
    /// <summary>
    /// 当前的碎片
    /// </summary>
    public DebrisCtrl curDebris;
    /// <summary>
    /// 获取碎片个数
    /// </summary>
    public int getDebrisCount;
    /// <summary>
    /// 抽奖的次数
    /// </summary>
    public int lotteryCount;
    /// <summary>
    /// 当前挑战的进度
    /// </summary>
    public int challengeIndex;
    /// <summary>
    /// 当前挑战的步长
    /// </summary>
    public int challengeStep;
    /// <summary>
    /// 当前挑战补全的次数
    /// </summary>
    public int challengeFillCount;
    /// <summary>
    /// 当前挑战的类型
    /// </summary>
    public int challengeTarget;
    /// <summary>
    /// 当前挑战的条件
    /// </summary>
    public int challengeCondition;
    /// <summary>
    /// 当前挑战达足的个数
    /// </summary>
    public int challengeReachCount;
    /// <summary>
    /// 所有的合并块
    /// </summary>
    public List<List<MergeItemCtrl>> mergeItemCtrls = new List<List<MergeItemCtrl>>();
	/// <summary>
    /// 所有的卡牌
    /// </summary>
	public List<CardCtrl> cardCtrls = new List<CardCtrl>();


    /// <summary>
    /// Mail entries kept for the session; nothing shown here fills the list.
    /// </summary>
    public List<MailInfo> mailList = new List<MailInfo>();

    /// <summary>
    /// 数字
    /// </summary>
    List<int> numberList = new List<int>();
    /// <summary>
    /// Scratch list for GetMergeItemsBaseTarget. It is cleared at the start of each search and
    /// stops a cell being added twice.
    /// </summary>
    List<MergeItemCtrl> detectionMergeList = new List<MergeItemCtrl>();
    /// <summary>
    /// Weighted pool for GetDebrisCount, built on first use.
    /// </summary>
    List<int> DebrisCountList = new List<int>();


    /// <summary>
    /// Copies the stored values into the static GameData fields and a few instance counters, then
    /// resets the session timers.
    /// </summary>
    public void GetGameData()
    {
        GameData.ID = Singleton<GamePlayerPrefsManager>.Instance.GetStringData("PlayerID");
        GameData.MaxGameScore = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerScore");
        GameData.MaxNumber = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerMaxNumber");
        GameData.GameToken = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerToken");
        GameData.Level = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerLevel");
        GameData.Exp = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerExp");
        GameData.DebrisCount = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DebrisCount");
        GameData.GameCount = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("GameCount");
        GameData.SkinIndex = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerSkin");
        GameData.SkinIndexs= Singleton<GamePlayerPrefsManager>.Instance.GetSkinsData();
        GameData.ChallengeTask = Singleton<GamePlayerPrefsManager>.Instance.GetChallengeTask();
        GameData.ChallengeSuccessCount = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeSuccessCount");

        getDebrisCount = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("GetDebrisCount");
        lotteryCount = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("LotteryCount");

        // Free reward opens 300 seconds from now. lastInterstitialDate is set 300 seconds back, so
        // ShowInterstitial's 300-second gap is already met on the first call.
        nextFreeDate = System.DateTime.Now.AddSeconds(300);
        lastInterstitialDate = System.DateTime.Now.AddSeconds(-300);
        levelUpInterstitialDate = System.DateTime.Now.AddSeconds(-600); 
        lastDebrisDate = System.DateTime.Now;
    }

    /// <summary>
    /// Sets the displayed token value and the signed step that moves it toward GameData.GameToken.
    /// The step is the gap times this frame's deltaTime, with its size kept at 1 or more.
    /// </summary>
    public void SetCurToken(int _curToken)
    {
        curToken = _curToken;
        isUpdateToken = false;
        if (curToken == GameData.GameToken)
        {
            return;
        }
        // Example: showing 100 with GameToken 150 and deltaTime 0.02 gives 1.0, so the step is +1.
        // Showing 1150 gives -20, so the step is -20.
        interval = (GameData.GameToken - curToken) * Time.deltaTime;
        int dir = interval < 0 ? -1 : 1;
        interval = Mathf.Abs(interval) < 1 ? 1 : Mathf.Abs(interval);
        interval = interval * dir;
        isUpdateToken = true;
    }

    /// <summary>
    /// 清理上次的数据
    /// </summary>
    public void ClearMergeItems()
    {
        // Each item goes back through GameEntityManager before its column is emptied; null columns
        // are skipped.
        for (int i = 0; i < Singletion<GameManager>.Instance.mergeItemCtrls.Count; i++)
        {
            if (Singletion<GameManager>.Instance.mergeItemCtrls[i] == null)
            {
                continue;
            }
            for (int j = 0; j < Singletion<GameManager>.Instance.mergeItemCtrls[i].Count; j++)
            {
                Singletion<GameEntityManager>.Instance.RecoveryMergeItem(Singletion<GameManager>.Instance.mergeItemCtrls[i][j]);
            }
            Singletion<GameManager>.Instance.mergeItemCtrls[i].Clear();
        }
        Singletion<GameManager>.Instance.mergeItemCtrls.Clear();
    }
    /// <summary>
    /// 清理上次的数据
    /// </summary>
    public void ClearCards()
    {

        for (int i = 0; i < Singletion<GameManager>.Instance.cardCtrls.Count; i++)
        {

            // Each card is recovered through GameEntityManager, and then the list is emptied.
            Singletion<GameEntityManager>.Instance.RecoveryCard(Singletion<GameManager>.Instance.cardCtrls[i]);
        }
        Singletion<GameManager>.Instance.cardCtrls.Clear();
    }
    /// <summary>
    /// 获取卡牌中的数字(时间换空间)
    /// </summary>
    /// <returns></returns>
    public int GetCardNumber()
    {
        // Builds the pool once: Proportion01 copies of CardNumber01, then the same for 02, 03 and
        // 04. A uniform index into the pool makes each number's chance its share of the pool.
        // Example: proportions 5, 3, 2, 0 give a pool of 10 where CardNumber01 fills half.
        if (numberList.Count == 0 ||numberList == null)
        {
            numberList = new List<int>();
            for (int i = 0; i < GameStaticData.Proportion01; i++)
            {
                numberList.Add(GameStaticData.CardNumber01);
            }
            for (int i = 0; i < GameStaticData.Proportion02; i++)
            {
                numberList.Add(GameStaticData.CardNumber02);
            }
            for (int i = 0; i < GameStaticData.Proportion03; i++)
            {
                numberList.Add(GameStaticData.CardNumber03);
            }
            for (int i = 0; i < GameStaticData.Proportion04; i++)
            {
                numberList.Add(GameStaticData.CardNumber04);
            }
        }
        int index = RandomTool.RandomRange(0, numberList.Count);
        return numberList[index];

    }

    public int GetMergeNumber()
    {
        // Challenge mode ignores curMaxNumber and draws from RandomRangeContainMax(1, 5).
        if(gameType==GameType.Challenge)
        {
            return RandomTool.RandomRangeContainMax(1, 5);
        }
        int min = 1;
        // The upper bound is curMaxNumber minus 3, never below 5. Example: curMaxNumber 10 gives
        // 7, and curMaxNumber 6 gives 3, which is raised to 5.
        int max = Singletion<GameManager>.instance.curMaxNumber - 3 < 5 ? 5 : Singletion<GameManager>.Instance.curMaxNumber - 3;
        return RandomTool.RandomRangeContainMax(min, max);
    }
    /// <summary>
    /// Searches for cells matching _targetNumber starting from two cells: the one at _line - 1 in
    /// the same column and the one in column _column - 1 at the same line. Each match adds itself
    /// and any matching direct neighbours, one step out; the search goes no further. Returns true
    /// when anything matched.
    /// </summary>
    public bool GetMergeItemsBaseTarget(int _targetNumber, int _column = 0, int _line = 0)
    {
        detectionMergeList.Clear();
        if (_line > 0)
        {
            GetNextMergeBaseTarget(_targetNumber, _column, _line - 1);
        }

        if (_column > 0)
        {
            GetNextMergeBaseTarget(_targetNumber, _column - 1, _line);
        }
        if (detectionMergeList.Count < 1)
        {
            return false;
        }
        return true;
    }

    private void GetNextMergeBaseTarget(int _targetNumber, int _column = 0, int _line = 0)
    {
        // Indexes mergeItemCtrls as [column][line]; the caller keeps both indices inside the grid.
        MergeItemCtrl curCtrl = Singletion<GameManager>.Instance.mergeItemCtrls[_column][_line];

        // Only a matching cell not yet listed adds itself and triggers a scan of its neighbours.
        if (curCtrl.Number == _targetNumber && !detectionMergeList.Contains(curCtrl))
        {
            detectionMergeList.Add(curCtrl);
            GetMergeOthreItemsBaseTarget(_targetNumber,_column,_line);
        }
    }

    private void GetMergeOthreItemsBaseTarget(int _targetNumber, int _column = 0, int _line = 0)
    {
        
        MergeItemCtrl curCtrl;

        // The right neighbour is checked only when _column is below 4, a next column exists, and
        // that column has a row at _line.
        if (_column < 4 && _column < Singletion<GameManager>.instance.mergeItemCtrls.Count - 1 && _line < Singletion<GameManager>.Instance.mergeItemCtrls[_column + 1].Count)
        {
            Debug.Log(_column);
            Debug.Log(_line);
            curCtrl = Singletion<GameManager>.Instance.mergeItemCtrls[_column + 1][_line];
            if (curCtrl.Number == _targetNumber && !detectionMergeList.Contains(curCtrl))
            {
                detectionMergeList.Add(curCtrl);
            }
        }
        if (_line > 0)
        {
            curCtrl = Singletion<GameManager>.Instance.mergeItemCtrls[_column][_line - 1];
            if (curCtrl.Number == _targetNumber && !detectionMergeList.Contains(curCtrl))
            {
                detectionMergeList.Add(curCtrl);
            }
        }
        // The left neighbour is read at the same line without checking that column's length.
        if (_column > 0)
        {
            curCtrl = Singletion<GameManager>.Instance.mergeItemCtrls[_column - 1][_line];
            if (curCtrl.Number == _targetNumber && !detectionMergeList.Contains(curCtrl))
            {
                detectionMergeList.Add(curCtrl);
            }
        }
        // The cell at _line + 1 is checked only when _line is below 4 and the current column has
        // that row.
        if (_line < 4 && _line < Singletion<GameManager>.Instance.mergeItemCtrls[_column].Count-1)
        {
            curCtrl = Singletion<GameManager>.Instance.mergeItemCtrls[_column][_line + 1];
            if (curCtrl.Number == _targetNumber && !detectionMergeList.Contains(curCtrl))
            {
                detectionMergeList.Add(curCtrl);
            }

        }
    }

    /// <summary>
    /// 保存状态
    /// </summary>
    public void SaveMergeNumber()
    {
        // Saves numbers in the same [column][line] layout as the grid, then records diamond
        // positions separately, since the numbers alone do not carry them.
        List<List<int>> datas = new List<List<int>>();
        for (int i = 0; i < mergeItemCtrls.Count; i++)
        {
            datas.Add(new List<int>(mergeItemCtrls[i].Count));
            for (int j = 0; j < mergeItemCtrls[i].Count; j++)
            {
                datas[i].Add(mergeItemCtrls[i][j].Number);
            }
        }
        Singleton<GamePlayerPrefsManager>.Instance.SaveMergeNumberInfo(datas);
        SaveDiamondMerge();
    }
    public void SaveCardNumber()
    {
        List<int> datas = new List<int>();

        // Card numbers are saved in list order.
        for (int i = 0; i < cardCtrls.Count; i++)
        {
                datas.Add(cardCtrls[i].Number);
        }
        Singleton<GamePlayerPrefsManager>.Instance.SaveCardNumberInfo(datas);
    }
    /// <summary>
    /// 保持挑战模式状态
    /// </summary>
    public void SaveChallengeMergeNumber()
    {
        // Same snapshot as SaveMergeNumber but written to the challenge slot, with no diamond
        // save.
        List<List<int>> datas = new List<List<int>>();
        for (int i = 0; i < mergeItemCtrls.Count; i++)
        {
            datas.Add(new List<int>(mergeItemCtrls[i].Count));
            for (int j = 0; j < mergeItemCtrls[i].Count; j++)
            {
                datas[i].Add(mergeItemCtrls[i][j].Number);
            }
        }
        Singleton<GamePlayerPrefsManager>.Instance.SaveChallengeMergeNumberInfo(datas);
    }
    public void SaveChallengeCardNumber()
    {
        List<int> datas = new List<int>();

        for (int i = 0; i < cardCtrls.Count; i++)
        {
            datas.Add(cardCtrls[i].Number);
        }
        Singleton<GamePlayerPrefsManager>.Instance.SaveChallengeCardNumberInfo(datas);
    }

    /// <summary>
    /// 保存钻石
    /// </summary>
    public void SaveDiamondMerge()
    {
        // Saves only the column and line of each cell whose isDiamond is set.
        List<DiamondMergeData> _data = new List<DiamondMergeData>();
        for (int i = 0; i < mergeItemCtrls.Count; i++)
        {
            for (int j = 0; j < mergeItemCtrls[i].Count; j++)
            {
                //如果方块里面存放着钻石  保存在PlayerPrefs中
                if (mergeItemCtrls[i][j].isDiamond)
                { 
                    DiamondMergeData diamondData = new DiamondMergeData();
                    diamondData.ColumnIndex = mergeItemCtrls[i][j].ColumnIndex;
                    diamondData.LineIndex = mergeItemCtrls[i][j].LineIndex;
                    _data.Add(diamondData);
                }
            }
        }
        Singleton<GamePlayerPrefsManager>.Instance.SaveDiamondInfo(_data);
    }
    /// <summary>
    /// 判断是否符合教程条件
    /// </summary>
    /// <param name="_merge"></param>
    /// <returns></returns>
    public bool DetectionCourse(MergeRaycast _merge) {
        // Returns true when the move is allowed: with no target, or outside the tutorial, anything
        // goes.
        if (_merge == null) {
            return true;
        }
        if (!isCourse) {
            return true;
        }
        if (CourseStep == 1) {
            if (_merge.mergeItem.ColumnIndex == 1 && _merge.mergeItem.LineIndex == 2)
            {
                return true;
            }

        }
        else if (CourseStep == 2)
        {
            if (_merge.mergeItem.ColumnIndex == 2 && _merge.mergeItem.LineIndex == 2)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 获取个数(概率问题)
    /// </summary>
    /// <returns></returns>
    public int GetDebrisCount()
    {
        // The pool has one 1, three 2s and six 3s, ten entries in all. A uniform pick gives 1 at
        // 10%, 2 at 30% and 3 at 60%.
        if (DebrisCountList.Count == 0 || DebrisCountList == null)
        {
            DebrisCountList = new List<int>();
            for (int i = 0; i < 1; i++)
            {
                DebrisCountList.Add(1);
            }
            for (int i = 0; i < 3; i++)
            {
                DebrisCountList.Add(2);
            }
            for (int i = 0; i < 6; i++)
            {
                DebrisCountList.Add(3);
            }
        }
        int index = RandomTool.RandomRange(0, DebrisCountList.Count);
        return DebrisCountList[index];
    }
    /// <summary>
    /// 随机挑战任务
    /// </summary>
    public List<int> GetRandomChallengeTask()
    {
        // Returns three task indices: one drawn from the Difficult 1 tasks, then one from
        // Difficult 2, then one from Difficult 3. Each difficulty needs at least one entry in
        // challengeDataDic.
        List<int> challenges = new List<int>();
        List<ChallengeData> datas = new List<ChallengeData>(GameStaticDataManager.challengeDataDic.Values);
        List<int> challengeDatas = new List<int>();
        challengeDatas.Clear();
        datas.ForEach(cd =>
        {
            if (cd.Difficult == 1){challengeDatas.Add(cd.Index);}
        });
        challenges.Add(challengeDatas[RandomTool.RandomRange(0,challengeDatas.Count)]);
        challengeDatas.Clear();
        datas.ForEach(cd=>
        {
            if(cd.Difficult==2){challengeDatas.Add(cd.Index); }
        });
        challenges.Add(challengeDatas[RandomTool.RandomRange(0, challengeDatas.Count)]);
        challengeDatas.Clear();
        datas.ForEach(cd =>
        {
            if (cd.Difficult == 3) { challengeDatas.Add(cd.Index); }
        });
        challenges.Add(challengeDatas[RandomTool.RandomRange(0, challengeDatas.Count)]);
        return challenges;
    }
    /// <summary>
    /// 显示插屏
    /// </summary>
    /// <param name="_name"></param>
    public void ShowInterstitial(string _name)
    {
        // Skips the ad and just reports "Interstitial <name>" through SDKCallBack when any of
        // these holds: debug mode, less than 300 seconds since the last shown ad, NotAds set to 1,
        // or Subscribe nonzero. Example: an ad shown 200 seconds ago sends this call down the
        // callback path.
        if (GameLogic.isDebug || (DateTime.Now - Singletion<GameManager>.Instance.lastInterstitialDate).TotalSeconds < 300 || Singleton<GamePlayerPrefsManager>.Instance.GetIntData("NotAds") == 1 || Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe") != 0) {
            Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} {1}", "Interstitial", _name));
            return; }
        // The time is recorded before the ad is requested, so the next 300 seconds are blocked
        // right away.
        Singletion<GameManager>.Instance.lastInterstitialDate = System.DateTime.Now;
        PlatformUtil.Instance().OnShowAdInterstitial(_name);
    }
}
