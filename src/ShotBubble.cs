using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fired ball in flight. It hits the first chain bubble it comes within a bubble's distance of
/// and hands it to OnHit (MatchingBubble for colour balls, the power-up for special shots); a ball
/// that leaves the play area is lost. Disabled while it waits in the muzzle.
/// </summary>
public class ShotBubble : MonoBehaviour {
	public static List<ShotBubble> all = new List<ShotBubble>();
	
	public event Callback<PathwayBubble> OnHit = delegate {};
	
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
			// Like a ball lost on a fence: only a colour ball breaks the chain of shots.
			if(name.StartsWith("#"))
				Game.Chain = 0;
			Destroy(gameObject);
			return;
		}
		
		var bubbles = PathwayBubble.Near(position, Pathway.config.distance);
		if(bubbles.Count == 0)
			return;
		enabled = false;
		OnHit(bubbles[0]);
		Destroy(this);
	}
}
