// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}
}
