// Stand-in for the Facebook SDK (FB) and the Graph API: sign-in, friends and app requests kept in
// memory, no network. Nobody can log in until a test signs a user in with TestSignIn; every
// callback given is called at once. WWW hands the graph.facebook.com URLs to Graph below.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.Json;
using System.Web;
using Facebook;

public static class FB
{
	class Request
	{
		internal string id, to, from, data;
	}

	static string testUserId;
	static string testAccessToken;
	// Every account's name and friends, and the requests not deleted yet.
	static readonly Dictionary<string, string> names = new Dictionary<string, string>();
	static readonly Dictionary<string, List<string>> friends = new Dictionary<string, List<string>>();
	static readonly List<Request> requests = new List<Request>();
	static int lastRequest;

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
	public static void TestSignIn(string userId, string accessToken, string name)
	{
		testUserId = userId;
		testAccessToken = accessToken;
		names[userId] = name;
	}

	/// <summary>Test hook: makes these accounts and the one signed in with TestSignIn friends.</summary>
	public static void TestAddFriends(params string[] userIds)
	{
		foreach (string id in userIds)
		{
			Befriend(testUserId, id);
			Befriend(id, testUserId);
		}
	}

	/// <summary>Test hook: forgets the account and logs out.</summary>
	public static void TestSignOut()
	{
		testUserId = null;
		testAccessToken = null;
		Logout();
	}

	static void Befriend(string userId, string friendId)
	{
		List<string> list;
		if (!friends.TryGetValue(userId, out list))
			friends[userId] = list = new List<string>();
		list.Add(friendId);
	}

	/// <summary>The user's friends, in the order they were added.</summary>
	internal static List<string> Friends(string userId)
	{
		List<string> list;
		return friends.TryGetValue(userId, out list) ? list : new List<string>();
	}

	internal static string Name(string userId)
	{
		string name;
		return names.TryGetValue(userId, out name) ? name : null;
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
	/// When logged in, stores a request from the user to each of the given ids; without ids the
	/// request dialog's choice is taken: the friends not in excludeIds, at most maxRecipients of them.
	/// Each recipient's request is known as "&lt;request&gt;_&lt;recipient&gt;".
	/// </summary>
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds,
		int? maxRecipients, string data, string title, Action<FBResult> callback)
	{
		FBResult result;
		if (!IsLoggedIn)
			result = FBResult.Fail("Not logged in to Facebook.");
		else
		{
			List<string> ids = to != null ? new List<string>(to) :
				Friends(testUserId).FindAll(id => excludeIds == null || Array.IndexOf(excludeIds, id) == -1);
			if (to == null && maxRecipients < ids.Count)
				ids.RemoveRange(maxRecipients.Value, ids.Count - maxRecipients.Value);

			if (ids.Count == 0)
				result = FBResult.Fail("Nobody to send the request to.");
			else
			{
				string request = (++lastRequest).ToString();
				foreach (string id in ids)
					requests.Add(new Request { id = request + "_" + id, to = id, from = testUserId, data = data });
				result = new FBResult(JsonSerializer.Serialize(new { request = request, to = ids }), null);
			}
		}

		if (callback != null)
			callback(result);
	}

	/// <summary>DELETE "/&lt;request id&gt;": removes that request if it is to the user logged in.</summary>
	public static void API(string query, HttpMethod method, Action<FBResult> callback)
	{
		int removed = IsLoggedIn ? requests.RemoveAll(r => "/" + r.id == query && r.to == testUserId) : 0;

		if (callback != null)
			callback(removed > 0 ? new FBResult("true", null) : FBResult.Fail("No such request to the user logged in."));
	}

	/// <summary>
	/// The answer to a GET of a graph.facebook.com URL: "/&lt;id&gt;/picture" of a known account (no
	/// image here: WWW's blank texture) and, with the access token of the user logged in as &lt;id&gt;,
	/// "/v2.1/&lt;id&gt;" (id and name), "/v2.1/&lt;id&gt;/apprequests" (the requests to the user)
	/// and "/v2.1/&lt;id&gt;/scores" (a GET only reads, and nothing posts scores here). error is null,
	/// or the failed status line with Graph's error object as the text.
	/// </summary>
	internal static string Graph(Uri uri, out string error)
	{
		string[] path = uri.AbsolutePath.Trim('/').Split('/');
		NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
		error = null;

		if (path.Length == 2 && path[1] == "picture" && (names.ContainsKey(path[0]) || friends.ContainsKey(path[0])))
			return string.Empty;

		if (path.Length < 2 || path.Length > 3 || path[0] != "v2.1")
			return GraphError("Unsupported get request.", "GraphMethodException", out error);

		if (!IsLoggedIn || path[1] != testUserId || query["access_token"] != testAccessToken)
			return GraphError("Invalid OAuth access token.", "OAuthException", out error);

		if (path.Length == 2)
			return JsonSerializer.Serialize(new { id = path[1], name = Name(path[1]) });

		List<object> list = new List<object>();
		if (path[2] == "apprequests")
		{
			foreach (Request r in requests)
				if (r.to == path[1])
					list.Add(new { id = r.id, from = new { id = r.from, name = Name(r.from) }, data = r.data });
		}
		else if (path[2] != "scores")
			return GraphError("Unsupported get request.", "GraphMethodException", out error);

		return JsonSerializer.Serialize(new { data = list });
	}

	static string GraphError(string message, string type, out string error)
	{
		error = "400 Bad Request";
		return JsonSerializer.Serialize(new { error = new { message = message, type = type } });
	}
}
