using UnityEngine;

/// <summary>
/// A special bubble of timed levels: clearing it adds config.time seconds.
/// </summary>
public class TimeBubble : MonoBehaviour {
	public class Config {
		/// <summary>
		/// The combo at which one such bubble is added to the chain.
		/// </summary>
		public int requiredCombo;
		public float time;
	}
	public static Config config = new Config();
	
	private void Awake() {
		GetComponent<PathwayBubble>().OnMatched += PathwayBubble_OnMatched;
	}
	
	private void PathwayBubble_OnMatched() {
		Game.TimeRemaining += config.time;
		Game.Prototypes.FloatingTexts.Time.Spawn(transform.position, "+" + config.time + "s");
	}
}
