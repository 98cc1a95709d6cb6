/*
 * Switches between level music and looping heartbeat and near-death sounds, depending on how close
 * any pathway's last bubble is to its maximum. It also keeps these sounds in step with the pause
 * and level-end popups. A null audioSourceHeartbeat means the loops are not playing.
 */
using UnityEngine;

public class GameHeartbeat : SingletonBehaviour<GameHeartbeat>
{
	AudioSource audioSourceHeartbeat;
	AudioSource audioSourceNearDeath;

	public static Config config = new Config();
	
	public class Config
	{
		public float w;
	}

	public static bool IsNearDeath
	{
		get
		{
			for (int i = 0; i < Pathway.all.Count; i++)
			{
				// Near death means the last bubble's W has passed the fraction config.w of the
				// pathway maximum: with WMaximum 100 and w 0.8, a W of 81 triggers it. Empty
				// pathways are skipped.
				if (Pathway.all[i].Bubbles.Count > 0 && Pathway.all[i].Bubbles.Last().W > Pathway.all[i].WMaximum * config.w)
				{
					return true;
				}
			}

			return false;
		}
	}

	void Start()
	{
		GamePauseUI.Popup.OnShow += GamePauseUI_Popup_OnShow;
		GamePauseUI.Popup.OnHide += GamePauseUI_Popup_OnHide;
		GameLevelCompleteUI.Popup.OnShow += GameLevelCompleteUI_Popup_OnShow;
		GameLevelLostUI.Popup.OnShow += GameLevelLostUI_Popup_OnShow;
	}

	void Update()
	{
		bool isNearDeath = IsNearDeath;
		
		if (audioSourceHeartbeat == null && isNearDeath)
		{
			audioSourceHeartbeat = DalrilinAudio.Play(Game.Instance.gameObject, "Heartbeat", true);
			audioSourceNearDeath = DalrilinAudio.Play(Game.Instance.gameObject, "NearDeath", true);
			
			if (Game.Music != null)
			{
				Game.Music.Pause();
			}
		}
		else if (audioSourceHeartbeat != null && !isNearDeath)
		{
			// Destroyed AudioSource components compare equal to null in Unity, so the first branch
			// can start fresh loops next time.
			Destroy(audioSourceHeartbeat);
			Destroy(audioSourceNearDeath);
			
			if (Game.Music != null)
			{
				Game.Music.Play();
			}
		}
	}
	
	void GamePauseUI_Popup_OnShow(Popup popup)
	{
		if (audioSourceHeartbeat != null)
		{
			audioSourceHeartbeat.Pause();
			audioSourceNearDeath.Pause();
		}
		
		if (Game.Music != null)
		{
			Game.Music.Pause();
		}
	}
	
	void GamePauseUI_Popup_OnHide(Popup popup)
	{
		// On unpause while near death, the loops resume and the music stays paused.
		if (IsNearDeath)
		{
			if (audioSourceHeartbeat != null)
			{
				audioSourceHeartbeat.Play();
				audioSourceNearDeath.Play();
			}
		}
		else if (Game.Music != null)
		{
			Game.Music.Play();
		}
	}
	
	void GameLevelCompleteUI_Popup_OnShow(Popup popup)
	{
		AudioCoroutine.Fade(Game.Music, 1, 0, 1);
		AudioCoroutine.Fade(audioSourceNearDeath, 1, 0, 1);
		AudioCoroutine.Fade(audioSourceHeartbeat, 1, 0, 1);
	}
	
	void GameLevelLostUI_Popup_OnShow(Popup popup)
	{
		AudioCoroutine.Fade(Game.Music, 1, 0, 1);
		AudioCoroutine.Fade(audioSourceNearDeath, 1, 0, 1);
		AudioCoroutine.Fade(audioSourceHeartbeat, 1, 0, 1);
	}
}
