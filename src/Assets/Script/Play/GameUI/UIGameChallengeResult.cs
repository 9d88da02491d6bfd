// 功能：挑战结算界面

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Shows the end-of-challenge result, with the win panel when the reached count meets the condition
/// and the lose panel otherwise, and handles the buttons on each. Awake caches child nodes by path
/// and wires the buttons. Start picks the panel and, for unsubscribed non-debug players, shows a
/// native ad placed by that panel's margin component; Hide and OnMask close the ad and OnEmerge
/// shows it again. Claiming a reward goes through SetToken, which blocks further claims through
/// canClick, flies diamonds toward the token anchor, refreshes the token count after one second and
/// leaves the page after two.
/// </summary>
public class UIGameChallengeResult : BaseUIPage
{
    public const float DiamondAppterTime = 0.5f;
    /// <summary>
    /// Seconds each diamond takes in SetToken to tween from the reward spot to tokenPos.
    /// </summary>
    public const float DiamondMoveTime = 0.5f;
    /// <summary>
    /// Stagger between diamonds in SetToken: diamond i starts after i * 0.1 s, so four diamonds
    /// start at 0, 0.1, 0.2 and 0.3 s.
    /// </summary>
    public const float DiamondDelayTime = 0.1f;

    Button failContinueBtn;
    Button homeBtn;
    Button backBtn;
    Button getBtn;
    Button doubleBtn;
    Button removeAdsBtn;
     
    Text rewardText;

    Transform winPanel;
    Transform failPanel;

    Transform tokenPos;
    Transform rewardPos;
    LRTBMarginsPosition loseLrtbMergins;
    LRTBMarginsPosition winLrtbMergins;

    /// <summary>
    /// SetToken clears this and Start sets it again. The get and double buttons return early while
    /// it is false, so a reward animation cannot be started twice.
    /// </summary>
    bool canClick;

    public UIGameChallengeResult() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {
    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameChallengeResult";
    }

