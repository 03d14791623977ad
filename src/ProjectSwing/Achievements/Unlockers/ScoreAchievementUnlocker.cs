/*
 * Handles score achievements in two ways. Threshold achievements follow the saved highscore,
 * evaluated at initialization and on every highscore change. Untouchable unlocks when the round
 * score climbs 1000 above its value at the latest collision or lost life.
 */
using ProjectSwing.Player;
using Beldaria.Utility;
using GameEvents.EventData;

namespace ProjectSwing.Achievements.Unlockers {
    public class ScoreAchievementUnlocker : IAchievementUnlocker {
        /// <summary>
        /// Holds the round score at the latest impact. It is reset to 0 on each game scene load, so
        /// a round without hits is measured from zero.
        /// </summary>
        private int _scoreAtLastImpact;

        public void Initialize() {
            D.saveBroadcaster.highscoreChanged += TrackThresholdAchievements;
            TrackThresholdAchievements();
            TrackUntouchableAchievement();
        }

        private void TrackUntouchableAchievement() {
            D.gameEvents.loadedGameScene += () => _scoreAtLastImpact = 0;
            D.gameEvents.playerCollided += _ => _scoreAtLastImpact = D.roundProgressTracker.score;
            D.gameEvents.playerLostALife += ds => _scoreAtLastImpact = D.roundProgressTracker.score;
            D.roundProgressTracker.scoreChanged += () => {
                // Example: a hit at 2300 followed by the score reaching 3300 gives a gap of 1000,
                // which unlocks. Unlock is then requested again on every later score change while
                // the gap holds.
                if (D.roundProgressTracker.score - _scoreAtLastImpact >= 1000) {
                    D.achievements.Unlock(AchievementList.Untouchable);
                }
            };
        }

        private void TrackThresholdAchievements() {
            SetPercentageCompleted(AchievementList.GoodPoint, 1000);
            SetPercentageCompleted(AchievementList.Survivor, 2500);
            SetPercentageCompleted(AchievementList.HardToKill, 5000);
            SetPercentageCompleted(AchievementList.SpaceInvader, 10000);
            SetPercentageCompleted(AchievementList.ExtremeSurvivor, 15000);
            SetPercentageCompleted(AchievementList.SpaceMarine, 30000);
        }

        private void SetPercentageCompleted(Achievement achievement, int scoreNeeded) {
            double score = D.saveState.highscore;
            float percentage = (float) score / scoreNeeded;
            D.achievements.SetPercentageAtLeast(achievement, percentage);
        }
    }
}
