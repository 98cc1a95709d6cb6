/*
 * Grants the bonus that lets a lost level continue, then unpauses the game. SaveMe picks one of
 * four cases in a fixed order, starts the matching coroutine and logs the case under a numeric
 * reason. Wait returns the last started coroutine so callers can wait on it. Each coroutine ends
 * by setting Game.IsPaused to false.
 */
using System.Collections;
using UnityEngine;

public class GameSaveMe : SingletonBehaviour<GameSaveMe> {
	// Privates ------------------------------------------------------------------------------------
	
	private Coroutine coroutine;
	
	// Public --------------------------------------------------------------------------------------
	
	public static Coroutine Wait() {
		// Null until SaveMe has run once.
		return Instance.coroutine;
	}
	
	public static void SaveMe() {
		// Order decides the case: a level that ran out of both time and shots gets the time bonus.
		// A level whose time or shots config is 0 never takes that case.
		if (Game.config.levels[Game.CurrentLevel].time != 0 && Game.TimeRemaining <= 0) {
			Instance.coroutine = Coroutine.Create(Instance, Instance.CoroutineTime());
			
			DalrilinAnalytics.Log("SaveUsed", new System.Collections.Generic.Dictionary<string, string>{
				{ "level",  Game.CurrentLevel + string.Empty },
				{ "reason", 1 + string.Empty }
			});
		} else if (Game.config.levels[Game.CurrentLevel].shots != 0 && Game.ShotsRemaining <= 0) {
			Instance.coroutine = Coroutine.Create(Instance, Instance.CoroutineShots());

			DalrilinAnalytics.Log("SaveUsed", new System.Collections.Generic.Dictionary<string, string>{
				{ "level",  Game.CurrentLevel + string.Empty },
				{ "reason", 2 + string.Empty }
			});
		} else if (PathwayBubble.all.Count <= 0) {
			Instance.coroutine = Coroutine.Create(Instance, Instance.CoroutineBubbles());

			DalrilinAnalytics.Log("SaveUsed", new System.Collections.Generic.Dictionary<string, string>{
				{ "level",  Game.CurrentLevel + string.Empty },
				{ "reason", 3 + string.Empty }
			});
		} else {
			Instance.coroutine = Coroutine.Create(Instance, Instance.CoroutineW());

			DalrilinAnalytics.Log("SaveUsed", new System.Collections.Generic.Dictionary<string, string>{
				{ "level",  Game.CurrentLevel + string.Empty },
				{ "reason", 0 + string.Empty }
			});
		}
	}

	private IEnumerator CoroutineTime() {
		float t = 0;

		// t grows by frame time, so the count-up takes about one second; with a bonusTime of 30,
		// for example, 15 is shown halfway through.
		while (t < 1) {
			Game.TimeRemaining = Mathf.Lerp(0, Game.config.levels[Game.CurrentLevel].saveMe.bonusTime, t);
			yield return null;
			t += Time.deltaTime;
		}
		
		Game.TimeRemaining = Game.config.levels[Game.CurrentLevel].saveMe.bonusTime;
		yield return 0.25f;
		Game.IsPaused = false;
	}
	
	private IEnumerator CoroutineShots() {
		float t = 0;
		
		while (t < 1) {
			// The cast truncates, so with bonusShots 5 the value at t 0.5 is 2; the assignment
			// after the loop sets the exact total.
			Game.ShotsRemaining = (int)Mathf.Lerp(0, Game.config.levels[Game.CurrentLevel].saveMe.bonusShots, t);
			yield return null;
			t += Time.deltaTime;
		}
		
		Game.ShotsRemaining = Game.config.levels[Game.CurrentLevel].saveMe.bonusShots;
		yield return 0.25f;
		Game.IsPaused = false;
	}
	
	private IEnumerator CoroutineBubbles() {
		for (int i = 0; i < Pathway.all.Count; i++) {
			for (int j = 0; j < Game.config.levels[Game.CurrentLevel].saveMe.bonusBubbles; j++) {
				// Every bubble except the first on each pathway is spawned with true.
				Pathway.all[i].SpawnBubble(j > 0);
			}
		}
		
		yield return null;
		
		GameIntro.Instance.enabled = true;
		
		Game.IsPaused = false;
	}
	
	/// <summary>
	/// Pushes every bubble of a pathway back each frame until its last bubble is at least bonusW
	/// short of WMaximum, then unpauses. An empty pathway has nothing to push.
	/// </summary>
	private IEnumerator CoroutineW() {
		bool movedBubblesBack;

		do {
			movedBubblesBack = false;
			
			for (int i = 0; i < Pathway.all.Count; i++) {
				if (Pathway.all[i].Bubbles.Count <= 0)
					continue;
				PathwayBubble pathwayBubble = Pathway.all[i].Bubbles.Last();
				
				if (pathwayBubble.W > Pathway.all[i].WMaximum - Game.config.levels[Game.CurrentLevel].saveMe.bonusW) {
					for (int j = 0; j < Pathway.all[i].Bubbles.Count; j++) {
						// All bubbles on the pathway move together by 15 times the configured
						// speed per second. For example, WMaximum 100 and bonusW 20 keep pushing a
						// pathway until its last bubble is at or below 80. The loop ends on the
						// first frame in which no pathway moved.
						Pathway.all[i].Bubbles[j].W -= Pathway.config.speed * 15 * Time.deltaTime;
					}
					
					movedBubblesBack = true;
				}
			}
			
			yield return null;
		} while (movedBubblesBack);
		
		Game.IsPaused = false;
	}
}
