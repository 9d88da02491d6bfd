/*
 * Character-select page opened in HideOther mode. It shows the token count, starts a normal game,
 * and offers a rewarded ad that can be taken once every eight hours. The time of the last claim is
 * kept in the "TokenReward" pref. Start turns that time into the number of seconds still to wait,
 * and UpdateTime counts this down each frame, swapping the countdown panel back to the watch
 * button when it runs out. Update also runs the same token-counter animation used on the pause and
 * result pages.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
public class UIGamePlayer : BaseUIPage {
	private Button backBtn;
	private Button watchBtn;
	private Button playBtn;
	private Button buyBtn;
	private Button getBtn;
	
	private Text desText;
	private Text tokenText;
	private Text priceText;
	private Text dailyText;
	private Text receiveText;
	
	private UIPageView pageView;
	
	private GameObject receivedPanel;
	
	private int selectIndex;
	private Transform curSelect;
	
	/// <summary>
	/// Seconds left before the rewarded ad can be watched again; it is counted down only while
	/// isUpdateTime is true.
	/// </summary>
	private double surplusTime;
	private bool isUpdateTime;
	
	
	
	
	public UIGamePlayer() : base(UIPageType.Normal,UIPageMode.HideOther, UIPageCollider.None) {
	}
	protected override string PrefabPathName()
	{
		return "Prefabs/UI/UIGamePlayer";
	}
	
	
	#region 控件初始化

	protected override void Awake()
	{
		backBtn = transform.Find ("Button_Black").GetComponent<Button> ();
		backBtn.onClick.AddListener (() => {
			transform.PlayAudio();
			UIManager.Instance.ClosePage();
		});
		watchBtn = transform.Find ("Button_GiveMoney").GetComponent<Button> ();
		watchBtn.onClick.AddListener (() => {
			watchBtn.PlayAudio();
			// The claim time is saved and the countdown starts at a full 28800 seconds (8 hours)
			// before the ad call. The wait is therefore in place even in debug, where the ad
			// itself is skipped.
			Singleton<GamePlayerPrefsManager>.Instance.SaveData("TokenReward", System.DateTime.Now.ToString());
			receivedPanel.SetActive(true);
			watchBtn.SetActive(false);
			isUpdateTime = true;
			surplusTime = 3600*8;
			TimeSpan tempTimeSpan = new TimeSpan(0,0,(int)surplusTime);
			receiveText.text=tempTimeSpan.ToString();
			if(GameLogic.isDebug)
				return;
			PlatformUtil.Instance().OnShowAdRewarded("TokenReward");
		});
		playBtn = transform.Find ("Button_StartGame").GetComponent<Button> ();
		playBtn.onClick.AddListener (() => {
			playBtn.PlayAudio();
			Singletion<GameManager>.Instance.gameType = GameType.Normal;
			GameStateManager.Instance.EnterNextState(GameStateEnum.Run);
		});
		buyBtn = transform.Find ("Button_BuyPlayer").GetComponent<Button> ();
		buyBtn.onClick.AddListener (() => {
		});
		
		getBtn = transform.Find ("Button_GetPlayer").GetComponent<Button> ();
		getBtn.onClick.AddListener (() => {
		});
		
		receivedPanel = transform.Find ("Image_Received").gameObject;
		desText=transform.Find ("Des").GetComponent<Text>();
		tokenText = transform.Find ("GoldPanel/Text_Money").GetComponent<Text> ();
		priceText = transform.Find ("Button_BuyPlayer/Text").GetComponent<Text> ();
		dailyText = transform.Find ("Button_GetPlayer/Text").GetComponent<Text> ();
		receiveText = transform.Find ("Image_Received/Text_Time").GetComponent<Text> ();
		
		pageView = transform.Find ("RoleScroll").GetComponent<UIPageView> ();

		pageView.OnPageChanged = (index) =>
		{
			
		};
		
	}
	#endregion
	protected override void Start()
	{
		

		
		tokenText.text = GameData.GameToken.ToString ();

		if (data != null) {
		}
		string startTimeText = Singleton<GamePlayerPrefsManager>.Instance.GetStringData("TokenReward");
		
		DateTime nowTime = System.DateTime.Now;
		isUpdateTime = false;
		// An empty stored value means no claim has been made yet, so the watch button is offered.
		if (startTimeText == string.Empty) {
			receivedPanel.SetActive (false);
			watchBtn.SetActive (true);
		}else {

			DateTime startTime = Convert.ToDateTime (startTimeText);
			TimeSpan tempTime = nowTime - startTime;
			double totalTime = tempTime.TotalHours;
			
			// A claim eight or more hours old unlocks the button again; otherwise the rest of the
			// wait is shown. A claim made two hours ago, for example, leaves 28800 - 7200 = 21600
			// seconds, displayed as 06:00:00.
			if (totalTime >= 8) {
				receivedPanel.SetActive (false);
				watchBtn.SetActive (true);
			} else {
				isUpdateTime=true;
				
				surplusTime=8*3600-tempTime.TotalSeconds;
				receivedPanel.SetActive (true);
				watchBtn.SetActive (false);
				
				// The int cast truncates fractional seconds before the value is formatted as
				// hours:minutes:seconds.
				TimeSpan tempTimeSpan = new TimeSpan(0,0,(int)surplusTime);
				receiveText.text=tempTimeSpan.ToString();
			}
		}
				
	}
	#region 更新
	public override void Update()
	{
		base.Update();
		UpdateToken();	
		UpdateTime ();
	}
	#endregion
	#region 切换人物
	private void SetCurRole()
	{
		
	}
	#endregion
	#region 更新玩家代币
	/// <summary>
	/// Same counter animation as UIGamePause.UpdateToken, writing to this page's GoldPanel text.
	/// </summary>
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
	#region 时间更新
	private void UpdateTime()
	{
		if (!isUpdateTime) {
			return;		
		}
		
		
		surplusTime -= Time.deltaTime;
		
		
		// The countdown ends below one second rather than at zero, since the truncated display
		// already reads 00:00:00 at that point.
		if (surplusTime<1) {
			isUpdateTime = false;
			receivedPanel.SetActive (false);
			watchBtn.SetActive (true);
			
			
		} else {
			TimeSpan tempTimeSpan = new TimeSpan(0,0,(int)surplusTime);
			receiveText.text=tempTimeSpan.ToString();
		}
	}
	#endregion
}
