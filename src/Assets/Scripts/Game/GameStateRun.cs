/*
 * Sets up a play session when the Run state is entered: it resets GameManager's round flags,
 * prepares either a normal or a challenge game, then shows the UIGameRun page. Each setup either
 * starts fresh, writing its starting values to player prefs, or restores a saved game from the
 * same prefs keys. Per-frame updates only check the pause and finish flags and do nothing else.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStateRun : BaseGameState
{
    public GameStateRun()
    {
        state = GameStateEnum.Run;
    }

    public override void EnterState()
    {
        // Sends a fixed analytics event name, skipped when in debug mode.
        if (!GameLogic.isDebug)
        {
            PlatformUtil.Instance().OnTDEvent ("开始游戏");
        }
        Singletion<GameManager>.Instance.isFinish=false;
        Singletion<GameManager>.Instance.isRun=true;
        Singletion<GameManager>.Instance.isDrag=false;
        Singletion<GameManager>.Instance.isCourse=false;
        // Any other gameType runs neither setup but still shows the game page.
        if (Singletion<GameManager>.Instance.gameType==GameType.Normal)
        {
            NormalInit ();
        }
		else if (Singletion<GameManager>.Instance.gameType==GameType.Challenge)
		{
			ChallengeInit ();
        }
        UIManager.Instance.ShowPage<UIGameRun>();


    }
	private void ChallengeInit(){
		// Target and condition come from the challenge data for the current challengeIndex, in
		// both the fresh and the restored case.
		ChallengeData _dadaBase = GameStaticDataManager.GetChallengeDataBaseIndex (Singletion<GameManager>.Instance.challengeIndex);
		Singletion<GameManager>.Instance.challengeTarget=_dadaBase.BoxValue;
		Singletion<GameManager>.Instance.challengeCondition=_dadaBase.BoxNum;
		// A HaveChallenge value of 0 means no challenge is in progress. The game starts with one
		// revive, score 0, max number 5, and step and fill count both equal to OperationUp, and
		// these are saved under the Challenge keys. This method never sets HaveChallenge itself.
		if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("HaveChallenge") == 0) {
			Singletion<GameManager>.Instance.ReviveCount = 1;
			Singletion<GameManager>.Instance.curScore = 0;
			Singletion<GameManager>.Instance.curMaxNumber = 5;
			Singletion<GameManager>.Instance.challengeReachCount=0;
			Singletion<GameManager>.Instance.challengeStep = _dadaBase.OperationUp;
			Singletion<GameManager>.Instance.challengeFillCount = _dadaBase.OperationUp;
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeReviveCount", Singletion<GameManager>.Instance.ReviveCount);
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeIndex", Singletion<GameManager>.Instance.challengeIndex);
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeScore", Singletion<GameManager>.Instance.curScore);
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeMaxNumber", Singletion<GameManager>.Instance.curMaxNumber);
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeStep", Singletion<GameManager>.Instance.challengeStep);
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeFillCount", Singletion<GameManager>.Instance.challengeFillCount);
			Singleton<GamePlayerPrefsManager>.Instance.SaveData ("ChallengeReachCount", Singletion<GameManager>.Instance.challengeReachCount);
		} else {
			Singletion<GameManager>.Instance.ReviveCount=Singleton<GamePlayerPrefsManager>.Instance.GetIntData ("ChallengeReviveCount");
            Singletion<GameManager>.Instance.curScore=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeScore");
            Singletion<GameManager>.Instance.curMaxNumber=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeMaxNumber");
			Singletion<GameManager>.Instance.challengeStep=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeStep");
			Singletion<GameManager>.Instance.challengeReachCount=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeReachCount");
			Singletion<GameManager>.Instance.challengeFillCount=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("ChallengeFillCount");
		}
	}
    private void NormalInit()
    {
        // A saved GameCourse of 0 turns on the tutorial from step 1, which then forces a fresh
        // game below.
        if (Singleton<GamePlayerPrefsManager>.Instance.GetIntData("GameCourse")==0)
        {
            Singletion<GameManager>.Instance.isCourse=true;
            Singletion<GameManager>.Instance.CourseStep=1;
        }
        // Fresh game: HaveGame is saved as 0, the counts come from GameStaticData defaults, and
        // score, diamonds and max number are reset. GameCount goes up by one. A tutorial run
        // always lands here, even when a saved game exists.
        if(Singletion<GameManager>.Instance.isCourse || Singleton<GamePlayerPrefsManager>.Instance.GetIntData("HaveGame")==0)
        {
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("HaveGame",0);
            Singletion<GameManager>.Instance.ReviveCount=GameStaticData.ReviveCount;
            Singletion<GameManager>.Instance.FillCount=GameStaticData.FillCount;
            Singletion<GameManager>.Instance.curScore=0;
            Singletion<GameManager>.Instance.curMaxNumber=5;
            Singletion<GameManager>.Instance.rewardDiamond=0;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerRevive",Singletion<GameManager>.Instance.ReviveCount);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerFill",Singletion<GameManager>.Instance.FillCount);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("GameScore",Singletion<GameManager>.Instance.curScore);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("GameMaxNumber",Singletion<GameManager>.Instance.curMaxNumber);
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("RewardDiamond",Singletion<GameManager>.Instance.rewardDiamond);
            Singletion<GameManager>.Instance.isHaveDiamond=false;
            GameData.GameCount++;
            Singleton<GamePlayerPrefsManager>.Instance.SaveData("GameCount",GameData.GameCount);
        }
        else
        {
            // Restores the saved game from the keys written by the fresh branch; isHaveDiamond is
            // set only when saved diamond merge data exists.
            Singletion<GameManager>.Instance.ReviveCount=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerRevive");
            Singletion<GameManager>.Instance.FillCount=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("PlayerFill");
            Singletion<GameManager>.Instance.curScore=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("GameScore");
            Singletion<GameManager>.Instance.curMaxNumber=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("GameMaxNumber");
            Singletion<GameManager>.Instance.rewardDiamond=Singleton<GamePlayerPrefsManager>.Instance.GetIntData("RewardDiamond");
            List<DiamondMergeData> _list = Singleton<GamePlayerPrefsManager>.Instance.GetDiamondMergeData();
            if (_list.Count > 0) {
                Singletion<GameManager>.Instance.isHaveDiamond = true;
            }
        }
        // These run after either branch, so tool flags, merge progress and the diamond step target
        // are never restored from a save.
        Singletion<GameManager>.Instance.isHammer = false;
        Singletion<GameManager>.Instance.isRainbow = false;
        Singletion<GameManager>.Instance.mergeStep = 0;
        // diamondNeedStep is drawn anew on each entry, between the static minimum and maximum.
        Singletion<GameManager>.Instance.diamondNeedStep = RandomTool.RandomRange(GameStaticData.DiamondMinStep, GameStaticData.DiamondMaxStep);
    }
    public override void UpdateState()
    {
        // Both checks only return, so this state does no per-frame work.
        if (Singletion<GameManager>.Instance.isPause)
        {
            return;
        }


        if (Singletion<GameManager>.Instance.isFinish)
        {
            return;
        }
    }

    /// <summary>
    /// This is empty, so the manager's resume-ad logic is unaffected by this state.
    /// </summary>
    public override void OnApplicationPause(bool pauseStatus)
    {
    }
}
