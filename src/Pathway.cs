using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A track through its child points, along which a chain of bubbles rolls. W is the distance along
/// the track; Bubbles runs from the back (index 0, the one fed last) to the front (the one nearest
/// WMaximum). The back bubble drives the chain forward and pushes the ones touching it; a part cut
/// off by a match stands still, or is pulled back when the bubbles on both sides of the gap share a
/// colour, and matches again when it joins.
/// </summary>
public class Pathway : MonoBehaviour {
	public class Config {
		public float speed;
		public float speedIntro;
		public float speedDeath;
		public float timeDeath;
		/// <summary>
		/// Speed at which a cut-off part is pulled back to a bubble of its colour.
		/// </summary>
		public float speedPull;
		/// <summary>
		/// W between the centres of two touching bubbles; also how near a shot must come to hit.
		/// </summary>
		public float distance;
	}
	public static Config config = new Config();
	
	public static List<Pathway> all = new List<Pathway>();
	
	public List<PathwayBubble> Bubbles { get { return bubbles; } }
	public float WMaximum { get { return lengths[lengths.Count - 1]; } }
	/// <summary>
	/// Bubbles of the current wave still to be fed in.
	/// </summary>
	public int BubblesRemaining { get { return bubblesRemaining; } }
	public bool IsPulling {
		get {
			for(var k = 1; k < bubbles.Count; k++) {
				if(IsPull(k))
					return true;
			}
			return false;
		}
	}
	
	private List<PathwayBubble> bubbles = new List<PathwayBubble>();
	private List<Vector3> samples = new List<Vector3>();
	private List<float> lengths = new List<float>();
	private int bubblesRemaining;
	
	/// <summary>
	/// Adds a bubble of a level colour behind the back one, so it rolls in from before the start.
	/// With same, it repeats the back bubble's colour by the wave's chancesSame (a percentage).
	/// </summary>
	public void SpawnBubble(bool same) {
		var level = Game.config.levels[Game.CurrentLevel];
		var color = level.colors[Random.Range(0, level.colors.Length)];
		if(same && Random.Range(0F, 100F) < level.chancesSame[Game.CurrentWave])
			color = bubbles[0].ColorID;
		
		var bubble = Game.Prototypes.Bubbles[color].Clone().AddComponent<PathwayBubble>();
		Insert(0, bubble, bubbles.Count > 0 ? bubbles[0].W - config.distance : 0);
	}
	
	public void Insert(int index, PathwayBubble bubble, float w) {
		bubble.Pathway = this;
		bubble.Linked = true;
		bubble.W = w;
		bubbles.Insert(index, bubble);
	}
	
	/// <summary>
	/// Takes a bubble off the track; the bubble ahead of it is then cut off from the ones behind.
	/// </summary>
	public void Remove(PathwayBubble bubble) {
		var index = bubbles.IndexOf(bubble);
		bubbles.RemoveAt(index);
		bubble.Pathway = null;
		if(index < bubbles.Count)
			bubbles[index].Linked = false;
		// Fed at once, so an emptied track with bubbles still to come does not end the wave.
		if(bubbles.Count == 0)
			Feed();
	}
	
	/// <summary>
	/// The bubbles of bubble's colour that touch it in an unbroken row, itself included.
	/// </summary>
	public List<PathwayBubble> GetRun(PathwayBubble bubble) {
		var first = bubbles.IndexOf(bubble);
		var last = first;
		while(first > 0 && Gap(first) <= 0.001F && bubbles[first - 1].ColorID == bubble.ColorID)
			first--;
		while(last < bubbles.Count - 1 && Gap(last + 1) <= 0.001F && bubbles[last + 1].ColorID == bubble.ColorID)
			last++;
		return bubbles.GetRange(first, last - first + 1);
	}
	
