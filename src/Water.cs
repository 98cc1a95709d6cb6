using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop from the water hose: it flies at Velocity and pops the first chain bubble it reaches.
/// Fences splash the drops that touch them.
/// </summary>
public class Water : MonoBehaviour {
	public static List<Water> all = new List<Water>();
	
	public Vector3 Velocity { get; set; }
	
	private void OnEnable() {
		all.Add(this);
	}
	
	private void OnDisable() {
		all.Remove(this);
	}
	
	private void Update() {
		if(Game.IsPaused)
			return;
		
		transform.position += Velocity * Time.deltaTime;
		
		var bounds = Main.Bounds;
		var position = transform.position;
		if(position.x < bounds.x || position.x > bounds.x + bounds.width || position.y < bounds.y || position.y > bounds.y + bounds.height) {
			Destroy(gameObject);
			return;
		}
		
		var bubbles = PathwayBubble.Near(position, Pathway.config.distance / 2);
		if(bubbles.Count == 0)
			return;
		GameFX.WaterSplash(position);
		MatchingBubble.Clear(bubbles.GetRange(0, 1), 0);
		Destroy(gameObject);
	}
}
