// Stand-in for the Unity engine (UnityEngine): plain, no physics simulation.
namespace UnityEngine
{
	/// <summary>Rays against the BoxColliders of active objects; nothing moves or collides.</summary>
	public static class Physics
	{
		/// <summary>The nearest box the ray passes through from its origin on; false when there is none.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.PositiveInfinity;
			foreach (BoxCollider box in PlayerLoop.FindAll<BoxCollider>(false))
			{
				float distance;
				if (box.Raycast(ray, out distance) && distance < nearest)
				{
					nearest = distance;
					hitInfo = new RaycastHit(box.transform, ray.origin + ray.direction * distance);
				}
			}
			return hitInfo.transform != null;
		}
	}
}
