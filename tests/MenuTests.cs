/*
 * Tests menu and map screens: scene transitions, popups, the back key, the quit prompt, the main
 * menu, the level map, level info, tutorials, the rate prompt, settings, feedback, the debug menu
 * and help. The static builders create each screen's objects at World paths with tk2d components,
 * adding the screen's UI class after its children. Kept marks roots so that they survive level
 * loads. Some tests, and Dispose, change static state through reflection: the quit flag, the
 * currency bar's holder count and a few static properties. Dispose waits for any transition to
 * end, then restores that state, and finally returns to the Loading level.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Menu, level map, level info, tutorials, quit prompt, back key, rate prompt, settings, feedback,
/// debug menu and help. Each test builds the scene objects its classes look up, marks the UI scene
/// roots kept across level loads as Scene.Load does, and removes them at the end; tests that load
/// a level go back to "Loading", where the boot leaves the game. The clean-up runs in Dispose, so a
/// failing test leaves nothing behind for the next.
/// </summary>
public class MenuTests : IDisposable
{
	// Application.Quit only raises the stand-in's quit flag (it ends PlayerLoop.Run; Step goes on).
	static readonly FieldInfo quitRequested = typeof(Application).GetField("quitRequested", BindingFlags.NonPublic | BindingFlags.Static);
	// CurrencyHUD.OnDestroy sets its holder count to -1 for good, so the count is put back afterwards.
	static readonly FieldInfo hudHolders = typeof(CurrencyHUD).GetField("semaphore", BindingFlags.NonPublic | BindingFlags.Static);

	/// <summary>
	/// The debug flag is read once when the class loads, so Dispose can put back whatever the debug
	/// test changed.
	/// </summary>
	static readonly string debugBuild = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD");

	// The holder count before Hud() built the bar; the overlay's sprite the transition test watches.
	int held = int.MinValue;
	tk2dSprite shade;

	static bool Quitting
	{
		get { return (bool)quitRequested.GetValue(null); }
	}

	static T Add<T>(string path) where T : Component
	{
		return World.Make(path).AddComponent<T>();
	}

	/// <summary>Adds a component whose class the game keeps internal (LevelView, HelpUI).</summary>
	static void AddInternal(string path, string type)
	{
		MethodInfo add = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(typeof(Main).Assembly.GetType(type));
		add.Invoke(World.Make(path), null);
	}

	static void Items(string parent, params string[] names)
	{
		foreach (string name in names)
			Add<tk2dUIItem>(parent + "/" + name);
	}

	static void Texts(string parent, params string[] names)
	{
		foreach (string name in names)
			Add<tk2dTextMesh>(parent + "/" + name);
	}

	static Popup Pop(string path, params string[] buttons)
	{
		Items(path, buttons);
		return Add<Popup>(path);
	}

	/// <summary>
	/// GameObject.Find skips inactive objects, so tests that expect null use it to check that an
	/// object is hidden or removed.
	/// </summary>
	static T Get<T>(string path) where T : Component
	{
		return GameObject.Find(path).GetComponent<T>();
	}

	static void Click(string path)
	{
		Get<tk2dUIItem>(path).SimulateClick();
	}

	/// <summary>A UI scene root, kept across level loads as Scene.Load keeps it.</summary>
	static GameObject Kept(string name)
	{
		GameObject root = World.Make("/" + name);
		UnityEngine.Object.DontDestroyOnLoad(root);
		return root;
	}

	static AnalyticsEvent Logged()
	{
		List<AnalyticsEvent> list = DalrilinAnalyticsPrefs.List;
		// This returns the last analytics event, or null if none has been logged.
		return list.Count == 0 ? null : list[list.Count - 1];
	}

	static void Shown(Popup popup)
	{
		// Waiting until the slide has ended means clicks reach a popup that is at rest.
		World.Until(() => popup.IsVisible && !popup.IsMoving);
	}

	static void Hidden(Popup popup)
	{
		// Hiding deactivates the popup once its slide-out ends.
		World.Until(() => !popup.gameObject.activeSelf);
	}

	/// <summary>Waits for Main.Transition to load the scene and fade the overlay out.</summary>
	static void Arrive(string scene)
	{
		World.Until(() => Application.loadedLevelName == scene && !Main.Overlay.activeSelf);
	}

	/// <summary>Removes every root these tests build and undoes a quit, then goes back to "Loading".</summary>
	public void Dispose()
	{
		// A transition still running would load its scene during the next test (one frame lets a
		// transition just asked for turn the overlay on).
		World.Frames(1);
		// The wait also ends if a transition to null raised the quit flag, because that transition
		// does not fade back out.
		World.Until(() => !Main.Overlay.activeSelf || Quitting);
		quitRequested.SetValue(null, false);
		Main.Overlay.SetActive(false);
		UnityEngine.Object.Destroy(shade);
		World.Remove("Menu", "LevelSelect", "Game", "PowerUpSelect", "Social", "Tutorial", "Rate", "Settings", "Feedback", "Help");
		if (held != int.MinValue)
		{
			World.Remove("CurrencyHUD");
			hudHolders.SetValue(null, held);
		}
		// The main menu test turns cloud sync on, and the language test changes the language. Both
		// are set back here.
		ParseCloudSync.Instance.enabled = false;
		DalrilinLocale.LanguageID = 0;
		Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", debugBuild);
		if (Application.loadedLevelName != "Loading")
		{
			Application.LoadLevel("Loading");
			World.Frames(1);
		}
	}

	/// <summary>The persistent currency bar that CurrencyHUD.Acquire slides in.</summary>
	void Hud()
	{
		// The current count is saved before being set to 0, and Dispose restores it.
		held = (int)hudHolders.GetValue(null);
		string bar = "/CurrencyHUD/CurrencyHUD";
		Texts(bar, "Left/CoinsBoard/ValueText", "Left/GemsBoard/ValueText", "EnergyBoard/ValueText", "EnergyBoard/Next");
		Items(bar, "Left/CoinsBoard/ButtonPlus", "Left/GemsBoard/ButtonPlus", "Left/FreeGems/Button", "EnergyBoard/ButtonPlus", "Left/CoinsBoard/Requests");
		Kept("CurrencyHUD").AddComponent<CurrencyHUD>();
		hudHolders.SetValue(null, 0);
	}

	internal static void BuildMap(int buttons)
	{
		Add<tk2dSpriteFromTexture>("/LevelSelect/Prototypes/AvatarFrame/Avatar");
		Add<AvatarView>("/LevelSelect/Prototypes/AvatarFrame/Avatar");
		Add<tk2dUIDragExItem>("/LevelSelect/Map");
		for (int i = 0; i < buttons; i++)
		{
			string button = "/LevelSelect/Map/Levels/#" + i;
			// Button i sits at (i, 2i + 1). The map scrolls to the negative of the current level's
			// button position, for example level 2 gives (-2, -5).
			World.Make(button).transform.localPosition = new Vector3(i, 2f * i + 1f, 0f);
			Texts(button, "Number");
			for (int s = 0; s < 3; s++)
				World.Make(button + "/Stars/#" + s);
			Add<tk2dSprite>(button + "/Icon");
			Add<tk2dSprite>(button);
			Add<tk2dUIItem>(button);
			Add<tk2dUIColorItem>(button);
			AddInternal(button, "LevelView");
		}
		World.Make("/LevelSelect/Map/Clouds");
		World.Make("/LevelSelect/Map/WheelOfFortune/Free");
		Items("/LevelSelect/Map", "WheelOfFortune");
		Add<tk2dUIToggleButton>("/LevelSelect/ToggleMenu");
		Items("/LevelSelect/ToggleMenu", "ButtonStore", "ButtonAchievements", "ButtonSettings");
		// Badges are made on the toggle menu and on its Store and Achievements buttons, each with
		// a renderer and text.
		foreach (string holder in new[] { "", "/ButtonStore", "/ButtonAchievements" })
		{
			string badge = "/LevelSelect/ToggleMenu" + holder + "/Notification";
			Add<Renderer>(badge + "/Text");
			Add<tk2dTextMesh>(badge + "/Text");
			Add<Renderer>(badge);
			Add<NotificationView>(badge);
		}
		Items("/LevelSelect", "ButtonFeedback", "ButtonHome");
		World.Make("/LevelSelect").AddComponent<LevelSelectUI>();
	}

	/// <summary>The map's Start also runs the unlock queue and the rate prompt; both are kept quiet.</summary>
	internal static void QuietMapStart()
	{
		FB.TestSignOut();
		while (Unlock.HasUnlocked)
			Unlock.Dequeue();
		// Unlocked power-ups are drained from the queue.
		RatePrefs.Cooldown = 0;
	}

	static void BuildRate()
	{
		Pop("/Rate/Popup", "ButtonNow", "ButtonLater", "ButtonNever");
		World.Make("/Rate/Cat");
		Kept("Rate").AddComponent<RateUI>();
	}

	/// <summary>
	/// Each stat gets a Stats/&lt;name&gt;/Score text in the settings popup.
	/// </summary>
	static readonly string[] stats = { "Games", "Points", "Stars", "LevelsWon", "LevelsLost", "Matches", "HighestCombo", "HighestChain",
		"PlayTime", "EnergySpent", "CoinsCollected", "CoinsSpent", "GemsCollected", "GemsSpent", "PowerUpsUsed", "Highscore" };

	/// <summary>SettingsUI sits on its popup, so hiding the popup disables it.</summary>
	static void BuildSettings()
	{
		string popup = "/Settings/PopupSettings";
		string content = popup + "/Content/";
		Add<tk2dUIToggleButtonGroup>(popup + "/Tabs");
		Add<tk2dUIToggleButton>(content + "Settings/ToggleSound");
		Add<tk2dUIToggleButton>(content + "Settings/ToggleMusic");
		Texts(content + "Settings", "Language", "FacebookLogin/Earn", "FacebookLogout/Name");
		Items(content + "Settings", "ButtonNextLanguage", "ButtonPreviousLanguage", "ButtonHelp", "ButtonRestore", "FacebookLogin/ButtonLogin", "FacebookLogout/ButtonLogout");
		Items(content + "Social", "ButtonZA", "ButtonGP", "ButtonFB", "ButtonReport", "ButtonSuggestion", "ButtonMail", "ButtonRate");
		foreach (string stat in stats)
			Texts(content + "Stats/" + stat, "Score");
		Texts(popup, "LabelGameVersion");
		Pop(popup, "ButtonClose");
		Kept("Settings");
		// SettingsUI is added to the popup object last, after the popup and the kept root exist.
		Add<SettingsUI>(popup);
	}

	static void BuildPlayerView(string path)
	{
		Add<AvatarView>(path + "/AvatarFrame/Avatar");
		Texts(path, "Position", "Name", "Score");
		Items(path, "ButtonAsk");
		Add<PlayerView>(path);
	}

	static void BuildSocial()
	{
		string offset = "/Social/PopupFacebook/Offset/";
		Add<tk2dClipping>(offset + "Connected");
		Add<tk2dUIDragExItem>(offset + "Connected/Players");
		Items(offset + "Connected", "ButtonInviteFriends");
		Items(offset + "NotConnected", "ButtonFacebook");
		Texts(offset + "NotConnected", "Amount");
		// The scene names this row in Cyrillic letters.
		BuildPlayerView(offset + "NotConnected/\u041c\u0435");
		Pop("/Social/PopupFacebook");
		Texts("/Social/PopupOffer", "Amount");
		Pop("/Social/PopupOffer", "ButtonNotNow", "ButtonSignIn");
		Pop("/Social/PopupSuccess", "ButtonOK");
		Pop("/Social/PopupFail", "ButtonOK");
		Texts("/Social/PopupConflict", "LabelDevice", "LabelProgressLocal", "LabelProgressRemote");
		Pop("/Social/PopupConflict", "ButtonKeepLocal", "ButtonKeepRemote");
		BuildPlayerView("/Social/Prototypes/Player");
		Kept("Social").AddComponent<SocialUI>();
	}

	static void BuildPowerUpSelect()
	{
		string popup = "/PowerUpSelect/PopupPowerUpSelect";
		Texts(popup, "LabelLevel");
		for (int s = 0; s < 3; s++)
			Add<tk2dSprite>(popup + "/Stars/#" + s);
		World.Make(popup + "/Objectives");
		// The buttons are made before the popup component is added.
		Pop(popup, "ButtonInfo", "ButtonPlay", "ButtonClose");
		foreach (string name in new[] { "ClearAll", "Time", "Shots", "TimeSurvive", "ShotsSurvive", "CollectPoints", "CollectColors", "CollectHorseshoes" })
		{
			string objective = "/PowerUpSelect/Prototypes/Objectives/" + name;
			Texts(objective, "Text");
			foreach (string part in new[] { "/Complete", "/Failed", "/Conditions" })
				World.Make(objective + part);
			Add<ObjectiveView>(objective);
		}
		// These are prototypes for the conditions that objectives list.
		foreach (string name in new[] { "ColorCondition", "HorseshoeCondition" })
		{
			string condition = "/PowerUpSelect/Prototypes/Conditions/" + name;
			Add<tk2dSprite>(condition + "/Icon");
			Texts(condition, "Text");
			World.Make(condition + "/Complete");
			World.Make(condition + "/Failed");
			Add<ConditionView>(condition);
		}
		Kept("PowerUpSelect").AddComponent<PowerUpSelectUI>();
	}

	[Fact]
	public void TransitionFadesTheOverlayAroundTheLoadAndNullQuits()
	{
		World.Start();
		Application.LoadLevel("Loading");
		World.Frames(1);
		// The overlay's sprite is created here so that its alpha can be read through the fade.
		// Dispose destroys it.
		shade = Main.Overlay.AddComponent<tk2dSprite>();
		GameObject map = World.Make("/LevelSelect");

		Main.Transition("Menu");
		World.Frames(4);
		Assert.True(Main.Overlay.activeSelf);
		// Four frames in, the fade is partway through.
		Assert.InRange(shade.color.a, 0.05f, 0.95f);
		World.Until(() => Application.loadedLevelName == "Menu");
		Assert.Equal(1f, shade.color.a, 3);
		// The load happens once the overlay is opaque, and it destroys the map root, which was not
		// kept.
		Assert.True(map == null);
		Arrive("Menu");
		Assert.Equal(0f, shade.color.a, 3);

		// A null target fades to opaque and quits without loading anything.
		Main.Transition(null);
		World.Until(() => Quitting);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(1f, shade.color.a, 3);
		// The quit flag only ends PlayerLoop.Run: frames still step (Dispose clears it).
		World.Frames(2);
	}

	[Fact]
	public void PopupSlidesInAndOutRaisingItsEventsAndEndsItsWait()
	{
		Popup popup = Add<Popup>("/Help/Popup");
		// The popup starts at and returns to this hidden position. Its shown position is the
		// origin.
		popup.positionHidden = new Vector3(0f, -10f, 0f);
		List<string> events = new List<string>();
		popup.OnShow += p => events.Add("show");
		popup.OnHide += p => events.Add("hide");
		World.Frames(2);
		Assert.False(popup.gameObject.activeSelf);

		popup.Show();
		Assert.True(popup.gameObject.activeSelf && popup.IsMoving);
		Assert.Same(popup, Popup.Current);
		World.Until(() => !popup.IsMoving);
		Assert.Equal(Vector3.zero, popup.transform.localPosition);
		Coroutine wait = popup.Wait();
		World.Frames(5);
		// Wait does not finish while the popup stays shown.
		Assert.False(wait.IsDone);

		popup.Hide();
		World.Until(() => wait.IsDone);
		Assert.Equal(new Vector3(0f, -10f, 0f), popup.transform.localPosition);
		Assert.False(popup.gameObject.activeSelf);
		// Hiding ends the wait, clears Current, and raises one show event and one hide event in
		// that order.
		Assert.Null(Popup.Current);
		Assert.Equal(new[] { "show", "hide" }, events);
	}

	[Fact]
	public void BackKeyClosesTheMapPopupThenLeavesTheMapAndTogglesPauseInALevel()
	{
		World.Start();
		Application.LoadLevel("LevelSelect");
		World.Frames(1);
		Popup popup = Pop("/LevelSelect/PopupUnlock");
		popup.Show();
		Shown(popup);
		Input.PressKey(KeyCode.Escape);
		World.Frames(1);
		// On the map, the back key first hides the open popup.
		Assert.False(popup.IsVisible);
		World.Until(() => Popup.Current == null);
		Input.PressKey(KeyCode.Escape);
		// With no popup open, the back key leaves the map for Menu.
		Arrive("Menu");

		Application.LoadLevel("Level3");
		World.Frames(1);
		Pop("/Game/PopupPause", "ButtonMenu", "ButtonContinue", "ButtonRestart");
		Pop("/Game/PopupAreYouSure", "ButtonYes", "ButtonNo");
		Items("/Game/HUD", "ButtonPause", "ButtonFeedback");
		// Inactive, so Game.Awake (the level's prototypes) does not run: Main only reads Game.IsPaused.
		GameObject game = World.Make("/Game/Game");
		game.SetActive(false);
		game.AddComponent<Game>();
		World.Make("/Game").AddComponent<GamePauseUI>();
		World.Frames(1);
		Input.PressKey(KeyCode.Escape);
		World.Frames(1);
		// In a level, the back key pauses and shows the pause popup.
		Assert.True(Game.IsPaused);
		Assert.True(GamePauseUI.Popup.IsVisible);
		Input.PressKey(KeyCode.Escape);
		World.Frames(1);
		// A back press while the popup is still sliding in leaves it shown.
		Assert.True(GamePauseUI.Popup.IsVisible);
		Shown(GamePauseUI.Popup);
		Input.PressKey(KeyCode.Escape);
		World.Frames(1);
		// Once the popup is at rest, the back key hides it and unpauses.
		Assert.False(Game.IsPaused);
		Assert.False(GamePauseUI.Popup.IsVisible);
	}

	[Fact]
	public void QuitPromptOpensOnBackClosesOnNoAndQuitsOnYes()
	{
		World.Start();
		Application.LoadLevel("Menu");
		World.Frames(1);
		Popup popup = Pop("/Menu/PopupQuit", "ButtonYes", "ButtonNo");
		Transform cat = World.Make("/Menu/CatQuit").transform;
		// The cat starts off to the side and should slide to -2.4 while the prompt is shown, then
		// back to -10 after No.
		cat.localPosition = new Vector3(-10f, 0f, 0f);
		World.Make("/Menu").AddComponent<MenuQuitUI>();
		World.Frames(1);

		// Back outside the map and the levels toggles the quit prompt.
		Input.PressKey(KeyCode.Escape);
		Shown(popup);
		World.Frames(1);
		Assert.Equal(-2.4f, cat.localPosition.x, 3);
		Click("/Menu/PopupQuit/ButtonNo");
		Hidden(popup);
		Assert.Equal(-10f, cat.localPosition.x, 3);
		Assert.False(Quitting);

		Input.PressKey(KeyCode.Escape);
		Shown(popup);
		Click("/Menu/PopupQuit/ButtonYes");
		World.Until(() => Quitting);

	}

	[Fact]
	public void MainMenuShowsItsButtonsAndPlayOpensTheMap()
	{
		World.Start();
		FB.TestSignOut();
		// Level 3 and a signed-out player give the menu state that the asserts below expect.
		GamePrefs.Level = 3;
		Application.LoadLevel("Menu");
		World.Frames(1);
		World.Make("/Menu/Logo");
		Items("/Menu/Menu", "ButtonPlay", "ButtonFacebook", "ButtonRate");
		MenuUI menu = World.Make("/Menu").AddComponent<MenuUI>();
		// LoadingUI turns the menu on once the first load ends.
		menu.gameObject.SetActive(true);
		World.Frames(2);
		// Signed out, the Facebook button is still active.
		Assert.True(GameObject.Find("/Menu/Menu/ButtonFacebook") != null);
		Assert.True(ParseCloudSync.Instance.enabled);
		Assert.NotNull(MenuUI.Music);

		Click("/Menu/Menu/ButtonRate");
		// The rate button logs a Rate event.
		Assert.Equal("Rate", Logged().name);
		Click("/Menu/Menu/ButtonPlay");
		Arrive("LevelSelect");
		// Playing transitions to the map, and the load destroys the menu.
		Assert.True(menu == null);
	}

	[Fact]
	public void LevelMapNumbersStarsLocksAndScrollsToTheCurrentLevel()
	{
		World.Start();
		QuietMapStart();
		GamePrefs.Level = 2;
		// Level is 2 and LevelLast is 1. After the map starts, LevelLast is raised to the current
		// level.
		GamePrefs.LevelLast = 1;
		GamePrefs.Stars[0] = 3;
		GamePrefs.Stars[1] = 1;
		Application.LoadLevel("LevelSelect");
		World.Frames(1);
		Hud();
		BuildMap(4);
		World.Frames(1);

		string levels = "/LevelSelect/Map/Levels/";
		Assert.Equal("1", Get<tk2dTextMesh>(levels + "#0/Number").text);
		Assert.Equal("4", Get<tk2dTextMesh>(levels + "#3/Number").text);
		Assert.NotNull(GameObject.Find(levels + "#0/Stars/#2"));
		Assert.NotNull(GameObject.Find(levels + "#1/Stars/#0"));
		// Level 2, index 1, has 1 star, so only star #0 remains active.
		Assert.Null(GameObject.Find(levels + "#1/Stars/#1"));
		Assert.True(Get<tk2dUIItem>(levels + "#2").enabled);
		// Buttons up to the current level are enabled, and later ones are not.
		Assert.False(Get<tk2dUIItem>(levels + "#3").enabled);
		Assert.Equal(new Vector3(-2f, -5f, 0f), GameObject.Find("/LevelSelect/Map").transform.position);
		Assert.Equal(2, GamePrefs.LevelLast);

		Click("/LevelSelect/ButtonHome");
		Arrive("Menu");
	}

	[Fact]
	public void LevelPastTheLastButtonScrollsTheMapToTheLastButton()
	{
		// Issue 10, slip 3: four buttons, while the configuration has more levels.
		World.Start();
		QuietMapStart();
		GamePrefs.Level = 6;
		GamePrefs.LevelLast = 6;
		Hud();
		BuildMap(4);
		World.Frames(1);
		Transform map = GameObject.Find("/LevelSelect/Map").transform;
		// Level 6 has no button, so the map scrolls to the last button (#3 at (3, 7)), which gives
		// (-3, -7).
		Assert.Equal(new Vector3(-3f, -7f, 0f), map.position);
		// The player's avatar stands at the last button too.
		List<float> avatars = new List<float>();
		// Only map children holding an avatar are collected; exactly one sits at the last button,
		// x 3.
		for (int i = 0; i < map.childCount; i++)
			if (map.GetChild(i).gameObject.FindChild("Avatar") != null)
				avatars.Add(map.GetChild(i).localPosition.x);
		Assert.Equal(new[] { 3f }, avatars);

	}

	[Fact]
	public void LevelInfoShowsTheLevelAndPlaySpendsEnergyToStartIt()
	{
		World.Start();
		FB.TestSignOut();
		Currency.Energy = 2;
		GamePrefs.Stars[2] = 2;
		BuildSocial();
		BuildPowerUpSelect();
		World.Frames(1);

		// As a map button of a level past the tutorials does.
		PowerUpSelectUI.Level = 2;
		PowerUpSelectUI.Popup.Show(false);
		string popup = "/PowerUpSelect/PopupPowerUpSelect";
		Assert.Equal("Level 3", Get<tk2dTextMesh>(popup + "/LabelLevel").text);
		Assert.Equal("Star", Get<tk2dSprite>(popup + "/Stars/#1").SpriteName);
		// With 2 stars, star slots #0 and #1 show Star and #2 shows StarSlot.
		Assert.Equal("StarSlot", Get<tk2dSprite>(popup + "/Stars/#2").SpriteName);
		// Level 3 is a classic level with a score goal and no horseshoes.
		Assert.Equal(2, GameObject.Find(popup + "/Objectives").transform.childCount);
		// Level 3's popup has no info button, so Find returns null.
		Assert.Null(GameObject.Find(popup + "/ButtonInfo"));
		// The Facebook popup is visible alongside level info.
		Assert.True(SocialUI.PopupFacebook.IsVisible);
		Shown(PowerUpSelectUI.Popup);

		int energy = Currency.Energy;
		Click(popup + "/ButtonPlay");
		Assert.Equal(energy - 1, Currency.Energy);
		Assert.False(PowerUpSelectUI.Popup.IsVisible);
		Assert.Equal("Play", Logged().name);
		// The logged level is the 0-based index, and Level2 loads.
		Assert.Equal("2", Logged().arguments["level"]);
		Arrive("Level2");
	}

	[Fact]
	public void TutorialsPlayLevelsOneAndTwoForOneEnergyEach()
	{
		World.Start();
		Currency.Energy = 2;
		Pop("/Tutorial/PopupTutorial0", "ButtonPlay", "ButtonClose");
		Pop("/Tutorial/PopupTutorial1", "ButtonPlay", "ButtonClose");
		GameObject tutorial = Kept("Tutorial");
		tutorial.AddComponent<Tutorial0>();
		tutorial.AddComponent<Tutorial1>();
		World.Frames(1);

		Tutorial0.Popup.Show(false);
		Shown(Tutorial0.Popup);
		int energy = Currency.Energy;
		Click("/Tutorial/PopupTutorial0/ButtonPlay");
		// Each tutorial's Play spends one energy and loads its level.
		Assert.Equal(energy - 1, Currency.Energy);
		Arrive("Level0");
		Assert.False(Tutorial0.Popup.IsVisible);

		Tutorial1.Popup.Show(false);
		Shown(Tutorial1.Popup);
		energy = Currency.Energy;
		Click("/Tutorial/PopupTutorial1/ButtonPlay");
		Assert.Equal(energy - 1, Currency.Energy);
		Assert.Equal("1", Logged().arguments["level"]);
		Arrive("Level1");
	}

	[Fact]
	public void RatePromptAfterNLevelEndsAndNowOpensTheStorePage()
	{
		World.Start();
		RatePrefs.Never = false;
		RatePrefs.Cooldown = 0;
		BuildRate();
		World.Frames(1);

		// Exactly the configured number of level ends makes the prompt due.
		for (int i = 0; i < Rate.config.every; i++)
			RateUI.Increment();
		RateUI.TryShow();
		Shown(RateUI.Popup);
		Click("/Rate/Popup/ButtonNow");
		Assert.Equal("RateNow", Logged().name);
		// Rate now logs the event and stops any later prompt.
		Assert.True(RatePrefs.Never);
		Hidden(RateUI.Popup);

		RatePrefs.Never = false;
	}

	[Fact]
	public void RatePromptComesEveryNLevelEndsAndNeverAfterNever()
	{
		World.Start();
		RatePrefs.Never = false;
		RatePrefs.Cooldown = 0;
		BuildRate();
		World.Frames(1);
		int every = Rate.config.every;

		for (int round = 0; round < 2; round++)
		{
			// Before the every-th level end, TryShow shows nothing.
			for (int i = 1; i < every; i++)
			{
				RateUI.Increment();
				RateUI.TryShow();
				Assert.False(RateUI.Popup.IsVisible);
			}
			RateUI.Increment();
			RateUI.TryShow();
			Shown(RateUI.Popup);
			// The first round ends with Later, which starts the count again. The second round ends
			// with Never.
			Click(round == 0 ? "/Rate/Popup/ButtonLater" : "/Rate/Popup/ButtonNever");
			Hidden(RateUI.Popup);
		}
		Assert.True(RatePrefs.Never);

		for (int i = 0; i < every; i++)
			RateUI.Increment();
		RateUI.TryShow();
		// After Never, even a forced show is refused.
		RateUI.ForceShow();
		Assert.False(RateUI.Popup.IsVisible);

		RatePrefs.Never = false;
	}

	[Fact]
	public void SettingsShowsStateTogglesSoundAndMusicAndSwitchesLanguage()
	{
		World.Start();
		FB.TestSignOut();
		DalrilinAudio.Sound = true;
		DalrilinAudio.Music = true;
		StatsPrefs.Games = 7;
		// 3725 seconds is 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
		StatsPrefs.PlayTime = 3725;
		Hud();
		BuildSettings();
		World.Frames(1);
		string content = "/Settings/PopupSettings/Content/";
		// A localized text; the popup is hidden, so its localizer wakes with the key set.
		tk2dTextMesh label = Add<tk2dTextMesh>(content + "Settings/Label");
		label.gameObject.AddComponent<tk2dTextMeshLocalizer>().key = "Reward:Coins";

		// As the map menu's Settings button does.
		SettingsUI.Popup.Show(false);
		Assert.Equal("Settings", Logged().name);
		Shown(SettingsUI.Popup);
		Assert.Equal("7", Get<tk2dTextMesh>(content + "Stats/Games/Score").text);
		Assert.Equal("01:02:05", Get<tk2dTextMesh>(content + "Stats/PlayTime/Score").text);
		Assert.NotNull(GameObject.Find(content + "Settings/FacebookLogin"));
		// Signed out, the login row shows and the logout row is hidden.
		Assert.Null(GameObject.Find(content + "Settings/FacebookLogout"));
		Assert.Contains("2.1.0", Get<tk2dTextMesh>("/Settings/PopupSettings/LabelGameVersion").text);

		tk2dUIToggleButton sound = Get<tk2dUIToggleButton>(content + "Settings/ToggleSound");
		tk2dUIToggleButton music = Get<tk2dUIToggleButton>(content + "Settings/ToggleMusic");
		Assert.True(sound.IsOn && music.IsOn);
		sound.IsOn = false;
		Assert.False(DalrilinAudio.Sound);
		// Each toggle turns its audio off and logs its own event.
		Assert.Equal("SoundOff", Logged().name);
		music.IsOn = false;
		Assert.False(DalrilinAudio.Music);
		Assert.Equal("MusicOff", Logged().name);
		// The next language, the second table (Russian), relocalizes a text; the previous one goes back.
		Click(content + "Settings/ButtonNextLanguage");
		// Language id 1 is the next language after 0. Dispose sets it back to 0.
		Assert.Equal(1, DalrilinLocale.LanguageID);
		Assert.Equal("Монеты", label.text);
		Click(content + "Settings/ButtonPreviousLanguage");
		Assert.Equal("Coins", label.text);

		Click("/Settings/PopupSettings/ButtonClose");
		Hidden(SettingsUI.Popup);
		DalrilinAudio.Sound = true;
		DalrilinAudio.Music = true;
	}

	[Fact]
	public void SettingsTabChangeAfterReopeningRunsTheHandlerOnce()
	{
		// Issue 10, slip 4: a handler added after Settings' first enabling runs before every
		// tabs_OnChange left from an earlier opening, so it sees the stats text untouched only
		// when the current one alone is subscribed.
		World.Start();
		FB.TestSignOut();
		Hud();
		BuildSettings();
		tk2dUIToggleButtonGroup tabs = Get<tk2dUIToggleButtonGroup>("/Settings/PopupSettings/Tabs");
		tk2dTextMesh games = Get<tk2dTextMesh>("/Settings/PopupSettings/Content/Stats/Games/Score");
		string seen = null;
		tabs.OnChange += t => seen = games.text;
		World.Frames(1);

		SettingsUI.Popup.Show(false);
		Shown(SettingsUI.Popup);
		SettingsUI.Popup.Hide();
		Hidden(SettingsUI.Popup);
		SettingsUI.Popup.Show(false);
		Shown(SettingsUI.Popup);
		games.text = "-";
		StatsPrefs.Games = 4;
		// Games is 4 in prefs but "-" on screen, so the tab change must rewrite the text. The
		// early handler still sees "-".
		tabs.SelectedIndex = 2;
		Assert.Equal("-", seen);
		Assert.Equal("4", games.text);

		SettingsUI.Popup.Hide();
		Hidden(SettingsUI.Popup);
	}

	[Fact]
	public void FeedbackShakesWhenEmptyAndSendsTheText()
	{
		World.Start();
		RatePrefs.Never = false;
		BuildRate();
		Add<tk2dUITextInput>("/Feedback/PopupFeedback/TextArea");
		Pop("/Feedback/PopupFeedback", "ButtonSend", "ButtonClose");
		Kept("Feedback").AddComponent<FeedbackUI>();
		World.Frames(1);

		FeedbackUI.Popup.Show(false);
		Shown(FeedbackUI.Popup);
		AnalyticsEvent before = Logged();
		Click("/Feedback/PopupFeedback/ButtonSend");
		// An empty send logs nothing. The popup shakes sideways and stays open.
		Assert.Same(before, Logged());
		World.Frames(3);
		Assert.NotEqual(0f, FeedbackUI.Popup.transform.localPosition.x);
		Assert.True(FeedbackUI.Popup.IsVisible);

		Get<tk2dUITextInput>("/Feedback/PopupFeedback/TextArea").Text = "More levels";
		Click("/Feedback/PopupFeedback/ButtonSend");
		Assert.Equal("Feedback", Logged().name);
		// The typed text goes into the event's text argument.
		Assert.Equal("More levels", Logged().arguments["text"]);
		Assert.False(FeedbackUI.Popup.IsVisible);
		// After sending, the rate prompt opens, since Never was cleared.
		Assert.True(RateUI.Popup.IsVisible);

	}

	[Fact]
	public void DebugMenuOnlyInDebugBuildsGrantsKravaAndClearsData()
	{
		World.Start();
		Action build = () =>
		{
			Items("/Menu/Debug", "ButtonKrava", "ButtonClear");
			Texts("/Menu/Debug", "Message");
			World.Make("/Menu").AddComponent<MenuDebugUI>();
			World.Frames(1);
		};
		// Without the variable, the debug panel is hidden or removed.
		Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null);
		build();
		Assert.Null(GameObject.Find("/Menu/Debug"));
		// The menu is rebuilt so that MenuDebugUI starts again with the variable set.
		World.Remove("Menu");

		Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
		build();
		Click("/Menu/Debug/ButtonKrava");
		// Krava mode sets the grants checked below: coins, gems, full energy, power-up 6 unlocked
		// and level 999.
		Assert.Equal(9000, Currency.Coins);
		Assert.Equal(1337, Currency.Gems);
		Assert.Equal(Currency.EnergyLimit, Currency.Energy);
		Assert.True(Store.IsPowerUpUnlocked(6));
		Assert.Equal(999, GamePrefs.Level);
		World.Frames(1);
		// The message is written a frame after the click.
		Assert.Equal("Secret Krava mode unlocked!", Get<tk2dTextMesh>("/Menu/Debug/Message").text);

		// Clear wipes the analytics queue too: no event may be waiting for the server's reply.
		World.Until(() => !DalrilinNet.IsAuthenticated || !DalrilinAnalyticsPrefs.HasPendingEvents);
		Click("/Menu/Debug/ButtonClear");
		// Clear resets coins to the configured default and level to 0, and locks power-up 6 again.
		Assert.Equal(Currency.config.coinsDefault, Currency.Coins);
		Assert.Equal(0, GamePrefs.Level);
		Assert.False(Store.IsPowerUpUnlocked(6));
		Assert.True(StorePrefs.IsCharacterUnlocked[0]);
		// After the clear, character 0 is still unlocked and the Version_2_0_0 flag is set.
		Assert.True(MainPrefs.Version_2_0_0);
	}

	[Fact]
	public void SettingsHelpButtonShowsTheHelpPopupWhichResetsItsPageAndCloses()
	{
		World.Start();
		Hud();
		BuildSettings();
		Transform page = World.Make("/Help/PopupHelp/Content/Help").transform;
		Popup popup = Pop("/Help/PopupHelp", "ButtonClose");
		Kept("Help");
		AddInternal("/Help", "HelpUI");
		World.Frames(1);

		SettingsUI.Popup.Show(false);
		Shown(SettingsUI.Popup);
		// The page is moved off its start so that the reset can be seen.
		page.localPosition = new Vector3(0f, 3f, 0f);
		Click("/Settings/PopupSettings/Content/Settings/ButtonHelp");
		// Opening help puts the page back at (0, 0, -1).
		Assert.Equal(new Vector3(0f, 0f, -1f), page.localPosition);
		Shown(popup);
		Click("/Help/PopupHelp/ButtonClose");
		Hidden(popup);
		SettingsUI.Popup.Hide();
		Hidden(SettingsUI.Popup);
	}
}
