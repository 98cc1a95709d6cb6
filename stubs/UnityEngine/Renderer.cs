// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	/// <summary>Draws nothing; enabled is only kept.</summary>
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}
}
