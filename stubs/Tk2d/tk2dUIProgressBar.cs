// Stand-in for 2D Toolkit (tk2dUIProgressBar): Value reads back what was set.
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
	public float Value { get; set; }
}
