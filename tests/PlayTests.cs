using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level (J31-J42) and the rules the level rests on. Each test plays a level of its own,
/// put in place of the last configured level, through Game.Play; Build then lays out the Level and
/// Game scenes (and the resident UI scenes they call: PowerUpSelect, Social, Gift) the way the
/// classes look them up. The pathway is a straight track from x -4 to 4 (WMaximum 8).
/// Physics isn't simulated, so shots are colour balls fired from just above their target.
/// </summary>
public class PlayTests : IDisposable
{
	[Fact]
	public void LevelOpensWithTheObjectivesCatThenRollsTheChainIn() // J31
	{
		Build(Level(GameMode.Classic, new[] { 10 }, new[] { 0, 1, 2 }));
		Popup cat = GameObject.Find("/Game/Cat").GetComponent<Popup>();
		World.Until(() => cat.IsVisible, 2);
		Assert.True(Game.IsPaused);
		Assert.Equal(DalrilinLocale.Get("Objectives:ClearAll"), Text("/Game/Cat/Tooltip/Objectives/ClearAll/Text"));
		Assert.Null(GameObject.Find("/Level/Platform #0"));
		Assert.NotNull(Platform.Current);
		// The first bubbles wait at the start of the track.
		Assert.Equal(0f, Pathway.all[0].Bubbles.Last().W);

		World.Until(() => !Game.IsPaused, 6);
		Assert.False(cat.IsVisible);
		World.Until(() => !GameIntro.Instance.enabled, 3);
		Assert.True(Pathway.all[0].Bubbles.Last().W >= Pathway.all[0].WMaximum * 0.3f);
	}

	Game.Config.Level[] levels;
	int index, prefsLevel, prefsScore, prefsStars;
	string scene;
	Gift.Config gifts;
	GameSpecial.Config special;
	TimeBubble.Config timeBubble;

	/// <summary>Level 0 of the config with the test's waves (bubbles per wave), colours and conditions; no random specials.</summary>
	static Game.Config.Level Level(GameMode mode, int[] bubbles, int[] colors, params ICondition[] conditions)
	{
		Game.Config.Level level = Game.config.levels[0];
		level.mode = mode;
		level.time = mode == GameMode.Time ? 60 : 0;
		level.shots = mode == GameMode.Shots ? 20 : 0;
		level.conditions = conditions;
		level.bubbles = bubbles;
		level.colors = colors;
		level.chancesSame = new float[bubbles.Length];
		level.chancesGift = new float[bubbles.Length];
		level.chancesPowerUp = new float[bubbles.Length];
		level.scores = new[] { 10, 1000, 2000 };
		level.speed = 1;
		level.wInitialPercent = 0.3f;
		level.saveMe.price = 0;
		return level;
	}

