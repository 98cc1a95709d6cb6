/*
 * Tests coin, gem and energy balances, energy regeneration, the currency bar, the energy,
 * currency, purchase, store, offer, unlock, reward and wheel popups, and the billing flow. Each
 * test builds only the scene objects its UI classes look up, using World.Make paths and tk2d
 * components, then drives them with simulated clicks and World.Frames. The prefs classes
 * (CurrencyPrefs, StorePrefs, StatsPrefs) are static, so their values carry from one test to the
 * next. For that reason tests set balances through Balances and store state through ResetStore,
 * and compare the stat counters only against a snapshot taken at the start.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Currency, energy, billing, store, rewards and the popups that sell or give them.
/// Each test sets the balances and store state it needs; Dispose removes the roots built here.
/// </summary>
public class EconomyTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for every test, so World.Start runs once before each test.
	/// </summary>
	public EconomyTests()
	{
		World.Start();
	}

	public void Dispose()
	{
		// These are the roots that the tests and the Make helpers below build.
		World.Remove("CurrencyHUD", "Currency", "Purchase", "Energy", "Store", "Offer", "LevelSelect", "Reward",
			"WheelOfFortune", "EconomyBadge", "EconomyPowerUp");
	}

	[Fact]
	public void SpendingAndBalanceEvents()
	{
		Balances(100, 10, 3);
		// The counters persist across tests, so only their change from these snapshots is checked.
		int coinsSpent = StatsPrefs.CoinsSpent, gemsSpent = StatsPrefs.GemsSpent, energySpent = StatsPrefs.EnergySpent;
		int coinsCollected = StatsPrefs.CoinsCollected;
		int events = BalanceEvents(() =>
		{
			Assert.True(Currency.TrySpendCoins(40));
			Assert.True(Currency.TrySpendGems(10));
			Assert.True(Currency.TrySpendEnergy(1));
			Currency.Coins += 50;
			Currency.Energy = 99;
		});
		// Five events come from three spends, the += on coins and the set on energy, one each.
		// Coins go 100 - 40 + 50 = 110 and gems go 10 - 10 = 0.
		Assert.Equal(5, events);
		Assert.Equal(110, Currency.Coins);
		Assert.Equal(0, Currency.Gems);
		// Energy is capped at the limit.
		Assert.Equal(Currency.EnergyLimit, Currency.Energy);
		Assert.Equal(coinsSpent + 40, StatsPrefs.CoinsSpent);
		Assert.Equal(gemsSpent + 10, StatsPrefs.GemsSpent);
		Assert.Equal(energySpent + 1, StatsPrefs.EnergySpent);
		// Adding coins with += counts as collected coins, just as TrySpend counts as spent.
		Assert.Equal(coinsCollected + 50, StatsPrefs.CoinsCollected);
	}

	[Fact]
	public void SpendingMoreThanTheBalanceIsRefusedAndChangesNothing()
	{
		// Energy 0 makes even a spend of 1 fail. Coins at 11 and gems at 3 are each one more than
		// the balance.
		Balances(10, 2, 0);
		int spent = StatsPrefs.CoinsSpent + StatsPrefs.GemsSpent + StatsPrefs.EnergySpent;
		int events = BalanceEvents(() =>
		{
			Assert.False(Currency.TrySpendCoins(11));
			Assert.False(Currency.TrySpendGems(3));
			Assert.False(Currency.TrySpendEnergy(1));
		});
		Assert.Equal(0, events);
		Assert.Equal(10, Currency.Coins);
		Assert.Equal(2, Currency.Gems);
		Assert.Equal(0, Currency.Energy);
		// The sum of the three spent counters must be unchanged, because a refused spend adds to
		// none of them.
		Assert.Equal(spent, StatsPrefs.CoinsSpent + StatsPrefs.GemsSpent + StatsPrefs.EnergySpent);
	}

	[Fact]
	public void EnergyRegeneratesOnePointPerPeriod()
	{
		// The stamp is cleared first, so setting energy below the limit on the next line starts a
		// fresh timer stamped with the current time.
		StopEnergyTimer();
		int ticks = 0;
		Callback tick = () => ticks++;
		Energy.OnTick += tick;
		try
		{
			Currency.Energy = 3;
			int start = CurrencyPrefs.EnergyTime;
			// The stamp is taken within a second of the wall clock.
			Assert.InRange(DateTimeExt.Timestamp - start, 0, 1);
			World.Frames(50);
			// OnTick fires while frames run, but no point is credited before a full period has
			// passed.
			Assert.True(ticks >= 2);
			Assert.Equal(3, Currency.Energy);

			// A period and a second have passed since the stamp (the clock is the real one).
			CurrencyPrefs.EnergyTime -= Energy.config.time + 1;
			World.Frames(25);
			Assert.Equal(4, Currency.Energy);
			// With period T, the stamp is moved to start - T - 1. One point is credited and the
			// stamp advances by T, which gives start - 1. The leftover second is kept, not
			// dropped.
			Assert.Equal(start - 1, CurrencyPrefs.EnergyTime);
		}
		finally
		{
			Energy.OnTick -= tick;
		}
	}

	[Fact]
	public void EnergyCatchesUpOnMissedPeriodsAndStopsAtTheLimit()
	{
		StopEnergyTimer();
		int time = Energy.config.time;
		int now = DateTimeExt.Timestamp;
		// Two whole periods plus 100 seconds have passed. Energy goes 1 -> 3 and the stamp
		// advances by 2T to now - 100.
		CurrencyPrefs.EnergyTime = now - 2 * time - 100;
		Currency.Energy = 1;
		World.Frames(2);
		Assert.Equal(3, Currency.Energy);
		Assert.Equal(now - 100, CurrencyPrefs.EnergyTime);

		// Ten periods from 3 would pass the limit. Energy stops at the limit and the stamp is
		// cleared to 0 once energy is full.
		CurrencyPrefs.EnergyTime = now - 10 * time;
		World.Frames(25);
		Assert.Equal(Currency.EnergyLimit, Currency.Energy);
		Assert.Equal(0, CurrencyPrefs.EnergyTime);
	}

	[Fact]
	public void CurrencyHudShowsBalancesWhileAcquired()
	{
		// MakeHud parks the bar at (0, 2), its hidden position. Acquire slides it to (0, 0).
		MakeHud();
		World.Frames(1);
		Balances(123, 7, 2);
		GameObject hud = World.Make("/CurrencyHUD/CurrencyHUD");

		CurrencyHUD.Acquire();
		CurrencyHUD.Acquire();
		World.Frames(15);
		Assert.Equal(new Vector3(0, 0), hud.transform.localPosition);
		Assert.Equal("123", Text("/CurrencyHUD/CurrencyHUD/Left/CoinsBoard/ValueText"));
		Assert.Equal("7", Text("/CurrencyHUD/CurrencyHUD/Left/GemsBoard/ValueText"));
		// Energy is shown as balance/limit, with 5 as the limit while it is not raised.
		Assert.Equal("2/5", Text("/CurrencyHUD/CurrencyHUD/EnergyBoard/ValueText"));
		Assert.StartsWith("+1 in ", Text("/CurrencyHUD/CurrencyHUD/EnergyBoard/Next"));
		Currency.Coins = 456;
		// The text follows the new balance without waiting a frame.
		Assert.Equal("456", Text("/CurrencyHUD/CurrencyHUD/Left/CoinsBoard/ValueText"));

		// Held twice: the first release keeps it shown, the second slides it out.
		CurrencyHUD.Release();
		World.Frames(15);
		Assert.Equal(new Vector3(0, 0), hud.transform.localPosition);
		CurrencyHUD.Release();
		World.Frames(15);
		Assert.Equal(new Vector3(0, 2), hud.transform.localPosition);
	}

	[Fact]
	public void EnergyPopupRefillsAndRaisesTheLimit()
	{
		MakeHud();
		const string p = "/Energy/PopupEnergy";
		// Children are made before EnergyUI is added, so that its lookups find them.
		World.Make(p).AddComponent<Popup>();
		AddText(p + "/Energy");
		AddText(p + "/Next");
		AddItem(p + "/ButtonRefill");
		AddText(p + "/LabelIncreaseLimit/Value");
		MakeBuyButton(p + "/ButtonBuyIncreaseLimit");
		AddItem(p + "/ButtonAskFriend");
		AddItem(p + "/ButtonClose");
		World.Make("/Energy").AddComponent<EnergyUI>();
		World.Frames(1);
		Balances(0, 70, 1);
		// Clearing these extras lets the limit purchase below be offered.
		StorePrefs.IsExtraPurchased[2] = false;
		StorePrefs.IsExtraPurchased[3] = false;

		Click("/CurrencyHUD/CurrencyHUD/EnergyBoard/ButtonPlus");
		Assert.True(EnergyUI.Popup.IsVisible);
		Assert.Equal("1/5", Text(p + "/Energy"));
		Click(p + "/ButtonRefill");
		// The refill takes 70 -> 50 gems and fills energy from 1 to the limit of 5.
		Assert.Equal(50, Currency.Gems);
		Assert.Equal(5, Currency.Energy);

		Click(p + "/ButtonBuyIncreaseLimit");
		Assert.Equal(0, Currency.Gems);
		Assert.True(Store.IsExtraPurchased(2));
		// The limit extra (index 2) costs the remaining 50 gems and raises the limit to 8. The
		// text then reads 5/8 and the buy button is hidden.
		Assert.Equal(8, Currency.EnergyLimit);
		Assert.Equal("5/8", Text(p + "/Energy"));
		Assert.False(World.Make(p + "/ButtonBuyIncreaseLimit").activeSelf);

		// Logged out, Ask opens the Facebook sign-in offer (a stand-in popup for the Social scene's).
		FB.TestSignOut();
		// PopupOffer is a static property written through reflection. The earlier value is put
		// back in the finally block so that other tests see it unchanged.
		PropertyInfo offer = typeof(SocialUI).GetProperty("PopupOffer");
		object previous = offer.GetValue(null);
		offer.SetValue(null, World.Make("/Energy/SocialOffer").AddComponent<Popup>());
		try
		{
			Click(p + "/ButtonAskFriend");
			Assert.True(SocialUI.PopupOffer.IsVisible);
		}
		finally
		{
			offer.SetValue(null, previous);
		}

		Click(p + "/ButtonClose");
		World.Frames(15);
		Assert.False(EnergyUI.Popup.gameObject.activeSelf);
		// This undoes the raised limit and the purchase, so that later tests see a limit of 5
		// again.
		CurrencyPrefs.EnergyLimitIncreased = false;
		StorePrefs.IsExtraPurchased[2] = false;
	}

	[Fact]
	public void BuyingCurrencyPacks()
	{
		MakeHud();
		MakeCurrencyUI();
		MakePurchaseUI();
		World.Frames(1);
		Balances(0, 10, 5);

		// The gems board's plus button opens the currency popup on tab 1.
		Click("/CurrencyHUD/CurrencyHUD/Left/GemsBoard/ButtonPlus");
		Assert.True(CurrencyUI.Popup.IsVisible);
		Assert.Equal(1, World.Make("/Currency/PopupCurrency/Tabs").GetComponent<tk2dUIToggleButtonGroup>().SelectedIndex);
		// Pack descriptions read base amount plus bonus, as here for coin pack 1.
		Assert.Equal("2500+250", Text("/Currency/PopupCurrency/Content/Coins/#1/Description"));

		// Coin pack 0 costs 10 gems.
		Click("/Currency/PopupCurrency/Content/Coins/#0/ButtonBuy");
		Assert.Equal(0, Currency.Gems);
		Assert.Equal(1000, Currency.Coins);

		// Gem pack 1 is paid with money; the billing stand-in answers unpaid.
		Click("/Currency/PopupCurrency/Content/Gems/#1/ButtonBuy");
		// The purchase is answered in a later frame, so the test waits for the fail popup.
		World.Until(() => PurchaseUI.PopupFail.IsVisible);
		Assert.Equal("Buying Pouch of Gems failed.", Text("/Purchase/PopupFail/Text"));
		Assert.Equal(0, Currency.Gems);
	}

	[Fact]
	public void BillingCreditsGemsOnlyOncePaid()
	{
		MakeHud();
		MakeCurrencyUI();
		MakePurchaseUI();
		World.Frames(1);
		Balances(0, 0, 5);
		CurrencyUI.ShowTab(1);
		// Tab 1 is shown first, so that pack 1's buy button exists and is active.
		tk2dUIItem buy = World.Make("/Currency/PopupCurrency/Content/Gems/#1/ButtonBuy").GetComponent<tk2dUIItem>();

		GoogleIAB.TestSetPaying(false);
		buy.SimulateClick();
		// The button stays disabled while the billing request is open and turns back on once it is
		// answered.
		Assert.False(buy.enabled);
		World.Until(() => buy.enabled);
		World.Frames(2);
		// An unpaid answer credits nothing and shows no success popup.
		Assert.Equal(0, Currency.Gems);
		Assert.False(PurchaseUI.PopupSuccess.IsVisible);

		GoogleIAB.TestSetPaying(true);
		try
		{
			buy.SimulateClick();
			World.Until(() => PurchaseUI.PopupSuccess.IsVisible);
			World.Frames(2);
		}
		finally
		{
			// Paying is turned off again even if the wait fails, because later tests expect unpaid
			// answers.
			GoogleIAB.TestSetPaying(false);
		}
		// Gems go from 0 to 55 for this pack, and the button is enabled again afterwards.
		Assert.Equal(50 + 5, Currency.Gems);
		Assert.True(buy.enabled);
	}

	// A priced sku shows its price; a purchase paid while the store was away is credited, and
	// consumed, at the next restore.
	[Fact]
	public void BillingFetchesPricesAndRestoresOwnedPurchases()
	{
		// Billing answers "supported" to the init at start, and the store then queries the inventory.
		World.Until(() => DalrilinStore.CanPurchase);
		World.Frames(3);
		// The store component lives on the Dalrilin root made at start.
		DalrilinStore store = GameObject.Find("/Dalrilin").GetComponent<DalrilinStore>();
		List<string> succeeded = new List<string>();
		Callback<string, int> success = (name, count) => succeeded.Add(name);
		DalrilinStore.OnPurchaseSuccess += success;
		// The price is given in micro-units, so 990000 is 0.99 in USD.
		GoogleIAB.TestSetPrice("gems_2", 990000, "USD");
		GoogleIAB.TestSetPaying(true);
		try
		{
			// While the component is disabled it does not handle the purchase answer. The paid
			// purchase stays owned and uncredited until Restore.
			store.enabled = false;
			DalrilinStore.Purchase("Bag of Gems");
			World.Frames(3);
			store.enabled = true;
			DalrilinStore.Restore();
			World.Frames(3);
			Assert.Contains("0.99", DalrilinStore.Prices[1]);
			// The first restore credits the owned purchase and consumes it.
			Assert.Equal(new[] { "Bag of Gems" }, succeeded);
			DalrilinStore.Restore();
			World.Frames(3);
			// The second restore finds nothing owned, so there is no second credit.
			Assert.Single(succeeded);
		}
		finally
		{
			DalrilinStore.OnPurchaseSuccess -= success;
			GoogleIAB.TestSetPaying(false);
			store.enabled = true;
		}
	}

	[Fact]
	public void FreeGemsForALikeComeAfterFiveSeconds()
	{
		MakeHud();
		MakeCurrencyUI();
		World.Frames(1);
		Balances(0, 0, 5);
		// The flag is cleared so that the like slot is offered. The flag is cleared again at the
		// end.
		CurrencyPrefs.HasLikedFacebookPage = false;
		const string s = "/Currency/PopupCurrency/Content/FreeGems/#";

		Click("/CurrencyHUD/CurrencyHUD/Left/FreeGems/Button");
		// The free-gems button opens the same popup on tab 2.
		Assert.Equal(2, World.Make("/Currency/PopupCurrency/Tabs").GetComponent<tk2dUIToggleButtonGroup>().SelectedIndex);
		// No video is available, so its slot has no button.
		Assert.False(World.Make(s + "2/ButtonGo").activeSelf);
		Assert.Equal("+2", Text(s + "0/Reward/Count"));
		Click(s + "0/ButtonGo");
		Assert.True(CurrencyPrefs.HasLikedFacebookPage);
		// Liking is recorded and the button hidden at once, but the gems come later.
		Assert.False(World.Make(s + "0/ButtonGo").activeSelf);
		World.Frames(90);
		Assert.Equal(0, Currency.Gems);
		World.Frames(15);
		// The two gems arrive between frame 90 and frame 105 after the click, and the slot then
		// shows its checkmark.
		Assert.Equal(2, Currency.Gems);
		Assert.True(World.Make(s + "0/Checkmark").activeSelf);
		CurrencyPrefs.HasLikedFacebookPage = false;
	}

	[Fact]
	public void StoreUpgradesConsumesAndSellsExtras()
	{
		ResetStore();
		Store.Upgrade(1);
		// Upgrading a locked power-up leaves its rank at 0.
		Assert.Equal(0, Store.GetRank(1));
		Store.UnlockPowerUp(1);
		for (int i = 0; i < 7; i++)
			Store.Upgrade(1);
		// Seven upgrades stop at rank 5.
		Assert.Equal(5, Store.GetRank(1));

		Store.AddItemAmount(1, 1);
		for (int i = 0; i < 4; i++)
			Assert.True(Store.ConsumeItem(1));
		Assert.False(Store.ConsumeItem(1));
		// The unlock grants 3 and AddItemAmount adds 1, so four consumes succeed and the fifth
		// returns false at 0.
		Assert.Equal(0, Store.GetItemAmount(1));

		Store.PurchaseExtra(0);
		Store.PurchaseExtra(1);
		Assert.False(Store.IsExtraPurchased(0));
		Assert.True(Store.IsExtraPurchased(1));
		ResetStore();
	}

	[Fact]
	public void StoreUnlocksGrantOnlyTheFirstTime()
	{
		ResetStore();
		Assert.True(Store.UnlockPowerUp(3));
		// The first unlock grants 3 of the power-up.
		Assert.Equal(3, Store.GetItemAmount(3));
		Store.ConsumeItem(3);
		Assert.False(Store.UnlockPowerUp(3));
		// A second unlock returns false and does not grant again, so the amount stays 3 - 1 = 2.
		Assert.Equal(2, Store.GetItemAmount(3));

		Assert.True(Store.UnlockCharacter(2));
		Assert.False(Store.UnlockCharacter(2));
		// Character 0 is unlocked by ResetStore, so unlocking it returns false.
		Assert.False(Store.UnlockCharacter(0));
		ResetStore();
	}

	[Fact]
	public void StoreUnlocksAndSelectsACharacter()
	{
		ResetStore();
		MakeHud();
		AddItem("/Store/PopupStore/ButtonClose");
		for (int i = 0; i < 3; i++)
		{
			string row = "/Store/PopupStore/Content/Characters/#" + i;
			World.Make(row + "/Badge");
			World.Make(row + "/ToggleSelect").AddComponent<tk2dUIToggleButton>();
			foreach (string button in new[] { "/ButtonBuyA", "/ButtonBuyB" })
			{
				AddItem(row + button);
				AddText(row + button + "/Text");
				World.Make(row + button + "/Icon").AddComponent<tk2dSprite>();
			}
			// Each row's view is an internal type, so it is added by name after its children
			// exist.
			AddInternal(World.Make(row), "StoreCharacterView");
		}
		World.Make("/Store/PopupStore").AddComponent<Popup>();
		World.Make("/Store").AddComponent<StoreUI>();
		World.Frames(1);
		Balances(6000, 0, 5);
		const string row1 = "/Store/PopupStore/Content/Characters/#1";

		StoreUI.Popup.Show();
		Assert.Equal("5000", Text(row1 + "/ButtonBuyA/Text"));
		Click(row1 + "/ButtonBuyA");
		// Character 1 costs 5000 coins, so coins go 6000 -> 1000. Its buy button is then hidden
		// and its select toggle shown.
		Assert.Equal(1000, Currency.Coins);
		Assert.True(Store.IsCharacterUnlocked(1));
		Assert.False(World.Make(row1 + "/ButtonBuyA").activeSelf);
		Assert.True(World.Make(row1 + "/ToggleSelect").activeSelf);

		World.Make(row1 + "/ToggleSelect").GetComponent<tk2dUIToggleButton>().IsOn = true;
		Assert.Equal(1, Store.GetCharacter());
		// Selecting row 1 turns row 0's toggle off.
		Assert.False(World.Make("/Store/PopupStore/Content/Characters/#0/ToggleSelect").GetComponent<tk2dUIToggleButton>().IsOn);
		ResetStore();
	}

	[Fact]
	public void PowerUpPackBoughtFromTheOffer()
	{
		// The current level is saved and reloaded in the finally block.
		string previous = Application.loadedLevelName;
		// On the map the offer does not pause a level.
		Application.LoadLevel("LevelSelect");
		World.Frames(1);
		try
		{
			ResetStore();
			// Power-up 0 is unlocked with none left, so its slot offers the pack.
			StorePrefs.IsPowerUpUnlocked[0] = true;
			Balances(300, 0, 5);
			const string p = "/Offer/PopupOffer";
			World.Make(p).AddComponent<Popup>();
			AddText(p + "/Title");
			AddText(p + "/Text");
			World.Make(p + "/IconFrame/Icon").AddComponent<tk2dSprite>();
			AddText(p + "/Amount");
			AddItem(p + "/ButtonNotNow");
			MakeBuyButton(p + "/ButtonBuy");
			World.Make("/Offer").AddComponent<OfferUI>();
			// A power-up slot (power-up 0) with none left shows "+".
			AddItem("/EconomyPowerUp");
			World.Make("/EconomyPowerUp/Icon").AddComponent<tk2dSprite>();
			AddText("/EconomyPowerUp/Amount");
			World.Make("/EconomyPowerUp/Plus").AddComponent<tk2dSprite>();
			AddInternal(World.Make("/EconomyPowerUp"), "PowerUpView");
			World.Frames(1);

			Click("/EconomyPowerUp");
			World.Frames(2);
			Assert.True(OfferUI.Popup.IsVisible);
			Assert.Equal("Colour Powder", Text(p + "/Title"));
			Assert.Equal("300", Text(p + "/ButtonBuy/Text"));
			Click(p + "/ButtonBuy");
			// The pack costs all 300 coins and adds 3 of power-up 0.
			Assert.Equal(0, Currency.Coins);
			Assert.Equal(3, Store.GetItemAmount(0));
			World.Frames(15);
			// The slot shows the new amount and hides its plus sign after some frames.
			Assert.Equal("3", Text("/EconomyPowerUp/Amount"));
			Assert.False(World.Make("/EconomyPowerUp/Plus").activeSelf);
		}
		finally
		{
			ResetStore();
			Application.LoadLevel(previous);
			World.Frames(1);
		}
	}

	[Fact]
	public void WinningTheUnlockLevelUnlocksAPowerUpAnnouncedOnTheMap()
	{
		ResetStore();
		// Earlier unlocks are drained so that Dequeue below returns this one.
		while (Unlock.HasUnlocked)
			Unlock.Dequeue();
		PropertyInfo level = typeof(Game).GetProperty("CurrentLevel");
		object previous = level.GetValue(null);
		// CurrentLevel is set through reflection to the first configured unlock level. The earlier
		// value is restored in the finally block.
		level.SetValue(null, Unlock.config.unlockPowerUpAtLevel[0]);
		try
		{
			// As Game.CoroutineWin calls it.
			Assert.True(Unlock.TryUnlock());
			// A second try at the same level unlocks nothing.
			Assert.False(Unlock.TryUnlock());
		}
		finally
		{
			level.SetValue(null, previous);
		}
		Assert.True(Store.IsPowerUpUnlocked(0));
		// Unlocking also grants 3 of power-up 0.
		Assert.Equal(3, Store.GetItemAmount(0));

		const string p = "/LevelSelect/PopupUnlock";
		World.Make(p).AddComponent<Popup>();
		AddText(p + "/Title");
		AddText(p + "/Text");
		World.Make(p + "/Carved/Frame").AddComponent<tk2dSprite>();
		World.Make(p + "/Carved/Frame/Icon").AddComponent<tk2dSprite>();
		AddItem(p + "/ButtonOK");
		World.Make("/LevelSelect").AddComponent<LevelSelectUnlockUI>();
		World.Frames(1);
		// As the map's CoroutineUnlocked does on the next visit.
		LevelSelectUnlockUI.PowerUpID = Unlock.Dequeue();
		LevelSelectUnlockUI.Popup.Show(false);
		// The single queued unlock was taken, so the queue is now empty.
		Assert.False(Unlock.HasUnlocked);
		Assert.Equal("Colour Powder unlocked!", Text(p + "/Title"));
		Assert.Equal(PowerUp.Icons[0], World.Make(p + "/Carved/Frame/Icon").GetComponent<tk2dSprite>().SpriteName);
		Click(p + "/ButtonOK");
		Assert.False(LevelSelectUnlockUI.Popup.IsVisible);
		ResetStore();
	}

	[Fact]
	public void StoreBadgeCountsAffordableUpgrades()
	{
		ResetStore();
		// Every extra and character is owned, so only power-up upgrades can add to the count.
		for (int i = 0; i < Store.config.extras.Length; i++)
			StorePrefs.IsExtraPurchased[i] = true;
		for (int i = 0; i < Store.config.characters.Length; i++)
			StorePrefs.IsCharacterUnlocked[i] = true;
		Store.UnlockPowerUp(0);
		Balances(499, 0, 5);
		GameObject badge = World.Make("/EconomyBadge");
		Renderer renderer = badge.AddComponent<Renderer>();
		AddText("/EconomyBadge/Text");
		Renderer textRenderer = World.Make("/EconomyBadge/Text").AddComponent<Renderer>();
		NotificationView view = badge.AddComponent<NotificationView>();
		// The private store flag is set through reflection so that this badge counts store
		// upgrades.
		typeof(NotificationView).GetField("store", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, true);
		World.Frames(2);
		Assert.False(renderer.enabled);
		// At 499 coins nothing is affordable, so both renderers are off.
		Assert.False(textRenderer.enabled);

		// The first upgrade of power-up 0 costs 500 coins.
		Currency.Coins = 500;
		Assert.True(renderer.enabled);
		Assert.True(textRenderer.enabled);
		// One coin more makes one upgrade affordable. The badge then shows at once with the count
		// 1.
		Assert.Equal("1", Text("/EconomyBadge/Text"));
		ResetStore();
	}

	[Fact]
	public void RewardPopupGivesTheRewardOnShow()
	{
		MakeRewardUI();
		World.Frames(1);
		Balances(0, 0, 5);
		RewardUI.RewardType = "Coins";
		RewardUI.RewardAmount = 100;

		RewardUI.Popup.Show();
		// Showing the popup credits the reward right away.
		Assert.Equal(100, Currency.Coins);
		Assert.Equal("+100", Text("/Reward/PopupReward/Carved/Reward/Count"));
		Assert.Equal("Coins", World.Make("/Reward/PopupReward/Carved/Reward/Icon").GetComponent<tk2dSprite>().SpriteName);
		Click("/Reward/PopupReward/ButtonClaim");
		Assert.False(RewardUI.Popup.IsVisible);
		// Claiming only closes the popup; it does not credit again.
		Assert.Equal(100, Currency.Coins);
	}

	[Fact]
	public void WheelOfFortuneSpinGivesAPrizeAndPricesTheNextSpin()
	{
		ResetStore();
		MakeHud();
		MakeRewardUI();
		const string p = "/WheelOfFortune/PopupWheelOfFortune";
		World.Make(p).AddComponent<Popup>();
		World.Make(p + "/Wheel");
		MakeBuyButton(p + "/ButtonSpin");
		AddItem(p + "/ButtonClose");
		World.Make("/WheelOfFortune").AddComponent<WheelOfFortuneUI>();
		World.Frames(1);
		// Full energy and locked power-ups leave the coins and gems prizes.
		Balances(0, 0, 5);
		// A spin cost of 0 makes the first spin free. The finally block sets it back to 0 for
		// other tests.
		WheelOfFortune.Cost = 0;
		try
		{
			WheelOfFortuneUI.Popup.Show();
			Assert.Equal("0", Text(p + "/ButtonSpin/Text"));
			Click(p + "/ButtonSpin");
			World.Frames(2);
			// After a spin the next one is priced at the configured gift price.
			Assert.Equal(Store.config.giftPrice, WheelOfFortune.Cost);
			Assert.Equal(Store.config.giftPrice.ToString(), Text(p + "/ButtonSpin/Text"));

			World.Until(() => RewardUI.Popup.IsVisible);
			// The wheel closes and the reward popup opens with the prize.
			Assert.False(WheelOfFortuneUI.Popup.IsVisible);
			// Only two prizes are left here: 100 coins or 2 gems.
			if (RewardUI.RewardType == "Coins")
				Assert.Equal(100, Currency.Coins);
			else
				Assert.Equal(("Gems", 2), (RewardUI.RewardType, Currency.Gems));
		}
		finally
		{
			WheelOfFortune.Cost = 0;
		}
	}

	/// <summary>How many coin, gem and energy change events the action raises.</summary>
	static int BalanceEvents(Action action)
	{
		// The same callback is attached to all three events, so each raise of any of them counts
		// once. It is detached in the finally block even if the action throws.
		int events = 0;
		Callback count = () => events++;
		Currency.OnCoinsChanged += count;
		Currency.OnGemsChanged += count;
		Currency.OnEnergyChanged += count;
		try
		{
			action();
		}
		finally
		{
			Currency.OnCoinsChanged -= count;
			Currency.OnGemsChanged -= count;
			Currency.OnEnergyChanged -= count;
		}
		return events;
	}

	static void Balances(int coins, int gems, int energy)
	{
		// The energy flags are cleared before energy is set, so that the set is capped at the base
		// limit.
		CurrencyPrefs.EnergyDisabled = false;
		CurrencyPrefs.EnergyLimitIncreased = false;
		Currency.Coins = coins;
		Currency.Gems = gems;
		Currency.Energy = energy;
	}

	/// <summary>Full energy until the regeneration timer has ended, then no stamp.</summary>
	static void StopEnergyTimer()
	{
		// With full energy, 25 frames let the regeneration timer end. The stamp is then cleared.
		Balances(0, 0, 5);
		World.Frames(25);
		CurrencyPrefs.EnergyTime = 0;
	}

	/// <summary>The store of a fresh save: nothing unlocked or bought but character 0, selected.</summary>
	static void ResetStore()
	{
		// New empty lists drop every earlier unlock, amount, rank and purchase.
		StorePrefs.IsPowerUpUnlocked = new SmartList<bool>();
		StorePrefs.PowerUpAmount = new SmartList<int>();
		StorePrefs.PowerUpRank = new SmartList<int>();
		StorePrefs.IsExtraPurchased = new SmartList<bool>();
		StorePrefs.IsCharacterUnlocked = new SmartList<bool>();
		// Character 0 is owned and selected, as in a fresh save.
		StorePrefs.IsCharacterUnlocked[0] = true;
		StorePrefs.CharacterID = 0;
	}

	/// <summary>
	/// The header bar. Its holder count is reset, since a destroyed bar leaves it at -1 for good.
	/// </summary>
	static void MakeHud()
	{
		const string h = "/CurrencyHUD/CurrencyHUD";
		foreach (string text in new[] { "/Left/CoinsBoard/ValueText", "/Left/GemsBoard/ValueText", "/EnergyBoard/ValueText", "/EnergyBoard/Next" })
			AddText(h + text);
		foreach (string button in new[] { "/Left/CoinsBoard/ButtonPlus", "/Left/CoinsBoard/Requests", "/Left/GemsBoard/ButtonPlus", "/Left/FreeGems/Button", "/EnergyBoard/ButtonPlus" })
			AddItem(h + button);
		// (0, 2) is the hidden position that Acquire slides the bar from.
		World.Make(h).transform.localPosition = new Vector3(0, 2);
		// The static private holder count is set to 0 through reflection before the bar is built.
		typeof(CurrencyHUD).GetField("semaphore", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
		World.Make("/CurrencyHUD").AddComponent<CurrencyHUD>();
	}

	static void MakeCurrencyUI()
	{
		const string p = "/Currency/PopupCurrency";
		World.Make(p).AddComponent<Popup>();
		World.Make(p + "/Tabs").AddComponent<tk2dUIToggleButtonGroup>();
		AddItem(p + "/ButtonClose");
		// Four packs are built for each of the coin and gem tabs. The pack views are added after
		// their children.
		foreach (string tab in new[] { "/Content/Coins/#", "/Content/Gems/#" })
			for (int i = 0; i < 4; i++)
			{
				AddText(p + tab + i + "/Description");
				World.Make(p + tab + i + "/TopDeal");
				MakeBuyButton(p + tab + i + "/ButtonBuy");
				World.Make(p + tab + i).AddComponent<CurrencyPackView>();
			}
		// Four free-gem slots are built, each with a reward view, a checkmark and a button.
		for (int i = 0; i < 4; i++)
		{
			MakeRewardView(p + "/Content/FreeGems/#" + i + "/Reward");
			World.Make(p + "/Content/FreeGems/#" + i + "/Checkmark");
			AddItem(p + "/Content/FreeGems/#" + i + "/ButtonGo");
		}
		World.Make("/Currency").AddComponent<CurrencyUI>();
	}

	static void MakePurchaseUI()
	{
		foreach (string popup in new[] { "/Purchase/PopupConfirm", "/Purchase/PopupSuccess", "/Purchase/PopupFail" })
		{
			World.Make(popup).AddComponent<Popup>();
			AddText(popup + "/Text");
		}
		AddItem("/Purchase/PopupConfirm/ButtonYes");
		AddItem("/Purchase/PopupConfirm/ButtonNo");
		AddItem("/Purchase/PopupSuccess/ButtonOK");
		AddItem("/Purchase/PopupFail/ButtonOK");
		World.Make("/Purchase").AddComponent<PurchaseUI>();
	}

	static void MakeRewardUI()
	{
		World.Make("/Reward/PopupReward").AddComponent<Popup>();
		AddItem("/Reward/PopupReward/ButtonClaim");
		MakeRewardView("/Reward/PopupReward/Carved/Reward");
		World.Make("/Reward/CatReward");
		World.Make("/Reward").AddComponent<RewardUI>();
	}

	static void MakeRewardView(string path)
	{
		World.Make(path + "/Icon").AddComponent<tk2dSprite>();
		AddText(path + "/Count");
		World.Make(path).AddComponent<RewardView>();
	}

	/// <summary>A BuyButton (internal to the game) with its Icon, Text and Loading children.</summary>
	static void MakeBuyButton(string path)
	{
		AddItem(path);
		World.Make(path + "/Icon").AddComponent<tk2dSprite>();
		AddText(path + "/Text");
		World.Make(path + "/Loading");
		AddInternal(World.Make(path), "BuyButton");
	}

	static Component AddInternal(GameObject go, string type)
	{
		// The type is looked up by name in the game's assembly, and the generic AddComponent is
		// then made for it.
		MethodInfo add = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(typeof(Currency).Assembly.GetType(type));
		return (Component)add.Invoke(go, null);
	}

	static void AddItem(string path)
	{
		World.Make(path).AddComponent<tk2dUIItem>();
	}

	static void AddText(string path)
	{
		World.Make(path).AddComponent<tk2dTextMesh>();
	}

	/// <summary>The text at a path; World.Make finds children of inactive objects too.</summary>
	static string Text(string path)
	{
		return World.Make(path).GetComponent<tk2dTextMesh>().text;
	}

	static void Click(string path)
	{
		// SimulateClick runs the item's click handlers without input, so the result can be checked
		// on the next line.
		World.Make(path).GetComponent<tk2dUIItem>().SimulateClick();
	}
}
