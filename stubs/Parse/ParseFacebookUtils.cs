// Stand-in for the Parse SDK (ParseFacebookUtils): logs in only the user signed in to the Facebook stand-in.
using System;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseFacebookUtils
	{
		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
		{
			if (!FB.IsLoggedIn || userId != FB.UserId || accessToken != FB.AccessToken)
				return Task.FromException<ParseUser>(new InvalidOperationException("Not the Facebook user signed in."));

			ParseUser user = new ParseUser();
			user.ObjectId = "facebook:" + userId;
			user.IsAuthenticated = true;
			user.Fetch();
			ParseUser.CurrentUser = user;
			return Task.FromResult(user);
		}
	}
}
