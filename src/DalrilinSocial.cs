/*
 * Wraps Facebook login and the Unity social platform, activated as Google Play Games, and reports
 * results through static events. Scores and achievements are first recorded as pending in
 * DalrilinSocialPrefs. They are removed from there only when the platform reports success, so
 * anything reported while signed out, or that failed, is sent again on the next successful
 * authentication. Facebook login runs as a coroutine that waits for SDK initialization, for the
 * login callback and for a Graph API request for the user's name. It then stores the resulting id
 * and name in DalrilinSocialPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class DalrilinSocial : DalrilinSingleton<DalrilinSocial>
{
	[Serializable]
	public class Highscore
	{
		public string name;
		public string googlePlayGamesID;
		public string appleGameCenterID;
	}

	[Serializable]
	public class Achievement
	{
		public string name;
		public string googlePlayGamesID;
		public string appleGameCenterID;
	}
	
	[SerializeField] bool authenticateGameServiceOnStart;
	/// <summary>
	/// Seconds, summed from frame times, that CoroutineLogin waits for FB.Init before failing.
	/// </summary>
	[SerializeField] float facebookInitializeTimeout = 5f;
	[SerializeField] string facebookScope = "email,user_friends";

	[SerializeField] List<Highscore> highscores = new List<Highscore>();
	[SerializeField] List<Achievement> achievements = new List<Achievement>();
	
	bool isFacebookInitialized;
	/// <summary>
	/// Filled by the login callback; CoroutineLogin polls it until it is non-null.
	/// </summary>
	FBResult resultLogin;

	public static event Callback OnFacebookLoginSuccess = () => {};
	public static event Callback<string> OnFacebookLoginFail = (string a) => {};
	public static event Callback OnFacebookLogout = () => {};
	public static event Callback OnGameServiceLoginSuccess = () => {};
	public static event Callback OnGameServiceLoginFail = () => {};

	public static bool IsLoggedInFacebook
	{
		get { return FB.IsLoggedIn; }
	}

	public static bool IsLoggedInGameService
	{
		get { return Social.localUser.authenticated; }
	}

	/// <summary>
	/// Holds the id stored by Facebook login, or the game-service id when game-service sign-in
	/// found no id already set.
	/// </summary>
	public static string ID
	{
		get { return DalrilinSocialPrefs.Id; }
	}

	public static string Name
	{
		get { return DalrilinSocialPrefs.Name; }
	}

	public static void ShowHighscores()
	{
		if(!Social.localUser.authenticated)
		{
			// When the user is not signed in, authentication starts instead, and its callback
			// opens the leaderboard UI if it succeeds.
			Social.localUser.Authenticate(Instance.Social_OnLeaderboardAuthenticateDone);
			return;
		}

		Social.Active.ShowLeaderboardUI();
	}
	
	public static void ShowAchievements()
	{
		if(!Social.localUser.authenticated)
		{
			Social.localUser.Authenticate(Instance.Social_OnAchievementsAuthenticateDone);
			return;
		}
		
		Social.Active.ShowAchievementsUI();
	}

	public static void ReportHighscore(string name, int value)
	{
		// Only the latest value for each name is kept pending.
		if(DalrilinSocialPrefs.PendingHighscores.ContainsKey(name))
			DalrilinSocialPrefs.PendingHighscores[name] = value;
		else
			DalrilinSocialPrefs.PendingHighscores.Add(name, value);
		
		// While signed out the value only waits; Social_OnAuthenticateDone sends every pending
		// entry after sign-in.
		if(!Social.localUser.authenticated) return;

		Instance.ReportHighscoreInternal(name, value);
	}
	
	public static void ReportAchievement(string name)
	{
		DalrilinSocialPrefs.PendingAchievements.Add(name);
		
		if(!Social.localUser.authenticated) return;

		Instance.ReportAchievementInternal(name);
	}
	
	public static void LoginWithFacebook()
	{		
		Coroutine.Create(Instance.CoroutineLogin());
	}
	
	public static void Logout()
	{
		FB.Logout();
		OnFacebookLogout();
	}

	void Awake()
	{
		FB.Init(FB_OnInitComplete);
	}
	
	void Start()
	{
		GooglePlayGames.PlayGamesPlatform.Activate();
		// Any failed authentication sets HasCancelledGameServiceLogin, so automatic sign-in is
		// skipped for as long as that stored flag stays set.
		if (authenticateGameServiceOnStart && !DalrilinSocialPrefs.HasCancelledGameServiceLogin)
		{
			Social.Active.Authenticate(Social.localUser, Social_OnAuthenticateDone);
		}
	}

	void FB_OnInitComplete()
	{
		isFacebookInitialized = true;
		// A session that is already open when initialization finishes counts as a login success.
		if(FB.IsLoggedIn)
			OnFacebookLoginSuccess();
	}

	void FB_OnLoginComplete(FBResult result)
	{
		resultLogin = result;
	}

	void Social_OnAuthenticateDone(bool success)
	{
		if (!success)
		{
			OnGameServiceLoginFail();
			DalrilinSocialPrefs.HasCancelledGameServiceLogin = true;
			return;
		}
		
		OnGameServiceLoginSuccess();
		
		// An existing id, such as one set by Facebook login, is kept.
		if(DalrilinSocialPrefs.Id == string.Empty)
		{
			DalrilinSocialPrefs.Id = Social.Active.localUser.id;
			DalrilinSocialPrefs.Name = Social.Active.localUser.userName;
		}
		
		// Every pending entry is sent again; each is removed only in its own success callback.
		foreach(KeyValuePair<string, int> kvp in DalrilinSocialPrefs.PendingHighscores)
			ReportHighscoreInternal(kvp.Key, kvp.Value);
		
		for(int i = 0; i < DalrilinSocialPrefs.PendingAchievements.Count; i++)
			ReportAchievementInternal(DalrilinSocialPrefs.PendingAchievements[i]);
	}
	
	void Social_OnLeaderboardAuthenticateDone(bool success)
	{
		Social_OnAuthenticateDone(success);
		if(!success) return;
		
		Social.Active.ShowLeaderboardUI();
	}
	
	void Social_OnAchievementsAuthenticateDone(bool success)
	{
		Social_OnAuthenticateDone(success);
		if(!success) return;
		
		Social.ShowAchievementsUI();
	}
	
	void ReportHighscoreInternal(string name, int score)
	{
		Highscore highscore = highscores.Find(x => x.name == name);
		// A name missing from the list stays pending; it has no id to report to.
		if(highscore == null) return;

		// Reports use only the Google Play Games id.
		string id = highscore.googlePlayGamesID;
		Social.Active.ReportScore(score, id, (bool success) =>
		{
			if (!success) return;
			
			DalrilinSocialPrefs.PendingHighscores.Remove(name);
		});
	}

	void ReportAchievementInternal(string name)
	{
		Achievement achievement = achievements.Find(x => x.name == name);
		if(achievement == null) return;

		string id = achievement.googlePlayGamesID;
		// Achievements are always reported as fully complete (1.0).
		double progress = 1.0;
		Social.Active.ReportProgress(id, progress, (bool success) =>
		{
			if (!success) return;

			DalrilinSocialPrefs.PendingAchievements.Remove(name);
		});
	}
	
	IEnumerator CoroutineLogin()
	{
		if(!isFacebookInitialized)
		{
			FB.Init(FB_OnInitComplete);
			
			float time = 0f;
			// Example: with the default timeout of 5 at 60 frames per second, the wait gives up
			// after about 300 frames.
			while(time < facebookInitializeTimeout && !isFacebookInitialized)
			{
				yield return null;
				time += Time.deltaTime;
			}
		}
		
		if(!isFacebookInitialized)
		{
			OnFacebookLoginFail("Failed to initialize Facebook.");
			yield break;
		}
		
		resultLogin = null;
		FB.Login(facebookScope, FB_OnLoginComplete);
		while(resultLogin == null)
			yield return null;
		
		// Fails when the SDK reports an error or when the user is still not logged in afterwards,
		// for example after cancelling.
		if(!string.IsNullOrEmpty(resultLogin.Error) || !FB.IsLoggedIn)
		{
			OnFacebookLoginFail("Facebook error: " + resultLogin.Error);
			yield break;
		}

		// Get user id and name
		WWW www = new WWW("https://graph.facebook.com/v2.1/" + FB.UserId + "?fields=name&access_token=" + FB.AccessToken);
		// Waits for the Graph API request for the user's name to finish.
		yield return www;

		if(www.error != null)
		{
			// When the name lookup fails, the Facebook session is closed before the failure is
			// reported.
			FB.Logout();
			OnFacebookLoginFail("WWW error: " + www.error);
			yield break;
		}

		JSON json = JSON.Parse(www.text);
		// Overwrites any id stored by game-service sign-in.
		DalrilinSocialPrefs.Id = FB.UserId;
		DalrilinSocialPrefs.Name = (string)json["name"];
		
		OnFacebookLoginSuccess();
	}
}
