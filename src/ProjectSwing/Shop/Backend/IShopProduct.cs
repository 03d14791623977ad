/*
 * Shared shop product contract: type, id and shop model, ownership and equipped queries, and Use
 * and OnPurchased actions.
 */
namespace ProjectSwing.Shop.Backend
{
    public interface IShopProduct
    {
        ProductType type { get; }
        string id { get; }
        ShopModel.ShopItem model { get; }
        bool IsOwned();
        bool IsEquipped();
        void Use();
        void OnPurchased();
    }
}
