/*
 * Popup offering ad removal. Its close button only closes the page, while its shop button closes
 * it and opens UIGameShop; both play the button's sound first.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIGameNoAdsPromotion : BaseUIPage {
	public const float DelayTimes =  3f;
	public Button closeBtn;
	public Button gotoShopBtn;
	public UIGameNoAdsPromotion() : base(UIPageType.PopUp,UIPageMode.NeedBack, UIPageCollider.None) {
	}
	protected override string PrefabPathName()
	{
		return "Prefabs/UI/UIGameNoAdsPromotion";
	}

	

	protected override void Awake()
	{
		base.Awake();
		closeBtn = transform.Find ("Button_Close").GetComponent<Button> ();
		closeBtn.onClick.AddListener (() => {
			closeBtn.PlayAudio();
			UIManager.Instance.ClosePage(this);
		});
		gotoShopBtn = transform.Find ("Button_GotoShop").GetComponent<Button> ();
		gotoShopBtn.onClick.AddListener (() => {
			gotoShopBtn.PlayAudio();
			// Closing first means the shop page is shown without this popup still open.
			UIManager.Instance.ClosePage(this);
			UIManager.Instance.ShowPage<UIGameShop>();
		});
	}
}
