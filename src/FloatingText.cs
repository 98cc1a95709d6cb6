using UnityEngine;

/// <summary>
/// A text prototype ("+100", "+5s") that rises and fades where something was scored.
/// </summary>
public class FloatingText : MonoBehaviour {
	public static FloatingText Find(string path) {
		return GameObject.Find(path).GetComponent<FloatingText>();
	}
	
	/// <summary>
	/// Shows a copy with text at position for one second.
	/// </summary>
	public void Spawn(Vector3 position, string text) {
		var floatingText = this.Clone();
		floatingText.transform.position = position;
		floatingText.GetComponent<tk2dTextMesh>().text = text;
		
		MoveCoroutine.Decelerate(floatingText.gameObject, position + new Vector3(0, 1, 0), 1, false);
		FadeCoroutine.Fade(floatingText.gameObject, 1, 0, 1);
		Destroy(floatingText.gameObject, 1);
	}
}