	/// <summary>
	/// The point at w along the track; w is clamped to the track, so bubbles not yet rolled in wait
	/// at the start.
	/// </summary>
	public Vector3 GetPosition(float w) {
		var i = 1;
		while(i < lengths.Count - 1 && lengths[i] < w)
			i++;
		var f = (w - lengths[i - 1]) / (lengths[i] - lengths[i - 1]);
		f = f < 0 ? 0 : f > 1 ? 1 : f;
		return samples[i - 1] + (samples[i] - samples[i - 1]) * f;
	}
	
	
	private void Awake() {
		// The curve runs through the child points as a Catmull-Rom spline, ten samples a span.
		var points = new List<Vector3>();
		for(var i = 0; i < transform.childCount; i++)
			points.Add(transform.GetChild(i).position);
		for(var i = 0; i < points.Count - 1; i++) {
			for(var s = 0; s < 10; s++)
				samples.Add(MathExt.CubicInterpolate(points[System.Math.Max(i - 1, 0)], points[i], points[i + 1], points[System.Math.Min(i + 2, points.Count - 1)], s / 10F));
		}
		samples.Add(points[points.Count - 1]);
		
		lengths.Add(0);
		for(var i = 1; i < samples.Count; i++)
			lengths.Add(lengths[i - 1] + Vector3.Distance(samples[i - 1], samples[i]));
	}
	
	private void OnEnable() {
		all.Add(this);
		Game.OnNextWave += Game_OnNextWave;
	}
	
	private void OnDisable() {
		all.Remove(this);
		Game.OnNextWave -= Game_OnNextWave;
	}
	
	private void Start() {
		bubblesRemaining = Game.config.levels[Game.CurrentLevel].bubbles[0];
	}
	
	private void Update() {
		// The level scene runs its first frame before the Game scene it loads exists.
		if(Game.Instance == null)
			return;
		// An empty track is fed even while the opening cat pauses the game, so GameShoot's first
		// Update finds colours on the board to load its ammo from.
		if(bubbles.Count == 0)
			Feed();
		if(Game.IsPaused)
			return;
		
		Feed();
		if(bubbles.Count > 0)
			Roll();
		MatchingBubble.EndCombo();
	}
	
	private void Game_OnNextWave() {
		bubblesRemaining = Game.config.levels[Game.CurrentLevel].bubbles[Game.CurrentWave];
		Feed();
	}
	
	/// <summary>
	/// Drives the back bubble, pushes the bubbles touching it, pulls cut-off parts back and matches
	/// the first part that joins a bubble of its colour.
	/// </summary>
	private void Roll() {
		bubbles[0].W += config.speed * Game.config.levels[Game.CurrentLevel].speed * GamePathways.SpeedModifier * Time.deltaTime;
		
		PathwayBubble joined = null;
		for(var k = 1; k < bubbles.Count; k++) {
			if(IsPull(k)) {
				var pull = config.speedPull * Time.deltaTime;
				if(pull > Gap(k))
					pull = Gap(k);
				for(var j = k; j < bubbles.Count; j++)
					bubbles[j].W -= pull;
			}
			
			// Touching (or pushed into) the bubble behind: kept exactly one distance apart.
			if(Gap(k) <= 0.001F) {
				bubbles[k].W = bubbles[k - 1].W + config.distance;
				if(!bubbles[k].Linked && joined == null && bubbles[k].ColorID == bubbles[k - 1].ColorID)
					joined = bubbles[k];
				bubbles[k].Linked = true;
			}
			else
				bubbles[k].Linked = false;
		}
		if(joined != null)
			MatchingBubble.Match(joined);
	}
	
	/// <summary>
	/// Feeds the wave's bubbles in one after another, each once the one before has rolled onto the
	/// track.
	/// </summary>
	private void Feed() {
		while(bubblesRemaining > 0 && (bubbles.Count == 0 || bubbles[0].W >= 0)) {
			SpawnBubble(bubbles.Count > 0);
			bubblesRemaining--;
		}
	}
	
	/// <summary>
	/// Free W between bubble k and the one behind it; 0 when they touch.
	/// </summary>
	private float Gap(int k) {
		return bubbles[k].W - bubbles[k - 1].W - config.distance;
	}
	
	private bool IsPull(int k) {
		return Gap(k) > 0.001F && bubbles[k].ColorID == bubbles[k - 1].ColorID;
	}
}
