/*
 * Grants collection and loadout achievements. Changes to the owned character or ship lists unlock
 * count-based tiers. Each game start compares the equipped character and ship against five fixed
 * pairs. Every opened mystery box or gift adds one step to its five matching achievements.
 * Repeated Unlock requests for an achievement that is already unlocked are forwarded again, but
 * DynamicAchievementsPlatform raises its unlocked event only on the transition.
 */
using GameEvents.EventData;
using Beldaria.Utility;
using ProjectSwing.Settings;

namespace ProjectSwing.Achievements.Unlockers {
    public class CosmeticAchievementUnlocker : IAchievementUnlocker {
        /// <summary>
        /// These item IDs are compared against the equipped character and ship at game start. The
        /// poop character appears in two pairs, with different ships.
        /// </summary>
        private const string POOP_CHARACTER_ID = "character12";
        private const string HAND_SHIP_ID = "ship16";
        private const string BIRD_CHARACTER_ID = "character03";
        private const string NEST_SHIP_ID = "ship12";
        private const string SHARK_CHARACTER_ID = "character13";
        private const string AQUARIUM_SHIP_ID = "ship13";
        private const string UNICORN_CHARACTER_ID = "character06";
        private const string UNICORN_SHIP_ID = "ship06";
        private const string BOX_SHIP_ID = "ship03";

        public void Initialize() {
            D.saveBroadcaster.ownedCharacterIdsChanged += OnOwnedCharactersChanged;
            D.saveBroadcaster.ownedSpaceshipIdsChanged += OnOwnedShipsChanged;
            D.gameEvents.gameStarted += UnlockCombinations;
            // The event data is discarded, so every box or gift counts as exactly one step
            // whatever it contains.
            D.gameEvents.mysteryBoxOpened += (MysteryBoxEventData _) => OnMysteryBoxOpened();
            D.gameEvents.giftOpened += (GiftEventData _) => OnGiftOpened();
        }

        private void OnMysteryBoxOpened() {
            D.achievements.Increment(AchievementList.WhatsInside);
            D.achievements.Increment(AchievementList.MoreIsBetter);
            D.achievements.Increment(AchievementList.SoMuchStuff);
            D.achievements.Increment(AchievementList.WeAreOpen);
            D.achievements.Increment(AchievementList.GrandOpening);
        }

        private void OnGiftOpened() {
            D.achievements.Increment(AchievementList.Unwrapped);
            D.achievements.Increment(AchievementList.LuckyYou);
            D.achievements.Increment(AchievementList.HereForAnother);
            D.achievements.Increment(AchievementList.WhatCanIGetYou);
            D.achievements.Increment(AchievementList.BestBirthdayEver);
        }

        private void OnOwnedCharactersChanged() {
            int amount = D.saveState.ownedCharacterIds.Length;
            UnlockAt(AchievementList.NewInClass, 1, amount);
            UnlockAt(AchievementList.CoolCrew, 5, amount);
            UnlockAt(AchievementList.TheGang, 10, amount);
            // needed is one less than the product count, so after UnlockAt subtracts one the
            // player must own as many characters as there are products. Example: 12 products gives
            // needed 11, which is met at 12 owned.
            UnlockAt(AchievementList.GottaCatchEmAll, D.shop.characterProducts.Length - 1, amount);
        }

        private void OnOwnedShipsChanged() {
            int amount = D.saveState.ownedSpaceshipIds.Length;
            UnlockAt(AchievementList.NewRide, 1, amount);
            UnlockAt(AchievementList.ShinyRides, 5, amount);
            UnlockAt(AchievementList.ShipCollector, 10, amount);
            UnlockAt(AchievementList.FullGarage, D.shop.spaceshipProducts.Length - 1, amount);
        }

        private void UnlockAt(Achievement achievement, int needed, int currentAmount) {
            // The subtraction means the owned count must exceed needed by one. Example: needed 5
            // is met at 6 owned, not 5. An empty list gives -1, which never unlocks.
            if(currentAmount - 1 >= needed) {
                D.achievements.Unlock(achievement);
            }
        }

        /// <summary>
        /// Runs on each game start, so a combination counts for the loadout in use when a round
        /// begins, not when it is equipped.
        /// </summary>
        private void UnlockCombinations() {
            UnlockCombination(AchievementList.StinkyHands, POOP_CHARACTER_ID, HAND_SHIP_ID);
            UnlockCombination(AchievementList.BirdyIsHome, BIRD_CHARACTER_ID, NEST_SHIP_ID);
            UnlockCombination(AchievementList.BigFish, SHARK_CHARACTER_ID, AQUARIUM_SHIP_ID);
            UnlockCombination(AchievementList.DoubleUnicorn, UNICORN_CHARACTER_ID, UNICORN_SHIP_ID);
            UnlockCombination(AchievementList.SpecialDelivery, POOP_CHARACTER_ID, BOX_SHIP_ID);
        }

        private void UnlockCombination(Achievement achievement, string characterId, string shipId) {
            // Both IDs must match. C# string == compares values, so this is an exact,
            // case-sensitive match.
            if(D.saveState.usedCharacterId == characterId && D.saveState.usedSpaceshipId == shipId) {
                D.achievements.Unlock(achievement);
            }
        }
    }
}
