// Stand-in for the Parse SDK (ParseExtensions.FetchAsync): reads back what SaveAsync stored.
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseExtensions
	{
		public static Task<T> FetchAsync<T>(this T obj) where T : ParseObject
		{
			obj.Fetch();
			return Task.FromResult(obj);
		}
	}
}
