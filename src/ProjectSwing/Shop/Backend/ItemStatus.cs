/*
 * Sale modes of a shop item: not for sale, IAP, coins, secret.
 */
namespace ProjectSwing.Shop.Backend
{
    public enum ItemStatus
    {
        NotForSale,
        IAP, CoinPurchase, Secret
    }
}
