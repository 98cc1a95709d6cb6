// Stand-in for the Unity engine (UnityEngine): plain, no physics simulation.
namespace UnityEngine
{
	/// <summary>Filled in by Physics.Raycast: the box's Transform and the point where the ray meets it.</summary>
	public struct RaycastHit
	{
		internal RaycastHit(Transform transform, Vector3 point)
		{
			this.transform = transform;
			this.point = point;
		}

		public Transform transform { get; }
		public Vector3 point { get; }
	}
}
