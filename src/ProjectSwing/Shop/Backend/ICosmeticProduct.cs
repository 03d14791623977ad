/*
 * Shop product that also carries cosmetic display information.
 */
namespace ProjectSwing.Shop.Backend
{
    public interface ICosmeticProduct : IShopProduct
    {
        ICosmeticInformation information { get; }
    }
}
