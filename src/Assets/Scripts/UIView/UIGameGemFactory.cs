/*
 * Shows progress toward a gem box bought with collected debris, and offers the purchase once at
 * least 100 debris are held. Start fills the counts, the progress bar and the label position from
 * GameData once. The buy button goes through the SDK callback in debug mode and through the
 * platform store otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameGemFactory : BaseUIPage
{
    private Button closeBtn;
    private Button collectBtn;
    private GameObject openLock;
    private Text debrisCountText;
    private Text diamondCountText;
    private Text diamondText;
    private Transform sliderLeft;
    private Transform sliderRight;
    private Transform diamondPanel;
    private Image slider;

    public UIGameGemFactory() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameGemFactory";
    }
    protected override void Awake()
    {

        //按钮绑定事件
        closeBtn = transform.Find("Button_Close").GetComponent<Button>();
        collectBtn = transform.Find("Button_UnLock").GetComponent<Button>();
        closeBtn.onClick.AddListener(delegate ()
        {
            TestExtend.PlayAudio(closeBtn);
            UIManager.Instance.ClosePage(this);
        });
        //购买按钮事件
        collectBtn.onClick.AddListener(delegate ()
        {
            TestExtend.PlayAudio(collectBtn);
            // Below 100 debris the click only plays the sound; Start also hides this button and
            // shows the lock in that case.
            if(GameData.DebrisCount < 100)
            {
                return;
            }
            //GemBox
            if (GameLogic.isDebug)
            {
                // Debug mode feeds a BuyGoods gembox result straight into the SDK callback instead
                // of opening the store.
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} {1}", "BuyGoods", "gembox"));
            }
            else
            {
                PlatformUtil.Instance().OnBuyGoogs("gembox", 2.99f, 1);
            }
        });

        openLock = transform.Find("Image_Lock").gameObject;
        debrisCountText = transform.Find("Static_Description/Text_1.25").GetComponent<Text>();
        diamondCountText = transform.Find("Static_Description/Text_1").GetComponent<Text>();
        diamondText = transform.Find("ProgressBar/Image_ProgressBar/Image_Label/Text_Num").GetComponent<Text>();
        sliderLeft = transform.Find("ProgressBar/Image_ProgressBar/Left");
        sliderRight = transform.Find("ProgressBar/Image_ProgressBar/Right");
        diamondPanel = transform.Find("ProgressBar/Image_ProgressBar/Image_Label");
        slider = transform.Find("ProgressBar/Image_ProgressBar").GetComponent<Image>();
    }

    protected override void Start()
    {
        base.Start();
        debrisCountText.text = GameData.DebrisCount.ToString();
        // Debris converts at 1.25 per diamond, rounded up: 100 gives 80, and 101 gives 81.
        diamondCountText.text = Mathf.CeilToInt(GameData.DebrisCount / 1.25f).ToString();
        diamondText.text = Mathf.CeilToInt(GameData.DebrisCount / 1.25f).ToString();
        // Fill is debris over DebrisMaxCount, capped at 1 so that extra debris does not overfill
        // the bar.
        float sliderValue = GameData.DebrisCount / (float)GameStaticData.DebrisMaxCount;
        sliderValue = sliderValue >= 1F ? 1F : sliderValue;
        slider.fillAmount = sliderValue;
        TestExtend.SetActive(collectBtn, GameData.DebrisCount >= 100);
        openLock.SetActive(GameData.DebrisCount < 100);

        // Places the label along the bar in proportion to the fill: with Left at -200, Right at
        // 200 and a fill of 0.5, it sits at x 0.
        diamondPanel.localPosition =
            new Vector3(sliderLeft.localPosition.x + (sliderRight.localPosition.x - sliderLeft.localPosition.x) * slider.fillAmount,
            diamondPanel.localPosition.y, 0);
    }
}
