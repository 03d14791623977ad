/*
 * Builds the shop's character and spaceship product arrays from the shop section of each non-null
 * game config. It drops any product whose information asset could not be loaded, and raises
 * updatedProducts after every rebuild. Lookups scan those arrays by product id or by IAP store id,
 * which is the application identifier joined to the product id. A purchase takes coins through
 * SaveHelper before the product records itself as owned, and both purchase and use raise game
 * events. The equipped getters read the saved ids and reset them to a default id when no product
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using GameEvents.EventData;
using Beldaria.Logging;
using UnityEngine;
using Beldaria.Utility;
using ProjectSwing.GameEvents;

namespace ProjectSwing.Shop.Backend
{
    public class ShopWrapper
    {
        private const string DEFAULT_CHARACTER_ID = "character01";
        private const string DEFAULT_SHIP_ID      = "ship01";
        
        public ShopWrapper()
        {
            // Every non-null config pushed through the observable rebuilds both arrays; until the
            // first one arrives, both arrays stay null.
            D.gameConfigProvider.configObservable.Subscribe(config =>
            {
                if (config != null)
                {
                    UpdateProducts(config.shop);
                }
            });
          
        }
        
        public CharacterProduct[]   characterProducts   { get; private set; }
        public SpaceshipProduct[]   spaceshipProducts   { get; private set; }
        
        
        public event System.Action      updatedProducts;
        
        /// <summary>
        /// Null until the first rebuild; after that, characters come first and spaceships follow.
        /// </summary>
        public IEnumerable<IShopProduct>    allProducts => characterProducts == null ? (IEnumerable<IShopProduct>) null : characterProducts.Cast<IShopProduct>().Concat(spaceshipProducts);
        
        private void UpdateProducts(ShopModel model)
        {
            // A product is built for every config entry first, and those whose constructor found
            // no information asset are filtered out, so a config id without a matching asset never
            // appears in the shop.
            characterProducts   = model.characters.Select(kvp => new CharacterProduct(kvp.Key, kvp.Value)).Where(c => c.information != null).ToArray();
            spaceshipProducts   = model.spaceships.Select(kvp => new SpaceshipProduct(kvp.Key, kvp.Value)).Where(s => s.information != null).ToArray();

            updatedProducts.SafeInvoke();
        }

        public string GetIAPStoreId(IShopProduct product)
        {
            if (product.model.status != ItemStatus.IAP)
            {
                Log.Error($"Attempting to get store id for Non-IAP product: {product.id}");
                return null;
            }

            // Example: a product with id ship02 maps to the application identifier followed by
            // .ship02.
            return $"{Application.identifier}.{product.id}";
        }

        public IShopProduct GetProductFromIAPId(string storeId)
        {
            // The status test runs first, so GetIAPStoreId is only called on IAP items and its
            // non-IAP error is never logged during this scan.
            IShopProduct productFromStoreId = allProducts.FirstOrDefault(p => p.model.status == ItemStatus.IAP && GetIAPStoreId(p) == storeId);

            if (productFromStoreId == null)
            {
                Log.Error($"There exists no IAP product with store ID: {storeId}");
            }
            
            return productFromStoreId;
        }

        public IShopProduct GetProductFromId(string id)
        {
            return allProducts.FirstOrDefault(p => p.id == id);
        }
        
        public void PurchaseProduct(IShopProduct product, bool usePrice = true)
        {
            if (usePrice)
            {
                // When coins fall short, the method returns before any coins are taken or
                // ownership is recorded.
                if (D.saveState.coins < product.model.price)
                {
                    Debug.LogError($"Attempted to purchase product that costs more than available coins: {product.id}");
                    return;
                }

                SaveHelper.UseCurrency(product.model.price);
            }
            
            product.OnPurchased();

            // With usePrice false no coins are checked or taken, yet the event still reports the
            // model's price.
            D.gameEvents.InvokeProductPurchased(new ShopEventData
            {
                productType = product.type,
                productId   = product.id,
                price       = product.model.price
            });
        }
        
        public void UseProduct(IShopProduct product)
        {
            if (!product.IsOwned())
            {
                Debug.LogError($"Attempted to use product that is not owned: {product.id}");
            }

            product.Use();
            
            D.gameEvents.InvokeProductUsed(new ShopEventData
            {
                productType = product.type,
                productId   = product.id
            });
        }

        public CharacterProduct GetEquippedCharacter()
        {
            CharacterProduct character = characterProducts.FirstOrDefault(p => p.id == D.saveState.usedCharacterId);

            if (character == null)
            {
                Log.Error($"Could not find character with ID: {D.saveState.usedCharacterId}, swapping to default");
                // The saved id is overwritten with the default before the retry, so the next call
                // looks up the default character.
                D.saveState.usedCharacterId = DEFAULT_CHARACTER_ID;
                return GetEquippedCharacter();
            }
            
            return character;
        }

        public SpaceshipProduct GetEquippedSpaceship()
        {
            SpaceshipProduct shipProduct = spaceshipProducts.FirstOrDefault(p => p.id == D.saveState.usedSpaceshipId);

            if (shipProduct == null)
            {
                Log.Error($"Could not find spaceship with ID: {D.saveState.usedSpaceshipId}, swapping to default");
                D.saveState.usedSpaceshipId = DEFAULT_SHIP_ID;
                return GetEquippedSpaceship();
            }
            
            return shipProduct;
        }

    }
}
