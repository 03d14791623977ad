/*
 * Ties a character id to its shop entry and loads the matching information asset once, in the
 * constructor. Ownership and the equipped character are read from and written to the save state,
 * keyed by the id.
 */
using System.Linq;
using Beldaria.Logging;
using UnityEngine;

namespace ProjectSwing.Shop.Backend
{
    public class CharacterProduct : ICosmeticProduct, IShopProduct
    {
        public CharacterProduct(string id, ShopModel.ShopItem model)
        {
            this.id = id;
            this.model = model;
            
            LoadInformation();
        }

        public ICosmeticInformation	information { get; private set; }

        public ProductType type { get { return ProductType.Character; } }

        public string id { get; private set; }

        public ShopModel.ShopItem model { get; private set; }


        protected void LoadInformation()
        {
            // When no asset matches, information stays null and only a warning is logged, so
            // callers may see null.
            information = Resources.Load<CharacterInformation>("Characters/" + id);

            if (information == null)
            {
                Log.Warning("Character product: " + id + " has no matching information object");
            }
        }

        public bool IsOwned()
        {
            return D.saveState.ownedCharacterIds.Contains(id);
        }

        public bool	IsEquipped()
        {
            return D.saveState.usedCharacterId == id;
        }

        public void	Use()
        {
            D.saveState.usedCharacterId = id;
        }

        public void	OnPurchased()
        {
            // Union keeps the id once, so buying an already owned character, as a mystery box can,
            // leaves no duplicate.
            D.saveState.ownedCharacterIds = D.saveState.ownedCharacterIds.Union(new[] { id }).ToArray();
        }
    }
}
