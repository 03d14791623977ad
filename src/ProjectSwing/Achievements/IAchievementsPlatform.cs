/*
 * Achievement operations against a platform. The three writers take an optional bool callback, and
 * Increment defaults to one step.
 */
using System;

namespace ProjectSwing.Achievements {
    public interface IAchievementsPlatform {
        bool IsUnlocked(Achievement achievement);
        void SetPercentageAtLeast(Achievement achievement, float percentage, Action<bool> callback = null);
        void Unlock(Achievement achievement, Action<bool> callback = null);
        void Increment(Achievement achievement, int steps = 1, Action<bool> callback = null);
    }
}