    protected override void Awake()
    {
        base.Awake();
        rewardText = transform.Find("Win/Reward/Text_GemNum").GetComponent<Text>();
        winPanel = transform.Find("Win");
        failPanel = transform.Find("Lose");
        tokenPos = transform.Find("Anchors_UpRight/TokenPos");
        rewardPos = transform.Find("Win/Reward");

        homeBtn = transform.Find("Lose/Button_Home").GetComponent<Button>();
        homeBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(homeBtn);
            UIManager.Instance.ClosePage<UIGameChallengeResult>();
            // The board is cleared and the game type reset to Normal before leaving, so the next
            // state starts from a normal game.
            Singletion<GameManager>.Instance.ClearMergeItems();
            Singletion<GameManager>.Instance.ClearCards();
            Singletion<GameManager>.Instance.gameType = GameType.Normal;
            // Unsubscribed players at level 15 or above see the subscription page instead of the
            // start state. For example, level 20 with a stored Subscribe of 0 opens
            // UIGameSubscription, while level 14 goes straight to Start.
            if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe") != 0 || GameData.Level < 15)
            {
                GameStateManager.Instance.EnterNextState(GameStateEnum.Start);
            }
            else
                UIManager.Instance.ShowPage<UIGameSubscription>();
        });

        failContinueBtn = transform.Find("Lose/Button_TryAgain").GetComponent<Button>();
        failContinueBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(failContinueBtn);
            // Unlike the other two lose buttons, this one leaves the page open. It clears the
            // board and passes the key "Again" to ShowInterstitial.
            Singletion<GameManager>.Instance.ClearMergeItems();
            Singletion<GameManager>.Instance.ClearCards();
            Singletion<GameManager>.Instance.ShowInterstitial("Again");
        });

        backBtn= transform.Find("Lose/Button_Back").GetComponent<Button>();
        backBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(backBtn);
            UIManager.Instance.ClosePage<UIGameChallengeResult>();
            Singletion<GameManager>.Instance.ClearMergeItems();
            Singletion<GameManager>.Instance.ClearCards();
            Singletion<GameManager>.Instance.ShowInterstitial("GoHome");
        });

        getBtn = transform.Find("Win/Button_Get").GetComponent<Button>();
        getBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(getBtn);
            if (!canClick)
                return;

            Singleton<SoundManage>.Instance.PlayMusic(SoundManage.GetToken);
            // Claims the plain reward for the current challenge. Passing false makes SetToken end
            // with the "GoHome" interstitial rather than entering the start state.
            SetToken(GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).Reward, false);
        });

        doubleBtn = transform.Find("Win/Button_WatchAdsGet").GetComponent<Button>();
        doubleBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(doubleBtn);
            if (!canClick)
                return;
            // In debug builds the SDK callback is fed the message "Rewarded 1 DoubleChallenge"
            // directly, skipping the ad.
            if (GameLogic.isDebug)
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} 1 {1}", "Rewarded", "DoubleChallenge"));
            else
            {
                PlatformUtil.Instance().OnTDEvent("观看挑战双倍钻石视频");
                PlatformUtil.Instance().OnShowAdRewarded("DoubleChallenge");
            }
        });

        removeAdsBtn = transform.Find("Button_NoAds").GetComponent<Button>();
        removeAdsBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(removeAdsBtn);
            if (GameLogic.isDebug) return;
            // The price string is parsed with the invariant culture so the decimal point is read
            // the same way under every device locale.
            PlatformUtil.Instance().OnBuyGoogs("mp_removeads", double.Parse("3.99", System.Globalization.CultureInfo.InvariantCulture), 0);
        });

        loseLrtbMergins = transform.Find("Lose/LRTBMarginsPosition").GetComponent<LRTBMarginsPosition>();
        winLrtbMergins = transform.Find("Win/LRTBMarginsPosition").GetComponent<LRTBMarginsPosition>();
    }

    protected override void Start()
    {
        base.Start();
        canClick = true;
        ChallengeData data = GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex);
        rewardText.text = data.Reward.ToString();
        if (Singletion<GameManager>.Instance.challengeReachCount >= Singletion<GameManager>.Instance.challengeCondition)
        {
            Singleton<SoundManage>.Instance.PlayMusic(SoundManage.LevelUp);
        }
        // A win means challengeReachCount >= challengeCondition. With a condition of 5, a count of
        // 5 shows the win panel and 4 shows the lose panel; both panels are toggled, so exactly
        // one is active.
        TestExtend.SetActive(winPanel, Singletion<GameManager>.Instance.challengeReachCount >= Singletion<GameManager>.Instance.challengeCondition);
        TestExtend.SetActive(failPanel, Singletion<GameManager>.Instance.challengeReachCount < Singletion<GameManager>.Instance.challengeCondition);

        // Native ads are skipped in debug builds and for players whose Subscribe value is not 0.
        // The same guard appears in Hide, OnEmerge and OnMask.
        if (GameLogic.isDebug) return;
        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe") != 0) return;

        // The margins of the visible panel's LRTBMarginsPosition place the native ad; each float
        // is cast to int, dropping any fraction.
        if (Singletion<GameManager>.Instance.challengeReachCount >= Singletion<GameManager>.Instance.challengeCondition)
            PlatformUtil.Instance().OnShowNative((int)winLrtbMergins.LeftMargins, (int)winLrtbMergins.TopMargins, (int)winLrtbMergins.RightMargins, (int)winLrtbMergins.BottomMargins);
        else
            PlatformUtil.Instance().OnShowNative((int)loseLrtbMergins.LeftMargins, (int)loseLrtbMergins.TopMargins, (int)loseLrtbMergins.RightMargins, (int)loseLrtbMergins.BottomMargins);
    }

    public override void Hide()
    {
        base.Hide();

        if (GameLogic.isDebug) return;
        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe") != 0) return;
        // Closes the native ad opened in Start or OnEmerge when the page is hidden.
        PlatformUtil.Instance().OnCloseNative();
    }

    public override void OnEmerge()
    {
        base.OnEmerge();

        if (GameLogic.isDebug) return;
        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe") != 0) return;

        // Shows the native ad again when this page returns to the top, using the same win/lose
        // choice as Start.
        if (Singletion<GameManager>.Instance.challengeReachCount >= Singletion<GameManager>.Instance.challengeCondition)
            PlatformUtil.Instance().OnShowNative((int)winLrtbMergins.LeftMargins, (int)winLrtbMergins.TopMargins, (int)winLrtbMergins.RightMargins, (int)winLrtbMergins.BottomMargins);
        else
            PlatformUtil.Instance().OnShowNative((int)loseLrtbMergins.LeftMargins, (int)loseLrtbMergins.TopMargins, (int)loseLrtbMergins.RightMargins, (int)loseLrtbMergins.BottomMargins);
    }

    public override void OnMask()
    {
        base.OnMask();

        if (GameLogic.isDebug) return;
        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe") != 0) return;
        // Closes the native ad while another page covers this one.
        PlatformUtil.Instance().OnCloseNative();
    }

    public void SetToken(int _num,bool isDouble = true)
    {
        canClick = false;
        // At most four diamonds fly, whatever the amount: 10 gives 4, 2 gives 2, and 0 or less
        // gives none.
        int diamondCount = (_num >= 4) ? 4 : _num;
        for (int i = 0; i < diamondCount; i++)
        {
            // Each diamond is created at the reward position under tokenPos and gets its own timer
            // on its game object. After its delay it plays Appear, tweens to tokenPos, and is
            // returned to the entity manager when the tween completes.
            DiamondCtrl dc = Singletion<GameEntityManager>.Instance.CreateDiamond(tokenPos, rewardPos.position);
            TimeReckon tr = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(dc.gameobject);
            tr.StartTimerForSecond(i * DiamondDelayTime, () =>
            {
                dc.RunAnimation("Appear", () =>
                {
                    dc.transform.DOMove(tokenPos.position, DiamondMoveTime).onComplete = () =>
                    {
                        Singletion<GameEntityManager>.Instance.RecoveryDiamond(dc);
                    };
                });
            });
        }

        TimeReckon tr2 = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        // After one second the cached token count is reloaded from the stored "PlayerToken" value,
        // and SetCurToken receives the value from before the reload.
        tr2.StartTimerForSecond(1.0f, () => {
            int oldToken = GameData.GameToken;
            GameData.GameToken = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerToken");
            Singletion<GameManager>.Instance.SetCurToken(oldToken);
        });

        TimeReckon tr3 = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        // After two seconds the page closes and the board is cleared. The double path (isDouble
        // true, the default) then enters the start state directly, while the plain get path goes
        // through the "GoHome" interstitial.
        tr3.StartTimerForSecond(2, () => {
            UIManager.Instance.ClosePage<UIGameChallengeResult>();
            Singletion<GameManager>.Instance.ClearMergeItems();
            Singletion<GameManager>.Instance.ClearCards();
            if (isDouble)
                GameStateManager.Instance.EnterNextState(GameStateEnum.Start);
            else
                Singletion<GameManager>.Instance.ShowInterstitial("GoHome");
        });
    }
}
