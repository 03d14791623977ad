/*
 * Categories of shop products: gifts, characters and ships.
 */
namespace ProjectSwing.Shop.Backend
{
    public enum ProductType
    {
        Gift, Character, Ship
    }
}
