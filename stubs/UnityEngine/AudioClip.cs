// Stand-in for the Unity engine (UnityEngine): plain, no sound.
namespace UnityEngine
{
	/// <summary>A named clip with no samples; the host builds them.</summary>
	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}

		public float length { get; set; }
	}
}
