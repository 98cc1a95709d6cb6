// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	/// <summary>A level load; done (progress 1) at the end of the frame that performs it.</summary>
	public class AsyncOperation
	{
		public bool isDone { get; internal set; }

		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}
	}
}
