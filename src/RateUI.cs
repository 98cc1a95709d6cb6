using UnityEngine;

public class RateUI : SingletonBehaviour<RateUI> {

	tk2dUIItem buttonNow;
	tk2dUIItem buttonLater;
	tk2dUIItem buttonNever;
	GameObject cat;

	/// <summary>
	/// Returns Popup.
	/// </summary>
	public static Popup Popup { get; set; }

	/// <summary>
	/// Call this every level end to see if it should show now.
	/// </summary>
	public static void Increment() {
		RatePrefs.Cooldown++;
	}
	
	/// <summary>
	/// Call this after show level cleared popup and square complete popup to see if it should show now.
	/// </summary>
	public static void TryShow() {
		if (RatePrefs.Never) {
			return;
		}
		if (RatePrefs.Cooldown < Rate.config.every) {
			return;
		}
		RatePrefs.Cooldown = 0;
		Popup.Show();
	}

	/// <summary>
	/// Call this at profile unlock to show.
	/// </summary>
	public static void ForceShow() {
		if (RatePrefs.Never) {
			return;
		}
		Popup.Show();
	}

	void Awake() {
		Popup = Popup.Find("Rate/Popup");
		buttonNow = GameObject.Find("/Rate/Popup/ButtonNow").GetComponent<tk2dUIItem>();
		buttonLater = GameObject.Find("/Rate/Popup/ButtonLater").GetComponent<tk2dUIItem>();
		buttonNever = GameObject.Find("/Rate/Popup/ButtonNever").GetComponent<tk2dUIItem>();
		cat = GameObject.Find("/Rate/Cat");
	}
	
	void OnEnable() {
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
		buttonNow.OnClick += buttonNow_OnClick;
		buttonLater.OnClick += buttonLater_OnClick;
		buttonNever.OnClick += buttonNever_OnClick;
	}

	void OnDisable() {
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
		buttonNow.OnClick -= buttonNow_OnClick;
		buttonLater.OnClick -= buttonLater_OnClick;
		buttonNever.OnClick -= buttonNever_OnClick;
	}

	/// <summary>
	/// The cat is moved to the popup's depth before it slides in, so it draws at the popup's layer.
	/// </summary>
	void Popup_OnShow (Popup popup) {
		var newPosition = cat.transform.position;
		newPosition.z = Popup.transform.position.z;
		cat.transform.position = newPosition;
		MoveCoroutine.Decelerate(cat, new Vector3(-2.4f, -0.25f), 0.5f);
	}

	void Popup_OnHide (Popup popup) {
		MoveCoroutine.Accelerate(cat, new Vector3(-10f, -0.25f), 0.5f);
	}

	/// <summary>
	/// Rating now sets Never, so neither TryShow nor ForceShow shows the popup again; Later keeps
	/// the counter as reset.
	/// </summary>
	void buttonNow_OnClick () {
		DalrilinAnalytics.Log("RateNow");
		Application.OpenURL("market://details?id=com.velsato.bubblezoo2");
		RatePrefs.Never = true;
		Popup.Hide();
	}
	
	void buttonLater_OnClick () {
		DalrilinAnalytics.Log("RateLater");
		Popup.Hide();
	}
	
	void buttonNever_OnClick () {
		DalrilinAnalytics.Log("RateNever");
		RatePrefs.Never = true;
		Popup.Hide();
	}
}
