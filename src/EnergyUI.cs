/*
 * Runs the energy popup. It shows current energy and the countdown, refills energy for gems, sells
 * a one-time energy limit increase as store extra 2, and sends energy requests to friends once
 * logged in to Facebook. It holds the CurrencyHUD through Acquire on show and Release on hide, and
 * redraws from Currency.OnEnergyChanged and Energy.OnTick.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyUI : SingletonBehaviour<EnergyUI> {
	public static Popup Popup { get; private set; }
	
	tk2dTextMesh textMeshEnergy;
	tk2dTextMesh textMeshNext;
	tk2dUIItem buttonRefill;
	GameObject labelIncreaseLimit;
	tk2dTextMesh labelIncreaseLimitValue;
	BuyButton buyButtonIncreaseLimit;
	tk2dUIItem buttonAskFriend;
	tk2dUIItem buttonClose;
	
	void Awake() {
		this.textMeshEnergy = GameObject.Find("/Energy/PopupEnergy/Energy").GetComponent<tk2dTextMesh>();
		this.textMeshNext = GameObject.Find("/Energy/PopupEnergy/Next").GetComponent<tk2dTextMesh>();
		this.buttonRefill = GameObject.Find("/Energy/PopupEnergy/ButtonRefill").GetComponent<tk2dUIItem>();
		this.labelIncreaseLimit = GameObject.Find("/Energy/PopupEnergy/LabelIncreaseLimit");
		this.labelIncreaseLimitValue = GameObject.Find("/Energy/PopupEnergy/LabelIncreaseLimit/Value").GetComponent<tk2dTextMesh>();
		this.buyButtonIncreaseLimit = GameObject.Find("/Energy/PopupEnergy/ButtonBuyIncreaseLimit").GetComponent<BuyButton>();
		this.buttonAskFriend = GameObject.Find("/Energy/PopupEnergy/ButtonAskFriend").GetComponent<tk2dUIItem>();
		this.buttonClose = GameObject.Find("/Energy/PopupEnergy/ButtonClose").GetComponent<tk2dUIItem>();
		Popup = Popup.Find("/Energy/PopupEnergy");
	}
	
	void Start() {
		// Extra 2 is the same index that buyButtonIncreaseLimit_OnBuy purchases and
		// RefreshEnergyLimitButton checks.
		this.buyButtonIncreaseLimit.Price = Store.config.extras[2].price;
		this.buyButtonIncreaseLimit.PriceType = Store.config.extras[2].priceType;
	}
	
	void OnEnable() {
		Popup.OnShow += this.Popup_OnShow;
		Popup.OnHide += this.Popup_OnHide;
		buttonRefill.OnClick += this.buttonRefill_OnClick;		
		this.buyButtonIncreaseLimit.OnBuy += this.buyButtonIncreaseLimit_OnBuy;
		this.buttonAskFriend.OnClick += this.buttonAskFriend_OnClick;
		this.buttonClose.OnClick += this.buttonClose_OnClick;
		Currency.OnEnergyChanged += this.Currency_OnEnergyChanged;
		Energy.OnTick += this.Energy_OnTick;
	}
	
	void OnDisable() {
		Popup.OnShow -= this.Popup_OnShow;
		Popup.OnHide -= this.Popup_OnHide;
		buttonRefill.OnClick -= this.buttonRefill_OnClick;
		this.buyButtonIncreaseLimit.OnBuy -= this.buyButtonIncreaseLimit_OnBuy;
		this.buttonAskFriend.OnClick -= this.buttonAskFriend_OnClick;
		this.buttonClose.OnClick -= this.buttonClose_OnClick;
		Currency.OnEnergyChanged -= this.Currency_OnEnergyChanged;
		Energy.OnTick -= this.Energy_OnTick;
	}
	
	void Popup_OnShow(Popup popup) {
		CurrencyHUD.Acquire();
		Currency_OnEnergyChanged();
		RefreshEnergyLimitButton();
	}
	
	void Popup_OnHide(Popup popup) {
		CurrencyHUD.Release();
	}
	
	void buttonRefill_OnClick() {
		// A refill costs 20 gems; if TrySpendGems returns false, the gem tab of the currency popup
		// opens instead.
		if (Currency.TrySpendGems(20)) {
			Currency.Energy = Currency.EnergyLimit;
			Currency.Energy += Currency.config.energyLimitIncrease;
			DalrilinAnalytics.Log("Refill");
		} else {
			CurrencyUI.ShowTab(1);
		}
	}

	void buyButtonIncreaseLimit_OnBuy(BuyButton buyButton) {
		// Returns early when extra 2 is already owned, so a second click neither purchases again
		// nor raises the limit again.
		if (Store.IsExtraPurchased(2))
			return;
		Store.PurchaseExtra(2);
		Currency.IncreaseEnergyLimit();
		RefreshEnergyLimitButton();
		DalrilinAnalytics.Log("ExtraPurchased", new Dictionary<string, string> { { "extraID", "2" } });
	}
	
	void buttonAskFriend_OnClick() {
		// Without a Facebook login, the social offer popup opens and no request is sent.
		if (!DalrilinSocial.IsLoggedInFacebook) {
			SocialUI.PopupOffer.Show();
			return;
		}
		Messages.AskForEnergy();
	}
	
	void buttonClose_OnClick() {
		Popup.Hide();
	}
	
	void Currency_OnEnergyChanged() {
		if (Currency.Energy == int.MaxValue) {
			// int.MaxValue shows as ∞ and leaves the buttons as they were.
			this.textMeshEnergy.text = "∞";
		} else {
			this.textMeshEnergy.text = Currency.Energy + "/" + Currency.EnergyLimit;
			// Refill and ask-friend are enabled only below the limit. The two branches pass 0.5
			// and 1 to FadeCoroutine.Fade in opposite order, so each button's look follows its
			// enabled state.
			if (Currency.Energy < Currency.EnergyLimit) {
				this.textMeshNext.gameObject.SetActive(true);
				this.buttonRefill.enabled = true;
                FadeCoroutine.Fade(this.buttonRefill.gameObject, .5f, 1, 0);
				this.buttonAskFriend.enabled = true;
                FadeCoroutine.Fade(this.buttonAskFriend.gameObject, .5f, 1, 0);
			} else {
				this.textMeshNext.gameObject.SetActive(false);
				this.buttonRefill.enabled = false;
                FadeCoroutine.Fade(this.buttonRefill.gameObject, 1, .5f, 0);
				this.buttonAskFriend.enabled = false;
                FadeCoroutine.Fade(this.buttonAskFriend.gameObject, 1, .5f, 0);
			}
		}
	}
	
	void Energy_OnTick() {
		// Shows RemainingTime, a count of seconds, formatted with the mm:ss pattern.
		this.textMeshNext.text = Energy.RemainingTime.FromUnixTime().ToString("mm:ss");
	}
		
	void AppRequest_OnComplete(FBResult result) {
	}
	
	void RefreshEnergyLimitButton() {
		// The offer is hidden once extra 2 or extra 3 is owned. Otherwise the label shows the
		// increase, for example "+5" when energyLimitIncrease is 5.
		if (Store.IsExtraPurchased(2) || Store.IsExtraPurchased(3)) {
			this.labelIncreaseLimit.SetActive(false);
			this.buyButtonIncreaseLimit.gameObject.SetActive(false);
		} else {
			this.labelIncreaseLimit.SetActive(true);
			this.labelIncreaseLimitValue.text = "+" + Currency.config.energyLimitIncrease;
			this.buyButtonIncreaseLimit.gameObject.SetActive(true);
		}
	}
}