	/// <summary>Plays the level and builds its scenes; Dispose leaves them again.</summary>
	void Build(Game.Config.Level level)
	{
		World.Start();
		levels = Game.config.levels;
		index = levels.Length - 1;
		scene = Application.loadedLevelName;
		prefsLevel = GamePrefs.Level;
		prefsScore = GamePrefs.Scores[index];
		prefsStars = GamePrefs.Stars[index];
		gifts = Gift.config;
		special = GameSpecial.config;
		timeBubble = TimeBubble.config;
		Game.config.levels = (Game.Config.Level[])levels.Clone();
		Game.config.levels[index] = level;
		FB.TestSignOut();
		Store.SetCharacter(0);
		CurrencyPrefs.EnergyDisabled = false;

		// The scene change destroys every root not kept across loads, the marker too.
		GameObject marker = new GameObject("PlayTests");
		Game.Play(index);
		World.Until(() => marker == null);

		// PowerUpSelect: its objective prototypes are what the cats and the save-me popup show.
		foreach (string name in new[] { "ClearAll", "Time", "Shots", "TimeSurvive", "ShotsSurvive", "CollectPoints", "CollectColors", "CollectHorseshoes" })
			View<ObjectiveView>("/PowerUpSelect/Prototypes/Objectives/" + name, "Conditions");
		View<ConditionView>("/PowerUpSelect/Prototypes/Conditions/ColorCondition", "Icon");
		View<ConditionView>("/PowerUpSelect/Prototypes/Conditions/HorseshoeCondition", "Icon");
		string p = "/PowerUpSelect/PopupPowerUpSelect/";
		Add<tk2dTextMesh>(p + "LabelLevel");
		for (int i = 0; i < 3; i++) Add<tk2dSprite>(p + "Stars/#" + i);
		World.Make(p + "Objectives");
		Buttons(p, "ButtonInfo", "ButtonPlay", "ButtonClose");
		Add<Popup>(p);
		Add<PowerUpSelectUI>("/PowerUpSelect");

		// Social: the end screens show its friends panel.
		Player("/Social/Prototypes/Player");
		string s = "/Social/PopupFacebook/Offset/";
		Add<tk2dClipping>(s + "Connected");
		Add<tk2dUIDragExItem>(s + "Connected/Players");
		Buttons(s, "Connected/ButtonInviteFriends", "NotConnected/ButtonFacebook");
		Add<tk2dTextMesh>(s + "NotConnected/Amount");
		Player(s + "NotConnected/Ме");
		Add<tk2dTextMesh>("/Social/PopupOffer/Amount");
		Buttons("/Social/PopupOffer/", "ButtonNotNow", "ButtonSignIn");
		foreach (string name in new[] { "LabelDevice", "LabelProgressLocal", "LabelProgressRemote" })
			Add<tk2dTextMesh>("/Social/PopupConflict/" + name);
		Buttons("/Social/PopupConflict/", "ButtonKeepLocal", "ButtonKeepRemote");
		Buttons("/Social/", "PopupSuccess/ButtonOK", "PopupFail/ButtonOK");
		foreach (string name in new[] { "PopupFacebook", "PopupOffer", "PopupSuccess", "PopupFail", "PopupConflict" })
			Add<Popup>("/Social/" + name);
		Add<SocialUI>("/Social");

		// Gift: the reveal overlay, with one child per reward type.
		Add<tk2dTextMesh>("/Gift/OverlayGift/Step2/Title");
		Add<tk2dTextMesh>("/Gift/OverlayGift/Step2/Text");
		World.Make("/Gift/OverlayGift/Step1");
		foreach (string name in new[] { "Coins", "Gems", "Energy" })
			World.Make("/Gift/OverlayGift/Step2/Gifts/" + name);
		Add<Gift>("/Gift");

		// Level: background, the platform placeholder and a pathway through its points.
		World.Make("/Level/Background");
		World.Make("/Level/Platform #0").transform.localPosition = new Vector3(0, -3, 0);
		World.Make("/Level/Pathway/#0").transform.position = new Vector3(-4, 0, 0);
		World.Make("/Level/Pathway/#1").transform.position = new Vector3(4, 0, 0);
		Add<Pathway>("/Level/Pathway");
		Add(World.Make("/Level"), "Level");

		// Game prototypes.
		string g = "/Game/Prototypes/";
		for (int i = 0; i < PathwayBubble.names.Length; i++)
		{
			World.Make(g + "Bubbles/#" + i);
			World.Make(g + "Special/#" + i);
		}
		World.Make(g + "Characters/#0/Muzzle");
		World.Make(g + "Characters/#0/Grip");
		Add<Character>(g + "Characters/#0");
		Add<tk2dSprite>(g + "Platform/Next");
		Add<tk2dSprite>(g + "Platform/Nexter");
		Add<Platform>(g + "Platform");
		foreach (string name in new[] { "Score", "Time", "Shots" })
			Add<tk2dTextMesh>(g + "FloatingTexts/" + name).gameObject.AddComponent<FloatingText>();
		Add<tk2dSprite>(g + "Gift");
		for (int i = 0; i < 5; i++) Add<tk2dSprite>(g + "Horseshoes/#" + i);
		foreach (string name in new[] { "Score", "Color", "Horseshoe" })
			View<ConditionView>(g + "Conditions/" + name + "Condition", "Icon");
		foreach (string name in new[] { "Cloud", "Splash", "Star" })
			Add<tk2dSprite>(g + "Particles/" + name).gameObject.AddComponent<Particle>();

		// HUD.
		string h = "/Game/HUD/";
		World.Make(h + "Objective/Board");
		World.Make(h + "Objective/Conditions");
		World.Make(h + "Objective/Wheel/Progress");
		Add<tk2dSprite>(h + "Objective/Wheel/Mode");
		Add<tk2dTextMesh>(h + "Objective/Wheel/Text");
		for (int i = 0; i < 3; i++) Add<tk2dSprite>(h + "Objective/Wheel/Stars/#" + i);
		Add<tk2dTextMesh>(h + "BottomLeft/Chain/Text");
		Buttons(h, "ButtonPause", "ButtonFeedback");
		for (int i = 0; i < 7; i++)
		{
			string slot = h + "PowerUps/#" + i;
			Add<tk2dSprite>(slot + "/Icon");
			Add<tk2dTextMesh>(slot + "/Amount");
			Add<tk2dSprite>(slot + "/Plus");
			Add<tk2dUIProgressBar>(slot + "/Cooldown");
			Add<tk2dUIItem>(slot);
			Add(World.Make(slot), "PowerUpView");
			Add<CooldownView>(slot);
		}

		// Cats and popups.
		foreach (string name in new[] { "Cat", "CatLose", "CatWin" })
		{
			World.Make("/Game/" + name + "/Tooltip/Objectives");
			Add<Popup>("/Game/" + name);
		}
		Buttons("/Game/PopupPause/", "ButtonMenu", "ButtonContinue", "ButtonRestart");
		Buttons("/Game/PopupAreYouSure/", "ButtonYes", "ButtonNo");
		string m = "/Game/PopupSaveMe/";
		Add<tk2dTextMesh>(m + "Caption");
		World.Make(m + "Carved/Objectives");
		Add<tk2dSprite>(m + "Bonus/Icon");
		Add<tk2dTextMesh>(m + "Bonus/Text");
		Add<tk2dSprite>(m + "BuyButtonSave/Icon");
		Add<tk2dTextMesh>(m + "BuyButtonSave/Text");
		World.Make(m + "BuyButtonSave/Loading");
		Add<tk2dUIItem>(m + "BuyButtonSave");
		Add(World.Make(m + "BuyButtonSave"), "BuyButton");
		Buttons(m, "ButtonSaveFree", "ButtonClose");
		string c = "/Game/PopupLevelComplete/Content/";
		Add<tk2dTextMesh>(c + "CurrentLevel");
		for (int i = 0; i < 3; i++) Add<tk2dSprite>(c + "Stars/#" + i);
		Add<tk2dTextMesh>(c + "Rewards/Energy/Amount");
		Add<tk2dTextMesh>(c + "Rewards/Coins/Amount");
		Add<tk2dTextMesh>(c + "Rewards/Score");
		for (int i = 0; i < 5; i++)
		{
			Add<tk2dSprite>(c + "Horseshoes/#" + i);
			Add<tk2dTextMesh>(c + "Horseshoes/#" + i + "/Text");
		}
		Buttons(c, "ButtonMenu", "ButtonStore", "ButtonRestart", "ButtonNext");
		string l = "/Game/PopupLevelLost/Content/";
		Add<tk2dTextMesh>(l + "CurrentLevel");
		Add<tk2dTextMesh>(l + "Rewards/Score");
		Buttons(l, "ButtonStore", "ButtonMenu", "ButtonRestart");
		foreach (string name in new[] { "PopupPause", "PopupAreYouSure", "PopupSaveMe", "PopupLevelComplete", "PopupLevelLost" })
			Add<Popup>("/Game/" + name);

		// The game's behaviours, Game first: the others read its prototypes.
		GameObject game = World.Make("/Game");
		game.AddComponent<Game>();
		game.AddComponent<GameIntro>();
		Add(game, "GamePathways");
		game.AddComponent<GameShoot>();
		game.AddComponent<GameSpecial>();
		game.AddComponent<GameSaveMe>();
		game.AddComponent<GameUI>();
		Add(game, "GameCatUI");
		game.AddComponent<GamePauseUI>();
		game.AddComponent<GameSaveMeUI>();
		game.AddComponent<GameLevelCompleteUI>();
		game.AddComponent<GameLevelLostUI>();
		game.AddComponent<GamePowerUpsUI>();
	}

