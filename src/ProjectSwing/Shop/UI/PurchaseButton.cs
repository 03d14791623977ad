/*
 * Setup shows the button only for an unowned product sold for coins or through IAP, and rewires
 * its click each call. RemoveAllListeners runs first, so repeated Setup calls never stack
 * handlers.
 */
using ProjectSwing.Shop.Backend;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.Shop.UI
{
    // Buys the centred product with coins or through the store; hidden when it can't be bought.
    public class PurchaseButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Text   _priceText;

        public void Setup(ICosmeticProduct product)
        {
            ItemStatus status = product.model.status;
            bool forSale = !product.IsOwned() && (status == ItemStatus.CoinPurchase || status == ItemStatus.IAP);

            _button.onClick.RemoveAllListeners();
            gameObject.SetActive(forSale);
            if (!forSale)
            {
                return;
            }

            if (status == ItemStatus.CoinPurchase)
            {
                _priceText.text = product.model.price.ToString();
                _button.onClick.AddListener(() =>
                {
                    D.shop.PurchaseProduct(product);
                    // Checked after the purchase: if the purchase did not go through, the product
                    // stays unowned and is not used.
                    if (product.IsOwned())
                    {
                        D.shop.UseProduct(product);
                    }
                });
            }
            else
            {
                // The store's metadata is null until IAP has initialized.
                var metadata = D.iapStore.GetProductMetadata(product);
                // An empty label stands in while no metadata is available.
                _priceText.text = metadata != null ? metadata.localizedPriceString : "";
                _button.onClick.AddListener(() => D.iapStore.BuyProduct(product));
            }
        }
    }
}
