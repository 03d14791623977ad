/*
 * Implements the achievements interface with no effect. IsUnlocked reports false, and each
 * mutating call hands false to its callback through SafeInvoke without contacting any service.
 */
using System;
using Beldaria.Logging;
using Beldaria.Utility;

namespace ProjectSwing.Achievements {
    public class DoNothingAchievementsPlatform : IAchievementsPlatform {
        public bool IsUnlocked(Achievement achievement) {
            return false;
        }

        public void SetPercentageAtLeast(Achievement achievement, float percentage, Action<bool> callback = null) {
            callback.SafeInvoke(false);
        }

        public void Unlock(Achievement achievement, Action<bool> callback = null) {
            callback.SafeInvoke(false);
        }

        public void Increment(Achievement achievement, int steps = 1, Action<bool> callback = null) {
            callback.SafeInvoke(false);
        }
    }
}
