// Stand-in for the Unity engine (UnityEngine): plain, no sound.
namespace UnityEngine
{
	/// <summary>State only: nothing is heard.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		public void Play()
		{
		}

		public void Pause()
		{
		}
	}
}
