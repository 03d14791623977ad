/*
 * Adds unscaled frame time to the saved total and to a per-round counter while the game is
 * Playing; the counter resets on each game scene load.
 */
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing.GameEvents
{
    #region main class

    public class TimePlayedTracker : DependentMonoBehaviour
    {
        #region properties

        public float timePlayedThisRound { get; private set; }
        #endregion


        #region MonoBehaviour functions

        protected override void DelayedAwake()
        {
            D.gameEvents.loadedGameScene += () => { timePlayedThisRound = 0f; };
        }

        protected override void DelayedUpdate()
        {
            if (D.gameState.currentState == GameStateManager.GameState.Playing)
            {
                // Unscaled delta keeps counting even though GameStateManager sets Time.timeScale
                // to 0 at startup.
                D.saveState.secondsPlayed += Time.unscaledDeltaTime;
                timePlayedThisRound += Time.unscaledDeltaTime;
            }
        }
        #endregion
    }
    #endregion
}
