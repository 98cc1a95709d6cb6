using System.Collections.Generic;
using UnityEngine;

public static class ListExt
{
	public static T Last<T>(this List<T> self)
	{
		return self[self.Count - 1];
	}

	public static void RemoveLast<T>(this List<T> self)
	{
		self.RemoveAt(self.Count - 1);
	}

	/// <summary>
	/// Picks an element uniformly at random.
	/// </summary>
	public static T GetRandom<T>(this List<T> self)
	{
		return self[Random.Range(0, self.Count)];
	}
}
