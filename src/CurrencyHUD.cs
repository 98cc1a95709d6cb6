/*
 * Keeps a slide-in bar of coins, gems and energy in step with the Currency, Energy and Messages
 * events, and opens the matching popup when one of its buttons is clicked. Screens that need the
 * bar call Acquire when they appear and Release when they go away. A shared static counter means
 * only the first Acquire refreshes the texts and slides the bar in, and only the last Release
 * slides it out. OnDestroy sets the counter to -1, so any later calls from other screens do
 * nothing.
 */
using UnityEngine;

public class CurrencyHUD : SingletonBehaviour<CurrencyHUD> {
	GameObject hud;
	tk2dTextMesh textMeshCoins;
	tk2dTextMesh textMeshGems;
	GameObject energy;
	tk2dTextMesh textMeshEnergy;
	tk2dUIItem buttonPlusCoins;
	tk2dUIItem buttonPlusGems;
	tk2dUIItem buttonFreeGems;
	tk2dUIItem buttonPlusEnergy;
	tk2dUIItem buttonRequests;
	tk2dTextMesh textMeshTimer;

	/// <summary>
	/// Number of outstanding Acquire calls, or -1 once the HUD is destroyed. Calls must be paired:
	/// a Release with no matching Acquire takes the count from 0 to -1, the value OnDestroy sets,
	/// and after that both methods return at once.
	/// </summary>
	static int semaphore = 0;
	
	public static void Acquire() {
		if (semaphore == -1) {
			return;
		}
		semaphore++;
		// Only the step from 0 to 1 acts, so a second popup opening (count 2) does not replay the
		// slide. The texts are refreshed from Currency before the slide starts, so the bar shows
		// current values as it moves in.
		if (semaphore == 1) {
			Instance.Currency_OnCoinsChanged();
			Instance.Currency_OnGemsChanged();
			Instance.Currency_OnEnergyChanged();
			Coroutine.Create(Instance, Instance.CoroutineShow());
		}
	}
	
	public static void Release() {
		if (semaphore == -1) {
			return;
		}
		semaphore--;
		// The bar hides only when the last holder releases: a change from 2 to 1 leaves it shown,
		// and a change from 1 to 0 slides it out.
		if (semaphore == 0) {
			Coroutine.Create(Instance, Instance.CoroutineHide());
		}
	}
	
	void Awake() {
		// Each lookup uses an absolute scene path, so if any of these objects is renamed or moved,
		// Find returns null and the GetComponent call throws.
		this.hud = GameObject.Find("/CurrencyHUD/CurrencyHUD");
		this.textMeshCoins = GameObject.Find("/CurrencyHUD/CurrencyHUD/Left/CoinsBoard/ValueText").GetComponent<tk2dTextMesh>();
		this.textMeshGems = GameObject.Find("/CurrencyHUD/CurrencyHUD/Left/GemsBoard/ValueText").GetComponent<tk2dTextMesh>();
		this.energy = GameObject.Find("/CurrencyHUD/CurrencyHUD/EnergyBoard");
		this.textMeshEnergy = GameObject.Find("/CurrencyHUD/CurrencyHUD/EnergyBoard/ValueText").GetComponent<tk2dTextMesh>();
		this.buttonPlusCoins = GameObject.Find("/CurrencyHUD/CurrencyHUD/Left/CoinsBoard/ButtonPlus").GetComponent<tk2dUIItem>();
		this.buttonPlusGems = GameObject.Find("/CurrencyHUD/CurrencyHUD/Left/GemsBoard/ButtonPlus").GetComponent<tk2dUIItem>();
		this.buttonFreeGems = GameObject.Find("/CurrencyHUD/CurrencyHUD/Left/FreeGems/Button").GetComponent<tk2dUIItem>();
		this.buttonPlusEnergy = GameObject.Find("/CurrencyHUD/CurrencyHUD/EnergyBoard/ButtonPlus").GetComponent<tk2dUIItem>();
		this.buttonRequests = GameObject.Find("/CurrencyHUD/CurrencyHUD/Left/CoinsBoard/Requests").GetComponent<tk2dUIItem>();
		this.textMeshTimer = GameObject.Find("/CurrencyHUD/CurrencyHUD/EnergyBoard/Next").GetComponent<tk2dTextMesh>();

		// The requests button starts hidden, and RefreshRequests shows it only when
		// Messages.RequestsData has at least one entry.
		this.buttonRequests.gameObject.SetActive(false);
	}

