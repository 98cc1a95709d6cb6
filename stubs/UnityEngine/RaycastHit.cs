// Stand-in for the Unity engine (UnityEngine): plain, no physics.
namespace UnityEngine
{
	/// <summary>Never filled in: Physics.Raycast finds nothing here.</summary>
	public struct RaycastHit
	{
		public Transform transform { get; }
		public Vector3 point { get; }
	}
}
