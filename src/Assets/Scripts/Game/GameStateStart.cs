/*
 * Runs when the game returns to its start screen. It first applies date-based resets stored in
 * player prefs: weekly challenge counters, daily lottery, debris and task resets, and subscription
 * token grants. It then builds the scene and picks pages. A first-time player sees only the
 * tutorial. Otherwise the start page opens, the challenge page may open and resume a saved
 * challenge run, and on the first pass the daily reward page and a server mail fetch follow.
 */
using UnityEngine;

public class GameStateStart : BaseGameState
{
    /// <summary>
    /// Zero until the daily reward check and mail fetch have run once for this instance.
    /// </summary>
    private int isFirst=0;
    /// <summary>
    /// Zero until the challenge page has opened once automatically for this instance.
    /// </summary>
    private int isChallengeFirst=0;
    public GameStateStart()
    {
        state = GameStateEnum.Start;
    }

    public override void EnterState()
    {
        // These resets run before the page logic, so a task list redrawn by DetectionSignIn is
        // already stored with every task at 0 when the challenge check reads it.
        DetectionWeekInfo();
        DetectionSignIn();
        DetectionSubscribeGive ();

        Singletion<GameEntityManager>.Instance.InitScene();
        // A GameCourse of 0 shows only the tutorial page and skips the start, challenge, daily
        // reward and mail steps.
        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("GameCourse")==0)
        {
            UIManager.Instance.ShowPage<UIGameTeach>();
            return;
        }
        UIManager.Instance.ShowPage<UIGameStart>();

