// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// A real HTTP GET through HttpClient, started by the constructor; the result arrives on a thread-pool
	/// thread and isDone turns true. error is null on success, else the status line or the exception message.
	/// The Facebook stand-in answers graph.facebook.com at once instead of the network.
	/// </summary>
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private readonly string url;
		private volatile bool done;
		private byte[] data = new byte[0];
		private string failure;

		public WWW(string url)
		{
			this.url = url;
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Host == "graph.facebook.com")
			{
				data = Encoding.UTF8.GetBytes(FB.Graph(uri, out failure));
				done = true;
			}
			else
				Fetch();
		}

		public bool isDone
		{
			get { return done; }
		}

		public string error
		{
			get { return failure; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(data); }
		}

		/// <summary>An empty 8x8 texture once done (no image decoding here).</summary>
		public Texture2D texture
		{
			get { return done ? new Texture2D(8, 8) : null; }
		}

		private async void Fetch()
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}
	}
}
