/*
 * Pops up the new-record banner: it plays the level-up sound and shows GameData.MaxGameScore, then
 * runs the "Enable" animation, waits DelayTimes seconds, runs "Disable", and finally moves the
 * game to the Over state and closes itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIGameNewRecord : BaseUIPage {
	/// <summary>
	/// Seconds the banner stays up between the end of the Enable animation and the start of
	/// Disable.
	/// </summary>
	public const float DelayTimes =  3f;
	public UIGameNewRecord() : base(UIPageType.PopUp,UIPageMode.NeedBack, UIPageCollider.None) {
	}
	protected override string PrefabPathName()
	{
		return "Prefabs/UI/UIGameNewRecord";
	}

	public Text scorelText;
	
	protected override void Awake()
	{
		base.Awake();
		scorelText = transform.Find ("Text/Text_Score").GetComponent<Text> ();

	}
	
	protected override void Start()
	{
		base.Start();
		Singleton<SoundManage>.Instance.PlayMusic(SoundManage.LevelUp);
		scorelText.text=GameData.MaxGameScore.ToString();

	
		RunAnimation(gameobject, "Enable", () =>
		             {
			TimeReckon timeReckon = Singletion<TimeReckonManager>.Instance.CreateTimeReckon(gameobject);
			timeReckon.StartTimerForSecond(DelayTimes,()=>
			                               {
				RunAnimation(gameobject, "Disable", () =>
				             {
					// Over is entered only inside the last animation callback, so the state change
					// waits for the whole Enable, delay and Disable chain.
					GameStateManager.Instance.EnterNextState(GameStateEnum.Over);
					UIManager.Instance.ClosePage<UIGameNewRecord>();
				});
			});
		});
	}
}
