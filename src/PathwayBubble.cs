using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bubble in a pathway's chain. Its object is named "#" + colour id, like the prototype it was
/// cloned from.
/// </summary>
public class PathwayBubble : MonoBehaviour {
	/// <summary>
	/// The bubbles on pathways, in the order they were added.
	/// </summary>
	public static List<PathwayBubble> all = new List<PathwayBubble>();
	/// <summary>
	/// Colour names by colour id, for the sprites "Icon" + name and "Next" + name and the sounds
	/// name + "0" and name + "1".
	/// </summary>
	public static string[] names = new string[] { "Red", "Green", "Blue", "Yellow", "Purple", "Orange" };
	public static Color[] colors = new Color[] {
		new Color32(0xff, 0x2c, 0x28, 0xff),
		new Color32(0x3d, 0xff, 0x28, 0xff),
		new Color32(0x28, 0x9a, 0xff, 0xff),
		new Color32(0xff, 0xed, 0x28, 0xff),
		new Color32(0xe9, 0x28, 0xff, 0xff),
		new Color32(0xff, 0x96, 0x28, 0xff),
	};
	
	/// <summary>
	/// Nearest first: the bubbles on pathways, rolled onto their track, within radius of position
	/// in the screen plane.
	/// </summary>
	public static List<PathwayBubble> Near(Vector3 position, float radius) {
		var returnValue = new List<PathwayBubble>();
		for(var i = 0; i < all.Count; i++) {
			if(all[i].Pathway != null && all[i].W >= 0 && Distance(all[i].transform.position, position) <= radius)
				returnValue.Add(all[i]);
		}
		returnValue.Sort((a, b) => Distance(a.transform.position, position).CompareTo(Distance(b.transform.position, position)));
		return returnValue;
	}
	
	/// <summary>
	/// Raised when the bubble is cleared; special bubbles give their bonus here.
	/// </summary>
	public event Callback OnMatched = delegate {};
	
	public float W {
		get { return w; }
		set {
			w = value;
			Refresh();
		}
	}
	/// <summary>
	/// The track the bubble is on; null once it has left it.
	/// </summary>
	public Pathway Pathway { get; set; }
	public bool IsMatched { get; private set; }
	/// <summary>
	/// Shown displacement from the track; a shot that joins the chain slides from where it hit.
	/// </summary>
	public Vector3 Offset { get; set; }
	public bool IsTeleporting { get; set; }
	public int HitPoints { get; set; }
	public float Pull { get; set; }
	/// <summary>
	/// Touches the bubble behind it; turning true again is a cut-off part joining the chain.
	/// </summary>
	public bool Linked { get; set; }
	public int ColorID { get { return int.Parse(name.TrimStart('#')); } }
	
	private float w;
	
	/// <summary>
	/// Clears the bubble: counts its colour, takes it off its track and destroys it.
	/// </summary>
	public void Pop() {
		IsMatched = true;
		Game.Matched[ColorID]++;
		GameFX.Poof(transform.position, colors[ColorID]);
		OnMatched();
		
		all.Remove(this);
		Pathway.Remove(this);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Swaps the bubble for one of another colour in the same place of the chain.
	/// </summary>
	public PathwayBubble Paint(int color) {
		var bubble = Game.Prototypes.Bubbles[color].Clone().AddComponent<PathwayBubble>();
		bubble.Pathway = Pathway;
		bubble.Linked = Linked;
		bubble.W = W;
		Pathway.Bubbles[Pathway.Bubbles.IndexOf(this)] = bubble;
		
		all.Remove(this);
		Pathway = null;
		Destroy(gameObject);
		return bubble;
	}
	
	
	private static float Distance(Vector3 a, Vector3 b) {
		return Vector3.Distance(new Vector3(a.x, a.y), new Vector3(b.x, b.y));
	}
	
	private void OnEnable() {
		all.Add(this);
	}
	
	private void OnDisable() {
		all.Remove(this);
	}
	
	private void Update() {
		if(Offset == Vector3.zero)
			return;
		
		Offset = Offset * Mathf.Max(0, 1 - 10 * Time.deltaTime);
		if(Vector3.Distance(Offset, Vector3.zero) < 0.01F)
			Offset = Vector3.zero;
		Refresh();
	}
	
	private void Refresh() {
		if(Pathway != null)
			transform.position = Pathway.GetPosition(w) + Offset;
	}
}
