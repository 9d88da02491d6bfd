/*
 * Page with a refuse button that closes it and a buy button that starts the remove-ads purchase
 * through PlatformUtil.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIGameNotAds : BaseUIPage {
	private Button closeBtn;
	private Button restoreBtn;
	private Button buyBtn;
	public UIGameNotAds() : base(UIPageType.Normal,UIPageMode.NeedBack, UIPageCollider.None) {
	}
	protected override string PrefabPathName()
	{
		return "Prefabs/UI/UIGameNotAds";
	}

	
	
	protected override void Awake()
	{
		closeBtn = transform.Find ("Request/Static_Image_Bg/Button_Refuse").GetComponent<Button> ();
		closeBtn.onClick.AddListener (() => {
			closeBtn.PlayAudio();
			UIManager.Instance.ClosePage<UIGameNotAds>();
		});
		buyBtn = transform.Find ("Request/Static_Image_Bg/Button_Buy").GetComponent<Button> ();
		buyBtn.onClick.AddListener (() => {
			buyBtn.PlayAudio();
			// In debug builds the button still plays its sound, but no purchase is started.
			if(GameLogic.isDebug)
				return;
			// The price is parsed with the invariant culture, so "3.99" reads as 3.99 whatever
			// decimal separator the device uses.
			PlatformUtil.Instance().OnBuyGoogs("mp_removeads",double.Parse("3.99", System.Globalization.CultureInfo.InvariantCulture),0);
		});
	}
}
