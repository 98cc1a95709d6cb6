// Stand-in for the Parse SDK (ParseCloud): the game's cloud code, run here on the records SaveAsync
// stored and on the Facebook stand-in's friends.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		/// <summary>
		/// GetFriendsData, for the user logged in, answers the JSON list of {"id", "name", "scores"} of
		/// each Facebook friend that has a stored record (the scores as ParseCloudSync.Push stored them).
		/// Any other function fails.
		/// </summary>
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			ParseUser user = ParseUser.CurrentUser;
			if (name != "GetFriendsData" || user == null || !user.IsAuthenticated)
				return Task.FromException<T>(new InvalidOperationException("No cloud function " + name + " for this user."));

			List<object> friends = new List<object>();
			foreach (string id in FB.Friends(user.ObjectId.Substring(ParseFacebookUtils.Prefix.Length)))
			{
				ParseObject record = new ParseObject { ObjectId = ParseFacebookUtils.Prefix + id };
				if (record.Fetch())
					friends.Add(new { id = id, name = FB.Name(id), scores = record["scores"] });
			}
			return Task.FromResult((T)(object)JsonSerializer.Serialize(friends));
		}
	}
}
