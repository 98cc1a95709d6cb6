/*
 * Shows the save-me popup and turns either of its two accept buttons into a call to
 * GameSaveMe.SaveMe. On each show it rebuilds the objective views, picks the free or the priced
 * button from the level's saveMe config, and sets the caption and bonus text for the case that
 * applies. Closing the popup grants nothing. Widgets are found in Awake and wired in OnEnable.
 */
using UnityEngine;

public class GameSaveMeUI : SingletonBehaviour<GameSaveMeUI> {
	// Properties ----------------------------------------------------------------------------------
	
	public static Popup Popup { get; set; }
	
	// Privates ------------------------------------------------------------------------------------
	
	private tk2dTextMesh textMeshCaption;
	private GameObject   objectives;
	private GameObject   bonus;
	private tk2dSprite   spriteBonus;
	private tk2dTextMesh textMeshBonus;
	private BuyButton    buyButtonSave;
	private tk2dUIItem buttonSaveFree;
	private tk2dUIItem buttonClose;
	
	// Unity's functions ---------------------------------------------------------------------------
	
	private void Awake() {
		Popup            = Popup.Find("/Game/PopupSaveMe");
		
		textMeshCaption  = GameObject.Find("/Game/PopupSaveMe/Caption").GetComponent<tk2dTextMesh>();
		objectives       = GameObject.Find("/Game/PopupSaveMe/Carved/Objectives");
		bonus            = GameObject.Find("/Game/PopupSaveMe/Bonus");
		spriteBonus      = GameObject.Find("/Game/PopupSaveMe/Bonus/Icon").GetComponent<tk2dSprite>();
		textMeshBonus    = GameObject.Find("/Game/PopupSaveMe/Bonus/Text").GetComponent<tk2dTextMesh>();
		buyButtonSave     = GameObject.Find("/Game/PopupSaveMe/BuyButtonSave").GetComponent<BuyButton>();
		buttonSaveFree = GameObject.Find("/Game/PopupSaveMe/ButtonSaveFree").GetComponent<tk2dUIItem>();
		buttonClose    = GameObject.Find("/Game/PopupSaveMe/ButtonClose").GetComponent<tk2dUIItem>();
	}
	
	private void OnEnable() {
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
		
		buyButtonSave.OnBuy    += buyButtonSave_OnBuy;
		buttonSaveFree.OnClick += buttonSaveFree_OnClick;
		buttonClose.OnClick    += buttonClose_OnClick;
	}
	
	private void OnDisable() {
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
		
		buyButtonSave.OnBuy    -= buyButtonSave_OnBuy;
		buttonSaveFree.OnClick -= buttonSaveFree_OnClick;
		buttonClose.OnClick    -= buttonClose_OnClick;
	}
	
	// Event handlers ------------------------------------------------------------------------------

	private void Popup_OnShow(Popup popup) {
		Game.GenerateObjectiveViews(objectives.transform, Game.CurrentLevel, true);
		
		// A price of 0 shows only the free button; otherwise only the buy button is shown, with
		// its price and price type taken from config.
		if (Game.config.levels[Game.CurrentLevel].saveMe.price == 0) {
			buyButtonSave.gameObject.SetActive(false);
			buttonSaveFree.gameObject.SetActive(true);
		} else {
			buyButtonSave.gameObject.SetActive(true);
			buttonSaveFree.gameObject.SetActive(false);
			
			buyButtonSave.Price      = Game.config.levels[Game.CurrentLevel].saveMe.price;
			buyButtonSave.PriceType = Game.config.levels[Game.CurrentLevel].saveMe.priceType;
		}
		
		// These tests match the first two cases in GameSaveMe.SaveMe, so the bonus shown is the
		// one granted on accept. The last branch covers both the empty-pathway case and the
		// push-back case, showing the W caption and no bonus.
		if (Game.config.levels[Game.CurrentLevel].time != 0 && Game.TimeRemaining <= 0) {
			textMeshCaption.text = DalrilinLocale.Get("Game:SaveMe:Time");
			bonus.SetActive(true);
			// Shows "+30", for example, for a bonusTime of 30.
			textMeshBonus.text = "+" + Game.config.levels[Game.CurrentLevel].saveMe.bonusTime;
			spriteBonus.SetSprite("SaveMeTime");
		} else if (Game.config.levels[Game.CurrentLevel].shots !=0 && Game.ShotsRemaining <= 0) {
			textMeshCaption.text = DalrilinLocale.Get("Game:SaveMe:Shots");
			bonus.SetActive(true);
			textMeshBonus.text = "+" + Game.config.levels[Game.CurrentLevel].saveMe.bonusShots;
			spriteBonus.SetSprite("SaveMeShots");
		} else {
			textMeshCaption.text = DalrilinLocale.Get("Game:SaveMe:W");
			bonus.SetActive(false);
		}
	}
	
	private void Popup_OnHide(Popup popup) {
	}
	
	private void buyButtonSave_OnBuy(BuyButton buyButton) {
		// SaveMe reads the game state at click time, before the popup is hidden, and runs its
		// coroutine on GameSaveMe rather than on this popup.
		GameSaveMe.SaveMe();
		Popup.Hide();
	}
	
	private void buttonSaveFree_OnClick() {
		GameSaveMe.SaveMe();
		Popup.Hide();
	}
	
	private void buttonClose_OnClick() {
		// Closing only hides the popup; no bonus is granted.
		Popup.Hide();
	}
}
