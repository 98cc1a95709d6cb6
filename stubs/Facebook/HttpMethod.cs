// Stand-in for the Facebook SDK: the HTTP verb of FB.API.
namespace Facebook
{
	public enum HttpMethod
	{
		DELETE
	}
}
