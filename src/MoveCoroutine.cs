using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves an object to a position over time. While it moves a MoveCoroutine sits on the object
/// (removed at the end), and a new move on the same object replaces the running one. With local
/// the positions are local positions, otherwise world positions.
/// </summary>
public class MoveCoroutine : MonoBehaviour {

	Coroutine coroutine;

	/// <summary>
	/// Linear.
	/// </summary>
	public static Coroutine Move(GameObject g, Vector3 to, float time, bool local) {
		return Begin(g, GetPosition(g, local), to, time, local, k => k);
	}

	/// <summary>
	/// Eases in: starts slow and ends fast (used to slide things out).
	/// </summary>
	public static Coroutine Accelerate(GameObject g, Vector3 to, float time, bool local = true) {
		return Accelerate(g, GetPosition(g, local), to, time, local);
	}

	public static Coroutine Accelerate(GameObject g, Vector3 from, Vector3 to, float time, bool local) {
		return Begin(g, from, to, time, local, k => k * k);
	}

	/// <summary>
	/// Eases out: starts fast and ends slow (used to slide things in).
	/// </summary>
	public static Coroutine Decelerate(GameObject g, Vector3 to, float time, bool local = true) {
		return Decelerate(g, GetPosition(g, local), to, time, local);
	}

	public static Coroutine Decelerate(GameObject g, Vector3 from, Vector3 to, float time, bool local) {
		return Begin(g, from, to, time, local, k => 1 - (1 - k) * (1 - k));
	}

	static Coroutine Begin(GameObject g, Vector3 from, Vector3 to, float time, bool local, Func<float, float> ease) {
		MoveCoroutine move = g.GetComponent<MoveCoroutine>();
		// A move that ended this frame is still on the object until its destroy, so a new one is added.
		if (move == null || move.coroutine.IsDone) {
			move = g.AddComponent<MoveCoroutine>();
		} else {
			move.coroutine.Stop();
		}
		SetPosition(g, from, local);
		move.coroutine = Coroutine.Create(move, move.CoroutineMove(from, to, time, local, ease));
		return move.coroutine;
	}

	static Vector3 GetPosition(GameObject g, bool local) {
		return local ? g.transform.localPosition : g.transform.position;
	}

	static void SetPosition(GameObject g, Vector3 position, bool local) {
		if (local) {
			g.transform.localPosition = position;
		} else {
			g.transform.position = position;
		}
	}

	IEnumerator CoroutineMove(Vector3 from, Vector3 to, float time, bool local, Func<float, float> ease) {
		for (float t = 0; t < time; t += Time.deltaTime) {
			SetPosition(gameObject, from + (to - from) * ease(t / time), local);
			yield return null;
		}
		SetPosition(gameObject, to, local);
		Destroy(this);
	}
}
