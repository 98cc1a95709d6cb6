// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	/// <summary>Has no clips, so nothing plays.</summary>
	public class Animation : Behaviour
	{
		public bool Play()
		{
			return false;
		}

		public bool Play(string animation)
		{
			return false;
		}
	}
}
