using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Turns an object to the given euler angles over time. The angles are interpolated as numbers,
/// without wrapping, so (0, 0, 1440) from zero is four full turns.
/// </summary>
public static class RotateCoroutine {

	/// <summary>
	/// Linear.
	/// </summary>
	public static Coroutine Rotate(GameObject g, Vector3 to, float time) {
		return Coroutine.Create(CoroutineRotate(g, g.transform.eulerAngles, to, time, k => k));
	}

	/// <summary>
	/// Eases out: starts fast and ends slow.
	/// </summary>
	public static Coroutine Decelerate(GameObject g, Vector3 to, float time) {
		return Coroutine.Create(CoroutineRotate(g, g.transform.eulerAngles, to, time, k => 1 - (1 - k) * (1 - k)));
	}

	static IEnumerator CoroutineRotate(GameObject g, Vector3 from, Vector3 to, float time, Func<float, float> ease) {
		for (float t = 0; t < time; t += Time.deltaTime) {
			if (g == null) {
				yield break;
			}
			g.transform.eulerAngles = from + (to - from) * ease(t / time);
			yield return null;
		}
		if (g != null) {
			g.transform.eulerAngles = to;
		}
	}
}
