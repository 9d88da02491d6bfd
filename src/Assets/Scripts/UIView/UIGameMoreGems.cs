/*
 * Offers to double the diamond reward through a rewarded ad tagged DoubleToken, which debug mode
 * fakes through the SDK callback. Refusing drops the pending reward and moves the game to the Over
 * state.
 */
using UnityEngine.UI;
using DG.Tweening;

public class UIGameMoreGems : BaseUIPage
{

    private Button watchAdsBtn;
    private Button refuseBtn;
    private Image reciveCountDownImage;

    public UIGameMoreGems() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameMoreGems";
    }
    protected override void Awake()
    {
        base.Awake();
        watchAdsBtn = transform.Find("Static_Image_Bg/Button_WatchAds").GetComponent<Button>();
        watchAdsBtn.onClick.AddListener(delegate ()
        {
            //打开广告
            //播放音效
            TestExtend.PlayAudio(watchAdsBtn);
            // Outside debug mode an analytics event is logged before the ad is shown.
            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} 1 {1}", "Rewarded", "DoubleToken"));
            }
            else
            {
                PlatformUtil.Instance().OnTDEvent("观看双倍钻石视频");
                PlatformUtil.Instance().OnShowAdRewarded("DoubleToken");
            }
        });

        refuseBtn = transform.Find("Static_Image_Bg/Button_Close").GetComponent<Button>();
        refuseBtn.onClick.AddListener(delegate ()
        {
            //关闭界面 进入GamOverUI
            //播放音效
            TestExtend.PlayAudio(refuseBtn);
            // Zeroes the pending diamond reward before entering the Over state and closing this
            // page.
            Singletion<GameManager>.Instance.rewardDiamond = 0;
            GameStateManager.Instance.EnterNextState(GameStateEnum.Over);
            UIManager.Instance.ClosePage<UIGameMoreGems>();
        });
    }
}
