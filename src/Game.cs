/*
 * Runs one level of a bubble-pathway game as a scene singleton. Static properties front the
 * instance fields, so any code can read and change score, combo, chain, time, shots and bubble
 * counts, and most setters raise a matching event only when the value changes. Awake gathers
 * prototypes from the scene and places the platforms and character. Update counts time down,
 * watches pathways, shots and waves, and calls FinishWithConditions, which routes to Complete or
 * Lose. Both of those pause and start coroutines that show the result, record stats and raise
 * OnLevelComplete or OnLevelLost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Game : SingletonBehaviour<Game> {
	/// <summary>
	/// Per-level tuning, indexed everywhere by CurrentLevel.
	/// </summary>
	public class Config {
		public struct Level {
			public int id;
			public GameMode mode;
			/// <summary>
			/// Nonzero makes the level timed: Awake sets TimeRemaining from it, Update counts it
			/// down, and reaching zero finishes the level.
			/// </summary>
			public float time;
			/// <summary>
			/// Only loaded into ShotsRemaining when time is 0; nonzero makes Update finish the
			/// level once shots run out and the board settles.
			/// </summary>
			public int shots;
			public ICondition[] conditions;
			public int waves;
			public int[] bubbles;
			/// <summary>
			/// Its length is the level's wave count, as read by CurrentWave and HasMoreWaves.
			/// </summary>
			public float[] chancesSame;
			public float[] chancesGift;
			public float[] chancesPowerUp;
			/// <summary>
			/// The first three entries are star thresholds that Score must strictly exceed, so the
			/// array needs at least three entries.
			/// </summary>
			public int[] scores;
			public int[] rewardCoins;
			public float speed;
			public float wInitialPercent;
			public int[] colors;
			
			public struct SaveMe {
				public int price;
				public CurrencyType priceType;
				public float bonusW;
				public float bonusTime;
				public int bonusShots;
				public int bonusBubbles;
			}
			public SaveMe saveMe;
		}
		public int scorePerBubble;
		public int scorePerCombo;
		public int[] coinsPerHorseshoe;
		public Level[] levels;
	}
	public static Config config = new Config();
	
	public static AudioSource Music { get; private set; }
	/// <summary>
	/// Each event starts with an empty handler, so it can be raised without subscribers and without
	/// a null check.
	/// </summary>
	public static event Callback OnPause = () => {};
	public static event Callback OnResume = () => {};
	public static event Callback OnLevelComplete = () => {};
	public static event Callback OnLevelLost = () => {};
	public static event Callback OnComboChanged = () => {};
	public static event Callback OnChainChanged = () => {};
	public static event Callback OnScoreChanged = () => {};
	public static event Callback OnStarsChanged = () => {};
	public static event Callback OnTimeRemainingChanged = () => {};
	public static event Callback OnShotsRemainingChanged = () => {};
	public static event Callback OnBubblesRemainingChanged = () => {};
	public static event Callback OnNextWave = () => {};
	
	/// <summary>
	/// Static, so the value set by Play before the scene transition is still there when the new
	/// level's Awake reads it.
	/// </summary>
	public static int CurrentLevel { get; private set; }
	/// <summary>
	/// Update can push the raw counter one past the last wave, so the getter clamps it for use as
	/// an index. For example, with 3 waves and currentWave 3, it returns 2.
	/// </summary>
	public static int CurrentWave {
		get {
			var returnValue = Instance.currentWave;
			var chancesSameLength = config.levels[CurrentLevel].chancesSame.Length;
			if(returnValue >= chancesSameLength)
				returnValue = chancesSameLength - 1;
			return returnValue;
		}
		private set { Instance.currentWave = value; }
	}
	/// <summary>
	/// Uses the raw counter, so it turns false once the counter passes the last wave.
	/// </summary>
	public static bool HasMoreWaves { get { return Instance.currentWave < config.levels[CurrentLevel].chancesSame.Length; } }
	/// <summary>
	/// Disabling the component stops Update, so pausing freezes the countdown and all end checks.
	/// The early return makes each event fire once per real change.
	/// </summary>
	public static bool IsPaused {
		get { return Instance.isPaused; }
		set {
			if(value == Instance.isPaused)
				return;
			Instance.isPaused = value;
			if(Instance.isPaused) {
				Instance.enabled = false;
				OnPause();
			}
			else {
				Instance.enabled = true;
				OnResume();
			}
		}
	}
	/// <summary>
	/// Stars are recomputed on every change. For example, with scores {100, 200, 300}, a Score of
	/// 250 gives 2 stars and exactly 200 gives 1. OnStarsChanged fires before OnScoreChanged.
	/// </summary>
	public static int Score {
		get { return Instance.score; }
		set {
			if(Instance.score == value)
				return;
			Instance.score = value;
			
			var stars = 0;
			for(var i = 0; i < 3; i++) {
				if(Instance.score > config.levels[CurrentLevel].scores[i])
					stars++;
			}
			if(Instance.stars != stars) {
				Instance.stars = stars;
				OnStarsChanged();
			}
			
			OnScoreChanged();
		}
	}
	public static GameObject Background { get; private set; }
	public static Character Character { get; private set; }
	/// <summary>
	/// When a combo resets to 0, a horseshoe is awarded by the length of the combo that ended. The
	/// index is min(combo, 5) - 1, so a combo of 2 gives index 1 and a combo of 7 gives index 4.
	/// Prototypes.Horseshoes and Voice.voices use the same index, so they must hold at least five
	/// entries.
	/// </summary>
	public static int Combo {
		get { return Instance.combo; }
		set {
			if(Instance.combo == value)
				return;
			
			if(value == 0) {
				// Horseshoe
				var i = Math.Min(Instance.combo, Instance.horseshoes.Count) - 1;
				Instance.horseshoes[i]++;
				
				var horseshoeAnim = (tk2dSprite)Instantiate(Prototypes.Horseshoes[i], LastComboPosition + new Vector3(0, 0, -3), Quaternion.identity);
				GameFX.Special(horseshoeAnim, i);
				DalrilinAudio.Play(Voice.voices[i]);
			}
			
			Instance.combo = value;
			OnComboChanged();
			
			Achievements.MadeCombo(Instance.combo);
			Stats.Combo(Instance.combo);
		}
	}
	/// <summary>
	/// Where the horseshoe spawns when a combo ends. Callers set it before resetting Combo.
	/// </summary>
	public static Vector3 LastComboPosition { get; set; }
	public static int Chain {
		get {
			return Instance.chain;
		}
		set {
			if(Instance.chain == value)
				return;
			Instance.chain = value;
			OnChainChanged();
			
			Achievements.MadeChain(Instance.chain);
			Stats.Chain(Instance.chain);
		}
	}
	public static int Stars { get { return Instance.stars; } }
	/// <summary>
	/// One counter per bubble prototype, sized in Awake.
	/// </summary>
	public static List<int> Matched { get { return Instance.matched; } }
	/// <summary>
	/// Five counters, one per horseshoe tier awarded in the Combo setter.
	/// </summary>
	public static List<int> Horseshoes { get { return Instance.horseshoes; } }
	public static float TimeRemaining {
		get { return Instance.time; }
		set {
			if(Instance.time == value)
				return;
			Instance.time = value;
			OnTimeRemainingChanged();
			
			// Only timed levels in play end on the clock; a level with time 0 can never finish here
			// even if the value goes negative, nor a paused one whose save-me counts the time up.
			if(config.levels[CurrentLevel].time != 0 && !IsPaused && Instance.time <= 0)
				Instance.FinishWithConditions();
		}
	}
	public static int ShotsRemaining {
		get { return Instance.shots; }
		set {
			if(Instance.shots == value)
				return;
			Instance.shots = value;
			OnShotsRemainingChanged();
		}
	}
	/// <summary>
	/// Sums the cached pathway-bubble count, each pathway's own remaining bubbles and the
	/// additional count. The cached part is refreshed only in Update, so it can lag by one frame.
	/// </summary>
	public static int BubblesRemaining {
		get {
			var returnValue = Instance.bubbles;
			for(var i = 0; i < Pathway.all.Count; i++)
				returnValue += Pathway.all[i].BubblesRemaining;
			returnValue += Instance.bubblesAdditional;
			
			return returnValue;
		}
	}
	/// <summary>
	/// Plain counter with no change event. It only feeds BubblesRemaining.
	/// </summary>
	public static int BubblesAdditional {
		get { return Instance.bubblesAdditional; }
		set { Instance.bubblesAdditional = value; }
	}
	
	
	/// <summary>
	/// CurrentLevel is set before the transition so the new scene reads it. Level 3, for example,
	/// loads the scene "Level3".
	/// </summary>
	public static void Play(int level) {
		DalrilinAnalytics.Log("Play", new Dictionary<string, string>() {
			{ "level", level + "" },
			{ "characterID", Store.GetCharacter() + "" }
		});
		
		CurrentLevel = level;
		Main.Transition("Level" + level);
	}
	
	/// <summary>
	/// Rebuilds the objective rows under parent for any level. With withStatus, each row is marked
	/// Complete or Failed from the current game state. Destroy is deferred until the end of the
	/// frame, so indexing children while destroying them still visits every old child.
	/// </summary>
	public static void GenerateObjectiveViews(Transform parent, int level, bool withStatus) {
		var levelConfig = config.levels[level];
		var objectiveViews = new List<ObjectiveView>();
		ObjectiveView objectiveView = null;
		
		for(var i = 0; i < parent.childCount; i++)
			Destroy(parent.GetChild(i).gameObject);
		
		if(levelConfig.mode == GameMode.Classic) {
			objectiveView = PowerUpSelectUI.Prototypes.Objectives.ClearAll.Clone().GetComponent<ObjectiveView>();
			objectiveView.Text = DalrilinLocale.Get("Objectives:ClearAll");
			if(withStatus)
				objectiveView.Status = BubblesRemaining <= 0 ? Status.Complete : Status.Failed;
		}
		else if(levelConfig.mode == GameMode.Time) {
			// Time mode with no conditions means surviving, which counts as complete once the
			// clock reaches zero. With conditions, the time row carries no status.
			if(levelConfig.conditions.Length == 0) {
				objectiveView = PowerUpSelectUI.Prototypes.Objectives.TimeSurvive.Clone().GetComponent<ObjectiveView>();
				objectiveView.Text = string.Format(DalrilinLocale.Get("Objectives:TimeSurvive"), levelConfig.time);
				if(withStatus)
					objectiveView.Status = TimeRemaining <= 0 ? Status.Complete : Status.Failed;
			}
			else {
				objectiveView = PowerUpSelectUI.Prototypes.Objectives.Time.Clone().GetComponent<ObjectiveView>();
				objectiveView.Text = string.Format(DalrilinLocale.Get("Objectives:Time"), levelConfig.time);
			}
		}
		else if(levelConfig.mode == GameMode.Shots) {
			if(levelConfig.conditions.Length == 0) {
				objectiveView = PowerUpSelectUI.Prototypes.Objectives.ShotsSurvive.Clone().GetComponent<ObjectiveView>();
				objectiveView.Text = string.Format(DalrilinLocale.Get("Objectives:ShotsSurvive"), levelConfig.shots);
			}
			else {
				objectiveView = PowerUpSelectUI.Prototypes.Objectives.Shots.Clone().GetComponent<ObjectiveView>();
				objectiveView.Text = string.Format(DalrilinLocale.Get("Objectives:Shots"), levelConfig.shots);
			}
		}
		if(objectiveView != null)
			objectiveViews.Add(objectiveView);
		// A Shots level without conditions also needs the board cleared, which mirrors the check
		// in FinishWithConditions.
		if(levelConfig.mode == GameMode.Shots && levelConfig.conditions.Length == 0) {
			objectiveView = PowerUpSelectUI.Prototypes.Objectives.ClearAll.Clone().GetComponent<ObjectiveView>();
			objectiveView.Text = string.Format(DalrilinLocale.Get("Objectives:ClearAll"), levelConfig.shots);
			if(withStatus)
				objectiveView.Status = BubblesRemaining <= 0 ? Status.Complete : Status.Failed;
			objectiveViews.Add(objectiveView);
		}
		
		var scoreConditions = new List<ScoreCondition>();
		var colorConditions = new List<ColorCondition>();
		var horseshoeConditions = new List<HorseshoeCondition>();
		
		// Conditions are grouped by type. Any other ICondition type is judged in
		// FinishWithConditions but gets no row here.
		for(var i = 0; i < levelConfig.conditions.Length; i++) {
			if(levelConfig.conditions[i] is ScoreCondition)
				scoreConditions.Add((ScoreCondition)levelConfig.conditions[i]);
			else if(levelConfig.conditions[i] is ColorCondition)
				colorConditions.Add((ColorCondition)levelConfig.conditions[i]);
			else if(levelConfig.conditions[i] is HorseshoeCondition)
				horseshoeConditions.Add((HorseshoeCondition)levelConfig.conditions[i]);
		}
		for(var i = 0; i < scoreConditions.Count; i++) {
			objectiveView = PowerUpSelectUI.Prototypes.Objectives.CollectPoints.Clone().GetComponent<ObjectiveView>();
			objectiveView.Text = string.Format(DalrilinLocale.Get("Objectives:CollectPoints"), scoreConditions[i].amount);
			if(withStatus)
				objectiveView.Status = Score >= scoreConditions[i].amount ? Status.Complete : Status.Failed;
			objectiveViews.Add(objectiveView);
		}
		// All color conditions share one row, each laid out to the right of the previous one. For
		// example, offsets 1 and 2 place the views at x 0 and 1.5. The row fails if any single
		// condition fails.
		if(colorConditions.Count != 0) {
			objectiveView = PowerUpSelectUI.Prototypes.Objectives.CollectColors.Clone().GetComponent<ObjectiveView>();
			objectiveViews.Add(objectiveView);
			
			var conditionOffset = 0F;
			var hasFailed = false;
			for(var i = 0; i < colorConditions.Count; i++) {
				var conditionView = PowerUpSelectUI.Prototypes.Conditions.Color.Clone().GetComponent<ConditionView>();
				// The condition's color indexes PathwayBubble.names to build the icon name.
				conditionView.Icon = "Icon" + PathwayBubble.names[colorConditions[i].color];
				conditionView.Text = colorConditions[i].amount + "";
				if(withStatus) {
					conditionView.Status = colorConditions[i].IsComplete ? Status.Complete : Status.Failed;
					if(conditionView.Status == Status.Failed)
						hasFailed = true;
				}
				conditionView.transform.parent = objectiveView.transform.FindChild("Conditions");
				conditionView.transform.localPosition = new Vector3(conditionOffset, 0);
				
				conditionOffset += colorConditions[i].Offset * 1.5F;
			}
			if(withStatus)
				objectiveView.Status = hasFailed ? Status.Failed : Status.Complete;
		}
		// Same layout as the color row, with the icon named by horseshoe tier.
		if(horseshoeConditions.Count != 0) {
			objectiveView = PowerUpSelectUI.Prototypes.Objectives.CollectHorseshoes.Clone().GetComponent<ObjectiveView>();
			objectiveViews.Add(objectiveView);
			
			var conditionOffset = 0F;
			var hasFailed = false;
			for(var i = 0; i < horseshoeConditions.Count; i++) {
				var conditionView = PowerUpSelectUI.Prototypes.Conditions.Horseshoe.Clone().GetComponent<ConditionView>();
				conditionView.Icon = "Horseshoe" + horseshoeConditions[i].horseshoe;
				conditionView.Text = horseshoeConditions[i].amount + "";
				if(withStatus) {
					conditionView.Status = horseshoeConditions[i].IsComplete ? Status.Complete : Status.Failed;
					if(conditionView.Status == Status.Failed)
						hasFailed = true;
				}
				conditionView.transform.parent = objectiveView.transform.FindChild("Conditions");
				conditionView.transform.localPosition = new Vector3(conditionOffset, 0);
				
				conditionOffset += horseshoeConditions[i].Offset * 1.5F;
			}
			if(withStatus)
				objectiveView.Status = hasFailed ? Status.Failed : Status.Complete;
		}
		
		// Rows stack downward 0.7 units apart, so the third row sits at y -1.4.
		for(var i = 0; i < objectiveViews.Count; i++) {
			objectiveViews[i].transform.parent = parent;
			objectiveViews[i].transform.localPosition = new Vector3(0, i * -0.7F, 0);
		}
	}
	
	
	/// <summary>
	/// Scene templates gathered by AwakePrototypes and cloned at runtime.
	/// </summary>
	public static class Prototypes {
		public static List<GameObject> Bubbles;
		public static List<GameObject> Specials;
		
		public static List<GameObject> Characters;
		public static GameObject Platform;
		
		public static tk2dSprite Gift;
		public static List<tk2dSprite> Horseshoes;
		
		public static GameObject Waterhose;
		
		public static class Conditions {
			public static GameObject Score;
			public static GameObject Color;
			public static GameObject Horseshoe;
		}
		public static class FloatingTexts {
			public static FloatingText Score;
			public static FloatingText Time;
			public static FloatingText Shots;
		}
		public static class PowerUpBubbles {
			public static GameObject ColorPowder;
			public static GameObject PaintBucket;
			public static GameObject Rainbow;
			public static GameObject ColorWipe;
		}
		public static class Particles {
			public static Particle Cloud;
			public static GameObject PaintSplash;
			public static GameObject Sparkle;
			public static Particle Splash;
			public static Particle Star;
			public static GameObject Water;
			public static GameObject Rainbow;
			public static GameObject RainbowJump;
		}
	}
	
	
	private bool isPaused;
	private int currentWave;
	
	private int score;
	
	private int combo;
	private int chain;
	private int stars;
	private List<int> matched = new List<int>();
	private List<int> horseshoes = new List<int>();
	
	private GameObject platform;
	
	private float time;
	/// <summary>
	/// The last whole second that ticked, so TickTock plays once per second below 10.
	/// </summary>
	private int timeRemainingLast;
	private int shots;
	private int bubbles;
	/// <summary>
	/// Counts consecutive frames with no shots left, nothing in flight and no pathway pulling. At
	/// 25 the level is judged.
	/// </summary>
	private int waitForNoShots;
	/// <summary>
	/// Grows only in Update, so paused time is excluded.
	/// </summary>
	private float timePlayed;
	
	private int bubblesAdditional;
	
	/// <summary>
	/// AwakePrototypes must run first, because matched is sized from Prototypes.Bubbles and the
	/// character is cloned from Prototypes.Characters.
	/// </summary>
	private void Awake() {
		AwakePrototypes();
		
		for(var i = 0; i < Prototypes.Bubbles.Count; i++)
			matched.Add(0);
		for(var i = 0; i < 5; i++)
			horseshoes.Add(0);
		
		Background = GameObject.Find("/Level/Background");
		
		Character = Prototypes.Characters[Store.GetCharacter()].Clone().GetComponent<Character>();
		var index = 0;
		// Placeholders named "Platform #0", "#1" and so on are replaced by clones with the same
		// local transform, stopping at the first missing index. The character is parented to
		// platform 0.
		while(true) {
			var platform = GameObject.Find("/Level/Platform #" + index);
			if(platform == null)
				break;
			
			var platformNew = Prototypes.Platform.Clone();
				platformNew.transform.localPosition = platform.transform.localPosition;
				platformNew.transform.localRotation = platform.transform.localRotation;
				platformNew.transform.localScale = platform.transform.localScale;
			Destroy(platform);
			
			if(index == 0) {
				Character.transform.parent = platformNew.transform;
				Character.transform.localPosition = new Vector3(0, 0, 0);
			}
			index++;
		}
		
		// Time takes precedence, so shots are loaded only when time is 0.
		if(config.levels[CurrentLevel].time != 0)
			TimeRemaining = config.levels[CurrentLevel].time;
		else if(config.levels[CurrentLevel].shots != 0)
			ShotsRemaining = config.levels[CurrentLevel].shots;
		
		waitForNoShots = 0;
		timePlayed = 0;
	}
	
	/// <summary>
	/// The game starts paused until CoroutineStart's intro finishes.
	/// </summary>
	private void Start() {
		Destroy(MenuUI.Music);
		
		Music = DalrilinAudio.PlayMusic("Game");
		AudioCoroutine.Fade(Music, 0, 1, 1);
		
		Coroutine.Create(CoroutineStart());
	}
	
	/// <summary>
	/// Reports total unpaused play time, whatever the outcome.
	/// </summary>
	private void OnDestroy() {
		Achievements.PlayedFor(timePlayed);
		
		Destroy(Music);
	}
	
	private void Update() {
		timePlayed += Time.deltaTime;
		
		if(config.levels[CurrentLevel].time != 0) {
			TimeRemaining -= Time.deltaTime;
			// For example, TimeRemaining 9.7 truncates to 9. That differs from the last value, so
			// it ticks once, and the next tick comes at 8.x.
			if(TimeRemaining < 10 && timeRemainingLast != (int)TimeRemaining) {
				DalrilinAudio.Play("TickTock");
				timeRemainingLast = (int)TimeRemaining;
			}
		}
		
		// Any pathway whose last bubble reaches its maximum loses the level; Lose pauses, which
		// disables Update.
		for(var i = 0; i < Pathway.all.Count; i++) {
			if(Pathway.all[i].Bubbles.Count <= 0)
				continue;
			if(Pathway.all[i].Bubbles.Last().W >= Pathway.all[i].WMaximum) {
				Lose();
			}
		}
		
		// Waiting 25 still frames after the last shot lets hits and pulls finish before the level
		// is judged. Any shot in flight or any pulling resets the count.
		if(config.levels[CurrentLevel].shots != 0 && shots <= 0) {
			if(ShotBubble.all.Count <= 0) {
				var isPulling = false;
				for(var i = 0; i < Pathway.all.Count; i++) {
					if(Pathway.all[i].IsPulling) {
						waitForNoShots = 0;
						isPulling = true;
						break;
					}
				}
				if(!isPulling) {
					waitForNoShots++;
					if(waitForNoShots >= 25)
						FinishWithConditions();
				}
			}
			else
				waitForNoShots = 0;
		}
		
		// The reaction runs only when the count changes, so an empty board triggers one wave
		// advance, not one per frame. If no waves remain, the level finishes only when
		// BubblesRemaining, which counts pathway reserves and additional bubbles, is also zero.
		if(bubbles != PathwayBubble.all.Count) {
			bubbles = PathwayBubble.all.Count;
			OnBubblesRemainingChanged();
			if(bubbles <= 0) {
				CurrentWave++;
				if(HasMoreWaves) {
					GameIntro.Instance.enabled = true;
					OnNextWave();
				}
				else if(BubblesRemaining <= 0) {
					FinishWithConditions();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Numbered prototypes "#0", "#1" and so on are collected until the first gap. The root is
	/// deactivated only after all lookups, because GameObject.Find does not see inactive objects.
	/// </summary>
	private void AwakePrototypes() {
		Prototypes.Bubbles = new List<GameObject>();
		var index = 0;
		while(true) {
			var prototype = GameObject.Find("/Game/Prototypes/Bubbles/#" + index);
			if(prototype == null)
				break;
			Prototypes.Bubbles.Add(prototype);
			index++;
		}
		
		Prototypes.Specials = new List<GameObject>();
		index = 0;
		while(true) {
			var prototype = GameObject.Find("/Game/Prototypes/Special/#" + index);
			if(prototype == null)
				break;
			Prototypes.Specials.Add(prototype);
			index++;
		}
	
		
		Prototypes.Characters = new List<GameObject>();
		index = 0;
		while(true) {
			var prototype = GameObject.Find("/Game/Prototypes/Characters/#" + index);
			if(prototype == null)
				break;
			Prototypes.Characters.Add(prototype);
			index++;
		}
		
		Prototypes.Platform = GameObject.Find("/Game/Prototypes/Platform");
		
		Prototypes.FloatingTexts.Score = FloatingText.Find("/Game/Prototypes/FloatingTexts/Score");
		Prototypes.FloatingTexts.Time = FloatingText.Find("/Game/Prototypes/FloatingTexts/Time");
		Prototypes.FloatingTexts.Shots = FloatingText.Find("/Game/Prototypes/FloatingTexts/Shots");
		
		Prototypes.Gift = GameObject.Find("/Game/Prototypes/Gift").GetComponent<tk2dSprite>();
		
		Prototypes.Horseshoes = new List<tk2dSprite>();
		index = 0;
		while(true) {
			var prototype = GameObject.Find("/Game/Prototypes/Horseshoes/#" + index);
			if(prototype == null)
				break;
			Prototypes.Horseshoes.Add(prototype.GetComponent<tk2dSprite>());
			index++;
		}
		
		Prototypes.Conditions.Score = GameObject.Find("/Game/Prototypes/Conditions/ScoreCondition");
		Prototypes.Conditions.Color = GameObject.Find("/Game/Prototypes/Conditions/ColorCondition");
		Prototypes.Conditions.Horseshoe = GameObject.Find("/Game/Prototypes/Conditions/HorseshoeCondition");
		
		Prototypes.PowerUpBubbles.ColorPowder = GameObject.Find("/Game/Prototypes/PowerUpBubbles/ColorPowder");
		Prototypes.PowerUpBubbles.PaintBucket = GameObject.Find("/Game/Prototypes/PowerUpBubbles/PaintBucket");
		Prototypes.PowerUpBubbles.Rainbow = GameObject.Find("/Game/Prototypes/PowerUpBubbles/Rainbow");
		Prototypes.PowerUpBubbles.ColorWipe = GameObject.Find("/Game/Prototypes/PowerUpBubbles/ColorWipe");
		
		Prototypes.Particles.Cloud = Particle.Find("/Game/Prototypes/Particles/Cloud");
		Prototypes.Particles.PaintSplash = GameObject.Find("/Game/Prototypes/Particles/PaintSplash");
		Prototypes.Particles.Sparkle = GameObject.Find("/Game/Prototypes/Particles/Sparkle");
		Prototypes.Particles.Splash = Particle.Find("/Game/Prototypes/Particles/Splash");
		Prototypes.Particles.Star = Particle.Find("/Game/Prototypes/Particles/Star");
		Prototypes.Particles.Water = GameObject.Find("/Game/Prototypes/Particles/Water");
		Prototypes.Particles.Rainbow = GameObject.Find("/Game/Prototypes/Particles/Rainbow");
		Prototypes.Particles.RainbowJump = GameObject.Find("/Game/Prototypes/Particles/RainbowJump");
		
		Prototypes.Waterhose = GameObject.Find("/Game/Prototypes/Waterhose");
		
		GameObject.Find("/Game/Prototypes").SetActive(false);
	}
	
	/// <summary>
	/// A Shots level with no conditions is won by clearing the board. Every other level is won only
	/// if every condition is complete, so a level with none, such as a time-survive level whose
	/// clock ran out, completes at once.
	/// </summary>
	private void FinishWithConditions() {
		if(config.levels[CurrentLevel].mode == GameMode.Shots && config.levels[CurrentLevel].conditions.Length <= 0) {
			if(BubblesRemaining <= 0)
				Complete();
			else
				Lose();
		}
		else {
			for(var i = 0; i < config.levels[CurrentLevel].conditions.Length; i++) {
				if(!config.levels[CurrentLevel].conditions[i].IsComplete) {
					Lose();
					return;
				}
			}
			Complete();
		}
	}
	
	/// <summary>
	/// Complete and Lose pause at once, so a second verdict in the same frame finds the level
	/// judged.
	/// </summary>
	private void Complete() {
		if(IsPaused)
			return;
		IsPaused = true;
		Coroutine.Create(CoroutineWin());
	}
	
	private void Lose() {
		if(IsPaused)
			return;
		IsPaused = true;
		Coroutine.Create(CoroutineLoseOrSave());
	}
	
	/// <summary>
	/// End-of-round stats shared by both outcomes, recorded after the result UI closes.
	/// </summary>
	private void Over() {
		Achievements.MadePoints(Score);
		Achievements.PlayedRound();
		
		Stats.Game();
		Stats.Points(Score);
		Stats.Highscore(Score);
		Stats.PlayTime(timePlayed);
	}
	
	/// <summary>
	/// Update stays disabled while the intro UI plays.
	/// </summary>
	private IEnumerator CoroutineStart() {
		IsPaused = true;
		yield return GameCatUI.Show(Status.Playing);
		IsPaused = false;
	}
	
	/// <summary>
	/// The unlocked level advances only when this was the furthest level reached, and only a higher
	/// score replaces the stored best. The reported total sums every stored best, so bests of 1200
	/// and 900 give 2100.
	/// </summary>
	private IEnumerator CoroutineWin() {
		if(GamePrefs.Level == CurrentLevel)
			GamePrefs.Level++;
		if(GamePrefs.Scores[CurrentLevel] < Score)
			GamePrefs.Scores[CurrentLevel] = Score;
		var sum = 0;
		for(var i = 0; i < GamePrefs.Scores.Count; i++) {
			sum += GamePrefs.Scores[i];
		}
		DalrilinSocial.ReportHighscore("Total Score", sum);
		
		Achievements.WonLevel(CurrentLevel);
		Achievements.CompletedLevelInTime(timePlayed);
		Stats.LevelWon();
		
		Unlock.TryUnlock();
		
		IsPaused = true;
		yield return GameCatUI.Show(Status.Complete);
		
		Over();
		
		OnLevelComplete();
	}
	
	/// <summary>
	/// For timeDeath seconds, every pathway whose last bubble reached its maximum pushes all its
	/// bubbles forward at speedDeath per second. The save-me popup and GameSaveMe then run, and
	/// failure is shown only if the game is still paused afterwards.
	/// </summary>
	private IEnumerator CoroutineLoseOrSave() {
		IsPaused = true;
		
		var time = 0F;
		while(time < Pathway.config.timeDeath) {
			for(var i = 0; i < Pathway.all.Count; i++) {
				if(Pathway.all[i].Bubbles.Count > 0 && Pathway.all[i].Bubbles.Last().W >= Pathway.all[i].WMaximum) {
					for(var k = 0; k < Pathway.all[i].Bubbles.Count; k++) {
						Pathway.all[i].Bubbles[k].W += Pathway.config.speedDeath * Time.deltaTime;
					}
				}
			}
			
			yield return null;
			time += Time.deltaTime;
		}
		
		GameSaveMeUI.Popup.Show();
		
		yield return GameSaveMeUI.Popup.Wait();
		
		yield return GameSaveMe.Wait();
		
		if(IsPaused) {
			yield return GameCatUI.Show(Status.Failed);
			
			Stats.LevelLost();
			
			Over();
			
			OnLevelLost();
		}
	}
}
