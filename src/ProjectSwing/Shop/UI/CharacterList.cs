/*
 * Feeds the shared cosmetic scroll list with character products from D.shop and reports the
 * equipped character through GetEquippedCharacter.
 */
using ProjectSwing.Shop.Backend;
using UnityEngine;

namespace ProjectSwing.Shop.UI
{
    public class CharacterList : CosmeticProductList
    {
        protected override ICosmeticProduct[] GetProducts()
        {
            return D.shop.characterProducts;
        }

        protected override ICosmeticProduct GetEquippedProduct()
        {
            return D.shop.GetEquippedCharacter();
        }
    }
}
