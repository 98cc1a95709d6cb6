// Stand-in for the Unity engine (UnityEngine): plain, no physics.
namespace UnityEngine
{
	/// <summary>There are no colliders here, so a ray never hits anything.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
