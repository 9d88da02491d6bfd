// 功能：每日奖励界面

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Shows the daily sign-in page with a streak that wraps after day 7, a plain claim, a doubled
/// claim, and a countdown to the next local midnight. Awake labels each day cell from the static
/// reward table and indexes it by its continuous day. Start works out the streak from the stored
/// sign-in record and marks the claimed days. Both claims save the new token total to "PlayerToken"
/// and call SetToken, which marks the day, stores today's date with the day index, and animates
/// diamonds, reloading the cached token count after one second.
/// </summary>
public class UIGameDailyReward : BaseUIPage
{
    public const float DiamondAppterTime = 0.5f;
    public const float DiamondMoveTime = 0.5f;
    public const float DiamondDelayTime = 0.1f;

    Button closeBtn;
    Button getBtn;
    Button doubleBtn;
    Transform content;
    Transform goldPos;
    Transform getMask;
    Transform doubleMask;
    Text refreshTimeText;

    /// <summary>
    /// 天数的存储
    /// </summary>
    Dictionary<int, Transform> dayDic = new Dictionary<int, Transform>();
    /// <summary>
    /// 第几天
    /// </summary>
    int dayNum;
    /// <summary>
    /// Number of day cells Start marks as claimed; days 1 to dailyDay get their Static_Image shown.
    /// </summary>
    int dailyDay;

    public UIGameDailyReward() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {
    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameDailyReward";
    }

