/*
 * Static helpers that change the save state's coins and gift counts and, except when a gift is
 * removed, raise the matching game event after the change, so listeners see the new values.
 */
using Beldaria.Utility;
using ProjectSwing.Gifts.Backend;
using EventData = GameEvents.EventData;

namespace ProjectSwing.GameEvents
{
    #region main class

    public static class SaveHelper
    {
        #region public

        public static void EarnCurrency(int amount)
        {
            D.saveState.coins += amount;
            // Spending lowers only coins, so totalCoinsCollected keeps counting every coin ever
            // earned.
            D.saveState.totalCoinsCollected += amount;
            
            D.gameEvents.InvokeCurrencyGained(amount);
        }

        public static void UseCurrency(int amount)
        {
            D.saveState.coins -= amount;
            
            D.gameEvents.InvokeCurrencyUsed(amount);
        }

        public static void AddGifts(GiftType type, int amount)
        {
            ModifyGiftAmount(type, amount);

            D.gameEvents.InvokeGiftGained(
                new EventData.GiftEventData
                {
                    type       = type,
                    giftAmount = amount,
                });
        }

        public static void RemoveGift(GiftType type)
        {
            // Lowers the count by one and, unlike AddGifts, raises no event.
            ModifyGiftAmount(type, -1);
        }

        private static void ModifyGiftAmount(GiftType type, int modification)
        {
            var dict = D.saveState.ownedGifts;
            // Adds the change to the current count and writes the map back to ownedGifts; 2 owned
            // plus an add of 3 stores 5.
            int currentAmount = dict.GetIfExists(type);

            dict.AddOrReplace(type, currentAmount + modification);
            D.saveState.ownedGifts = dict;
        }
        #endregion
    }
    #endregion
}
