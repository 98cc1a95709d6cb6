// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System;

namespace UnityEngine
{
	/// <summary>Log goes to standard output, errors to standard error.</summary>
	public static class Debug
	{
		/// <summary>Env var UNITY_DEBUG_BUILD == "1".</summary>
		public static bool isDebugBuild
		{
			get { return Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1"; }
		}

		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}
	}
}
