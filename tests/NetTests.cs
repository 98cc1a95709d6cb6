using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class NetTests
{
	// The server's authentication answers the game has had: the server keeps a device's id, so the id
	// shows no new answer.
	internal static int Answers;

	static NetTests()
	{
		UserREC.OnAuthenticateSuccess += (socket, user, name, type) => Answers++;
	}

	/// <summary>
	/// Steps frames until the condition holds, giving other threads (the loopback server, the prefs
	/// save) up to 30 s of real time: World.Until counts game time, which a busy machine outruns.
	/// </summary>
	internal static void UntilThreads(Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition())
		{
			if (watch.Elapsed.TotalSeconds > 30) throw new TimeoutException("Condition not reached in 30 s.");
			World.Frames(1);
			Thread.Sleep(5);
		}
	}

	/// <summary>Waits for the socket and signs in with the device, as LoadingUI does on connect.</summary>
	static void Authenticate()
	{
		World.Start();
		UntilThreads(() => DalrilinNet.Socket.IsConnected);
		int before = Answers;
		DalrilinNet.AuthenticateWithDevice();
		UntilThreads(() => DalrilinNet.IsAuthenticated && Answers > before);
	}

	/// <summary>
	/// Puts a configuration in the server's folder, dated after the client's stored time, and signs
	/// in, which makes the game ask for it. Returns the date the server will send.
	/// </summary>
	static int Serve(string name, string text, int stored)
	{
		string path = Path.Combine(World.Configs, name + ".json");
		File.WriteAllText(path, text);
		int time = Math.Max((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), stored + 1);
		File.SetLastWriteTimeUtc(path, DateTimeOffset.FromUnixTimeSeconds(time).UtcDateTime);
		Authenticate();
		return time;
	}

	static string Bundled(string file)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file));
	}

	static string[] ReadBin(string file)
	{
		using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(Application.persistentDataPath, file))))
			return new[] { reader.ReadString(), reader.ReadString() };
	}

	[Fact]
	public void ConnectsAndAuthenticatesWithTheDevice()
	{
		Authenticate();
		Assert.True(DalrilinNet.IsAuthenticated);
		uint user = DalrilinNet.UserID;
		Assert.NotEqual(0u, user);
		Assert.Equal(AuthenticationType.Device, DalrilinNet.AuthenticationType);

		// A lost connection signs out; the game reconnects by itself, once. The server knows the
		// device again, then asks for its device info, which the game sends.
		int disconnects = 0;
		Callback<NetSocket> onDisconnect = s => disconnects++;
		DalrilinNet.Socket.OnDisconnect += onDisconnect;
		DalrilinNet.Socket.Disconnect();
		Assert.False(DalrilinNet.IsAuthenticated);
		string device = "[GameServer]: Device " + SystemInfo.deviceUniqueIdentifier + ": " + SystemInfo.deviceModel + ", ";
		SocialTests.Logged(Authenticate, log => log.Contains(device));
		DalrilinNet.Socket.OnDisconnect -= onDisconnect;
		Assert.Equal(1, disconnects);
		Assert.True(DalrilinNet.IsAuthenticated);
		Assert.Equal(user, DalrilinNet.UserID);
	}

	// A connection the server closes is a disconnect, and the next connection starts a
	// fresh stream, with nothing left of the last one's unfinished message.
	[Fact]
	public void AClosedConnectionDisconnectsAndTheNextStartsAFreshStream()
	{
		World.Start();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		ushort port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
		NetSocket socket = new GameObject("SocketTest").AddComponent<NetSocket>();
		socket.Interface = UserREC.Interface;
		int disconnects = 0, requests = 0;
		socket.OnDisconnect += s => disconnects++;
		Callback<NetSocket> onRequest = s => { if (s == socket) requests++; };
		UserREC.OnRequestDeviceInfo += onRequest;
		try
		{
			Task<Socket> accept = listener.AcceptSocketAsync();
			socket.Connect("127.0.0.1", port);
			UntilThreads(() => accept.IsCompleted && socket.IsConnected);
			accept.Result.Send(new byte[] { 16, 0 });
			accept.Result.Shutdown(SocketShutdown.Both);
			accept.Result.Close();
			UntilThreads(() => disconnects == 1);

			accept = listener.AcceptSocketAsync();
			socket.Connect("127.0.0.1", port);
			UntilThreads(() => accept.IsCompleted && socket.IsConnected);
			NetStream message = UserREC.OnRequestDeviceInfo.Call();
			accept.Result.Send(message.Data, 0, message.Size + 4, SocketFlags.None);
			UntilThreads(() => requests == 1);
			accept.Result.Close();
		}
		finally
		{
			UserREC.OnRequestDeviceInfo -= onRequest;
			listener.Stop();
			World.Remove("SocketTest");
		}
	}

	[Fact]
	public void ServerConfigReplacesTheBundledConfig()
	{
		World.Start();
		string bundled = Bundled("config.json");
		int coins = Currency.config.coinsDefault;
		string changed = Regex.Replace(bundled, "\"coinsDefault\":\\s*\\d+", "\"coinsDefault\": " + (coins + 277));
		try
		{
			int time = Serve("config", changed, DalrilinConfigPrefs.TimeModified);
			UntilThreads(() => Currency.config.coinsDefault == coins + 277);
			Assert.Equal(time, DalrilinConfigPrefs.TimeModified);
			string[] cache = ReadBin("config.bin");
			Assert.Equal(changed, cache[0]);
			Assert.Equal(CoreTests.Sha1(changed), cache[1]);
		}
		finally
		{
			int time = Serve("config", bundled, DalrilinConfigPrefs.TimeModified);
			UntilThreads(() => DalrilinConfigPrefs.TimeModified == time);
		}
		Assert.Equal(coins, Currency.config.coinsDefault);
	}

	[Fact]
	public void AdConfigFromTheServerDecidesTheInterstitials()
	{
		World.Start();
		string bundled = Bundled("ads_Android Google.json");
		string changed = bundled.Replace("\"occurrences\": [", "\"occurrences\": [\n\t\t{\"name\": \"Interstitial\", \"every\": 2},");
		Assert.NotEqual(bundled, changed);
		try
		{
			int time = Serve("ads_Android Google", changed, DalrilinAdPrefs.TimeModified);
			UntilThreads(() => DalrilinAdPrefs.TimeModified == time);
			Assert.Equal(changed, ReadBin("adConfig.bin")[0]);

			// Unknown to the bundled config, the counter would only rise; the served one shows an ad
			// on every second call and starts counting again.
			DalrilinAdPrefs.Occurances["Interstitial"] = 0;
			DalrilinAd.ShowInterstitial("Interstitial");
			Assert.Equal(1, DalrilinAdPrefs.Occurances["Interstitial"]);
			DalrilinAd.ShowInterstitial("Interstitial");
			Assert.Equal(0, DalrilinAdPrefs.Occurances["Interstitial"]);
		}
		finally
		{
			int time = Serve("ads_Android Google", bundled, DalrilinAdPrefs.TimeModified);
			UntilThreads(() => DalrilinAdPrefs.TimeModified == time);
		}
	}

	[Fact]
	public void AnalyticsEventsAreQueuedAndSent()
	{
		Authenticate();
		DalrilinAnalytics.Log("LevelStart", new Dictionary<string, string> { { "level", "3" } });
		Assert.True(DalrilinAnalyticsPrefs.HasPendingEvents);
		Assert.Contains(DalrilinAnalyticsPrefs.List, e => e.name == "LevelStart" && e.arguments["level"] == "3");

		UntilThreads(() => !DalrilinAnalyticsPrefs.HasPendingEvents);
		Assert.Empty(DalrilinAnalyticsPrefs.List);
	}

	// The wire format of every type UserREC sends.
	[Fact]
	public void NetStreamCarriesEveryTypeUserRECSends()
	{
		World.Start();
		string big = new string('x', 3000);
		DeviceInfo device = new DeviceInfo { deviceModel = "Ме model" };
		NetStream stream = new NetStream();
		stream.Write(-7);
		stream.Write(4000000000u);
		stream.Write("Ме ü");
		stream.Write<string>(null);
		stream.Write(new List<string> { "a", "", big });
		stream.Write(new List<int> { 1, -2, int.MaxValue });
		stream.Write(new Dictionary<string, string> { { "k", "v" }, { "ключ", "" } });
		stream.Write(device);
		stream.Write(AuthenticationType.GooglePlus);
		Assert.Equal(stream.Size, BitConverter.ToInt32(stream.Data, 0));

		stream.Seek(0);
		int i; uint u; string s, empty; List<string> strings; List<int> ints; Dictionary<string, string> pairs;
		DeviceInfo info; AuthenticationType type;
		stream.Read(out i);
		stream.Read(out u);
		stream.Read(out s);
		stream.Read(out empty);
		stream.Read(out strings);
		stream.Read(out ints);
		stream.Read(out pairs);
		stream.Read(out info);
		stream.Read(out type);

		Assert.Equal(-7, i);
		Assert.Equal(4000000000u, u);
		Assert.Equal("Ме ü", s);
		Assert.Equal("", empty);
		Assert.Equal(new List<string> { "a", "", big }, strings);
		Assert.Equal(new List<int> { 1, -2, int.MaxValue }, ints);
		Assert.Equal(new Dictionary<string, string> { { "k", "v" }, { "ключ", "" } }, pairs);
		Assert.Equal(device.deviceUniqueIdentifier, info.deviceUniqueIdentifier);
		Assert.Equal("Ме model", info.deviceModel);
		Assert.Equal(device.operatingSystem, info.operatingSystem);
		Assert.Equal(AuthenticationType.GooglePlus, type);
	}
}
