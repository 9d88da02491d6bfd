/*
 * A game state subclass whose constructor only sets its inherited state value.
 */
using UnityEngine;

public class GameStatePause : BaseGameState
{
    public GameStatePause()
    {
        state = GameStateEnum.Over;
    }

}