    protected override void Awake()
    {
        content = transform.Find("Content");
        goldPos = transform.Find("GoldPos");
        getMask = transform.Find("Image_Geted");
        doubleMask = transform.Find("Image_Doubled");
        refreshTimeText = transform.Find("Image_Geted/Text_Time").GetComponent<Text>();
        closeBtn = transform.Find("Button_Close").GetComponent<Button>();
        closeBtn.onClick.AddListener(() => {
            TestExtend.PlayAudio(closeBtn);
            UIManager.Instance.ClosePage(this);
        });

        getBtn = transform.Find("Button_Get").GetComponent<Button>();
        getBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(getBtn);
            // A stored DailyReward of 1 means today's plain claim is done. The flag is saved
            // before the reward, so further taps return here.
            if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyReward") == 1)
                return;
            Singleton<SoundManage>.Instance.PlayMusic(SoundManage.GetToken);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("DailyReward", 1);
            TestExtend.SetActive(getBtn, Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyReward") != 1);
            TestExtend.SetActive(getMask, Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyReward") == 1);
            // For dayNum 1 to 7, day equals dayNum.
            int day = dayNum % 8;
            // The new total is computed from the cached GameData.GameToken and written to
            // "PlayerToken". SetToken reloads the cache from this value after one second.
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", (GameData.GameToken + GameStaticDataManager.GetDailyRewardBaseDays(dayNum).RewardNum));
            SetToken(day, GameStaticDataManager.GetDailyRewardBaseDays(dayNum).RewardNum);
        });

        doubleBtn = transform.Find("Button_Double").GetComponent<Button>();
        doubleBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(doubleBtn);
            if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyDoubleReward") == 1)
                return;

            // This button grants nothing itself; DoubleDaily holds the doubled grant. In debug
            // builds the SDK callback receives "Rewarded 1 DoubleDailyReward" directly.
            if (GameLogic.isDebug)
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} 1 {1}", "Rewarded", "DoubleDailyReward"));
            else
            {
                PlatformUtil.Instance().OnTDEvent("观看双倍签到视频");
                PlatformUtil.Instance().OnShowAdRewarded("DoubleDailyReward");
            }
        });

        Transform tran = null;
        foreach (var item in GameStaticDataManager.dailyRewardDataDic.Values)
        {
            // The cell position comes from the table ID (ID 1 is child 0), while the dictionary
            // key is ContinuousDay. Add throws if two rows share a ContinuousDay.
            tran = content.GetChild(item.ID - 1);
            tran.Find("Text_Num").GetComponent<Text>().text = string.Format("x{0}", item.RewardNum);
            dayDic.Add(item.ContinuousDay, tran);
        }
    }

    protected override void Start()
    {
        DetectionSignIn_Continuous();
        foreach (var item in dayDic.Values)
            TestExtend.SetActive(item.Find("Static_Image"), false);

        // Marks days 1 to dailyDay; each of those days must exist as a ContinuousDay key or the
        // lookup throws.
        for (int i = 1; i <= dailyDay; i++)
            TestExtend.SetActive(dayDic[i].Find("Static_Image"), true);

        if (GameLogic.isDebug) return;
        PlatformUtil.Instance().OnCloseElect();
    }

    public override void Update()
    {
        base.Update();
        UpdateTime();
    }

    private void UpdateTime()
    {
        System.DateTime tomorrow = System.DateTime.Today.AddDays(1).Date;//获取明天零点时间
        System.TimeSpan remaining = tomorrow - System.DateTime.Now;
        // Shows the remaining time as hours:minutes:seconds, with only the seconds padded, so 1 h
        // 5 min 7 s shows "1:5:07". Update recomputes it every frame.
        refreshTimeText.text = string.Format("{0}:{1}:{2}", (int)remaining.TotalSeconds / 3600, (int)remaining.TotalSeconds % 3600 / 60, ((int)remaining.TotalSeconds % 60).ToString("00"));
    }

    private void DetectionSignIn_Continuous()
    {
        TestExtend.SetActive(getBtn, Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyReward") != 1);
        TestExtend.SetActive(doubleBtn, Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyDoubleReward") != 1);
        TestExtend.SetActive(getMask, Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyReward") == 1);
        TestExtend.SetActive(doubleMask, Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyDoubleReward") == 1);
        string signInTime;
        Singleton<GamePlayerPrefsManager>.Instance.GetSignInData(out signInTime, out dayNum);

        System.DateTime now = System.DateTime.Now;
        // No stored sign-in time starts a fresh streak at day 1 with nothing marked.
        if (signInTime == string.Empty)
        {
            dayNum = 1;
            dailyDay = 0;
        }
        else
        {
            // SetToken stores the date at midnight, so elapsed.Days counts calendar days. A claim
            // on Monday opened Tuesday at 10:00 gives 1; opened Wednesday at 00:30 it gives 2,
            // which resets the streak.
            System.DateTime lastSignInDate = System.Convert.ToDateTime(signInTime);
            System.TimeSpan elapsed = now - lastSignInDate;
            int days = elapsed.Days;
            if (days > 1)
            {
                dayNum = 1;
                dailyDay = 0;
            }
            else if (days == 1)
            {
                // Next consecutive day: dayNum 3 becomes 4 with days 1 to 3 marked, while dayNum 7
                // becomes 8, which wraps to 1 with nothing marked.
                dayNum++;
                dayNum = dayNum % 8 == 0 ? 1 : dayNum;
                dailyDay = dayNum - 1;
            }
            else
            {
                // Same day (0 elapsed days): dayNum is kept and today's cell is marked as well.
                dailyDay = dayNum;
                return;
            }
        }
    }

    public void DoubleDaily()
    {
        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.GetToken);
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("DailyDoubleReward", 1);
        TestExtend.SetActive(doubleBtn, Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyDoubleReward") != 1);
        TestExtend.SetActive(doubleMask, Singleton<GamePlayerPrefsManager>.Instance.GetIntData("DailyDoubleReward") == 1);
        int day = dayNum % 8;
        // Doubled grant: twice the day's reward is added to "PlayerToken", so a reward of 20 adds
        // 40. The saved flag hides the double button and shows its mask.
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken + GameStaticDataManager.GetDailyRewardBaseDays(day).RewardNum * 2);
        SetToken(day, GameStaticDataManager.GetDailyRewardBaseDays(day).RewardNum * 2);
    }

    void SetToken(int _index,int _tokenCount)
    {
        // dayDic[_index] throws if _index is not a ContinuousDay key.
        TestExtend.SetActive(dayDic[_index].Find("Static_Image"), true);
        // Saving the date rather than the current time keeps the stored sign-in at midnight of the
        // claim day, together with the claimed day index.
        Singleton<GamePlayerPrefsManager>.Instance.SaveSignInData(System.DateTime.Now.Date.ToString(), _index);
        Vector3 pos = dayDic[_index].position;
        // Four diamonds fly from the day cell to goldPos, staggered by 0.1 s each. Each one plays
        // Appear, tweens for 0.5 s and is returned to the entity manager when the tween completes.
        for (int i = 0; i < 4; i++)
        {
            DiamondCtrl dc = Singletion<GameEntityManager>.Instance.CreateDiamond(goldPos, pos);
            TimeReckon tr = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(dc.gameobject);
            tr.StartTimerForSecond(i * DiamondDelayTime, () =>
            {
                dc.RunAnimation("Appear", () =>
                {
                    dc.transform.DOMove(goldPos.position, DiamondMoveTime).onComplete = () =>
                    {
                        Singletion<GameEntityManager>.Instance.RecoveryDiamond(dc);
                    };
                });
            });
        }
        TimeReckon tr2 = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        // After one second the cached GameData.GameToken is reloaded from "PlayerToken", and
        // SetCurToken receives the old value.
        tr2.StartTimerForSecond(1.0f, () => {
            int oldToken = GameData.GameToken;
            GameData.GameToken = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerToken");
            Singletion<GameManager>.Instance.SetCurToken(oldToken);
        });
    }
}
