/*
 * Keeps the player's remaining life count in step with the game events: it starts at the start
 * value, goes up or down as lives are gained or lost, and resets on every game scene load. Each
 * change raises changedLivesLeft, and a drop from one life to zero also raises the all-lives-lost
 * game event.
 */
using System;
using Beldaria.DebugTools;
using Beldaria.Utility;
using ProjectSwing;
using ProjectSwing.Player;

namespace GameEvents
{
    #region main class

    public class LivesTracker
    {
        #region constants
        
        private const int PLAYER_START_LIVES = 1;
        #endregion


        #region constructor

        public LivesTracker()
        {
            // Set here as well as on scene load, so the count is valid before the first scene load
            // event arrives.
            livesLeft = startLives;
            
            // reset lives after going back to main menu
            D.gameEvents.loadedGameScene += OnLoadedGameScene;

            D.gameEvents.playerLostALife   += OnPlayerLostALife;
            D.gameEvents.playerGainedALife += OnPlayerGainedALife;
        }
        #endregion


        #region properties

        public int livesLeft { get; private set; }

        // The ManyLives debug setting gives 1000 lives, at the start and at every game scene load.
        private static int startLives => DebugSettings.IsEnabled(DebugSetting.ManyLives) ? 1000 : PLAYER_START_LIVES;
        #endregion


        #region event handlers

        private void OnPlayerGainedALife()
        {
            livesLeft++;
            changedLivesLeft.SafeInvoke();
        }

        private void OnLoadedGameScene()
        {
            livesLeft = startLives;
            changedLivesLeft.SafeInvoke();
        }

        private void OnPlayerLostALife(DeathSource deathSource)
        {
            // Losing a life at zero changes nothing and raises no events.
            if (livesLeft == 0) return;
            
            livesLeft--;

            // Reached once each time the count drops from one to zero; all-lives-lost listeners
            // run before changedLivesLeft is raised below.
            if (livesLeft == 0)
            {
                D.gameEvents.InvokePlayerLostAllLives();
            }

            changedLivesLeft.SafeInvoke();
        }
        #endregion


        #region events

        public event Action changedLivesLeft;
        #endregion
    }
    #endregion
}
