/*
 * Chooses between the Play Games and no-op achievement back ends from the current login state and
 * forwards each call to the selected one. The choice is made first in the callback given to
 * D.InvokeWhenInitialized, and again on every login status change. Each mutating call notes
 * whether the achievement was already unlocked before forwarding. The wrapped callback then raises
 * the achievement-unlocked game event only when a successful call turns a locked achievement into
 * an unlocked one.
 */
using System;
using Beldaria.Utility;

namespace ProjectSwing.Achievements {
    /// <summary>
    /// Dynamically forwards achievement calls to the selected implementation
    /// at the time of the call, based on whether the player is logged into Google Play Games.
    /// </summary>
    public class DynamicAchievementsPlatform : IAchievementsPlatform {
        /// <summary>
        /// Remains null until the deferred callback in the constructor runs. Every forwarding
        /// method dereferences it, so calls must come after that first selection.
        /// </summary>
        private IAchievementsPlatform _selectedImplementation;

        public DynamicAchievementsPlatform() {
            D.InvokeWhenInitialized(() => {
                D.googleLoginService.loginStatusChanged += status => UpdateSelectedImplementation();
                UpdateSelectedImplementation();
            });
        }

        /// <summary>
        /// Creates a new back end object on each change. Neither implementation holds fields, so
        /// replacing one loses no state.
        /// </summary>
        private void UpdateSelectedImplementation() {
            if (D.googleLoginService.IsLoggedIn()) {
                _selectedImplementation = new GoogleAchievementsPlatform();
            } else {
                _selectedImplementation = new DoNothingAchievementsPlatform();
            }
        }

        public bool IsUnlocked(Achievement achievement) {
            return _selectedImplementation.IsUnlocked(achievement);
        }

        public void SetPercentageAtLeast(Achievement achievement, float percentage, Action<bool> callback = null) {
            // Captured before forwarding so that AchievementCallback can tell a fresh unlock from
            // one that was already in place.
            bool wasUnlocked = IsUnlocked(achievement);
            _selectedImplementation.SetPercentageAtLeast(achievement, percentage, success =>
                AchievementCallback(success, wasUnlocked, achievement, callback));
        }

        public void Unlock(Achievement achievement, Action<bool> callback = null) {
            bool wasUnlocked = IsUnlocked(achievement);
            _selectedImplementation.Unlock(achievement, success =>
                AchievementCallback(success, wasUnlocked, achievement, callback));
        }

        public void Increment(Achievement achievement, int steps = 1, Action<bool> callback = null) {
            bool wasUnlocked = IsUnlocked(achievement);
            _selectedImplementation.Increment(achievement, steps, success =>
                AchievementCallback(success, wasUnlocked, achievement, callback));
        }

        private void AchievementCallback(bool success, bool wasUnlocked, Achievement achievement, Action<bool> callback) {
            // Example: an Increment that completes a locked achievement has wasUnlocked false and
            // success true, and IsUnlocked is now true, so the event fires. Repeating the call
            // finds wasUnlocked true and stays silent. A failed call never fires the event but
            // still reaches the caller.
            if (success && IsUnlocked(achievement) && !wasUnlocked) {
                D.gameEvents.InvokeAchievementUnlocked(achievement);
            }
            callback.SafeInvoke(success);
        }
    }
}
