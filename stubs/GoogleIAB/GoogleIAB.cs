// Stand-in for the Google billing plugin (GoogleIAB): billing is supported, nothing is owned and
// no payment is made (purchases fail) unless a test calls TestSetPaying(true). Answers come as
// GoogleIABManager events on a later frame.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	static bool paying;

	/// <summary>Test hook: when true, purchases succeed.</summary>
	public static void TestSetPaying(bool paying)
	{
		GoogleIAB.paying = paying;
	}

	public static void init(string publicKey)
	{
		GoogleIABManager.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void unbindService()
	{
		Debug.Log("[GoogleIAB stand-in]: unbindService.");
	}

	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>()));
	}

	public static void purchaseProduct(string sku)
	{
		if (paying)
			GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase { productId = sku }));
		else
			GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseFailed("Payment declined: billing stand-in, no money taken."));
	}

	public static void consumeProduct(string sku)
	{
		GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(new GooglePurchase { productId = sku }));
	}
}
