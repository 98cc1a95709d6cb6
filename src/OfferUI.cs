/*
 * Shows an offer popup for one power-up pack and handles the player's answer. Awake caches the
 * popup's parts by fixed scene paths and publishes the popup through the static Popup property.
 * Callers set ID and then show the popup. The show handler fills the text, icon, amount and
 * rank-based price from Store.config.offers and pauses play outside the LevelSelect scene. Buying
 * credits the pack, hides the popup and logs analytics.
 */
using UnityEngine;

public class OfferUI : SingletonBehaviour<OfferUI> {

	tk2dTextMesh textMeshTitle;
	tk2dTextMesh textMeshText;
	tk2dSprite spriteIcon;
	tk2dTextMesh textMeshAmount;
	tk2dUIItem buttonNotNow;
	BuyButton buyButton;

	/// <summary>
	/// Reference to Popup.
	/// </summary>
	public static Popup Popup { get; private set; }

	/// <summary>
	/// Is power-up ID. Which corresponds to the IDs in store.json.
	/// </summary>
	public static int ID { get; set; }

	void Awake() {
		textMeshTitle = GameObject.Find("/Offer/PopupOffer/Title").GetComponent<tk2dTextMesh>();
		textMeshText = GameObject.Find("/Offer/PopupOffer/Text").GetComponent<tk2dTextMesh>();
		spriteIcon = GameObject.Find("/Offer/PopupOffer/IconFrame/Icon").GetComponent<tk2dSprite>();
		textMeshAmount = GameObject.Find("/Offer/PopupOffer/Amount").GetComponent<tk2dTextMesh>();
		buttonNotNow = GameObject.Find("/Offer/PopupOffer/ButtonNotNow").GetComponent<tk2dUIItem>();
		buyButton = GameObject.Find("/Offer/PopupOffer/ButtonBuy").GetComponent<BuyButton>();
		// OnEnable reads Popup right after this, so it must be assigned in Awake.
		Popup = Popup.Find("/Offer/PopupOffer");
	}

	void OnEnable() {
		buttonNotNow.OnClick += buttonNotNow_OnClick;
		buyButton.OnBuy += buyButton_OnBuy;
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
	}

	void OnDisable() {
		buttonNotNow.OnClick -= buttonNotNow_OnClick;
		buyButton.OnBuy -= buyButton_OnBuy;
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
	}

	/// <summary>
	/// ID must be set before Show, since every field here is read from it. Store.GetRank picks one
	/// entry from both the price and priceType arrays: for example, rank 1 uses price[1] and
	/// priceType[1].
	/// </summary>
	void Popup_OnShow (Popup popup) {
		textMeshTitle.text = DalrilinLocale.Get("Store:PowerUps:" + ID + ":Title");
		textMeshText.text = DalrilinLocale.Get("Store:PowerUps:" + ID + ":Description");
		spriteIcon.SetSprite(PowerUp.Icons[ID]);
		textMeshAmount.text = Store.config.offers[ID].amount.ToString();
		var rank = Store.GetRank(ID); 
		buyButton.Price = Store.config.offers[ID].price[rank];
		buyButton.PriceType = Store.config.offers[ID].priceType[rank];
		// The same scene check guards unpausing in Popup_OnHide, so pause and unpause stay paired.
		if (Application.loadedLevelName != "LevelSelect") {
			Game.IsPaused = true;
		}
	}

	void Popup_OnHide (Popup popup) {
		if (Application.loadedLevelName != "LevelSelect") {
			Game.IsPaused = false;
		}
	}

	void buttonNotNow_OnClick () {
		Popup.Hide();
	}
	
	void buyButton_OnBuy (BuyButton buyButton) {
		// The amount is credited before the popup hides, so code that refreshes counts once the
		// popup closes reads the new total.
		Store.AddItemAmount(ID, Store.config.offers[ID].amount);
		Popup.Hide();
		DalrilinAnalytics.Log("PowerUpPackPurchased", new System.Collections.Generic.Dictionary<string, string>() {
			{ "packID", ID.ToString() }
		});
	}
}
