/*
 * Builds the shop page, which sells a remove-ads pack and three gem packs and plays the gem reward
 * effect. Each buy button goes to PlatformUtil.OnBuyGoogs with a product id and price. In debug
 * builds the store is skipped and a "BuyGoods <id>" string goes straight to
 * GameSdkManager.SDKCallBack. SetToken is the reward side. It flies four pooled diamonds from a
 * pack's icon to the token counter, and at one second reloads the token total from PlayerPrefs.
 * After 1.4 seconds it closes the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class UIGameShop : BaseUIPage
{
    private Button backBtn;
    private Text tokenText;

    private Dictionary<int, Transform> shopDic = new Dictionary<int, Transform>();
    private Transform contentTrans;

    //钻石相关
    private Transform tokenPos;
    private static TimeReckon.CallBack jc;
    public const float DiamondAppterTime = 0.5f;
    public const float DiamondMoveTime = 0.5f;
    /// <summary>
    /// Gap between successive diamonds: with four diamonds their timers start at 0, 0.1, 0.2 and
    /// 0.3 seconds.
    /// </summary>
    public const float DiamondDelayTime = 0.1f;

    /// <summary>
    /// NeedBack is the page mode passed to UIManager.
    /// </summary>
    public UIGameShop() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    { }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameShop";
    }

    protected override void Awake()
    {
        backBtn = transform.Find("Static_Image_Bg/Button_Close").GetComponent<Button>();
        backBtn.onClick.AddListener(() =>
        {
            transform.PlayAudio();
            UIManager.Instance.ClosePage(this);
        });

        //价值4$的去广告礼包
        transform.Find("Static_Image_Bg/Scroll View/Grid/NoAds/Button_Buy").GetComponent<Button>().onClick.AddListener(()=> {
            transform.PlayAudio();

            // In debug builds the purchase is simulated by handing the same command string,
            // "BuyGoods" plus the product id, to SDKCallBack.
            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} {1}", "BuyGoods", "mp_removeads"));
                return;
            }
            // Arguments are the product id, the price as a float and a count of 1.
            PlatformUtil.Instance().OnBuyGoogs("mp_removeads", 3.99f, 1);
        });

        //去广告礼包恢复
        transform.Find("Static_Image_Bg/Scroll View/Grid/NoAds/Button_Restore").GetComponent<Button>().onClick.AddListener(()=> {
            transform.PlayAudio();
            // In debug builds restore does nothing at all.
            if (GameLogic.isDebug)
            {
                return;
            }
            PlatformUtil.Instance().OnRestoreIAP();
        });

        //第一个商品
        transform.Find("Static_Image_Bg/Scroll View/Grid/ShopItem1/Button_Buy").GetComponent<Button>().onClick.AddListener(() => {
            transform.PlayAudio();

            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} {1}", "BuyGoods", "gems1"));
                return;
            }
            PlatformUtil.Instance().OnBuyGoogs("gems1", 3.99f, 1);
        });

        //第二个商品
        transform.Find("Static_Image_Bg/Scroll View/Grid/ShopItem2/Button_Buy").GetComponent<Button>().onClick.AddListener(() => {
            transform.PlayAudio();
            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} {1}", "BuyGoods", "gems2"));
                return;
            }

            PlatformUtil.Instance().OnBuyGoogs("gems2", 5.99f, 1);
        });

        //第三个商品
        transform.Find("Static_Image_Bg/Scroll View/Grid/ShopItem3/Button_Buy").GetComponent<Button>().onClick.AddListener(() => {
            transform.PlayAudio();

            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} {1}", "BuyGoods", "gems3"));
                return;
            }

            PlatformUtil.Instance().OnBuyGoogs("gems3", 9.99f, 1);
        });

        // Both the start position of the flying diamonds and the target of their move.
        tokenPos = transform.Find("Anchors_UpRight/TokenPos");
    }

    protected override void Start()
    {
    }

    /// <summary>
    /// _index picks which pack's icon the diamonds start from (1, 2 or 3). _tokenCount is not read
    /// in this method.
    /// </summary>
    public void SetToken(int _index,int _tokenCount)
    {
        Vector3 pos = Vector3.zero;
        // An index outside 1–3 leaves pos at Vector3.zero, so the diamonds start at the world
        // origin.
        if (_index == 1)
        {
            pos = transform.Find("Static_Image_Bg/Scroll View/Grid/ShopItem1/Image_Item").transform.position;
        }
        else if (_index == 2)
        {
            pos = transform.Find("Static_Image_Bg/Scroll View/Grid/ShopItem2/Image_Item").transform.position;
        }
        else if (_index == 3)
        {
            pos = transform.Find("Static_Image_Bg/Scroll View/Grid/ShopItem3/Image_Item").transform.position;
        }
        for (int i = 0; i < 4; i++)
        {
            DiamondCtrl diamond = Singletion<GameEntityManager>.Instance.CreateDiamond(tokenPos, pos);
            TimeReckon tr1 = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(diamond.gameobject);
            tr1.StartTimerForSecond(i * DiamondDelayTime, () =>
            {
                diamond.RunAnimation("Appear", () => {
                    // Each diamond moves to the counter over DiamondMoveTime only after its
                    // "Appear" animation ends, and is then handed back to
                    // GameEntityManager.RecoveryDiamond.
                    diamond.transform.DOMove(tokenPos.position, DiamondMoveTime).onComplete = () => {
                        Singletion<GameEntityManager>.Instance.RecoveryDiamond(diamond);
                    };
                });
            });
        }
        TimeReckon tr = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        // SetToken does not add tokens itself. After one second it reloads the total stored under
        // "PlayerToken", and passes the old on-screen value to SetCurToken.
        tr.StartTimerForSecond(1, () =>
        {
            int beforeToken = GameData.GameToken;
            GameData.GameToken = Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerToken");
            Singletion<GameManager>.Instance.SetCurToken(beforeToken);
        });

        TimeReckon tr2 = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
        // Closing comes 0.4 seconds after the token refresh.
        tr2.StartTimerForSecond(1.4f, () => {
            UIManager.Instance.ClosePage(this);
        });
    }

    /// <summary>
    /// Steps GameManager.curToken up by interval on each call while isUpdateToken is set, and
    /// clamps it to GameData.GameToken on reaching or passing it.
    /// </summary>
    private void UpdateToken()
    {
        if (Singletion<GameManager>.Instance.isUpdateToken)
        {
            Singletion<GameManager>.Instance.curToken += Singletion<GameManager>.Instance.interval;
            if (Singletion<GameManager>.Instance.curToken >= GameData.GameToken)
            {
                Singletion<GameManager>.Instance.curToken = GameData.GameToken;
                Singletion<GameManager>.Instance.isUpdateToken = false;
            }
            tokenText.text = Mathf.FloorToInt(Singletion<GameManager>.Instance.curToken).ToString();
        }
    }
}
