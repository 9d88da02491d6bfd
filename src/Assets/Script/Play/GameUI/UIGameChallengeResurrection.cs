// 功能：挑战复活界面

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers a revive when a challenge run falls short of its target, showing progress as
/// reached/condition beside the target's sprite. A revive comes either from a rewarded ad (called
/// directly in debug) or from paying GameStaticData.ChallengeFirstRevivePrice tokens, and both
/// routes end in ReviveCallback. Refusing passes "Result" to ShowInterstitial.
/// </summary>
public class UIGameChallengeResurrection : BaseUIPage
{
    Button refuseBtn;
    Button reviveBtn;
    Button revive2Btn;
    Button removeAdsBtn;
    /// <summary>
    /// 挑战结果
    /// </summary>
    Text resultText;
    Image targetImage;

    public UIGameChallengeResurrection() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {
    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameChallengeResurrection";
    }

    protected override void Awake()
    {
        base.Awake();

        reviveBtn = transform.Find("Static_Image_Bg/Button_WatchAds").GetComponent<Button>();
        reviveBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(reviveBtn);
            if (GameLogic.isDebug)
                ReviveCallback();
            else
            {
                PlatformUtil.Instance().OnTDEvent("挑战观看视频复活");
                PlatformUtil.Instance().OnShowAdRewarded("ChallengeReviveReward");
            }
        });

        revive2Btn = transform.Find("Static_Image_Bg/Button_FirstBuyRes").GetComponent<Button>();
        revive2Btn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(revive2Btn);
            // Players without enough tokens are sent to the shop and this page stays open; no
            // tokens are spent.
            if (GameData.GameToken < GameStaticData.ChallengeFirstRevivePrice)
            {
                UIManager.Instance.ShowPage<UIGameShop>();
                return;
            }
            if (!GameLogic.isDebug)
                PlatformUtil.Instance().OnTDEvent("挑战使用30钻石复活");
            // Tokens are deducted and saved before reviving, and SetCurToken gets the balance from
            // before the deduction.
            int oldToken = GameData.GameToken;
            GameData.GameToken -= GameStaticData.ChallengeFirstRevivePrice;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken);
            Singletion<GameManager>.Instance.SetCurToken(oldToken);
            ReviveCallback();
        });

        refuseBtn= transform.Find("Static_Image_Bg/Button_Close").GetComponent<Button>();
        refuseBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(refuseBtn);
            Singletion<GameManager>.Instance.ShowInterstitial("Result");
        });

        removeAdsBtn = transform.Find("Button_NoAds").GetComponent<Button>();
        removeAdsBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(removeAdsBtn);
            if (GameLogic.isDebug) return;
            PlatformUtil.Instance().OnBuyGoogs("mp_removeads", double.Parse("3.99", System.Globalization.CultureInfo.InvariantCulture), 0);
        });

        resultText = transform.Find("Static_Image_Bg/Text_Num").GetComponent<Text>();
        targetImage = transform.Find("Static_Image_Bg/Image_Box").GetComponent<Image>();
    }

    protected override void Start()
    {
        base.Start();
        // Set as soon as the page starts, before any revive choice is made.
        Singletion<GameManager>.Instance.isRevice = true;
        // Shows progress such as "3/5" for 3 reached out of a condition of 5.
        resultText.text = string.Format("{0}/{1}", Singletion<GameManager>.Instance.challengeReachCount, Singletion<GameManager>.Instance.challengeCondition);
        // The sprite is looked up by skin index and a two-digit name, so a target of 7 asks for
        // "Num_07".
        targetImage.sprite = DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(), string.Format("Num_{0}", Singletion<GameManager>.Instance.challengeTarget.ToString("00")));
    }

    public override void Update()
    {
        base.Update();
    }

    public void ReviveCallback()
    {
        // Closes the page first, then persists the revive: HaveChallenge becomes 1 and the
        // decremented ReviveCount is saved.
        UIManager.Instance.ClosePage<UIGameChallengeResurrection>();
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("HaveChallenge", 1);
        Singletion<GameManager>.Instance.ReviveCount--;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("ChallengeReviveCount", Singletion<GameManager>.Instance.ReviveCount);
        // Reopens play: isFinish is cleared, five extra steps are added and saved (0 becomes 5),
        // the UIGameRun card slots are refilled, and dragging is enabled again.
        Singletion<GameManager>.Instance.isFinish = false;
        Singletion<GameManager>.Instance.challengeStep += 5;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("ChallengeStep", Singletion<GameManager>.Instance.challengeStep);
        UIManager.Instance.GetPage<UIGameRun>().SupplyCardFull();
        Singletion<GameManager>.Instance.isDrag = true;
    }
}
