// Stand-in for the Facebook SDK (FB): sign-in without a network. Nobody can log in until a test
// signs a user in with TestSignIn; every callback given is called at once.
using System;
using System.Collections.Generic;
using Facebook;

public static class FB
{
	static string testUserId;
	static string testAccessToken;

	public static bool IsLoggedIn { get; private set; }

	public static string UserId
	{
		get { return IsLoggedIn ? testUserId : string.Empty; }
	}

	public static string AccessToken
	{
		get { return IsLoggedIn ? testAccessToken : string.Empty; }
	}

	public static DateTime AccessTokenExpiresAt { get; private set; }

	/// <summary>Test hook: the account that FB.Login will log in to.</summary>
	public static void TestSignIn(string userId, string accessToken)
	{
		testUserId = userId;
		testAccessToken = accessToken;
	}

	/// <summary>Test hook: forgets the account and logs out.</summary>
	public static void TestSignOut()
	{
		testUserId = null;
		testAccessToken = null;
		Logout();
	}

	public static void Init(Action onInitComplete)
	{
		onInitComplete();
	}

	public static void Login(string scope, Action<FBResult> callback)
	{
		if (testUserId == null)
		{
			callback(FBResult.Fail("Nobody can sign in to Facebook here."));
			return;
		}

		IsLoggedIn = true;
		AccessTokenExpiresAt = DateTime.UtcNow.AddDays(60);
		callback(new FBResult("{}", null));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		AccessTokenExpiresAt = default(DateTime);
	}

	/// <summary>
	/// There is no request dialog: when logged in, the request goes to exactly the given ids
	/// (nobody when null).
	/// </summary>
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds,
		int? maxRecipients, string data, string title, Action<FBResult> callback)
	{
		if (callback == null)
			return;

		if (!IsLoggedIn)
		{
			callback(FBResult.Fail("Not logged in to Facebook."));
			return;
		}

		List<string> ids = new List<string>();
		foreach (string id in to ?? new string[0])
			ids.Add("\"" + id + "\"");
		callback(new FBResult("{\"request\":\"0\",\"to\":[" + string.Join(",", ids) + "]}", null));
	}

	public static void API(string query, HttpMethod method, Action<FBResult> callback)
	{
		if (callback == null)
			return;

		if (!IsLoggedIn)
			callback(FBResult.Fail("Not logged in to Facebook."));
		else
			callback(new FBResult("{}", null));
	}
}
