// Stand-in for 2D Toolkit (tk2dUITextInput): a text field; there is no keyboard, so only code sets Text.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	public string Text { get; set; } = string.Empty;
}
