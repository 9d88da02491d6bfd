/*
 * Shows the subscription offer page. Awake runs the base Awake, then wires the close, restore,
 * policy and two purchase buttons, each of which plays a click sound first. In debug mode the
 * restore and purchase buttons skip their platform calls.
 */
using DG.Tweening;
using UnityEngine;using LitJson;
using UnityEngine.UI;

public class UIGameSubscription : BaseUIPage
{

    private Button closeBtn;
    private Button restoreBtn;
    private Button subBtn;
    private Button privacyBtn;
    private Button serverBtn;
    private Button monthBtn;
    private Button weekBtn;

    /// <summary>
    /// Registers as a normal page in NeedBack mode with no collider.
    /// </summary>
    public UIGameSubscription() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None)
    {

    }

    protected override string PrefabPathName()
    {
        return "Prefabs/UI/UIGameSubscription";
    }

    protected override void Awake()
    {
        base.Awake();

        closeBtn = transform.Find("Button_Close").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(closeBtn);

            // Closes this page first, then asks GameManager for the interstitial keyed GoHome.
            UIManager.Instance.ClosePage(this);
            Singletion<GameManager>.Instance.ShowInterstitial("GoHome");
        });
        restoreBtn = transform.Find("Button_Restore").GetComponent<Button>();
        restoreBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(restoreBtn);
            if (GameLogic.isDebug)
                return;
            PlatformUtil.Instance().OnRestoreIAP();
        });
        privacyBtn = transform.Find("Button_PrivacyPolicy").GetComponent<Button>();
        privacyBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(privacyBtn);

            // The privacy and service buttons open the same address.
            Application.OpenURL("http://policy.example/proto.html");
        });
        serverBtn = transform.Find("Button_Server").GetComponent<Button>();
        serverBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(serverBtn);
            Application.OpenURL("http://policy.example/proto.html");
        });
        monthBtn = transform.Find("Button_Month").GetComponent<Button>();
        monthBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(monthBtn);
            if (GameLogic.isDebug)
                return;
            // Parses the price with the invariant culture, so "9.99" reads as 9.99 even where the
            // device locale uses a comma as the decimal separator; both plans pass 0 as the last
            // argument.
            PlatformUtil.Instance().OnBuySubscribe("month_subscribe", double.Parse("9.99", System.Globalization.CultureInfo.InvariantCulture), 0);
        });
        weekBtn = transform.Find("Button_Week").GetComponent<Button>();
        weekBtn.onClick.AddListener(() =>
        {
            TestExtend.PlayAudio(weekBtn);
            if (GameLogic.isDebug)
                return;
            PlatformUtil.Instance().OnBuySubscribe("week_subscribe", double.Parse("4.99", System.Globalization.CultureInfo.InvariantCulture), 0);
        });
    }

}
