/*
 * Turns one owned gift into coins. It picks a random amount from the range for the gift type,
 * credits the currency, removes one gift of that type from the save, and raises the gift-opened
 * event with the type and amount. The ranges live in a static table that is built once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Beldaria.Utility;
using ProjectSwing.GameEvents;
using ProjectSwing.Gifts.UI;

namespace ProjectSwing.Gifts.Backend {
    public static class GiftOpener {

        private struct GiftDropTable {
            public int minCoins;
            public int maxCoins;
        }

		/// <summary>
		/// Only Basic, Daily and OptIn have entries, and the dictionary indexer throws
		/// KeyNotFoundException for any other GiftType.
		/// </summary>
		private static readonly Dictionary<GiftType, GiftDropTable> dropTables;

		static GiftOpener() {
			dropTables = new Dictionary<GiftType, GiftDropTable>() {
				{ GiftType.Basic, new GiftDropTable() {
					minCoins = 50,
					maxCoins = 200
				}},
				{ GiftType.Daily, new GiftDropTable() {
					minCoins = 400,
					maxCoins = 600
				}},
				{ GiftType.OptIn, new GiftDropTable() {
					minCoins = 200,
					maxCoins = 250
				}}
			};
		}

        public static int OpenGift(GiftType type) {
			int remainingGifts = D.saveState.ownedGifts.GetIfExists(type);
        	if (remainingGifts <= 0) {
        		// error
            	Beldaria.Logging.Log.Error("Attempting to open unowned gift type: " + type);
			}

			int rewardedCoins = GetGiftReward(type);

			// Credits the coins, then removes the gift; the event afterwards carries the same
			// amount that this method returns.
			SaveHelper.EarnCurrency(rewardedCoins);
			SaveHelper.RemoveGift(type);

            D.gameEvents.InvokeGiftOpened(new global::GameEvents.EventData.GiftEventData(){
                type = type,
                coinAmount = rewardedCoins
            });

			return rewardedCoins;
		}

		public static int GetGiftReward(GiftType type) {
			var dropTable = dropTables[type];

			// Unity's integer Random.Range excludes its upper bound, so the +1 makes maxCoins
			// reachable; for Daily this yields 400 to 600 inclusive.
			return UnityEngine.Random.Range(dropTable.minCoins, dropTable.maxCoins + 1);
		}
    }
}
