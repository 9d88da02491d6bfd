/*
 * Shows the revive offer after a lost game and runs the player's choice: reviving by watching an
 * ad, spending tokens, or refusing. Awake binds the buttons, and Start picks the offers to show
 * from GameManager.ReviveCount. Start also sets GameManager.isRevice, which lets Update run a
 * countdown that reveals the refuse button after a delay. Every successful revive ends in
 * ReviveCallback, which closes the page and resumes the game, while refusing moves the game to its
 * Over state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIGameResurrection : BaseUIPage
{
    private Button revive1Btn;//广告复活
    private Button revive2Btn;//15钻复活
    private Button refuseBtn;//拒接复活
    private Button revive3Btn;// 25钻复活



    private Button removeAdsBtn;// 去广告

    private Image reciveCountDownImage;
    /// <summary>
    /// Countdown length in seconds, copied from GameStaticData.ReviceTimes in Start.
    /// </summary>
    private float reviceCountdown;
    /// <summary>
    /// Fraction of the countdown still left, running from 1 down to 0; once it reaches 0
    /// ReviceCountdown does nothing more.
    /// </summary>
    private float curCountdown;
    /// <summary>
    /// Seconds elapsed since the countdown began, checked against GameStaticData.ReviceCloseTimes.
    /// </summary>
    private float curTime;


    public UIGameResurrection() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {
    }
    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameResurrection";
    }

    protected override void Awake()
    {
        base.Awake();

        // These child paths must match the prefab hierarchy; if one is missing, Find returns null
        // and GetComponent throws.
        revive1Btn = transform.Find("Static_Image_Bg/Button_WatchAds").GetComponent<Button>();
        revive1Btn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(revive1Btn);
            // In debug builds the revive is granted at once without showing an ad.
            if (GameLogic.isDebug)
            {
                ReviveCallback();
                return;
            }
            PlatformUtil.Instance().OnTDEvent("观看视频复活");
            PlatformUtil.Instance().OnShowAdRewarded("ReviveReward");
        });

        revive2Btn = transform.Find("Static_Image_Bg/Button_FirstBuyRes").GetComponent<Button>();
        revive2Btn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(revive2Btn);
            // With too few tokens, the shop opens and nothing is spent or revived.
            if (GameData.GameToken < GameStaticData.FirstRevivePrice)
            {
                UIManager.Instance.ShowPage<UIGameShop>();
                return;
            }
            if (!GameLogic.isDebug)
            {
                PlatformUtil.Instance().OnTDEvent("使用15钻石复活");
            }
            // The balance before the deduction is kept and passed to SetCurToken, while the lower
            // balance is saved under "PlayerToken".
            int curToken = GameData.GameToken;
            GameData.GameToken -= GameStaticData.FirstRevivePrice;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken);
            Singletion<GameManager>.Instance.SetCurToken(curToken);
            ReviveCallback();
        });

        revive3Btn = transform.Find("Static_Image_Bg/Button_SecondBuyRes").GetComponent<Button>();
        revive3Btn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(revive3Btn);
            if (GameData.GameToken < GameStaticData.SecondRevivePrice)
            {
                UIManager.Instance.ShowPage<UIGameShop>();
                return;
            }
            if (!GameLogic.isDebug)
            {
                PlatformUtil.Instance().OnTDEvent("使用25钻石复活");
            }
            int curToken = GameData.GameToken;
            GameData.GameToken -= GameStaticData.SecondRevivePrice;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken);
            Singletion<GameManager>.Instance.SetCurToken(curToken);
            ReviveCallback();
        });

        refuseBtn = transform.Find("Static_Image_Bg/Button_Close").GetComponent<Button>();
        refuseBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(refuseBtn);
            // The page is closed before the game enters the Over state, and the gem factory page
            // may then open on top.
            UIManager.Instance.ClosePage<UIGameResurrection>();
            GameStateManager.Instance.EnterNextState(GameStateEnum.Over);
            // The gem factory opens only when the level threshold is reached and at least 100
            // debris are held.
            if (GameData.Level >= GameStaticData.GemFactoryLevel && GameData.DebrisCount >= 100)
            {
                UIManager.Instance.ShowPage<UIGameGemFactory>();
            }
        });


        removeAdsBtn = transform.Find("Button_NoAds").GetComponent<Button>();
        removeAdsBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(removeAdsBtn);
            if (GameLogic.isDebug)
            {
                return;
            }
            // The invariant culture makes "3.99" parse with a dot as the decimal separator
            // whatever the device locale.
            PlatformUtil.Instance().OnBuyGoogs("mp_removeads", double.Parse("3.99", System.Globalization.CultureInfo.InvariantCulture), 0);
        });
    }
    protected override void Start()
    {
        base.Start();
        // The refuse button stays hidden until the countdown has run for ReviceCloseTimes seconds.
        refuseBtn.gameObject.SetActive(false);
        reviceCountdown = GameStaticData.ReviceTimes;
        curCountdown = 1;
        curTime = 0;

        TestExtend.SetActive(revive1Btn, false);
        TestExtend.SetActive(revive2Btn, false);
        TestExtend.SetActive(revive3Btn, false);
        
        // While ReviveCount still equals its configured value, the ad and first-price offers are
        // shown; each revive lowers the count in ReviveCallback, so later visits offer only the
        // second-price button.
        if(Singletion<GameManager>.Instance.ReviveCount==GameStaticData.ReviveCount)
        {
            TestExtend.SetActive(revive1Btn, true);
            TestExtend.SetActive(revive2Btn, true);
        }
        else
        {
            TestExtend.SetActive(revive3Btn, true);
        }

        // This flag must be set for ReviceCountdown to run.
        Singletion<GameManager>.Instance.isRevice = true;
    }
    public override void Update()
    {
        base.Update();
        ReviceCountdown();
    }


    void ReviceCountdown()
    {
        if (!Singletion<GameManager>.Instance.isRevice || curCountdown <= 0)
        {
            return;
        }
        // Each frame removes deltaTime / reviceCountdown, so the fraction falls from 1 to 0 in
        // reviceCountdown seconds; for example, a 5-second countdown at 0.02 s per frame removes
        // 0.004 per frame.
        curCountdown = curCountdown - (Time.deltaTime / reviceCountdown);
        curTime = curTime + Time.deltaTime;
        // The refuse button can only appear while the countdown is still above zero, because the
        // early return stops this check afterwards.
        if (curTime >= GameStaticData.ReviceCloseTimes)
        {
            TestExtend.SetActive(refuseBtn, true);
        }
        if (curCountdown <= 0)
            return;
    }
    /// <summary>
    /// Shared end of every revive path, reached from the ad flow and both token purchases; it
    /// closes this page, marks a game in progress, and resumes play.
    /// </summary>
    public void ReviveCallback()
    {
        UIManager.Instance.ClosePage<UIGameResurrection>();
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("HaveGame", 1);
        // The lowered count is saved so the remaining revives persist, and Start compares this
        // count when it chooses which offers to show.
        Singletion<GameManager>.Instance.ReviveCount--;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerRevive", Singletion<GameManager>.Instance.ReviveCount);
        UIGameRun page = UIManager.Instance.GetPage<UIGameRun>();
        Singletion<GameManager>.Instance.isFinish = false;
        // Refills the cards on the running game page, then clears isFinish and sets isDrag so play
        // can continue.
        page.SupplyCardFull();
        Singletion<GameManager>.Instance.isDrag = true;
    }
}
