using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Weighted random choice over a list of weights.
/// </summary>
public static class RandomExt
{
	/// <summary>
	/// Picks a random index weighted by the given chances, or -1 if their total is not positive.
	/// </summary>
	/// <param name="chances">Chances.</param>
	public static int Chances(IEnumerable<float> chances)
	{
		int index = 0;
		
		float total = 0;

		foreach (float chance in chances) {
			total += chance;
		}

		if (total <= 0) {
			return -1;
		}

		// The sequence is enumerated twice and must yield the same values both times. With {2, 0,
		// 1} and a draw of 2.5: 2.5-2 = 0.5, minus 0 stays 0.5, minus 1 = -0.5, so index 2.
		float choice = Random.Range(0, total);

		foreach (float weight in chances)
		{
			choice -= weight;
			
			if (choice <= 0) {
				break;
			}
			
			index++;
		}
		
		return index;
	}
}
