using System.Collections;
using UnityEngine;

/// <summary>
/// Fades an audio source's volume. The source may be null or be destroyed meanwhile; then
/// nothing happens.
/// </summary>
public static class AudioCoroutine {

	public static Coroutine Fade(AudioSource source, float from, float to, float time) {
		return Coroutine.Create(CoroutineFade(source, from, to, time));
	}

	static IEnumerator CoroutineFade(AudioSource source, float from, float to, float time) {
		for (float t = 0; t < time; t += Time.deltaTime) {
			if (source == null) {
				yield break;
			}
			source.volume = Mathf.Lerp(from, to, t / time);
			yield return null;
		}
		if (source != null) {
			source.volume = to;
		}
	}
}
