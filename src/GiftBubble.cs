using UnityEngine;

/// <summary>
/// A special bubble that, when cleared, queues a gift for the level-complete screen and flies a
/// gift up off the screen.
/// </summary>
public class GiftBubble : MonoBehaviour {
	private void Awake() {
		GetComponent<PathwayBubble>().OnMatched += PathwayBubble_OnMatched;
	}
	
	private void PathwayBubble_OnMatched() {
		Gift.Add();
		
		var gift = Game.Prototypes.Gift.Clone();
		gift.transform.position = transform.position;
		MoveCoroutine.Accelerate(gift.gameObject, transform.position + new Vector3(0, 10, 0), 1, false);
		Destroy(gift.gameObject, 1);
	}
}
