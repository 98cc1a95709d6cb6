using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game per test process, as the program starts it: the game-server stand-in on a free loopback
/// port serving Configs, a temporary save folder, Host.SetUp and the first frame. Tests then step
/// frames, press buttons and build the few scene objects a class looks up.
/// </summary>
public static class World
{
	public static readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	public static readonly string Configs = Path.Combine(Data, "configs");

	static readonly List<Exception> errors = new List<Exception>();

	static World()
	{
		Directory.CreateDirectory(Configs);
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		new Thread(() => GameServer.Main(new[] { port.ToString(), Configs })) { IsBackground = true }.Start();

		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Data, "save"));
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
		Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
		PlayerLoop.ExceptionThrown += e => { lock (errors) errors.Add(e); };

		Host.SetUp();
		Frames(1);
	}

	/// <summary>Makes sure the game is up (the static constructor does the work).</summary>
	public static void Start()
	{
	}

	/// <summary>Steps frames; an exception that a message threw meanwhile fails the test.</summary>
	public static void Frames(int count, float deltaTime = 0.05f)
	{
		for (int i = 0; i < count; i++)
			PlayerLoop.Step(deltaTime);
		lock (errors)
		{
			if (errors.Count > 0)
			{
				Exception e = errors[0];
				errors.Clear();
				throw new Exception("A message threw: " + e.Message, e);
			}
		}
	}

	/// <summary>Steps frames until the condition holds, failing after the given seconds of game time.</summary>
	public static void Until(Func<bool> condition, float seconds = 10f)
	{
		for (float t = 0f; !condition(); t += 0.05f)
		{
			if (t > seconds) throw new TimeoutException("Condition not reached in " + seconds + " s of frames.");
			Frames(1);
			// Leaves room for the loopback server and other threads.
			if (t > 1f) Thread.Sleep(2);
		}
	}

	/// <summary>
	/// The object at an absolute path such as "/Menu/PopupQuit/ButtonYes", creating each missing part
	/// active. Build the children before adding a component whose Awake looks them up.
	/// </summary>
	public static GameObject Make(string path)
	{
		GameObject current = null;
		foreach (string name in path.Trim('/').Split('/'))
		{
			GameObject next = current == null ? GameObject.Find("/" + name) : current.FindChild(name);
			if (next == null)
			{
				next = new GameObject(name);
				if (current != null) next.transform.parent = current.transform;
			}
			current = next;
		}
		return current;
	}

	/// <summary>Destroys the scene roots a test built, at the end of the next frame.</summary>
	public static void Remove(params string[] roots)
	{
		foreach (string root in roots)
		{
			GameObject go = GameObject.Find("/" + root);
			if (go != null) UnityEngine.Object.Destroy(go);
		}
		Frames(1);
	}
}
