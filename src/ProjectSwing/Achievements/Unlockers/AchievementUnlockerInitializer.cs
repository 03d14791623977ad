/*
 * Waits until D.InvokeWhenInitialized runs its callback, then builds each of the four achievement
 * unlockers and calls Initialize so that each one subscribes to the events it watches.
 */
using Beldaria.Utility;

namespace ProjectSwing.Achievements.Unlockers {
    public static class AchievementUnlockerInitializer {
        public static void Initialize() {
            D.InvokeWhenInitialized(CreateUnlockers);
        }

        private static void CreateUnlockers() {
            new PickupAchievementUnlocker().Initialize();
            new ScoreAchievementUnlocker().Initialize();
            new CosmeticAchievementUnlocker().Initialize();
            new PlayAchievementUnlocker().Initialize();
        }
    }
}
