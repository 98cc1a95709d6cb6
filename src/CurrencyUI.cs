/*
 * Drives a currency popup with three tabs: coin packs, gem packs and four free-gem tasks. Each
 * time the popup shows, it fills the pack and reward views from Currency.config and marks finished
 * tasks from saved prefs, login state and video availability. A buy adds the pack's amount plus
 * its bonus to Currency. Free-gem slot i uses freeGemRewards[i], rewardViewsFreeGems[i] and
 * checkmarks[i] together: slot 0 is the page like, 1 the Facebook login, 2 the video and 3 the
 * Twitter follow. While the popup is shown it holds the CurrencyHUD through Acquire and Release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CurrencyUI : SingletonBehaviour<CurrencyUI> {
	public static Popup Popup { get; private set; }
	
	/// <summary>
	/// The tab is selected before the popup shows, so it opens on that tab; if the popup is already
	/// open or moving, only the tab changes. The HUD passes 0 for coins, 1 for gems and 2 for free
	/// gems.
	/// </summary>
	public static void ShowTab(int ix) {
		Instance.tabs.SelectedIndex = ix;
		if (!Popup.IsVisible && !Popup.IsMoving) {
			Popup.Show();
		}
	}
	
	tk2dUIToggleButtonGroup tabs;
	List<CurrencyPackView> currencyPackViewsCoins;
	List<CurrencyPackView> currencyPackViewsGems;
	List<RewardView> rewardViewsFreeGems;
	List<GameObject> checkmarks;
	tk2dUIItem buttonLikeGo;
	tk2dUIItem buttonFacebookGo;
	tk2dUIItem buttonWatchVideoGo;
	tk2dUIItem buttonTwitterFollow;
	tk2dUIItem buttonClose;
	
	void Awake() {
		Popup = Popup.Find("/Currency/PopupCurrency");
		tabs = GameObject.Find("/Currency/PopupCurrency/Tabs").GetComponent<tk2dUIToggleButtonGroup>();
		currencyPackViewsCoins = new List<CurrencyPackView>();
		// Each tab has four views named #0 to #3; Start gives the view at list index i the ID i.
		for (int i = 0; i < 4; i++) {
			CurrencyPackView currencyPackView = GameObject.Find("/Currency/PopupCurrency/Content/Coins/#" + i).GetComponent<CurrencyPackView>();
			currencyPackViewsCoins.Add(currencyPackView);
		}
		currencyPackViewsGems = new List<CurrencyPackView>();
		for (int i = 0; i < 4; i++) {
			CurrencyPackView currencyPackView = GameObject.Find("/Currency/PopupCurrency/Content/Gems/#" + i).GetComponent<CurrencyPackView>();
			currencyPackViewsGems.Add(currencyPackView);
		}
		rewardViewsFreeGems = new List<RewardView>();
		checkmarks = new List<GameObject>();
		for (int i = 0; i < 4; i++) {
			RewardView rewardView = GameObject.Find("/Currency/PopupCurrency/Content/FreeGems/#" + i + "/Reward").GetComponent<RewardView>();
			GameObject checkmark = GameObject.Find("/Currency/PopupCurrency/Content/FreeGems/#" + i + "/Checkmark");
			rewardViewsFreeGems.Add(rewardView);
			checkmarks.Add(checkmark);
		}

		buttonLikeGo = GameObject.Find("/Currency/PopupCurrency/Content/FreeGems/#0/ButtonGo").GetComponent<tk2dUIItem>();
		buttonFacebookGo = GameObject.Find("/Currency/PopupCurrency/Content/FreeGems/#1/ButtonGo").GetComponent<tk2dUIItem>();
		buttonWatchVideoGo = GameObject.Find("/Currency/PopupCurrency/Content/FreeGems/#2/ButtonGo").GetComponent<tk2dUIItem>();
		buttonTwitterFollow = GameObject.Find("/Currency/PopupCurrency/Content/FreeGems/#3/ButtonGo").GetComponent<tk2dUIItem>();
		buttonClose = GameObject.Find("/Currency/PopupCurrency/ButtonClose").GetComponent<tk2dUIItem>();
	}
	
	void OnEnable() {
		DalrilinSocial.OnFacebookLoginSuccess += DalrilinSocial_OnFacebookLoginSuccess;
		DalrilinAd.OnVideoAvailable += DalrilinAd_OnVideoAvailable;
		DalrilinAd.OnVideoWatched += DalrilinAd_OnVideoWatched;

		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
		for (int i = 0; i < currencyPackViewsCoins.Count; i++) {
			currencyPackViewsCoins[i].OnBuy += currencyPackViewCoins_OnBuy;
		}
		for (int i = 0; i < currencyPackViewsGems.Count; i++) {
			currencyPackViewsGems[i].OnBuy += currencyPackViewGems_OnBuy;
		}
		buttonLikeGo.OnClick += buttonLikeGo_OnClick;
		buttonFacebookGo.OnClick += buttonFacebookGo_OnClick;
		buttonWatchVideoGo.OnClick += buttonWatchVideoGo_OnClick;
		buttonTwitterFollow.OnClick += buttonTwitterFollow_OnClick;
		buttonClose.OnClick += buttonClose_OnClick;
	}
	
	void OnDisable() {
		DalrilinSocial.OnFacebookLoginSuccess -= DalrilinSocial_OnFacebookLoginSuccess;
		DalrilinAd.OnVideoAvailable -= DalrilinAd_OnVideoAvailable;
		DalrilinAd.OnVideoWatched -= DalrilinAd_OnVideoWatched;

		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
		for (int i = 0; i < currencyPackViewsCoins.Count; i++) {
			currencyPackViewsCoins[i].OnBuy -= currencyPackViewCoins_OnBuy;
		}
		for (int i = 0; i < currencyPackViewsGems.Count; i++) {
			currencyPackViewsGems[i].OnBuy -= currencyPackViewGems_OnBuy;
		}
		buttonLikeGo.OnClick -= buttonLikeGo_OnClick;
		buttonFacebookGo.OnClick -= buttonFacebookGo_OnClick;
		buttonWatchVideoGo.OnClick -= buttonWatchVideoGo_OnClick;
		buttonTwitterFollow.OnClick -= buttonTwitterFollow_OnClick;
		buttonClose.OnClick -= buttonClose_OnClick;
	}
	
	void Start() {
		// Sets the video slot from current availability before any OnVideoAvailable event arrives.
		DalrilinAd_OnVideoAvailable();
		
		// The OnBuy handlers use these IDs to index coinPacks and gemPacks, so a view's position
		// in its list decides which pack it sells.
		for (int i = 0; i < currencyPackViewsCoins.Count; i++) {
			currencyPackViewsCoins[i].ID = i;
		}
		for (int i = 0; i < currencyPackViewsGems.Count; i++) {
			currencyPackViewsGems[i].ID = i;
		}
		for (int i = 0; i < rewardViewsFreeGems.Count; i++) {
			currencyPackViewsGems[i].ID = i;
			checkmarks[i].SetActive(false);
		}
	}
		
	void DalrilinSocial_OnFacebookLoginSuccess() {
		// The CurrencyPrefs flag makes the reward a one-time grant, but the slot is marked done on
		// every login.
		if (!CurrencyPrefs.HasRewardedForFacebook) {
			Reward.Give(Currency.config.freeGemRewards[1].type, Currency.config.freeGemRewards[1].amount);
			CurrencyPrefs.HasRewardedForFacebook = true;
		}
		buttonFacebookGo.gameObject.SetActive(false);
		rewardViewsFreeGems[1].gameObject.SetActive(false);
		checkmarks[1].SetActive(true);
	}

	void DalrilinAd_OnVideoAvailable() {
		// The button and reward show exactly when a video is available. The checkmark is cleared
		// either way, which also removes the checkmark set when a video was started.
		buttonWatchVideoGo.gameObject.SetActive(DalrilinAd.HasVideoAvailable);
		rewardViewsFreeGems[2].gameObject.SetActive(DalrilinAd.HasVideoAvailable);
		checkmarks[2].SetActive(false);
	}
	
	void DalrilinAd_OnVideoWatched() {
		// After a video, the slot is reset from the new availability rather than left marked done.
		DalrilinAd_OnVideoAvailable();
	}
	
	void Popup_OnShow(Popup popup) {
		// Paired with the Release in Popup_OnHide.
		CurrencyHUD.Acquire();
		// The views are refilled from config on every show. Each config list needs at least as
		// many entries as there are views (four here), or the index goes out of range.
		for (int i = 0; i < currencyPackViewsCoins.Count; i++) {
			currencyPackViewsCoins[i].Amount = Currency.config.coinPacks[i].amount;
			currencyPackViewsCoins[i].Bonus = Currency.config.coinPacks[i].bonus;
			currencyPackViewsCoins[i].IsTopDeal = Currency.config.coinPacks[i].isTopDeal;
			currencyPackViewsCoins[i].Price = Currency.config.coinPacks[i].price;
			currencyPackViewsCoins[i].PriceType = Currency.config.coinPacks[i].priceType;
		}
		for (int i = 0; i < currencyPackViewsGems.Count; i++) {
			currencyPackViewsGems[i].Amount = Currency.config.gemPacks[i].amount;
			currencyPackViewsGems[i].Bonus = Currency.config.gemPacks[i].bonus;
			currencyPackViewsGems[i].IsTopDeal = Currency.config.gemPacks[i].isTopDeal;
			currencyPackViewsGems[i].Price = Currency.config.gemPacks[i].price;
			currencyPackViewsGems[i].PriceType = Currency.config.gemPacks[i].priceType;
		}
		for (int i = 0; i < rewardViewsFreeGems.Count; i++) {
			rewardViewsFreeGems[i].Type = Currency.config.freeGemRewards[i].type;
			rewardViewsFreeGems[i].Count = Currency.config.freeGemRewards[i].amount;
		}
		// These branches only ever hide a task's button and reward and set its checkmark; none of
		// them shows the button or reward again.
		if (CurrencyPrefs.HasLikedFacebookPage) {
			buttonLikeGo.gameObject.SetActive(false);
			rewardViewsFreeGems[0].gameObject.SetActive(false);
			checkmarks[0].SetActive(true);
		}
		if (DalrilinSocial.IsLoggedInFacebook) {
			buttonFacebookGo.gameObject.SetActive(false);
			rewardViewsFreeGems[1].gameObject.SetActive(false);
			checkmarks[1].SetActive(true);
		}
		// With no video available, the slot shows no button, no reward and no checkmark.
		if (!DalrilinAd.HasVideoAvailable) {
			buttonWatchVideoGo.gameObject.SetActive(false);
			rewardViewsFreeGems[2].gameObject.SetActive(false);
			checkmarks[2].SetActive(false);
		}
		if (CurrencyPrefs.HasFollowedTwitterPage) {
			buttonTwitterFollow.gameObject.SetActive(false);
			rewardViewsFreeGems[3].gameObject.SetActive(false);
			checkmarks[3].SetActive(true);
		}
	}
	
	void Popup_OnHide(Popup popup) {
		CurrencyHUD.Release();
	}
	
	void currencyPackViewCoins_OnBuy(CurrencyPackView currencyPackView) {
		// Credits the amount plus bonus of the pack at the view's ID; for example, amount 100 and
		// bonus 20 add 120 coins.
		Currency.Coins += Currency.config.coinPacks[currencyPackView.ID].amount + Currency.config.coinPacks[currencyPackView.ID].bonus;
		DalrilinAnalytics.Log("CoinPackPurchased", new Dictionary<string, string> { { "packID", currencyPackView.ID + "" } });
	}
	
	void currencyPackViewGems_OnBuy(CurrencyPackView currencyPackView) {
		Currency.Gems += Currency.config.gemPacks[currencyPackView.ID].amount + Currency.config.gemPacks[currencyPackView.ID].bonus;
		DalrilinAnalytics.Log("GemPackPurchased", new Dictionary<string, string> { { "packID", currencyPackView.ID + "" } });
	}

	void buttonLikeGo_OnClick() {
		// The flag is saved before the page opens, so the slot counts as done on later shows even
		// if the reward coroutine never finishes.
		CurrencyPrefs.HasLikedFacebookPage = true;
		buttonLikeGo.gameObject.SetActive(false);
		rewardViewsFreeGems[0].gameObject.SetActive(false);
		Application.OpenURL("http://facebook.com/ExampleGamePage");
		DalrilinAnalytics.Log("FacebookLike");
		// The reward comes from the coroutine after its wait, not from any result of the opened
		// page.
		Coroutine.Create(CoroutineAfterLike());
	}
	
	void buttonFacebookGo_OnClick() {
		// The reward for this slot is granted in DalrilinSocial_OnFacebookLoginSuccess, not here.
		DalrilinSocial.LoginWithFacebook();
	}

	void buttonWatchVideoGo_OnClick() {
		// The slot is marked done before the video plays and the reward follows after the wait. A
		// later OnVideoAvailable or OnVideoWatched resets the slot from availability.
		buttonWatchVideoGo.gameObject.SetActive(false);
		rewardViewsFreeGems[2].gameObject.SetActive(false);
		checkmarks[2].SetActive(true);
		DalrilinAd.ShowVideo();
		DalrilinAnalytics.Log("WatchVideo");
		Coroutine.Create(CoroutineAfterWatchVideo());
	}

	void buttonTwitterFollow_OnClick() {
		// Follows the same order as the like task: set the flag, hide, open the page, log, then
		// give the reward after the wait.
		CurrencyPrefs.HasFollowedTwitterPage = true;
		buttonTwitterFollow.gameObject.SetActive(false);
		rewardViewsFreeGems[3].gameObject.SetActive(false);
		Application.OpenURL("https://twitter.com/ExampleGamePage");
		DalrilinAnalytics.Log("TwitterFollow");
		Coroutine.Create(CoroutineAfterTwitterFollow());
	}
	
	void buttonClose_OnClick() {
		Popup.Hide();
	}

	IEnumerator CoroutineAfterLike() {
		// Yields 5f to Coroutine before the checkmark and the reward; the video and follow
		// coroutines wait the same way.
		yield return 5f;
		checkmarks[0].SetActive(true);
		Reward.Give(Currency.config.freeGemRewards[0].type, Currency.config.freeGemRewards[0].amount);
	}

	IEnumerator CoroutineAfterWatchVideo() {
		yield return 5f;
		Reward.Give(Currency.config.freeGemRewards[2].type, Currency.config.freeGemRewards[2].amount);
	}

	IEnumerator CoroutineAfterTwitterFollow() {
		yield return 5f;
		Reward.Give(Currency.config.freeGemRewards[3].type, Currency.config.freeGemRewards[3].amount);
		checkmarks[3].SetActive(true);
	}
}
