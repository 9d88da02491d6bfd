// 功能：每日挑战界面

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows up to three daily challenge tasks and a weekly progress bar with three reward tiers. Awake
/// wires the buttons once and Start redraws every label, so a button handler calls Start again
/// after it changes saved data.
/// </summary>
public class UIGameChallenge : BaseUIPage
{
    Button closeBtn;

    Text weekCountText;
    Image weekProgress;

    /// <summary>
    /// NeedBack mode puts the page on UIManager's stack without hiding the pages below it.
    /// </summary>
    public UIGameChallenge() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {
    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameChallenge";
    }

    protected override void Awake()
    {
        base.Awake();
        closeBtn = transform.Find("Button_Close").GetComponent<Button>();
        // Closing always returns to the start page, whatever lies below on the stack.
        closeBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(closeBtn);
            UIManager.Instance.ClosePage(this);
            UIManager.Instance.ShowPage<UIGameStart>();
        });
        weekCountText = transform.Find("Week/Text_Count").GetComponent<Text>();
        weekProgress = transform.Find("Week/Image_ProgressBar").GetComponent<Image>();

        for (int i = 0; i < 3; i++)
        {
            // Copied on each pass so that each lambda keeps its own slot; the loop variable i is
            // shared by every closure made in the loop.
            int taskIndex = i;
            Button playBtn = transform.Find(string.Format("Task{0}/Button_Play", i + 1)).GetComponent<Button>();
            playBtn.onClick.AddListener(() =>
            {
                TestExtend.PlayAudio(playBtn);
                // The task index is read when the button is clicked, not when it is wired, so it
                // follows later changes to GameData.ChallengeTask.
                int index = GameData.ChallengeTask[taskIndex];
                // A task whose saved state is 1 is done and cannot be replayed.
                if (Singleton<GamePlayerPrefsManager>.Instance.GetTaskData(index.ToString()) == 1)
                {
                    return;
                }
                // The mode and the chosen task are stored on GameManager before the state changes
                // to Run.
                Singletion<GameManager>.Instance.gameType = GameType.Challenge;
                Singletion<GameManager>.Instance.challengeIndex = index;
                UIManager.Instance.ClosePage(this);
                GameStateManager.Instance.EnterNextState(GameStateEnum.Run);
            });

            int rewardIndex = i + 1;
            Button getBtn = transform.Find(string.Format("Week/Reward{0}/Button_Get", rewardIndex)).GetComponent<Button>();
            getBtn.onClick.AddListener(() =>
            {
                TestExtend.PlayAudio(getBtn);
                string key = "ChallengeReceiveReward" + rewardIndex;
                // A tier pays out only when the week's success count has reached its threshold and
                // its saved flag is not yet 1. For example, with a threshold of 3 and 2 successes,
                // the click does nothing.
                if (GameData.ChallengeSuccessCount < WeekReceive(rewardIndex) || Singleton<GamePlayerPrefsManager>.Instance.GetIntData(key) == 1)
                {
                    return;
                }
                // The claim flag is saved first, and the new token total is GameData.GameToken
                // plus the tier's reward.
                Singleton<GamePlayerPrefsManager>.Instance.SaveData(key, 1);
                Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken + WeekReward(rewardIndex));
                UIManager.Instance.ShowPage<UIGameReward>(2);
                // Running Start again redraws the claimed tier as received.
                Start();
            });
        }
    }

    protected override void Start()
    {
        base.Start();
        for (int i = 0; i < 3; i++)
        {
            Transform task = transform.Find(string.Format("Task{0}", i + 1));
            // Slots beyond the number of assigned tasks are hidden and skipped.
            TestExtend.SetActive(task, i < GameData.ChallengeTask.Count);
            if (i >= GameData.ChallengeTask.Count)
            {
                continue;
            }
            ChallengeData data = GameStaticDataManager.GetChallengeDataBaseIndex(GameData.ChallengeTask[i]);
            bool isDone = Singleton<GamePlayerPrefsManager>.Instance.GetTaskData(data.Index.ToString()) == 1;
            // The target text is a format string that takes OperationUp, BoxNum and BoxValue as
            // arguments 0, 1 and 2.
            task.Find("Text_Target").GetComponent<Text>().text = string.Format(data.EnTargetDes, data.OperationUp, data.BoxNum, data.BoxValue);
            // BoxValue is padded to two digits for the sprite name in the current skin: 7 gives
            // "Num_07".
            task.Find("Image_Num").GetComponent<Image>().sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format("Num_{0}", data.BoxValue.ToString("00")));
            task.Find("Text_Reward").GetComponent<Text>().text = data.Reward.ToString();
            TestExtend.SetActive(task.Find("Image_Done"), isDone);
            TestExtend.SetActive(task.Find("Button_Play"), !isDone);
        }

        weekCountText.text = string.Format("{0}/{1}", GameData.ChallengeSuccessCount, GameStaticData.WeekChallengeCount);
        // The float cast makes the fill fractional: 2 successes of 5 give 0.4, where integer
        // division would give 0.
        weekProgress.fillAmount = (float)GameData.ChallengeSuccessCount / GameStaticData.WeekChallengeCount;
        for (int i = 1; i <= 3; i++)
        {
            Transform reward = transform.Find(string.Format("Week/Reward{0}", i));
            bool isReceived = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeReceiveReward" + i) == 1;
            reward.Find("Text_Num").GetComponent<Text>().text = WeekReward(i).ToString();
            TestExtend.SetActive(reward.Find("Image_Geted"), isReceived);
            // The get button appears only for a tier that is reached and unclaimed; the click
            // handler checks both conditions again.
            TestExtend.SetActive(reward.Find("Button_Get"), !isReceived && GameData.ChallengeSuccessCount >= WeekReceive(i));
        }
    }

    /// <summary>
    /// 每周第几档奖励需要的成功次数
    /// </summary>
    private int WeekReceive(int _index)
    {
        // Any index other than 1 or 2 falls to the third tier.
        return _index == 1 ? GameStaticData.WeekChallengeReceive1 : _index == 2 ? GameStaticData.WeekChallengeReceive2 : GameStaticData.WeekChallengeReceive3;
    }

    /// <summary>
    /// 每周第几档奖励的钻石
    /// </summary>
    private int WeekReward(int _index)
    {
        // Uses the same tier mapping as WeekReceive: 1, 2, and anything else counts as 3.
        return _index == 1 ? GameStaticData.WeekChallengeReward1 : _index == 2 ? GameStaticData.WeekChallengeReward2 : GameStaticData.WeekChallengeReward3;
    }
}
