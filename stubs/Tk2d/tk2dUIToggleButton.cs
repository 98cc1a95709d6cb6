// Stand-in for 2D Toolkit (tk2dUIToggleButton): an on/off switch; setting IsOn to a new value raises OnToggle.
using System;
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
	public event Action<tk2dUIToggleButton> OnToggle;

	bool isOn;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn == value)
				return;

			isOn = value;
			if (OnToggle != null)
				OnToggle(this);
		}
	}
}
