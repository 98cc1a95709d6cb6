using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level and the rules the level rests on. Each test plays a level of its own,
/// put in place of the last configured level, through Game.Play; Build then lays out the Level and
/// Game scenes (and the resident UI scenes they call: PowerUpSelect, Social, Gift) the way the
/// classes look them up. The pathway is a straight track from x -4 to 4 (WMaximum 8). The mouse
/// (screen x/y = world x/y) aims and fires; Shoot fires a ball of a chosen colour from just above its target.
/// </summary>
public class PlayTests : IDisposable
{
	[Fact]
	public void LevelOpensWithTheObjectivesCatThenRollsTheChainIn()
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

		// A tap skips the cat's 3.5 s of tooltip.
		Mouse(0, 0, true);
		Mouse(0, 0, false);
		World.Until(() => !Game.IsPaused, 1);
		Assert.False(cat.IsVisible);
		World.Until(() => !GameIntro.Instance.enabled, 3);
		Assert.True(Pathway.all[0].Bubbles.Last().W >= Pathway.all[0].WMaximum * 0.3f);
	}

	[Fact]
	public void PathwayFeedsTheWaveTouchingAndRollsItForward() // rule: a chain fed and moved
	{
		Build(Level(GameMode.Classic, new[] { 6 }, new[] { 0, 1, 2 }));
		Pathway pathway = Ready();
		Assert.Equal(6, pathway.Bubbles.Count);
		Assert.Equal(6, Game.BubblesRemaining);
		for (int k = 1; k < pathway.Bubbles.Count; k++)
			Assert.Equal(Pathway.config.distance, pathway.Bubbles[k].W - pathway.Bubbles[k - 1].W, 3);
		PathwayBubble front = pathway.Bubbles.Last();
		Assert.Equal(-4 + front.W, front.transform.position.x, 3);

		// One second at config speed x level speed x modifier 1.
		float w = front.W;
		World.Frames(20);
		Assert.Equal(w + Pathway.config.speed, front.W, 2);
	}

	[Fact]
	public void GameShootAimsAndFiresWithTheMouseAndATapOnThePlatformShiftsTheAmmo()
	{
		Build(Level(GameMode.Shots, new[] { 4 }, new[] { 0 }));
		Pathway pathway = Ready();
		// The ammo is loaded from the board; the board turns green, so the red shot matches nothing.
		Assert.Equal("#0", Game.Character.Muzzle.transform.GetChild(0).name);
		Assert.Equal("NextRed", Platform.Current.Next.SpriteName);
		Assert.Equal("NextRed", Platform.Current.Nexter.SpriteName);
		for (int k = 0; k < 4; k++)
			pathway.Bubbles[k].Paint(1);

		// Pressed over the Background, moved, released: the shot flies toward the last point aimed at.
		Vector3 muzzle = Game.Character.Muzzle.transform.position;
		Vector3 target = (pathway.Bubbles[1].transform.position + pathway.Bubbles[2].transform.position) / 2;
		Mouse(3, 2, true);
		Mouse(target.x, target.y, true);
		Mouse(target.x, target.y, false);
		World.Frames(1);
		ShotBubble shot = Assert.Single(ShotBubble.all);
		Assert.Equal((new Vector3(target.x, target.y) - muzzle).normalized * GameShoot.config.velocityInitial, shot.Velocity);
		Assert.Equal(19, Game.ShotsRemaining);

		GameObject ball = shot.gameObject;
		World.Until(() => ShotBubble.all.Count == 0, 2);
		World.Frames(1);
		PathwayBubble bubble = ball.GetComponent<PathwayBubble>();
		Assert.Equal(5, pathway.Bubbles.Count);
		Assert.Same(pathway, bubble.Pathway);
		Assert.Equal(0, bubble.ColorID);
		Assert.Equal(0, Game.Chain);
		Assert.Equal(0, Game.Score);
		for (int k = 1; k < pathway.Bubbles.Count; k++)
			Assert.Equal(Pathway.config.distance, pathway.Bubbles[k].W - pathway.Bubbles[k - 1].W, 3);

		// The reload, 0.2 s after firing while the shot still flew, drew green; a tap on the platform
		// shifts the queue red, red, green to red, green, red without a shot.
		Assert.Equal("NextGreen", Platform.Current.Nexter.SpriteName);
		Mouse(0, -3, true);
		Mouse(0, -3, false);
		Assert.Equal("NextGreen", Platform.Current.Next.SpriteName);
		Assert.Equal("NextRed", Platform.Current.Nexter.SpriteName);
		Assert.Empty(ShotBubble.all);
		Assert.Equal(19, Game.ShotsRemaining);
	}

	[Fact]
	public void AShotsLevelIsJudgedOnceItsLastShotHasSettled() // rule: a Shots level judged after its last shot
	{
		Game.Config.Level level = Level(GameMode.Shots, new[] { 4 }, new[] { 0 });
		level.shots = 1;
		Build(level);
		Ready();
		// The last shot misses; with bubbles left and no conditions the level is lost, after 25 quiet frames.
		Mouse(3, 2, true);
		Mouse(3, 2, false);
		Assert.Equal(0, Game.ShotsRemaining);
		World.Frames(1);
		World.Until(() => ShotBubble.all.Count == 0, 2);
		World.Frames(20);
		Assert.False(Game.IsPaused);
		World.Until(() => GameSaveMeUI.Popup.IsVisible, 4);
		Assert.Equal(DalrilinLocale.Get("Game:SaveMe:Shots"), Text("/Game/PopupSaveMe/Caption"));
	}

	[Fact]
	public void AMatchClearsItsRunAndAPulledBackPartCombosIntoAHorseshoe() // Rule: a run cleared and scored
	{
		Game.Config.Level level = Level(GameMode.Classic, new[] { 5, 5 }, new[] { 0 });
		level.scores = new[] { 50, 100, 200 };
		Build(level);
		Pathway pathway = Ready();
		// Back to front: red red green green red.
		pathway.Bubbles[2].Paint(1);
		pathway.Bubbles[3].Paint(1);

		Shoot(1, pathway.Bubbles[2]);
		// The greens clear: 3 x scorePerBubble; the front red is pulled back to the reds.
		Assert.Equal(3 * Game.config.scorePerBubble, Game.Score);
		Assert.Equal(1, Game.Combo);
		Assert.Equal(3, pathway.Bubbles.Count);
		Assert.True(pathway.IsPulling);

		// It joins them: a second match in the combo, scoring scorePerCombo more; the combo ends.
		World.Until(() => Game.Combo == 0, 2);
		Assert.Equal(6 * Game.config.scorePerBubble + Game.config.scorePerCombo, Game.Score);
		Assert.Equal(2, Game.Stars);
		Assert.Equal(1, Game.Chain);
		Assert.Equal(3, Game.Matched[0]);
		Assert.Equal(3, Game.Matched[1]);
		Assert.Equal(new[] { 0, 1, 0, 0, 0 }, Game.Horseshoes.ToArray());
	}

	[Fact]
	public void AClearedBoardEndsTheWaveAndTheLastIsWonByItsConditions() // Rule: a wave ended, a level won by its conditions
	{
		Build(Level(GameMode.Classic, new[] { 2, 3 }, new[] { 0 },
			new ScoreCondition { amount = 70 }, new ColorCondition { color = 0, amount = 7 }, new HorseshoeCondition { horseshoe = 0, amount = 2 }));
		Pathway pathway = Ready();
		Shoot(0, pathway.Bubbles[0]);
		World.Until(() => Game.CurrentWave == 1, 1);
		Assert.True(GameIntro.Instance.enabled);
		Assert.False(Game.IsPaused);

		// Second wave: 3 and the shot; now 70 points, 7 red and two single-match horseshoes.
		pathway = Ready();
		Assert.Equal(3, pathway.Bubbles.Count);
		Shoot(0, pathway.Bubbles[0]);
		Popup catWin = World.Make("/Game/CatWin").GetComponent<Popup>();
		World.Until(() => catWin.IsVisible, 1);
		Assert.True(Game.IsPaused);
		World.Until(() => GameLevelCompleteUI.Popup.IsVisible, 6);
	}

	[Fact]
	public void ATimeLevelComboAddsATimeBubbleThatGivesTime()
	{
		World.Start();
		TimeBubble.config = new TimeBubble.Config { requiredCombo = 1, time = 10 };
		Build(Level(GameMode.Time, new[] { 5, 5 }, new[] { 0 }));
		Pathway pathway = Ready();
		pathway.Bubbles[3].Paint(1);
		pathway.Bubbles[4].Paint(1);

		// The reds clear: the combo reaches 1 and one of the greens left becomes a time bubble.
		Shoot(0, pathway.Bubbles[1]);
		Assert.Equal(2, pathway.Bubbles.Count);
		PathwayBubble time = pathway.Bubbles.Find(b => b.GetComponent<TimeBubble>() != null);
		Assert.NotNull(time.GetComponent<SpecialBubble>());
		Assert.Equal(1, time.ColorID);

		float remaining = Game.TimeRemaining;
		Shoot(1, time);
		Assert.True(Game.TimeRemaining > remaining + 9);
	}

	[Fact]
	public void ACastPowerUpUsesStockStartsItsCooldownAndSlowsTheChain()
	{
		World.Start();
		StorePrefs.IsPowerUpUnlocked[5] = true;
		StorePrefs.PowerUpAmount[5] = 2;
		StorePrefs.PowerUpRank[5] = 0;
		Build(Level(GameMode.Classic, new[] { 4 }, new[] { 0 }));
		Pathway pathway = Ready();
		string slot = "/Game/HUD/PowerUps/#5";
		Assert.Equal("PowerUpSlow", GameObject.Find(slot + "/Icon").GetComponent<tk2dSprite>().SpriteName);

		Click(slot);
		Assert.Equal(1, StorePrefs.PowerUpAmount[5]);
		Assert.Equal("1", Text(slot + "/Amount"));
		Assert.Equal("PowerUpUsed", LastEvent().name);
		Assert.Equal(1f, GameObject.Find(slot + "/Cooldown").GetComponent<tk2dUIProgressBar>().Value);

		// Slow down: half speed for 10 s; a cast while cooling down does nothing.
		World.Frames(1);
		float w = pathway.Bubbles[0].W;
		World.Frames(20);
		Assert.Equal(w + Pathway.config.speed / 2, pathway.Bubbles[0].W, 2);
		Click(slot);
		Assert.Equal(1, StorePrefs.PowerUpAmount[5]);
	}

	[Fact]
	public void TheHudShowsTimeConditionsStarsAndChain()
	{
		Game.Config.Level level = Level(GameMode.Time, new[] { 2, 2 }, new[] { 0 }, new ScoreCondition { amount = 1000 });
		level.time = 75;
		Build(level);
		World.Frames(1);
		string h = "/Game/HUD/Objective/";
		Assert.Equal("01:15", Text(h + "Wheel/Text"));
		Assert.Equal("ModeTime", GameObject.Find(h + "Wheel/Mode").GetComponent<tk2dSprite>().SpriteName);
		Assert.Equal("0/1000", Text(h + "Conditions/ScoreCondition/Text"));
		Assert.Null(GameObject.Find(h + "Wheel/Stars/#0"));

		Pathway pathway = Ready();
		Shoot(0, pathway.Bubbles[0]);
		Assert.Equal("30/1000", Text(h + "Conditions/ScoreCondition/Text"));
		Assert.NotNull(GameObject.Find(h + "Wheel/Stars/#0"));
		Assert.Equal("1", Text("/Game/HUD/BottomLeft/Chain/Text"));
	}

	[Fact]
	public void PauseContinueAndLeaveTheLevel()
	{
		Build(Level(GameMode.Classic, new[] { 4 }, new[] { 0 }));
		Ready();
		Click("/Game/HUD/ButtonPause");
		Assert.True(Game.IsPaused);
		Assert.True(GamePauseUI.Popup.IsVisible);
		World.Frames(12);
		Click("/Game/PopupPause/ButtonContinue");
		Assert.False(Game.IsPaused);
		World.Until(() => !GamePauseUI.Popup.IsMoving, 1);
		Assert.False(GamePauseUI.Popup.gameObject.activeSelf);

		Click("/Game/HUD/ButtonPause");
		World.Frames(12);
		Click("/Game/PopupPause/ButtonMenu");
		Assert.True(GamePauseUI.PopupAreYouSure.IsVisible);
		World.Frames(12);
		// Leaving is logged as LevelLeave, not as a win.
		Click("/Game/PopupAreYouSure/ButtonYes");
		AnalyticsEvent leave = LastEvent();
		Assert.Equal("LevelLeave", leave.name);
		Assert.Equal(index + "", leave.arguments["level"]);
		World.Until(() => Application.loadedLevelName == "LevelSelect", 2);
	}

	[Fact]
	public void OutOfTimeTheSaveMeOfferGivesBonusTime() // Rule: the clock judges only a level in play
	{
		Game.Config.Level level = Level(GameMode.Time, new[] { 4 }, new[] { 0 }, new ScoreCondition { amount = 1000 });
		level.time = 2;
		level.saveMe.bonusTime = 5;
		Build(level);
		World.Until(() => GameSaveMeUI.Popup.IsVisible, 12);
		Assert.True(Game.IsPaused);
		Assert.Equal(DalrilinLocale.Get("Game:SaveMe:Time"), Text("/Game/PopupSaveMe/Caption"));
		Assert.Equal("+5", Text("/Game/PopupSaveMe/Bonus/Text"));
		World.Frames(12);

		Click("/Game/PopupSaveMe/ButtonSaveFree");
		Assert.Equal("SaveUsed", LastEvent().name);
		Assert.Equal("1", LastEvent().arguments["reason"]);
		World.Until(() => !Game.IsPaused, 3);
		Assert.True(Game.TimeRemaining > 4);
		// The offer stays away while the bonus runs; when it runs out, the level is judged again.
		World.Until(() => Game.IsPaused || GameSaveMeUI.Popup.IsVisible, 6);
		Assert.True(Game.TimeRemaining <= 0);
		World.Until(() => GameSaveMeUI.Popup.IsVisible, 4);
	}

	[Fact]
	public void AnOverflowSaveMePushesTheChainBackPastAnEmptyTrack() // The push-back save
	{
		Build(Level(GameMode.Classic, new[] { 1 }, new[] { 0 }));
		Pathway pathway = Ready();
		// A second track, whose chain is cleared.
		World.Make("/Level/Pathway2/#0").transform.position = new Vector3(-4, 2, 0);
		World.Make("/Level/Pathway2/#1").transform.position = new Vector3(4, 2, 0);
		Pathway empty = Add<Pathway>("/Level/Pathway2");
		World.Until(() => empty.Bubbles.Count == 1 && empty.BubblesRemaining == 0);
		PathwayBubble cleared = empty.Bubbles[0];
		empty.Remove(cleared);
		UnityEngine.Object.Destroy(cleared.gameObject);

		World.Until(() => GameSaveMeUI.Popup.IsVisible, 30);
		World.Frames(12);
		Click("/Game/PopupSaveMe/ButtonSaveFree");
		Assert.Equal("0", LastEvent().arguments["reason"]);
		World.Until(() => !Game.IsPaused, 5);
		Assert.True(pathway.Bubbles[0].W < pathway.WMaximum - 2);
	}

	[Fact]
	public void AOneStarWinSavesProgressAndPaysCoinsAndEnergy()
	{
		Build(Level(GameMode.Classic, new[] { 2 }, new[] { 0 }));
		GamePrefs.Level = index;
		GamePrefs.Scores[index] = 0;
		GamePrefs.Stars[index] = 0;
		Currency.Energy = 1;
		int coins = Currency.Coins;
		Pathway pathway = Ready();
		Shoot(0, pathway.Bubbles[0]);
		World.Until(() => GameLevelCompleteUI.Popup.IsVisible, 6);

		Assert.Equal(index + 1, GamePrefs.Level);
		Assert.Equal(30, GamePrefs.Scores[index]);
		Assert.Equal(1, GamePrefs.Stars[index]);
		// The first star's coins and the single-match horseshoe's.
		Assert.Equal(coins + (Game.config.levels[index].rewardCoins[0] + Game.config.coinsPerHorseshoe[0]) * Currency.CoinModifier, Currency.Coins);
		Assert.Equal(2, Currency.Energy);
		string c = "/Game/PopupLevelComplete/Content/";
		World.Until(() => Text(c + "Rewards/Energy/Amount") == "+1", 3);
		Assert.Equal(string.Format(DalrilinLocale.Get("Game:Level"), index + 1), Text(c + "CurrentLevel"));

		Click(c + "ButtonNext");
		World.Until(() => Application.loadedLevelName == "LevelSelect", 2);
	}

	[Fact]
	public void AFailedConditionLosesAndTheDeclinedSaveShowsTheLostScreen() // Rule: a level lost by its conditions
	{
		Build(Level(GameMode.Classic, new[] { 2 }, new[] { 0 }, new ScoreCondition { amount = 30 }, new HorseshoeCondition { horseshoe = 1, amount = 1 }));
		Pathway pathway = Ready();
		Shoot(0, pathway.Bubbles[0]);
		World.Until(() => GameSaveMeUI.Popup.IsVisible, 4);
		World.Frames(12);
		Click("/Game/PopupSaveMe/ButtonClose");
		World.Until(() => GameLevelLostUI.Popup.IsVisible, 6);
		Assert.True(Game.IsPaused);
		Assert.Equal("30", Text("/Game/PopupLevelLost/Content/Rewards/Score"));
		Assert.Equal("LevelLost", LastEvent().name);

		// Restart: one energy, the level again.
		Currency.Energy = 2;
		World.Frames(12);
		Click("/Game/PopupLevelLost/Content/ButtonRestart");
		Assert.Equal(1, Currency.Energy);
		World.Until(() => GameObject.Find("/Game") == null, 2);
	}

	[Fact]
	public void AClearedGiftBubbleIsRevealedAndPaidBeforeTheLevelCompletePopup() // Also the gift bubble
	{
		World.Start();
		Gift.config = new Gift.Config { gifts = new[] { new Gift.Config.Gift { type = "Gems", chance = 1, amount = 3 } } };
		GameSpecial.config = new GameSpecial.Config { timeGift = 0.5f, timePowerUp = 1000 };
		Game.Config.Level level = Level(GameMode.Classic, new[] { 2 }, new[] { 0 });
		level.chancesGift = new float[] { 100 };
		Build(level);
		Pathway pathway = Ready();
		World.Until(() => PathwayBubble.all.Exists(b => b.GetComponent<GiftBubble>() != null), 2);
		level.chancesGift[0] = 0;
		int gems = Currency.Gems;
		Shoot(0, pathway.Bubbles[0]);
		Assert.Equal(1, Gift.Count);

		// After the win cat the overlay shows the gift; two taps (Back here) take it.
		World.Until(() => GameObject.Find("/Gift/OverlayGift") != null, 6);
		Assert.False(GameLevelCompleteUI.Popup.IsVisible);
		World.Until(() => { Input.PressKey(KeyCode.Escape); return GameLevelCompleteUI.Popup.IsVisible; }, 6);
		Assert.Equal(gems + 3, Currency.Gems);
		Assert.Equal(0, Gift.Count);
	}

	Game.Config.Level[] levels;
	int index, prefsLevel, prefsScore, prefsStars;
	string scene;
	Gift.Config gifts;
	GameSpecial.Config special;
	TimeBubble.Config timeBubble;

	/// <summary>Keeps the configs a test may replace before it builds its level.</summary>
	public PlayTests()
	{
		World.Start();
		gifts = Gift.config;
		special = GameSpecial.config;
		timeBubble = TimeBubble.config;
	}

	/// <summary>Level 0 of the config with the test's waves (bubbles per wave), colours and conditions; no random specials.</summary>
	static Game.Config.Level Level(GameMode mode, int[] bubbles, int[] colors, params ICondition[] conditions)
	{
		World.Start();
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
		levels = Game.config.levels;
		index = levels.Length - 1;
		scene = Application.loadedLevelName;
		prefsLevel = GamePrefs.Level;
		prefsScore = GamePrefs.Scores[index];
		prefsStars = GamePrefs.Stars[index];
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

		// Level: background (behind the platforms, over the play area), the platform placeholder and a
		// pathway through its points. Tapped objects have a BoxCollider.
		GameObject background = World.Make("/Level/Background");
		background.transform.localPosition = new Vector3(0, 0, 1);
		background.transform.localScale = new Vector3(12.8f, 8, 1);
		background.AddComponent<BoxCollider>();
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
		Add<Platform>(g + "Platform").gameObject.AddComponent<BoxCollider>();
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
			Input.SetMouse(Vector3.zero, false);
			Application.LoadLevel(scene);
			World.Frames(40);
			// A scene change the test started may have landed meanwhile.
			if (Application.loadedLevelName != scene)
			{
				Application.LoadLevel(scene);
				World.Frames(1);
			}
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

	/// <summary>Puts the mouse at (x, y) with button 0 held or not, and steps the frame it takes effect.</summary>
	static void Mouse(float x, float y, bool held)
	{
		Input.SetMouse(new Vector3(x, y), held);
		World.Frames(1);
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
