// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): plain, no sign-in service.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}
}
