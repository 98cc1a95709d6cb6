using UnityEngine;

/// <summary>
/// The tutorial for level index 1 (shown as level 2), opened from its level button instead of
/// the level info popup. Play starts the level as the level info popup does: it costs one energy,
/// or opens the energy popup when there is none.
/// </summary>
public class Tutorial1 : SingletonBehaviour<Tutorial1> {

	tk2dUIItem buttonPlay;
	tk2dUIItem buttonClose;

	public static Popup Popup { get; private set; }

	void Awake() {
		buttonPlay = GameObject.Find("/Tutorial/PopupTutorial1/ButtonPlay").GetComponent<tk2dUIItem>();
		buttonClose = GameObject.Find("/Tutorial/PopupTutorial1/ButtonClose").GetComponent<tk2dUIItem>();
		Popup = Popup.Find("/Tutorial/PopupTutorial1");
	}

	void OnEnable() {
		buttonPlay.OnClick += buttonPlay_OnClick;
		buttonClose.OnClick += buttonClose_OnClick;
	}

	void OnDisable() {
		buttonPlay.OnClick -= buttonPlay_OnClick;
		buttonClose.OnClick -= buttonClose_OnClick;
	}

	void buttonPlay_OnClick() {
		if (Currency.TrySpendEnergy(1)) {
			Popup.Hide();
			Game.Play(1);
		} else {
			EnergyUI.Popup.Show();
		}
	}

	void buttonClose_OnClick() {
		Popup.Hide();
	}
}
