/*
 * Grants the product with id CLOUD_SHIP_ID whenever the login status changes to logged in and the
 * save state does not already list it as owned, by calling the product's OnPurchased.
 */
using System.Linq;
using ProjectSwing.Shop.Backend;
using Beldaria.Logging;

namespace ProjectSwing.GameEvents
{
    public class SecretProductUnlocker
    {
        private const string CLOUD_SHIP_ID = "ship10";

        public SecretProductUnlocker()
        {
            // The handler is attached in a callback passed to D.InvokeWhenInitialized; logouts are
            // ignored.
            D.InvokeWhenInitialized(() =>
            {
                D.facebookLoginService.loginStatusChanged += loggedIn =>
                {
                    if (!loggedIn) return;

                    GiveCloudShipIfNotOwned();
                };
            });
        }
        private void GiveCloudShipIfNotOwned()
        {
            if (D.saveState.ownedSpaceshipIds.Contains(CLOUD_SHIP_ID)) return;

            IShopProduct product = D.shop.GetProductFromId(CLOUD_SHIP_ID);

            if (product == null)
            {
                Log.Error("Could not find cloud ship!");
                return;
            }

            product.OnPurchased();
        }
    }
}
