// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keys come only from PressKey (host/tests); there is no mouse, so buttons are never pressed.
	/// </summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }

		public static bool GetKeyDown(KeyCode key)
		{
			lock (pending) return down.Contains(key);
		}

		/// <summary>Host/test hook: GetKeyDown(key) is true during the next stepped frame.</summary>
		public static void PressKey(KeyCode key)
		{
			lock (pending) pending.Add(key);
		}

		internal static void BeginFrame()
		{
			lock (pending)
			{
				down.UnionWith(pending);
				pending.Clear();
			}
		}

		internal static void EndFrame()
		{
			lock (pending) down.Clear();
		}
	}
}
