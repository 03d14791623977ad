/*
 * Draws a button for each IAP-status shop product, showing its store title and price, and buys the
 * product on click; missing metadata shows a label with the store id instead, and nothing draws
 * until D.didInit.
 */
using System.Linq;
using ProjectSwing;
using ProjectSwing.Initialization;
using ProjectSwing.Shop.Backend;
using UnityEngine;

public class IAPTest : DependentMonoBehaviour
{
	private void OnGUI()
	{
		if (!D.didInit)
			return;

		foreach (var product in D.shop.allProducts.Where(p => p.model.status == ItemStatus.IAP))
		{
			var metadata = D.iapStore.GetProductMetadata(product);
			if (metadata == null)
			{
				GUILayout.Label($"Metadata for {D.shop.GetIAPStoreId(product)} is null!");
				continue;
			}
			if (GUILayout.Button($"{metadata.localizedTitle} | {metadata.localizedPriceString}"))
			{
				D.iapStore.BuyProduct(product);
			}
		}
	}
}
