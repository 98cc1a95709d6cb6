/*
 * Static particle and sprite effects spawned at world positions: star bursts, a ring of tinted
 * clouds, a paint splash with droplets, a rainbow between two points, small water splashes and a
 * spinning reveal for a sprite. Each effect clones prototypes from Game.Prototypes.Particles and
 * sets their motion, colour and lifetime at once. The GameObject-based effects schedule their own
 * fades and destruction. The multi-step reveal runs as a coroutine hosted on Game.Instance.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameFX : SingletonBehaviour<GameFX>
{
	public static void Poof(Vector3 position, Color color)
	{
		// Four stars, each with a random spin angle, direction, speed from 0.5 to 1 and life from
		// 0.5 to 1.
		for (int i = 0; i < 4; i++)
		{
			Particle particle = Game.Prototypes.Particles.Star.Clone(position, UnityEngine.Random.Range(0f, 360f));
			float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);
			float radius = UnityEngine.Random.Range(0.5f, 1);
			
			particle.Color = color;
			particle.Velocity = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			particle.AngularVelocity = UnityEngine.Random.Range(180f, 320f);
			particle.Life = UnityEngine.Random.Range(0.5f, 1);
		}
	}
	
	public static void BigPoof(Vector3 position, Color color)
	{
		// Same burst as Poof, but with ten stars and speeds up to 1.5.
		for (int i = 0; i < 10; i++)
		{
			Particle particle = Game.Prototypes.Particles.Star.Clone(position, UnityEngine.Random.Range(0f, 360f));
			float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);
			float radius = UnityEngine.Random.Range(0.5f, 1.5f);
			
			particle.Color = color;
			particle.Velocity = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			particle.AngularVelocity = UnityEngine.Random.Range(180f, 320f);
			particle.Life = UnityEngine.Random.Range(0.5f, 1);
		}
	}
	
	public static void ColorPowder(Vector3 position, Color color, float radius)
	{
		// Cloud count grows with the circumference: radius 1 gives (int)(π·10) = 31 clouds, and
		// radius 0.5 gives 15.
		int count = (int) (radius * Mathf.PI * 10);
		
		for (int i = 0; i < count; i++)
		{
			float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);
			float delta = UnityEngine.Random.Range(0, radius * 0.25f);

			Vector3 n = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0);

			Particle particle = Game.Prototypes.Particles.Cloud.Clone(position + n * delta, UnityEngine.Random.Range(0f, 360f));
			particle.Scale = UnityEngine.Random.Range(0.6f, 0.8f);
			particle.Color = color * UnityEngine.Random.Range(0.5f, 0.8f);
			particle.Life = 1;
			// Each cloud moves outward along its own direction at 1.5 times the radius, and its
			// acceleration is set opposite to that starting velocity so it works against the
			// outward motion.
			particle.Velocity = n * radius * 1.5f;
			particle.Acceleration = -particle.Velocity;
		}
	}

	public static void PaintSplash(Vector3 position, Color color, float radius)
	{
		GameObject prototype = Game.Prototypes.Particles.PaintSplash;

		GameObject paintSplash = prototype.Clone();
		paintSplash.transform.position = position;

		tk2dSprite paintSplashSprite = paintSplash.GetComponent<tk2dSprite>();
		paintSplashSprite.color = color;

		// The splash sprite grows from 0.75 to 1.25 times the radius while fading out, and is
		// destroyed after the same 0.75 seconds.
		float fromX = radius * 0.75f;
		float fromY = radius * 0.75f;

		float toX = radius * 1.25f;
		float toY = radius * 1.25f;

		Scale2DCoroutine.Scale(paintSplashSprite, new Vector2(fromX, fromY), new Vector2(toX, toY), 0.75f);
		FadeCoroutine.Fade(paintSplash, 1, 0, 0.75f);
		UnityEngine.Object.Destroy(paintSplash, 0.75f);

		// One droplet per unit of circumference: radius 2 gives (int)(4π) = 12 droplets.
		int count = (int) (Mathf.PI * radius * 2);

		for (int i = 0; i < count; i++)
		{
			GameObject water = Game.Prototypes.Particles.Water.Clone();

			float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);

			float delta = radius * 0.25f;

			Vector3 n = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0);

			water.transform.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
			water.transform.position = position + n * delta;

			tk2dSprite waterSprite = water.GetComponent<tk2dSprite>();
			waterSprite.color = color;

			FadeCoroutine.Fade(water, 1, 0, 1);
			
			// Droplets start a quarter radius out, face their direction and glide to the full
			// radius over 1 to 2 seconds, but are destroyed after 1 second, so the slower ones
			// vanish before they arrive.
			MoveCoroutine.Decelerate(water, position + n * radius, UnityEngine.Random.Range(1.0f, 2.0f));

			UnityEngine.Object.Destroy(water, 1);
		}
	}

	public static void Rainbow(Vector3 a, Vector3 b, bool flip)
	{
		GameObject prototype = Game.Prototypes.Particles.Rainbow;

		GameObject rainbow = prototype.Clone();
		tk2dSprite rainbowSprite = rainbow.GetComponent<tk2dSprite>();
		rainbowSprite.FlipX = flip;

		// The rainbow sits at the midpoint of a and b, one unit lower in z, and is turned so its x
		// axis runs along the b-to-a direction; for a = (2,0) and b = (0,0) it lands at (1,0,-1)
		// with no rotation.
		Vector3 n = (a + b) / 2;
		n.z += -1;

		rainbow.transform.position = n;

		Vector3 direction = a - b;

		rainbow.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);

		UnityEngine.Object.Destroy(rainbow, 0.5f);
	}

	public static void WaterSplash(Vector3 position)
	{
		// Integer Range excludes its upper bound and is re-rolled on every pass, so the loop
		// always makes one splash and makes a second only when that roll gives 2.
		for (int i = 0; i < UnityEngine.Random.Range(1, 3); i++)
		{
			float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);
			Vector3 n = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0);
			
			Particle particle = Game.Prototypes.Particles.Splash.Clone(position + n * 0.08f, 0);
			particle.Color = particle.GetComponent<tk2dSprite>().color * UnityEngine.Random.Range(0.8f, 1.2f);
			particle.Scale *= UnityEngine.Random.Range(0.4f, 0.8f);
			particle.Life = 0.75f;
		}
	}

	public static void Special(tk2dSprite sprite, int ix)
	{
		BigPoof(sprite.transform.position, Horseshoe.colors[ix]);
		Coroutine.Create(Game.Instance, CoroutineSpecial(sprite));
	}
	
	static IEnumerator CoroutineSpecial(tk2dSprite sprite)
	{
		// The sprite grows from 0.75 to 1.2 and fades in, then waits for four full turns of
		// decelerating spin, pauses, and finally drops ten units in local space while
		// accelerating.
		Scale2DCoroutine.Scale(sprite, new Vector2(0.75f, 0.75f), new Vector2(1.2f, 1.2f), 0.5f);
		FadeCoroutine.Fade(sprite.gameObject, 0, 1, 0.3f);
		
		yield return RotateCoroutine.Decelerate(sprite.gameObject, new Vector3(0, 0, 1440f), 0.5f);
		yield return 0.5f;
		MoveCoroutine.Accelerate(sprite.gameObject, sprite.transform.localPosition + new Vector3(0, -10, 0), 0.5f);
	}

	public static void Stars()
	{
	}
}
