// Stand-in for the Unity engine (UnityEngine): plain, no physics simulation.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A box one unit long on each axis around its object's origin, placed by the object's Transform
	/// (position, rotation, scale). Physics.Raycast finds it.
	/// </summary>
	public class BoxCollider : Component
	{
		/// <summary>Whether the ray meets the box; distance is where it first lies inside (0 from inside).</summary>
		internal bool Raycast(Ray ray, out float distance)
		{
			Vector3 o = transform.FromWorld(ray.origin);
			Vector3 d = transform.FromWorld(ray.origin + ray.direction) - o;
			float[] origin = { o.x, o.y, o.z };
			float[] direction = { d.x, d.y, d.z };
			float far = float.PositiveInfinity;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (direction[i] == 0f)
				{
					if (Math.Abs(origin[i]) > 0.5f) return false;
					continue;
				}
				float enter = (-0.5f - origin[i]) / direction[i];
				float exit = (0.5f - origin[i]) / direction[i];
				distance = Math.Max(distance, Math.Min(enter, exit));
				far = Math.Min(far, Math.Max(enter, exit));
			}
			return distance <= far;
		}
	}
}
