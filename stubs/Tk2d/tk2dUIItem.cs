// Stand-in for 2D Toolkit (tk2dUIItem): a clickable item; there is no touch input, so SimulateClick presses it.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;

	/// <summary>
	/// Presses the item as a tap would: raises OnClick only while the item is enabled and active
	/// (for the host and tests).
	/// </summary>
	public void SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;

		if (OnClick != null)
			OnClick();
	}
}
