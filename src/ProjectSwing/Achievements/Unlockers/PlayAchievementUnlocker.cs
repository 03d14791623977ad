/*
 * Tracks play-related achievements from game events. Connection point explosions and passed
 * shrinking points add steps to their groups. An enemy death unlocks one achievement and steps
 * another, and taking cereal steps a third. Each game end sets playtime progress from saved
 * seconds played. Loyal and Veteran are evaluated once, inside Initialize, from the days since
 * first boot.
 */
using System;
using GameEvents.EventData;
using Beldaria.Utility;
using ProjectSwing.Settings;

namespace ProjectSwing.Achievements.Unlockers {
    public class PlayAchievementUnlocker : IAchievementUnlocker {
        public void Initialize() {
            D.gameEvents.connectionPointExploded += OnConnectionPointExploded;
            D.gameEvents.shrinkingPointPassed += OnShrinkingPointPassed;
            D.gameEvents.gameEnded += OnGameEnded;
            // This check runs once at initialization, not on an event. A player who crosses the 7
            // or 30 day mark mid-session is credited only on a later start.
            CheckLoyalAndVeteran();
            D.gameEvents.enemyDeath += OnEnemyDeath;
            D.gameEvents.tookCereal += OnTookCereal;
        }

        private void OnTookCereal() {
            D.achievements.Increment(AchievementList.HungryFella);
        }

        private void OnEnemyDeath() {
            D.achievements.Unlock(AchievementList.ImSorry);
            D.achievements.Increment(AchievementList.CerealKiller);
        }

        private void CheckLoyalAndVeteran() {
            TimeSpan timeSinceFirstBoot = DateTime.Now - D.saveState.firstBootTime;
            // The cast truncates, so 6.9 days counts as 6 and Loyal needs seven full days.
            int daysSinceFirstBoot = (int)timeSinceFirstBoot.TotalDays;
            UnlockAfter(AchievementList.Loyal, 7, daysSinceFirstBoot);
            UnlockAfter(AchievementList.Veteran, 30, daysSinceFirstBoot);
        }

        private void UnlockAfter(Achievement achievement, int needed, int current) {
            if(current >= needed) {
                D.achievements.Unlock(achievement);
            }
        }

        private void OnGameEnded() {
            // The cast drops fractional seconds before the ratios are computed.
            var secondsPlayed = (int)D.saveState.secondsPlayed;
            SetPercentageCompleted(AchievementList.MadnessMinutes, 1200, secondsPlayed);
            SetPercentageCompleted(AchievementList.PowerHour, 3600, secondsPlayed);
            SetPercentageCompleted(AchievementList.LongTrip, 18000, secondsPlayed);
            SetPercentageCompleted(AchievementList.Starlord, 54000, secondsPlayed);
            SetPercentageCompleted(AchievementList.SpaceGod, 180000, secondsPlayed);
        }

        private void SetPercentageCompleted(Achievement achievement, int needed, int current) {
            // Casting needed to float avoids integer division, which would give 0 below the
            // target. Example: 900 seconds gives 0.75 of the 1200 tier and 0.25 of the 3600 tier.
            float percentage = current / (float)needed;
            D.achievements.SetPercentageAtLeast(achievement, percentage);
        }

        private void OnShrinkingPointPassed() {
            D.achievements.Increment(AchievementList.CloseCall);
            D.achievements.Increment(AchievementList.Flyby);
            D.achievements.Increment(AchievementList.VacuumCleaner);
            D.achievements.Increment(AchievementList.AntiGravity);
        }

        private void OnConnectionPointExploded(DespawningPoint point) {
            D.achievements.Increment(AchievementList.Boom);
            D.achievements.Increment(AchievementList.MineSweeper);
            D.achievements.Increment(AchievementList.ExplosivesExpert);
            D.achievements.Increment(AchievementList.Bomberman);
        }
    }
}
