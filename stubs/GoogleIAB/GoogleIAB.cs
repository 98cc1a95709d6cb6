// Stand-in for the Google billing plugin (GoogleIAB): billing is supported, no sku has a price until
// a test gives one with TestSetPrice, and no payment is made (purchases fail) unless a test calls
// TestSetPaying(true). A paid purchase is owned until consumed. Answers come as GoogleIABManager
// events on a later frame.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	static bool paying;
	static readonly Dictionary<string, GoogleSkuInfo> prices = new Dictionary<string, GoogleSkuInfo>();
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

	/// <summary>Test hook: when true, purchases succeed.</summary>
	public static void TestSetPaying(bool paying)
	{
		GoogleIAB.paying = paying;
	}

	/// <summary>Test hook: the sku's price, in millionths of the currency.</summary>
	public static void TestSetPrice(string sku, long micros, string currencyCode)
	{
		prices[sku] = new GoogleSkuInfo { productId = sku, priceAmountMicros = micros, priceCurrencyCode = currencyCode };
	}

	public static void init(string publicKey)
	{
		GoogleIABManager.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void unbindService()
	{
		Debug.Log("[GoogleIAB stand-in]: unbindService.");
	}

	/// <summary>Answers the prices of the asked skus that have one, and every purchase not consumed.</summary>
	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
			if (prices.ContainsKey(sku))
				infos.Add(prices[sku]);
		List<GooglePurchase> purchases = new List<GooglePurchase>(owned);
		GoogleIABManager.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos));
	}

	public static void purchaseProduct(string sku)
	{
		if (paying)
		{
			GooglePurchase purchase = new GooglePurchase { productId = sku };
			owned.Add(purchase);
			GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
		}
		else
			GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseFailed("Payment declined: billing stand-in, no money taken."));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (owned.Remove(purchase))
			GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
		else
			GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("Not owned: " + sku + "."));
	}
}
