/*
 * Feeds the shared cosmetic scroll list with spaceship products from D.shop and reports the
 * equipped ship through GetEquippedSpaceship.
 */
using ProjectSwing.Shop.Backend;
using UnityEngine;

namespace ProjectSwing.Shop.UI
{
    public class SpaceshipList : CosmeticProductList
    {
        protected override ICosmeticProduct[] GetProducts()
        {
            return D.shop.spaceshipProducts;
        }
        
        protected override ICosmeticProduct GetEquippedProduct()
        {
            return D.shop.GetEquippedSpaceship();
        }
    }
}
