/*
 * Holds the game's three states in a lazily created singleton, keyed by the integer value of
 * GameStateEnum. Init must run before Update, EnterNextState or gameState, and it enters the Start
 * state. Each switch calls ExitState on the old state, records it as LastGameState, then calls
 * EnterState on the new one. Pause events go to the current state, and on resume an interstitial
 * ad may be shown.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for all states: each hook does nothing unless overridden, and subclasses set state in their
/// constructor.
/// </summary>
public class BaseGameState
{
    public GameStateEnum state;
    public virtual void EnterState()
    {

    }
    public virtual void UpdateState()
    {

    }
    public virtual void ExitState()
    {

    }
    public void EnterNextState(GameStateEnum _nextState)
    {
    }
    public virtual void OnApplicationPause(bool pauseStatus)
    {
    }
}

public class GameStateManager
{
    private GameStateManager()
    {
    }
    private static GameStateManager instance;
    public static GameStateManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameStateManager();
            }
            return instance;
        }
    }

    #region state

    private Dictionary<int, BaseGameState> stateDic;
    private BaseGameState curGameState;
    public BaseGameState LastGameState { get; private set; }

    public GameStateEnum gameState
    { 
        get { return curGameState.state; } 
    }

    #endregion

    #region method

    public void Init()
    {
        stateDic = new Dictionary<int, BaseGameState>();
        stateDic.Add((int)GameStateEnum.Start, new GameStateStart());
        stateDic.Add((int)GameStateEnum.Run, new GameStateRun());
        stateDic.Add((int)GameStateEnum.Over, new GameStateOver());
        
        curGameState = stateDic[(int)GameStateEnum.Start];
        curGameState.EnterState();
    }

    public void Update()
    {
        if (curGameState != null)
        {
            curGameState.UpdateState();
        }
    }

    public void EnterNextState(GameStateEnum _nextState)
    {
        // Values with no registered state are ignored, and asking for the current state exits and
        // re-enters it.
        if (!stateDic.ContainsKey((int)_nextState))
        {
            return;
        }
        curGameState.ExitState();
        LastGameState = curGameState;
        curGameState = stateDic[(int)_nextState];
        curGameState.EnterState();
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (curGameState!=null)
        {
            curGameState.OnApplicationPause(pauseStatus);
        }
        if (!pauseStatus)
        {
            // No ad is shown in debug, after an SDK-caused pause, when under 300 seconds have
            // passed since the last ad (for example 240 s), when NotAds is 1 or when Subscribe is
            // nonzero; fromType is reset either way.
            if (GameLogic.isDebug||GameLogic.fromType==FromType.SDK||(System.DateTime.Now-Singletion<GameManager>.Instance.lastInterstitialDate).TotalSeconds<300|| Singleton <GamePlayerPrefsManager>.Instance.GetIntData("NotAds") == 1 || Singleton<GamePlayerPrefsManager>.Instance.GetIntData("Subscribe") != 0)
            {
                GameLogic.fromType=FromType.None;
                return;
            }
            Singletion<GameManager>.Instance.lastInterstitialDate=System.DateTime.Now;
            PlatformUtil.Instance().OnShowAdInterstitial("AppPause");
            GameLogic.fromType=FromType.None;
        }
    }
    #endregion
}
