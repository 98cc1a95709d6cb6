// Stand-in for the Parse SDK (ParseFacebookUtils): logs in only the user signed in to the Facebook stand-in.
using System;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseFacebookUtils
	{
		/// <summary>A Facebook user's record is stored under this prefix and the user's id.</summary>
		internal const string Prefix = "facebook:";

		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
		{
			if (!FB.IsLoggedIn || userId != FB.UserId || accessToken != FB.AccessToken)
				return Task.FromException<ParseUser>(new InvalidOperationException("Not the Facebook user signed in."));

			ParseUser user = new ParseUser();
			user.ObjectId = Prefix + userId;
			user.IsAuthenticated = true;
			user.Fetch();
			ParseUser.CurrentUser = user;
			return Task.FromResult(user);
		}
	}
}
