// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera on an active object (there are no tags here).</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in PlayerLoop.FindAll<Camera>(false))
				{
					if (c.enabled) return c;
				}
				return null;
			}
		}

		/// <summary>A ray along +z from the screen point, taken as world x/y at the camera's depth.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0f, 0f, 1f));
		}
	}
}