	/// <summary>Leaves the level for the scene before it, then puts the config and prefs back.</summary>
	public void Dispose()
	{
		if (levels == null) return;
		try
		{
			Application.LoadLevel(scene);
			World.Frames(40);
		}
		finally
		{
			Game.config.levels = levels;
			GamePrefs.Level = prefsLevel;
			GamePrefs.Scores[index] = prefsScore;
			GamePrefs.Stars[index] = prefsStars;
			Gift.config = gifts;
			GameSpecial.config = special;
			TimeBubble.config = timeBubble;
			levels = null;
		}
	}

	static T Add<T>(string path) where T : Component
	{
		return World.Make(path).AddComponent<T>();
	}

	/// <summary>Some scene classes are internal to the game; they are added by name.</summary>
	static void Add(GameObject go, string type)
	{
		typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(typeof(Game).Assembly.GetType(type)).Invoke(go, null);
	}

	static void Buttons(string parent, params string[] names)
	{
		foreach (string name in names) Add<tk2dUIItem>(parent + name);
	}

	/// <summary>An objective or condition view: Text, Complete, Failed and the extra child.</summary>
	static void View<T>(string path, string extra) where T : Component
	{
		Add<tk2dTextMesh>(path + "/Text");
		World.Make(path + "/Complete");
		World.Make(path + "/Failed");
		if (extra == "Icon") Add<tk2dSprite>(path + "/Icon");
		else World.Make(path + "/" + extra);
		Add<T>(path);
	}

