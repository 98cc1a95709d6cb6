/*
 * Runs the game's achievements, stats, Google Play and Facebook sign-in, social popups, energy
 * requests, Parse cloud sync and ads inside the World test harness. Each test calls World.Start,
 * resets the prefs it depends on, and builds by path only the scene objects its UI components look
 * up. It then drives them with simulated clicks or direct calls and steps frames with World.Frames
 * or World.Until until an asynchronous effect appears. Shared statics such as event subscriptions,
 * CurrencyHUD's private semaphore, sign-in state, ParseCloudSync.enabled, config and level are put
 * back in finally blocks. The helpers at the end build those hierarchies, capture console output
 * and wrap the sign-in, cloud-connect and fetch steps the tests reuse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// Achievements, stats, Google Play and Facebook sign-in, the social popups, requests, cloud sync
/// and ads.
/// </summary>
public class SocialTests
{
	/// <summary>
	/// Reaches private instance or static members by reflection: CurrencyHUD's semaphore field,
	/// AvatarView's cache field and Social's Reset method.
	/// </summary>
	const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

	[Fact]
	public void ComboPastTheFirstTierRaisesTheCompletionNotice()
	{
		World.Start();
		// Fresh rank and progress lists, so earlier tests' combos don't count toward this
		// achievement.
		AchievementsPrefs.Rank = new SmartList<int>();
		AchievementsPrefs.Progress = new SmartList<int>();
		// Right after it is built, the notification has already hidden itself, which the first
		// assertion checks.
		GameObject notification = BuildAchievements();
		List<string> completed = new List<string>();
		// Records each completion as "id:rank", so the assertion checks both which achievement
		// fired and at which tier.
		Callback<int, int> onComplete = (id, rank) => completed.Add(id + ":" + rank);
		Achievements.OnAchievementComplete += onComplete;
		try
		{
			Assert.False(notification.activeSelf);
			// After combos of 2 and 4, exactly one completion has fired: achievement 1 at rank 0.
			Achievements.MadeCombo(2);
			Achievements.MadeCombo(4);
			Assert.Equal(new[] { "1:0" }, completed);
			Assert.True(notification.activeSelf);
			// One frame lets the notification fill in its title and stars.
			World.Frames(1);
			string inner = "OffsetOutter/OffsetInner/";
			Assert.Equal("Combo Amateur", notification.FindChild(inner + "Title").GetComponent<tk2dTextMesh>().text);
			// Rank 0 lights only Star #0; Star #1 stays off.
			Assert.True(notification.FindChild(inner + "Ribbon/Star #0").activeSelf);
			Assert.False(notification.FindChild(inner + "Ribbon/Star #1").activeSelf);
			// A second completion during the display waits for its turn, then shows in full.
			tk2dTextMesh title = notification.FindChild(inner + "Title").GetComponent<tk2dTextMesh>();
			// Completes a chain achievement while the combo notice is still up.
			Achievements.MadeChain(100);
			World.Frames(1);
			// One frame later the first notice still shows; the queued one hasn't replaced it
			// early.
			Assert.Equal("Combo Amateur", title.text);
			// The queued notice's title is achievement 2's rank-0 title from the locale table.
			string chain = DalrilinLocale.Get("Achievements:2:Title:0");
			World.Until(() => title.text == chain);
			// Twenty frames after the switch the second notice is still visible, so it gets its
			// own full display time before hiding.
			World.Frames(20);
			Assert.True(notification.activeSelf);
			World.Until(() => !notification.activeSelf);
		}
		finally
		{
			// Unsubscribes so later tests' completions don't land in this list.
			Achievements.OnAchievementComplete -= onComplete;
			AchievementsPrefs.Progress = new SmartList<int>();
			World.Remove("Achievements");
		}
	}

	// The counter counts every tier, so with everything claimed it reads 35/35.
	[Fact]
	public void ClaimingTheLastTierPaysItsRewardAndCompletesTheCounter()
	{
		World.Start();
		// Google Play is signed out, so the claimed tier stays in PendingAchievements and is not
		// reported.
		SignOutGameService();
		// An empty pending list means the Contains check below can only see this claim.
		DalrilinSocialPrefs.PendingAchievements = new List<string>();
		AchievementsPrefs.Rank = new SmartList<int>();
		AchievementsPrefs.Progress = new SmartList<int>();
		Achievements.Config.Achievement[] all = Achievements.config.achievements;
		int tiers = 0;
		// Sets every achievement to its full rank, conditions.Length, and sums those counts into
		// tiers, so the counter's denominator is the total number of tiers.
		for (int i = 0; i < all.Length; i++)
		{
			AchievementsPrefs.Rank[i] = all[i].conditions.Length;
			tiers += all[i].conditions.Length;
		}
		// Puts achievement 1 back to rank 2 with progress 8. That leaves one tier to claim: the
		// counter reads tiers-1, and row #1 shows 8/8, a Claim button and a +20 reward.
		AchievementsPrefs.Rank[1] = 2;
		AchievementsPrefs.Progress[1] = 8;
		Currency.Gems = 50;
		// The HUD semaphore is saved here and restored in finally, so the CurrencyHUD built for
		// this test leaves it as it found it.
		object semaphore = HudSemaphore.GetValue(null);
		BuildHud();
		BuildAchievements();
		try
		{
			AchievementsUI.Popup.Show();
			// Two frames let the popup fill its rows and counter.
			World.Frames(2);
			string row = "/Achievements/PopupAchievements/ListAchievements/#1/";
			Assert.Equal("Completed: " + (tiers - 1) + "/" + tiers, Text("/Achievements/PopupAchievements/TabAchievements/CompletedCount"));
			Assert.Equal("8/8", Text(row + "Progress/Text"));
			Assert.Equal("+20", Text(row + "Reward/Count"));

			// Claiming pays the 20 gems (50 to 70) and raises rank 2 to 3. The tier's name is
			// queued as pending because Google Play is signed out. The counter reaches
			// tiers/tiers, the progress text becomes the Complete string, and Claim can no longer
			// be found.
			Click(row + "Claim");
			Assert.Equal(70, Currency.Gems);
			Assert.Equal(3, Achievements.GetRank(1));
			Assert.Contains("Combo Master", DalrilinSocialPrefs.PendingAchievements);
			Assert.Equal("Completed: " + tiers + "/" + tiers, Text("/Achievements/PopupAchievements/TabAchievements/CompletedCount"));
			Assert.Equal(DalrilinLocale.Get("Achievements:Complete"), Text(row + "Progress/Text"));
			Assert.Null(GameObject.Find(row + "Claim"));

			Click("/Achievements/PopupAchievements/ButtonClose");
			// Waits for the closing animation to end before checking that the popup is inactive.
			World.Until(() => !AchievementsUI.Popup.IsMoving);
			Assert.False(AchievementsUI.Popup.gameObject.activeSelf);
		}
		finally
		{
			AchievementsPrefs.Rank = new SmartList<int>();
			AchievementsPrefs.Progress = new SmartList<int>();
			World.Remove("Achievements", "CurrencyHUD");
			HudSemaphore.SetValue(null, semaphore);
		}
	}

	// Rules: reaching a tier fires once, RankUp pays rewards[rank] of rewardTypes[rank] and keeps
	// the progress, and the last tier ends tracking and recounts achievement 13.
	[Fact]
	public void AchievementTiersPayTheirOwnRewardAndTheLastTierEndsIt()
	{
		World.Start();
		// The original config is kept and restored in finally. Cloning the array lets list[3] be
		// replaced without touching the saved config's array.
		Achievements.Config saved = Achievements.config;
		Achievements.Config.Achievement[] list = (Achievements.Config.Achievement[])saved.achievements.Clone();
		// Achievement 3 gets two tiers at 10 and 20 points, paying 7 Coins and then 3 Gems.
		list[3] = new Achievements.Config.Achievement { id = 3, conditions = new[] { 10, 20 }, rewards = new[] { 7, 3 }, rewardTypes = new[] { "Coins", "Gems" } };
		Achievements.config = new Achievements.Config { achievements = list, completedLevelInTime = saved.completedLevelInTime, clearBallsInOrder = saved.clearBallsInOrder };
		AchievementsPrefs.Rank = new SmartList<int>();
		AchievementsPrefs.Progress = new SmartList<int>();
		Currency.Coins = 100;
		Currency.Gems = 100;
		List<string> completed = new List<string>();
		Callback<int, int> onComplete = (id, rank) => completed.Add(id + ":" + rank);
		Achievements.OnAchievementComplete += onComplete;
		try
		{
			// Points add up: 9 stays below 10, and 9+5=14 reaches tier 0 and fires "3:0". The next
			// call brings the total to 24.
			Achievements.MadePoints(9);
			Achievements.MadePoints(5);
			// Already past the next tier too, but only the current one is announced.
			Achievements.MadePoints(10);
			Assert.Equal(new[] { "3:0" }, completed);
			Assert.Equal(24, Achievements.GetProgress(3));

			// The first RankUp pays rewards[0]=7 of rewardTypes[0]=Coins, 100 to 107, leaves gems
			// alone and keeps progress at 24.
			Achievements.RankUp(3);
			Assert.Equal(107, Currency.Coins);
			Assert.Equal(100, Currency.Gems);
			Assert.Equal(24, Achievements.GetProgress(3));

			// The second RankUp pays 3 Gems, 100 to 103. As the last tier it raises achievement
			// 13's progress from 0 to 1.
			Achievements.RankUp(3);
			Assert.Equal(107, Currency.Coins);
			Assert.Equal(103, Currency.Gems);
			Assert.Equal(1, Achievements.GetProgress(13));

			// Once the last tier is reached, more points neither change progress nor fire another
			// completion.
			Achievements.MadePoints(100);
			Assert.Equal(24, Achievements.GetProgress(3));
			Assert.Single(completed);
		}
		finally
		{
			Achievements.OnAchievementComplete -= onComplete;
			Achievements.config = saved;
			AchievementsPrefs.Rank = new SmartList<int>();
			AchievementsPrefs.Progress = new SmartList<int>();
		}
	}

	[Fact]
	public void SpendingAndRecordsGoToTheLifetimeStatsAndTheStatsTab()
	{
		World.Start();
		// Zeroes the four lifetime stats that the Stats tab is checked against below.
		StatsPrefs.CoinsSpent = 0;
		StatsPrefs.GemsCollected = 0;
		StatsPrefs.HighestCombo = 0;
		StatsPrefs.Highscore = 0;
		Currency.Coins = 100;
		// Spending 30 of 100 succeeds and counts toward CoinsSpent. Spending 1000 of the 70 left
		// fails and counts nothing, so the tab shows 30.
		Assert.True(Currency.TrySpendCoins(30));
		Assert.False(Currency.TrySpendCoins(1000));
		// Raising gems by 7 and then setting them back leaves GemsCollected at 7; lowering the
		// value doesn't subtract from it.
		int gems = Currency.Gems;
		Currency.Gems = gems + 7;
		Currency.Gems = gems;
		// Combos of 5 then 3 leave HighestCombo at 5.
		Stats.Combo(5);
		Stats.Combo(3);
		// Highscore returns true only for a new record: 900 the first time, but not an equal 900
		// again.
		Assert.True(Stats.Highscore(900));
		Assert.False(Stats.Highscore(900));

		object semaphore = HudSemaphore.GetValue(null);
		BuildHud();
		BuildSettings();
		try
		{
			SettingsUI.Popup.Show();
			// Index 2 selects the third tab, which shows the stats panel.
			GameObject.Find("/Settings/PopupSettings/Tabs").GetComponent<tk2dUIToggleButtonGroup>().SelectedIndex = 2;
			string stats = "/Settings/PopupSettings/Content/Stats/";
			Assert.Equal("30", Text(stats + "CoinsSpent/Score"));
			Assert.Equal("7", Text(stats + "GemsCollected/Score"));
			Assert.Equal("5", Text(stats + "HighestCombo/Score"));
			Assert.Equal("900", Text(stats + "Highscore/Score"));
		}
		finally
		{
			World.Remove("Settings", "CurrencyHUD");
			HudSemaphore.SetValue(null, semaphore);
		}
	}

	[Fact]
	public void TheTotalScoreWaitsUntilGooglePlayTakesIt()
	{
		World.Start();
		SignOutGameService();
		DalrilinSocialPrefs.PendingHighscores = new Dictionary<string, int>();
		try
		{
			// Signed out, both reports stay pending. The single entry for the board holds 700, not
			// 500.
			DalrilinSocial.ReportHighscore("Total Score", 500);
			DalrilinSocial.ReportHighscore("Total Score", 700);
			// Three frames give any send a chance to run, proving nothing left while signed out.
			World.Frames(3);
			Assert.Equal(700, DalrilinSocialPrefs.PendingHighscores["Total Score"]);

			// After sign-in, the next report clears the whole pending map.
			Social.TestSignIn("g46", "Player 46");
			DalrilinSocial.ReportHighscore("Total Score", 900);
			World.Until(() => DalrilinSocialPrefs.PendingHighscores.Count == 0);
		}
		finally
		{
			SignOutGameService();
		}
	}

	// Logged out, the sign-in fails; signed in, the Graph name call names the player.
	[Fact]
	public void FacebookSignInSavesTheIdAndTheNameGraphAnswers()
	{
		World.Start();
		// Starts logged out, with the Facebook reward unclaimed and no saved id. The offer then
		// shows its reward, and the later success has to write the id.
		FB.TestSignOut();
		CurrencyPrefs.HasRewardedForFacebook = false;
		DalrilinSocialPrefs.Id = string.Empty;
		List<string> errors = new List<string>();
		Callback<string> onFail = e => errors.Add(e);
		DalrilinSocial.OnFacebookLoginFail += onFail;
		BuildSocial();
		try
		{
			SocialUI.PopupOffer.Show();
			// The offer shows freeGemRewards[1]'s amount with a leading plus sign.
			Assert.Equal("+" + Currency.config.freeGemRewards[1].amount, Text("/Social/PopupOffer/Amount"));
			// Signing in while Facebook is logged out raises one error starting "Facebook error:",
			// hides the offer and shows the fail popup.
			Click("/Social/PopupOffer/ButtonSignIn");
			World.Until(() => errors.Count == 1);
			Assert.StartsWith("Facebook error:", errors[0]);
			Assert.False(SocialUI.PopupOffer.IsVisible);
			Assert.True(SocialUI.PopupFail.IsVisible);
			Click("/Social/PopupFail/ButtonOK");
			// Waits until the fail popup's hide animation ends before the next sign-in.
			World.Until(() => !SocialUI.PopupFail.IsMoving);

			// With Facebook logged in, LoginWithFacebook reaches the success popup and saves id
			// u47 and name Player 47. No second error is raised.
			FB.TestSignIn("u47", "token47", "Player 47");
			DalrilinSocial.LoginWithFacebook();
			World.Until(() => SocialUI.PopupSuccess.IsVisible);
			Assert.True(FB.IsLoggedIn);
			Assert.Equal("u47", DalrilinSocialPrefs.Id);
			Assert.Equal("Player 47", DalrilinSocialPrefs.Name);
			Assert.Single(errors);
		}
		finally
		{
			DalrilinSocial.OnFacebookLoginFail -= onFail;
			FB.TestSignOut();
			World.Remove("Social");
		}
	}

	[Fact]
	public void SettingsLogoutSignsOutOfFacebookAndGoesToTheMenu()
	{
		World.Start();
		// The current level is reloaded in finally, because logging out switches to Menu.
		string level = Application.loadedLevelName;
		SignInFacebook("u48");
		DalrilinSocialPrefs.Name = "Player 48";
		object semaphore = HudSemaphore.GetValue(null);
		BuildHud();
		BuildSettings();
		bool loggedOut = false;
		Callback onLogout = () => loggedOut = true;
		DalrilinSocial.OnFacebookLogout += onLogout;
		try
		{
			SettingsUI.Popup.Show();
			string panel = "/Settings/PopupSettings/Content/Settings/";
			// While signed in, only the logout row is shown, and it carries the saved name.
			Assert.Null(GameObject.Find(panel + "FacebookLogin"));
			Assert.Equal("Player 48", Text(panel + "FacebookLogout/Name"));

			// The logout event has fired by the time Click returns. Facebook is logged out, the
			// popup is hidden and the login row replaces the logout row. Then the Menu level loads
			// and Main.Overlay turns inactive again.
			Click(panel + "FacebookLogout/ButtonLogout");
			Assert.True(loggedOut);
			Assert.False(FB.IsLoggedIn);
			Assert.False(SettingsUI.Popup.IsVisible);
			Assert.NotNull(GameObject.Find(panel + "FacebookLogin"));
			Assert.Null(GameObject.Find(panel + "FacebookLogout"));
			World.Until(() => Application.loadedLevelName == "Menu");
			World.Until(() => !Main.Overlay.activeSelf);
		}
		finally
		{
			DalrilinSocial.OnFacebookLogout -= onLogout;
			FB.TestSignOut();
			World.Remove("Settings", "CurrencyHUD");
			HudSemaphore.SetValue(null, semaphore);
			// Reloads the starting level and gives it one frame.
			Application.LoadLevel(level);
			World.Frames(1);
		}
	}

	// The game-services tab signs in; success flushes what waited.
	[Fact]
	public void GooglePlaySignInSendsThePendingReports()
	{
		World.Start();
		SignOutGameService();
		DalrilinSocialPrefs.PendingHighscores = new Dictionary<string, int>();
		DalrilinSocialPrefs.PendingAchievements = new List<string>();
		DalrilinSocialPrefs.Id = string.Empty;
		bool signedIn = false;
		Callback onSignIn = () => signedIn = true;
		DalrilinSocial.OnGameServiceLoginSuccess += onSignIn;
		try
		{
			// Signed out, all four reports stay pending: two achievement names and two board
			// names.
			DalrilinSocial.ReportAchievement("Combo Amateur");
			DalrilinSocial.ReportHighscore("Total Score", 1234);
			// Names the game services don't list have no id and stay pending.
			DalrilinSocial.ReportAchievement("No Such Achievement");
			DalrilinSocial.ReportHighscore("No Such Board", 1);
			World.Frames(3);
			Assert.Equal(2, DalrilinSocialPrefs.PendingAchievements.Count);
			Assert.Equal(2, DalrilinSocialPrefs.PendingHighscores.Count);

			// Asking to show achievements while signed out is what starts the sign-in here.
			DalrilinSocial.ShowAchievements();
			// The player picks an account while the sign-in dialog is up.
			Social.TestSignIn("g49", "Player 49");
			// After sign-in, the known names are sent and leave the lists. Only the unknown
			// achievement and the unknown board stay, one in each.
			World.Until(() => DalrilinSocialPrefs.PendingAchievements.Count == 1 && DalrilinSocialPrefs.PendingHighscores.Count == 1);
			Assert.Equal("No Such Achievement", DalrilinSocialPrefs.PendingAchievements[0]);
			Assert.True(DalrilinSocialPrefs.PendingHighscores.ContainsKey("No Such Board"));
			// Sign-in raised its event and saved the Google account's id and name.
			Assert.True(signedIn);
			Assert.Equal("g49", DalrilinSocialPrefs.Id);
			Assert.Equal("Player 49", DalrilinSocialPrefs.Name);
		}
		finally
		{
			DalrilinSocial.OnGameServiceLoginSuccess -= onSignIn;
			SignOutGameService();
		}
	}

	// The friends' list and the map's friends: the records friends pushed put each friend's avatar on the map at
	// the friend's level and the friends scored on the level into the list.
	[Fact]
	public void FriendsRecordsShowOnTheMapAndTheScoredOnesInTheListByScore()
	{
		World.Start();
		MenuTests.QuietMapStart();
		// Cloud sync's enabled flag, levels, scores and the HUD semaphore are all put back in
		// finally.
		bool enabled = ParseCloudSync.Instance.enabled;
		int level = GamePrefs.Level, last = GamePrefs.LevelLast;
		SmartList<int> scores = GamePrefs.Scores;
		object semaphore = HudSemaphore.GetValue(null);
		// The player me50 is signed in with three friends.
		SignInFacebook("me50");
		FB.TestAddFriends("Ann", "Bob", "Cid");
		try
		{
			// Each friend pushes its own scores from this device, then the player fetches them.
			string[] friends = { "Ann", "Bob", "Cid" };
			// Score arrays indexed by level: Ann reaches level 3 with 2000, Bob only levels 0 and
			// 1 with 9 each, and Cid level 3 with 1000.
			int[][] pushed = { new[] { 0, 0, 0, 2000 }, new[] { 9, 9 }, new[] { 0, 0, 0, 1000 } };
			// For each friend, replaces the local scores, connects to the cloud as that friend and
			// pushes, so each record is stored under its own user.
			for (int i = 0; i < 3; i++)
			{
				GamePrefs.Scores = new SmartList<int>();
				GamePrefs.Scores.AddRange(pushed[i]);
				ConnectCloud(friends[i]);
				ParseCloudSync.Push();
			}
			// The player's own record is 1500 on level 3 at level 0, and the fetch runs as me50.
			GamePrefs.Scores = new SmartList<int> { 0, 0, 0, 1500 };
			GamePrefs.Level = GamePrefs.LevelLast = 0;
			ConnectCloud("me50");
			DalrilinSocialPrefs.Name = "Player 50";
			FetchFriendsData();

			// Level 3 picks whose scores the friends list shows. Bob has no score there, so the
			// list holds only Ann, the player and Cid.
			SocialUI.Level = 3;
			MessagesPrefs.RequestTimes = new SmartDictionary<string, int>();
			// Cid was asked just now, so Cid's row can't be asked again. Ann's can.
			MessagesPrefs.RequestTimes["Cid"] = DateTimeExt.Timestamp;
			CurrencyPrefs.HasRewardedForFacebook = false;
			BuildHud();
			MenuTests.BuildMap(4);
			BuildSocial();
			Transform map = GameObject.Find("/LevelSelect/Map").transform;
			List<string> avatars = new List<string>();
			// Collects "user@x" for every map child with an avatar. In this map the rounded x
			// matches the level: the player is at 0, Ann and Cid at 3 and Bob at 1.
			for (int i = 0; i < map.childCount; i++)
			{
				GameObject avatar = map.GetChild(i).gameObject.FindChild("Avatar");
				if (avatar != null)
					avatars.Add(avatar.GetComponent<AvatarView>().UserID + "@" + Math.Round(map.GetChild(i).localPosition.x));
			}
			Assert.Equal(new[] { "me50@0", "Ann@3", "Bob@1", "Cid@3" }, avatars);

			// A view switched to another user mid-download keeps each picture under its own user.
			AvatarView view = map.gameObject.GetComponentInChildren<AvatarView>();
			// GUID-based ids can't already be in the shared static cache. Switching to the second
			// id at once leaves the first download in flight.
			string first = "u50a-" + Guid.NewGuid().ToString("N"), second = "u50b-" + Guid.NewGuid().ToString("N");
			view.UserID = first;
			view.UserID = second;
			System.Collections.IDictionary cache = (System.Collections.IDictionary)typeof(AvatarView).GetField("cache", Hidden).GetValue(null);
			// Waits, with a limit of 2, for the second picture. Two more frames later the first
			// one is cached under its own id too.
			World.Until(() => cache.Contains(second), 2);
			World.Frames(2);
			Assert.True(cache.Contains(first));

			SocialUI.PopupFacebook.Show(true);
			Transform players = GameObject.Find("/Social/PopupFacebook/Offset/Connected/Players").transform;
			Assert.Equal(3, players.childCount);
			// Child order need not match rank, so rows are placed by their 1-based Position.
			PlayerView[] rows = new PlayerView[3];
			for (int i = 0; i < 3; i++)
			{
				PlayerView row = players.GetChild(i).GetComponent<PlayerView>();
				rows[row.Position - 1] = row;
			}
			// Ranked by score: Ann 2000, the player 1500, Cid 1000. Only Ann can be asked.
			Assert.Equal(new[] { "Ann", "Player 50", "Cid" }, Array.ConvertAll(rows, r => r.Name));
			Assert.Equal(new[] { 2000, 1500, 1000 }, Array.ConvertAll(rows, r => r.Score));
			Assert.Equal(new[] { true, false, false }, Array.ConvertAll(rows, r => r.CanAsk));

			SocialUI.PopupFacebook.Hide();
			World.Until(() => !SocialUI.PopupFacebook.IsMoving);
			// After signing out, the connected section is gone. The not-connected section shows
			// the reward and the player's own row with 1500 and no ask.
			FB.TestSignOut();
			SocialUI.PopupFacebook.Show(true);
			Assert.Null(GameObject.Find("/Social/PopupFacebook/Offset/Connected"));
			Assert.Equal("+" + Currency.config.freeGemRewards[1].amount, Text("/Social/PopupFacebook/Offset/NotConnected/Amount"));
			PlayerView me = GameObject.Find("/Social/PopupFacebook/Offset/NotConnected/\u041c\u0435").GetComponent<PlayerView>();
			Assert.Equal(1500, me.Score);
			Assert.False(me.CanAsk);
		}
		finally
		{
			FB.TestSignOut();
			ParseCloudSync.Instance.enabled = enabled;
			GamePrefs.Scores = scores;
			GamePrefs.Level = level;
			GamePrefs.LevelLast = last;
			World.Remove("Social", "LevelSelect", "CurrencyHUD");
			HudSemaphore.SetValue(null, semaphore);
		}
	}

	[Fact]
	public void InviteFriendsSendsTheRequestAndLogsIt()
	{
		World.Start();
		SignInFacebook("u51");
		BuildSocial();
		try
		{
			SocialUI.PopupFacebook.Show(true);
			Click("/Social/PopupFacebook/Offset/Connected/ButtonInviteFriends");
			List<AnalyticsEvent> events = DalrilinAnalyticsPrefs.List;
			// The click logs an InviteFriends analytics event as the newest entry in the list.
			Assert.Equal("InviteFriends", events[events.Count - 1].name);
		}
		finally
		{
			FB.TestSignOut();
			World.Remove("Social");
		}
	}

	// A friend's ask, sent through the request dialog, and another's gift come into the Graph
	// inbox; Send answers the ask into the friend's inbox, and accepted requests leave the inbox.
	[Fact]
	public void AskingStampsTheFriendAndInboxRowsSendOrTakeEnergy()
	{
		World.Start();
		// u52 has friends Dee and Eve. Switching sign-in lets each of them send to u52.
		SignInFacebook("u52");
		FB.TestAddFriends("Dee", "Eve");
		MessagesPrefs.RequestTimes = new SmartDictionary<string, int>();
		// Dee's ask stamps RequestTimes for u52 with the current time, give or take 5 seconds.
		SignInFacebook("Dee");
		Messages.AskForEnergy();
		Assert.InRange(MessagesPrefs.RequestTimes["u52"], DateTimeExt.Timestamp - 5, DateTimeExt.Timestamp);
		SignInFacebook("Eve");
		Messages.SendEnergy(new[] { "u52" });

		// Back as u52 with energy enabled, its timer at now and 2 energy, the inbox is fetched.
		SignInFacebook("u52");
		CurrencyPrefs.EnergyDisabled = false;
		CurrencyPrefs.EnergyTime = DateTimeExt.Timestamp;
		Currency.Energy = 2;
		FetchInbox();
		BuildMessages();
		try
		{
			MessagesUI.Popup.Show();
			Transform list = GameObject.Find("/Messages/PopupMessages/ListMessages").transform;
			// Two rows: Dee's ask, labelled with the send strings, and Eve's gift, labelled with
			// the receive button.
			Assert.Equal(2, list.childCount);
			GameObject ask = list.GetChild(0).gameObject, gift = list.GetChild(1).gameObject;
			Assert.Equal("Dee", ask.FindChild("Name").GetComponent<tk2dTextMesh>().text);
			Assert.Equal(DalrilinLocale.Get("Messages:Request:Send:Button"), ask.FindChild("Button/Label").GetComponent<tk2dTextMesh>().text);
			Assert.Equal(DalrilinLocale.Get("Messages:Request:Send:Description"), ask.FindChild("Description").GetComponent<tk2dTextMesh>().text);
			Assert.Equal(DalrilinLocale.Get("Messages:Request:Receive:Button"), gift.FindChild("Button/Label").GetComponent<tk2dTextMesh>().text);

			// Answering the ask costs no energy and removes it, leaving only Eve's gift with data
			// "send".
			ask.FindChild("Button").GetComponent<tk2dUIItem>().SimulateClick();
			Assert.Equal(2, Currency.Energy);
			Assert.Equal(new[] { "Eve:send" }, Inbox());
			// Taking the gift raises energy from 2 to 3 and empties the requests. The rows
			// disappear over the next frames.
			gift.FindChild("Button").GetComponent<tk2dUIItem>().SimulateClick();
			Assert.Equal(3, Currency.Energy);
			Assert.Empty(Messages.RequestsData);
			World.Until(() => list.childCount == 0);

			// A new fetch from Graph is still empty, so the accepted requests were deleted there.
			FetchInbox();
			Assert.Empty(Messages.RequestsData);
			// Signed in as Dee, the answer arrives as "u52:send". It is then deleted so Dee's
			// inbox ends empty.
			SignInFacebook("Dee");
			FetchInbox();
			Assert.Equal(new[] { "u52:send" }, Inbox());
			Messages.DeleteRequest(Messages.RequestsData[0].ID);
		}
		finally
		{
			FB.TestSignOut();
			World.Remove("Messages");
		}
	}

	// Same device, other progress in the cloud: the conflict popup; keeping local pushes it.
	[Fact]
	public void ACloudConflictAsksAndKeepingLocalPushesIt()
	{
		World.Start();
		int level = GamePrefs.Level;
		bool enabled = ParseCloudSync.Instance.enabled;
		BuildSocial();
		try
		{
			// At level 4, a fresh user has no udid yet. The coin change makes a push that stores
			// progress as Level+1, "5", and this device's udid.
			GamePrefs.Level = 4;
			ConnectCloud("u53-" + Guid.NewGuid().ToString("N"));
			Assert.False(ParseUser.CurrentUser.Keys.Contains("udid"));
			Currency.Coins += 1;
			Assert.Equal("5", ParseUser.CurrentUser["progress"]);
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, ParseUser.CurrentUser["udid"]);

			// Local level 6 reads "Level 7" while the cloud has "Level 5". The restored start-up
			// sees they differ on this same device and shows the conflict popup.
			GamePrefs.Level = 6;
			FacebookRestored();
			World.Until(() => SocialUI.PopupConflict.IsVisible);
			Assert.Equal(SystemInfo.deviceModel, Text("/Social/PopupConflict/LabelDevice"));
			Assert.Equal("Level 7", Text("/Social/PopupConflict/LabelProgressLocal"));
			Assert.Equal("Level 5", Text("/Social/PopupConflict/LabelProgressRemote"));

			// Keeping local closes the popup and pushes "7".
			Click("/Social/PopupConflict/ButtonKeepLocal");
			Assert.False(SocialUI.PopupConflict.IsVisible);
			Assert.Equal("7", ParseUser.CurrentUser["progress"]);
		}
		finally
		{
			FB.TestSignOut();
			GamePrefs.Level = level;
			ParseCloudSync.Instance.enabled = enabled;
			World.Remove("Social");
		}
	}

	[Fact]
	public void FriendsDataIsFetchedOncePerInterval()
	{
		World.Start();
		bool enabled = ParseCloudSync.Instance.enabled;
		int refreshed = 0;
		Callback onRefreshed = () => refreshed++;
		ParseCloudSync.OnFriendsDataRefreshed += onRefreshed;
		try
		{
			ConnectCloud("u54");
			// Waits out a fetch another test may have made in the last 60 s.
			World.Until(() => { ParseCloudSync.RequestFriendsData(); return refreshed > 0; }, 70);
			// No friends have pushed data for u54, so the data is an empty JSON array.
			Assert.Equal("[]", ParseCloudSync.FriendsData);
			// A second request right after the first doesn't fetch again, so the event count stays
			// at 1.
			ParseCloudSync.RequestFriendsData();
			World.Frames(3);
			Assert.Equal(1, refreshed);
		}
		finally
		{
			ParseCloudSync.OnFriendsDataRefreshed -= onRefreshed;
			FB.TestSignOut();
			ParseCloudSync.Instance.enabled = enabled;
		}
	}

	[Fact]
	public void EveryThirdLevelCompleteShowsAnInterstitial()
	{
		World.Start();
		// Serves the bundled config and zeroes the counters, so counts start fresh.
		ServeAdConfig();
		DalrilinAdPrefs.Occurances = new SmartDictionary<string, int>();
		// Two LevelComplete calls only count up to 2. The third shows the interstitial and resets
		// the count to 0.
		string log = Logged(() =>
		{
			DalrilinAd.ShowInterstitial("LevelComplete");
			DalrilinAd.ShowInterstitial("LevelComplete");
		});
		Assert.DoesNotContain("Show Supersonic", log);
		Assert.Equal(2, DalrilinAdPrefs.Occurances["LevelComplete"]);
		log = Logged(() => DalrilinAd.ShowInterstitial("LevelComplete"));
		Assert.Contains("[Supersonic stand-in]: showInterstitial", log);
		Assert.Equal(0, DalrilinAdPrefs.Occurances["LevelComplete"]);
	}

	// Rule: occurrences are counted per name; names not in the config are counted but show nothing.
	[Fact]
	public void AdOccurrencesAreCountedApartPerName()
	{
		World.Start();
		ServeAdConfig();
		DalrilinAdPrefs.Occurances = new SmartDictionary<string, int>();
		string log = Logged(() =>
		{
			// LevelComplete reaches 3 once and shows. LevelLost stops at 2. Shop reaches 3 but
			// shows nothing.
			foreach (string name in new[] { "LevelComplete", "LevelLost", "LevelComplete", "LevelLost", "Shop", "Shop", "Shop", "LevelComplete" })
				DalrilinAd.ShowInterstitial(name);
		});
		// Splitting on the marker gives one more piece than it occurs, so 2 pieces mean exactly
		// one show.
		Assert.Equal(2, log.Split(new[] { "Show Supersonic" }, StringSplitOptions.None).Length);
		Assert.Equal(0, DalrilinAdPrefs.Occurances["LevelComplete"]);
		Assert.Equal(2, DalrilinAdPrefs.Occurances["LevelLost"]);
		Assert.Equal(3, DalrilinAdPrefs.Occurances["Shop"]);
		// A third LevelLost shows and resets that count on its own.
		log = Logged(() => DalrilinAd.ShowInterstitial("LevelLost"));
		Assert.Contains("Show Supersonic", log);
		Assert.Equal(0, DalrilinAdPrefs.Occurances["LevelLost"]);
	}

	[Fact]
	public void NoRewardedVideoIsPlayedWithoutAnAd()
	{
		World.Start();
		// With no video available, ShowVideo logs no playAd call.
		Assert.False(DalrilinAd.HasVideoAvailable);
		Assert.DoesNotContain("playAd", Logged(() => DalrilinAd.ShowVideo()));
	}

	[Fact]
	public void LevelOneCompletesItsTapjoyAction()
	{
		World.Start();
		// Action maps the name "Level 1" to the ActionComplete(LEVEL_1) call.
		Assert.Contains("ActionComplete(LEVEL_1)", Logged(() => DalrilinAd.Action("Level 1")));
	}

	// Helpers -------------------------------------------------------------------------------------

	static readonly FieldInfo HudSemaphore = typeof(CurrencyHUD).GetField("semaphore", Hidden);

	/// <summary>
	/// Adds a component to the object World.Make gives for the path, and returns it.
	/// </summary>
	static T Add<T>(string path) where T : Component
	{
		return World.Make(path).AddComponent<T>();
	}

	/// <summary>
	/// Adds the same component type at each path under root.
	/// </summary>
	static void Add<T>(string root, params string[] paths) where T : Component
	{
		foreach (string path in paths)
			Add<T>(root + path);
	}

	static string Text(string path)
	{
		// If nothing is found at the path, GameObject.Find returns null and this throws
		// NullReferenceException.
		return GameObject.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	static void Click(string path)
	{
		GameObject.Find(path).GetComponent<tk2dUIItem>().SimulateClick();
	}

	/// <summary>
	/// What Console.Out (the Debug.Log of the stand-ins) printed meanwhile; with until, frames go on
	/// until the print holds what it looks for (another thread may still print).
	/// </summary>
	internal static string Logged(Action action, Func<string, bool> until = null)
	{
		// Console output goes to a synchronized writer because other threads may print. Locking
		// that writer while reading keeps the read from overlapping a write.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		TextWriter writer = TextWriter.Synchronized(log);
		Console.SetOut(writer);
		try
		{
			action();
			if (until != null) NetTests.UntilThreads(() => { lock (writer) return until(log.ToString()); });
		}
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	/// <summary>
	/// Logged in to the Facebook stand-in as this account (its name the id), as a login the SDK and
	/// the prefs kept from an earlier run.
	/// </summary>
	static void SignInFacebook(string user)
	{
		// Signs in with token and name derived from the user, then logs in with an empty callback.
		// The prefs id is set as if it were saved earlier.
		FB.TestSignIn(user, "token-" + user, user);
		FB.Login("email,user_friends", r => { });
		DalrilinSocialPrefs.Id = user;
	}

	/// <summary>
	/// The start-up path for a login the SDK kept: DalrilinSocial.Awake's FB.Init answers logged
	/// in and raises OnFacebookLoginSuccess (the only success path offline).
	/// </summary>
	static void FacebookRestored()
	{
		// AddComponent runs DalrilinSocial's Awake at once. Destroy takes effect later, and the
		// frame lets the start-up callbacks run.
		GameObject start = new GameObject("SocialTestsStart");
		start.AddComponent<DalrilinSocial>();
		UnityEngine.Object.Destroy(start);
		World.Frames(1);
	}

	/// <summary>Google Play signed out again (the Social stand-in's own reset).</summary>
	static void SignOutGameService()
	{
		// Invoke with a null target calls the private static Reset.
		typeof(Social).GetMethod("Reset", Hidden).Invoke(null, null);
	}

	/// <summary>ParseCloudSync enabled (as the menu does) and logged in to Parse as this user.</summary>
	static void ConnectCloud(string user)
	{
		SignInFacebook(user);
		// Keeps the previous Parse user so the wait can tell when the login has produced a new
		// one.
		ParseUser before = ParseUser.CurrentUser;
		ParseCloudSync.Instance.enabled = true;
		FacebookRestored();
		World.Until(() => ParseUser.CurrentUser != before);
	}

	/// <summary>ParseCloudSync's friends data fetched anew, once a fetch in the last 60 s is waited out.</summary>
	static void FetchFriendsData()
	{
		bool refreshed = false;
		Callback onRefreshed = () => refreshed = true;
		ParseCloudSync.OnFriendsDataRefreshed += onRefreshed;
		// Asks again on every step until the refresh event fires, which lets any fetch within the
		// interval run out.
		World.Until(() => { ParseCloudSync.RequestFriendsData(); return refreshed; }, 70);
		ParseCloudSync.OnFriendsDataRefreshed -= onRefreshed;
	}

	/// <summary>Messages' requests fetched from Graph for the user logged in.</summary>
	static void FetchInbox()
	{
		bool changed = false;
		Callback onChanged = () => changed = true;
		// Subscribes before GetRequests so a change raised at once is still caught.
		Messages.OnRequestsDataChanged += onChanged;
		Messages.GetRequests();
		World.Until(() => changed);
		Messages.OnRequestsDataChanged -= onChanged;
	}

	/// <summary>Messages' requests as "sender:data".</summary>
	static string[] Inbox()
	{
		List<string> requests = new List<string>();
		foreach (RequestData request in Messages.RequestsData)
			requests.Add(request.FromName + ":" + request.Data);
		return requests.ToArray();
	}

	/// <summary>The bundled ad config (enabled), served again so other tests' configs don't count.</summary>
	static void ServeAdConfig()
	{
		// Copies the bundled config into the served folder and zeroes TimeModified, so the next
		// authentication takes this config.
		string file = Path.Combine(World.Configs, "ads_Android Google.json");
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "ads_Android Google.json"), file, true);
		// An old date, so a config another test serves later is still newer.
		File.SetLastWriteTimeUtc(file, new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		DalrilinAdPrefs.TimeModified = 0;
		try
		{
			// Game time runs fast here: 300 s of frames leave the server seconds to come up.
			World.Until(() => DalrilinNet.Socket.IsConnected, 300);
			// Authenticates only once the socket is connected, then waits until the config has set
			// TimeModified.
			DalrilinNet.AuthenticateWithDevice();
			World.Until(() => DalrilinAdPrefs.TimeModified != 0, 300);
		}
		finally
		{
			// The served copy is deleted even on failure, so later tests don't get it.
			File.Delete(file);
		}
	}

	static void BuildHud()
	{
		string hud = "/CurrencyHUD/CurrencyHUD/";
		// The HUD's children exist before CurrencyHUD is added, so its Awake finds them.
		Add<tk2dTextMesh>(hud, "Left/CoinsBoard/ValueText", "Left/GemsBoard/ValueText", "EnergyBoard/ValueText", "EnergyBoard/Next");
		Add<tk2dUIItem>(hud, "Left/CoinsBoard/ButtonPlus", "Left/GemsBoard/ButtonPlus", "Left/FreeGems/Button", "EnergyBoard/ButtonPlus", "Left/CoinsBoard/Requests");
		Add<CurrencyHUD>("/CurrencyHUD");
	}

	/// <summary>The Achievements scene; gives the notification, which hides itself on the next frame.</summary>
	static GameObject BuildAchievements()
	{
		string popup = "/Achievements/PopupAchievements/";
		Add<Popup>("/Achievements/PopupAchievements");
		Add<tk2dUIItem>(popup, "TabGameServicesAchievements", "TabGameServicesHighscores", "ListAchievements/#0/ButtonGo", "ButtonClose");
		Add<tk2dSprite>(popup, "TabGameServicesAchievements/Icon", "TabGameServicesHighscores/Icon");
		Add<tk2dTextMesh>(popup, "TabAchievements/CompletedCount");
		// Builds AddComponent for the AchievementView type, taken by name from AchievementsUI's
		// assembly.
		MethodInfo addView = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(typeof(AchievementsUI).Assembly.GetType("AchievementView"));
		// One row per configured achievement, each with its texts, progress bar, reward, Claim
		// button and three stars.
		for (int i = 0; i < Achievements.config.achievements.Length; i++)
		{
			string row = popup + "ListAchievements/#" + i + "/";
			Add<tk2dTextMesh>(row, "Title", "Description", "Progress/Text", "Reward/Count");
			Add<tk2dUIProgressBar>(row + "Progress");
			Add<tk2dSprite>(row + "Reward/Icon");
			Add<RewardView>(row + "Reward");
			Add<tk2dUIItem>(row + "Claim");
			for (int s = 0; s < 3; s++)
				World.Make(row + "Ribbon/Star #" + s);
			addView.Invoke(World.Make(row), null);
		}
		string inner = "/Achievements/AchievementNotification/OffsetOutter/OffsetInner/";
		Add<tk2dTextMesh>(inner + "Title");
		for (int s = 0; s < 3; s++)
			World.Make(inner + "Ribbon/Star #" + s);
		// The notification is added after its title and stars, and AchievementsUI after that. The
		// final frame lets them start.
		GameObject notification = Add<AchievementNotification>("/Achievements/AchievementNotification").gameObject;
		Add<AchievementsUI>("/Achievements");
		World.Frames(1);
		return notification;
	}

	static void BuildSettings()
	{
		string popup = "/Settings/PopupSettings/", settings = popup + "Content/Settings/";
		Add<Popup>("/Settings/PopupSettings");
		Add<tk2dUIToggleButtonGroup>(popup + "Tabs");
		Add<tk2dUIToggleButton>(settings, "ToggleSound", "ToggleMusic");
		Add<tk2dTextMesh>(settings, "Language", "FacebookLogin/Earn", "FacebookLogout/Name");
		Add<tk2dUIItem>(settings, "ButtonNextLanguage", "ButtonPreviousLanguage", "ButtonHelp", "ButtonRestore", "FacebookLogin/ButtonLogin", "FacebookLogout/ButtonLogout");
		Add<tk2dUIItem>(popup + "Content/Social/", "ButtonZA", "ButtonGP", "ButtonFB", "ButtonReport", "ButtonSuggestion", "ButtonMail", "ButtonRate");
		// One score text per stat shown in the Stats tab.
		foreach (string stat in new[] { "Games", "Points", "Stars", "LevelsWon", "LevelsLost", "Matches", "HighestCombo", "HighestChain",
			"PlayTime", "EnergySpent", "CoinsCollected", "CoinsSpent", "GemsCollected", "GemsSpent", "PowerUpsUsed", "Highscore" })
			Add<tk2dTextMesh>(popup + "Content/Stats/" + stat + "/Score");
		Add<tk2dTextMesh>(popup + "LabelGameVersion");
		Add<tk2dUIItem>(popup + "ButtonClose");
		Add<SettingsUI>("/Settings");
		World.Frames(1);
	}

	/// <summary>A PlayerView row with its children.</summary>
	static void Player(string path)
	{
		// The avatar sprite and view share one object. PlayerView is added last so its children
		// already exist.
		Add<tk2dSpriteFromTexture>(path + "/AvatarFrame/Avatar");
		Add<AvatarView>(path + "/AvatarFrame/Avatar");
		Add<tk2dTextMesh>(path + "/", "Position", "Name", "Score");
		Add<tk2dUIItem>(path + "/ButtonAsk");
		Add<PlayerView>(path);
	}

	static void BuildSocial()
	{
		string facebook = "/Social/PopupFacebook/Offset/";
		// A row prototype outside the popup, plus a player row inside the not-connected section.
		Player("/Social/Prototypes/Player");
		Add<Popup>("/Social/PopupFacebook");
		Add<tk2dClipping>(facebook + "Connected");
		Add<tk2dUIDragExItem>(facebook + "Connected/Players");
		Add<tk2dUIItem>(facebook, "Connected/ButtonInviteFriends", "NotConnected/ButtonFacebook");
		Add<tk2dTextMesh>(facebook + "NotConnected/Amount");
		Player(facebook + "NotConnected/\u041c\u0435");
		foreach (string name in new[] { "PopupOffer", "PopupSuccess", "PopupFail", "PopupConflict" })
			Add<Popup>("/Social/" + name);
		Add<tk2dTextMesh>("/Social/", "PopupOffer/Amount", "PopupConflict/LabelDevice", "PopupConflict/LabelProgressLocal", "PopupConflict/LabelProgressRemote");
		Add<tk2dUIItem>("/Social/", "PopupOffer/ButtonNotNow", "PopupOffer/ButtonSignIn", "PopupSuccess/ButtonOK", "PopupFail/ButtonOK",
			"PopupConflict/ButtonKeepLocal", "PopupConflict/ButtonKeepRemote");
		Add<SocialUI>("/Social");
		World.Frames(1);
	}

	static void BuildMessages()
	{
		// The request row prototype, with RequestView added after its children.
		string request = "/Messages/Prototypes/#? Request/";
		Add<tk2dSpriteFromTexture>(request + "AvatarFrame/Avatar");
		Add<AvatarView>(request + "AvatarFrame/Avatar");
		Add<tk2dTextMesh>(request, "Name", "Description", "Button/Label");
		Add<tk2dUIItem>(request + "Button");
		Add<RequestView>("/Messages/Prototypes/#? Request");
		Add<Popup>("/Messages/PopupMessages");
		Add<tk2dClipping>("/Messages/PopupMessages");
		Add<tk2dUIItem>("/Messages/PopupMessages/ButtonClose");
		Add<tk2dUIDragExItem>("/Messages/PopupMessages/ListMessages");
		Add<MessagesUI>("/Messages");
		World.Frames(1);
	}
}
