// Stand-in for the Unity engine (UnityEngine): plain, no sign-in service.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	/// <summary>
	/// The active social platform. By default a local one whose user is not signed in; Social.TestSignIn
	/// signs a user in (tests only).
	/// </summary>
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new Local();

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		/// <summary>Test hook: the local user is signed in now, and later Authenticate calls answer true.</summary>
		public static void TestSignIn(string id, string userName)
		{
			Local.defaultUser.SignIn(id, userName);
			LocalUser active = Active.localUser as LocalUser;
			if (active != null) active.SignIn(id, userName);
		}

		internal static void Reset()
		{
			Local.defaultUser.SignOut();
			Active = new Local();
		}
	}
}
