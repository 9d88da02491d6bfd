/*
 * Builds the main menu page. Awake finds its child widgets by path and wires each button: a click
 * sound, then either starting a run through GameStateManager or opening another page through
 * UIManager. Start fills in the best score, the best-number sprite, the token count and the
 * free-reward countdown, and decides which buttons and badges show. Update then animates the token
 * counter and ticks the countdown every frame. GameManager holds the state shared with other
 * pages: game type, challenge index, next free time and the token animation fields. Outside debug
 * mode the page shows a platform element from Start and Refresh, and closes it on Hide, on
 * OnDestroy and before opening the shop.
 */
using System;
using DG.Tweening;
using UnityEngine;using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// 游戏开始界面
/// </summary>
public class UIGameStart : BaseUIPage
{
    /// <summary>
    /// Shows the snapshot delivered through SetRawimage; the same texture is kept in sharePhoto for
    /// the share button.
    /// </summary>
    private RawImage photoRaw;
    // 游戏模式按钮
    private Button playBtn;
    private Button challengeBtn;
    // 设置按钮
    private Button likeBtn;
    private Button shareBtn;
    private Button notAdsBtn;
    private Button rankBtn;
    private Button setBtn;
    private Button shopBtn;
    private Button skinBtn;
    private Button tokenBtn;
    private Button freeBtn;
    private Button vipBtn;
    private Button lotteryBtn;
    private Button gemFactoryBtn;
    private Button dailyBtn;
    // 当前背景
    private Image background;
    private Image maxNumber;
    private Text maxScoreText;
    private Text tokenText;
    private Text freeTimeText;
    private Animator freeAni;
    private GameObject newSkin;
    private GameObject freeToken;
    /// <summary>
    /// Stays null until the delayed snapshot callback assigns it; the share button sends whatever
    /// it holds at click time.
    /// </summary>
    private Texture2D sharePhoto;


    /// <summary>
    /// Registers as a normal page in HideOther mode with no collider; widget lookups wait until
    /// Awake.
    /// </summary>
    public UIGameStart() : base(UIPageType.Normal, UIPageMode.HideOther, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameStart";
    }

