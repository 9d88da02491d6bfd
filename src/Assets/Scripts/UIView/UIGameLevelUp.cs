/*
 * Pop-up shown on a level-up. It plays the level-up music and shows GameData.Level, and it offers
 * a rewarded ad, an ad-removal purchase or closing, which opens UIGameReward.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIGameLevelUp : BaseUIPage
{
    public const float DelayTimes = 3F;
    public Button closeBtn;//关闭 
    public Button watchBtn;
    public Button removeAdsBtn;
    public Text levelText;

    public UIGameLevelUp() : base(UIPageType.PopUp, UIPageMode.NeedBack, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameLevelUp";
    }
    protected override void Awake()
    {
        base.Awake();
        levelText = transform.Find("Level/Text_Level").GetComponent<Text>();

        closeBtn = transform.Find("Level/Button_Close").GetComponent<Button>();
        closeBtn.onClick.AddListener(delegate ()
        {
            TestExtend.PlayAudio(closeBtn);
            UIManager.Instance.ClosePage(this);
            // Closing leads straight on to the reward page, passing 1.
            UIManager.Instance.ShowPage<UIGameReward>(1);
        });

        watchBtn = transform.Find("Level/Button_WatchAds").GetComponent<Button>();
        watchBtn.onClick.AddListener(delegate ()
        {
            //打开广告
            TestExtend.PlayAudio(watchBtn);
            // Debug mode fakes a completed rewarded ad tagged LevelUp through the SDK callback;
            // otherwise an analytics event is logged before the ad is shown.
            if (GameLogic.isDebug)
            {
                Singleton<GameSdkManager>.Instance.SDKCallBack(string.Format("{0} 1 {1}", "Rewarded", "LevelUp"));
            }
            else
            {
                PlatformUtil.Instance().OnTDEvent("观看升级双倍钻石视频");
                PlatformUtil.Instance().OnShowAdRewarded("LevelUp");
            }
        });

        removeAdsBtn = transform.Find("Button_NoAds").GetComponent<Button>();
        removeAdsBtn.onClick.AddListener(delegate ()
        {
            TestExtend.PlayAudio(removeAdsBtn);
            // In debug mode this button does nothing beyond the sound.
            if (GameLogic.isDebug)
            {
                return;
            }
            // The price is parsed with the invariant culture, so 3.99 reads the same under locales
            // that use a decimal comma.
            PlatformUtil.Instance().OnBuyGoogs("mp_removeads", double.Parse("3.99", System.Globalization.CultureInfo.InvariantCulture), 0);
        });
    }

    protected override void Start()
    {
        base.Start();
		//播放音乐
        Singleton<SoundManage>.Instance.PlayMusic(SoundManage.LevelUp);
        levelText.text = GameData.Level.ToString();
    }
}
