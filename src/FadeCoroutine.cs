using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the alpha of every sprite and text under an object, inactive children included.
/// </summary>
public static class FadeCoroutine {

	/// <summary>
	/// The alpha goes from "from" to "to" over time seconds; with time 0 it is set to "to" at once.
	/// </summary>
	public static Coroutine Fade(GameObject target, float from, float to, float time = 0) {
		SetAlpha(target.transform, time > 0 ? from : to);
		return Coroutine.Create(CoroutineFade(target, from, to, time));
	}

	static IEnumerator CoroutineFade(GameObject target, float from, float to, float time) {
		for (float t = 0; t < time; t += Time.deltaTime) {
			if (target == null) {
				yield break;
			}
			SetAlpha(target.transform, Mathf.Lerp(from, to, t / time));
			yield return null;
		}
		if (target != null) {
			SetAlpha(target.transform, to);
		}
	}

	static void SetAlpha(Transform transform, float alpha) {
		tk2dBaseSprite sprite = transform.GetComponent<tk2dBaseSprite>();
		if (sprite != null) {
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
		tk2dTextMesh textMesh = transform.GetComponent<tk2dTextMesh>();
		if (textMesh != null) {
			Color color = textMesh.color;
			color.a = alpha;
			textMesh.color = color;
		}
		for (int i = 0; i < transform.childCount; i++) {
			SetAlpha(transform.GetChild(i), alpha);
		}
	}
}
