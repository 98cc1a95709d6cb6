// Stand-in for 2D Toolkit (tk2dTextMesh): keeps its text and colour; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	/// <summary>Applies at once (there is no Commit).</summary>
	public string text { get; set; } = string.Empty;

	public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
}
