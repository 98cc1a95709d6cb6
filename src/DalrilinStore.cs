/*
 * Sells the configured Items through Google Play in-app billing and reports results by item name
 * through static events. Awake builds a table that maps currency codes to cultures and sets one
 * placeholder price per item. Once billing reports support, Restore queries the inventory, which
 * fills localized prices and passes owned purchases through the purchase-success handler again.
 * Purchase records the chosen item in itemPurchase, and the failure handler and Cancel report that
 * item's name. Consumable products are consumed as soon as a purchase succeeds, and every success
 * reports a quantity of 1.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using UnityEngine;

public class DalrilinStore : DalrilinSingleton<DalrilinStore>
{
	[Serializable]
	public class Item
	{
		public string name;
		public string googleID;
		public string appleID;
		public string amazonID;
		public string samsungID;
		public string microsoftID;
		public string fortumoID;
		public string infomediaID;
		public string playphoneID;
		/// <summary>
		/// Consumables are consumed right after purchase, and only they are queried by Restore.
		/// </summary>
		public bool consumable;
	}
	
	public static event Callback<string, int> OnPurchaseSuccess = (string a, int b) => {};
	/// <summary>
	/// The second argument is true when the failure counts as a user cancellation.
	/// </summary>
	public static event Callback<string, bool> OnPurchaseFail = (string a, bool b) => {};
	public static event Callback<string> OnConfirmRequired = (string a) => {};

	[SerializeField] string googlePrivateKey = string.Empty;
	[SerializeField] string infomediaUsername = string.Empty;
	[SerializeField] string infomediaPassword = string.Empty;
	[SerializeField] string infomediaBPID = string.Empty;
	[SerializeField] List<Item> items = new List<Item>();
	
	/// <summary>
	/// Parallel to items: prices[i] is the display price of items[i], and stays "0.00" until the
	/// inventory reports it.
	/// </summary>
	List<string> prices = new List<string>();
	Dictionary<string, CultureInfo> cultureInfos = new Dictionary<string, CultureInfo>();
	
	Item itemPurchase;
	bool confirmRequired;
	bool billingSupported;

	public static ReadOnlyCollection<Item> Items
	{
		// Read-only view over the live list, not a copy.
		get { return new ReadOnlyCollection<Item>(DalrilinSingleton<DalrilinStore>.Instance.items); }
	}

	public static ReadOnlyCollection<string> Prices
	{
		get { return new ReadOnlyCollection<string>(DalrilinSingleton<DalrilinStore>.Instance.prices); }
	}

	public static bool CanPurchase
	{
		get { return DalrilinSingleton<DalrilinStore>.Instance.CanPurchaseInternal; }
	}

	public static void Purchase(string name)
	{
		// Items are found by their configured name; an unknown name is logged and nothing is
		// bought.
		int ix = DalrilinSingleton<DalrilinStore>.Instance.items.FindIndex(i => i.name == name);
		if(ix == -1)
		{
			Debug.LogError("Missing IAP with name '" + name + "'.");
			return;
		}
		
		DalrilinSingleton<DalrilinStore>.Instance.itemPurchase = DalrilinSingleton<DalrilinStore>.Instance.items[ix];
		DalrilinSingleton<DalrilinStore>.Instance.PurchaseInternal();
	}

	public static void Purchase(int ix)
	{
		if(ix < 0 || ix >= DalrilinSingleton<DalrilinStore>.Instance.items.Count)
		{
			Debug.LogError("Missing IAP with index '" + ix + "'.");
			return;
		}
		
		DalrilinSingleton<DalrilinStore>.Instance.itemPurchase = DalrilinSingleton<DalrilinStore>.Instance.items[ix];
		DalrilinSingleton<DalrilinStore>.Instance.PurchaseInternal();
	}

	public static void Confirm()
	{
		// Does nothing unless a confirmation is pending; the flag is cleared first, so a second
		// call is ignored.
		if(!DalrilinSingleton<DalrilinStore>.Instance.confirmRequired) return;
		DalrilinSingleton<DalrilinStore>.Instance.confirmRequired = false;
		
		DalrilinSingleton<DalrilinStore>.Instance.ConfirmInternal();
	}

	public static void Cancel()
	{
		if(!DalrilinSingleton<DalrilinStore>.Instance.confirmRequired) return;
		DalrilinSingleton<DalrilinStore>.Instance.confirmRequired = false;
		
		// Cancelling is reported as a failure flagged as a cancellation (true).
		OnPurchaseFail(DalrilinSingleton<DalrilinStore>.Instance.itemPurchase.name, true);
	}

	public static void Restore()
	{
		DalrilinSingleton<DalrilinStore>.Instance.RestoreInternal();
	}

	void Awake()
	{
		CultureInfo[] cInfoList = CultureInfo.GetCultures(CultureTypes.AllCultures);
		for(int i = 0; i < cInfoList.Length; i++)
		{
			try
			{
				// RegionInfo throws ArgumentException for cultures that have no region, such as
				// neutral ones, and Add throws it for a currency code already in the table. The
				// first culture found for each currency code is therefore kept.
				RegionInfo regInfo = new RegionInfo(cInfoList[i].LCID);
				string key = regInfo.ISOCurrencySymbol;
				cultureInfos.Add(key, cInfoList[i]);
			}
			catch(ArgumentException) {}
		}
		
		for(int i = 0; i < items.Count; i++)
		{
			// One placeholder per item keeps prices the same length as items.
			prices.Add("0.00");
		}
	}

	string FormatPrice(double price, string currencyCode)
	{
		// Uses the culture's currency format; a currency code missing from the table falls back to
		// a plain two-decimal number with no symbol.
		try { return price.ToString("C", cultureInfos[currencyCode]); }
		catch(KeyNotFoundException) { return price.ToString("0.00"); }
	}
	
	void ConfirmRequired()
	{
		confirmRequired = true;
		OnConfirmRequired(itemPurchase.name);
	}

	bool CanPurchaseInternal
	{
		get { return billingSupported; }
	}
	
#region GoogleIAB
	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += GoogleIABManager_OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent += GoogleIABManager_OnBillingNotSupported;
		GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += GoogleIABManager_OnPurchaseFailed;
		GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_OnInventorySucceded;
		GoogleIABManager.queryInventoryFailedEvent += GoogleIABManager_OnInventoryFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += GoogleIABManager_OnConsumePurchaseSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent += GoogleIABManager_OnConsumePurchaseFailed;
	}
	
	void OnDisable()
	{
		GoogleIABManager.billingSupportedEvent -= GoogleIABManager_OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= GoogleIABManager_OnBillingNotSupported;
		GoogleIABManager.purchaseSucceededEvent -= GoogleIABManager_OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= GoogleIABManager_OnPurchaseFailed;
		GoogleIABManager.queryInventorySucceededEvent -= GoogleIABManager_OnInventorySucceded;
		GoogleIABManager.queryInventoryFailedEvent -= GoogleIABManager_OnInventoryFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= GoogleIABManager_OnConsumePurchaseSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent -= GoogleIABManager_OnConsumePurchaseFailed;
	}
	
	void Start()
	{
		GoogleIAB.init(googlePrivateKey);
	}
	
	void OnDestroy()
	{
		GoogleIAB.unbindService();
	}
	
	void GoogleIABManager_OnBillingSupported()
	{
		billingSupported = true;
		// Once support is confirmed, an inventory query runs, which fills prices and passes owned
		// purchases through the success handler again.
		Restore();
	}
	
	void GoogleIABManager_OnBillingNotSupported(string error)
	{
		billingSupported = false;
		Debug.LogError("[DalrilinStore]: " + error);
	}
	
	void GoogleIABManager_OnPurchaseSucceeded(GooglePurchase purchase)
	{
		// Products not listed in items are ignored.
		int ix = items.FindIndex(i => i.googleID == purchase.productId);
		if(ix == -1) return;

		if(items[ix].consumable)
			GoogleIAB.consumeProduct(purchase.productId);

		OnPurchaseSuccess(items[ix].name, 1);
	}

	void GoogleIABManager_OnPurchaseFailed(string error)
	{
		// The error counts as a cancellation when its text contains "cancel", compared
		// case-sensitively.
		OnPurchaseFail(itemPurchase.name, error.Contains("cancel"));
		Debug.LogError("[DalrilinStore]: " + error);
	}

	void GoogleIABManager_OnInventorySucceded(List<GooglePurchase> purchases, List<GoogleSkuInfo> infos)
	{
		for(int i = 0; i < infos.Count; i++)
		{
			int ix = items.FindIndex(item => item.googleID == infos[i].productId);
			if(ix == -1) continue;

			// Micros are millionths of the currency unit, and dividing by 10000 keeps whole cents,
			// truncating the rest. Example: 1990000 micros gives 199, and 199 / 100 gives 1.99.
			long micros = infos[i].priceAmountMicros / 10000L;
			prices[ix] = FormatPrice((micros / 100d), infos[i].priceCurrencyCode);
		}

		// Each purchase the inventory returns is handled as a new success, so owned consumables
		// are consumed and announced again.
		for(int i = 0; i < purchases.Count; i++)
			GoogleIABManager_OnPurchaseSucceeded(purchases[i]);
	}
	
	void GoogleIABManager_OnInventoryFailed(string error)
	{
		Debug.LogError("[DalrilinStore]: " + error);
	}

	void GoogleIABManager_OnConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		
	}
	
	void GoogleIABManager_OnConsumePurchaseFailed(string error)
	{
		Debug.LogError("[DalrilinStore]: " + error);
	}

	void PurchaseInternal()
	{	
		// Uses only the Google product id of the item chosen in Purchase.
		GoogleIAB.purchaseProduct(itemPurchase.googleID);
	}

	void ConfirmInternal()
	{
		throw new System.NotSupportedException();
	}

	void RestoreInternal()
	{
		List<string> skus = new List<string>();
		// Only consumable product ids are queried, so the inventory fills prices only for
		// consumables.
		for(int i = 0; i < items.Count; i++)
		{
			if(items[i].consumable)
				skus.Add(items[i].googleID);
		}
		
		GoogleIAB.queryInventory(skus.ToArray());
	}
	#endregion
}
