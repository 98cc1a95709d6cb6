/*
 * Drives the HUD power-up buttons. Each slot pairs a PowerUpView with a CooldownView, and three
 * parallel lists keep them by slot index together with the matching PowerUp. Start keeps only
 * unlocked slots. A cast must pass the shot wait, the cooldown and a stock check before it fires.
 * Its cooldown then starts at once or, for some power-ups, only after the next shot reported by
 * GameShoot.OnShoot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePowerUpsUI : SingletonBehaviour<GamePowerUpsUI> {
	// Privates ------------------------------------------------------------------------------------

	private List<PowerUpView> powerUpViews;
	private List<CooldownView> cooldownViews;
	private List<PowerUp> powerUps;
	private bool waitingForShot = false;
	
	// Unity's functions ---------------------------------------------------------------------------
	
	private void Awake() {
		powerUpViews  = new List<PowerUpView>();
		cooldownViews = new List<CooldownView>();
		powerUps      = new List<PowerUp>();

		// Slots are named #0 to #6, and the search stops at the first missing one, so a gap hides
		// every later slot.
		for (int i = 0; i < 7; i++) {
			GameObject gameObject = GameObject.Find("/Game/HUD/PowerUps/#" + i);
			
			if (gameObject == null) {
				break;
			}

			PowerUpView powerUpView = gameObject.GetComponent<PowerUpView>();
			powerUpViews.Add(powerUpView);

			CooldownView cooldownView = gameObject.GetComponent<CooldownView>();
			cooldownViews.Add(cooldownView);
			
			powerUps.Add(null);
		}
	}
	
	private void Start() {
		// Set Power-up IDs
		for (int i = 0; i < powerUpViews.Count; i++) {
			// The slot index doubles as the power-up ID.
			if (Store.IsPowerUpUnlocked(i)) {
				powerUpViews[i].PowerUpID = i;
			} else {
				Destroy(powerUpViews[i].gameObject);
			}
		}

		// Set Cooldown
		for (int i = 0; i < cooldownViews.Count; i++) {
			cooldownViews[i].Cooldown = 0;
			
			// Locked slots keep PowerUpID -1, so they get a maximum of 1 and their powerUps entry
			// stays null. Destroy takes effect at the end of the frame, so their views can still
			// be read in this loop.
			if (powerUpViews[i].PowerUpID == -1) {
				cooldownViews[i].CooldownMaximum = 1;
				continue;
			}

			powerUps[i] = PowerUp.GetByID(powerUpViews[i].PowerUpID);
			cooldownViews[i].CooldownMaximum = powerUps[i].Cooldown;
		}
	}
	
	private void OnEnable() {
		for (int i = 0; i < powerUpViews.Count; i++) {
			powerUpViews[i].OnCast += powerUpViews_OnCast;
		}
		
		GameShoot.OnShoot += GameShoot_OnShoot;
	}
	
	private void OnDisable() {
		for (int i = 0; i < powerUpViews.Count; i++) {
			powerUpViews[i].OnCast -= powerUpViews_OnCast;
		}

		GameShoot.OnShoot -= GameShoot_OnShoot;
	}
	
	// Event handlers ------------------------------------------------------------------------------

	private void powerUpViews_OnCast(PowerUpView powerUpView) {
		// waitingForShot is shared by all slots, so while one power-up waits for a shot, no
		// power-up can be cast.
		if (waitingForShot) {
			return;
		}
		
		CooldownView cooldownView = powerUpView.GetComponent<CooldownView>();

		if (!cooldownView.IsReady) {
			return;
		}

		int powerUpID = powerUpView.PowerUpID;
		
		if (!Store.ConsumeItem(powerUpID)) {
			return;
		}
		
		int i = powerUpViews.IndexOf(powerUpView);
		
		powerUps[i].Cast();
		Stats.PowerUpUsed();

		// The cooldown starts only if stock remains. With 1 item, ConsumeItem leaves 0 and the
		// slot gets no cooldown.
		if (Store.GetItemAmount(powerUpID) > 0) {
			if (powerUps[i].CooldownAfterShot) {
				waitingForShot = true;
				Coroutine.Create(this, CoroutineCooldownAfterShot(cooldownView));
			} else {
				cooldownView.Go();
			}
		}

		DalrilinAnalytics.Log("PowerUpUsed", new System.Collections.Generic.Dictionary<string, string>{
			{ "level",     Game.CurrentLevel + string.Empty },
			{ "powerUpID", powerUpView.PowerUpID + string.Empty }
		});
	}
	
	private void GameShoot_OnShoot() {
		waitingForShot = false;
	}
	
	private IEnumerator CoroutineCooldownAfterShot(CooldownView cooldownView) {
		while (waitingForShot) {
			yield return null;
		}
		
		cooldownView.Go();
	}
}
