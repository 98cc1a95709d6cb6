// Stand-in for the Parse SDK (ParseUser): the user record; ParseFacebookUtils.LogInAsync sets CurrentUser.
namespace Parse
{
	public class ParseUser : ParseObject
	{
		public static ParseUser CurrentUser { get; internal set; }

		public bool IsAuthenticated { get; internal set; }
	}
}
