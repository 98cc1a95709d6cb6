/*
 * Turns DalrilinStore purchase events into three popups: confirm, success and fail. Awake finds
 * the popups and their texts and buttons. OnEnable subscribes to the store events and button
 * clicks, and OnDisable removes each one. A confirm request shows the item's name and price. Yes
 * calls DalrilinStore.Confirm, No calls DalrilinStore.Cancel, and both hide the confirm popup.
 * Success shows a message, and failure shows one only when the player did not cancel. Each OK
 * button hides its own popup.
 */
using UnityEngine;

public class PurchaseUI : MonoBehaviour {

	tk2dTextMesh textMeshConfirm;
	tk2dUIItem buttonConfirmYes;
	tk2dUIItem buttonConfirmNo;
	tk2dTextMesh textMeshSuccess;
	tk2dUIItem buttonSuccessOK;
	tk2dTextMesh textMeshFail;
	tk2dUIItem buttonFailOK;

	/// <summary>
	/// The three popups are static and publicly settable, and Awake assigns them from fixed scene
	/// paths.
	/// </summary>
	public static Popup PopupConfirm {
		get;
		set;
	}
	public static Popup PopupSuccess {
		get;
		set;
	}
	public static Popup PopupFail {
		get;
		set;
	}
	
	void Awake() {
		PopupConfirm = Popup.Find("/Purchase/PopupConfirm");
		PopupSuccess = Popup.Find("/Purchase/PopupSuccess");
		PopupFail = Popup.Find("/Purchase/PopupFail");
		textMeshConfirm = GameObject.Find("/Purchase/PopupConfirm/Text").GetComponent<tk2dTextMesh>();
		buttonConfirmYes = GameObject.Find("/Purchase/PopupConfirm/ButtonYes").GetComponent<tk2dUIItem>();
		buttonConfirmNo = GameObject.Find("/Purchase/PopupConfirm/ButtonNo").GetComponent<tk2dUIItem>();
		textMeshSuccess = GameObject.Find("/Purchase/PopupSuccess/Text").GetComponent<tk2dTextMesh>();
		buttonSuccessOK = GameObject.Find("/Purchase/PopupSuccess/ButtonOK").GetComponent<tk2dUIItem>();
		textMeshFail = GameObject.Find("/Purchase/PopupFail/Text").GetComponent<tk2dTextMesh>();
		buttonFailOK = GameObject.Find("/Purchase/PopupFail/ButtonOK").GetComponent<tk2dUIItem>();
	}
	
	void OnEnable() {
		DalrilinStore.OnConfirmRequired += DalrilinStore_OnConfirmRequired;
		DalrilinStore.OnPurchaseSuccess += DalrilinStore_OnPurchaseSuccess;
		DalrilinStore.OnPurchaseFail += DalrilinStore_OnPurchaseFail;
		buttonConfirmYes.OnClick += ButtonConfirmYes_OnClick;
		buttonConfirmNo.OnClick += ButtonConfirmNo_OnClick;
		buttonSuccessOK.OnClick += ButtonSuccessOK_OnClick;
		buttonFailOK.OnClick += ButtonFailOK_OnClick;
	}

	void OnDisable() {
		DalrilinStore.OnConfirmRequired -= DalrilinStore_OnConfirmRequired;
		DalrilinStore.OnPurchaseSuccess -= DalrilinStore_OnPurchaseSuccess;
		DalrilinStore.OnPurchaseFail -= DalrilinStore_OnPurchaseFail;
		buttonConfirmYes.OnClick -= ButtonConfirmYes_OnClick;
		buttonConfirmNo.OnClick -= ButtonConfirmNo_OnClick;
		buttonSuccessOK.OnClick -= ButtonSuccessOK_OnClick;
		buttonFailOK.OnClick -= ButtonFailOK_OnClick;
	}
	
	/// <summary>
	/// The item is looked up by name; with no match index stays -1 and DalrilinStore.Prices[-1]
	/// fails.
	/// </summary>
	void DalrilinStore_OnConfirmRequired (string name) {
		int index = -1;
		// Items and Prices are read as parallel lists that share an index, and the first item
		// whose name matches is the one used.
		for (int i = 0; i < DalrilinStore.Items.Count; i++) {
			if (DalrilinStore.Items[i].name == name) {
				index = i;
				break;
			}
		}
		var price = DalrilinStore.Prices[index];
		// The localized format string receives the name as argument 0 and the price as argument 1.
		textMeshConfirm.text = string.Format(DalrilinLocale.Get("Purchase:Confirm"), name, price);
		PopupConfirm.Show();
	}

	void DalrilinStore_OnPurchaseSuccess(string name, int count) {
		// Only the name is formatted into the message; count is not used here.
		textMeshSuccess.text = string.Format(DalrilinLocale.Get("Purchase:Success"), name);
		PopupSuccess.Show();
	}
	
	void DalrilinStore_OnPurchaseFail(string name, bool cancelled) {
		// A failure that the player cancelled shows nothing, so backing out of a purchase does not
		// produce an error popup.
		if (!cancelled) {
			textMeshFail.text = string.Format(DalrilinLocale.Get("Purchase:Fail"), name);
			PopupFail.Show();
		}
	}
	
	void ButtonConfirmYes_OnClick () {
		DalrilinStore.Confirm();
		PopupConfirm.Hide();
	}

	void ButtonConfirmNo_OnClick () {
		DalrilinStore.Cancel();
		PopupConfirm.Hide();
	}

	void ButtonSuccessOK_OnClick () {
		PopupSuccess.Hide();
	}
	
	void ButtonFailOK_OnClick () {
		PopupFail.Hide();
	}
}
