/*
 * Drives the level-complete popup. On level completion it shows any pending gift first and the
 * popup after it. When the popup opens, it pays out coins for newly earned stars and collected
 * horseshoes, grants energy, records the best star count and animates the rewards. The payout is
 * computed up front in Popup_OnShow, and CoroutineCoins only replays it on screen. Awake fills the
 * fields from fixed scene paths, and OnEnable and OnDisable attach and detach the handlers in
 * matching pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLevelCompleteUI : SingletonBehaviour<GameLevelCompleteUI>
{
	tk2dTextMesh textMeshCurrentLevel;
	List<tk2dSprite> stars;

	tk2dTextMesh textMeshEnergy;
	tk2dTextMesh textMeshCoins;
	tk2dTextMesh textMeshScore;
	
	List<tk2dSprite> spritesHorseshoes;
	List<tk2dTextMesh> textMeshesHorseshoes;
	
	tk2dUIItem buttonMenu;
	tk2dUIItem buttonStore;
	tk2dUIItem buttonRestart;
	tk2dUIItem buttonNext;

	// ============================================================================================
	// Popup
	// ============================================================================================

	public static Popup Popup
	{
		get;
		set;
	}

	void Awake()
	{
		// Awake runs before OnEnable, so these fields are ready when the handlers are attached
		// there.
		Popup = Popup.Find("/Game/PopupLevelComplete");

		textMeshCurrentLevel = GameObject.Find("/Game/PopupLevelComplete/Content/CurrentLevel").GetComponent<tk2dTextMesh>();

		stars = new List<tk2dSprite>();
		
		for (int i = 0; i < 3; i++)
		{
			tk2dSprite sprite = GameObject.Find("/Game/PopupLevelComplete/Content/Stars/#" + i).GetComponent<tk2dSprite>();
			stars.Add(sprite);
		}
		
		textMeshEnergy = GameObject.Find("/Game/PopupLevelComplete/Content/Rewards/Energy/Amount").GetComponent<tk2dTextMesh>();
		textMeshCoins = GameObject.Find("/Game/PopupLevelComplete/Content/Rewards/Coins/Amount").GetComponent<tk2dTextMesh>();
		textMeshScore = GameObject.Find("/Game/PopupLevelComplete/Content/Rewards/Score").GetComponent<tk2dTextMesh>();

		spritesHorseshoes = new List<tk2dSprite>();
		textMeshesHorseshoes = new List<tk2dTextMesh>();
		
		for (int i = 0; i < 5; i++)
		{
			tk2dSprite sprite = GameObject.Find("/Game/PopupLevelComplete/Content/Horseshoes/#" + i + "/").GetComponent<tk2dSprite>();
			tk2dTextMesh textMesh = GameObject.Find("/Game/PopupLevelComplete/Content/Horseshoes/#" + i + "/Text").GetComponent<tk2dTextMesh>();
			
			spritesHorseshoes.Add(sprite);
			textMeshesHorseshoes.Add(textMesh);
		}
		
		buttonMenu = GameObject.Find("/Game/PopupLevelComplete/Content/ButtonMenu").GetComponent<tk2dUIItem>();
		buttonStore = GameObject.Find("/Game/PopupLevelComplete/Content/ButtonStore").GetComponent<tk2dUIItem>();
		buttonRestart = GameObject.Find("/Game/PopupLevelComplete/Content/ButtonRestart").GetComponent<tk2dUIItem>();
		buttonNext = GameObject.Find("/Game/PopupLevelComplete/Content/ButtonNext").GetComponent<tk2dUIItem>();
	}

	void OnEnable()
	{
		Game.OnLevelComplete += Game_OnLevelComplete;
		Gift.OnDone += Gift_OnDone;

		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;

		buttonMenu.OnClick += buttonMenu_OnClick;
		buttonStore.OnClick += buttonStore_OnClick;
		buttonRestart.OnClick += buttonRestart_OnClick;
		buttonNext.OnClick += buttonNext_OnClick;
	}

	void OnDisable()
	{
		Game.OnLevelComplete -= Game_OnLevelComplete;
		Gift.OnDone -= Gift_OnDone;

		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
		
		buttonMenu.OnClick -= buttonMenu_OnClick;
		buttonStore.OnClick -= buttonStore_OnClick;
		buttonRestart.OnClick -= buttonRestart_OnClick;
		buttonNext.OnClick -= buttonNext_OnClick;
	}

	void Game_OnLevelComplete()
	{
		// A pending gift delays the popup; Gift_OnDone shows it once the gift finishes.
		if (Gift.Count > 0)
			Gift.Show();
		else
			Popup.Show();
	}
	
	void Gift_OnDone()
	{
		Popup.Show();
	}
	
	void Popup_OnShow(Popup popup)
	{
		if (Game.CurrentLevel == 0)
			DalrilinAd.Action("Level 1");
		else if (Game.CurrentLevel == 1)
			DalrilinAd.Action("Level 2");
		else if (Game.CurrentLevel == 2)
			DalrilinAd.Action("Level 3");

		DalrilinAd.ShowInterstitial("LevelComplete");
		
		DalrilinAudio.Play("Win");
		
		textMeshCurrentLevel.text = string.Format(DalrilinLocale.Get("Game:Level"), Game.CurrentLevel + 1);

		int[] coinsArray = new int[3];
	
		int rewardCoins = 0;
		int rewardGems = 0;
		
		// Only stars beyond the stored best pay out. With a best of 1 and 3 stars now, i runs over
		// 1 and 2, and coinsArray holds the running total after each star: rewards of 10 and 20 at
		// modifier 1 give [0, 10, 30].
		int deltaStars = Game.Stars - GamePrefs.Stars[Game.CurrentLevel];
		
		if (deltaStars > 0)
		{
			Achievements.CollectedStars(deltaStars);
			Stats.Stars(deltaStars);

			for (int i = GamePrefs.Stars[Game.CurrentLevel]; i < Game.Stars; i++)
			{
				rewardCoins += Game.config.levels[Game.CurrentLevel].rewardCoins[i] * Currency.CoinModifier;
				coinsArray[i] = rewardCoins;
			}

			// Written only on improvement, so a worse replay never lowers the stored best.
			GamePrefs.Stars[Game.CurrentLevel] = Game.Stars;
		}

		// Horseshoe coins are paid on every completion, counted per horseshoe kind i at that
		// kind's rate.
		for (int i = 0; i < Game.Horseshoes.Count; i++)
		{
			rewardCoins += Game.Horseshoes[i] * Game.config.coinsPerHorseshoe[i] * Currency.CoinModifier;
		}

		Currency.Coins += rewardCoins;

		// Energy is granted on any completion with at least one star, not only on a new best.
		if (Game.Stars >= 1)
			Currency.Energy++;

		for (int i = 0; i < 3; i++)
		{
			stars[i].gameObject.SetActive(false);
		}

		textMeshCoins.text = "+0";
		textMeshEnergy.text = "+0";

		// The totals are already applied to Currency; the coroutine only animates the displayed
		// numbers up from zero.
		Coroutine.Create(this, CoroutineCoins(coinsArray));

		for (int i = 0; i < textMeshesHorseshoes.Count; i++)
		{
			textMeshesHorseshoes[i].text = "0";
		}

		// Counting time is the cube root of the score divided by three: a score of 27000 counts
		// for 10 seconds, and 1000 for about 3.3.
		TextCoroutine.Count(textMeshScore, "{0}", 0, Game.Score, Mathf.Pow(Game.Score, (1f/3f)) / 3);

		SocialUI.Level = Game.CurrentLevel;
		SocialUI.PopupFacebook.Show(true);

		if (DalrilinSocial.IsLoggedInFacebook)
			Coroutine.Create(this, CoroutineSubmitHighscore(Game.Score));

		DalrilinAnalytics.Log("LevelComplete", new Dictionary<string, string> {
			{ "level", Game.CurrentLevel + "" },
			{ "score", Game.Score + ""},
			{ "stars", Game.Stars + "" },
			{ "coins", rewardCoins + ""},
			{ "gems", rewardGems + "" },
		});
	}
	
	void Popup_OnHide(Popup popup)
	{
		SocialUI.PopupFacebook.Hide();
	}

	// ============================================================================================
	// Buttons
	// ============================================================================================

	private void buttonMenu_OnClick()
	{
		RateUI.Increment();
		Popup.Hide();
		Main.Transition("LevelSelect");
	}

	private void buttonStore_OnClick()
	{
		Coroutine.Create(CoroutineWaitForStore());
	}

	private void buttonRestart_OnClick()
	{
		// Restarting costs one energy; without it, the energy popup opens and this popup stays
		// open.
		if (Currency.TrySpendEnergy(1))
		{
			Popup.Hide();
			Game.Play(Game.CurrentLevel);
		}
		else
			EnergyUI.Popup.Show();
	}
	
	private void buttonNext_OnClick()
	{
		RateUI.Increment();
		Popup.Hide();
		Main.Transition("LevelSelect");
	}

	// ============================================================================================
	// Coroutines
	// ============================================================================================

	IEnumerator CoroutineCoins(int[] arrayCoins)
	{
		int coins = 0;

		yield return 1f;

		// Every earned star drops in from 2.5 times its size, not just the new ones. The coins
		// text then shows that star's running total from coinsArray, which stays 0 for stars
		// earned before.
		for (int i = 0; i < Game.Stars; i++)
		{
			stars[i].gameObject.SetActive(true);
			yield return Scale2DCoroutine.Accelerate(stars[i], new Vector2(2.5f, 2.5f), new Vector2(1, 1), 0.75f);

			DalrilinAudio.Play("Star");

			// The energy text changes when the first star appears, the star that grants energy.
			if (i == 0)
			{
				textMeshEnergy.text = "+1";
			}
			
			coins = arrayCoins[i];
			textMeshCoins.text = "+" + coins;
		}
		
		yield return null;

		for (int i = 0; i < Game.Horseshoes.Count; i++)
		{
			// Horseshoe rewards continue from the last star total. Each horseshoe starts its own
			// flight 0.35 apart and carries its running total, so the coins text rises as each one
			// lands.
			for (int j = 0; j < Game.Horseshoes[i]; j++)
			{
				textMeshesHorseshoes[i].text = (j + 1) + "";
				coins += Game.config.coinsPerHorseshoe[i] * Currency.CoinModifier;

				Coroutine.Create(this, CoroutineHorseshoe(spritesHorseshoes[i].transform.position, i, coins));

				yield return 0.35f;
			}

			// only delay if some horseshoes were added
			if (Game.Horseshoes[i] > 0)
			{
				yield return 0.25f;
			}
		}
	}
	
	IEnumerator CoroutineHorseshoe(Vector3 position, int ix, int coins)
	{
		// Flies a copy of horseshoe kind ix from its slot to the coins text over half a second,
		// along an arc. The arc is the straight path plus a sideways offset of random length 1 to
		// 2, weighted by sin(π·factor) so it is largest halfway.
		List<tk2dSprite> blurs = new List<tk2dSprite>();
		
		tk2dSprite horseshoe = (tk2dSprite) Instantiate(Game.Prototypes.Horseshoes[ix]);

		Vector2 from = position;
		Vector2 to = textMeshCoins.transform.position;
		Vector2 delta = to - from;
		Vector2 normal = (new Vector3(-delta.y, delta.x).normalized * UnityEngine.Random.Range(1f, 2f));

		Color color = horseshoe.color;

		float zCoin = position.z - 5;

		for (float t = 0; t < 0.5f; t += Time.deltaTime)
		{
			float factor = t / 0.5f;

			yield return null;

			Vector2 final = Vector2.Lerp(from, to, factor) + normal * Mathf.Sin(factor * Mathf.PI);

			horseshoe.transform.position = new Vector3(final.x, final.y, zCoin);
			
			if (factor > 0.25f)
			{
				// Lerp clamps its factor, so alpha holds at 1 until halfway, then falls to 0.5 at
				// arrival; at factor 0.75 it is 0.75.
				color.a = Mathf.Lerp(1f, 0f, factor - 0.5f);
				horseshoe.color = color;
			}

			// Each frame leaves a half-transparent copy that fades and is destroyed within 0.2
			// seconds, drawing a trail.
			tk2dSprite blur = (tk2dSprite) Instantiate(Game.Prototypes.Horseshoes[ix]);
			blur.transform.position = horseshoe.transform.position;
			blur.color = new Color(color.r, color.g, color.b, 0.5f);
			blurs.Add(blur);

			FadeCoroutine.Fade(blur.gameObject, 0.5f, 0f, 0.2f);
			Destroy(blur.gameObject, 0.2f);
		}
		
		yield return null;
		
		// Flights last the same time and end in launch order, so the total shown here rises in
		// step.
		GameFX.BigPoof(horseshoe.transform.position, Horseshoe.colors[ix]);
		DalrilinAudio.Play("Horseshoe");
		textMeshCoins.text = "+" + coins;

		Destroy(horseshoe.gameObject);
	}
	
	IEnumerator CoroutineSubmitHighscore(int score)
	{
		// Sends the score to the Graph API scores endpoint for the player's ID, with the access
		// token in the query; a failure is only logged.
		var www = new WWW("https://graph.facebook.com/v2.1/" + DalrilinSocial.ID + "/scores?score=" + score + "&access_token=" + FB.AccessToken);
		
		yield return www;

		if (www.error != null)
		{
			Debug.LogError(www.error);
			yield break; // Exit if we get an error
		}
	}
	
	IEnumerator CoroutineWaitForStore()
	{
		StoreUI.Popup.Show();
		// The Facebook popup is hidden while the store is open and shown again once the store
		// popup's Wait finishes.
		SocialUI.PopupFacebook.Hide();

		yield return StoreUI.Popup.Wait();

		SocialUI.PopupFacebook.Show(true);
	}
}
