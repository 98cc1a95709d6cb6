using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop: power-up upgrades, extras and characters, one row per config entry. Rows are found
/// by name "#0", "#1", ... until the first gap, and row i is entry i of Store.config.
/// </summary>
public class StoreUI : SingletonBehaviour<StoreUI> {

	List<BuyButton> buyButtonsPowerUps;
	List<BuyButton> buyButtonsExtras;
	List<StoreCharacterView> characterViews;
	List<tk2dUIToggleButton> togglesCharacters;
	tk2dUIItem buttonClose;

	public static Popup Popup { get; private set; }

	void Awake() {
		buttonClose = GameObject.Find("/Store/PopupStore/ButtonClose").GetComponent<tk2dUIItem>();
		buyButtonsPowerUps = FindBuyButtons("/Store/PopupStore/Content/PowerUps/#");
		buyButtonsExtras = FindBuyButtons("/Store/PopupStore/Content/Extras/#");
		characterViews = new List<StoreCharacterView>();
		togglesCharacters = new List<tk2dUIToggleButton>();
		for (int i = 0; ; i++) {
			GameObject row = GameObject.Find("/Store/PopupStore/Content/Characters/#" + i);
			if (row == null) {
				break;
			}
			characterViews.Add(row.GetComponent<StoreCharacterView>());
			togglesCharacters.Add(row.FindChild("ToggleSelect").GetComponent<tk2dUIToggleButton>());
		}
		Popup = Popup.Find("/Store/PopupStore");
	}

	static List<BuyButton> FindBuyButtons(string path) {
		List<BuyButton> buyButtons = new List<BuyButton>();
		for (int i = 0; ; i++) {
			GameObject buyButton = GameObject.Find(path + i + "/ButtonBuy");
			if (buyButton == null) {
				break;
			}
			buyButtons.Add(buyButton.GetComponent<BuyButton>());
		}
		return buyButtons;
	}

	void OnEnable() {
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
		buttonClose.OnClick += buttonClose_OnClick;
		for (int i = 0; i < buyButtonsPowerUps.Count; i++) {
			buyButtonsPowerUps[i].OnBuy += buyButtonsPowerUps_OnBuy;
		}
		for (int i = 0; i < buyButtonsExtras.Count; i++) {
			buyButtonsExtras[i].OnBuy += buyButtonsExtras_OnBuy;
		}
		for (int i = 0; i < characterViews.Count; i++) {
			characterViews[i].OnBuy += characterViews_OnBuy;
			togglesCharacters[i].OnToggle += togglesCharacters_OnToggle;
		}
	}

	void OnDisable() {
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
		buttonClose.OnClick -= buttonClose_OnClick;
		for (int i = 0; i < buyButtonsPowerUps.Count; i++) {
			buyButtonsPowerUps[i].OnBuy -= buyButtonsPowerUps_OnBuy;
		}
		for (int i = 0; i < buyButtonsExtras.Count; i++) {
			buyButtonsExtras[i].OnBuy -= buyButtonsExtras_OnBuy;
		}
		for (int i = 0; i < characterViews.Count; i++) {
			characterViews[i].OnBuy -= characterViews_OnBuy;
			togglesCharacters[i].OnToggle -= togglesCharacters_OnToggle;
		}
	}

	void Popup_OnShow(Popup popup) {
		CurrencyHUD.Acquire();
		Refresh();
	}

	void Popup_OnHide(Popup popup) {
		CurrencyHUD.Release();
	}

	void buttonClose_OnClick() {
		Popup.Hide();
	}

	void buyButtonsPowerUps_OnBuy(BuyButton buyButton) {
		Store.Upgrade(buyButtonsPowerUps.IndexOf(buyButton));
		Refresh();
	}

	/// <summary>
	/// Extra 2 raises the energy limit (as the energy popup's offer does) and extra 3 turns energy
	/// off; the energy popup hides its limit offer once either is owned.
	/// </summary>
	void buyButtonsExtras_OnBuy(BuyButton buyButton) {
		int i = buyButtonsExtras.IndexOf(buyButton);
		Store.PurchaseExtra(i);
		if (i == 2) {
			Currency.IncreaseEnergyLimit();
		} else if (i == 3) {
			Currency.DisableEnergy();
		}
		Refresh();
		DalrilinAnalytics.Log("ExtraPurchased", new Dictionary<string, string> { { "extraID", i.ToString() } });
	}

	void characterViews_OnBuy(StoreCharacterView characterView) {
		Store.UnlockCharacter(characterView.ID);
		Refresh();
	}

	/// <summary>
	/// Turning a toggle on selects its character; the others then follow the selection, and
	/// turning the selected one off turns it back on.
	/// </summary>
	void togglesCharacters_OnToggle(tk2dUIToggleButton toggle) {
		if (toggle.IsOn) {
			Store.SetCharacter(togglesCharacters.IndexOf(toggle));
		}
		RefreshSelected();
	}

	void Refresh() {
		for (int i = 0; i < buyButtonsPowerUps.Count; i++) {
			Store.Config.PowerUp powerUp = Store.config.powerUps[i];
			int rank = Store.GetRank(i);
			// Locked power-ups and those at the top rank have nothing to buy.
			bool upgradable = Store.IsPowerUpUnlocked(i) && rank < powerUp.prices.Length;
			buyButtonsPowerUps[i].gameObject.SetActive(upgradable);
			if (upgradable) {
				buyButtonsPowerUps[i].Price = powerUp.prices[rank];
				buyButtonsPowerUps[i].PriceType = powerUp.priceTypes[rank];
			}
		}
		for (int i = 0; i < buyButtonsExtras.Count; i++) {
			buyButtonsExtras[i].gameObject.SetActive(!Store.IsExtraPurchased(i));
			buyButtonsExtras[i].Price = Store.config.extras[i].price;
			buyButtonsExtras[i].PriceType = Store.config.extras[i].priceType;
		}
		for (int i = 0; i < characterViews.Count; i++) {
			Store.Config.Character character = Store.config.characters[i];
			// Types before values, so the collectible "owned/needed" label shows.
			characterViews[i].ID = i;
			characterViews[i].ValueTypeA = character.valueTypeA;
			characterViews[i].ValueTypeB = character.valueTypeB;
			characterViews[i].ValueA = character.valueA;
			characterViews[i].ValueB = character.valueB;
			characterViews[i].ValueAOwned = Currency.Collectibles[i];
			characterViews[i].Unlocked = Store.IsCharacterUnlocked(i);
		}
		RefreshSelected();
	}

	void RefreshSelected() {
		for (int i = 0; i < characterViews.Count; i++) {
			characterViews[i].Selected = Store.GetCharacter() == i;
		}
	}
}