		bool isChallenge = false;
		// True when any current challenge task still has a stored value of 0.
		foreach (int item in GameData.ChallengeTask) {
			if (Singleton<GamePlayerPrefsManager>.Instance.GetTaskData (item.ToString())==0) {
				isChallenge = true;
				break;
			}
		}
		// In challenge mode the page opens every time; otherwise it opens only on this instance's
		// first pass while such a task remains.
		if ((Singletion<GameManager>.Instance.gameType==GameType.Challenge) || (isChallengeFirst==0 && isChallenge)) {
			isChallengeFirst++;
			UIManager.Instance.ShowPage<UIGameChallenge> ();
			// A HaveChallenge of 1 resumes the saved challenge straight into Run and returns
			// before the once-only block, leaving isFirst at 0 so that block runs on a later
			// entry.
			if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("HaveChallenge") == 1) {
				Singletion<GameManager>.Instance.gameType = GameType.Challenge;
				Singletion<GameManager>.Instance.challengeIndex=Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("ChallengeIndex");
				GameStateManager.Instance.EnterNextState (GameStateEnum.Run);
				return;
			}
		}
		if (isFirst==0) {
			DetectionSignIn_Continuous ();
            GetMail();
			isFirst++;
		}
    }


    /// <summary>
    /// Daily reset: on a first launch or a later calendar day it stores today, sets the lottery
    /// count to -1 and the debris count to 0, and draws new challenge tasks. Both dates are
    /// midnights, so 23:59 to 00:01 counts as one day. On the same day it draws tasks only if none
    /// are loaded.
    /// </summary>
    private void DetectionSignIn()
    {
        string _timeStr=Singleton<GamePlayerPrefsManager>.Instance.GetSignInTime();
        System.DateTime _nowDate=System.DateTime.Now.Date;
        if (_timeStr==string.Empty)
        {
            Singleton<GamePlayerPrefsManager>.Instance.SaveSignInTime(_nowDate.ToString());
            Singletion<GameManager>.Instance.lotteryCount=-1;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("LotteryCount",Singletion<GameManager>.Instance.lotteryCount);
            Singletion<GameManager>.Instance.getDebrisCount=0;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("GetDebrisCount",Singletion<GameManager>.Instance.getDebrisCount);
            SetNewChallengeTask();
        }
        else
        {
            System.DateTime _oldDate=System.Convert.ToDateTime(_timeStr);
            int _gap= (_nowDate-_oldDate).Days;
            if (_gap>=1)
            {
                Singleton<GamePlayerPrefsManager>.Instance.SaveSignInTime(_nowDate.ToString());
                Singletion<GameManager>.Instance.lotteryCount=-1;
                Singleton<GamePlayerPrefsManager>.Instance.SaveData("LotteryCount",Singletion<GameManager>.Instance.lotteryCount);
                Singletion<GameManager>.Instance.getDebrisCount=0;
                Singleton<GamePlayerPrefsManager>.Instance.SaveData("GetDebrisCount",Singletion<GameManager>.Instance.getDebrisCount);
                SetNewChallengeTask();
            }
            else
            {
                if (GameData.ChallengeTask==null || GameData.ChallengeTask.Count<=0){
                    SetNewChallengeTask();
                }
                return;
            }
        }
    }
    private void DetectionLottery()
    {
        if (Singletion<GameManager>.Instance.lotteryCount>-1)
        {
            return;
        }
        Singletion<GameManager>.Instance.lotteryCount=0;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("LotteryCount",Singletion<GameManager>.Instance.lotteryCount);
        UIManager.Instance.ShowPage<UIGameLottery>();
    }
    private void DetectionSignIn_Gap()
    {
        string _timeSing=string.Empty;
        int _signDay=0;
        Singleton<GamePlayerPrefsManager>.Instance.GetSignInData(out _timeSing,out _signDay);
        System.DateTime _nowDate=System.DateTime.Now.Date;
        
        if (_timeSing==string.Empty)
        {
            _signDay=1;
        }else
        {
            System.DateTime _oldDate=System.Convert.ToDateTime(_timeSing);
            System.TimeSpan _timeSpan=_nowDate-_oldDate;
            double _totalDay = _timeSpan.TotalDays;
            if (_totalDay >= 1 )
            {
                _signDay++;
            } else
            {
                return;
            }
        }
        UIManager.Instance.ShowPage<UIGameDailyReward>(_signDay);
    }
    /// <summary>
    /// Clears DailyReward and DailyDoubleReward and shows the daily reward page when no sign-in
    /// date is stored or at least one whole day has passed. Nothing is shown on the same day or
    /// when the stored date is in the future. The page gets the stored day count unchanged.
    /// </summary>
    private void DetectionSignIn_Continuous(){
        string _timeSing=string.Empty;
        int _signDay=0;
        Singleton<GamePlayerPrefsManager>.Instance.GetSignInData(out _timeSing,out _signDay);
        System.DateTime _nowDate=System.DateTime.Now.Date;
        bool _isWeek=false;
        if (_timeSing==string.Empty)
        {
            _isWeek=true;
        }else
        {
            System.DateTime _oldDate=System.Convert.ToDateTime(_timeSing);
            System.TimeSpan _timeSpan=_nowDate-_oldDate;
            int _totalDay=_timeSpan.Days;;
            if (_totalDay > 1)
            {
                _isWeek=true;
            }
            else if (_totalDay == 1)
            {
                _isWeek=true;
            }
            else
            {
                _isWeek=false;
            }
        }
        if (!_isWeek)
        {
            return;
        }

        Singleton<GamePlayerPrefsManager>.Instance.SaveData("DailyReward",0);
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("DailyDoubleReward",0);
        UIManager.Instance.ShowPage<UIGameDailyReward>(_signDay);
    }

    /// <summary>
    /// Resets weekly challenge progress when no Monday is stored, or when the stored date is not
    /// today and WeekTimeTool reports a different week from today.
    /// </summary>
    private void DetectionWeekInfo(){
        string _timeStr=Singleton<GamePlayerPrefsManager>.Instance.GetStringData("SignInMonday");
        System.DateTime _nowDate=System.DateTime.Now.Date;
        if (_timeStr==string.Empty)
        {
            SetWeekChallengeInfo();
            return;
        }

        System.DateTime _oldDate=System.Convert.ToDateTime(_timeStr);
        System.TimeSpan _timeSpan=_nowDate-_oldDate;
        int _totalDay=_timeSpan.Days;

        if (_totalDay==0)
        {
            return;
        }
        if (WeekTimeTool.DetectionSameWeek(_oldDate,_nowDate))
        {
            return;
        }
        SetWeekChallengeInfo();
    }

    /// <summary>
    /// Stores this week's Monday as the new reference and zeroes the success count and the three
    /// reward-claim flags.
    /// </summary>
    private void SetWeekChallengeInfo(){
        System.DateTime monday = WeekTimeTool.GetMondayDate();
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("SignInMonday", monday.ToString());
        GameData.ChallengeSuccessCount = 0;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeSuccessCount", GameData.ChallengeSuccessCount);
        Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeReceiveReward1", 0);
        Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeReceiveReward2", 0);
        Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeReceiveReward3", 0);
    }

    /// <summary>
    /// Draws and saves a new task set, sets each task's value to 0, and clears HaveChallenge so no
    /// challenge run is resumed.
    /// </summary>
    private void SetNewChallengeTask(){
        GameData.ChallengeTask=Singletion<GameManager>.Instance.GetRandomChallengeTask();
        Singleton<GamePlayerPrefsManager>.Instance.SaveChallengeTask(GameData.ChallengeTask);
        foreach (int item in GameData.ChallengeTask) {
            Singleton<GamePlayerPrefsManager>.Instance.SaveTasksData(item.ToString(),0);
        }
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("HaveChallenge",0);
    }
    
    /// <summary>
    /// For a subscriber, grants 50 tokens per whole day since the last grant and moves that date to
    /// today, so a grant three days ago adds 150. The balance from before the grant goes to
    /// SetCurToken.
    /// </summary>
    private void DetectionSubscribeGive(){
        if (Singleton <GamePlayerPrefsManager>.Instance.GetIntData("Subscribe")==0)
        {
            return;
        }

        string _lastGiveTime=Singleton<GamePlayerPrefsManager>.Instance.GetStringData("SubscribeGive");
        System.DateTime _nowDate=System.DateTime.Now.Date;
        System.DateTime _lastGiveDate=System.Convert.ToDateTime(_lastGiveTime);
        System.TimeSpan _timeSpan = _nowDate - _lastGiveDate;
        int _day = _timeSpan.Days;
        // A same-day or future grant date adds nothing and keeps the stored date.
        if (_day <= 0)
        {
            return;
        }
        int _curToken = GameData.GameToken;
        GameData.GameToken += _day * 50;
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerToken", GameData.GameToken);
        Singleton<GamePlayerPrefsManager>.Instance.SaveData("SubscribeGive", _nowDate.ToString());
        Singletion<GameManager>.Instance.SetCurToken(_curToken);
        
    }

    /// <summary>
    /// Posts the player ID to the server's center.getReward command. The callback runs later. Only
    /// a successful response with a non-null ResponseItem.Parames replaces mailList, which is
    /// rebuilt from the entries of Parames[0]. A failed request leaves mailList as it was.
    /// </summary>
    public void GetMail()
    {
        WWWForm form = new WWWForm();
        form.AddField("identity", GameData.ID);
        DDOLSingleton<HttpTaskHelper>.Instance.Http(GameStaticData.ServerUrl + "?cmd=center.getReward", form, delegate (bool _success, WWW www) 
        {
            if (_success) {
                LitJson.JsonData _jc = LitJson.JsonMapper.ToObject(www.text);
                if (_jc["ResponseItem"]["Parames"] != null){
                    Singletion<GameManager>.Instance.mailList.Clear();
                    for (int i = 0; i < _jc["ResponseItem"]["Parames"][0].Count; i++)
                    {
                        MailInfo _info = new MailInfo();
                        _info.id = int.Parse(_jc["ResponseItem"]["Parames"][0][i]["ID"].ToString());
                        _info.des = _jc["ResponseItem"]["Parames"][0][i]["RewardName"].ToString();
                        _info.rewardCount = int.Parse(_jc["ResponseItem"]["Parames"][0][i]["RewardContent"].ToString());
                        Singletion<GameManager>.Instance.mailList.Add(_info);
                    }        
                }
            }
        });
    }

}
