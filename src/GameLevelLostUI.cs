/*
 * Shows the level-lost popup when Game raises OnLevelLost and handles its store, menu and restart
 * buttons. Awake finds the popup and its widgets by absolute scene path, and OnEnable then wires
 * the handlers, so Awake must run first. Showing the popup fills in level and score, plays an ad
 * and a sound, opens the social popup and logs the loss; hiding it closes the social popup again.
 */
using UnityEngine;

public class GameLevelLostUI : SingletonBehaviour<GameLevelLostUI> {
	// Properties ----------------------------------------------------------------------------------
	
	public static Popup Popup { get; set; }
	
	// Privates ------------------------------------------------------------------------------------
	
	private tk2dTextMesh textMeshCurrentLevel;
	private tk2dTextMesh textMeshScore;
	private tk2dUIItem buttonStore;
	private tk2dUIItem buttonMenu;
	private tk2dUIItem buttonRestart;
	
	// Unity's functions ---------------------------------------------------------------------------
	
	private void Awake() {
		Popup = Popup.Find("/Game/PopupLevelLost");
		
		textMeshCurrentLevel = GameObject.Find("/Game/PopupLevelLost/Content/CurrentLevel").GetComponent<tk2dTextMesh>();
		textMeshScore        = GameObject.Find("/Game/PopupLevelLost/Content/Rewards/Score").GetComponent<tk2dTextMesh>();
		buttonStore          = GameObject.Find("/Game/PopupLevelLost/Content/ButtonStore").GetComponent<tk2dUIItem>();
		buttonMenu           = GameObject.Find("/Game/PopupLevelLost/Content/ButtonMenu").GetComponent<tk2dUIItem>();
		buttonRestart        = GameObject.Find("/Game/PopupLevelLost/Content/ButtonRestart").GetComponent<tk2dUIItem>();
	}
	
	private void OnEnable() {
		Game.OnLevelLost += Game_OnLevelLost;
		
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
		
		buttonStore.OnClick   += buttonStore_OnClick;
		buttonMenu.OnClick    += buttonMenu_OnClick;
		buttonRestart.OnClick += buttonRestart_OnClick;
	}
	
	private void OnDisable() {
		// Game.OnLevelLost is static and would keep calling this instance after it is disabled
		// unless the handler is removed here.
		Game.OnLevelLost -= Game_OnLevelLost;
		
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;

		buttonMenu.OnClick    -= buttonMenu_OnClick;
		buttonStore.OnClick   -= buttonStore_OnClick;
		buttonRestart.OnClick -= buttonRestart_OnClick;
	}

	// Event handlers ------------------------------------------------------------------------------
	
	private void Game_OnLevelLost() {
		Popup.Show(false);
	}
	
	private void Popup_OnShow(Popup popup) {
		DalrilinAd.ShowInterstitial( "LevelLost" );
		DalrilinAudio.Play( "Lose" );
        // CurrentLevel is zero-based, so level 0 is shown as 1 through the localized format
        // string, while the analytics below log the raw zero-based value.
        textMeshCurrentLevel.text = string.Format(DalrilinLocale.Get("Game:Level"), Game.CurrentLevel + 1);
		textMeshScore.text        = Game.Score + string.Empty;
		
		// Social promo
		SocialUI.Level = Game.CurrentLevel;
		// The social popup is closed again in Popup_OnHide, so it stays open only while this popup
		// is shown, apart from the store visit below.
		SocialUI.PopupFacebook.Show(true);

		DalrilinAnalytics.Log("LevelLost", new System.Collections.Generic.Dictionary<string, string>{
			{ "level", Game.CurrentLevel + string.Empty },
			{ "score", Game.Score       + string.Empty },
		});
	}

	private void Popup_OnHide(Popup popup) {
		SocialUI.PopupFacebook.Hide();
	}
	
	private void buttonMenu_OnClick() {
		Popup.Hide();
		Main.Transition("LevelSelect");
	}

	private void buttonStore_OnClick() {
		Coroutine.Create(CoroutineWaitForStore());
	}

	private void buttonRestart_OnClick() {
		// Restarting costs one energy; when TrySpendEnergy fails, this popup stays open and the
		// energy popup is shown instead.
		if (Currency.TrySpendEnergy(1)) {
			Popup.Hide();
			Game.Play(Game.CurrentLevel);
		} else {
			EnergyUI.Popup.Show(false);
		}
	}
	
	/// <summary>
	/// The social popup is hidden while the store is open and shown again only after the store
	/// popup's Wait has finished.
	/// </summary>
	private System.Collections.IEnumerator CoroutineWaitForStore() {
		StoreUI.Popup.Show(false);
		SocialUI.PopupFacebook.Hide();
		
		yield return StoreUI.Popup.Wait();

		SocialUI.PopupFacebook.Show(true);
	}
}
