/*
 * End-of-game page. Start fills in the token count, this run's score, the best score and a sprite
 * for the highest number reached, and opens a native ad. 0.3 seconds later it takes a screenshot
 * into the Photo image and decides whether to show the ad-removal promotion and the rating page.
 * The screenshot texture is kept in sharePhoto for the share button. Home and continue both clear
 * GameManager's merge items and cards; home then goes to the Start state or the subscription page,
 * while continue shows the "Again" interstitial. Native-ad handling and the token counter work as
 * on UIGamePause.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class UIGameResult : BaseUIPage {
	private RawImage shootRawimage;
	private RawImage photoRaw;
	private Button continueBtn;
	private Button shareBtn;
	private Button likeBtn;
	private Button homeBtn;
	private Button tokenBtn;
	
	private Text scoreText;
	private Text tokenText;
	private Text maxScoreText;

	private Image maxNumber;


	private LRTBMarginsPosition lrtbMergins;

	private Texture2D sharePhoto;
	/// <summary>
	/// Score milestones checked against the "FirstStar" pref to decide when to ask for a rating
	/// again.
	/// </summary>
	private int[] operationScores=new int[]{50000,60000,100000};
	public UIGameResult() : base(UIPageType.Normal,UIPageMode.NeedBack, UIPageCollider.None) {
	}
	protected override string PrefabPathName()
	{
		return "Prefabs/UI/UIGameResult";
	}
	
	
	protected override void Awake()
	{
		base.Awake();

		scoreText = transform.Find ("Text_Score").GetComponent<Text> ();
		maxScoreText = transform.Find ("Text_MaxScore").GetComponent<Text> ();
		maxNumber = transform.Find ("Image_BiggestNumber").GetComponent<Image> ();
		photoRaw = transform.Find ("Photo").GetComponent<RawImage> ();
		tokenText = transform.Find ("Anchors_UpRight/Diamond/Text_Num").GetComponent<Text> ();
		
		tokenBtn = transform.Find ("Anchors_UpRight/Diamond/Button_Buy").GetComponent<Button> ();
		tokenBtn.onClick.AddListener (() => {
			tokenBtn.PlayAudio();
			UIManager.Instance.ShowPage<UIGameShop>();
		});
		
		homeBtn = transform.Find ("Button_Home").GetComponent<Button> ();
		homeBtn.onClick.AddListener (() => {
			homeBtn.PlayAudio();
			UIManager.Instance.ClosePage<UIGameResult>();
			Singletion<GameManager>.Instance.ClearMergeItems ();
			Singletion<GameManager>.Instance.ClearCards ();
			
			if(Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe")!=0||GameData.Level<15)
				GameStateManager.Instance.EnterNextState(GameStateEnum.Start);
			else
				UIManager.Instance.ShowPage<UIGameSubscription>();
		});
		continueBtn = transform.Find ("Button_Continue").GetComponent<Button> ();
		continueBtn .onClick.AddListener (() => {
			continueBtn.PlayAudio();
			UIManager.Instance.ClosePage<UIGameResult>();
			Singletion<GameManager>.Instance.ClearMergeItems ();
			Singletion<GameManager>.Instance.ClearCards ();
			Singletion<GameManager>.Instance.ShowInterstitial ("Again");
		});
		
		shareBtn = transform.Find ("Button_Share").GetComponent<Button> ();
		shareBtn.onClick.AddListener (() => {
			shareBtn.PlayAudio();
			// Picks a random message template and fills its placeholder with the best score. The
			// image sent is whatever SetRawimage last stored in sharePhoto.
			var msgIndex=UnityEngine.Random.Range(0, GameStaticData.msgArr.Length);
			PlatformUtil.Instance().OnNativeShare(string.Format(GameStaticData.msgArr[msgIndex],GameData.MaxGameScore.ToString ()),sharePhoto);
		});

		
		
		
		lrtbMergins = transform.Find ("LRTBMarginsPosition").GetComponent<LRTBMarginsPosition> ();
	}
	
	#region 初始化
	
	protected override void Start()
	{
		base.Start();
		tokenText.text = GameData.GameToken.ToString ();
		scoreText.text = Singletion<GameManager>.Instance.curScore.ToString ();
		
		maxScoreText.text = string.Format("BEST:{0}",GameData.MaxGameScore.ToString ());
		// The sprite name pads the number to two digits; a highest number of 7, for example, looks
		// up "Num_07" in the current skin's set.
		maxNumber.sprite=DynamicUISpriteManager.Instance.BaseNameAndTypeGetSprite(GameData.SkinIndex.ToString(),string.Format("Num_{0}",Singletion<GameManager>.Instance.curMaxNumber.ToString("00")));

		TimeReckon timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon (this.gameobject);
		// Everything in this callback runs 0.3 seconds after Start, on a timer tied to this page's
		// gameobject through TimeReckonManager.
		timeReckon.StartTimerForSecond (0.3f, () => {
			SetTakePhoto ();
			string startTimeText = Singleton<GamePlayerPrefsManager>.Instance.GetStringData("NoAdsTipsTime");
			DateTime nowTime = System.DateTime.Now;
			bool canTips=false;
			if (startTimeText == string.Empty) {
				canTips=true;
			}else {
				DateTime startTime = Convert.ToDateTime (startTimeText);
				// The promotion may show once per calendar day. Dates are compared without their
				// times, so a tip saved at 23:50 allows another one at 00:10 the next day.
				int passedDays=(nowTime.Date-startTime.Date).Days;
				if(passedDays>=1)
				{
					canTips=true;
				}
			}
			// Besides the daily limit, the promotion needs the "NotAds" pref at 0 and either at
			// least 10 games played or level 20. Only when all of these hold is the new tip time
			// saved.
			if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("NotAds")==0&&canTips) 
			{
				if(GameData.GameCount>=10||GameData.Level>=20)
				{
					Singleton<GamePlayerPrefsManager>.Instance.SaveData("NoAdsTipsTime", nowTime.ToString());
					UIManager.Instance.ShowPage<UIGameNoAdsPromotion>();
				}
			}
			// A "FirstStar" value of 0 means no rating prompt has been shown yet. In that case the
			// best score is stored and the rating page is shown, in debug too.
			if(Singleton<GamePlayerPrefsManager>.Instance.GetIntData("FirstStar")==0)
			{

				Singleton<GamePlayerPrefsManager>.Instance.SaveData("FirstStar",GameData.MaxGameScore);
				UIManager.Instance.ShowPage<UIGameEvaluate>();
			}
			else
			{
				int scoreValue=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("FirstStar");
				bool isShow=false;
				int bestValue=0;
				
				// scoreValue is read once, so each milestone it does not exceed and this run's
				// score passes is saved in turn, leaving the highest. With a stored 50000 and a
				// score of 70000, 50000 and then 60000 are saved and the page is shown; 100000 is
				// not reached.
				for(int i=0;i<operationScores.Length;i++)
				{
					if(scoreValue<=operationScores[i]&&Singletion<GameManager>.Instance.curScore>operationScores[i])
					{
						isShow=true;
						bestValue=operationScores[i];
						Singleton<GamePlayerPrefsManager>.Instance.SaveData("FirstStar",bestValue);

					}
				}
				if(isShow&&!GameLogic.isDebug)
				{
					UIManager.Instance.ShowPage<UIGameEvaluate>();
				}
			}
		});

		// The native ad opens right away, before the delayed callback runs; it is skipped in debug
		// or for subscribers.
		if (GameLogic.isDebug||Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("Subscribe")!= 0) {
			return;
		}
		PlatformUtil.Instance().OnShowNative((int)lrtbMergins.LeftMargins,(int)lrtbMergins.TopMargins,(int)lrtbMergins.RightMargins,(int)lrtbMergins.BottomMargins);
		
	}

	#endregion
	
	#region 更新
	public override void Update()
	{
		base.Update();
		UpdateToken();	
	}
	#endregion
	public override void Hide()
	{
		base.Hide ();
		if (GameLogic.isDebug||Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("Subscribe") != 0) {
			return;
		}
		PlatformUtil.Instance().OnCloseNative();
	}
	public override void OnEmerge(){
		base.OnEmerge ();
		if (GameLogic.isDebug||Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("Subscribe") != 0) {
			return;
		}
		PlatformUtil.Instance().OnShowNative((int)lrtbMergins.LeftMargins,(int)lrtbMergins.TopMargins,(int)lrtbMergins.RightMargins,(int)lrtbMergins.BottomMargins);
	}
	public override void OnMask(){
		base.OnMask ();
		if (GameLogic.isDebug||Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("Subscribe") != 0) {
			return;
		}
		PlatformUtil.Instance().OnCloseNative();
	}
	#region 更新玩家代币
	private void UpdateToken()
	{
		if(Singletion<GameManager>.Instance.isUpdateToken)
		{
			if(Mathf.Abs (GameData.GameToken - Singletion<GameManager>.Instance.curToken)
			   <Mathf.Abs(Singletion<GameManager>.Instance.interval))
			{
				Singletion<GameManager>.Instance.interval = GameData.GameToken - Singletion<GameManager>.Instance.curToken;
			}
			Singletion<GameManager>.Instance.curToken += Singletion<GameManager>.Instance.interval;
			if(Singletion<GameManager>.Instance.curToken ==  GameData.GameToken)
			{
				Singletion<GameManager>.Instance.curToken = GameData.GameToken;
				Singletion<GameManager>.Instance.isUpdateToken = false;
			}
			tokenText.text = Mathf.FloorToInt(Singletion<GameManager>.Instance.curToken).ToString();
		}
	}
	#endregion
	/// <summary>
	/// Shows a texture in the photo slot without changing what the share button sends.
	/// </summary>
	public void SetPhoto(Texture2D _t){
		photoRaw.texture=_t;
	}
	private void SetPhoto (){
		photoRaw.gameObject.SetActive (true);
	}

	/// <summary>
	/// Keeps the shot for sharing and also shows it in the photo slot.
	/// </summary>
	public void SetRawimage(Texture2D _t){
		sharePhoto = _t;
		photoRaw.texture = _t;
	}
	
	//每局游戏拍一张图
	public void SetTakePhoto () {
		Singleton<TakePhoto>.Instance.Shoot (photoRaw.GetComponent<RectTransform> (), UIManager.Instance.uiCamera, (_t) => {
			SetRawimage (_t);
		});
	}
}
