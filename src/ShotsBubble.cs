using UnityEngine;

/// <summary>
/// A special bubble of shot-limited levels: clearing it gives config.shots more shots.
/// </summary>
public class ShotsBubble : MonoBehaviour {
	public class Config {
		/// <summary>
		/// The combo at which one such bubble is added to the chain.
		/// </summary>
		public int requiredCombo;
		public int shots;
	}
	public static Config config = new Config();
	
	private void Awake() {
		GetComponent<PathwayBubble>().OnMatched += PathwayBubble_OnMatched;
	}
	
	private void PathwayBubble_OnMatched() {
		Game.ShotsRemaining += config.shots;
		Game.Prototypes.FloatingTexts.Shots.Spawn(transform.position, "+" + config.shots);
	}
}
