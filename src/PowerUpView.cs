/*
 * Draws one power-up slot button. PowerUpID -1 marks an empty slot, and all of its children are
 * hidden. Otherwise the slot shows the icon and the stock from Store, plus a "Plus" marker when
 * the stock is zero. A click while Plus is visible opens OfferUI for this power-up. A click while
 * only the icon is visible raises OnCast. Both paths refresh the amount afterwards.
 */
using UnityEngine;
using System.Collections;

internal class PowerUpView : MonoBehaviour {

	tk2dUIItem uiItem;
	tk2dSprite spriteIcon;
	tk2dTextMesh textMeshAmount;
	tk2dSprite spritePlus;
	int powerUpID;

	/// <summary>
	/// Starts with an empty delegate, so raising it needs no null check.
	/// </summary>
	public event Callback<PowerUpView> OnCast = delegate {};

	public int PowerUpID {
		get {
			return powerUpID;
		}
		set {
			powerUpID = value;
			RefreshIcon();
			RefreshAmount();
		}
	}

	void Awake() {
		uiItem = GetComponent<tk2dUIItem>();
		spriteIcon = gameObject.FindChild("Icon").GetComponent<tk2dSprite>();
		textMeshAmount = gameObject.FindChild("Amount").GetComponent<tk2dTextMesh>();
		spritePlus = gameObject.FindChild("Plus").GetComponent<tk2dSprite>();
	}

	void OnEnable() {
		uiItem.OnClick += uiItem_OnClick;
	}

	void OnDisable() {
		uiItem.OnClick -= uiItem_OnClick;
	}

	void Start() {
		RefreshIcon();
		RefreshAmount();
	}

	void uiItem_OnClick () {
		// Plus is checked first because both Plus and the icon are active when the stock is zero,
		// so an empty stock opens the offer instead of casting.
		if (spritePlus.gameObject.activeSelf) {
			Coroutine.Create(this, CoroutineOffer());
		} else if (spriteIcon.gameObject.activeSelf) {
			OnCast(this);
			// Refreshes after the listeners have run, so the count reflects any change they made
			// to the stock.
			RefreshAmount();
		}
	}

	void RefreshIcon() {
		if (powerUpID == -1) {
			spriteIcon.gameObject.SetActive(false);
			textMeshAmount.gameObject.SetActive(false);
			spritePlus.gameObject.SetActive(false);
		} else {
			spriteIcon.gameObject.SetActive(true);
			textMeshAmount.gameObject.SetActive(true);
			// Plus is switched on here, but RefreshAmount, which runs after this in both the
			// setter and Start, settles its final state.
			spritePlus.gameObject.SetActive(true);
			spriteIcon.SetSprite(PowerUp.Icons[powerUpID]);
		}
	}

	void RefreshAmount() {
		var amount = Store.GetItemAmount(powerUpID);
		if (amount > 0 || powerUpID == -1) {
			spritePlus.gameObject.SetActive(false);
		} else {
			spritePlus.gameObject.SetActive(true);
		}
		textMeshAmount.text = amount.ToString();
	}

	IEnumerator CoroutineOffer() {
		// OfferUI reads ID in its show handler, so ID must be set before Show; the amount is
		// refreshed only after the popup has closed.
		OfferUI.ID = PowerUpID;
		OfferUI.Popup.Show();
		yield return OfferUI.Popup.Wait();
		RefreshAmount();
	}
}
