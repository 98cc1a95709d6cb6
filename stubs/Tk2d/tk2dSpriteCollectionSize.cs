// Stand-in for 2D Toolkit (tk2dSpriteCollectionSize): the size settings passed to tk2dSpriteFromTexture.Create.
public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter;
}
