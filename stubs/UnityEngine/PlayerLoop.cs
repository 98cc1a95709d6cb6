// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Does the Unity player's part: keeps the scene's objects, sends the messages that the scripts define
	/// (found by name, private and inherited-private ones too), and steps frames.
	/// Step(dt) runs one frame; Run() runs real-time frames until Application.Quit or SIGINT/SIGTERM.
	/// An exception thrown by a message is logged and the frame goes on, like in Unity.
	/// </summary>
	public static class PlayerLoop
	{
		private class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		private static readonly List<PendingLoad> loads = new List<PendingLoad>();
		private static List<Action> deferred = new List<Action>();
		private static readonly object deferLock = new object();
		private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Raised for every exception thrown by a message (after it is logged).</summary>
		public static event Action<Exception> ExceptionThrown;

		/// <summary>
		/// One frame: deferred callbacks, pending Start, Update, FixedUpdate, then due destroys and level loads.
		/// Time.time advances by deltaTime at the frame's start; Input key-downs last for this frame only.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.BeginFrame();

			List<Action> actions;
			lock (deferLock)
			{
				actions = deferred;
				deferred = new List<Action>();
			}
			foreach (Action action in actions)
			{
				Invoke(action);
			}

			List<Component> started;
			do
			{
				started = new List<Component>();
				foreach (Component c in AllComponents())
				{
					if (c.enableSent && !c.started && !c.destroyed)
					{
						c.started = true;
						started.Add(c);
						Send(c, "Start");
					}
				}
			}
			while (started.Count > 0);

			foreach (Component c in AllComponents())
			{
				if (c.enableSent && c.started && !c.destroyed) Send(c, "Update");
			}
			foreach (Component c in AllComponents())
			{
				if (c.enableSent && c.started && !c.destroyed) Send(c, "FixedUpdate");
			}

			List<Object> due = new List<Object>();
			for (int i = 0; i < destroys.Count; i++)
			{
				if (destroys[i].Value <= Time.time)
				{
					due.Add(destroys[i].Key);
					destroys.RemoveAt(i);
					i--;
				}
			}
			foreach (Object obj in due)
			{
				DestroyNow(obj);
			}

			List<PendingLoad> todo = new List<PendingLoad>(loads);
			loads.Clear();
			foreach (PendingLoad load in todo)
			{
				if (!load.additive)
				{
					foreach (GameObject go in objects.ToArray())
					{
						if (go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
					}
					Application.loadedLevelName = load.name;
				}
				if (load.operation != null) load.operation.isDone = true;
			}

			Input.EndFrame();
		}

		/// <summary>
		/// Real-time frames (about 60 a second) until Application.Quit(), Ctrl+C or SIGTERM; then sends
		/// OnApplicationQuit to every live behaviour and returns.
		/// </summary>
		public static void Run()
		{
			using (PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal))
			using (PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal))
			{
				Stopwatch clock = Stopwatch.StartNew();
				double last = 0;
				while (!Application.quitRequested)
				{
					double now = clock.Elapsed.TotalSeconds;
					Step((float)Math.Min(now - last, 1.0 / 3.0));
					last = now;
					int wait = (int)((now + 1.0 / 60.0 - clock.Elapsed.TotalSeconds) * 1000.0);
					if (wait > 0) Thread.Sleep(wait);
				}
			}
			SendApplicationQuit();
		}

		private static void OnSignal(PosixSignalContext context)
		{
			context.Cancel = true;
			Application.Quit();
		}

		/// <summary>Sends OnApplicationQuit to every live behaviour (Run does this when it ends).</summary>
		public static void SendApplicationQuit()
		{
			foreach (Component c in AllComponents())
			{
				if (!c.destroyed) Send(c, "OnApplicationQuit");
			}
		}

		/// <summary>Sends OnApplicationPause(paused) to every live behaviour, as when the app goes to the background.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (Component c in AllComponents())
			{
				if (!c.destroyed) Send(c, "OnApplicationPause", paused);
			}
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		/// <summary>Live objects, in creation order.</summary>
		internal static List<GameObject> Objects()
		{
			return new List<GameObject>(objects);
		}

		internal static T[] FindAll<T>(bool includeInactive) where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in objects)
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (go is T) found.Add((T)(Object)go);
				foreach (Component c in go.components)
				{
					if (c is T && !c.destroyed) found.Add((T)(Object)c);
				}
			}
			return found.ToArray();
		}

		/// <summary>Runs the action at the start of the next frame.</summary>
		internal static void Defer(Action action)
		{
			lock (deferLock) deferred.Add(action);
		}

		internal static void ScheduleDestroy(Object obj, float time)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, time));
		}

		internal static AsyncOperation ScheduleLoad(string name, bool additive)
		{
			PendingLoad load = new PendingLoad { name = name, additive = additive, operation = new AsyncOperation() };
			loads.Add(load);
			return load.operation;
		}

		/// <summary>Brings every behaviour of go and its children to the state its activity asks for.</summary>
		internal static void Sync(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Component c in go.components.ToArray())
			{
				SyncComponent(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Sync(child.gameObject);
			}
		}

		/// <summary>Awake when first active; OnEnable/OnDisable when the enabled-and-active state changes.</summary>
		internal static void SyncComponent(Component c)
		{
			if (c.destroyed) return;
			if (!c.awoken && c.gameObject.activeInHierarchy)
			{
				c.awoken = true;
				Send(c, "Awake");
			}
			bool live = c.awoken && !c.destroyed && c.IsEnabled && c.gameObject.activeInHierarchy;
			if (live && !c.enableSent)
			{
				c.enableSent = true;
				Send(c, "OnEnable");
			}
			else if (!live && c.enableSent)
			{
				c.enableSent = false;
				Send(c, "OnDisable");
			}
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToArray())
				{
					DestroyComponent(c);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Component && !(obj is Transform))
			{
				DestroyComponent((Component)obj);
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
			else if (!(obj is Component))
			{
				obj.destroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.enableSent)
			{
				c.enableSent = false;
				Send(c, "OnDisable");
			}
			c.destroyed = true;
			if (c.awoken) Send(c, "OnDestroy");
		}

		private static List<Component> AllComponents()
		{
			List<Component> all = new List<Component>();
			foreach (GameObject go in objects)
			{
				all.AddRange(go.components);
			}
			return all;
		}

		private static void Send(Component c, string message, params object[] args)
		{
			MethodInfo method = FindMessage(c.GetType(), message);
			if (method == null) return;
			try
			{
				method.Invoke(c, args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		private static void Invoke(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		private static void Report(Exception e)
		{
			Debug.LogError(e);
			if (ExceptionThrown != null) ExceptionThrown(e);
		}

		/// <summary>The most derived method with that name (any access) and no or one bool parameter.</summary>
		private static MethodInfo FindMessage(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo method;
			lock (messages)
			{
				if (messages.TryGetValue(key, out method)) return method;
			}
			for (Type t = type; t != null && method == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == (name == "OnApplicationPause" ? 1 : 0))
					{
						method = m;
						break;
					}
				}
			}
			lock (messages) messages[key] = method;
			return method;
		}
	}
}
