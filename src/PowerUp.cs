using System.Collections;
using UnityEngine;

/// <summary>
/// The power-ups cast in a level, by id: 0 colour powder, 1 paint bucket, 2 rainbow and 3 colour
/// wipe load a special shot that acts where it hits the chain; 4 water hose sprays drops instead
/// of shots for a while; 5 slow down and 6 freeze slow or stop the chains.
/// </summary>
public class PowerUp {
	public class Config {
		/// <summary>
		/// Seconds by power-up id.
		/// </summary>
		public float[] cooldowns;
		/// <summary>
		/// Seconds taken off the cooldown per upgrade rank.
		/// </summary>
		public float cooldownPerRank;
	}
	public static Config config = new Config();
	
	/// <summary>
	/// Sprite names by power-up id.
	/// </summary>
	public static string[] Icons = new string[] {
		"PowerUpColorPowder", "PowerUpPaintBucket", "PowerUpRainbow", "PowerUpColorWipe", "PowerUpWaterhose", "PowerUpSlow", "PowerUpFreeze"
	};
	
	public static PowerUp GetByID(int id) {
		return new PowerUp(id);
	}
	
	public float Cooldown { get { return config.cooldowns[id] - Store.GetRank(id) * config.cooldownPerRank; } }
	/// <summary>
	/// The special shots start their cooldown once they are fired.
	/// </summary>
	public bool CooldownAfterShot { get { return id <= 3; } }
	
	private const float radius = 1.2F;
	private int id;
	
	private PowerUp(int id) {
		this.id = id;
	}
	
	public void Cast() {
		if(id == 0)
			LoadShot(Game.Prototypes.PowerUpBubbles.ColorPowder, ColorPowder);
		else if(id == 1)
			LoadShot(Game.Prototypes.PowerUpBubbles.PaintBucket, PaintBucket);
		else if(id == 2)
			LoadShot(Game.Prototypes.PowerUpBubbles.Rainbow, Rainbow);
		else if(id == 3)
			LoadShot(Game.Prototypes.PowerUpBubbles.ColorWipe, ColorWipe);
		else if(id == 4)
			Coroutine.Create(Game.Instance, CoroutineWaterhose());
		else if(id == 5)
			GamePathways.ChainSpeedModifier(0.5F, 10);
		else if(id == 6)
			GamePathways.ChainSpeedModifier(0, 5);
	}
	
	
	/// <summary>
	/// Loads a copy of prototype as the next shot; it acts on the bubble it hits and is gone.
	/// </summary>
	private void LoadShot(GameObject prototype, Callback<GameObject, PathwayBubble> hit) {
		var shot = prototype.Clone();
		shot.UseComponent<ShotBubble>().OnHit += bubble => {
			hit(shot, bubble);
			Object.Destroy(shot);
		};
		GameShoot.LoadSpecialShot(shot);
	}
	
	/// <summary>
	/// The bubbles around the hit take its colour, then its row is matched.
	/// </summary>
	private void ColorPowder(GameObject shot, PathwayBubble bubble) {
		var color = bubble.ColorID;
		GameFX.ColorPowder(bubble.transform.position, PathwayBubble.colors[color], radius);
		
		var bubbles = PathwayBubble.Near(bubble.transform.position, radius);
		for(var i = 0; i < bubbles.Count; i++) {
			if(bubbles[i].GetComponent<SpecialBubble>() == null && bubbles[i].ColorID != color)
				bubbles[i].Paint(color);
		}
		MatchingBubble.Match(bubble);
	}
	
	/// <summary>
	/// The bubbles around the hit pop.
	/// </summary>
	private void PaintBucket(GameObject shot, PathwayBubble bubble) {
		GameFX.PaintSplash(bubble.transform.position, PathwayBubble.colors[bubble.ColorID], radius);
		MatchingBubble.Clear(PathwayBubble.Near(bubble.transform.position, radius), 0);
	}
	
	/// <summary>
	/// The shot becomes a ball of the hit bubble's colour and joins the chain there.
	/// </summary>
	private void Rainbow(GameObject shot, PathwayBubble bubble) {
		GameFX.Rainbow(shot.transform.position, bubble.transform.position, shot.transform.position.x > bubble.transform.position.x);
		
		var ball = Game.Prototypes.Bubbles[bubble.ColorID].Clone();
		ball.transform.position = shot.transform.position;
		MatchingBubble.Hit(ball, bubble);
	}
	
	/// <summary>
	/// Every bubble of the hit bubble's colour pops.
	/// </summary>
	private void ColorWipe(GameObject shot, PathwayBubble bubble) {
		var color = bubble.ColorID;
		MatchingBubble.Clear(PathwayBubble.all.FindAll(b => b.Pathway != null && b.ColorID == color), 0);
	}
	
	/// <summary>
	/// For five seconds the character holds a hose instead of shooting; held down, it sprays ten
	/// drops a second the way the muzzle points.
	/// </summary>
	private IEnumerator CoroutineWaterhose() {
		var waterhose = Game.Prototypes.Waterhose.Clone();
		waterhose.transform.parent = Game.Character.Grip.transform;
		waterhose.transform.localPosition = new Vector3(0, 0, 0);
		GameShoot.Blocked = true;
		
		for(var time = 0F; time < 5; time += 0.1F) {
			if(Input.GetMouseButton(0)) {
				var muzzle = Game.Character.Muzzle.transform.position;
				var water = Game.Prototypes.Particles.Water.Clone().AddComponent<Water>();
				water.transform.position = muzzle;
				water.Velocity = (muzzle - Game.Character.transform.position).normalized * 8;
			}
			yield return 0.1F;
		}
		
		GameShoot.Blocked = false;
		Object.Destroy(waterhose);
	}
}
