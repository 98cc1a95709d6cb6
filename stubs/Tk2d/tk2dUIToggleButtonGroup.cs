// Stand-in for 2D Toolkit (tk2dUIToggleButtonGroup): a tab strip; setting SelectedIndex to a new value raises OnChange.
using System;
using UnityEngine;

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	public event Action<tk2dUIToggleButtonGroup> OnChange;

	int selectedIndex;

	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			if (selectedIndex == value)
				return;

			selectedIndex = value;
			if (OnChange != null)
				OnChange(this);
		}
	}
}
