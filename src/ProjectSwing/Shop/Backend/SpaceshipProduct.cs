/*
 * Wraps one spaceship entry from the shop config, pairing its id and model with a
 * SpaceshipInformation asset loaded by id, and reads or writes ownership and the equipped ship in
 * D.saveState.
 */
using System.Linq;
using UnityEngine;

namespace ProjectSwing.Shop.Backend
{
    public class SpaceshipProduct : ICosmeticProduct
    {
        public SpaceshipProduct(string id, ShopModel.ShopItem model)
        {
            this.id     = id;
            this.model  = model;
            LoadInformation();
        }
        
        public ICosmeticInformation information { get; private set; }
        public ProductType          type        => ProductType.Ship;
        public string               id          { get; private set; }
        public ShopModel.ShopItem   model       { get; private set; }

        protected void LoadInformation()
        {
            // Resolves Resources/Spaceships/<id>; a null result is logged here and makes
            // ShopWrapper leave the product out.
            information = Resources.Load<SpaceshipInformation>($"Spaceships/{id}");
            if (information == null)
            {
                Beldaria.Logging.Log.Error($"Spaceship product: {id} has no matching information object");
            }
        }

        public bool IsOwned()
        {
            return D.saveState.ownedSpaceshipIds.Contains(id);
        }

        public bool IsEquipped()
        {
            return D.saveState.usedSpaceshipId == id;
        }

        public void Use()
        {
            D.saveState.usedSpaceshipId = id;
        }

        public void OnPurchased()
        {
            // Union keeps the array free of duplicates, so buying a ship that is already owned
            // leaves the array unchanged.
            D.saveState.ownedSpaceshipIds = D.saveState.ownedSpaceshipIds.Union(new[] { id }).ToArray();
        }
    }
}
