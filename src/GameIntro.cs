/*
 * Each unpaused frame, advances every pathway bubble at the intro speed, playing the wave sound
 * once per enable. It disables itself once the first pathway's last bubble reaches the level's
 * wInitialPercent share of the last bubble's pathway maximum.
 */
using UnityEngine;

public class GameIntro : SingletonBehaviour<GameIntro>
{
	private bool hasPlayedSound;

	void OnEnable()
	{
		hasPlayedSound = false;
	}

	void OnDisable()
	{
	}

	void Update()
	{
		if (Game.IsPaused)
		{
			return;
		}
		
		if (PathwayBubble.all.Count <= 0)
		{
			return;
		}

		if (!hasPlayedSound)
		{
			DalrilinAudio.Play("Wave");
			hasPlayedSound = true;
		}

		for (int i = 0; i < PathwayBubble.all.Count; i++)
		{
			PathwayBubble bubble = PathwayBubble.all[i];
			bubble.W += Pathway.config.speedIntro * Time.deltaTime;
		}

		if (Pathway.all[0].Bubbles.Last().W >= PathwayBubble.all.Last().Pathway.WMaximum * Game.config.levels[Game.CurrentLevel].wInitialPercent)
		{
			enabled = false;
		}
	}
}
