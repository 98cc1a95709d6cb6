// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>Every T in the scene, on inactive objects too.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return PlayerLoop.FindAll<T>(true);
		}
	}
}
