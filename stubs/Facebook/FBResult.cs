// Stand-in for the Facebook SDK: the result handed to FB callbacks (Error is null on success).
public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	internal FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	internal static FBResult Fail(string error)
	{
		return new FBResult("{\"error\":\"" + error + "\"}", error);
	}
}
