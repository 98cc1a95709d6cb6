// Stand-in for Google Play Games: Activate makes the engine's Social stand-in (no sign-in service) the active platform.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public static class PlayGamesPlatform
	{
		public static void Activate()
		{
			Social.Active = new Local();
		}
	}
}
