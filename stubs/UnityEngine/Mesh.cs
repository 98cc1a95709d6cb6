// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
	}
}
