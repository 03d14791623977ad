/*
 * Logs a parameterless enemy_death analytics event for each enemy death, subscribing in the
 * callback given to D.InvokeWhenInitialized.
 */
using Firebase.Analytics;
using Beldaria.Utility;

namespace ProjectSwing.Analytics {
    public class EnemyEvents {
        public EnemyEvents() {
            D.InvokeWhenInitialized(Subscribe);
        }

        private void Subscribe() {
            D.gameEvents.enemyDeath += () => SendEvent("enemy_death");
        }

        private void SendEvent(string eventName) {
            AnalyticsWrapper.LogEvent(eventName);
        }
    }
}