    /// <summary>
    /// Each lookup uses a fixed child path under the prefab, so a renamed node makes Find return
    /// null and the following GetComponent throw.
    /// </summary>
    protected override void Awake()
    {
        photoRaw = transform.Find("Photo").GetComponent<RawImage>();
        newSkin = transform.Find("Anchors_Down/Button_Skin/Button_Image/Image_NewSkin").gameObject;
        freeToken = transform.Find("Anchors_Down/Button_Challenge/Button_Image/Image_Reward").gameObject;


        maxNumber = transform.Find("Anchors_Up/MAX_Box/Image_Box").GetComponent<Image>();
        maxScoreText = transform.Find("Anchors_Up/Score/Text_Score").GetComponent<Text>();
        tokenText = transform.Find("Anchors_Up/Button_Animation/Diamond/Text_Num").GetComponent<Text>();
        freeTimeText = transform.Find("Anchors_UpRight/ButtonFrame/Button_FreeDiamond/Text_Time").GetComponent<Text>();
        playBtn = transform.Find("Anchors_Down/Button_Start").GetComponent<Button>();
        playBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(playBtn);
            // Records the mode on the shared GameManager before switching the game state to Run.
            Singletion<GameManager>.Instance.gameType = GameType.Normal;
            GameStateManager.Instance.EnterNextState(GameStateEnum.Run);
        });
        challengeBtn = transform.Find("Anchors_Down/Button_Challenge").GetComponent<Button>();
        challengeBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(challengeBtn);
            // A stored HaveChallenge of 1 resumes straight into a challenge run with the saved
            // ChallengeIndex; any other value opens the UIGameChallenge page instead.
            if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("HaveChallenge") == 1)
            {
                Singletion<GameManager>.Instance.gameType = GameType.Challenge;
                Singletion<GameManager>.Instance.challengeIndex = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeIndex");
                GameStateManager.Instance.EnterNextState(GameStateEnum.Run);
            }
            else
                UIManager.Instance.ShowPage<UIGameChallenge>();

        });
        setBtn = transform.Find("Anchors_Up/Button_Animation/ButtonFrame/Button_Settings").GetComponent<Button>();
        setBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(setBtn);
            UIManager.Instance.ShowPage<UIGameSetting>();
        });

        rankBtn = transform.Find("Anchors_Up/Button_Animation/ButtonFrame/Button_Rank").GetComponent<Button>();
        rankBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(rankBtn);
            // In debug mode the click still plays its sound but skips the platform call; the like
            // and share buttons follow the same rule.
            if (GameLogic.isDebug) return;
            PlatformUtil.Instance().OnShowRanking();

        });
        likeBtn = transform.Find("Anchors_Up/Button_Animation/ButtonFrame/Button_Praise").GetComponent<Button>();
        likeBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(likeBtn);
            if (GameLogic.isDebug) return;
            PlatformUtil.Instance().OnGoAppStore("https://play.google.com/store/apps/details?id=com.torvedor.BlockPuzzle");

        });
        shareBtn = transform.Find("Anchors_Up/Button_Animation/ButtonFrame/Button_Share").GetComponent<Button>();
        shareBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(shareBtn);
            if (GameLogic.isDebug) return;
            // Random.Range with int arguments excludes the upper bound, so with 3 messages index
            // is 0, 1 or 2; the chosen format string gets the best score as {0}.
            int index = Random.Range(0, GameStaticData.msgArr.Length);
            PlatformUtil.Instance().OnNativeShare(string.Format(GameStaticData.msgArr[index], GameData.MaxGameScore.ToString()), sharePhoto);

        });


        // 操作部分
        shopBtn = transform.Find("Anchors_Down/Button_Shop").GetComponent<Button>();
        shopBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(shopBtn);
            // Closes the platform element before showing the shop, exactly as the token button
            // does.
            PlatformUtil.Instance().OnCloseElect();
            UIManager.Instance.ShowPage<UIGameShop>();
        });

        skinBtn = transform.Find("Anchors_Down/Button_Skin").GetComponent<Button>();
        skinBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(skinBtn);
            UIManager.Instance.ShowPage<UIGameSkin>();
        });
        tokenBtn = transform.Find("Anchors_Up/Button_Animation/Diamond/Button_Buy").GetComponent<Button>();
        tokenBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(tokenBtn);
            PlatformUtil.Instance().OnCloseElect();
            UIManager.Instance.ShowPage<UIGameShop>();
        });


        freeBtn = transform.Find("Anchors_UpRight/ButtonFrame/Button_FreeDiamond").GetComponent<Button>();
        freeBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(freeBtn);
            // Instead of showing an ad, passes SDKCallBack the string "Rewarded 1 TokenReward",
            // which carries the same TokenReward key that the live ad request uses.
            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} 1 {1}", "Rewarded", "TokenReward"));
                return;
            }


            // Sends an event labelled "watch the free-diamond video" through OnTDEvent, then
            // requests the rewarded ad keyed TokenReward.
            PlatformUtil.Instance().OnTDEvent("观看赠送钻石视频");
            PlatformUtil.Instance().OnShowAdRewarded("TokenReward");
        });
        vipBtn = transform.Find("Anchors_Right/Button_Subscription").GetComponent<Button>();
        vipBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(vipBtn);
            UIManager.Instance.ShowPage<UIGameSubscription>();
        });
        lotteryBtn = transform.Find("Anchors_Left/Button_Lottery").GetComponent<Button>();
        lotteryBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(lotteryBtn);

        });
        gemFactoryBtn = transform.Find("Anchors_UpRight/ButtonFrame/Button_GemFactory").GetComponent<Button>();
        gemFactoryBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(gemFactoryBtn);
            UIManager.Instance.ShowPage<UIGameGemFactory>();
        });
        dailyBtn = transform.Find("Anchors_UpRight/ButtonFrame/Button_DailyReward").GetComponent<Button>();
        dailyBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(dailyBtn);
            UIManager.Instance.ShowPage<UIGameDailyReward>();
        });
        freeAni = transform.Find("Anchors_UpRight/ButtonFrame/Button_FreeDiamond/Button_Image").GetComponent<Animator>();
        background = transform.GetComponent<Image>();
        // Defers the snapshot by 0.3 seconds through a timer bound to this page's game object, so
        // the capture runs after Awake rather than inside it.
        TimeReckon timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        timeReckon.StartTimerForSecond(0.3f, () =>
        {
            SetTakePhoto();
        });
    }

    public override void Refresh()
    {
        // Uses the same rectangle as Start: a 400 px square flush with the right edge and centred
        // vertically. On a 1080x1920 screen this gives x = 680 and y = 760.
        if (!GameLogic.isDebug)
            PlatformUtil.Instance().OnShowElect(Screen.width - 400, Screen.height / 2 - 200, 400, 400);
    }

    protected override void Start()
    {
        maxScoreText.text = GameData.MaxGameScore.ToString();
        // The sprite name is Num_ plus the best number padded to two digits, looked up under the
        // current skin index, so a MaxNumber of 7 gives Num_07.
        maxNumber.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format("Num_{0}", GameData.MaxNumber.ToString("00")));
        tokenText.text = GameData.GameToken.ToString();
        // The remaining wait is measured against local time; a zero or negative span means the
        // free reward is ready.
        TimeSpan timeSpan = Singletion<GameManager>.Instance.nextFreeDate - DateTime.Now;
        if (timeSpan.TotalSeconds <= 0)
        {
            freeTimeText.text = string.Empty;
            freeBtn.enabled = true;
            freeAni.enabled = true;
        }
        else
        {
            freeBtn.enabled = false;
            // Shows minutes:seconds with the seconds padded, after truncating fractions. 125
            // seconds gives 2:05; minutes are not capped, so 3725 seconds gives 62:05.
            freeTimeText.text = string.Format("{0}:{1}", (int)timeSpan.TotalSeconds / 60, ((int)timeSpan.TotalSeconds % 60).ToString("00"));
            freeAni.enabled = false;
            // Disabling the Animator leaves the image at its last animated pose, so the colour and
            // scale are reset by hand.
            transform.Find("Anchors_UpRight/ButtonFrame/Button_FreeDiamond/Button_Image").GetComponent<Image>().color = Color.white;
            transform.Find("Anchors_UpRight/ButtonFrame/Button_FreeDiamond/Button_Image").localScale=Vector3.one;

        }

        // The rank and lottery buttons are hidden unconditionally here.
        TestExtend.SetActive(rankBtn, false);
        // The null check guards the lookup; the button hides once the NotAds flag is 1.
        if (notAdsBtn != null && Singleton<GamePlayerPrefsManager>.Instance.GetIntData("NotAds") == 1)
        {
            notAdsBtn.gameObject.SetActive(false);
        }
        TestExtend.SetActive(lotteryBtn, false);
        // The gem factory button appears only once Level reaches GemFactoryLevel.
        TestExtend.SetActive(gemFactoryBtn, GameData.Level >= GameStaticData.GemFactoryLevel);
        if (!GameLogic.isDebug)
            PlatformUtil.Instance().OnShowElect(Screen.width - 400, Screen.height / 2 - 200, 400, 400);
        newSkin.SetActive(DetectionNewSkin());
        freeToken.SetActive(DetectionFreeToken());
    }

    /// <summary>
    /// The token animation step runs before the countdown refresh on every frame.
    /// </summary>
    public override void Update()
    {
        base.Update();
        UpdateToken();
        UpdateTime();
    }

    public override void Hide()
    {
        if (!GameLogic.isDebug)
            PlatformUtil.Instance().OnCloseElect();
        base.Hide();
    }


    protected override void OnDestroy()
    {
        if (!GameLogic.isDebug)
            PlatformUtil.Instance().OnCloseElect();
        base.OnDestroy();
    }

    /// <summary>
    /// Mirrors the countdown logic in Start. The freeAni.enabled checks make the Animator toggle
    /// and the colour and scale reset happen once per transition, while the text and button state
    /// are rewritten every frame.
    /// </summary>
    private void UpdateTime()
    {
        TimeSpan timeSpan = Singletion<GameManager>.Instance.nextFreeDate - DateTime.Now;
        if (timeSpan.TotalSeconds <= 0)
        {
            freeTimeText.text = string.Empty;
            freeBtn.enabled = true;
            if (freeAni.enabled) return;
            freeAni.enabled = true;
        }
        else
        {
            freeBtn.enabled = false;
            freeTimeText.text = string.Format("{0}:{1}", (int)timeSpan.TotalSeconds / 60, ((int)timeSpan.TotalSeconds % 60).ToString("00"));
            if (!freeAni.enabled) return;
            freeAni.enabled = false;
            transform.Find("Anchors_UpRight/ButtonFrame/Button_FreeDiamond/Button_Image").GetComponent<Image>().color = Color.white;
            transform.Find("Anchors_UpRight/ButtonFrame/Button_FreeDiamond/Button_Image").localScale = Vector3.one;

        }
    }

    /// <summary>
    /// Moves curToken toward GameToken by interval per frame while isUpdateToken is set. When the
    /// remaining gap is smaller than one step, interval is cut to the exact gap. Example: curToken
    /// 90, GameToken 100, interval 4 gives 94, then 98, then a gap of 2 sets interval to 2 and
    /// lands on 100.
    /// </summary>
    private void UpdateToken()
    {
        if (Singletion<GameManager>.Instance.isUpdateToken)
        {
            if (Mathf.Abs(GameData.GameToken - Singletion<GameManager>.Instance.curToken) < Mathf.Abs(Singletion<GameManager>.Instance.interval))
            {
                Singletion<GameManager>.Instance.interval = GameData.GameToken - Singletion<GameManager>.Instance.curToken;
            }

            Singletion<GameManager>.Instance.curToken += Singletion<GameManager>.Instance.interval;

            // Exact equality is reachable only because the clamp above cuts the last step to the
            // remaining gap; the adjusted interval stays stored on GameManager.
            if (Singletion<GameManager>.Instance.curToken == GameData.GameToken)
            {
                Singletion<GameManager>.Instance.curToken = GameData.GameToken;
                Singletion<GameManager>.Instance.isUpdateToken = false;
                // Re-evaluates the new-skin badge once the counter settles, because skins unlocked
                // by tokens depend on GameToken.
                newSkin.SetActive(DetectionNewSkin());

            }
            tokenText.text = Mathf.FloorToInt(Singletion<GameManager>.Instance.curToken).ToString();
        }
    }

    /// <summary>
    /// Stores the captured texture both for display and for sharing.
    /// </summary>
    public void SetRawimage(Texture2D _t)
    {
        sharePhoto = _t;
        photoRaw.texture = _t;
    }

    /// <summary>
    /// Captures the area covered by photoRaw's RectTransform as seen by the UI camera, and hands
    /// the resulting texture to SetRawimage through the callback.
    /// </summary>
    public void SetTakePhoto()
    {

        Singleton<TakePhoto>.Instance.Shoot(photoRaw.GetComponent<RectTransform>(), UIManager.Instance.uiCamera, (_t) =>
        {

            SetRawimage(_t);
        });
    }

    /// <summary>
    /// Returns true on the first skin the player doesn't own whose condition is met. Type 1
    /// compares Level and type 2 compares GameToken against UnlockCondition; other types are
    /// skipped, and an empty dictionary yields false.
    /// </summary>
    private bool DetectionNewSkin()
    {
        foreach (var item in GameStaticDataManager.skinDataDic.Values)
        {
            if (item.UnlockType == 1)
            {
                if (GameData.Level >= item.UnlockCondition && !GameData.SkinIndexs.Contains(item.Index))
                {
                    return true;
                }
            }
            else if(item.UnlockType==2)
            {
                if (GameData.GameToken >= item.UnlockCondition && !GameData.SkinIndexs.Contains(item.Index))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks the success count against the tiers from WeekChallengeReceive3 down to
    /// WeekChallengeReceive1 and uses the first tier reached. That tier's reward flags and all
    /// lower ones are checked, and any flag still 0 makes the result true.
    /// </summary>
    public bool DetectionFreeToken()
    {
        bool canReceive = false;
        if (GameData.ChallengeSuccessCount >= GameStaticData.WeekChallengeReceive3)
        {
            if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeReceiveReward1") == 0 ||
                  Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeReceiveReward2") == 0 ||
                  Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeReceiveReward3") == 0)
            {
                canReceive = true;
            }

        }
        else if (GameData.ChallengeSuccessCount >= GameStaticData.WeekChallengeReceive2)
        {
            if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeReceiveReward1") == 0 ||
                  Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeReceiveReward2") == 0)
            {
                canReceive = true;
            }

        }
        else if (GameData.ChallengeSuccessCount >= GameStaticData.WeekChallengeReceive1)
        {
            if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeReceiveReward1") == 0)
            {
                canReceive = true;
            }
        }

        // Stays false when the count reaches no tier. Example with tiers 1, 3 and 5: a count of 4
        // checks Reward1 and Reward2, and returns true if either is 0.
        return canReceive;

    }
}
