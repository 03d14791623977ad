/*
 * Reports game flow to analytics: game start and end, pause, unpause, restart and shop open and
 * close. Game length is measured in saved seconds played between start and end. Shop visits are
 * timed with unscaled time, so a changed time scale does not alter the duration.
 */
using Firebase.Analytics;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Analytics {
    public class FlowEvents {
        private double _gameStartTime;
        private float _openShopTime;

        public FlowEvents() {
            D.InvokeWhenInitialized(Subscribe);
        }

        private void Subscribe() {
            D.gameEvents.gameStarted += () => {
                SendEvent("flow_game_started");
                // Recorded after the start event is sent. Until the first start this value is 0,
                // so an end before any start reports total seconds played as the duration.
                _gameStartTime = D.saveState.secondsPlayed;
            };
            D.gameEvents.gameEnded += () => {
                double duration = D.saveState.secondsPlayed - _gameStartTime;
                SendEvent("flow_game_ended", new Parameter("duration", duration));
            };
            D.gameEvents.gamePaused += () => SendEvent("flow_game_paused");
            D.gameEvents.gameUnpaused += () => SendEvent("flow_game_unpaused");
            D.gameEvents.pressedRestartButton += () => SendEvent("flow_restart_pressed");
            D.gameEvents.openedShop += () => {
                // Time.unscaledTime ignores Time.timeScale, so the measured visit length holds
                // even while the game is paused.
                _openShopTime = Time.unscaledTime;
                SendEvent("flow_opened_shop");
            };
            D.gameEvents.closedShop += () => {
                float duration = Time.unscaledTime - _openShopTime;
                SendEvent("flow_closed_shop", new Parameter("duration", duration));
            };
        }

        private static void SendEvent(string eventName, params Parameter[] parameters) {
            AnalyticsWrapper.LogEvent(eventName, parameters);
        }
    }
}
