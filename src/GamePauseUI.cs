/*
 * Runs the in-level pause flow: the HUD pause button sets Game.IsPaused and opens the pause popup,
 * where the player can continue, restart or go to the menu. Going to the menu first opens a second
 * confirmation popup, and only Yes leaves for level selection. The HUD also opens the feedback
 * popup. All widgets are found by absolute path in Awake and wired in OnEnable, so Awake must run
 * first.
 */
using UnityEngine;

public class GamePauseUI : SingletonBehaviour<GamePauseUI> {
	// Properties ----------------------------------------------------------------------------------
	
	public static Popup Popup { get; set; }
	public static Popup PopupAreYouSure { get; set; }
	
	// Privates ------------------------------------------------------------------------------------
	
	private tk2dUIItem buttonFeedback;
	private tk2dUIItem buttonPause;
	private tk2dUIItem buttonMenu;
	private tk2dUIItem buttonContinue;
	private tk2dUIItem buttonRestart;
	private tk2dUIItem buttonYes;
	private tk2dUIItem buttonNo;
	
	// Unity's functions ---------------------------------------------------------------------------
	
	private void Awake() {
		Popup            = Popup.Find("/Game/PopupPause");
		PopupAreYouSure  = Popup.Find("/Game/PopupAreYouSure");
		
		buttonFeedback = GameObject.Find("/Game/HUD/ButtonFeedback").GetComponent<tk2dUIItem>();
		buttonPause    = GameObject.Find("/Game/HUD/ButtonPause").GetComponent<tk2dUIItem>();
		buttonMenu     = GameObject.Find("/Game/PopupPause/ButtonMenu").GetComponent<tk2dUIItem>();
		buttonContinue = GameObject.Find("/Game/PopupPause/ButtonContinue").GetComponent<tk2dUIItem>();
		buttonRestart  = GameObject.Find("/Game/PopupPause/ButtonRestart").GetComponent<tk2dUIItem>();
		buttonYes      = GameObject.Find("/Game/PopupAreYouSure/ButtonYes").GetComponent<tk2dUIItem>();
		buttonNo       = GameObject.Find("/Game/PopupAreYouSure/ButtonNo").GetComponent<tk2dUIItem>();
	}
	
	private void OnEnable() {
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;

		buttonFeedback.OnClick += buttonFeedback_OnClick;
		buttonPause.OnClick    += buttonPause_OnClick;
		buttonMenu.OnClick     += buttonMenu_OnClick;
		buttonContinue.OnClick += buttonContinue_OnClick;
		buttonRestart.OnClick  += buttonRestart_OnClick;
		buttonYes.OnClick      += ButtonYes_OnClick;
		buttonNo.OnClick       += ButtonNo_OnClick;
	}
	
	private void OnDisable() {
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;

		buttonFeedback.OnClick -= buttonFeedback_OnClick;
		buttonPause.OnClick    -= buttonPause_OnClick;
		buttonMenu.OnClick     -= buttonMenu_OnClick;
		buttonContinue.OnClick -= buttonContinue_OnClick;
		buttonRestart.OnClick  -= buttonRestart_OnClick;
		buttonYes.OnClick      -= ButtonYes_OnClick;
		buttonNo.OnClick       -= ButtonNo_OnClick;
	}

	// Event handlers ------------------------------------------------------------------------------
	
	private void Popup_OnShow(Popup popup) {
	}
	
	private void Popup_OnHide(Popup popup) {
	}
	
	private void buttonFeedback_OnClick() {
		FeedbackUI.Popup.Show(false);
	}

	private void buttonPause_OnClick() {
		// The flag is set before the popup appears; Continue is the only handler in this class
		// that clears it.
		Game.IsPaused = true;
		Popup.Show(false);
	}
	
	private void buttonMenu_OnClick() {
		// Menu does not hide the pause popup; the confirmation is shown in addition, and No hides
		// only the confirmation, returning the player to the pause popup.
		PopupAreYouSure.Show(false);
	}

	private void buttonContinue_OnClick() {
		Game.IsPaused = false;
		Popup.Hide();
	}
	
	private void buttonRestart_OnClick() {
		// As on the level-lost popup, restarting costs one energy; on failure the pause popup
		// stays open and the energy popup is shown.
		if (Currency.TrySpendEnergy(1)) {
			Popup.Hide();
			Game.Play(Game.CurrentLevel);
		} else {
			EnergyUI.Popup.Show(false);
		}
	}
	
	/// <summary>
	/// Leaving the level through the confirmation logs the event under the name LevelLeave with
	/// the current level and score.
	/// </summary>
	private void ButtonYes_OnClick() {
		// The ad is shown before the transition, and the analytics event is logged after
		// Main.Transition returns, reading Game.CurrentLevel and Game.Score at that point.
		DalrilinAd.ShowInterstitial("LevelLeave");
		Main.Transition("LevelSelect");

		DalrilinAnalytics.Log("LevelLeave", new System.Collections.Generic.Dictionary<string, string>{
			{ "level", Game.CurrentLevel + string.Empty },
			{ "score", Game.Score       + string.Empty },
		});
	}
	
	private void ButtonNo_OnClick() {
		PopupAreYouSure.Hide();
	}
}
