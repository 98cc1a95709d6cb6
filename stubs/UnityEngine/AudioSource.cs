// Stand-in for the Unity engine (UnityEngine): plain, no sound.
namespace UnityEngine
{
	/// <summary>State only: nothing is heard. A non-looping clip stops playing after its length.</summary>
	public class AudioSource : Behaviour
	{
		private bool playing;
		private float playStart;

		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		public bool isPlaying
		{
			get { return playing && (loop || clip == null || Time.time - playStart < clip.length); }
		}

		public void Play()
		{
			playing = true;
			playStart = Time.time;
		}

		public void Pause()
		{
			playing = false;
		}
	}
}
