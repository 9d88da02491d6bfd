/*
 * Ends a round: entering the state stops the run, then picks the result page. Challenge rounds go
 * straight to the challenge result page. Other rounds first check for a pending diamond reward.
 * They then compare the round's score and highest number with the stored bests, saving and
 * uploading each one that is beaten.
 */
using UnityEngine;

public class GameStateOver : BaseGameState
{
    public GameStateOver()
    {
        state = GameStateEnum.Over;
    }


    public override void EnterState()
    {
        Singletion<GameManager>.Instance.isFinish = true;
        Singletion<GameManager>.Instance.isRun=false;
        if (Singletion<GameManager>.Instance.gameType==GameType.Challenge)
        {
            UIManager.Instance.ShowPage<UIGameChallengeResult>();
		}
		else
		{
            // A positive diamond reward shows the more-gems page and returns, so the record checks
            // below are not reached on this entry.
            if (Singletion<GameManager>.Instance.rewardDiamond>0)
            {
                UIManager.Instance.ShowPage<UIGameMoreGems>();
                return;
            }
            bool _isScoreUp=false;
            if (Singletion<GameManager>.Instance.curScore>GameData.MaxGameScore)
			{
				GameData.MaxGameScore=Singletion<GameManager>.Instance.curScore;
				Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerScore",GameData.MaxGameScore);
                PlatformUtil.Instance().OnUploadGameCenter("torvedor_mergeplus_highscore",GameData.MaxGameScore);
                UIManager.Instance.ShowPage<UIGameNewRecord>();
                _isScoreUp=true;
            }
			// Checked apart from the score, so both records can be saved in one call.
			if (Singletion<GameManager>.Instance.curMaxNumber>GameData.MaxNumber)
			{
				GameData.MaxNumber=Singletion<GameManager>.Instance.curMaxNumber;
                Singleton<GamePlayerPrefsManager>.Instance.SaveData("PlayerMaxNumber",GameData.MaxNumber);
				PlatformUtil.Instance().OnUploadGameCenter("torvedor_mergeplus_highnumber",GameData.MaxNumber);
			}
            // A new score record has already shown the new-record page, so the result page is
            // skipped; a best of 500 and a score of 620 saves 620 and ends here.
            if (_isScoreUp)
            {
                return;
            }
            UIManager.Instance.ShowPage<UIGameResult>();
		}
        
        
    }



    public override void ExitState()
    {


    }

    private bool IsFirstScore(int _score)
    {
        if (GameData.MaxGameScore<_score&&Singletion<GameManager>.Instance.curScore>=_score)
        {
            return true;
        }
        return false;
    }
}
