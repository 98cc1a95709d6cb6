// Stand-in for 2D Toolkit (tk2dSprite): everything the game uses sits on tk2dBaseSprite.
public class tk2dSprite : tk2dBaseSprite
{
}
