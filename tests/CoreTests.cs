using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class CoreTests
{
	/// <summary>The SHA-1 the saved files keep beside their text: lower-case hex of the UTF-8 bytes.</summary>
	internal static string Sha1(string text)
	{
		// SHA-1 gives 20 bytes, so the result is 40 lower-case hex characters; it is compared with
		// the third string of each prefs entry and the second string of config.bin.
		return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(text)));
	}

	static string SavePath(string file)
	{
		return Path.Combine(Application.persistentDataPath, file);
	}

	/// <summary>prefs.bin as (name, JSON, hash) entries; null while the save thread holds the file.</summary>
	static List<string[]> ReadPrefs()
	{
		try
		{
			List<string[]> entries = new List<string[]>();
			// FileShare.ReadWrite lets this open while the saver still holds the file. A
			// half-written file ends mid-entry, and ReadString then throws EndOfStreamException,
			// which is an IOException, so that case also gives null and the caller polls again.
			using (BinaryReader reader = new BinaryReader(File.Open(SavePath("prefs.bin"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				while (reader.BaseStream.Position < reader.BaseStream.Length)
					entries.Add(new[] { reader.ReadString(), reader.ReadString(), reader.ReadString() });
			return entries;
		}
		catch (IOException)
		{
			return null;
		}
	}

	static void WriteBin(string file, params string[] strings)
	{
		// FileMode.Create truncates an existing file, so afterwards it holds only these strings,
		// each length-prefixed by BinaryWriter.
		using (BinaryWriter writer = new BinaryWriter(File.Open(SavePath(file), FileMode.Create)))
			foreach (string s in strings)
				writer.Write(s);
	}

	/// <summary>
	/// Waits until no analytics event is in flight: the sender removes the first queued event on the
	/// server's answer, so replacing the prefs meanwhile would drop or miscount one.
	/// </summary>
	static void SettleAnalytics()
	{
		// When the device is not signed in, this returns at once without waiting.
		if (DalrilinNet.IsAuthenticated)
			NetTests.UntilThreads(() => !DalrilinAnalyticsPrefs.HasPendingEvents);
	}

	[Fact]
	public void PrefsAreAutosavedToPrefsBinWithTheirSha1()
	{
		World.Start();
		// Varies per run, from 1000 to 100999, so a prefs.bin left by an earlier run is unlikely
		// to satisfy the wait below by chance.
		int coins = 1000 + (int)(DateTime.UtcNow.Ticks % 100000);
		CurrencyPrefs.Coins = coins;

		List<string[]> entries = null;
		// Polls until the autosave has written the new coins; a null read (file busy) counts as
		// not yet.
		NetTests.UntilThreads(() =>
		{
			entries = ReadPrefs();
			string[] currency = entries == null ? null : entries.Find(e => e[0] == "CurrencyPrefs");
			return currency != null && (int)JSON.Parse(currency[1])["coins"] == coins;
		});

		foreach (string name in new[] { "MainPrefs", "StorePrefs", "DalrilinAudioPrefs", "DalrilinAnalyticsPrefs" })
			Assert.Contains(entries, e => e[0] == name);
		foreach (string[] entry in entries)
			Assert.Equal(Sha1(entry[1]), entry[2]);
		// Once written, the in-memory prefs are no longer marked dirty.
		Assert.False(CurrencyPrefs.Instance.Dirty);
	}

	// One bad hash wipes every prefs class and is reported.
	[Fact]
	public void CorruptPrefsAreAllClearedAndReported()
	{
		World.Start();
		SettleAnalytics();
		// A snapshot of every class's stored JSON, put back in the finally block so later tests
		// see the prefs as they were.
		Dictionary<string, string> saved = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> pair in DalrilinPrefs.Data)
			saved[pair.Key] = pair.Value;
		string reported = null;
		Callback<string> handler = name => reported = name;
		DalrilinPrefs.OnCorruptionDetected += handler;
		try
		{
			// Set in memory first, so the asserts below prove the values were cleared rather than
			// left as they were.
			MainPrefs.Version_2_0_0 = true;
			CurrencyPrefs.Coins = 999;
			string main = "{\"version_2_0_0\":true,\"hasPlayedBefore\":true}";
			// MainPrefs carries a matching hash, but the CurrencyPrefs hash is taken over a 6
			// while its text says 5. Only that entry is bad, yet MainPrefs is expected to be
			// cleared too.
			WriteBin("prefs.bin", "MainPrefs", main, Sha1(main), "CurrencyPrefs", "{\"coins\":5}", Sha1("{\"coins\":6}"));

			// Prefs are read only when DalrilinPrefs wakes, as on the next launch.
			GameObject probe = new GameObject("PrefsProbe");
			probe.AddComponent<DalrilinPrefs>().timeAutoSave = 100f;
			// One frame lets the probe's component wake and read the file just written.
			World.Frames(1);

			Assert.Equal("CurrencyPrefs", reported);
			Assert.False(MainPrefs.Version_2_0_0);
			// Neither the corrupt 5 nor the 999 set earlier survives; the balance is reset to 0.
			Assert.Equal(0, CurrencyPrefs.Coins);
			Assert.Contains(DalrilinAnalyticsPrefs.List, e => e.name == "Corruption" && e.arguments["prefs"] == "CurrencyPrefs");
		}
		finally
		{
			DalrilinPrefs.OnCorruptionDetected -= handler;
			World.Remove("PrefsProbe");
			// The Corruption event just queued may be sending, so wait again before restoring the
			// data.
			SettleAnalytics();
			foreach (KeyValuePair<string, string> pair in saved)
				DalrilinPrefs.Data[pair.Key] = pair.Value;
		}
	}

	// config.bin is used only while its hash matches.
	[Fact]
	public void ConfigCacheWithABadHashFallsBackToTheBundledFile()
	{
		World.Start();
		string bundled = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "config.json"));
		int coins = (int)JSON.Parse(bundled)["Currency"]["coinsDefault"];
		// Shifts coinsDefault by 321 (for example 100 becomes 421), so a value taken from the
		// cache can be told apart from the bundled one.
		string cached = Regex.Replace(bundled, "\"coinsDefault\":\\s*\\d+", "\"coinsDefault\": " + (coins + 321));

		// A matching hash means the cached text is used over the bundled one.
		WriteBin("config.bin", cached, Sha1(cached));
		LoadConfig(bundled);
		Assert.Equal(coins + 321, Currency.config.coinsDefault);

		// The hash of the text plus a space never matches the text itself, so the bundled file
		// wins.
		WriteBin("config.bin", cached, Sha1(cached + " "));
		LoadConfig(bundled);
		Assert.Equal(coins, Currency.config.coinsDefault);

		// A truncated file falls back too.
		WriteBin("config.bin", cached, Sha1(cached));
		// This first load, with an intact file, comes before the truncation so that the truncation
		// is what decides the second load.
		LoadConfig(bundled);
		using (FileStream file = File.Open(SavePath("config.bin"), FileMode.Open))
			file.SetLength(file.Length / 2);
		LoadConfig(bundled);
		Assert.Equal(coins, Currency.config.coinsDefault);
		// After a fallback, config.bin is rewritten with the bundled text and its hash.
		using (BinaryReader reader = new BinaryReader(File.OpenRead(SavePath("config.bin"))))
		{
			Assert.Equal(bundled, reader.ReadString());
			Assert.Equal(Sha1(bundled), reader.ReadString());
		}
	}

	/// <summary>The config is read only when DalrilinConfig wakes, as on the next launch.</summary>
	static void LoadConfig(string bundled)
	{
		GameObject probe = new GameObject("ConfigProbe");
		// Kept inactive so the fields below are set before the component wakes; activating it on
		// the next step triggers the read.
		probe.SetActive(false);
		DalrilinConfig config = probe.AddComponent<DalrilinConfig>();
		config.configurationName = "config";
		config.defaultConfigFile = new TextAsset(bundled);
		probe.SetActive(true);
		// Removed so the next call wakes a fresh component.
		World.Remove("ConfigProbe");
	}

	// Parse errors are logged with their line.
	[Fact]
	public void JsonErrorsReportTheirLine()
	{
		Assert.Equal(3, Assert.Throws<JSON.Exception>(() => JSON.Parse("{\n\t\"a\": 1,\n\t\"b\" 2\n}")).Line);
		Assert.Equal(2, Assert.Throws<JSON.Exception>(() => JSON.Parse("[1,\n\"open")).Line);
		Assert.Equal(4, Assert.Throws<JSON.Exception>(() => JSON.Parse("{}\n\n\n]")).Line);
		Assert.Equal(1, Assert.Throws<JSON.Exception>(() => JSON.Parse("{\"a\": tru}")).Line);
	}

	// Rule: DalrilinCoroutine's float waits and chains, which every timed job rests on.
	[Fact]
	public void CoroutinesWaitSecondsAndChain()
	{
		World.Start();
		List<string> log = new List<string>();
		bool release = false;
		Coroutine forever = null;

		IEnumerator Child()
		{
			yield return null;
			yield return null;
			log.Add("child");
		}
		IEnumerator Held()
		{
			while (!release)
				yield return null;
		}
		IEnumerator Forever()
		{
			while (true)
				yield return null;
		}
		float waited = 0f;
		IEnumerator Parent()
		{
			float start = Time.time;
			// A float waits that many seconds of Time.time; the asserted range up to 1.15 allows
			// for the frame that overshoots.
			yield return 1f;
			waited = Time.time - start;
			log.Add("waited");
			// Yielding an IEnumerator runs it as a nested coroutine, and the parent resumes after
			// it ends.
			yield return Child();
			log.Add("after child");
			yield return Coroutine.Create(Held());
			log.Add("after held");
			forever = Coroutine.Create(Forever());
			yield return forever;
			log.Add("after stopped");
		}

		Coroutine parent = Coroutine.Create(Parent());
		World.Until(() => log.Count == 1, 2f);
		Assert.InRange(waited, 1f, 1.15f);
		// Child needs two frames, so one frame after the wait only "waited" is logged.
		World.Frames(1);
		Assert.Equal(new[] { "waited" }, log);
		World.Until(() => log.Count == 3, 1f);
		Assert.Equal(new[] { "waited", "child", "after child" }, log);

		// Held keeps the parent blocked while release is false, so ten frames add nothing to the
		// log.
		World.Frames(10);
		Assert.Equal(3, log.Count);
		release = true;
		// forever is assigned only once the parent has resumed after Held, which proves that
		// yielding a Coroutine waits for it to finish.
		World.Until(() => forever != null, 1f);
		World.Frames(10);
		Assert.Equal("after held", log[log.Count - 1]);
		// A coroutine stopped from outside releases the one waiting for it.
		forever.Stop();
		World.Until(() => parent.IsDone, 1f);
		Assert.Equal("after stopped", log[log.Count - 1]);
	}

	[Fact]
	public void LocaleLooksUpKeysAndASwitchRelocalizesTexts()
	{
		World.Start();
		Assert.Equal("Complete!", DalrilinLocale.Get("Achievements:Complete"));
		// A key with no entry comes back as itself prefixed with "$".
		Assert.Equal("$No:Such:Key", DalrilinLocale.Get("No:Such:Key"));

		GameObject label = World.Make("/LocaleTest/Label");
		label.SetActive(false);
		tk2dTextMesh text = label.AddComponent<tk2dTextMesh>();
		label.AddComponent<tk2dTextMeshLocalizer>().key = "Achievements:Complete";
		label.SetActive(true);
		Assert.Equal("Complete!", text.text);

		// The host bundles two languages, English and Russian: before the first comes the last.
		text.text = "stale";
		// LanguageID wraps around: 0 - 1 gives 1 with two languages, and every enabled localizer
		// retranslates at once.
		DalrilinLocale.LanguageID = DalrilinLocale.LanguageID - 1;
		Assert.Equal(1, DalrilinLocale.LanguageID);
		Assert.Equal("Выполнено!", text.text);

		// A disabled text is no longer relocalized; after the last comes the first.
		label.SetActive(false);
		text.text = "stale";
		// 1 + 1 wraps to 0; the label is inactive, so its text keeps the stale value.
		DalrilinLocale.LanguageID = DalrilinLocale.LanguageID + 1;
		Assert.Equal(0, DalrilinLocale.LanguageID);
		Assert.Equal("stale", text.text);
		World.Remove("LocaleTest");
	}

	[Fact]
	public void AudioPlaysClipsByNameAndTogglesArePersisted()
	{
		World.Start();
		DalrilinAudio.Sound = true;
		DalrilinAudio.Music = true;
		AudioSource shoot = DalrilinAudio.Play("Shoot");
		AudioSource music = DalrilinAudio.PlayMusic("Game");
		Assert.Equal("Shoot", shoot.clip.name);
		Assert.False(shoot.mute);
		Assert.Equal("Game", music.clip.name);
		Assert.True(music.loop);
		Assert.False(music.mute);
		// An unknown clip name gives null rather than a silent source.
		Assert.Null(DalrilinAudio.Play("NoSuchClip"));

		DalrilinAudio.Sound = false;
		DalrilinAudio.Music = false;
		Assert.True(music.mute);
		// A sound started while the sound toggle is off starts muted.
		Assert.True(DalrilinAudio.Play("Win").mute);
		// A looping sound follows the sound toggle and volume while it plays.
		AudioSource loop = DalrilinAudio.Play("Shoot", true);
		DalrilinAudio.Sound = true;
		DalrilinAudio.SoundVolume = 0.5f;
		Assert.False(loop.mute);
		Assert.Equal(0.5f, loop.volume);
		DalrilinAudio.Sound = false;
		DalrilinAudio.SoundVolume = 1f;
		Assert.True(loop.mute);
		UnityEngine.Object.Destroy(loop);
		AudioSource menu = DalrilinAudio.PlayMusic("Menu");
		// Music started while the music toggle is off starts muted as well.
		Assert.True(menu.mute);
		// The toggles reach DalrilinPrefs.Data at once, without waiting for an autosave.
		string saved = DalrilinPrefs.Data["DalrilinAudioPrefs"];
		Assert.Contains("\"music\":false", saved);
		Assert.Contains("\"sound\":false", saved);

		DalrilinAudio.Sound = true;
		DalrilinAudio.Music = true;
		// Turning music back on unmutes the source that is already playing.
		Assert.False(music.mute);
		UnityEngine.Object.Destroy(music);
		UnityEngine.Object.Destroy(menu);
		// After one frame, the destroyed sources no longer count as playing.
		World.Frames(1);
		Assert.False(DalrilinAudio.IsMusicPlaying("Game"));
	}
}
