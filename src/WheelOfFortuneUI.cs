using System.Collections;
using UnityEngine;

/// <summary>
/// The prize wheel. Its segments are the gifts of Gift.config (segment i is gifts[i], centred at
/// i * 360 / count degrees). A spin costs WheelOfFortune.Cost gems, picks a gift by its chance
/// among those whose reward is available, turns the wheel to it and hands it to RewardUI, which
/// gives it.
/// </summary>
public class WheelOfFortuneUI : SingletonBehaviour<WheelOfFortuneUI> {

	GameObject wheel;
	BuyButton buyButtonSpin;
	tk2dUIItem buttonClose;

	public static Popup Popup { get; private set; }

	void Awake() {
		wheel = GameObject.Find("/WheelOfFortune/PopupWheelOfFortune/Wheel");
		buyButtonSpin = GameObject.Find("/WheelOfFortune/PopupWheelOfFortune/ButtonSpin").GetComponent<BuyButton>();
		buttonClose = GameObject.Find("/WheelOfFortune/PopupWheelOfFortune/ButtonClose").GetComponent<tk2dUIItem>();
		Popup = Popup.Find("/WheelOfFortune/PopupWheelOfFortune");
	}

	void OnEnable() {
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
		WheelOfFortune.OnCostChanged += WheelOfFortune_OnCostChanged;
		buyButtonSpin.OnBuy += buyButtonSpin_OnBuy;
		buttonClose.OnClick += buttonClose_OnClick;
	}

	void OnDisable() {
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
		WheelOfFortune.OnCostChanged -= WheelOfFortune_OnCostChanged;
		buyButtonSpin.OnBuy -= buyButtonSpin_OnBuy;
		buttonClose.OnClick -= buttonClose_OnClick;
	}

	void Popup_OnShow(Popup popup) {
		CurrencyHUD.Acquire();
		buyButtonSpin.PriceType = CurrencyType.Gems;
		buyButtonSpin.Price = WheelOfFortune.Cost;
	}

	void Popup_OnHide(Popup popup) {
		CurrencyHUD.Release();
	}

	void WheelOfFortune_OnCostChanged() {
		buyButtonSpin.Price = WheelOfFortune.Cost;
	}

	void buyButtonSpin_OnBuy(BuyButton buyButton) {
		Coroutine.Create(this, CoroutineSpin());
	}

	void buttonClose_OnClick() {
		Popup.Hide();
	}

	/// <summary>
	/// The spin button is hidden while the wheel turns, so one payment gives one spin.
	/// </summary>
	IEnumerator CoroutineSpin() {
		buyButtonSpin.gameObject.SetActive(false);
		WheelOfFortune.Cost = Store.config.giftPrice;
		int i = GetRandomGiftIndex();
		// Four full turns, then it stops on the gift's segment.
		yield return RotateCoroutine.Decelerate(wheel, new Vector3(0, 0, 1440 + i * 360f / Gift.config.gifts.Length), 3f);
		buyButtonSpin.gameObject.SetActive(true);
		Popup.Hide();
		RewardUI.RewardType = Gift.config.gifts[i].type;
		RewardUI.RewardAmount = Gift.config.gifts[i].amount;
		RewardUI.Popup.Show();
	}

	/// <summary>
	/// Weighted by chance over the available gifts; 0 when none is available.
	/// </summary>
	int GetRandomGiftIndex() {
		Gift.Config.Gift[] gifts = Gift.config.gifts;
		float total = 0;
		for (int i = 0; i < gifts.Length; i++) {
			if (Reward.IsAvailable(gifts[i].type)) {
				total += gifts[i].chance;
			}
		}
		float value = Random.Range(0f, total);
		for (int i = 0; i < gifts.Length; i++) {
			if (Reward.IsAvailable(gifts[i].type)) {
				value -= gifts[i].chance;
				if (value <= 0) {
					return i;
				}
			}
		}
		return 0;
	}
}
