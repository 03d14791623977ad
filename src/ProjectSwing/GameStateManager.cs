/*
 * Holds the round state: NotStarted until the first player input, Playing, Paused on request or on
 * focus loss, and Over once all lives are lost; aboutToStartNewRound returns it to NotStarted.
 * Physics stepping stays off until the first input, and a time-manager updater with time scale 0
 * is active while NotStarted or Paused and switched off while Playing or Over. Ending the game
 * raises gameEnded and then stores the highscore from RoundProgressTracker.
 */
using System;
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using ProjectSwing.SceneSwitching;
using ProjectSwing.TimeScaleManagement;
using UnityEngine;

namespace ProjectSwing
{
    #region main class

    public class GameStateManager : DependentMonoBehaviour
    {
        #region enums

        public enum GameState
        {
            NotStarted,
            Paused,
            Playing,
            Over,
        }
        #endregion


        #region fields

        private PlayerInput _playerInput;

        private TimeManager.TimeUpdater _timeUpdater;
        #endregion


        #region properties

        public GameState currentState { get; private set; }
        #endregion


        #region MonoBehaviour functions

        protected override void NormalAwake()
        {
            // Time and physics are frozen from the start; StartGameIfNotStarted turns automatic
            // physics simulation back on.
            Time.timeScale = 0;
            Physics2D.autoSimulation = false;
        }

        protected override void DelayedAwake()
        {
            // The updater must exist before ResetGame runs, because ResetGame sets its time scale.
            _timeUpdater = D.timeManager.AddUpdater(TimeManager.PAUSED_TIME_PRIORITY);

            ResetGame();

            D.gameEvents.playerInputHappened += StartGameIfNotStarted;
            D.gameEvents.playerLostAllLives += EndGame;
            D.gameEvents.aboutToStartNewRound      += ResetGame;
        }

        private void ResetGame()
        {
            _timeUpdater.timeScale = 0f;
            currentState = GameState.NotStarted;
        }

        private void EndGame()
        {
            currentState = GameState.Over;
            D.gameEvents.InvokeGameEnded();
            
            // save new highscore or keep the current one
            D.saveState.highscore = Math.Max(D.saveState.highscore, D.roundProgressTracker.score);
        }

        public void UnpauseGame()
        {
            // Pause and unpause only switch between Playing and Paused; calls in any other state
            // do nothing.
            if (currentState != GameState.Paused) return;

            currentState = GameState.Playing;
            D.gameEvents.InvokeGameUnpaused();
        }

        public void PauseGame()
        {
            if (currentState != GameState.Playing) return;

            currentState = GameState.Paused;
            D.gameEvents.InvokeGamePaused();
        }

        private void StartGameIfNotStarted()
        {
            if (currentState != GameState.NotStarted) return;

            Physics2D.autoSimulation = true;

            currentState = GameState.Playing;
            D.gameEvents.InvokeGameStarted();
        }

        protected override void DelayedUpdate()
        {
            // The updater is set every frame, so a state change takes effect on the next update.
            if (currentState == GameState.Playing || currentState == GameState.Over)
            {
                _timeUpdater.isActive = false;
            }
            else
            {
                _timeUpdater.isActive = true;
                _timeUpdater.timeScale = 0f;
            }
        }
        
        protected override void OnDestroyedAfterAwake()
        {
            // Removes the updater added in DelayedAwake so the time manager no longer holds it.
            D.timeManager.RemoveUpdater(_timeUpdater);
        }

        // pause on focus change outside the editor
        private void OnApplicationFocus(bool hasFocus)
        {
            // The parameter is true when focus is gained, so the game pauses when focus is lost.
            // PauseGame only acts while in the Playing state.
            if (!hasFocus && !Application.isEditor) PauseGame();
        }
        #endregion
    }
    #endregion
}
