using System.Collections;
using UnityEngine;

/// <summary>
/// Counts a number shown in a text mesh.
/// </summary>
public static class TextCoroutine {

	/// <summary>
	/// Shows string.Format(format, value) with value going from "from" to "to" over time seconds.
	/// </summary>
	public static Coroutine Count(tk2dTextMesh text, string format, int from, int to, float time) {
		return Coroutine.Create(CoroutineCount(text, format, from, to, time));
	}

	static IEnumerator CoroutineCount(tk2dTextMesh text, string format, int from, int to, float time) {
		for (float t = 0; t < time; t += Time.deltaTime) {
			if (text == null) {
				yield break;
			}
			text.text = string.Format(format, (int)Mathf.Lerp(from, to, t / time));
			yield return null;
		}
		if (text != null) {
			text.text = string.Format(format, to);
		}
	}
}
