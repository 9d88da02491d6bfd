/*
 * Runs the play screen of a number-merging game: a grid of MergeItemCtrl tiles in MergeFrame and a
 * hand of CardCtrl cards, both held in the GameManager singleton and saved through
 * GamePlayerPrefsManager. Dropping the front card on a tile starts a chain of timed callbacks.
 * MergeCallback looks for a group of equal neighbours, a merge animation upgrades the target, and
 * SurplusMergeItemsDrop and SupplyMergeItem refill the columns. DetectionSave then either starts
 * the next automatic merge or saves the board and sets isDrag so the player can move again. Normal
 * and Challenge modes branch on gameType for scoring, targets, rewards and game over.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using PrefsValueName = GamePlayerPrefsManager;
using System;

public class UIGameRun : BaseUIPage {
    
    /// <summary>
    /// Passes Normal, HideOther and None to BaseUIPage, which uses them to decide how this page is
    /// stacked with the others.
    /// </summary>
    public UIGameRun():base(UIPageType.Normal, UIPageMode.HideOther, UIPageCollider.None)
    {
    }


    //GUI
    private Text countDownText;
    private Text curLevelText;
    private Text nextLevelText;
    private Text maxScoreText;
    private Text curScoreText;
    private Text tokenText;
    private Text freeTimeText;
    private Text debrisText;
    private Text doubleTimeText;

    private Text challengeStepText;
    private Text challengeInfoText;

    private Image background;
    private Image levelBar;
    private Image challengeImage;
 
    private Button pauseBtn;
    private Button deleteBtn;
    private Button fillBtn;
    private Button tokenBtn;
    private Button hammerBtn;
    private Button rainbowBtn;
    private Button freeBtn;
    private Button gemFactoryBtn;
    private Button doubleBtn;

    private RectTransform MergeFrame;
    private Transform CardFrame;
    private Transform MergeEffectFrame;

    private Transform diamondIcon;
    private Transform debrisTrans;
    private Transform factoryTrans;

    private Transform levelPanel;
    private Transform maxScorePanel;
    private Transform scorePanel;
    private Transform challengePenel;
    private Transform normalTargetPanel;

    private Animator freeAni;
    private Animator hammerAni;
    private Animator rainbowAni;

    private UIPageView pageView;

    private GameObject smallTargetPre;
    private GameObject bigTargetPre;

    /// <summary>
    /// Deepest link distance found by the last flood fill in GetMergeItemsBaseTarget: 0 when the
    /// start tile has no equal neighbour, 1 for direct neighbours, and so on. Both merge animations
    /// read it to size their wait before the target tile upgrades, so it must not be reset between
    /// the fill and those calls.
    /// </summary>
    public int stepCount = 0;
    /// <summary>
    /// Timings are in seconds and go to DOTween tweens and TimeReckon timers. Some are coupled:
    /// SupplyMergeItem schedules DetectionSave at its last drop delay plus SurplusDropTimes, so a
    /// drop tween longer than SurplusDropTimes would still be moving when the board is checked.
    /// </summary>
    public const float MergeItemDropTimes = 0.3f;
    public const float DealyStart = 1f;
    public const float SurplusDropTimes = 0.3f;
    public const float CardMoveTimes = 0.1f;
    public const float MergeDropColumnInterval = 0.025f;
    public const float MergeDropLineInterval = 0.025f;
    public const float EliminateTime = 0.3f;
    /// <summary>
    /// Hammer sequence in MergeClick: the hammer flies to the tile in HammerMoveTime and the tile
    /// is eliminated at HammerMergeTime (0.8 s). At HammerAniTime (1.1 s) the hammer slides to
    /// local x -700 over another HammerMoveTime and then goes back to the pool.
    /// </summary>
    public const float HammerMoveTime = 0.3f;
    public const float HammerAniTime = 1.1f;
    public const float HammerMergeTime = 0.8f;
    /// <summary>
    /// RainbowEliminateTime (1 s) is when every tile with the tapped number is removed. The rainbow
    /// effect object stays until RainbowTime (1.4 s).
    /// </summary>
    public const float RainbowTime = 1.4f;
    public const float RainbowEliminateTime = 1f;
    public const float DiamondMoveTime = 0.5f;
    public const float DebrisMoveTime = 0.2f;
    /// <summary>
    /// Used for the debris flight to the gem factory, both by DoubleDebris and by the countdown
    /// expiry in UpdateDebrisTime. The two doubled flights start DoubleDebrisInterval apart.
    /// </summary>
    public const float DoubleDebrisMoveTime = 0.1f;
    public const float DoubleDebrisInterval = 0.1f;

    private Vector2 MergeFrameLeftTop
    {
        get { return new Vector2((-MergeFrame.sizeDelta.x + MergeItemCtrl.size.x) / 2, (MergeFrame.sizeDelta.y + MergeItemCtrl.size.y) / 2); }
    }

    /// <summary>
    /// Card slots in CardFrame local space. Index 0 is the raised front card, the only one scaled
    /// to 2 and made draggable; indexes 1 to 4 step 121 units to its left. Each read builds a new
    /// list. Callers index it by the card's position in cardCtrls, and SupplyCard parks new cards
    /// at the last slot.
    /// </summary>
    public static List<Vector2> DragCardPosition
    {
        get
        {
            List<Vector2> CardPosition = new List<Vector2>();
            CardPosition.Add( new Vector2(0, 46));
            CardPosition.Add( new Vector2(-166, 0));
            CardPosition.Add( new Vector2(-287, 0));
            CardPosition.Add( new Vector2(-408, 0));
            CardPosition.Add( new Vector2(-529, 0));
            return CardPosition;
        }
    }

    /// <summary>
    /// Pool of numbers a fresh board draws from. CreateInitMergeItems fills it with 1 to 5 when it
    /// is empty and copies it for every cell.
    /// </summary>
    private List<int> initMergeNumberList = new List<int>();//游戏开始区初始化数字

    /// <summary>
    /// Resource path of the page prefab, returned to BaseUIPage. The transform.Find paths in Awake
    /// must match this prefab's hierarchy.
    /// </summary>
    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameRun";
    }

    /// <summary>
    /// Caches every widget by hierarchy path and wires the button listeners. A renamed child makes
    /// Find return null, and the chained GetComponent then throws here. Awake ends by building the
    /// target strip, so the page view already has its children when Start scrolls it.
    /// </summary>
    protected override void Awake()
    {
        curLevelText = transform.Find("Anchors_Up/Level/Text_LevelNow").GetComponent<Text>();
        nextLevelText = transform.Find("Anchors_Up/Level/Text_LevelNext").GetComponent<Text>();
        levelBar = transform.Find("Anchors_Up/Level/Image_ProgressBar").GetComponent<Image>();
        maxScoreText = transform.Find("Anchors_Up/Text_MaxScore").GetComponent<Text>();
        curScoreText = transform.Find("Anchors_Up/Text_Score").GetComponent<Text>();
        tokenText = transform.Find("Anchors_UpRight/Diamond/Text_Num").GetComponent<Text>();
        freeTimeText = transform.Find("Anchors_UpRight/Button_FreeDiamond/Text_Time").GetComponent<Text>();
        debrisText = transform.Find("Anchors_UpLeft/Button_Double/Text_Num").GetComponent<Text>();
        doubleTimeText = transform.Find("Anchors_UpLeft/Button_Double/Text_Time").GetComponent<Text>();
        challengeStepText = transform.Find("Anchors_Center/Challenge_Text_RemainingTimes").GetComponent<Text>();
        challengeInfoText = transform.Find("Anchors_Up/Challenge_TargetProgress/Text_Num").GetComponent<Text>();
        challengeImage = transform.Find("Anchors_Up/Challenge_TargetProgress/Image_Num").GetComponent<Image>();

        pauseBtn = transform.Find("Anchors_Up/Button_Pause").GetComponent<Button>();
        // Pause is ignored during the tutorial. Otherwise it goes through
        // GameManager.ShowInterstitial with the "Pause" key instead of opening a pause page
        // directly.
        pauseBtn.onClick.AddListener(() => {
            TestExtend.PlayAudio(pauseBtn);
            if(Singletion<GameManager>.Instance.isCourse)
                return;
            Singletion<GameManager>.Instance.ShowInterstitial("Pause");
            
        });

        tokenBtn = transform.Find("Anchors_UpRight/Diamond/Button_Buy").GetComponent<Button>();
        tokenBtn.onClick.AddListener(() => {
            TestExtend.PlayAudio(tokenBtn);
            UIManager.Instance.ShowPage<UIGameShop>();
        });

        hammerBtn = transform.Find("Anchors_Right/Button_Hammer").GetComponent<Button>();
        hammerBtn.onClick.AddListener(() => {
            TestExtend.PlayAudio(hammerBtn);
            // The hammer can be toggled only while a move is allowed (isDrag) or to cancel an
            // armed hammer. During merges and drops both flags are false, so the click does
            // nothing.
            if (!Singletion<GameManager>.Instance.isDrag && !Singletion<GameManager>.Instance.isHammer)
                return;

            // The price is only checked when arming. The tokens are taken in MergeClick when a
            // tile is actually hit, so cancelling costs nothing.
            if (GameData.GameToken < GameStaticData.HammerPrice)
            {
                UIManager.Instance.ShowPage<UIGameShop>();
                return;
            }
            // isHammer and isDrag flip together: arming blocks card dragging and disarming gives
            // it back.
            Singletion<GameManager>.Instance.isHammer = !Singletion<GameManager>.Instance.isHammer;
            Singletion<GameManager>.Instance.isDrag = !Singletion<GameManager>.Instance.isDrag;

            // While armed, the button and MergeFrame each get their own Canvas with
            // overrideSorting at order 2 plus a GraphicRaycaster. This lifts them in sorting order
            // over the mask page opened at the same time, so they still draw and take clicks.
            // Disarming destroys those same components, and MergeClick does the same teardown
            // after a hit.
            if (Singletion<GameManager>.Instance.isHammer)
            {
                UIManager.Instance.ShowPage<UIGameMask>();
                Canvas hammerCanvas = hammerBtn.gameObject.AddComponent<Canvas>();
                hammerCanvas.overrideSorting = true;
                hammerCanvas.sortingOrder = 2;
                hammerBtn.gameObject.AddComponent<GraphicRaycaster>();

                Canvas mergeCanvas = MergeFrame.gameObject.AddComponent<Canvas>();
                mergeCanvas.overrideSorting = true;
                mergeCanvas.sortingOrder = 2;
                MergeFrame.gameObject.AddComponent<GraphicRaycaster>();

               
            }
            else
            {
                UIManager.Instance.ClosePage<UIGameMask>();
                Destroy(hammerBtn.gameObject.GetComponent<GraphicRaycaster>());
                Destroy(hammerBtn.gameObject.GetComponent<Canvas>());

                Destroy(MergeFrame.gameObject.GetComponent<GraphicRaycaster>());
                Destroy(MergeFrame.gameObject.GetComponent<Canvas>());
            }
        });
        hammerAni = hammerBtn.transform.Find("Button_Image").GetComponent<Animator>();

        rainbowBtn = transform.Find("Anchors_Right/Button_Rainbow").GetComponent<Button>();
        rainbowBtn.onClick.AddListener(()=> {
            TestExtend.PlayAudio(rainbowBtn);
            // Same arm/disarm toggle as the hammer, using RainbowPrice and the isRainbow flag. The
            // effect itself happens in MergeClick.
            if (!Singletion<GameManager>.Instance.isDrag &&   !Singletion<GameManager>.Instance.isRainbow)
                return;

            if (GameData.GameToken < GameStaticData.RainbowPrice)
            {
                UIManager.Instance.ShowPage<UIGameShop>();
                return;
            }
            Singletion<GameManager>.Instance.isRainbow = !Singletion<GameManager>.Instance.isRainbow;
            Singletion<GameManager>.Instance.isDrag = !Singletion<GameManager>.Instance.isDrag;
            
            if (Singletion<GameManager>.Instance.isRainbow)
            {
                UIManager.Instance.ShowPage<UIGameMask>();
                Canvas rainbowCanvas = rainbowBtn.gameObject.AddComponent<Canvas>();
                rainbowCanvas.overrideSorting = true;
                rainbowCanvas.sortingOrder = 2;
                rainbowBtn.gameObject.AddComponent<GraphicRaycaster>();

                Canvas mergeCanvas = MergeFrame.gameObject.AddComponent<Canvas>();
                mergeCanvas.overrideSorting = true;
                mergeCanvas.sortingOrder = 2;
                MergeFrame.gameObject.AddComponent<GraphicRaycaster>();
            }
            else
            {
                UIManager.Instance.ClosePage<UIGameMask>();
                Destroy(rainbowBtn.gameObject.GetComponent<GraphicRaycaster>());
                Destroy(rainbowBtn.gameObject.GetComponent<Canvas>());

                Destroy(MergeFrame.gameObject.GetComponent<GraphicRaycaster>());
                Destroy(MergeFrame.gameObject.GetComponent<Canvas>());
            }
        });
        rainbowAni = rainbowBtn.transform.Find("Button_Image").GetComponent<Animator>();

        freeBtn = transform.Find("Anchors_UpRight/Button_FreeDiamond").GetComponent<Button>();
        freeBtn.onClick.AddListener(()=> {
            TestExtend.PlayAudio(freeBtn);
            // In debug builds no ad is shown; a "Rewarded 1 TokenReward" string is passed straight
            // to GameSdkManager.SDKCallBack instead. Otherwise an event is logged through
            // PlatformUtil.OnTDEvent and a rewarded ad is requested with the TokenReward key.
            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} {1} {2}", "Rewarded", 1, "TokenReward"));
                return;
            }
            PlatformUtil.Instance().OnTDEvent("观看赠送钻石视频");
            PlatformUtil.Instance().OnShowAdRewarded("TokenReward");//觀看視頻獎勵
        });

        gemFactoryBtn = transform.Find("Anchors_UpLeft/Button_GemFactory").GetComponent<Button>();
        gemFactoryBtn.onClick.AddListener(()=> {
            TestExtend.PlayAudio(gemFactoryBtn);
            UIManager.Instance.ShowPage<UIGameGemFactory>();
        });
        
        // This button is hidden in Start and shown only while a debris countdown runs (see
        // DetectionSave and UpdateDebrisTime). It requests a rewarded ad keyed DoubleDebris and
        // has the same debug shortcut as the free button.
        doubleBtn = transform.Find("Anchors_UpLeft/Button_Double").GetComponent<Button>();
        doubleBtn.onClick.AddListener(()=> {
            TestExtend.PlayAudio(doubleBtn);
            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} {1} {2}", "Rewarded", 1, "DoubleDebris"));
                return;
            }
            PlatformUtil.Instance().OnTDEvent("观看双倍碎片视频");
            PlatformUtil.Instance().OnShowAdRewarded("DoubleDebris");//觀看視頻獎勵
        });


        freeAni = transform.Find("Anchors_UpRight/Button_FreeDiamond/Button_Image").GetComponent<Animator>();
        
                
        // The page's own Image serves as the background; Start tints it from the current skin.
        background = transform.GetComponent<Image>();

        diamondIcon = transform.Find("Anchors_UpRight/Diamond/Static_Image_Diamond");
        debrisTrans = transform.Find("Anchors_UpLeft/Debris");
        factoryTrans = transform.Find("Anchors_UpLeft/GamFactory");

        MergeFrame = transform.Find("Anchors_Center/MergeFrame").GetComponent<RectTransform>();
        CardFrame = transform.Find("Anchors_Center/CardFrame");
        MergeEffectFrame = transform.Find("Anchors_Center/MergeEffectFrame");

        levelPanel = transform.Find("Anchors_Up/Level");
        maxScorePanel = transform.Find("Anchors_Up/Text_MaxScore");
        scorePanel = transform.Find("Anchors_Up/Text_Score");
        challengePenel = transform.Find("Anchors_Up/Challenge_TargetProgress");
        normalTargetPanel = transform.Find("Anchors_Up/NormalTarget");

        pageView = transform.Find("Anchors_Up/NormalTarget/ScrollView").GetComponent<UIPageView>();
        smallTargetPre = transform.Find("Anchors_Up/NormalTarget/SmallNumber").gameObject;
        bigTargetPre = transform.Find("Anchors_Up/NormalTarget/BigNumber").gameObject;
        CreateNormalTargetItem();
    }

    /// <summary>
    /// Runs after Awake. It resets the three per-frame counters, shows the free-reward timer, tints
    /// the background, switches panels by gameType and builds or restores the board and hand. It
    /// then starts the opening drop, and DealyDetection checks the board DealyStart seconds later,
    /// once the staggered drops have had time to land.
    /// </summary>
    protected override void Start()
    {
        tokenText.text = GameData.GameToken.ToString();
        TestExtend.SetActive(doubleBtn, false);

        isUpdateDebris = false;
        isUpdateScore = false;
        isUpdateLevel = false;

        // The free reward is available once nextFreeDate has passed. Otherwise the button is
        // disabled and the remaining time is shown as minutes:seconds; 125 s left reads "2:05".
        // The animator is stopped and its Image colour and scale are reset, so the button is not
        // left at whatever the animation last set.
        TimeSpan _detaTime = Singletion<GameManager>.Instance.nextFreeDate - DateTime.Now;
        if (_detaTime.TotalSeconds <= 0)
        {
            freeTimeText.text =string.Empty;
            freeBtn.enabled = true;
            freeAni.enabled = true;
        }
        else
        {
            freeBtn.enabled = false;
            freeTimeText.text = string.Format("{0}:{1}", (int)_detaTime.TotalSeconds / 60, ((int)_detaTime.TotalSeconds % 60).ToString("00"));
            freeAni.enabled = false;
            freeAni.GetComponent<Image>().color = Color.white;
            freeAni.transform.localScale = Vector3.one;
        }
        background.color = ColorTool.HexToColor(GameStaticDataManager.GetSkinDataBaseIndex( GameData.SkinIndex).GameRunColor);

        if (Singletion<GameManager>.Instance.gameType == GameType.Normal)
        {
            TestExtend.SetActive(scorePanel, true);
            curScoreText.gameObject.SetActive(true);
            TestExtend.SetActive(gemFactoryBtn, true);

            TestExtend.SetActive(levelPanel, true);
            TestExtend.SetActive(normalTargetPanel, true);
            SetNormalTargetInfo();
            // The page index is curMaxNumber - 1 because the target strip holds one child per
            // number, starting at 1.
            pageView.pageTo(Singletion<GameManager>.Instance.curMaxNumber - 1);
            SetLevelInfo();

            TestExtend.SetActive(maxScorePanel, true);
            maxScoreText.gameObject.SetActive(true);

            TestExtend.SetActive(challengePenel, false);
            challengeStepText.gameObject.SetActive(false);
            
            curScoreText.text = Singletion<GameManager>.Instance.curScore.ToString();
            maxScoreText.text = string.Format("BEST:{0}", GameData.MaxGameScore.ToString());
            // The board and hand must exist before MergeItemsDrop below, which reads every cell of
            // mergeItemCtrls.
            SetMergeAndCardInfo();
        }
        else if(Singletion<GameManager>.Instance.gameType == GameType.Challenge)
        {
            TestExtend.SetActive(challengePenel, true);
            challengeStepText.gameObject.SetActive(true);
            challengeStepText.text = string.Format("{0} moves", Singletion<GameManager>.Instance.challengeStep);

            TestExtend.SetActive(scorePanel, false);
            curScoreText.gameObject.SetActive(false);
            TestExtend.SetActive(gemFactoryBtn, false);

            TestExtend.SetActive(maxScorePanel, false);
            maxScoreText.gameObject.SetActive(false);

            TestExtend.SetActive(levelPanel, false);
            TestExtend.SetActive(normalTargetPanel, false);

            SetChallengeInfo();
            // The target icon uses the current skin's sprite named Num_ plus the target as two
            // digits; a target of 7 looks up Num_07.
            challengeImage.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format("Num_{0}", Singletion<GameManager>.Instance.challengeTarget.ToString("00")));
            SetChallengeMergeAndCardInfo();
        }

        MergeItemsDrop();

        UIManager.Instance.ShowPage<UIGameTarget>();
        DealyDetection();
    }

    /// <summary>
    /// Four per-frame animators: the score counter, the level bar, the free-reward and debris
    /// timers, and the token counter.
    /// </summary>
    public override void Update()
    {
        UpdateScore();
        UpdateLevel();
        UpdateTime();
        UpdateToken();
    }

    //==========================
    //生成挑战
    //==========================
    private void SetChallengeMergeAndCardInfo()
    {
        // Clears whatever tiles and cards GameManager still holds, then starts a fresh challenge
        // or rebuilds the saved one. HaveChallenge is the saved-run flag. When it is 0 a new board
        // is made and the flag is set to 1 at once, so a restart restores this board.
        // OpenChallengeRevive and OpenChallengeResult set it back to 0.
        Singletion<GameManager>.Instance.ClearMergeItems();
        Singletion<GameManager>.Instance.ClearCards();

        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData(PrefsValueName.HaveChallenge) == 0)
        {
            CreateInitMergeItems();
            CreateInitCards();

            // The opening hand is paid from the challenge's card budget. For example, a budget of
            // 20 with CardCount 5 leaves 15 cards for ChallengeMergeAnimation to deal later.
            Singletion<GameManager>.Instance.challengeFillCount -= GameStaticData.CardCount;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.ChallengeFillCount, Singletion<GameManager>.Instance.challengeFillCount);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.HaveChallenge, 1);

            Singletion<GameManager>.Instance.SaveChallengeMergeNumber();
            Singletion<GameManager>.Instance.SaveChallengeCardNumber();
        }
        else
        {
            CreateMergeItemsBaseInfo();
            CreateCardsBaseInfo();
        }

        // The hammer and rainbow buttons animate only when two or fewer cards remain. Otherwise
        // their animators stop and their scale goes back to 1, so they are not left at a
        // mid-animation size. The same check runs again after every merge and card refill.
        if (Singletion<GameManager>.Instance.cardCtrls.Count <= 2)
        {
            hammerAni.enabled = true;
            rainbowAni.enabled = true;
        }
        else
        {
            hammerAni.enabled = false;
            rainbowAni.enabled = false;
            hammerAni.transform.localScale = Vector3.one;
            rainbowAni.transform.localScale = Vector3.one;
        }
    }

    //==========================
    //生成游戏
    //==========================
    private void SetMergeAndCardInfo()
    {
        // Normal-mode counterpart of SetChallengeMergeAndCardInfo. HaveGame 0 means there is no
        // saved run, so the board comes from the tutorial tables when isCourse is set and from
        // random draws otherwise. The flag is then set and the new layout saved right away;
        // OpenRevive clears the flag when the run ends.
        Singletion<GameManager>.Instance.ClearMergeItems();
        Singletion<GameManager>.Instance.ClearCards();

        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData(PrefsValueName.HaveGame) == 0)
        {
            if (Singletion<GameManager>.Instance.isCourse)
            {
                CreateCourseMergeItems();
                CreateCourseCards();
            }
            else
            {
                CreateInitMergeItems();
                CreateInitCards();
            }

            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.HaveGame, 1);
            
            Singletion<GameManager>.Instance.SaveMergeNumber();
            Singletion<GameManager>.Instance.SaveCardNumber();
        }
        else
        {
            CreateMergeItemsBaseInfo();
            CreateCardsBaseInfo();
        }

        if (Singletion<GameManager>.Instance.cardCtrls.Count <= 2)
        {
            hammerAni.enabled = true;
            rainbowAni.enabled = true;
        }
        else
        {
            hammerAni.enabled = false;
            rainbowAni.enabled = false;
            hammerAni.transform.localScale = Vector3.one;
            rainbowAni.transform.localScale = Vector3.one;
        }
    }

    //==========================
    //生成游戏布局的数字
    //==========================
    private void CreateInitMergeItems()
    {
        // Builds a random starting grid. The pool defaults to the numbers 1 to 5.
        if (initMergeNumberList.Count == 0 || initMergeNumberList == null)
        {
            initMergeNumberList = new List<int>();
            for (int index = 1; index < 6; index++)
                initMergeNumberList.Add(index);
        }

        // Each cell draws from a fresh copy of the pool without replacement, so each candidate is
        // tried at most once per cell. A number is rejected while
        // GameManager.GetMergeItemsBaseTarget returns true for it at this column and line.
        List<int> copyList = new List<int>();
        Singletion<GameManager>.Instance.mergeItemCtrls = new List<List<MergeItemCtrl>>(GameStaticData.MergeColumn);
        for (int columnIndex = 0; columnIndex < GameStaticData.MergeColumn; columnIndex++)
        {
            Singletion<GameManager>.Instance.mergeItemCtrls.Add(new List<MergeItemCtrl>(GameStaticData.MergeLine));
            for (int lineIndex = 0; lineIndex < GameStaticData.MergeLine; lineIndex++)
            {
                copyList.Clear();
                copyList.AddRange(initMergeNumberList);
                int index;
                int number;
                do
                {
                    index = RandomTool.RandomRange(0, copyList.Count);
                    number = copyList[index];
                    copyList.RemoveAt(index);
                } while (Singletion<GameManager>.Instance.GetMergeItemsBaseTarget(number, columnIndex, lineIndex));

                // A tile's click goes to MergeClick, which acts only while the hammer or rainbow
                // is armed. Card drops reach tiles through CardCtrl.SetDrag instead.
                MergeItemCtrl mic = Singletion<GameEntityManager>.Instance.CreateMergeItem(MergeFrame, number, MergeEffectFrame);
                mic.SetButtonClick(() => {
                    MergeClick(mic);
                });
                mic.ColumnIndex = columnIndex;
                mic.LineIndex = lineIndex;
                // The tile spawns above the frame (see MergeFrameLeftTop); MergeItemsDrop later
                // tweens it down to its line.
                mic.transform.localPosition = MergeFrameLeftTop + new Vector2(MergeItemCtrl.size.x * columnIndex, MergeItemCtrl.size.y * lineIndex);
                Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex].Add(mic);
            }
        }
    }
    //==========================
    //生成存档布局的数字
    //==========================
    private void CreateMergeItemsBaseInfo()
    {
        // Restores the saved grid for the current mode. The saved lists are indexed
        // [column][line], like mergeItemCtrls. Diamond markers are restored last from their own
        // saved list of coordinates.
        List<List<int>> CurNumberList = null;
        if (Singletion<GameManager>.Instance.gameType == GameType.Normal)
            CurNumberList = Singleton<GamePlayerPrefsManager>.Instance.GetMergeNumberInfo();
        else if(Singletion<GameManager>.Instance.gameType == GameType.Challenge)
            CurNumberList = Singleton<GamePlayerPrefsManager>.Instance.GetChallengeMergeNumberInfo();

        Singletion<GameManager>.Instance.mergeItemCtrls = new List<List<MergeItemCtrl>>(GameStaticData.MergeColumn);
        for (int columnIndex = 0; columnIndex < GameStaticData.MergeColumn; columnIndex++)
        {
            Singletion<GameManager>.Instance.mergeItemCtrls.Add(new List<MergeItemCtrl>(GameStaticData.MergeLine));
            for (int lineIndex = 0; lineIndex < GameStaticData.MergeLine; lineIndex++)
            {
                MergeItemCtrl mic = Singletion<GameEntityManager>.Instance.CreateMergeItem(MergeFrame, CurNumberList[columnIndex][lineIndex], MergeEffectFrame);
                mic.SetButtonClick(() => {
                    MergeClick(mic);
                });
                mic.ColumnIndex = columnIndex;
                mic.LineIndex = lineIndex;
                mic.transform.localPosition = MergeFrameLeftTop + new Vector2(MergeItemCtrl.size.x * columnIndex, MergeItemCtrl.size.y * lineIndex);
                Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex].Add(mic);
            }
        }

        List<DiamondMergeData> diamondMergeList = Singleton<GamePlayerPrefsManager>.Instance.GetDiamondMergeData();
        for (int i = 0; i < diamondMergeList.Count; i++)
        {
            Singletion<GameManager>.Instance.mergeItemCtrls[diamondMergeList[i].ColumnIndex][diamondMergeList[i].LineIndex].SetDiamond(true);
        }
    }

    private void CreateCourseMergeItems()
    {
        // Uses the fixed tutorial grid GameStaticData.CourseNumbers, with the same [column][line]
        // layout; no diamonds are placed.
        List<List<int>> CurNumberList = GameStaticData.CourseNumbers;

        Singletion<GameManager>.Instance.mergeItemCtrls = new List<List<MergeItemCtrl>>(GameStaticData.MergeColumn);
        for (int columnIndex = 0; columnIndex < GameStaticData.MergeColumn; columnIndex++)
        {
            Singletion<GameManager>.Instance.mergeItemCtrls.Add(new List<MergeItemCtrl>(GameStaticData.MergeLine));
            for (int lineIndex = 0; lineIndex < GameStaticData.MergeLine; lineIndex++)
            {
                MergeItemCtrl mic = Singletion<GameEntityManager>.Instance.CreateMergeItem(MergeFrame, CurNumberList[columnIndex][lineIndex], MergeEffectFrame);
                mic.SetButtonClick(() => {
                    MergeClick(mic);
                });
                mic.ColumnIndex = columnIndex;
                mic.LineIndex = lineIndex;
                mic.transform.localPosition = MergeFrameLeftTop + new Vector2(MergeItemCtrl.size.x * columnIndex, MergeItemCtrl.size.y * lineIndex);
                Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex].Add(mic);
            }
        }
    }
    //==========================
    //游戏开始时的掉落动画
    //==========================
    private void MergeItemsDrop()
    {
        // Opening animation. Each tile waits 0.025 s per column plus 0.025 s per line and then
        // tweens to its resting y over MergeItemDropTimes, which gives a diagonal ripple starting
        // at the bottom-left.
        float planTime = 0;
        for (int columnIndex = 0; columnIndex < GameStaticData.MergeColumn; columnIndex++) {
            for (int lineIndex = 0; lineIndex < GameStaticData.MergeLine; lineIndex++) {
                MergeItemCtrl mic = Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex][lineIndex];
                float endPos = (-MergeFrame.sizeDelta.y + MergeItemCtrl.size.y) / 2 + MergeItemCtrl.size.y * lineIndex;
                planTime = MergeDropColumnInterval * columnIndex + MergeDropLineInterval * lineIndex;

                TimeReckon updateTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(mic.gameobject);
                updateTR.StartTimerForSecond(planTime, () => {
                    mic.transform.DOLocalMoveY(endPos, MergeItemDropTimes);
                });
            }
        }
    }
    //==========================
    //游戏开始出牌前的等待
    //==========================
    private void DealyDetection()
    {
        // First board check, run DealyStart seconds after Start so the opening drop has landed. It
        // follows DetectionSave's order without the chain-reward and carry steps: clear challenge
        // targets, resolve any ready merge, test for defeat, and otherwise save and set isDrag so
        // the first card can be played. An early return that starts an animation leads through the
        // refill path to DetectionSave, which reopens play later.
        TimeReckon dealyCP = Singletion<TimeReckonManager>.Instance.CreateTimeReckon("InitDetectionTime", gameobject);
        dealyCP.StartTimerForSecond(DealyStart, () => {
            if (Singletion<GameManager>.Instance.gameType == GameType.Challenge)
            {
                // In challenge mode, tiles already showing the target number are collected before
                // any ordinary merge is looked for.
                if (EliminateChallengeTarget(Singletion<GameManager>.Instance.challengeTarget))
                {
                    return;
                }

                if (GetMergeItemsBaseStart())
                {
                    return;
                }

                if (Singletion<GameManager>.Instance.cardCtrls.Count == 0 || Singletion<GameManager>.Instance.challengeStep == 0)
                {
                    OpenChallengeRevive();
                    return;
                }

                Singletion<GameManager>.Instance.SaveChallengeCardNumber();
                Singletion<GameManager>.Instance.SaveChallengeMergeNumber();
                Singletion<GameManager>.Instance.isDrag = true;
                return;
            }
            

            if (GetMergeItemsBaseStart())
            {
                return;
            }

            // Tutorial: while CourseStep is below 3 the next course page is shown. At 3 the
            // tutorial ends with a tips page, and play continues as a normal game.
            if(Singletion<GameManager>.Instance.isCourse) {
                if (Singletion<GameManager>.Instance.CourseStep < 3)
                    UIManager.Instance.ShowPage<UIGameCourse>();
                else
                {
                    Singletion<GameManager>.Instance.isCourse = false;
                    UIManager.Instance.ShowPage<UIGameTips>("You know how to play,right? \nTry to get 20!\n\n\n\nTap to continue");
                }
            }

            // An empty hand ends the run through OpenRevive.
            if (Singletion<GameManager>.Instance.cardCtrls.Count == 0)
            {
                OpenRevive();
                return;
            }

            Singletion<GameManager>.Instance.SaveMergeNumber();
            Singletion<GameManager>.Instance.SaveCardNumber();
          
            Singletion<GameManager>.Instance.isDrag = true;

        });
    }
    //==========================
    //游戏中掉落缺失的元素
    //==========================
    private void SurplusMergeItemsDrop()
    {
        for (int columnIndex = 0; columnIndex < GameStaticData.MergeColumn; columnIndex++)//排数
        {
            if (Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex].Count == GameStaticData.MergeLine)
                continue;
            for (int i = 0; i < Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex].Count; i++)//行数
            {
                MergeItemCtrl mic = Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex][i] ;
                mic.LineIndex = i;

                mic.transform.DOLocalMoveY((-MergeFrame.sizeDelta.y + MergeItemCtrl.size.y) / 2 + MergeItemCtrl.size.y * i, SurplusDropTimes);
            }
        }
        TimeReckon surplusTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        surplusTR.StartTimerForSecond(SurplusDropTimes, () =>
        {
            SupplyMergeItem();
        });
    }
    //==========================
    //游戏中生成任意数量元素
    //==========================
    private void SupplyMergeItem()
    {
        // Fills each short column from the top with numbers from GameManager.GetMergeNumber. New
        // tiles are appended after the surviving ones, so each one's LineIndex is the column's
        // current count. Each spawns i rows above the frame and falls to its line.
        float planTime = 0f;
        int copyCount = 0;
        List<MergeItemCtrl> copyMICS = new List<MergeItemCtrl>();
        for (int columnIndex = 0; columnIndex < GameStaticData.MergeColumn; columnIndex++)//排数
        {
            if (Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex].Count == GameStaticData.MergeLine)
                continue;
            copyCount++;
            int surplusCount = GameStaticData.MergeLine - Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex].Count;
            
            for (int i = 0; i < surplusCount; i++)//行数
            {
                int number = Singletion<GameManager>.Instance.GetMergeNumber();
                int lineIndex = Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex].Count;
                

                MergeItemCtrl mic = Singletion<GameEntityManager>.Instance.CreateMergeItem(MergeFrame, number, MergeEffectFrame);
                mic.SetButtonClick(()=> {
                    MergeClick(mic);
                });
                mic.ColumnIndex = columnIndex;
                mic.LineIndex = lineIndex;
                mic.transform.localPosition = MergeFrameLeftTop + new Vector2(MergeItemCtrl.size.x * columnIndex, MergeItemCtrl.size.y * i) ;
                Singletion<GameManager>.Instance.mergeItemCtrls[columnIndex].Add(mic);
                copyMICS.Add(mic);

                float endPos = (-MergeFrame.sizeDelta.y + MergeItemCtrl.size.y)/2 + MergeItemCtrl.size.y * lineIndex ;
                // copyCount counts the short columns met so far, starting at 1; i counts the new
                // tiles in this column. planTime keeps the largest delay seen, so delays never go
                // down in creation order. For example, a first short column missing two tiles gets
                // 0.025 s and 0.05 s; a second column missing one computes 0.05 s and keeps 0.05
                // s.
                float curTime =  MergeDropColumnInterval * copyCount + MergeDropLineInterval * i;
                if (curTime > planTime)
                    planTime = curTime;
                TimeReckon updateTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(mic.gameobject);
                updateTR.StartTimerForSecond(planTime, () => {
                    mic.transform.DOLocalMoveY(endPos, MergeItemDropTimes);
                });
            }
        }
        if (Singletion<GameManager>.Instance.gameType == GameType.Normal)
        {
            // Normal mode only. Once mergeStep reaches diamondNeedStep and no diamond is on the
            // board, one of the just-created tiles becomes the diamond. A new threshold is then
            // drawn between DiamondMinStep and DiamondMaxStep, and the diamond position is saved.
            if (!Singletion<GameManager>.Instance.isHaveDiamond && Singletion<GameManager>.Instance.mergeStep >= Singletion<GameManager>.Instance.diamondNeedStep)
            {
                int ran = UnityEngine.Random.Range(0, copyMICS.Count);
                copyMICS[ran].SetDiamond(true);
                Singletion<GameManager>.Instance.diamondNeedStep = RandomTool.RandomRange(GameStaticData.DiamondMinStep, GameStaticData.DiamondMaxStep);
                Singletion<GameManager>.Instance.isHaveDiamond = true;

                Singletion<GameManager>.Instance.SaveDiamondMerge();
            }
        }
      
        // DetectionSave runs once the last staggered tile has had SurplusDropTimes to land.
        TimeReckon detectionTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        detectionTR.StartTimerForSecond(planTime + SurplusDropTimes, () =>
        {
            DetectionSave();
        });
    }
    //==========================
    //生成游戏卡牌
    //==========================
    private void CreateInitCards()
    {
        // Deals a full hand; CreateCard stops adding cards at CardCount.
        for (int i = 0; i < GameStaticData.CardCount; i++)
        {
            CreateCard();
        }
    }
    //==========================
    //生成存档卡牌
    //==========================
    private void CreateCardsBaseInfo()
    {
        // Rebuilds the saved hand in order. Each card takes the slot that matches its position,
        // and only the first one, in slot 0, is enlarged and made draggable with MergeCallback as
        // its merge completion.
        List<int> numberList = null;
        if (Singletion<GameManager>.Instance.gameType == GameType.Normal)
            numberList = Singleton<GamePlayerPrefsManager>.Instance.GetCardNumberInfo();
        else if(Singletion<GameManager>.Instance.gameType == GameType.Challenge)
            numberList = Singleton<GamePlayerPrefsManager>.Instance.GetChallengeCardNumberInfo();

        for (int i = 0; i < numberList.Count; i++)
        {
            int lineIndex = Singletion<GameManager>.Instance.cardCtrls.Count;
            int number = numberList[i];
            CardCtrl cc = Singletion<GameEntityManager>.Instance.CreateCard(CardFrame, number);
            cc.transform.localPosition = DragCardPosition[lineIndex];
            Singletion<GameManager>.Instance.cardCtrls.Add(cc);

            if (lineIndex == 0)
            {
                cc.transform.localScale =  Vector3.one  * 2;
                // When the card is dropped on a tile, the tile's diamond, if any, is paid out
                // first. The tile then merges with the card's number, and MergeCallback continues
                // the turn once that animation completes.
                cc.SetDrag((MergeItemCtrl _merge) => {
                    DetectionDiamond(_merge);
                    _merge.MergeNumber(cc.Number, () => {
                        MergeCallback(_merge);
                    });
                });
            }
        }
    }

    private void CreateCourseCards()
    {
        // Tutorial hand from GameStaticData.CourseCards. Its front card uses an inline completion
        // that matches MergeCallback's normal branch plus the tutorial pages. Cards promoted to
        // the front later by SurplusCardReplace get that method's handler instead.
        List<int> numberList = GameStaticData.CourseCards;
        for (int i = 0; i < numberList.Count; i++)
        {
            int lineIndex = Singletion<GameManager>.Instance.cardCtrls.Count;
            int number = numberList[i];
            CardCtrl cc = Singletion<GameEntityManager>.Instance.CreateCard(CardFrame, number);
            cc.transform.localPosition = DragCardPosition[lineIndex];
            Singletion<GameManager>.Instance.cardCtrls.Add(cc);

            if (lineIndex == 0)
            {
                cc.transform.localScale = Vector3.one * 2;
                cc.SetDrag((MergeItemCtrl _merge) =>
                {
                    DetectionDiamond(_merge);
                    _merge.MergeNumber(cc.Number, () =>
                    {
                        if (Singletion<GameManager>.Instance.cardCtrls.Count <= 2)
                        {
                            hammerAni.enabled = true;
                            rainbowAni.enabled = true;
                        }
                        else
                        {
                            hammerAni.enabled = false;
                            rainbowAni.enabled = false;
                            hammerAni.transform.localScale = Vector3.one;
                            rainbowAni.transform.localScale = Vector3.one;
                        }

                        DetectionMaxNumber(_merge);
                        SurplusCardReplace();
                        

                        Singletion<GameManager>.Instance.isOperation = true;

                        // True means the drop completed a group and an automatic merge chain has
                        // started. That chain ends in DetectionSave, so the tutorial page and the
                        // save wait until then.
                        if (GetMergeItemsBaseTarget(_merge.ColumnIndex, _merge.LineIndex, true))
                        {
                            return;
                        }  

                        if (Singletion<GameManager>.Instance.isCourse)
                        {
                            if (Singletion<GameManager>.Instance.CourseStep < 3)
                                UIManager.Instance.ShowPage<UIGameCourse>();
                            else
                            {
                                Singletion<GameManager>.Instance.isCourse = false;
                                UIManager.Instance.ShowPage<UIGameTips>("You know how to play,right? \nTry to get 20!\n\n\n\nTap to continue");
                                
                            }
                        }


                        if (Singletion<GameManager>.Instance.cardCtrls.Count == 0)
                        {
                            OpenRevive();
                            return;
                        }

                        Singletion<GameManager>.Instance.SaveMergeNumber();
                        Singletion<GameManager>.Instance.SaveCardNumber();
                        Singletion<GameManager>.Instance.isDrag = true;
                    });
                });
            }
        }
    }

    /// <summary>
    /// Re-lays the hand after a card is played. Each card tweens to the slot for its list index,
    /// and the card now at index 0 is scaled to 2 and given the drag handler. The loop stops at the
    /// first inactive card, a card SupplyCard made and hid until CardAppear reveals it, so that
    /// card and any after it keep their positions.
    /// </summary>
    private void SurplusCardReplace()
    {
        for (int i = 0; i < Singletion<GameManager>.Instance.cardCtrls.Count; i++)
        {
            CardCtrl cc = Singletion<GameManager>.Instance.cardCtrls[i];
            if (!cc.gameobject.activeSelf) {
                return;
            }
            cc.transform.DOLocalMove(DragCardPosition[i], CardMoveTimes);
            if (i == 0)
            {
                cc.transform.DOScale(new Vector3(2.0f, 2.0f, 1), CardMoveTimes);
                // This handler repeats MergeCallback's steps inline and adds the tutorial pages in
                // normal mode. A change to the turn logic has to be made here, in MergeCallback
                // and in CreateCourseCards alike.
                cc.SetDrag((MergeItemCtrl _merge) => {
                    DetectionDiamond(_merge);
                    _merge.MergeNumber(cc.Number, () => {
                        if (Singletion<GameManager>.Instance.cardCtrls.Count <= 2)
                        {
                            hammerAni.enabled = true;
                            rainbowAni.enabled = true;
                        }
                        else
                        {
                            hammerAni.enabled = false;
                            rainbowAni.enabled = false;
                            hammerAni.transform.localScale = Vector3.one;
                            rainbowAni.transform.localScale = Vector3.one;
                        }

                        DetectionMaxNumber(_merge);
                        SurplusCardReplace();
                        if (Singletion<GameManager>.Instance.gameType == GameType.Challenge)
                        {
                            SetChallengeStepInfo();
                            if (_merge.Number == Singletion<GameManager>.Instance.challengeTarget)
                            {
                                Singletion<GameManager>.Instance.mergeItemCtrls[_merge.ColumnIndex].Remove(_merge);
                                _merge.transform.SetParent(MergeEffectFrame);

                                Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Fill);
                                _merge.CurveMovePos(challengeImage.transform.position, () =>
                                {
                                    Singletion<GameManager>.Instance.challengeReachCount++;
                                    Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.ChallengeReachCount, Singletion<GameManager>.Instance.challengeReachCount);

                                    SetChallengeInfo();
                                    if (Singletion<GameManager>.Instance.challengeReachCount >= Singletion<GameManager>.Instance.challengeCondition)
                                    {
                                        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerToken, GameData.GameToken + GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).Reward);
                                        Singleton<GamePlayerPrefsManager>.Instance.SaveTasksData(Singletion<GameManager>.Instance.challengeIndex.ToString(), 1);
                                        GameData.ChallengeSuccessCount++;
                                        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.ChallengeSuccessCount, GameData.ChallengeSuccessCount);

                                        OpenChallengeResult();
                                        return;
                                    }

                                    SurplusMergeItemsDrop();

                                });
                                _merge.RunAnimation("CurveEliminate", () =>
                                {
                                    _merge.MergeRecovery();
                                });
                                return;
                            }

                            if (GetMergeItemsBaseTarget(_merge.ColumnIndex, _merge.LineIndex, true))
                            {
                                return;
                            }

                            if (Singletion<GameManager>.Instance.cardCtrls.Count == 0 || Singletion<GameManager>.Instance.challengeStep == 0)
                            {
                                OpenChallengeRevive();
                                return;
                            }

                            Singletion<GameManager>.Instance.SaveChallengeMergeNumber();
                            Singletion<GameManager>.Instance.SaveChallengeCardNumber();
                            Singletion<GameManager>.Instance.isDrag = true;
                            return;
                        }
                        
                        
                        Singletion<GameManager>.Instance.isOperation = true;
                        if (GetMergeItemsBaseTarget(_merge.ColumnIndex, _merge.LineIndex, true))
                        {
                            return;
                        }

                        if (Singletion<GameManager>.Instance.isCourse)
                        {
                            if (Singletion<GameManager>.Instance.CourseStep < 3)
                                UIManager.Instance.ShowPage<UIGameCourse>();
                            else
                            {
                                Singletion<GameManager>.Instance.isCourse = false;
                                UIManager.Instance.ShowPage<UIGameTips>("You know how to play,right? \nTry to get 20!\n\n\n\nTap to continue");
                            }
                        }

                        if (Singletion<GameManager>.Instance.cardCtrls.Count == 0)
                        {
                            OpenRevive();
                            return;
                        }

                        Singletion<GameManager>.Instance.SaveMergeNumber();
                        Singletion<GameManager>.Instance.SaveCardNumber();
                        Singletion<GameManager>.Instance.isDrag = true;
                    });
                });
            }
        }
    }

    /// <summary>
    /// Reveals the first hidden card in the hand: it reactivates the card, plays Appear and then
    /// tweens it to its slot. If that slot is 0, the card also becomes the draggable front card.
    /// The break limits each call to one card, matching the single card SupplyCard adds per merge.
    /// </summary>
    private void CardAppear()
    {
        for (int i = 0; i < Singletion<GameManager>.Instance.cardCtrls.Count; i++)
        {
            CardCtrl cc = Singletion<GameManager>.Instance.cardCtrls[i];
            int lineIndex = i;
            if (!cc.gameobject.activeSelf)
            {
                cc.gameobject.SetActive(true);
                cc.RunAnimation("Appear", () => {
                    cc.transform.DOLocalMove(DragCardPosition[lineIndex], CardMoveTimes);
                    if (lineIndex == 0)
                    {
                        cc.transform.DOScale(new Vector3(2.0f, 2.0f, 1), CardMoveTimes);
                        cc.SetDrag((MergeItemCtrl _merge) => {
                            DetectionDiamond(_merge);
                            _merge.MergeNumber(cc.Number, () => {
                                MergeCallback(_merge);
                            });
                        });
                    }
                });
                break;
            }
        }
    }

    /// <summary>
    /// Adds one card after a merge unless the hand is full. The card is parked at the last slot,
    /// plays AppearInit and is then deactivated. It stays hidden, and SurplusCardReplace skips it,
    /// until CardAppear shows it when the merge-star animation ends.
    /// </summary>
    private void SupplyCard()
    {
        if (Singletion<GameManager>.Instance.cardCtrls.Count >= GameStaticData.CardCount)
        {
            return;
        }

        int number =Singletion<GameManager>.Instance.GetCardNumber();
        CardCtrl cc = Singletion<GameEntityManager>.Instance.CreateCard(CardFrame, number);
        cc.transform.localPosition = DragCardPosition[DragCardPosition.Count - 1];
        Singletion<GameManager>.Instance.cardCtrls.Add(cc);
        cc.RunAnimation("AppearInit", () => {
            cc.gameobject.SetActive(false);
        });
    }

    /// <summary>
    /// Adds a visible card straight into the next free slot, with its number taken from
    /// GameManager.GetCardNumber. Only a card that lands in slot 0, which means the hand was empty,
    /// becomes draggable.
    /// </summary>
    private void CreateCard()
    {
        if (Singletion<GameManager>.Instance.cardCtrls.Count >= GameStaticData.CardCount)
        {
            return;
        }

        int lineIndex = Singletion<GameManager>.Instance.cardCtrls.Count;
        int number = Singletion<GameManager>.Instance.GetCardNumber();
        CardCtrl cc = Singletion<GameEntityManager>.Instance.CreateCard(CardFrame, number);
        cc.transform.localPosition = DragCardPosition[lineIndex];
        Singletion<GameManager>.Instance.cardCtrls.Add(cc);
        if (lineIndex == 0)
        {
            cc.transform.localScale = Vector3.one * 2;
            cc.SetDrag((MergeItemCtrl _merge) => {
                DetectionDiamond(_merge);
                _merge.MergeNumber(cc.Number, () => {
                    MergeCallback(_merge);
                });
            });
        }
    }

    /// <summary>
    /// Tops the hand up to CardCount; with 2 cards left and CardCount 5 it creates 3. It then saves
    /// the hand for the current mode. The hand is full afterwards, so the hammer and rainbow
    /// animations are switched off unconditionally.
    /// </summary>
    public void SupplyCardFull()
    {
        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Fill);
        int ccCount = GameStaticData.CardCount - Singletion<GameManager>.Instance.cardCtrls.Count;
        for (int i = 0; i < ccCount; i++)
        {
            CreateCard();
        }
        if (Singletion<GameManager>.Instance.gameType == GameType.Normal)
        {
            Singletion<GameManager>.Instance.SaveCardNumber();
        }
        else if(Singletion<GameManager>.Instance.gameType == GameType.Challenge)
        {
            Singletion<GameManager>.Instance.SaveChallengeCardNumber();
            // Only the label is refreshed here; challengeStep itself does not change.
            challengeStepText.text = string.Format("{0} moves", Singletion<GameManager>.Instance.challengeStep);
        }

        hammerAni.enabled = false;
        rainbowAni.enabled = false;
        hammerAni.transform.localScale = Vector3.one;
        rainbowAni.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Continues the turn after a card has merged into a tile. It refreshes the prop-button
    /// animations, records any new highest number, re-lays the hand and sets isOperation to mark
    /// the move as player-made, which MergeAnimation uses to start a chain count. It then checks
    /// for a merge group at the tile and for an empty hand; if neither applies, it saves the board
    /// and reopens dragging.
    /// </summary>
    private void MergeCallback(MergeItemCtrl _merge)
    {
        if (Singletion<GameManager>.Instance.cardCtrls.Count <= 2)
        {
            hammerAni.enabled = true;
            rainbowAni.enabled = true;
        }
        else
        {
            hammerAni.enabled = false;
            rainbowAni.enabled = false;
            hammerAni.transform.localScale = Vector3.one;
            rainbowAni.transform.localScale = Vector3.one;
        }

        DetectionMaxNumber(_merge);
        SurplusCardReplace();
        Singletion<GameManager>.Instance.isOperation = true;

        if (Singletion<GameManager>.Instance.gameType == GameType.Challenge)
        {
            // Every card played costs one challenge step, and the new count is saved immediately.
            SetChallengeStepInfo();
            // A tile that reaches the target number leaves the grid and flies to the target icon.
            // On arrival the reach count rises. If the condition is met, the reward tokens, task
            // completion and success count are saved and the result opens; otherwise the column is
            // refilled.
            if (_merge.Number == Singletion<GameManager>.Instance.challengeTarget)
            {
                Singletion<GameManager>.Instance.mergeItemCtrls[_merge.ColumnIndex].Remove(_merge);
                _merge.transform.SetParent(MergeEffectFrame);

                Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Fill);
                _merge.CurveMovePos(challengeImage.transform.position,()=> {
                    Singletion<GameManager>.Instance.challengeReachCount++;
                    Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.ChallengeReachCount, Singletion<GameManager>.Instance.challengeReachCount);

                    SetChallengeInfo();
                    if (Singletion<GameManager>.Instance.challengeReachCount >= Singletion<GameManager>.Instance.challengeCondition)
                    {
                        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerToken, GameData.GameToken + GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).Reward);
                        Singleton<GamePlayerPrefsManager>.Instance.SaveTasksData(Singletion<GameManager>.Instance.challengeIndex.ToString(), 1);
                        GameData.ChallengeSuccessCount++;
                        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.ChallengeSuccessCount, GameData.ChallengeSuccessCount);

                        OpenChallengeResult();
                        return;
                    }

                    SurplusMergeItemsDrop();
                  
                });
                _merge.RunAnimation("CurveEliminate", () => {
                    _merge.MergeRecovery();
                });
                return;
            }

            // Passing true makes the merge animation treat this as the start of a chain. A group
            // found here leads through the drop and refill to DetectionSave, so the checks below
            // run only when the card formed no group.
            if (GetMergeItemsBaseTarget(_merge.ColumnIndex, _merge.LineIndex, true))
            {
                return;
            }

            // The challenge is lost when the hand is empty or no steps remain.
            if (Singletion<GameManager>.Instance.cardCtrls.Count == 0 || Singletion<GameManager>.Instance.challengeStep == 0)
            {
                OpenChallengeRevive();
                return;
            }

            Singletion<GameManager>.Instance.SaveChallengeMergeNumber();
            Singletion<GameManager>.Instance.SaveChallengeCardNumber();
            Singletion<GameManager>.Instance.isDrag = true;
        }
        else
        {
            if (GetMergeItemsBaseTarget(_merge.ColumnIndex, _merge.LineIndex, true))
            {
                return;
            }

            if (Singletion<GameManager>.Instance.cardCtrls.Count == 0)
            {
                OpenRevive();
                return;
            }
            Singletion<GameManager>.Instance.SaveMergeNumber();
            Singletion<GameManager>.Instance.SaveCardNumber();
            Singletion<GameManager>.Instance.isDrag = true;
        }
    }

    /// <summary>
    /// Tile-tap handler for the armed props. It does nothing once the run is finished or when
    /// neither the hammer nor the rainbow is armed. Each branch charges its price, saves the
    /// balance, disarms the prop and removes the canvases added when arming. isDrag stays false
    /// until the follow-up DetectionSave.
    /// </summary>
    private void MergeClick(MergeItemCtrl _merge)
    {
        if (Singletion<GameManager>.Instance.isFinish) {
            return;
        }
        if (Singletion<GameManager>.Instance.isHammer) {
            if (!GameLogic.isDebug)
            {
                PlatformUtil.Instance().OnTDEvent("使用锤子道具");
            }
            // The balance from before the charge goes to GameManager.SetCurToken. UpdateToken then
            // steps GameManager.curToken toward GameData.GameToken each frame.
            int curToken = GameData.GameToken;
            GameData.GameToken -= GameStaticData.HammerPrice;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerToken, GameData.GameToken);
            Singletion<GameManager>.Instance.SetCurToken(curToken);
            Singletion<GameManager>.Instance.isDrag = false;
            Singletion<GameManager>.Instance.isHammer = false;

            UIManager.Instance.ClosePage<UIGameMask>();
            Destroy(hammerBtn.gameObject.GetComponent<GraphicRaycaster>());
            Destroy(hammerBtn.gameObject.GetComponent<Canvas>());

            Destroy(MergeFrame.gameObject.GetComponent<GraphicRaycaster>());
            Destroy(MergeFrame.gameObject.GetComponent<Canvas>());

            GameObject hammer  = GamePoolManager.CreateHammer(MergeEffectFrame);
            hammer.transform.localScale = Vector3.one;
            hammer.transform.position = hammerBtn.transform.position;

            hammer.transform.DOMove(_merge.transform.position, HammerMoveTime);

            TimeReckon hammerDealyTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(hammer);
            hammerDealyTR.StartTimerForSecond(HammerAniTime, () =>
            {
                hammer.transform.DOLocalMoveX(-700, HammerMoveTime).onComplete = () =>
                {
                    GamePoolManager.RecoverHammer(hammer);
                };
            });

            TimeReckon eliminateTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(_merge.gameobject);
            eliminateTR.StartTimerForSecond(HammerMergeTime, () =>
            {
                Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Hammer);
                Singletion<GameEntityManager>.Instance.CreateEliminate(MergeEffectFrame, _merge.transform.position);
                // isOperation is cleared so that merges caused by the refill are not counted as a
                // player chain in MergeAnimation.
                Singletion<GameManager>.Instance.isOperation = false;
                EliminateMerge(_merge);
            });

            return;
        }

        if (Singletion<GameManager>.Instance.isRainbow)
        {
            if (!GameLogic.isDebug)
            {
                PlatformUtil.Instance().OnTDEvent("使用彩虹道具");
            }
            int curToken = GameData.GameToken;
            GameData.GameToken -= GameStaticData.RainbowPrice;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerToken, GameData.GameToken);
            Singletion<GameManager>.Instance.SetCurToken(curToken);
            Singletion<GameManager>.Instance.isDrag = false;
            Singletion<GameManager>.Instance.isRainbow = false;

            UIManager.Instance.ClosePage<UIGameMask>();
            Destroy(rainbowBtn.gameObject.GetComponent<GraphicRaycaster>());
            Destroy(rainbowBtn.gameObject.GetComponent<Canvas>());

            Destroy(MergeFrame.gameObject.GetComponent<GraphicRaycaster>());
            Destroy(MergeFrame.gameObject.GetComponent<Canvas>());

            GameObject rainbow = GamePoolManager.CreateRainbow(MergeEffectFrame);
            rainbow.transform.localScale = Vector3.one;
            // The rainbow effect is placed at the page's own position, not at the tapped tile.
            rainbow.transform.position = transform.position;

            TimeReckon rainbowDelayTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(rainbow);
            rainbowDelayTR.StartTimerForSecond(RainbowTime, () =>
            {
                GamePoolManager.RecoverRainbow(rainbow);
            });
            TimeReckon eliminateTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(_merge.gameobject);
            eliminateTR.StartTimerForSecond(RainbowEliminateTime, () =>
            {
                Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Rainbow);
                Singletion<GameManager>.Instance.isOperation = false;
                // Every tile carrying the tapped number is removed, not only the tapped one.
                EliminateMergesBaseNumber(_merge.Number);
            });

            return;
        }
    }

    /// <summary>
    /// Spends one stored fill, saves the new count at once, and refills the hand through
    /// SupplyCardFull.
    /// </summary>
    public void FillCallback()
    {
        Singletion<GameManager>.Instance.FillCount--;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerFill, Singletion<GameManager>.Instance.FillCount);

        SupplyCardFull();
    }

    public void FreeCallback()
    {
      
    }

    /// <summary>
    /// Runs each time the board settles after a refill and decides what happens next. Only the
    /// final branch makes the board playable again, by saving it and setting isDrag. Every earlier
    /// return either ends the run or has started an animation that leads back here, so each pass
    /// resolves one step until the board is stable.
    /// </summary>
    private void DetectionSave()
    {
        if (Singletion<GameManager>.Instance.gameType == GameType.Challenge)
        {
            if (EliminateChallengeTarget(Singletion<GameManager>.Instance.challengeTarget))
            {
                return;
            }

            if (GetMergeItemsBaseStart())
            {
                return;                
            }
            if (Singletion<GameManager>.Instance.cardCtrls.Count == 0 || Singletion<GameManager>.Instance.challengeStep == 0)
            {
                OpenChallengeRevive();
                return;
            }

            Singletion<GameManager>.Instance.SaveChallengeCardNumber();
            Singletion<GameManager>.Instance.SaveChallengeMergeNumber();
            Singletion<GameManager>.Instance.isDrag = true;
        }
        else
        {
            if (GetMergeItemsBaseStart())
            {
                return;
            }

            // Chain reward. It pays when the last chain reached ChainMinStep merges, the level has
            // unlocked the gem factory, and DebrisInterval seconds have passed since the last
            // award. The amount from GetDebrisCount is added to the saved total, capped at
            // DebrisMaxCount (90 + 15 with a cap of 100 stores 100), and a 20-second double offer
            // opens. isOperation and chainStep are reset so the same chain cannot pay twice.
            if (Singletion<GameManager>.Instance.chainStep >= GameStaticData.ChainMinStep && GameData.Level >= GameStaticData.GemFactoryLevel)
            {
                if ((DateTime.Now - Singletion<GameManager>.Instance.lastDebrisDate).TotalSeconds >= GameStaticData.DebrisInterval)
                {
                    Singletion<GameManager>.Instance.isOperation = false;
                    Singletion<GameManager>.Instance.chainStep = 0;
                    Singletion<GameManager>.Instance.debrisCount = Singletion<GameManager>.Instance.GetDebrisCount();
                    GameData.DebrisCount += Singletion<GameManager>.Instance.debrisCount;
                    GameData.DebrisCount = GameData.DebrisCount >= GameStaticData.DebrisMaxCount ? GameStaticData.DebrisMaxCount : GameData.DebrisCount;
                    Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.DebrisCount, GameData.DebrisCount);
                  
                    Singletion<GameManager>.Instance.lastDebrisDate = DateTime.Now;
                    Singletion<GameManager>.Instance.getDebrisCount++;
                    debrisText.text = Singletion<GameManager>.Instance.debrisCount.ToString();
                    isUpdateDebris = true;
                    debrisTimes = 20f;
                    doubleTimeText.text = debrisTimes.ToString();
                    SetTargetActive(doubleBtn.gameObject, true);

                    // The debris icon flies from the tile where the last merge landed to the
                    // debris counter.
                    DebrisCtrl dc = Singletion<GameEntityManager>.Instance.CreateDebris(MergeEffectFrame, Singletion<GameManager>.Instance.debrisCount, Singletion<GameManager>.Instance.lastTarget.transform.position);

                    dc.RunAnimation("Appear", () => {
                        dc.transform.DOMove(debrisTrans.position, DebrisMoveTime).onComplete = () => {
                            dc.RunAnimation("Eliminate", () => {
                                Singletion<GameEntityManager>.Instance.RecoveryDebris(dc);
                            });
                        };
                    });

                }
            }

            // A carry left by a large player merge (see MergeAnimation) is used up before play
            // resumes. It flies to the lowest-numbered tile, that tile merges once more, and
            // DetectionSave runs again when that merge completes. The return stops the rest of
            // this pass in the meantime.
            if (Singletion<GameManager>.Instance.curCarry != null)
            {
                MergeItemCtrl mic = FindMinMerge();
                Singletion<GameManager>.Instance.curCarry.CurveMovePos(mic, () => {
                    CarryCtrl cc = Singletion<GameManager>.Instance.curCarry;
                    Singletion<GameManager>.Instance.curCarry = null;

                    Singleton<SoundManage>.Instance.PlayMusic(SoundManage.CardMerge);

                    cc.RunAnimation("Eliminate", () => {
                        Singletion<GameEntityManager>.Instance.RecoveryCarry(cc);
                    });

                    DetectionDiamond(mic);
                    mic.MergeNumber(() => {

                        DetectionMaxNumber(mic);
                        // A carry merge resets the chain count and is not treated as a player
                        // move.
                        Singletion<GameManager>.Instance.chainStep = 0;
                        Singletion<GameManager>.Instance.isOperation = false;

                        DetectionSave();
                    });

                    MergeEffectCtrl mergeEffect = Singletion<GameEntityManager>.Instance.CreateMergeEffect(MergeEffectFrame, mic.Number, mic.transform.position);
                    mergeEffect.RunAnimation("Eliminate", null);
                });
                return;
            }

            if (Singletion<GameManager>.Instance.isCourse)
            {
                if (Singletion<GameManager>.Instance.CourseStep < 3)
                    UIManager.Instance.ShowPage<UIGameCourse>();
                else
                {
                    Singletion<GameManager>.Instance.isCourse = false;
                    UIManager.Instance.ShowPage<UIGameTips>("You know how to play,right? \nTry to get 20!\n\n\n\nTap to continue");
                  
                }
            }

            if (Singletion<GameManager>.Instance.cardCtrls.Count == 0)
            {
                OpenRevive();
                return;
            }
            Singletion<GameManager>.Instance.SaveCardNumber();
            Singletion<GameManager>.Instance.SaveMergeNumber();
            Singletion<GameManager>.Instance.isDrag = true;
        }
    }

    /// <summary>
    /// Plays two debris flights from the counter to the factory, 0.1 s apart, and closes the
    /// countdown so UpdateDebrisTime does not also play its single flight. It only animates; no
    /// debris total changes here.
    /// </summary>
    public void DoubleDebris()
    {
        for (int i = 0; i < 2; i++)
        {
            TimeReckon doubleReward =Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
            doubleReward.StartTimerForSecond(i * DoubleDebrisInterval, () =>
            {
                DebrisCtrl dc = Singletion<GameEntityManager>.Instance.CreateDebris(MergeEffectFrame, Singletion<GameManager>.Instance.debrisCount, debrisTrans.position);
                dc.RunAnimation("Appear", () => {
                    dc.transform.DOMove(factoryTrans.position, DoubleDebrisMoveTime).onComplete = () => {
                        dc.RunAnimation("Eliminate", () => {
                            Singletion<GameEntityManager>.Instance.RecoveryDebris(dc);
                        });
                    };
                });
            });
        }
        isUpdateDebris = false;
        SetTargetActive(doubleBtn.gameObject, false);
    }

   
    /// <summary>
    /// Spends one move and saves the result. Callers then test challengeStep == 0 for defeat.
    /// </summary>
    private void SetChallengeStepInfo()
    {
        Singletion<GameManager>.Instance.challengeStep--;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.ChallengeStep, Singletion<GameManager>.Instance.challengeStep);

        challengeStepText.text =string.Format("{0} moves", Singletion<GameManager>.Instance.challengeStep);
    }
    /// <summary>
    /// Shows progress as reached/needed, for example "3/5".
    /// </summary>
    public void SetChallengeInfo()
    {
        challengeInfoText.text = string.Format("{0}/{1}", Singletion<GameManager>.Instance.challengeReachCount, Singletion<GameManager>.Instance.challengeCondition);
    }

    #region 目标区
    /// <summary>
    /// Fills the page view with one target per number from 1 to MaxNumber, in order, so a child's
    /// index is its number minus 1; every fifth number uses the big prefab. The gray sprite is the
    /// background, and the skin-1 sprite on top is revealed through fillAmount in SetTargetReach.
    /// pageView.Init runs only after all children exist.
    /// </summary>
    private void CreateNormalTargetItem()
    {
        for (int i = 1; i <= GameStaticData.MaxNumber; i++)
        {
            GameObject pre;
            if (i % 5 == 0)
                pre = bigTargetPre;
            else
                pre = smallTargetPre;
            GameObject target = GameObject.Instantiate<GameObject>(pre, pageView.content);

            target.transform.Find("Image_NumGrayBg").GetComponent<Image>().sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite("Gray", string.Format("Num_{0}", i.ToString("00")));
            target.transform.Find("Image_NumGrayBg/Image_Num").GetComponent<Image>().sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite("1", string.Format("Num_{0}", i.ToString("00")));
            target.SetActive(true);

        }
        pageView.Init();
    }
    /// <summary>
    /// Marks the targets up to curMaxNumber as reached and the rest as not reached. With
    /// curMaxNumber 7, children 0 to 6 are reached.
    /// </summary>
    private void SetNormalTargetInfo()
    {
        int curNumberTargetIndex = 0;
        for (int i = 0; i < GameStaticData.MaxNumber; i++)
        {
            curNumberTargetIndex = i + 1;
            if (curNumberTargetIndex <= Singletion<GameManager>.Instance.curMaxNumber)
                SetTargetReach(pageView.content.GetChild(i), curNumberTargetIndex);
            else
                SetTargetNotReach(pageView.content.GetChild(i), curNumberTargetIndex);
        }

    }
    private void SetTargetCurReach(Transform _target)
    {
        _target.Find("Image_NumGrayBg").GetComponent<Animator>().enabled = true;
    }
    /// <summary>
    /// Fully reveals the number and hides its highlight. On multiples of five the crown is first
    /// hidden and collapsed to scale 0. Only the target equal to curMaxNumber shows it again,
    /// raised to y 43 at full scale.
    /// </summary>
    private void SetTargetReach(Transform _target, int _index)
    {
        _target.Find("Image_NumGrayBg").GetComponent<Animator>().enabled = false;

        _target.Find("Image_NumGrayBg/Image_Num").GetComponent<Image>().fillAmount = 1;
        TestExtend.SetActive(_target.Find("Image_NumGrayBg/Circle_Father"),false);
        _target.Find("Image_NumGrayBg/Image_Light").GetComponent<Image>().color = new Color(1,1,1,0);

        if (_index % 5 != 0)
            return;

        TestExtend.SetActive(_target.Find("Image_NumGrayBg/Image_Crown"),false);
        _target.Find("Image_NumGrayBg/Image_Crown").transform.localPosition = new Vector3(0,10,0);
        _target.Find("Image_NumGrayBg/Image_Crown").transform.localScale = new Vector3(0,0,1);
        if (_index != Singletion<GameManager>.Instance.curMaxNumber)
            return;

        TestExtend.SetActive(_target.Find("Image_NumGrayBg/Image_Crown"), true);
        _target.Find("Image_NumGrayBg/Image_Crown").transform.localPosition = new Vector3(0, 43, 0);
        _target.Find("Image_NumGrayBg/Image_Crown").transform.localScale = new Vector3(1, 1, 1);
    }
    /// <summary>
    /// Hides the number by setting fillAmount to 0. On multiples of five the crown is also set to
    /// scale 0.
    /// </summary>
    private void SetTargetNotReach(Transform _target,int _index)
    {
        _target.Find("Image_NumGrayBg").GetComponent<Animator>().enabled = false;

        _target.Find("Image_NumGrayBg/Image_Num").GetComponent<Image>().fillAmount = 0;
        TestExtend.SetActive(_target.Find("Image_NumGrayBg/Circle_Father"), false);
        _target.Find("Image_NumGrayBg/Image_Light").GetComponent<Image>().color = new Color(1, 1, 1, 0);

        if (_index % 5 != 0)
            return;
        else
            _target.Find("Image_NumGrayBg/Image_Crown").transform.localScale = new Vector3(0,0,1);
    }

    
    /// <summary>
    /// Normal mode only. When a merged tile beats curMaxNumber, the new record is saved, the
    /// milestone box may open, the strip scrolls to the new number, its target starts animating,
    /// and the previous number's target is marked reached. Making 8 when the best was 7 animates
    /// child 7 and marks child 6 (number 7) reached.
    /// </summary>
    private void DetectionMaxNumber(MergeItemCtrl _mic)
    {
        if (Singletion<GameManager>.Instance.curMaxNumber < _mic.Number && Singletion<GameManager>.Instance.gameType == GameType.Normal)
        {
            Singletion<GameManager>.Instance.curMaxNumber = _mic.Number;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.GameMaxNumber, Singletion<GameManager>.Instance.curMaxNumber);
            DetectionNewNumber();
            pageView.pageTo(Singletion<GameManager>.Instance.curMaxNumber-1);
            SetTargetCurReach(pageView.content.GetChild(Singletion<GameManager>.Instance.curMaxNumber-1));
            SetTargetReach(pageView.content.GetChild(Singletion<GameManager>.Instance.curMaxNumber - 2), Singletion<GameManager>.Instance.curMaxNumber - 1);
        }
    }
    /// <summary>
    /// Opens UIGameMaxBox when the new record is one of the numbers in UIGameMaxBox.NewNumberList.
    /// </summary>
    private void DetectionNewNumber()
    {
        for (int i = 0; i < UIGameMaxBox.NewNumberList.Count;i++)
        {
            if (UIGameMaxBox.NewNumberList[i] == Singletion<GameManager>.Instance.curMaxNumber)
            {
                UIManager.Instance.ShowPage<UIGameMaxBox>();
                break;
            }
        }
    }
    #endregion

    #region 合成相关
    public bool GetMergeItemsBaseStart()
    {
        for (int lineIndex = 4; lineIndex >= 0; lineIndex--) {
            for (int columnIndex = 0; columnIndex < GameStaticData.MergeColumn; columnIndex++) {
                if(GetMergeItemsBaseTarget(columnIndex, lineIndex, false))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Scratch state of the latest flood fill. detectionMergeList holds every tile in the group,
    /// including the start tile. mergetStepDataList holds one link per joined tile: the tile it was
    /// reached from and its depth. Both are cleared at the start of each GetMergeItemsBaseTarget
    /// call and read right after by the merge animations.
    /// </summary>
    private List<MergeItemCtrl> detectionMergeList = new List<MergeItemCtrl>();
    private List<MergeStepData> mergetStepDataList = new List<MergeStepData>();
    /// <summary>
    /// Flood-fills from the tile at (_column, _line) through orthogonal neighbours with the same
    /// number. A start tile at 0 or below is removed outright and true is returned. If the group
    /// reaches MinMergeCount tiles, the mode's merge animation starts toward the start tile and
    /// true is returned; otherwise it returns false and the board is unchanged. _isOperation marks
    /// a player-made merge, which affects chain counting and carry creation.
    /// </summary>
    public  bool GetMergeItemsBaseTarget(int _column = 0, int _line = 0, bool _isOperation = true)
    {
        detectionMergeList.Clear();
        mergetStepDataList.Clear();
        stepCount = 0;
        int step = 0;

        MergeItemCtrl lastMerge = Singletion<GameManager>.Instance.mergeItemCtrls[_column][_line];
        detectionMergeList.Add(lastMerge);
        int number = lastMerge.Number;
        if (number <= 0)
        {
            Singletion<GameManager>.Instance.isOperation = false;
            EliminateMerge(lastMerge);
            return true;
        }

        // Neighbours are tried right, below, left, then above; the bounds checks treat 4 as the
        // last column and line.
        if (_column < 4) 
        {
            GetNextMergeBaseTarget(lastMerge, step + 1, _column+1, _line);
        }
        if (_line > 0) 
        {
            GetNextMergeBaseTarget(lastMerge, step + 1, _column, _line-1);
        }
        if (_column > 0) 
        {
            GetNextMergeBaseTarget(lastMerge, step + 1, _column-1, _line);
        }
        if (_line < 4) 
        {
            GetNextMergeBaseTarget(lastMerge, step + 1, _column, _line+1);
        }

        if (detectionMergeList.Count < GameStaticData.MinMergeCount)
            return false;

        if (Singletion<GameManager>.Instance.gameType == GameType.Normal)
        {
            MergeAnimation(lastMerge, _isOperation);
        }
        else if (Singletion<GameManager>.Instance.gameType == GameType.Challenge)
        {
            ChallengeMergeAnimation(lastMerge, _isOperation);
        }
        return true;
    }
    /// <summary>
    /// Recursive step of the fill. From tile _last at (_column, _line), it visits each in-bounds
    /// neighbour with the same number that is not yet in the group. For each, it records the link
    /// and its depth, raises stepCount if this link is deeper, and recurses. Because the search is
    /// depth-first, a tile's depth is the length of the path that first reached it.
    /// </summary>
    private void GetMergeItemsBaseTarget(MergeItemCtrl _last,int _step, int _column = 0, int _line = 0)
    {
        MergeItemCtrl detection;
        if (_column < 4)
        {
            detection = Singletion<GameManager>.Instance.mergeItemCtrls[_column + 1][_line];
            if (detection.Number == _last.Number&& !detectionMergeList.Contains(detection))
            {
                if (_step > stepCount)
                    stepCount = _step;
                detectionMergeList.Add(detection);
                mergetStepDataList.Add(new MergeStepData(_last, detection, _step));
                GetMergeItemsBaseTarget(detection, _step + 1, _column + 1, _line);
            }
        }
        if (_line > 0)
        {
            detection = Singletion<GameManager>.Instance.mergeItemCtrls[_column][_line-1];
            if (detection.Number == _last.Number && !detectionMergeList.Contains(detection))
            {
                if (_step > stepCount)
                    stepCount = _step;
                detectionMergeList.Add(detection);
                mergetStepDataList.Add(new MergeStepData(_last, detection, _step));
                GetMergeItemsBaseTarget(detection, _step + 1, _column, _line-1);
            }
        }
        if (_column > 0)
        {
            detection = Singletion<GameManager>.Instance.mergeItemCtrls[_column - 1][_line];
            if (detection.Number == _last.Number && !detectionMergeList.Contains(detection))
            {
                if (_step > stepCount)
                    stepCount = _step;
                detectionMergeList.Add(detection);
                mergetStepDataList.Add(new MergeStepData(_last, detection, _step));
                GetMergeItemsBaseTarget(detection, _step + 1, _column - 1, _line);
            }
        }
        if (_line < 4)
        {
            detection = Singletion<GameManager>.Instance.mergeItemCtrls[_column][_line + 1];
            if (detection.Number == _last.Number && !detectionMergeList.Contains(detection))
            {
                if (_step > stepCount)
                    stepCount = _step;
                detectionMergeList.Add(detection);
                mergetStepDataList.Add(new MergeStepData(_last, detection, _step));
                GetMergeItemsBaseTarget(detection, _step + 1, _column, _line + 1);
            }
        }
    }
    /// <summary>
    /// Checks one neighbour of the start tile at depth 1 and, if it matches, continues the fill
    /// from it.
    /// </summary>
    private void GetNextMergeBaseTarget(MergeItemCtrl _last, int _step, int _column = 0, int _line = 0)
    {
        MergeItemCtrl detection = Singletion<GameManager>.Instance.mergeItemCtrls[_column][_line];
        if (detection.Number == _last.Number && !detectionMergeList.Contains(detection))
        {
            if (_step > stepCount)
                stepCount = _step;
            detectionMergeList.Add(detection);
            mergetStepDataList.Add(new MergeStepData(_last, detection, _step));
            GetMergeItemsBaseTarget(detection, _step + 1, _column, _line);
        }
    }
    /// <summary>
    /// Removes one tile. It pays out the tile's diamond and drops the tile from its column list at
    /// once, so SurplusMergeItemsDrop sees the gap. It plays the break effect and, when the tile's
    /// Eliminate animation ends, recycles it and closes the gap.
    /// </summary>
    private void EliminateMerge(MergeItemCtrl _merge)
    {
        DetectionDiamond(_merge);
        Singletion<GameManager>.Instance.mergeItemCtrls[_merge.ColumnIndex].Remove(_merge);
        Singletion<GameEntityManager>.Instance.CreateEliminate(MergeEffectFrame, _merge.transform.position);
        _merge.RunAnimation("Eliminate", () => {
            _merge.MergeRecovery();
            SurplusMergeItemsDrop();
        });
    }

    /// <summary>
    /// Collects every tile showing the challenge target and returns false if there are none.
    /// Otherwise each one leaves the grid, flies to the target icon and is recycled. After
    /// EliminateTime the whole batch is added to the reach count at once, and the run is then
    /// either won or the board refilled. Returning true tells the caller that an animation now owns
    /// the turn.
    /// </summary>
    private bool EliminateChallengeTarget(int _number)
    {
        List<MergeItemCtrl> eliminateList = new List<MergeItemCtrl>();
        for (int i = 0; i < Singletion<GameManager>.Instance.mergeItemCtrls.Count; i++)
        {
            if (Singletion<GameManager>.Instance.mergeItemCtrls[i].Count <= 0)
                continue;
            for (int j = Singletion<GameManager>.Instance.mergeItemCtrls[i].Count -1 ; j >=0 ;j--)
            {
                MergeItemCtrl mic = Singletion<GameManager>.Instance.mergeItemCtrls[i][j];
                if (mic.Number == _number)
                {
                    eliminateList.Add(mic);
                }
            }
        }
        if (eliminateList.Count <= 0)
            return false;
        for (int i = 0; i < eliminateList.Count; i++)
        {
            MergeItemCtrl mic = eliminateList[i];
            DetectionDiamond(mic);
            Singletion<GameManager>.Instance.mergeItemCtrls[mic.ColumnIndex].Remove(mic);
            mic.transform.SetParent(MergeEffectFrame);

            Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Fill);
            mic.CurveMovePos(challengeImage.transform.position, null);
            mic.RunAnimation("CurveEliminate", () => {
                mic.MergeRecovery();
            });
        }
        TimeReckon mergeTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon("EliminateMerges", gameobject);
        mergeTR.StartTimerForSecond(EliminateTime, () =>
        {
            Singletion<GameManager>.Instance.challengeReachCount += eliminateList.Count;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.ChallengeReachCount, Singletion<GameManager>.Instance.challengeReachCount);

            SetChallengeInfo();
            if (Singletion<GameManager>.Instance.challengeReachCount >= Singletion<GameManager>.Instance.challengeCondition)
            {
                Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerToken, GameData.GameToken + GameStaticDataManager.GetChallengeDataBaseIndex(Singletion<GameManager>.Instance.challengeIndex).Reward);
                Singleton<GamePlayerPrefsManager>.Instance.SaveTasksData(Singletion<GameManager>.Instance.challengeIndex.ToString(), 1);
                GameData.ChallengeSuccessCount++;
                Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.ChallengeSuccessCount, GameData.ChallengeSuccessCount);

                OpenChallengeResult();
                return;
            }

            SurplusMergeItemsDrop();
        });

        return true;
    }

    /// <summary>
    /// Rainbow effect: removes every tile with the given number, each with the break effect, and
    /// closes the gaps after EliminateTime. The refill then leads to DetectionSave as usual.
    /// </summary>
    private void EliminateMergesBaseNumber(int _number)
    {
        List<MergeItemCtrl> eliminateList = new List<MergeItemCtrl>();
        for (int i = 0; i < Singletion<GameManager>.Instance.mergeItemCtrls.Count;i++)
        {
            if (Singletion<GameManager>.Instance.mergeItemCtrls[i].Count <= 0)
                continue;
            for (int j = Singletion<GameManager>.Instance.mergeItemCtrls[i].Count - 1;j >= 0;j--)
            {
                MergeItemCtrl mic = Singletion<GameManager>.Instance.mergeItemCtrls[i][j];
                if (mic.Number == _number)
                {
                    eliminateList.Add(mic);
                }
            }
        }
        for (int i = 0; i < eliminateList.Count;i++)
        {
            MergeItemCtrl mic = eliminateList[i];
            DetectionDiamond(mic);
            Singletion<GameManager>.Instance.mergeItemCtrls[mic.ColumnIndex].Remove(mic);

            Singletion<GameEntityManager>.Instance.CreateEliminate(MergeEffectFrame, mic.transform.position);
            mic.RunAnimation("Eliminate", () => {
                mic.MergeRecovery();
            });
        }

        TimeReckon eliminateTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon("EliminateMerges", gameobject);
        eliminateTR.StartTimerForSecond(EliminateTime, () =>
        {
            SurplusMergeItemsDrop();
        });
    }

    /// <summary>
    /// Challenge version of the merge, with no score, exp, chain count or carry. Joined tiles slide
    /// into the target and are recycled; after the chain time the target upgrades and the board
    /// refills. A new card is dealt only if the hand was not full and the challenge card budget is
    /// above zero, and dealing one spends one from the budget.
    /// </summary>
    private void ChallengeMergeAnimation(MergeItemCtrl _target,bool _isOperation)
    {
        Singletion<GameManager>.Instance.lastTarget = _target;
        int mergeCount = mergetStepDataList.Count + 1;

        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Merge);
        foreach (MergeStepData item in mergetStepDataList)
        {
            // Each link gets stepCount minus its depth, so links farthest from the target get the
            // lowest value and links touching the target the highest. When a link fires, its tile
            // is placed just before the tile it joins in sibling order (clamped at 0), so UGUI
            // draws it underneath while it slides in. The tile also leaves its column list before
            // the slide.
            item.RunAnimation(stepCount -item.StepNumber, () => {
                int index = (item.target.transform.GetSiblingIndex()-1)<0 ? 0 : (item.target.transform.GetSiblingIndex() - 1);
                item.merge.transform.SetSiblingIndex(index);
                Singletion<GameManager>.Instance.mergeItemCtrls[item.merge.ColumnIndex].Remove(item.merge);
                item.merge.transform.DOLocalMove(item.target.transform.localPosition, MergeStepData.MergeTime).onComplete = () => {
                    item.merge.MergeRecovery();
                };
            });
        }

        TimeReckon dealyTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon("MergeAnimationTime", gameobject);
        // Waits one MergeStepData.MergeTime per depth level plus 0.1 s; a chain three links deep
        // waits 3 × MergeTime + 0.1 s before the target tile upgrades.
        dealyTR.StartTimerForSecond(stepCount * MergeStepData.MergeTime + 0.1f, () => {

            // isWillFill is read before any card is added. A full hand means no new card and no
            // star animation.
            bool isWillFill = Singletion<GameManager>.Instance.cardCtrls.Count >= GameStaticData.CardCount;

            _target.MergeNumber();

            MergeEffectCtrl mergeEffect = Singletion<GameEntityManager>.Instance.CreateMergeEffect(MergeEffectFrame, _target.Number, _target.transform.position);
            mergeEffect.RunAnimation("Eliminate", null);
            
            SurplusMergeItemsDrop();

            if (isWillFill)
            {
                return;
            }

            if (Singletion<GameManager>.Instance.challengeFillCount <= 0)
            {
                return;
            }
            SupplyCard();

            Singletion<GameManager>.Instance.challengeFillCount--;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.ChallengeFillCount, Singletion<GameManager>.Instance.challengeFillCount);


            MergeStarCtrl msc = Singletion<GameEntityManager>.Instance.CreateMergeStar(_target.transform, Vector3.zero, MergeEffectFrame);
            msc.RunAnimation(() => {
                Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Fill);
                CardAppear();
                Singletion<GameEntityManager>.Instance.RecoveryMergeStar(msc);
                

                if (Singletion<GameManager>.Instance.cardCtrls.Count <= 2)
                {
                    hammerAni.enabled = true;
                    rainbowAni.enabled = true;
                }
                else
                {
                    hammerAni.enabled = false;
                    rainbowAni.enabled = false;
                    hammerAni.transform.localScale = Vector3.one;
                    rainbowAni.transform.localScale = Vector3.one;
                }
            });
        });
    }
    /// <summary>
    /// Normal-mode merge. It scores the group, adds exp and may level up, and slides the joined
    /// tiles into the target. It then upgrades the target, may spawn a carry, deals a card and
    /// refills the board.
    /// </summary>
    private void MergeAnimation(MergeItemCtrl _target,bool _isOperation)
    {
        // Chain count. A player-made merge (isOperation set and _isOperation true) restarts
        // chainStep at 1, and each automatic merge while isOperation stays set adds one. The
        // hammer, rainbow and carry clear isOperation, so merges that follow them are not counted.
        if (Singletion<GameManager>.Instance.isOperation)
        {
            if (_isOperation)
            {
                Singletion<GameManager>.Instance.chainStep = 1;
            }
            else
            {
                Singletion<GameManager>.Instance.chainStep++;
            }
        }
        Singletion<GameManager>.Instance.lastTarget = _target;
        int mergeCount = mergetStepDataList.Count + 1;
      
        // With n tiles in the group, each tile pops Number × 10 × (n − 2) points, and the total
        // added is that amount times n. Three 4s give 4 × 10 × 1 = 40 per tile and 40 × 3 = 120 to
        // score and exp. Four 4s give 80 per tile and 320 in total.
        int score = _target.Number * 10 * (mergetStepDataList.Count + 1 - 2);
        int exp = score * (mergetStepDataList.Count + 1);

        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Merge);
        foreach (MergeStepData item in mergetStepDataList)
        {
            DetectionDiamond(item.merge);
            Singletion<GameEntityManager>.Instance.CreateScore(MergeEffectFrame, score, item.merge.transform.position);

            item.RunAnimation(stepCount - item.StepNumber, () => {
                int index = (item.target.transform.GetSiblingIndex() - 1) < 0 ? 0 : (item.target.transform.GetSiblingIndex() - 1);
                item.merge.transform.SetSiblingIndex(index);
                Singletion<GameManager>.Instance.mergeItemCtrls[item.merge.ColumnIndex].Remove(item.merge);
                item.merge.transform.DOLocalMove(item.target.transform.localPosition, MergeStepData.MergeTime).onComplete = () => {
                    item.merge.MergeRecovery();
                };
            });
        }

        DetectionDiamond(_target);
        Singletion<GameEntityManager>.Instance.CreateScore(MergeEffectFrame, score, _target.transform.position);
        
        SetCurScore(Singletion<GameManager>.Instance.curScore + exp);
        GameData.Exp += exp;
        // The bar aims at exp divided by the current level's requirement, and SetUpdataLevel
        // clamps it to full. The requirement is read before any level-up below.
        SetUpdataLevel((float)GameData.Exp / GameStaticDataManager.GetLevelDataBaseIndex(GameData.Level).Exp);
        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerExp, GameData.Exp);

        //是否升级
        if(GameData.Exp >= GameStaticDataManager.GetLevelDataBaseIndex(GameData.Level).Exp&& GameStaticDataManager.GetLevelDataBaseIndex(GameData.Level+1) !=null)
        {
            // A level-up needs the exp requirement to be met and data to exist for the next level.
            // Exp restarts at 0, so any excess is dropped. After UpdateLevelTimes the labels
            // refresh, the level reward is saved and UIGameLevelUp opens.
            GameData.Level++;
            GameData.Exp = 0;

            if (!GameLogic.isDebug)
            {
                PlatformUtil.Instance().OnTDLevel(GameData.Level);
            }
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerLevel, GameData.Level);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerExp, 0);
        

            TimeReckon upLevelTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon("UpdateLevelTime", gameobject);
            upLevelTR.StartTimerForSecond(UpdateLevelTimes, () =>
            {
                SetLevelInfo();
                Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerToken, GameData.GameToken + GameStaticData.LevelUpReward);
                UIManager.Instance.ShowPage<UIGameLevelUp>();
            });
        }

        TimeReckon dealyTR = Singletion<TimeReckonManager>.Instance.CreateTimeReckon("MergeAnimationTime", gameobject);
        dealyTR.StartTimerForSecond(stepCount * MergeStepData.MergeTime + 0.1f, () => {

            bool isWillFill = Singletion<GameManager>.Instance.cardCtrls.Count >= GameStaticData.CardCount;

            _target.MergeNumber();
            DetectionMaxNumber(_target);
            // A player-made merge of at least CarryMinCount tiles leaves a carry beside the target
            // and records its grid position; DetectionSave uses it up after the refill.
            if (_isOperation && mergeCount >= GameStaticData.CarryMinCount)
            {
                Singletion<GameManager>.Instance.curCarry = Singletion<GameEntityManager>.Instance.CreateCarry(MergeEffectFrame, _target.transform.position + new Vector3(0.3f,0.3f));
                Singletion<GameManager>.Instance.curCarry.ColumnIndex = _target.ColumnIndex;
                Singletion<GameManager>.Instance.curCarry.LineIndex = _target.LineIndex;
                Singletion<GameManager>.Instance.curCarry.RunAnimation("Appear", null);
            }
            MergeEffectCtrl mergeEffect = Singletion<GameEntityManager>.Instance.CreateMergeEffect(MergeEffectFrame, _target.Number, _target.transform.position);
            mergeEffect.RunAnimation("Eliminate", null);

            // SupplyCard is called even when the hand was full; it returns early in that case, and
            // the star and CardAppear step below is skipped.
            SupplyCard();
            SurplusMergeItemsDrop();
            if (isWillFill)
            {
                return;
            }

            MergeStarCtrl msc = Singletion<GameEntityManager>.Instance.CreateMergeStar(_target.transform, Vector3.zero, MergeEffectFrame);
            msc.RunAnimation(() => {
                Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Fill);
                CardAppear();
                Singletion<GameEntityManager>.Instance.RecoveryMergeStar(msc);
                if (Singletion<GameManager>.Instance.cardCtrls.Count <= 2)
                {
                    hammerAni.enabled = true;
                    rainbowAni.enabled = true;


                }
                else
                {
                    hammerAni.enabled = false;
                    rainbowAni.enabled = false;
                    hammerAni.transform.localScale = Vector3.one;
                    rainbowAni.transform.localScale = Vector3.one;
                }
            });
        });
    }

    /// <summary>
    /// Pays out a tile's diamond if it has one. A diamond flies to the token icon and, on arrival,
    /// adds one token and one rewardDiamond and saves both. The tile's diamond is cleared at once,
    /// mergeStep is reset and a new threshold is drawn, so SupplyMergeItem can place the next
    /// diamond.
    /// </summary>
    private void DetectionDiamond(MergeItemCtrl _merge)
    {
        if (_merge.isDiamond)
        {
            DiamondCtrl diamondCtrl = Singletion<GameEntityManager>.Instance.CreateDiamond(MergeEffectFrame, _merge.transform.position);
            diamondCtrl.RunAnimation("Appear", () => {
                
                
                diamondCtrl.transform.DOMove(diamondIcon.position, DiamondMoveTime).onComplete = () => {
                    int curToken = GameData.GameToken;
                    GameData.GameToken++;
                    Singletion<GameManager>.Instance.rewardDiamond++;
                    Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerToken, GameData.GameToken);
                    Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.RewardDiamond, Singletion<GameManager>.Instance.rewardDiamond);
                    Singletion<GameManager>.Instance.SetCurToken(curToken);
                    Singletion<GameEntityManager>.Instance.RecoveryDiamond(diamondCtrl);
                };
            });
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerToken, GameData.GameToken + 1);
            _merge.SetDiamond(false);
            Singletion<GameManager>.Instance.isHaveDiamond = false;
            Singletion<GameManager>.Instance.mergeStep = 0;
            Singletion<GameManager>.Instance.diamondNeedStep = RandomTool.RandomRange(GameStaticData.DiamondMinStep, GameStaticData.DiamondMaxStep);

            Singletion<GameManager>.Instance.SaveDiamondMerge();
        }

    }
    /// <summary>
    /// Returns a tile with the lowest number on the board. The tiles are shuffled by random removal
    /// before the ascending sort, so the pick among several equal lowest tiles varies from call to
    /// call.
    /// </summary>
    private MergeItemCtrl FindMinMerge()
    {
        List<MergeItemCtrl> detectionList = new List<MergeItemCtrl>();
        List<MergeItemCtrl> surMergeList = new List<MergeItemCtrl>();
        for (int i = 0; i < Singletion<GameManager>.Instance.mergeItemCtrls.Count; i++)
        {
            surMergeList.AddRange(Singletion<GameManager>.Instance.mergeItemCtrls[i]);
        }

        int surCount = surMergeList.Count;

        for (int i = 0; i < surCount; i++)
        {
            int index = RandomTool.RandomRange(0, surMergeList.Count);
            detectionList.Add(surMergeList[index]);
            surMergeList.RemoveAt(index);
        }

        detectionList.Sort((left, right) =>
        {
            if (left.Number > right.Number)
            {
                return 1;
            }
            else if (left.Number == right.Number)
            {
                return 0;
            }
            return -1;
        });

        return detectionList[0];
    }
    #endregion

    #region GameOver
    /// <summary>
    /// Normal-mode game over. It marks the run finished, then saves a new best score or best number
    /// when beaten and uploads it through PlatformUtil. It also clears HaveGame so the next start
    /// builds a new board. With revives left, or in debug, the revive page opens. Otherwise the
    /// game enters the Over state and, if the gem factory is unlocked and 100 debris are collected,
    /// the factory page opens too.
    /// </summary>
    private void OpenRevive()
    {

        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Failure);
        Singletion<GameManager>.Instance.isFinish = true;
        
        if (Singletion<GameManager>.Instance.curScore > GameData.MaxGameScore)
        {
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerScore, Singletion<GameManager>.Instance.curScore);
            PlatformUtil.Instance().OnUploadGameCenter("torvedor_mergeplus_highscore", Singletion<GameManager>.Instance.curScore);
        }
        if (Singletion<GameManager>.Instance.curMaxNumber > GameData.MaxNumber)
        {
            Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.PlayerMaxNumber, Singletion<GameManager>.Instance.curMaxNumber);
            PlatformUtil.Instance().OnUploadGameCenter("torvedor_mergeplus_highnumber", Singletion<GameManager>.Instance.curMaxNumber);
        }


        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.HaveGame, 0);

       

        if ((Singletion<GameManager>.Instance.ReviveCount > 0 || GameLogic.isDebug) && Singletion<GameManager>.Instance.gameType == GameType.Normal)
        {
            UIManager.Instance.ShowPage<UIGameResurrection>();
            return;
        }

        GameStateManager.Instance.EnterNextState(GameStateEnum.Over);
        if(GameData.Level >=GameStaticData.GemFactoryLevel && GameData.DebrisCount >= 100)
            UIManager.Instance.ShowPage<UIGameGemFactory>();
    }

    /// <summary>
    /// Challenge game over. The saved challenge is cleared, then either the revive page opens
    /// (revives left, or debug) or an interstitial keyed "Result" is shown.
    /// </summary>
    private void OpenChallengeRevive()
    {
        Singletion<GameManager>.Instance.isFinish = true;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.HaveChallenge, 0);
        if ((Singletion<GameManager>.Instance.ReviveCount > 0 || GameLogic.isDebug) && Singletion<GameManager>.Instance.gameType == GameType.Challenge)
        {
            Singleton<SoundManage>.Instance.PlayMusic(SoundManage.Failure);
            UIManager.Instance.ShowPage<UIGameChallengeResurrection>();
            return;
        }

        Singletion<GameManager>.Instance.ShowInterstitial("Result");
    }

    /// <summary>
    /// Challenge won: clears the saved challenge so it is not restored, marks the run finished and
    /// enters Over.
    /// </summary>
    private void OpenChallengeResult()
    {
        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.HaveChallenge, 0);
        Singletion<GameManager>.Instance.isFinish = true;
        GameStateManager.Instance.EnterNextState(GameStateEnum.Over);
    
    }
    #endregion

    #region 游戏状态
    /// <summary>
    /// Countdown for the double-debris offer. DetectionSave sets it to 20 s and raises the flag;
    /// DoubleDebris or expiry lowers the flag.
    /// </summary>
    private bool isUpdateDebris = false;
    private float debrisTimes = 0;
    private void UpdateTime()
    {
        UpdateFreeTime();
        UpdateDebrisTime();
    }
    /// <summary>
    /// Ticks the offer down by frame time and shows one decimal. When it expires, the button hides
    /// and a single debris flight plays from the counter to the factory, the unboosted counterpart
    /// of DoubleDebris.
    /// </summary>
    private void UpdateDebrisTime()
    {
        if (!isUpdateDebris)
            return;
        debrisTimes -= Time.deltaTime;

        doubleTimeText.text = debrisTimes.ToString("f1");
        if (debrisTimes <= 0)
        {
            isUpdateDebris = false;
            SetTargetActive(doubleBtn.gameObject,false);
            DebrisCtrl dc = Singletion<GameEntityManager>.Instance.CreateDebris(MergeEffectFrame, Singletion<GameManager>.Instance.debrisCount, debrisTrans.position);
         
            dc.RunAnimation("Appear", () => {
                dc.transform.DOMove(factoryTrans.position, DoubleDebrisMoveTime).onComplete = () => {
                    dc.RunAnimation("Eliminate", () => {
                        Singletion<GameEntityManager>.Instance.RecoveryDebris(dc);
                    });
                };
            });
        }
    }
    /// <summary>
    /// Per-frame version of the timer set up in Start. The animator checks make the colour and
    /// scale reset run only on the frame the state changes.
    /// </summary>
    private void UpdateFreeTime()
    {
        TimeSpan _detaTime = Singletion<GameManager>.Instance.nextFreeDate - DateTime.Now;
        if (_detaTime.TotalSeconds <= 0)
        {
            freeTimeText.text = string.Empty;
            freeBtn.enabled = true;

            if (freeAni.enabled)
                return;
            freeAni.enabled = true;
        }
        else
        {
            freeBtn.enabled = false;
            freeTimeText.text = string.Format("{0}:{1}", (int)_detaTime.TotalSeconds / 60, ((int)_detaTime.TotalSeconds % 60).ToString("00"));
            if (!freeAni.enabled)
                return;
            freeAni.enabled = false;
            freeAni.GetComponent<Image>().color = Color.white;
            freeAni.transform.localScale = Vector3.one;
        }
    }
    public void StartPauseCountDown()
    {
    }
    /// <summary>
    /// Flags the game as paused and pauses every entity through GameEntityManager.AllPause.
    /// </summary>
    public void OpenPause()
    {
        Singletion<GameManager>.Instance.isPause = true;
        Singletion<GameEntityManager>.Instance.AllPause();
    }
    #endregion

    #region TokenCount
    /// <summary>
    /// Counts the token label toward GameData.GameToken by GameManager.interval each frame. When
    /// the remaining gap is smaller than one step, the step shrinks to the gap, so the count lands
    /// exactly and stops.
    /// </summary>
    private void UpdateToken()
    {
        if(Singletion<GameManager>.Instance.isUpdateToken)
        {
            if (Mathf.Abs(GameData.GameToken - Singletion<GameManager>.Instance.curToken) < Mathf.Abs(Singletion<GameManager>.Instance.interval))
            {
                Singletion<GameManager>.Instance.interval = GameData.GameToken - Singletion<GameManager>.Instance.curToken;
            }

            Singletion<GameManager>.Instance.curToken += Singletion<GameManager>.Instance.interval;
            if(Singletion<GameManager>.Instance.curToken == GameData.GameToken)
            {
                Singletion<GameManager>.Instance.curToken = GameData.GameToken;
                Singletion<GameManager>.Instance.isUpdateToken = false;
            }

            tokenText.text = Mathf.FloorToInt(Singletion<GameManager>.Instance.curToken).ToString();
        }

    }
    #endregion

    #region ScoreCounter
    /// <summary>
    /// updateScore is the value currently displayed, and updateScoreInterval is the per-frame step
    /// toward curScore.
    /// </summary>
    private bool isUpdateScore = false;
    private float updateScore = 0;
    private float updateScoreInterval = 0;
    /// <summary>
    /// Stores the new score and starts the counter. The step is the gap times the current frame
    /// time, so at a steady frame rate the count takes about one second; 120 points at 0.016 s
    /// frames step 1.92 per frame for about 63 frames. An updateScore of 0 is seeded from curScore,
    /// and a curScore of 0 resets it.
    /// </summary>
    private void SetCurScore(int _curScore)
    {
        if(updateScore == 0)
        {
            updateScore = Singletion<GameManager>.Instance.curScore;
        }
        if (Singletion<GameManager>.Instance.curScore == 0)
        {
            updateScore = 0;
        }

        isUpdateScore = false;
        if (updateScore == _curScore)
            return;
        updateScoreInterval =(_curScore - updateScore) *Time.deltaTime;
        Singletion<GameManager>.Instance.curScore = _curScore;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData(PrefsValueName.GameScore, Singletion<GameManager>.Instance.curScore);
        isUpdateScore = true;
    }
    /// <summary>
    /// Steps the shown score toward curScore and shrinks the final step to the exact gap. The label
    /// shows the floor of the running value.
    /// </summary>
    private void UpdateScore()
    {
        if (isUpdateScore)
        {
            if (Mathf.Abs(Singletion<GameManager>.Instance.curScore - updateScore) < Mathf.Abs(updateScoreInterval))
            {
                updateScoreInterval = Singletion<GameManager>.Instance.curScore - updateScore;
            }

            updateScore += updateScoreInterval;
            if (updateScore == Singletion<GameManager>.Instance.curScore)
            {
                isUpdateScore = false;
            }

            curScoreText.text = Mathf.FloorToInt(updateScore).ToString();
        }

    }
    #endregion

    #region levelUpdate
    /// <summary>
    /// Level bar animation state: curValue and targetValue are fill amounts from 0 to 1, and
    /// increaseValue is fill per second.
    /// </summary>
    private float curValue = 0;
    private float targetValue = 0;
    private float increaseValue = 0;
    private bool isUpdateLevel = false;
    private float UpdateLevelTimes = 0.5f;
    /// <summary>
    /// Clamps the target to 1. A target lower than or equal to the current fill is set directly, as
    /// after a level-up reset. A higher one animates over UpdateLevelTimes; going from 0.2 to 0.6
    /// gives 0.8 fill per second for 0.5 s.
    /// </summary>
    private void SetUpdataLevel(float _targetValue)
    {
        _targetValue = _targetValue > 1 ? 1 : _targetValue;
        curValue = levelBar.fillAmount;
        if (_targetValue <= curValue)
        {
            levelBar.fillAmount = _targetValue;
            return;
        }
        targetValue = _targetValue;
        increaseValue = (targetValue - curValue) / UpdateLevelTimes;
        isUpdateLevel = true;
    }
    /// <summary>
    /// Advances the fill by increaseValue × frame time and clamps it at the target.
    /// </summary>
    private void UpdateLevel()
    {
        if (!isUpdateLevel)
            return;
        if (curValue >= targetValue)
        {
            isUpdateLevel = false;
            return;
        }
        curValue += increaseValue * Time.deltaTime;
        curValue = curValue > targetValue ? targetValue : curValue;
        levelBar.fillAmount = curValue;
    }
    /// <summary>
    /// Writes the level labels and sets the bar directly to exp divided by the level's requirement.
    /// It also shows the gem-factory button once the level reaches GemFactoryLevel.
    /// </summary>
    private void SetLevelInfo()
    {
        curLevelText.text = GameData.Level.ToString();
        nextLevelText.text = (GameData.Level + 1).ToString();

        levelBar.fillAmount =(float) GameData.Exp / GameStaticDataManager.GetLevelDataBaseIndex(GameData.Level).Exp;
        TestExtend.SetActive(gemFactoryBtn,GameData.Level>=GameStaticData.GemFactoryLevel);
    }
    #endregion

}
