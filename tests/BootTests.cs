using UnityEngine;
using Xunit;

public class BootTests
{
	// From the Loading scene Main.Start opened, through the UI scene loads, to the menu.
	[Fact]
	public void LoadingLoadsTheUIScenesThenShowsTheMenu()
	{
		World.Start();
		NetTests.UntilThreads(() => DalrilinNet.Socket.IsConnected);
		MainPrefs.HasPlayedBefore = false;

		GameObject menu = World.Make("/Menu");
		World.Make("/Menu/Logo");
		foreach (string button in new[] { "ButtonPlay", "ButtonFacebook", "ButtonRate" })
			World.Make("/Menu/Menu/" + button).AddComponent<tk2dUIItem>();
		menu.AddComponent<MenuUI>();
		// As on the first launch (src/MenuUI.cs); another test may have shown a menu before.
		menu.SetActive(false);

		tk2dUIProgressBar bar = World.Make("/Loading/LoadingBar").AddComponent<tk2dUIProgressBar>();
		GameObject loading = GameObject.Find("/Loading");
		loading.AddComponent<LoadingUI>();
		int answers = NetTests.Answers;
		// A UI scene's root, which the Help scene brings, kept across level loads once loaded.
		World.Make("/Help");

		World.Frames(2);
		Assert.False(menu.activeSelf);
		World.Until(() => menu.activeSelf);
		Assert.Equal(1f, Scene.Progress);
		Assert.Equal(1f, bar.Value);
		Assert.True(MainPrefs.HasPlayedBefore);
		World.Frames(2);
		Assert.True(loading == null);

		// The connection made during loading is replayed: the device signs in.
		NetTests.UntilThreads(() => DalrilinNet.IsAuthenticated && NetTests.Answers > answers);

		// The menu turned cloud sync on; it starts off in the world the other tests share.
		ParseCloudSync.Instance.enabled = false;
		Application.LoadLevel("Loading");
		World.Frames(1);
		Assert.NotNull(GameObject.Find("/Help"));
		World.Remove("Menu", "Help");
	}

	[Fact]
	public void FirstLaunchSetsTheDefaultBalances()
	{
		World.Start();
		CurrencyPrefs.Coins = 1;
		CurrencyPrefs.Gems = 2;
		CurrencyPrefs.Energy = 0;
		StorePrefs.IsCharacterUnlocked[0] = false;
		MainPrefs.Version_2_0_0 = false;

		Main.InitialPrefs();
		Assert.Equal(Currency.config.coinsDefault, CurrencyPrefs.Coins);
		Assert.Equal(Currency.config.gemsDefault, CurrencyPrefs.Gems);
		Assert.Equal(Currency.config.energyDefault, CurrencyPrefs.Energy);
		Assert.True(StorePrefs.IsCharacterUnlocked[0]);
		Assert.True(MainPrefs.Version_2_0_0);

		// Later launches keep the balances.
		CurrencyPrefs.Coins = 1;
		Main.InitialPrefs();
		Assert.Equal(1, CurrencyPrefs.Coins);
	}
}
