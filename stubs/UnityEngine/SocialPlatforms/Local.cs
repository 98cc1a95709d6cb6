// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): plain, no sign-in service.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// The default platform. Every callback comes on a later frame (never inside the call), with
	/// success only when the local user is signed in. The UIs only write to the log.
	/// </summary>
	public class Local : ISocialPlatform
	{
		internal static readonly LocalUser defaultUser = new LocalUser();

		public ILocalUser localUser
		{
			get { return defaultUser; }
		}

		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			user.Authenticate(callback);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social.ReportScore: " + score + " to " + board);
			bool success = defaultUser.authenticated;
			PlayerLoop.Defer(() => callback(success));
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social.ReportProgress: " + achievementID + " " + progress);
			bool success = defaultUser.authenticated;
			PlayerLoop.Defer(() => callback(success));
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("Social.ShowLeaderboardUI");
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Social.ShowAchievementsUI");
		}
	}
}
