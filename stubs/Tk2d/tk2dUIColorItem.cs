// Stand-in for 2D Toolkit (tk2dUIColorItem): keeps the up and down colours of a button.
using UnityEngine;

public class tk2dUIColorItem : MonoBehaviour
{
	public Color OnUpColor;
	public Color OnDownColor;
}
