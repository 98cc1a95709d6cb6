// Stand-in for the Unity engine (UnityEngine): plain, no sound.
namespace UnityEngine
{
	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}
}
