/*
 * Pause page. Awake finds its texts and wires its buttons, Start fills in tokens, the current
 * score and the best score and opens a native ad inside the area given by LRTBMarginsPosition, and
 * Update moves the token counter toward GameData.GameToken. The native ad is closed on Hide and
 * OnMask and shown again on OnEmerge. Each of these steps is skipped in debug or when the
 * "Subscribe" pref is non-zero. The buttons lead back into the game, home, to a restart, to the
 * shop or to the ad-removal purchase.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIGamePause : BaseUIPage {
	private Button continueBtn;
	private Button homeBtn;
	private Button resetBtn;
	private Button removeAdsBtn;
	private Button tokenBtn;
	
	private Text tokenText;
	private Text curScoreText;
	private Text maxScoreText;
	/// <summary>
	/// Supplies the left, top, right and bottom margins, cast to int, for each OnShowNative call on
	/// this page.
	/// </summary>
	private LRTBMarginsPosition lrtbMergins;
	public UIGamePause() : base(UIPageType.Normal, UIPageMode.NeedBack, UIPageCollider.None) {
	}
	protected override string PrefabPathName()
	{
		return "Prefabs/UI/UIGamePause";
	}

	
	protected override void Awake()
	{
		base.Awake();
		tokenText = transform.Find ("Anchors_UpRight/Diamond/Text_Num").GetComponent<Text> ();
		curScoreText = transform.Find ("Score_Text").GetComponent<Text> ();
		maxScoreText = transform.Find ("MaxScore_Text").GetComponent<Text> ();
		tokenBtn = this.transform.Find ("Anchors_UpRight/Diamond/Button_Buy").GetComponent<Button> ();
		tokenBtn.onClick.AddListener (() => {
			tokenBtn.PlayAudio();
			UIManager.Instance.ShowPage<UIGameShop>();
		});
		continueBtn = transform.Find ("Button_Continue").GetComponent<Button> ();
		continueBtn.onClick.AddListener (() => {
			continueBtn.PlayAudio();
			UIManager.Instance.ClosePage<UIGamePause>();
		});
		homeBtn = transform.Find ("Button_Home").GetComponent<Button> ();
		homeBtn.onClick.AddListener (() => {
			homeBtn.PlayAudio();
			UIManager.Instance.ClosePage<UIGamePause>();
			Singletion<GameManager>.Instance.gameType=GameType.None;
			// Subscribers and players below level 15 go straight to the Start state; an
			// unsubscribed player at level 20, for example, is shown UIGameSubscription instead.
			if(Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe")!=0||GameData.Level<15)
			    GameStateManager.Instance.EnterNextState(GameStateEnum.Start);
			else
				UIManager.Instance.ShowPage<UIGameSubscription>();
		});

		this.resetBtn = transform.Find ("Button_Reset").GetComponent<Button> ();
		this.resetBtn.onClick.AddListener (() => {
			this.resetBtn.PlayAudio();
			// A challenge run only clears its saved "HaveChallenge" flag. A normal run first saves
			// any new best score or highest number to prefs and uploads it to the leaderboard,
			// then clears "HaveGame". Both paths close the pause page and show the "Again"
			// interstitial.
			if(Singletion<GameManager>.Instance.gameType==GameType.Challenge)
			{
				Singleton<GamePlayerPrefsManager>.Instance.SaveData("HaveChallenge",0);
				UIManager.Instance.ClosePage<UIGamePause>();
				Singletion<GameManager>.Instance.ShowInterstitial("Again");
			}
			else
			{
				// Only strictly higher values are stored, so a tie leaves both the prefs and the
				// leaderboard untouched.
				if(Singletion<GameManager>.Instance.curScore>GameData.MaxGameScore)
				{
					GameData.MaxGameScore=Singletion<GameManager>.Instance.curScore;
					Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerScore", GameData.MaxGameScore);
					PlatformUtil.Instance().OnUploadGameCenter("torvedor_mergeplus_highscore",GameData.MaxGameScore);
				}
				if(Singletion<GameManager>.Instance.curMaxNumber>GameData.MaxNumber)
				{
					GameData.MaxNumber=Singletion<GameManager>.Instance.curMaxNumber;
					Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerMaxNumber",GameData.MaxNumber);
					PlatformUtil.Instance().OnUploadGameCenter("torvedor_mergeplus_highnumber",GameData.MaxNumber);
				}
				Singleton<GamePlayerPrefsManager>.Instance.SaveData("HaveGame",0);
				UIManager.Instance.ClosePage<UIGamePause>();
				Singletion<GameManager>.Instance.ShowInterstitial("Again");
			}
		});

		this.removeAdsBtn = this.transform.Find ("Button_NoAds").GetComponent<Button>();
		removeAdsBtn.onClick.AddListener (() => {

			removeAdsBtn.PlayAudio();
			// Same purchase call as the buy button on UIGameNotAds, and also skipped in debug.
			if(GameLogic.isDebug)
				return;
			PlatformUtil.Instance().OnBuyGoogs("mp_removeads",double.Parse("3.99", System.Globalization.CultureInfo.InvariantCulture),0);
		});
		lrtbMergins = transform.Find ("LRTBMarginsPosition").GetComponent<LRTBMarginsPosition> ();
	}

	#region 初始化
	
	protected override void Start()
	{
		base.Start();
		tokenText.text = GameData.GameToken.ToString();
		curScoreText.text = Singletion<GameManager>.Instance.curScore.ToString();
		maxScoreText.text = string.Format ("BEST:{0}",GameData.MaxGameScore.ToString());

		// No native ad in debug or for subscribers; the same check guards Hide, OnEmerge and
		// OnMask.
		if (GameLogic.isDebug||Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("Subscribe") != 0) {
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
	/// <summary>
	/// Each frame, steps GameManager.curToken toward GameData.GameToken by GameManager.interval
	/// until they match, then clears isUpdateToken. When the remaining gap is smaller than the
	/// step, interval is cut to the gap so the last step lands exactly. With GameToken 100,
	/// curToken 90 and interval 4, the display reads 94 and 98, then interval becomes 2 and it
	/// reads 100.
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
			// While the counter moves, it is shown floored to a whole number.
			tokenText.text = Mathf.FloorToInt(Singletion<GameManager>.Instance.curToken).ToString();
		}
	}
	#endregion
}