	void OnEnable() {
		// The Currency, Energy and Messages events are static, so the matching removals in
		// OnDisable are what stop them calling into this component while it is disabled.
		this.buttonPlusCoins.OnClick += this.buttonPlusCoins_OnClick;
		this.buttonPlusGems.OnClick += this.buttonPlusGems_OnClick;
		this.buttonFreeGems.OnClick += this.buttonFreeGems_OnClick;
		this.buttonPlusEnergy.OnClick += this.buttonPlusEnergy_OnClick;
		this.buttonRequests.OnClick += this.buttonRequests_OnClick;
		Currency.OnCoinsChanged += this.Currency_OnCoinsChanged;
		Currency.OnGemsChanged += this.Currency_OnGemsChanged;
		Currency.OnEnergyChanged += this.Currency_OnEnergyChanged;
		Energy.OnTick += this.Energy_OnTick;
		Messages.OnRequestsDataChanged += this.Messages_OnRequestsDataChanged;
	}
	
	void OnDisable() {
		this.buttonPlusCoins.OnClick -= this.buttonPlusCoins_OnClick;
		this.buttonPlusGems.OnClick -= this.buttonPlusGems_OnClick;
		this.buttonFreeGems.OnClick -= this.buttonFreeGems_OnClick;
		this.buttonPlusEnergy.OnClick -= this.buttonPlusEnergy_OnClick;
		this.buttonRequests.OnClick -= this.buttonRequests_OnClick;
		Currency.OnCoinsChanged -= this.Currency_OnCoinsChanged;
		Currency.OnGemsChanged -= this.Currency_OnGemsChanged;
		Currency.OnEnergyChanged -= this.Currency_OnEnergyChanged;
		Energy.OnTick -= this.Energy_OnTick;
		Messages.OnRequestsDataChanged -= this.Messages_OnRequestsDataChanged;
	}

	void OnDestroy() {
		semaphore = -1;
	}
	
	void buttonPlusCoins_OnClick() {
		CurrencyUI.ShowTab(0);
	}
	
	void buttonPlusGems_OnClick() {
		CurrencyUI.ShowTab(1);
	}

	void buttonFreeGems_OnClick() {
		CurrencyUI.ShowTab(2);
	}

	void buttonPlusEnergy_OnClick() {
		EnergyUI.Popup.Show();
	}
	
	void buttonRequests_OnClick() {
		MessagesUI.Popup.Show();
	}
	
	void Currency_OnCoinsChanged() {
		this.textMeshCoins.text = Currency.Coins + "";
	}

	void Currency_OnGemsChanged() {
		this.textMeshGems.text = Currency.Gems + "";
	}

	void Currency_OnEnergyChanged() {
		// int.MaxValue hides the whole energy board, and EnergyUI shows the same value as ∞.
		if (Currency.Energy == int.MaxValue) {
			this.energy.SetActive(false);
		} else {
			this.energy.SetActive(true);
			this.textMeshEnergy.text = Currency.Energy + "/" + Currency.EnergyLimit;
			// The countdown shows only below the limit: 3/5 shows it and 5/5 hides it, which is
			// the span in which Energy runs its timer.
			if (Currency.Energy < Currency.EnergyLimit) {
				this.textMeshTimer.gameObject.SetActive(true);
			} else {
				this.textMeshTimer.gameObject.SetActive(false);
			}
		}
	}
	
	void Energy_OnTick() {
		// RemainingTime is a count of seconds, formatted here with the mm:ss pattern, so only the
		// minutes and seconds show.
		this.textMeshTimer.text = "+1 in " + Energy.RemainingTime.FromUnixTime().ToString("mm:ss");
	}
	
	void Messages_OnRequestsDataChanged() {
		Instance.RefreshRequests();
	}
	
	void RefreshRequests() {
		this.buttonRequests.gameObject.SetActive(Messages.RequestsData.Count > 0);
	}

	System.Collections.IEnumerator CoroutineShow() {
		// CoroutineShow moves the bar to (0, 0) with a decelerating motion, and CoroutineHide
		// moves it to (0, 2) with an accelerating one; each takes 0.5.
		yield return MoveCoroutine.Decelerate(this.hud, new Vector3(0, 0), .5f, true);
	}
	
	System.Collections.IEnumerator CoroutineHide() {
		yield return MoveCoroutine.Accelerate(this.hud, new Vector3(0, 2), .5f, true);
	}
}
