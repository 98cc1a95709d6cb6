/*
 * Forever waits a random interval, then plays the animation of a few random bubbles near the front
 * of the pathway and sometimes their sound. The loop starts from Start and skips rounds while no
 * pathway bubbles exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAnimations : MonoBehaviour {
	public class Config {
		public float waitMin;
		public float waitMax;
		public int countMin;
		public int countMax;
		public float chanceSound;
	}
	public static Config config = new Config();
	
	
	private void Start() {
		Coroutine.Create(this, CoroutineAnimations());
	}
	
	
	private IEnumerator CoroutineAnimations() {
		while(true) {
			yield return Random.Range(config.waitMin, config.waitMax);
			
			if(PathwayBubble.all.Count <= 0)
				continue;
			
			// Integer Random.Range excludes its maximum, so countMax itself is never drawn.
			var count = Random.Range(config.countMin, config.countMax);
			var bubbles = GetRandomBubbles(count);
			
			for(var i = 0; i < bubbles.Count; i++) {
				if(bubbles[i].animation != null)
					bubbles[i].animation.Play();
				// A bubble named "#2" plays names[2] plus "0" or "1". Sound is skipped while
				// paused.
				if(!Game.IsPaused && Random.Range(0, 100F) < config.chanceSound)
					DalrilinAudio.Play(PathwayBubble.names[int.Parse(bubbles[i].name.TrimStart('#'))] + Random.Range(0, 2));
			}
		}
	}
	
	/// <summary>
	/// Indices may repeat, so the same bubble can be picked twice.
	/// </summary>
	private List<GameObject> GetRandomBubbles(int n) {
		var returnValue = new List<GameObject>();
		
		// Only bubbles before the first one with negative W are eligible; if there are none, none
		// is picked.
		var index = 0;
		while(index < PathwayBubble.all.Count) {
			if(PathwayBubble.all[index].W < 0)
				break;
			index++;
		}
		
		for(var i = 0; index > 0 && i < n; i++)
			returnValue.Add(PathwayBubble.all[Random.Range(0, index)].gameObject);
		
		return returnValue;
	}
}
