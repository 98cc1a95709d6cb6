// Stand-in for 2D Toolkit (tk2dClipping, a clipping region): keeps the set of objects clipped by it; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dClipping : MonoBehaviour
{
	readonly HashSet<GameObject> clipped = new HashSet<GameObject>();

	public void AddAll(GameObject target)
	{
		clipped.Add(target);
	}

	public void RemoveAll(GameObject target)
	{
		clipped.Remove(target);
	}
}
