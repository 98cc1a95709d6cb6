using UnityEngine;

/// <summary>
/// A tutorial popup of the Tutorial scene, opened from its level button instead of the level info
/// popup. Play starts the level as the level info popup does: it costs one energy, or opens the
/// energy popup when there is none. Tutorial0 and Tutorial1 are the tutorials of level indexes 0
/// and 1 (shown as levels 1 and 2), each with its own popup "PopupTutorial" + level.
/// </summary>
public abstract class TutorialUI<T> : SingletonBehaviour<T> where T : MonoBehaviour {

	tk2dUIItem buttonPlay;
	tk2dUIItem buttonClose;

	public static Popup Popup { get; private set; }

	protected abstract int Level { get; }

	void Awake() {
		string path = "/Tutorial/PopupTutorial" + Level;
		buttonPlay = GameObject.Find(path + "/ButtonPlay").GetComponent<tk2dUIItem>();
		buttonClose = GameObject.Find(path + "/ButtonClose").GetComponent<tk2dUIItem>();
		Popup = Popup.Find(path);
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
			Game.Play(Level);
		} else {
			EnergyUI.Popup.Show();
		}
	}

	void buttonClose_OnClick() {
		Popup.Hide();
	}
}
