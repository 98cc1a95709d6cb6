// Stand-in for the Google billing plugin (GoogleIABManager): the billing events. GoogleIAB queues
// them, and a hidden object created on demand raises them from its Update on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
#pragma warning disable 67 // never raised: billing is always supported and queries never fail
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore 67
	public static event Action<string> consumePurchaseFailedEvent;
	public static event Action billingSupportedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

	static GoogleIABManager instance;
	// Posted events move to ready at the next Update and are raised at the one after, so they
	// always come on a later frame than the call.
	static List<Action> pending = new List<Action>();
	static List<Action> ready = new List<Action>();

	internal static void Post(Action raise)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			UnityEngine.Object.DontDestroyOnLoad(go);
			instance = go.AddComponent<GoogleIABManager>();
		}

		pending.Add(raise);
	}

	void Update()
	{
		List<Action> due = ready;
		ready = pending;
		pending = new List<Action>();

		foreach (Action raise in due)
			raise();
	}

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null) billingSupportedEvent();
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
	}
}
