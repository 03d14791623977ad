/*
 * Carries a shop product's type, ID and optional, nullable price.
 */
using ProjectSwing.Shop.Backend;

namespace GameEvents.EventData
{
    public struct ShopEventData
    {
        public ProductType productType;
        public string productId;
        public int? price;
    }
}
