/*
 * Boots the game from a Unity component: Start loads static data, prefabs and sprites, initialises
 * saved prefs and the SDK, seeds or repairs the saved player profile, loads game data and sound,
 * expires a lapsed subscription and then enters the first game state. After that the component
 * relays Update, FixedUpdate and LateUpdate to the state and entity managers, and passes app pause
 * events to the state manager after skipping the first one.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLogic:MonoBehaviour
{
	/// <summary>
	/// GameStateManager resets this to None after each resume, so a value of SDK suppresses only
	/// the next resume interstitial.
	/// </summary>
	public static FromType fromType=FromType.None;
    public static bool isDebug=false;

	/// <summary>
	/// Static, so the first pause event is skipped once per process rather than once per component.
	/// </summary>
	private static int isStart=0;
	private bool isLoading=false;
	private float loadingValue = 0;


	void Start()
	{
        Application.targetFrameRate=60;

		GameStaticDataManager.LoadData();
        GamePoolManager.LoadAllPrefabs();
        DynamicUISpriteManager.Instance.LoadSprite();

		Singleton<GamePlayerPrefsManager>.Instance.Init();
		Singleton<GameSdkManager>.Instance.Init();
        // When the saved FirstLogin flag is 1, this seeds a fresh profile and sets the flag to 0,
        // so it does not run again.
        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("FirstLogin")==1)
        {
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerID",GetPlayerID());
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("FirstLogin",0);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerCode",SystemInfo.deviceUniqueIdentifier);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken",GameStaticData.GiveToken);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("GiveToken",1);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerLevel",1);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerExp",0);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerMaxNumber",5);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerSkin",GameStaticData.NormalSkin);
            Singleton<GamePlayerPrefsManager>.Instance.SaveSkinData(new List<int>(){GameStaticData.NormalSkin});
        }
        // Grants the starting tokens once to saves whose GiveToken flag is still 0, then marks the
        // grant as done.
        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("GiveToken")==0)
        {
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken",GameStaticData.GiveToken);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("GiveToken",1);
        }
        // These two checks repair an empty skin list or an empty player ID, independent of the
        // first-login branch.
        if (Singleton<GamePlayerPrefsManager>.Instance.GetSkinsData().Count==0)
        {
            Singleton<GamePlayerPrefsManager>.Instance.SaveSkinData(new List<int>(){GameStaticData.NormalSkin});
        }
        if (Singleton<GamePlayerPrefsManager>.Instance.GetStringData("PlayerID")==string.Empty)
        {
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerID",GetPlayerID());
        }

		Singletion<GameManager>.Instance.GetGameData();
		Singleton<SoundManage>.Instance.Init();
        DetectionSubscribe();
		// InitLoad runs last so that the state machine starts only after the data, prefs and
		// managers above are ready.
		InitLoad();
	}
	
	
	void Update()
	{
		GameStateManager.Instance.Update();
        Singletion<GameEntityManager>.Instance.Update();
    }
    void FixedUpdate()
    {
        Singletion<GameEntityManager>.Instance.FixedUpdate();
    }
	void LateUpdate()
	{
        Singletion<GameEntityManager>.Instance.LateUpdate();
    }
	
	private void InitLoad()
	{
		GameStateManager.Instance.Init();
        if (!isDebug)
        {
            PlatformUtil.Instance().OnTDLevel(GameData.Level);
            PlatformUtil.Instance().OnUploadGameCenter("torvedor_mergeplus_highscore",GameData.MaxGameScore);
            PlatformUtil.Instance().OnUploadGameCenter("torvedor_mergeplus_highnumber",GameData.MaxNumber);
            // The banner appears 120 seconds after load only when neither NotAds nor Subscribe is
            // set; otherwise any banner is closed at once.
            if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("NotAds")==0&&Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe")==0)
            {
                TimeReckon _bannerDelay=Singletion<TimeReckonManager>.Instance.CreateTimeReckon("BannerDelay",gameObject);
                _bannerDelay.StartTimerForSecond(120,()=>{
                    PlatformUtil.Instance().OnShowAdBanner();
                });
            }
            else
            {
                PlatformUtil.Instance().OnCloseAdBanner();
            }
        }
		isLoading=false;
	}

	public void OnApplicationPause(bool pauseStatus){
		// The first pause event is swallowed and never reaches the state manager, so its resume-ad
		// logic does not run for it.
		if (isStart==0)
		{
			isStart=1;
			return;
		}
		GameStateManager.Instance.OnApplicationPause (pauseStatus);
	}

	private void DetectionSubscribe(){
		string _lastTime=Singleton<GamePlayerPrefsManager>.Instance.GetStringData ("SubscribeDate");
		System.DateTime _dateTime=System.DateTime.Now;
		if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("Subscribe")==0)
		{
			return;
		}
		System.DateTime _lastDate=System.Convert.ToDateTime (_lastTime);
		// Stored date minus today in whole days: a date saved as yesterday gives -1 and clears the
		// subscription, while today or later keeps it.
		int _day = (_lastDate.Date - _dateTime.Date).Days;
		if (_day < 0) {
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("SubscribeDate", string.Empty);
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("Subscribe", 0);
		} else {
			return;
		}
	}

	private string GetPlayerID (){
		// The value is treated as milliseconds: for 1400000123456, ms becomes 123456 and seconds
		// becomes 123, then three digits picked at random from the full original string are
		// appended.
		long ms = TimeTool.ConvertDateTimeToInt (System.DateTime.Now);
		string msStr = ms.ToString ();
		ms -= 1400000000000L;
		int seconds = (int)(ms / 1000);
		string randomStr = string.Empty;
		for (int i = 0; i < 3; i++) {
			randomStr += msStr.Substring (RandomTool.RandomRange (0, msStr.Length), 1);
		}
		return seconds + randomStr;
	}
}
