/*
 * Casts a ray from the main camera through the mouse position and returns the first hit's object
 * or point, or null when nothing is hit.
 */
using UnityEngine;

public static class PhysicsExt
{
	/// <summary>
	/// Raycasts from the mouse position and returns the hit object.
	/// </summary>
	public static GameObject Raycast()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Moves the ray's start 0.1 units toward negative z.
		ray.origin += new Vector3(0, 0, -0.1f);
		
		RaycastHit hitInfo;
		
		if (!Physics.Raycast(ray, out hitInfo)) {
			return null;
		}
		
		return hitInfo.transform.gameObject;
	}

	public static Vector3? RaycastPoint()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		ray.origin += new Vector3(0, 0, -0.1f);

		RaycastHit hitInfo;

		if (!Physics.Raycast(ray, out hitInfo)) {
			return null;
		}

		return hitInfo.point;
	}
}
