// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Scenes are Unity assets this repository doesn't hold, so a level load brings no new objects:
	/// LoadLevel only destroys the roots not marked DontDestroyOnLoad. Loads happen at the end of the frame.
	/// </summary>
	public static class Application
	{
		private static string dataPath;

		public static string loadedLevelName { get; internal set; } = "";

		internal static volatile bool quitRequested;

		/// <summary>Env var UNITY_PERSISTENT_DATA_PATH, default "&lt;current dir&gt;/persistent" (created).</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
					Directory.CreateDirectory(path);
					dataPath = path;
				}
				return dataPath;
			}
		}

		public static void LoadLevel(string name)
		{
			PlayerLoop.ScheduleLoad(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			PlayerLoop.ScheduleLoad(name, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return PlayerLoop.ScheduleLoad(name, true);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>Ends PlayerLoop.Run.</summary>
		public static void Quit()
		{
			quitRequested = true;
		}
	}
}