	static void Player(string path)
	{
		Add<tk2dSpriteFromTexture>(path + "/AvatarFrame/Avatar").gameObject.AddComponent<AvatarView>();
		foreach (string name in new[] { "Position", "Name", "Score" }) Add<tk2dTextMesh>(path + "/" + name);
		Add<tk2dUIItem>(path + "/ButtonAsk");
		Add<PlayerView>(path);
	}

	static void Click(string path)
	{
		GameObject.Find(path).GetComponent<tk2dUIItem>().SimulateClick();
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	static AnalyticsEvent LastEvent()
	{
		return DalrilinAnalyticsPrefs.List[DalrilinAnalyticsPrefs.List.Count - 1];
	}

	/// <summary>Waits out the opening (cat, intro roll-in) until the wave is fed onto the track.</summary>
	static Pathway Ready()
	{
		World.Until(() => Game.Instance != null && !Game.IsPaused && !GameIntro.Instance.enabled && Pathway.all[0].BubblesRemaining == 0
			&& Pathway.all[0].Bubbles.Count > 0 && Pathway.all[0].Bubbles[0].W >= 0, 15);
		return Pathway.all[0];
	}

	/// <summary>Fires a colour ball at target from one unit above it, as GameShoot fires a loaded one.</summary>
	static GameObject Shoot(int color, PathwayBubble target)
	{
		GameObject ball = Game.Prototypes.Bubbles[color].Clone();
		ball.transform.position = target.transform.position + new Vector3(0, 1, 0);
		ball.AddComponent<ShotBubble>().Velocity = new Vector3(0, -GameShoot.config.velocityInitial, 0);
		ball.AddComponent<MatchingBubble>();
		World.Until(() => ShotBubble.all.Count == 0, 2);
		return ball;
	}
}
