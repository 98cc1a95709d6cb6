// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): plain, no sign-in service.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Not signed in unless Social.TestSignIn was called. Authenticate answers on a later frame.
	/// </summary>
	public class LocalUser : ILocalUser
	{
		public string id { get; private set; } = "0";
		public string userName { get; private set; } = "Lerpz";
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			PlayerLoop.Defer(() => callback(authenticated));
		}

		internal void SignIn(string id, string userName)
		{
			this.id = id;
			this.userName = userName;
			authenticated = true;
		}

		internal void SignOut()
		{
			id = "0";
			userName = "Lerpz";
			authenticated = false;
		}
	}
}
