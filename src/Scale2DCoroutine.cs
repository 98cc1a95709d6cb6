using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens the x and y of a sprite's scale; z is kept.
/// </summary>
public static class Scale2DCoroutine {

	/// <summary>
	/// Linear.
	/// </summary>
	public static Coroutine Scale(tk2dSprite sprite, Vector2 from, Vector2 to, float time) {
		return Coroutine.Create(CoroutineScale(sprite, from, to, time, k => k));
	}

	/// <summary>
	/// Eases in: starts slow and ends fast, so a star slams into place.
	/// </summary>
	public static Coroutine Accelerate(tk2dSprite sprite, Vector2 from, Vector2 to, float time) {
		return Coroutine.Create(CoroutineScale(sprite, from, to, time, k => k * k));
	}

	static IEnumerator CoroutineScale(tk2dSprite sprite, Vector2 from, Vector2 to, float time, Func<float, float> ease) {
		for (float t = 0; t < time; t += Time.deltaTime) {
			if (sprite == null) {
				yield break;
			}
			SetScale(sprite, from + (to - from) * ease(t / time));
			yield return null;
		}
		if (sprite != null) {
			SetScale(sprite, to);
		}
	}

	static void SetScale(tk2dSprite sprite, Vector2 scale) {
		sprite.scale = new Vector3(scale.x, scale.y, sprite.scale.z);
	}
}
