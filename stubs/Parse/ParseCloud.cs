// Stand-in for the Parse SDK (ParseCloud): the cloud code is the game's server, which is not here,
// so every function answers an empty result.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		/// <summary>
		/// A string result is an empty JSON list ("[]"; GetFriendsData answers a list of friends),
		/// any other type its default.
		/// </summary>
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			object result = typeof(T) == typeof(string) ? "[]" : null;
			return Task.FromResult(result == null ? default(T) : (T)result);
		}
	}
}
