/*
 * Connects shop products to Unity IAP. Once a product list exists, every product with IAP status
 * is registered as a non-consumable under its store ID, and Unity purchasing is initialized with
 * this object as the listener. The controller passed to OnInitialized is kept in static fields.
 * Before it arrives, GetProductMetadata returns null and BuyProduct throws. A completed store
 * purchase is matched back to its shop product by store ID, handed to PurchaseProduct without the
 * price, and then used.
 */
using System;
using System.Linq;
using Beldaria.Logging;
using Beldaria.Utility;
using ProjectSwing;
using ProjectSwing.Shop.Backend;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPStore : IStoreListener
{
	/// <summary>
	/// Static, so every instance shares it; it is set only in OnInitialized and is null until then.
	/// </summary>
	private static IStoreController _storeController;
	private static IExtensionProvider _extensionProvider;

	public event Action initialized;

	public IAPStore()
	{
		// The callback subscribes Initialize to updatedProducts, so the IAP catalogue is rebuilt
		// whenever the product list changes. It also calls Initialize at once if a list is already
		// present.
		D.InvokeWhenInitialized(() =>
			{
				D.shop.updatedProducts += Initialize;

				if(D.shop.allProducts != null)
				{
					Initialize();
				}
			});
	}

	private void Initialize()
	{
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		// Only products whose status is IAP are registered; all others are skipped.
		var allIAPProducts = D.shop.allProducts.Where(p => p.model.status == ItemStatus.IAP);

		foreach(var product in allIAPProducts)
		{
			builder.AddProduct(D.shop.GetIAPStoreId(product), UnityEngine.Purchasing.ProductType.NonConsumable);
		}

		// Initialization is asynchronous, and the result comes back through OnInitialized or
		// OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}

	public ProductMetadata GetProductMetadata(IShopProduct iapProduct)
	{
		if(_storeController == null)
			return null;

		var product = GetProduct(iapProduct);
		// A product that is unknown or unavailable gives null, the same result as calling before
		// initialization.
		if(product == null || !product.availableToPurchase)
			return null;

		return product.metadata;
	}

	public void BuyProduct(IShopProduct iapProduct)
	{
		// Unlike GetProductMetadata, buying before initialization is an error rather than a null
		// result.
		if(_storeController == null)
			throw new InvalidOperationException("Trying to buy product before IAP initialized.");

		var product = GetProduct(iapProduct);
		// GetProduct has already logged the reason, so an unavailable product is ignored without
		// error.
		if(product == null || !product.availableToPurchase)
			return;

		_storeController.InitiatePurchase(product);
	}

	/// <summary>
	/// Returns null for a non-IAP item or an unknown store ID. An unavailable product is still
	/// returned, so callers must check availableToPurchase.
	/// </summary>
	private Product GetProduct(IShopProduct iapProduct)
	{
		if(iapProduct.model.status != ItemStatus.IAP)
		{
			Log.Error("Tried getting IAP Product for non-IAP item: " + iapProduct.id);
			return null;
		}

		string storeId = D.shop.GetIAPStoreId(iapProduct);
		var product = _storeController.products.WithID(storeId);

		if(product == null)
		{
			Log.Error("Could not find product with specified ID: " + storeId);
		}
		else if(!product.availableToPurchase)
		{
			Log.Warning("The following product is not available to purchase: " + storeId);
		}

		return product;
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Log.Info("IAP initialized succesfully!");
		_storeController = controller;
		_extensionProvider = extensions;

		initialized.SafeInvoke();
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Log.Warning("IAP initialization failed. Reason: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		string storeProductId = args.purchasedProduct.definition.id;
		IShopProduct iapProduct = D.shop.GetProductFromIAPId(storeProductId);

		if(iapProduct == null)
		{
			Log.Error($"Product for store ID: {storeProductId} does not exist!");
			// Pending leaves the transaction unconfirmed in Unity IAP instead of completing it.
			return PurchaseProcessingResult.Pending;
		}

		// usePrice: false is passed because the payment went through the store.
		D.shop.PurchaseProduct(iapProduct, usePrice: false);
		iapProduct.Use();

		// Complete tells Unity IAP the purchase has been processed.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Log.Warning($"IAP Purchase failed. Product: '{product.definition.id}', PurchaseFailureReason: {failureReason}");
	}
}
