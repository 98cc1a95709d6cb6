using UnityEngine;

/// <summary>
/// A special bubble that casts power-up PowerUpID when cleared.
/// </summary>
public class PowerUpBubble : MonoBehaviour {
	public int PowerUpID { get; set; }
	
	private void Awake() {
		GetComponent<PathwayBubble>().OnMatched += PathwayBubble_OnMatched;
	}
	
	private void PathwayBubble_OnMatched() {
		PowerUp.GetByID(PowerUpID).Cast();
		Achievements.TriggeredSpecialBallWithPowerUp();
	}
}
