/*
 * Applies queued temporary speed modifiers one after another through the static SpeedModifier,
 * which reads 1 while none is active. ChainSpeedModifier appends to two parallel lists, and a
 * coroutine started in Start consumes them in order.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

class GamePathways : SingletonBehaviour<GamePathways> {
	// Properties ----------------------------------------------------------------------------------
	
	public static float SpeedModifier { get; private set; }
	
	// Privates ------------------------------------------------------------------------------------

	private List<float> speedModifiers = new List<float>();
	private List<float> times          = new List<float>();
	
	// Public --------------------------------------------------------------------------------------
	
	public static void ChainSpeedModifier(float speedModifier, float time) {
		Instance.speedModifiers.Add(speedModifier);
		Instance.times.Add(time);
	}

	// Functions -----------------------------------------------------------------------------------
	
	private void Awake() {
		SpeedModifier = 1;
	}
	
	private void Start() {
		Coroutine.Create(this, CoroutineSpeedModifiers());
	}
	
	private IEnumerator CoroutineSpeedModifiers() {
		while (true) {
			while (speedModifiers.Count == 0) {
				yield return null;
			}
			
			// The entry stays at index 0 while its time is yielded and is removed only afterwards.
			// SpeedModifier is then reset to 1, but if another entry is queued it is overwritten
			// in the same step with no frame between. For example, chaining (0.5, 2) and then (2,
			// 1) gives 0.5, then 2, then 1.
			SpeedModifier = speedModifiers[0];
			yield return times[0];
			speedModifiers.RemoveAt(0);
			times.RemoveAt(0);
			SpeedModifier = 1;
		}
	}
}
