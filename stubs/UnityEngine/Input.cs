// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keys come only from PressKey and the mouse (button 0) only from SetMouse (host/tests).
	/// </summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		private static Vector3 pendingPosition, position;
		private static bool pendingHeld, held, pressed, released;

		public static Vector3 mousePosition
		{
			get { lock (pending) return position; }
		}

		public static bool GetMouseButton(int button)
		{
			lock (pending) return button == 0 && held;
		}

		public static bool GetMouseButtonDown(int button)
		{
			lock (pending) return button == 0 && pressed;
		}

		public static bool GetMouseButtonUp(int button)
		{
			lock (pending) return button == 0 && released;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			lock (pending) return down.Contains(key);
		}

		/// <summary>Host/test hook: GetKeyDown(key) is true during the next stepped frame.</summary>
		public static void PressKey(KeyCode key)
		{
			lock (pending) pending.Add(key);
		}

		/// <summary>
		/// Host/test hook: from the next stepped frame the mouse is at position (screen = world x/y, see
		/// Camera.ScreenPointToRay) and button 0 is held or not; a press or release shows in
		/// GetMouseButtonDown/Up(0) during that frame. The last call before a frame counts.
		/// </summary>
		public static void SetMouse(Vector3 position, bool held)
		{
			lock (pending)
			{
				pendingPosition = position;
				pendingHeld = held;
			}
		}

		internal static void BeginFrame()
		{
			lock (pending)
			{
				down.UnionWith(pending);
				pending.Clear();
				position = pendingPosition;
				pressed = pendingHeld && !held;
				released = !pendingHeld && held;
				held = pendingHeld;
			}
		}

		internal static void EndFrame()
		{
			lock (pending)
			{
				down.Clear();
				pressed = false;
				released = false;
			}
		}
	}
}
