// Stand-in for 2D Toolkit (tk2dBaseSprite): keeps the sprite name, colour, flip and scale; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		MiddleCenter
	}

	/// <summary>The name last given to SetSprite (null before any).</summary>
	public string SpriteName { get; private set; }

	public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

	public bool FlipX { get; set; }

	/// <summary>Tweened by the game's Scale2DCoroutine and Particle.</summary>
	public Vector3 scale { get; set; } = new Vector3(1f, 1f, 1f);

	public void SetSprite(string name)
	{
		SpriteName = name;
	}
}
