using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the Unity player's part with the first scene: creates the persistent objects Main, Dalrilin
/// and Camera with the game's classes, fills their serialized fields as the prefabs did, and
/// activates them so each Awake runs. The program and the tests both start through SetUp.
/// </summary>
public static class Host
{
	/// <summary>
	/// Each object is built inactive, its fields set, then activated: AddComponent on an active
	/// object would run Awake before the fields are set. Dalrilin goes first, since the other
	/// objects' Start reads the prefs and config that its Awake loads.
	/// </summary>
	public static void SetUp()
	{
		GameObject dalrilin = CreateDalrilin();
		GameObject camera = CreateCamera();
		GameObject main = CreateMain();

		dalrilin.SetActive(true);
		camera.SetActive(true);
		main.SetActive(true);
	}

	static GameObject CreateMain()
	{
		GameObject main = new GameObject("Main");
		main.SetActive(false);
		new GameObject("Overlay").transform.parent = main.transform;
		main.AddComponent<Main>();
		return main;
	}

	static GameObject CreateCamera()
	{
		GameObject camera = new GameObject("Camera");
		camera.SetActive(false);
		camera.AddComponent<Camera>();
		camera.AddComponent<DalrilinCamera>();
		// Main keeps "Camera" across the Loading clean-up, so it survives scene loads.
		UnityEngine.Object.DontDestroyOnLoad(camera);
		return camera;
	}

	static GameObject CreateDalrilin()
	{
		GameObject dalrilin = new GameObject("Dalrilin");
		dalrilin.SetActive(false);

		Dalrilin app = dalrilin.AddComponent<Dalrilin>();
		Set(app, "version", "2.1.0");
		Set(app, "versionCode", 21);
		Set(app, "bundleIdentifier", "com.example.puzzlegame");

		dalrilin.AddComponent<DalrilinPrefs>().timeAutoSave = 10f;

		string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
		string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		// Before DalrilinConfig: its answer to "auxs" asks for the config, so DalrilinNet must have
		// marked the session authenticated first.
		DalrilinNet net = dalrilin.AddComponent<DalrilinNet>();
		Set(net, "hostnameRelease", string.IsNullOrEmpty(host) ? "localhost" : host);
		Set(net, "portRelease", string.IsNullOrEmpty(port) ? 7777 : int.Parse(port));
		Set(net, "hostnameDebug", string.IsNullOrEmpty(host) ? "localhost" : host);
		Set(net, "portDebug", string.IsNullOrEmpty(port) ? 7777 : int.Parse(port));

		DalrilinConfig config = dalrilin.AddComponent<DalrilinConfig>();
		config.configurationName = "config";
		config.defaultConfigFile = Load("config.json");

		Set(dalrilin.AddComponent<DalrilinLocale>(), "languageFiles", new TextAsset[] { Load("English.json"), Load("Russian.json") });

		DalrilinAudio audio = dalrilin.AddComponent<DalrilinAudio>();
		audio.listMusic = Clips("Game", "Menu");
		audio.listSound = Clips("Achievement", "Payment", "TickTock", "Heartbeat", "NearDeath", "Wave", "Win", "Star",
			"Horseshoe", "Lose", "ShiftAmmo", "Shoot", "Reward", "Unlock");
		// Each bubble colour has two sounds, "<name>0" and "<name>1".
		foreach (string name in PathwayBubble.names)
			audio.listSound.AddRange(Clips(name + "0", name + "1"));
		// Combo voices are played by name from the sound list (src/Game.cs).
		audio.listSound.AddRange(Clips(Voice.voices));

		List<DalrilinStore.Item> items = new List<DalrilinStore.Item>();
		string[] packs = { "Handful of Gems", "Pouch of Gems", "Bag of Gems", "Chest of Gems" };
		for (int i = 0; i < packs.Length; i++)
			items.Add(new DalrilinStore.Item { name = packs[i], googleID = "gems_" + (i + 1), consumable = true });
		Set(dalrilin.AddComponent<DalrilinStore>(), "items", items);

		DalrilinSocial social = dalrilin.AddComponent<DalrilinSocial>();
		Set(social, "authenticateGameServiceOnStart", true);
		Set(social, "highscores", new List<DalrilinSocial.Highscore> {
			new DalrilinSocial.Highscore { name = "Total Score", googlePlayGamesID = "leaderboard_total_score" } });
		// One id per name of the achievement table, rank by rank.
		List<DalrilinSocial.Achievement> achievements = new List<DalrilinSocial.Achievement>();
		string[][] names = (string[][])typeof(Achievements).GetField("achievements", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		foreach (string[] row in names)
			foreach (string name in row)
				achievements.Add(new DalrilinSocial.Achievement { name = name, googlePlayGamesID = "achievement_" + achievements.Count });
		Set(social, "achievements", achievements);

		DalrilinAd ad = dalrilin.AddComponent<DalrilinAd>();
		Set(ad, "configurationName", "ads_{0}");
		Set(ad, "defaultConfigurationFile", Load("ads_Android Google.json"));
		Set(ad, "tapJoyActions", new List<DalrilinAd.TapjoyAction> {
			new DalrilinAd.TapjoyAction { name = "Level 1", androidKey = "LEVEL_1" },
			new DalrilinAd.TapjoyAction { name = "Level 2", androidKey = "LEVEL_2" },
			new DalrilinAd.TapjoyAction { name = "Level 3", androidKey = "LEVEL_3" } });

		dalrilin.AddComponent<DalrilinAnalytics>();
		dalrilin.AddComponent<DalrilinCoroutine>();
		dalrilin.AddComponent<Currency>();
		dalrilin.AddComponent<Energy>();
		dalrilin.AddComponent<Messages>();
		// Off in the prefab: the menu turns it on (src/MenuUI.cs).
		dalrilin.AddComponent<ParseCloudSync>().enabled = false;

		return dalrilin;
	}

	static TextAsset Load(string file)
	{
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file)));
	}

	static List<AudioClip> Clips(params string[] names)
	{
		List<AudioClip> clips = new List<AudioClip>();
		foreach (string name in names)
			clips.Add(new AudioClip(name));
		return clips;
	}

	/// <summary>
	/// Sets a serialized field, private ones included, as the prefab would.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
