/*
 * Runs the pre-level popup for the level in the static Level property. Callers set Level and then
 * show the popup. The show handler labels the level, fills three star sprites from GamePrefs.Stars
 * and builds objective views under the Objectives node. It shows the info button only for levels
 * that have a HorseshoeCondition, and it opens the Facebook popup for the same level, which is
 * hidden again when this popup hides. Play spends one energy and starts the level, or opens the
 * energy popup instead. Awake also fills Prototypes with the template objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PowerUpSelectUI : SingletonBehaviour<PowerUpSelectUI> {
	
	tk2dTextMesh textMeshLevel;
	List<tk2dSprite> listStars;
	GameObject objectives;
	tk2dUIItem buttonInfo;
	tk2dUIItem buttonPlay;
	tk2dUIItem buttonClose;

	/// <summary>
	/// Zero-based index, used as an index into GamePrefs.Stars and Game.config.levels, and shown to
	/// the player as Level + 1.
	/// </summary>
	public static int Level { get; set; }

	public static Popup Popup { get; private set; }

	/// <summary>
	/// Static references to template objects, filled once in AwakePrototypes and kept after their
	/// parent is deactivated.
	/// </summary>
	public static class Prototypes {
		public static class Objectives {
			public static GameObject ClearAll;
			public static GameObject Time;
			public static GameObject Shots;
			public static GameObject TimeSurvive;
			public static GameObject ShotsSurvive;
			public static GameObject CollectPoints;
			public static GameObject CollectColors;
			public static GameObject CollectHorseshoes;
		}
		public static class Conditions {
			public static GameObject Color;
			public static GameObject Horseshoe;
		}
	}
	void Awake() {
		Popup = Popup.Find("/PowerUpSelect/PopupPowerUpSelect");
		textMeshLevel = GameObject.Find("/PowerUpSelect/PopupPowerUpSelect/LabelLevel").GetComponent<tk2dTextMesh>();
		listStars = new List<tk2dSprite>();
		// Exactly three star sprites, named #0 to #2, which the two loops in Popup_OnShow rely on.
		for (int i = 0; i < 3; i++) {
			listStars.Add(GameObject.Find("/PowerUpSelect/PopupPowerUpSelect/Stars/#" + i).GetComponent<tk2dSprite>());
		}
		objectives = GameObject.Find("/PowerUpSelect/PopupPowerUpSelect/Objectives");
		buttonInfo = GameObject.Find("/PowerUpSelect/PopupPowerUpSelect/ButtonInfo").GetComponent<tk2dUIItem>();
		buttonPlay = GameObject.Find("/PowerUpSelect/PopupPowerUpSelect/ButtonPlay").GetComponent<tk2dUIItem>();
		buttonClose = GameObject.Find("/PowerUpSelect/PopupPowerUpSelect/ButtonClose").GetComponent<tk2dUIItem>();
		AwakePrototypes();
	}

	void AwakePrototypes() {
		Prototypes.Objectives.ClearAll = GameObject.Find("/PowerUpSelect/Prototypes/Objectives/ClearAll");
		Prototypes.Objectives.Time = GameObject.Find("/PowerUpSelect/Prototypes/Objectives/Time");
		Prototypes.Objectives.Shots = GameObject.Find("/PowerUpSelect/Prototypes/Objectives/Shots");
		Prototypes.Objectives.TimeSurvive = GameObject.Find("/PowerUpSelect/Prototypes/Objectives/TimeSurvive");
		Prototypes.Objectives.ShotsSurvive = GameObject.Find("/PowerUpSelect/Prototypes/Objectives/ShotsSurvive");
		Prototypes.Objectives.CollectPoints = GameObject.Find("/PowerUpSelect/Prototypes/Objectives/CollectPoints");
		Prototypes.Objectives.CollectColors = GameObject.Find("/PowerUpSelect/Prototypes/Objectives/CollectColors");
		Prototypes.Objectives.CollectHorseshoes = GameObject.Find("/PowerUpSelect/Prototypes/Objectives/CollectHorseshoes");
		Prototypes.Conditions.Color = GameObject.Find("/PowerUpSelect/Prototypes/Conditions/ColorCondition");
		Prototypes.Conditions.Horseshoe = GameObject.Find("/PowerUpSelect/Prototypes/Conditions/HorseshoeCondition");
		// GameObject.Find skips inactive objects, so every template has to be looked up above
		// before their shared parent is switched off here.
		GameObject.Find("/PowerUpSelect/Prototypes").SetActive(false);
	}

	void OnEnable() {
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
		buttonPlay.OnClick += buttonPlay_OnClick;
		buttonClose.OnClick += buttonClose_OnClick;
	}

	void OnDisable() {
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
		buttonPlay.OnClick -= buttonPlay_OnClick;
		buttonClose.OnClick -= buttonClose_OnClick;
	}

	void Popup_OnShow (Popup popup) {
		// Level 0 is labelled "Level 1".
		textMeshLevel.text = "Level " + (Level + 1);
		// With 2 stars, sprites 0 and 1 get "Star" and sprite 2 gets "StarSlot"; with 0 stars, all
		// three become slots.
		var stars = GamePrefs.Stars[Level];
		for (int i = 0; i < stars; i++) {
			listStars[i].SetSprite("Star");
		}
		for (int i = stars; i < 3; i++) {
			listStars[i].SetSprite("StarSlot");
		}
		Game.GenerateObjectiveViews(objectives.transform, Level, false);

		// Has horseshoe?
		buttonInfo.gameObject.SetActive(false);
		// The info button is hidden again on every show and turned back on at the first
		// HorseshoeCondition; the break stops the scan at that match.
		for (int i = 0; i < Game.config.levels[Level].conditions.Length; i++) {
			if (Game.config.levels[Level].conditions[i] is HorseshoeCondition) {
				buttonInfo.gameObject.SetActive(true);
				break;
			}
		}
		// SocialUI.Level is set before the Facebook popup is shown, so that popup works with this
		// level.
		SocialUI.Level = Level;
		SocialUI.PopupFacebook.Show(true);
	}
	
	void Popup_OnHide (Popup popup) {
		SocialUI.PopupFacebook.Hide();
	}

	void buttonPlay_OnClick () {
		// When energy is spent, this popup hides and the level starts; otherwise this popup stays
		// open while the energy popup is shown.
		if (Currency.TrySpendEnergy(1)) {
			Popup.Hide();
			Game.Play(PowerUpSelectUI.Level);
		} else {
			EnergyUI.Popup.Show();
		}
	}

	void buttonClose_OnClick () {
		Popup.Hide();
	}

	IEnumerator CoroutineMovePowerUp(PowerUpView powerUpView, Vector3 position) {
		powerUpView.transform.localPosition += new Vector3(0, 0, -5);
		yield return MoveCoroutine.Decelerate(powerUpView.gameObject, position, 0.25f);
		powerUpView.transform.localPosition += new Vector3(0, 0, 5);
	}
}
