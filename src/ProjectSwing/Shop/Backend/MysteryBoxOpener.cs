using System.Collections.Generic;
using System.Linq;
using GameEvents.EventData;

namespace ProjectSwing.Shop.Backend
{
	public class MysteryBoxOpener
	{
		
        /// <summary>
        /// Returns the total number of items a user can get
        /// </summary>
        public static int totalNumberOfItems
        {
            get { return _productIdToWeightedChance.Count; }
        }

        /// <summary>
        /// Weight of each product to be unlocked, the higher the value the more likely it is
        /// </summary>
        private static readonly Dictionary<string, float> _productIdToWeightedChance =
            new Dictionary<string, float>()
            {
                {"character02", 0.50f}, {"character03",1.0f}, {"character04", 1.0f}, {"character05", 1.5f}, 
                {"character06", 0.15f},{"character07", 1.5f}, {"character08", 0.75f}, {"character09", 1.0f}, 
                {"character10" , 2.0f},{"character11", 0.75f}, {"character12", 0.15f}, {"character13", 1.25f}, 
                {"character14", 0.50f}, {"character15", 1.0f},
                {"ship02", 0.50f}, {"ship03", 0.75f}, {"ship04", 0.50f}, {"ship05", 2.0f}, 
                {"ship06", 0.25f}, {"ship07", 2.0f}, {"ship08", 1.0f}, {"ship09", 1.50f}, 
                {"ship11", 0.75f}, {"ship12", 1.0f}, {"ship13", 0.25f}, {"ship14", 1.5f}, 
                {"ship15", 2.0f}, {"ship16", 0.25f}, {"ship17", 1.5f}, {"ship18", 1.0f},
            };


		/// <summary>
		/// Loops until the weighted id maps to a cosmetic product; if no id in the table resolves
		/// to one, this never returns.
		/// </summary>
		public ICosmeticProduct	OpenMysteryBox(out bool ownedItemAlready)
		{
		    //Keep requesting until a valid item is found! Can't open two 
		    //mystery boxes simultaneously, so there should be no way you open up your whole collection
            IShopProduct cosmeticProduct = null;
            while (cosmeticProduct == null)
            {
                string randomId = GetRandomWeightedElement();
                cosmeticProduct = D.shop.GetProductFromId(randomId);
                if (cosmeticProduct == null)
                {
                    Beldaria.Logging.Log.Error("Retrieved non-existant product in mystery box: " + randomId);
                }else if (!(cosmeticProduct is ICosmeticProduct))
                {
                    Beldaria.Logging.Log.Error("Retrieved product which is not a Cosmetic Product: " + randomId);
                    cosmeticProduct = null;
                }
            }
            
            //Check which type, then check if it is owneda
            if (cosmeticProduct is CharacterProduct)
            {
                ownedItemAlready = D.saveState.ownedCharacterIds.Contains(cosmeticProduct.id);
            }
            else if(cosmeticProduct is SpaceshipProduct)
            {
                ownedItemAlready = D.saveState.ownedSpaceshipIds.Contains(cosmeticProduct.id);
            }
            else
            {
                ownedItemAlready = false;
            }

            D.gameEvents.InvokeMysteryBoxOpened(new MysteryBoxEventData
            {
                cosmeticId = cosmeticProduct.id, wasOwned = ownedItemAlready
            });
            
            //Purchase logic, special cases taken care of here!
            cosmeticProduct.OnPurchased();
            return (ICosmeticProduct) cosmeticProduct;
		}
		
		

        /// <summary>
        /// Returns an ID of a random element based on their weighted chance
        /// </summary>
        public static string GetRandomWeightedElement()
        {
            // With weights summing to S, a roll r in [0, S] returns the first id whose running sum
            // reaches r; at r = 0.6 the first pair, 0.5 then 1.5, gives character03 whenever
            // enumeration order matches the initializer.
            float total = _productIdToWeightedChance.Values.Sum();
            float randomChoice = UnityEngine.Random.value * total;
            float weightedChance = 0;


            foreach (KeyValuePair<string, float> elementToChance in _productIdToWeightedChance)
            {
                weightedChance += elementToChance.Value;
                if (randomChoice <= weightedChance)
                {
                    return elementToChance.Key;
                }
            }
            
            // Reached only if rounding leaves the roll above the final running sum.
            throw new System.Exception("Something is horribly wrong with the code to return random weighted element!");
        }
	}
}
