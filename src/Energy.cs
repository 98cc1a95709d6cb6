/*
 * Regenerates energy while it is below the limit. A coroutine compares the saved
 * CurrencyPrefs.EnergyTime with the clock, adds one unit for each elapsed config.time interval,
 * and raises OnTick on every pass for the countdown displays.
 */
using UnityEngine;

public class Energy : MonoBehaviour {
	public class Config {
		public int time;
	}

	public static Config config = new Config();
	public static event Callback OnTick = () => {};
	public static int RemainingTime { 
		get { 
			return CurrencyPrefs.EnergyTime - System.DateTime.Now.ToUnixTime() + config.time;
		} 
	}

	bool timerRunning;

	void Awake() {
		Currency_OnEnergyChanged();
	}
	
	void Start() {
		Currency.OnEnergyChanged += Currency_OnEnergyChanged;
	}
	
	void Currency_OnEnergyChanged() {
		if (Currency.Energy < Currency.EnergyLimit && !this.timerRunning) {
            // A nonzero saved start is kept, so time that passed while the timer was stopped still
            // counts.
            if (CurrencyPrefs.EnergyTime == 0)
            	CurrencyPrefs.EnergyTime = System.DateTime.Now.ToUnixTime();
			this.timerRunning = true;
			Coroutine.Create(this, CoroutineTimer());
		}
	}
	
	System.Collections.IEnumerator CoroutineTimer() {
		while (Currency.Energy < Currency.EnergyLimit) {
			int remaining = Energy.RemainingTime;
			if (remaining < 0) {
				// Counts whole intervals passed. For example, with time 300 and 650 seconds since
				// EnergyTime, remaining is -350 and ticks is 2; EnergyTime then moves on by 600,
				// so remaining becomes 250.
				int ticks = -remaining / config.time + 1;
				Currency.Energy += ticks;
                if (Currency.Energy < Currency.EnergyLimit)
                	CurrencyPrefs.EnergyTime += ticks * config.time;
				else 
					break;
			}
			OnTick();
			yield return 1f;
		}
		CurrencyPrefs.EnergyTime = 0;
		this.timerRunning = false;
	}
}
