// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	/// <summary>No size or pixels: nothing is drawn.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}
}
