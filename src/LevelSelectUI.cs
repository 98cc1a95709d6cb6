/*
 * Drives the level map screen. Awake gathers numbered level buttons and wheel-of-fortune marker
 * positions from the scene. Start fills the buttons from saved progress, scrolls the map to the
 * current level, and places or animates the player's avatar frame; it also moves the wheel button
 * to the marker nearest that level. Friend frames are rebuilt on each friend-data refresh and
 * spread beside the player's frame. A three-button menu slides open and shut under a flag that
 * lets one animation run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelSelectUI : SingletonBehaviour<LevelSelectUI>
{
	public static class Prototypes
	{
		public static GameObject avatarFrame;
	}

	private tk2dUIDragExItem map;
	private List<LevelView> buttonsLevels;
	private List<Vector3> wheelOfFortunePoints;
	private GameObject clouds;
	private GameObject avatarFrameMe;
	private List<GameObject> avatarFrames;
	private tk2dUIToggleButton toggleMenu;
	private tk2dUIItem buttonStore;
	private tk2dUIItem buttonAchievements;
	private tk2dUIItem buttonSettings;
	private NotificationView notificationViewMenu;
	private NotificationView notificationViewStore;
	private NotificationView notificationViewAchievements;
	private bool isMenuMoving;
	private tk2dUIItem buttonFeedback;
	private tk2dUIItem buttonHome;
	private tk2dUIItem buttonWheelOfFortune;
	private GameObject badgeFree;
	private int levelMe;
	private int levelLast;

	private void Awake()
	{
		// Must come first: the player's frame below is cloned from the prototype this step finds.
		AwakePrototypes();
		map = GameObject.Find("/LevelSelect/Map").GetComponent<tk2dUIDragExItem>();
		buttonsLevels = new List<LevelView>();
		int i = 0;
		// Collects Levels/#0, #1 and so on, stopping at the first missing index, so a gap in the
		// numbering drops every later button. A button's list index is its level number.
		while(true)
		{
			GameObject gameObject = GameObject.Find("/LevelSelect/Map/Levels/#" + i);
			if(gameObject == null) break;
			buttonsLevels.Add(gameObject.GetComponent<LevelView>());
			i++;
		}
		wheelOfFortunePoints = new List<Vector3>();
		i = 0;
		// Only each marker's local position is kept; the marker objects themselves are destroyed
		// once read.
		while(true)
		{
			GameObject gameObject = GameObject.Find("/LevelSelect/Map/WheelOfFortunePoints/#" + i);
			if(gameObject == null) break;
			wheelOfFortunePoints.Add(gameObject.transform.localPosition);
			Destroy(gameObject);
			i++;
		}
		clouds = GameObject.Find("/LevelSelect/Map/Clouds");
		avatarFrameMe = Prototypes.avatarFrame.Clone();
		avatarFrames = new List<GameObject>();
		toggleMenu = GameObject.Find("/LevelSelect/ToggleMenu").GetComponent<tk2dUIToggleButton>();
		buttonStore = GameObject.Find("/LevelSelect/ToggleMenu/ButtonStore").GetComponent<tk2dUIItem>();
		buttonAchievements = GameObject.Find("/LevelSelect/ToggleMenu/ButtonAchievements").GetComponent<tk2dUIItem>();
		buttonSettings = GameObject.Find("/LevelSelect/ToggleMenu/ButtonSettings").GetComponent<tk2dUIItem>();
		notificationViewMenu = GameObject.Find("/LevelSelect/ToggleMenu/Notification").GetComponent<NotificationView>();
		notificationViewStore = GameObject.Find("/LevelSelect/ToggleMenu/ButtonStore/Notification").GetComponent<NotificationView>();
		notificationViewAchievements = GameObject.Find("/LevelSelect/ToggleMenu/ButtonAchievements/Notification").GetComponent<NotificationView>();
		buttonFeedback = GameObject.Find("/LevelSelect/ButtonFeedback").GetComponent<tk2dUIItem>();
		buttonHome = GameObject.Find("/LevelSelect/ButtonHome").GetComponent<tk2dUIItem>();
		buttonWheelOfFortune = GameObject.Find("/LevelSelect/Map/WheelOfFortune").GetComponent<tk2dUIItem>();
		badgeFree = GameObject.Find("/LevelSelect/Map/WheelOfFortune/Free");
	}

	private void AwakePrototypes()
	{
		Prototypes.avatarFrame = GameObject.Find("/LevelSelect/Prototypes/AvatarFrame");
		// GameObject.Find skips inactive objects, so the prototype must be looked up before its
		// parent is hidden; after that it is reached only through the static field.
		GameObject.Find("/LevelSelect/Prototypes").SetActive(false);
	}

	private void OnEnable()
	{
		DalrilinSocial.OnFacebookLoginSuccess += DalrilinSocial_OnFacebookLoginSuccess;
		ParseCloudSync.OnFriendsDataRefreshed += ParseCloudSync_OnFriendsDataRefreshed;
		WheelOfFortune.OnCostChanged += WheelOfFortune_OnCostChanged;
		toggleMenu.OnToggle += toggleMenu_OnToggle;
		buttonStore.OnClick += buttonStore_OnClick;
		buttonAchievements.OnClick += buttonAchievements_OnClick;
		buttonSettings.OnClick += buttonSettings_OnClick;
		buttonFeedback.OnClick += buttonFeedback_OnClick;
		buttonHome.OnClick += buttonHome_OnClick;
		buttonWheelOfFortune.OnClick += buttonWheelOfFortune_OnClick;
	}

	private void OnDisable()
	{
		DalrilinSocial.OnFacebookLoginSuccess -= DalrilinSocial_OnFacebookLoginSuccess;
		ParseCloudSync.OnFriendsDataRefreshed -= ParseCloudSync_OnFriendsDataRefreshed;
		WheelOfFortune.OnCostChanged -= WheelOfFortune_OnCostChanged;
		toggleMenu.OnToggle -= toggleMenu_OnToggle;
		buttonStore.OnClick -= buttonStore_OnClick;
		buttonAchievements.OnClick -= buttonAchievements_OnClick;
		buttonSettings.OnClick -= buttonSettings_OnClick;
		buttonFeedback.OnClick -= buttonFeedback_OnClick;
		buttonHome.OnClick -= buttonHome_OnClick;
		buttonWheelOfFortune.OnClick -= buttonWheelOfFortune_OnClick;
	}

	private void Start()
	{
		CurrencyHUD.Acquire();
		if(MenuUI.Music == null)
		{
			MenuUI.Music = DalrilinAudio.PlayMusic("Menu");
		}
		notificationViewMenu.gameObject.SetActive(true);
		notificationViewAchievements.gameObject.SetActive(false);
		notificationViewStore.gameObject.SetActive(false);
		RefreshLevels();
		levelMe = GamePrefs.Level;
		levelLast = GamePrefs.LevelLast;
		// Clamps to the last configured level, so a finished game keeps the avatar on the final
		// level, and to the last level button on the map.
		if(levelMe >= Game.config.levels.Length)
		{
			levelMe = Game.config.levels.Length - 1;
		}
		// Example: saved level 12 with 10 configured levels and 8 buttons is clamped first to 9,
		// then to 7.
		levelMe = levelMe < buttonsLevels.Count ? levelMe : buttonsLevels.Count - 1;
		avatarFrameMe.transform.parent = map.transform;
		// When progress has moved past the last level shown, the frame starts at the old level's
		// button and moves to the new one. LevelLast is then updated, so the move plays only once.
		// The offset (0, 0.9, -3) lifts the frame above the button and sets it at a different
		// depth.
		if(levelMe > levelLast)
		{
			GamePrefs.LevelLast = levelMe;
			avatarFrameMe.transform.localPosition = buttonsLevels[levelLast].transform.localPosition + new Vector3(0.0f, 0.9f, -3.0f);
			MoveCoroutine.Move(avatarFrameMe, buttonsLevels[levelMe].transform.localPosition + new Vector3(0.0f, 0.9f, -3.0f), 1.0f, true);
		}
		else
		{
			avatarFrameMe.transform.localPosition = buttonsLevels[levelMe].transform.localPosition + new Vector3(0.0f, 0.9f, -3.0f);
		}
		// Puts the wheel button on the stored marker closest to the current level's button.
		buttonWheelOfFortune.transform.localPosition = FindClosestWheelOfFortunePoint(buttonsLevels[levelMe].transform.localPosition);
		// Runs the login and friend-data handlers directly instead of waiting for their events.
		// The login handler already refreshes the free badge, so only the logged-out branch calls
		// the badge refresh itself.
		if(DalrilinSocial.IsLoggedInFacebook)
		{
			DalrilinSocial_OnFacebookLoginSuccess();
			ParseCloudSync_OnFriendsDataRefreshed();
		}
		else
		{
			WheelOfFortune_OnCostChanged();
		}
		// Queued unlock popups are shown in place of the rating prompt on this visit.
		if(Unlock.HasUnlocked)
		{
			Coroutine.Create(this, CoroutineUnlocked());
		}
		else
		{
			RateUI.TryShow();
		}
		// Each fresh friend-data result triggers the refresh handler, which rebuilds the friend
		// frames.
		ParseCloudSync.RequestFriendsData();
	}

	private void OnDestroy()
	{
		CurrencyHUD.Release();
	}

	private bool paused;

	/// <summary>
	/// Acts only when the pause state actually changes; on resume it refreshes the free badge and
	/// asks for friend data again.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(pause && !paused)
		{
			paused = true;
		}
		else if(!pause && paused)
		{
			WheelOfFortune_OnCostChanged();
			ParseCloudSync.RequestFriendsData();
			paused = false;
		}
	}

	private void DalrilinSocial_OnFacebookLoginSuccess()
	{
		avatarFrameMe.GetComponentInChildren<AvatarView>().UserID = DalrilinSocial.ID;
		Messages.GetRequests();
		WheelOfFortune_OnCostChanged();
	}

	/// <summary>
	/// Destroys the old friend frames and builds one per friend entry. A friend's level is their
	/// score count minus one, and entries with no scores are skipped. That level must be below both
	/// the configured level count and the button count.
	/// </summary>
	private void ParseCloudSync_OnFriendsDataRefreshed()
	{
		for(int i = 0; i < avatarFrames.Count; i++)
		{
			Destroy(avatarFrames[i].gameObject);
		}
		avatarFrames.Clear();
		JSON friendsData = JSON.Parse(ParseCloudSync.FriendsData);
		List<List<GameObject>> framesInLevels = new List<List<GameObject>>();
		for(int i = 0; i < Game.config.levels.Length; i++)
		{
			framesInLevels.Add(null);
		}
		if(framesInLevels[levelMe] == null)
		{
			framesInLevels[levelMe] = new List<GameObject>();
		}
		framesInLevels[levelMe].Add(avatarFrameMe);
		for(int i = 0; i < friendsData.Count; i++)
		{
			var levelFriend = friendsData[i]["scores"].Count - 1;
			if(levelFriend < 0) continue;
			var avatarFrame = Prototypes.avatarFrame.Clone();
			avatarFrame.GetComponentInChildren<AvatarView>().UserID = (string) friendsData[i]["id"];
			avatarFrame.transform.parent = map.transform;
			avatarFrames.Add(avatarFrame);
			avatarFrame.transform.localPosition = buttonsLevels[levelFriend].transform.localPosition + new Vector3(0.0f, 0.9f, -3.0f);
			if(framesInLevels[levelFriend] == null)
			{
				framesInLevels[levelFriend] = new List<GameObject>();
			}
			framesInLevels[levelFriend].Add(avatarFrame);
		}
		// Spreads each level's frames around its button with centered x offsets and distinct
		// depths. Example with 3 frames: x offsets are -0.15, 0 and 0.15, and z offsets are -6, -5
		// and -4.
		for(int l = 0; l < framesInLevels.Count; l++)
		{
			if(framesInLevels[l] == null) continue;
			float stepX = 0.15f;
			float startX = -(framesInLevels[l].Count - 1) * stepX / 2.0f;
			for(int i = 0; i < framesInLevels[l].Count; i++)
			{
				var p = buttonsLevels[l].transform.localPosition;
				p.x += startX + i * stepX;
				p.y += 0.9f;
				p.z += -3.0f - framesInLevels[l].Count + i;
				// While the player's frame carries a MoveCoroutine component, it is sent to its
				// slot with Move instead of being placed directly.
				if(framesInLevels[l][i] == avatarFrameMe && avatarFrameMe.GetComponent<MoveCoroutine>() != null)
				{
					MoveCoroutine.Move(avatarFrameMe, p, 1.0f, true);
				}
				else
				{
					framesInLevels[l][i].transform.localPosition = p;
				}
			}
		}
	}

	private void WheelOfFortune_OnCostChanged()
	{
		// The free badge shows only when logged in and the wheel costs nothing.
		badgeFree.SetActive(DalrilinSocial.IsLoggedInFacebook && WheelOfFortune.Cost <= 0);
	}

	/// <summary>
	/// Toggles that arrive during an animation are ignored. When an animation ends, it compares the
	/// toggle state and starts the opposite animation if the state changed meanwhile, so the
	/// buttons always settle where the toggle says.
	/// </summary>
	private void toggleMenu_OnToggle(tk2dUIToggleButton toggle)
	{
		if(isMenuMoving) return;
		isMenuMoving = true;
		if(toggleMenu.IsOn)
		{
			Coroutine.Create(this, CoroutineShowMenu());
		}
		else
		{
			Coroutine.Create(this, CoroutineHideMenu());
		}
	}

	private void buttonStore_OnClick()
	{
		StoreUI.Popup.Show(false);
	}

	private void buttonAchievements_OnClick()
	{
		AchievementsUI.Popup.Show(false);
	}

	private void buttonSettings_OnClick()
	{
		SettingsUI.Popup.Show(false);
	}

	private void buttonFeedback_OnClick()
	{
		FeedbackUI.Popup.Show(false);
	}

	private void buttonHome_OnClick()
	{
		Main.Transition("Menu");
	}

	private void buttonWheelOfFortune_OnClick()
	{
		if(DalrilinSocial.IsLoggedInFacebook)
		{
			WheelOfFortuneUI.Popup.Show(false);
		}
		else
		{
			SocialUI.PopupOffer.Show(false);
		}
	}

	/// <summary>
	/// Numbers each button, copies its saved stars, and locks every button above the current level.
	/// Buttons past the configured levels hide themselves through Number. The map is shifted by
	/// minus the current button's world position, which puts that button at the world origin. The
	/// drag limit and the clouds follow the last playable button: with its y at 40, the minimum
	/// becomes -42 and the clouds sit at y 45.
	/// </summary>
	private void RefreshLevels()
	{
		int levelMe = GamePrefs.Level;
		if(levelMe >= Game.config.levels.Length)
		{
			levelMe = Game.config.levels.Length - 1;
		}
		for(int i = 0; i < buttonsLevels.Count; i++)
		{
			buttonsLevels[i].Number = i;
			buttonsLevels[i].Stars = GamePrefs.Stars[i];
			buttonsLevels[i].Locked = i > levelMe;
		}
		levelMe = levelMe < buttonsLevels.Count ? levelMe : buttonsLevels.Count - 1;
		map.transform.position -= buttonsLevels[levelMe].transform.position;
		int lastIndex = Math.Min(buttonsLevels.Count, Game.config.levels.Length) - 1;
		float y = buttonsLevels[lastIndex].transform.localPosition.y;
		map.min = new Vector3(0.0f, -(y + 2.0f), 0.0f);
		Vector3 t = clouds.transform.localPosition;
		t.y = y + 5.0f;
		clouds.transform.localPosition = t;
	}

	/// <summary>
	/// Uses straight-line distance and keeps the first marker on ties; with no markers it returns
	/// the zero vector.
	/// </summary>
	private Vector3 FindClosestWheelOfFortunePoint(Vector3 point)
	{
		float min = float.MaxValue;
		Vector3 result = new Vector3();
		for(int i = 0; i < wheelOfFortunePoints.Count; i++)
		{
			var d = Vector3.Distance(wheelOfFortunePoints[i], point);
			if(d < min)
			{
				min = d;
				result = wheelOfFortunePoints[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Slides the three buttons out along unit directions at about 105, 45 and -15 degrees. Only
	/// the last slide is awaited before the toggle state is checked again.
	/// </summary>
	private IEnumerator CoroutineShowMenu()
	{
		notificationViewMenu.gameObject.SetActive(false);
		notificationViewAchievements.gameObject.SetActive(true);
		notificationViewStore.gameObject.SetActive(true);
		MoveCoroutine.Accelerate(buttonStore.gameObject, new Vector3(0.0f, 0.0f), new Vector3(-0.258f, 0.965f), 0.2f, true);
		yield return 0.05f;
		MoveCoroutine.Accelerate(buttonAchievements.gameObject, new Vector3(0.0f, 0.0f), new Vector3(0.707f, 0.707f), 0.2f, true);
		yield return 0.05f;
		yield return MoveCoroutine.Accelerate(buttonSettings.gameObject, new Vector3(0.0f, 0.0f), new Vector3(0.965f, -0.258f), 0.2f, true);
		if(!toggleMenu.IsOn)
		{
			Coroutine.Create(this, CoroutineHideMenu());
		}
		else
		{
			isMenuMoving = false;
		}
	}

	private IEnumerator CoroutineHideMenu()
	{
		MoveCoroutine.Accelerate(buttonStore.gameObject, new Vector3(-0.258f, 0.965f), new Vector3(0.0f, 0.0f), 0.2f, true);
		yield return 0.05f;
		MoveCoroutine.Accelerate(buttonAchievements.gameObject, new Vector3(0.707f, 0.707f), new Vector3(0.0f, 0.0f), 0.2f, true);
		yield return 0.05f;
		yield return MoveCoroutine.Accelerate(buttonSettings.gameObject, new Vector3(0.965f, -0.258f), new Vector3(0.0f, 0.0f), 0.2f, true);
		notificationViewMenu.gameObject.SetActive(true);
		notificationViewAchievements.gameObject.SetActive(false);
		notificationViewStore.gameObject.SetActive(false);
		if(toggleMenu.IsOn)
		{
			Coroutine.Create(this, CoroutineShowMenu());
		}
		else
		{
			isMenuMoving = false;
		}
	}

	/// <summary>
	/// Yields once before the first popup, then shows one popup per queued unlock and waits for
	/// each to close before the next.
	/// </summary>
	private IEnumerator CoroutineUnlocked()
	{
		yield return null;
		do
		{
			LevelSelectUnlockUI.PowerUpID = Unlock.Dequeue();
			LevelSelectUnlockUI.Popup.Show(false);
			yield return LevelSelectUnlockUI.Popup.Wait();
		}
		while(Unlock.HasUnlocked);
	}
}
