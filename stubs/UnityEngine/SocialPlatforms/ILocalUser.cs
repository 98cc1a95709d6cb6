// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): plain, no sign-in service.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}
