// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	/// <summary>A text file asset; the host builds it from a string.</summary>
	public class TextAsset : Object
	{
		private readonly string content;

		public TextAsset(string text)
		{
			content = text;
		}

		public string text
		{
			get { return content; }
		}
	}
}
