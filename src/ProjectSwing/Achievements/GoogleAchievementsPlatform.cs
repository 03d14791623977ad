/*
 * Backs the achievements interface with the Google Play Games plugin, addressing each achievement
 * by its googleResourceId. Unlock and Increment pass straight through with the caller's callback.
 * The unlocked check and percentage setting first look the achievement up: a missing achievement
 * counts as locked, or as a failed update.
 */
using System;
using GooglePlayGames;
using Beldaria.Logging;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Achievements {
    public class GoogleAchievementsPlatform : IAchievementsPlatform {
        public bool IsUnlocked(Achievement achievement) {
            //https://developers.google.com/android/reference/com/google/android/gms/games/achievement/AchievementBuffer#get(int)
            var googleAchievement = PlayGamesPlatform.Instance.GetAchievement(achievement.googleResourceId);
            if(googleAchievement == null) {
                return false;
            }
            return googleAchievement.IsUnlocked;
        }

        public void SetPercentageAtLeast(Achievement achievement, float percentage, Action<bool> callback = null) {
            var googleAchievement = PlayGamesPlatform.Instance.GetAchievement(achievement.googleResourceId);
            if(googleAchievement == null) {
                callback.SafeInvoke(false);
                return;
            }
            int totalSteps = googleAchievement.TotalSteps;
            // Converts a fraction into a step count. Example: 50 total steps at 0.3 gives 15. A
            // fraction above 1, such as 2.0, gives 100, which exceeds the total.
            int desiredSteps = Mathf.RoundToInt(totalSteps * percentage);
            PlayGamesPlatform.Instance.SetStepsAtLeast(achievement.googleResourceId, desiredSteps, callback);
        }

        public void Unlock(Achievement achievement, Action<bool> callback = null) {
            PlayGamesPlatform.Instance.UnlockAchievement(achievement.googleResourceId, callback);
        }

        public void Increment(Achievement achievement, int steps, Action<bool> callback = null) {
            PlayGamesPlatform.Instance.IncrementAchievement(achievement.googleResourceId, steps, callback);
        }
    }
}
