/*
 * Drives the heart and crystal achievements. Each gained life adds one step to all six heart
 * achievements. Every change to the saved total of collected coins recomputes progress toward five
 * coin thresholds and raises each achievement to at least that fraction.
 */
using GameEvents.EventData;
using Beldaria.Utility;
using ProjectSwing.Settings;

namespace ProjectSwing.Achievements.Unlockers {
    public class PickupAchievementUnlocker : IAchievementUnlocker {
        public void Initialize() {
            D.saveBroadcaster.totalCoinsCollectedChanged += OnTotalCoinsCollectedChanged;
            D.gameEvents.playerGainedALife += OnPlayerGainedALife;
        }

        private void OnPlayerGainedALife() {
            D.achievements.Increment(AchievementList.HeartToCatch);
            D.achievements.Increment(AchievementList.Heartwarming);
            D.achievements.Increment(AchievementList.StolenHeart);
            D.achievements.Increment(AchievementList.HeartBreaker);
            D.achievements.Increment(AchievementList.LotsOfLove);
            D.achievements.Increment(AchievementList.ThousandHearts);
        }

        private void OnTotalCoinsCollectedChanged() {
            SetPercentageCompleted(AchievementList.CrystalCatcher, 1000);
            SetPercentageCompleted(AchievementList.NoviceCrystalCatcher, 5000);
            SetPercentageCompleted(AchievementList.SkilledCrystalCatcher, 10000);
            SetPercentageCompleted(AchievementList.ExpertCrystalCatcher, 25000);
            SetPercentageCompleted(AchievementList.MasterCrystalCatcher, 100000);
        }

        private void SetPercentageCompleted(Achievement achievement, int coinsNeeded) {
            double current = D.saveState.totalCoinsCollected;
            // Example: 2500 coins gives 2.5 for the 1000 tier, 0.5 for the 5000 tier and 0.025 for
            // the 100000 tier. Fractions above 1 are passed on uncapped.
            float percentage = (float) current / coinsNeeded;
            D.achievements.SetPercentageAtLeast(achievement, percentage);
        }
    }
}
