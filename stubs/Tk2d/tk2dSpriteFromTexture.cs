// Stand-in for 2D Toolkit (tk2dSpriteFromTexture): makes a sprite from a texture; nothing is drawn, so nothing is kept.
using UnityEngine;

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public void Create(tk2dSpriteCollectionSize spriteCollectionSize, Texture texture, tk2dBaseSprite.Anchor anchor)
	{
	}
}
