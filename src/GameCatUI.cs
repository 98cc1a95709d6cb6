/*
 * Shows one of three cat popups, chosen by game status, after filling its tooltip with objective
 * views for the current level. It then runs a timed sequence on this singleton: the popup appears,
 * the tooltip slides in and fades in, it waits up to 2.5 seconds, and the popup hides once it
 * stops moving. A left click cuts any of the waits short. Show returns null for any other status
 * and depends on Awake having found the popups.
 */
using UnityEngine;
using System.Collections;

class GameCatUI : SingletonBehaviour<GameCatUI>
{
	Popup cat, catLose, catWin;
	
	public static Coroutine Show(Status status)
	{
		if (status == Status.Playing)
		{
			Game.GenerateObjectiveViews(Instance.cat.transform.FindChild("Tooltip/Objectives"), Game.CurrentLevel, false);
			return Coroutine.Create(Instance, Instance.CoroutineShowCat(Instance.cat));
		}
		else if (status == Status.Failed)
		{
			Game.GenerateObjectiveViews(Instance.catLose.transform.FindChild("Tooltip/Objectives"), Game.CurrentLevel, true);
			return Coroutine.Create(Instance, Instance.CoroutineShowCat(Instance.catLose));
		}
		else if (status == Status.Complete)
		{
			Game.GenerateObjectiveViews(Instance.catWin.transform.FindChild("Tooltip/Objectives"), Game.CurrentLevel, true);
			return Coroutine.Create(Instance, Instance.CoroutineShowCat(Instance.catWin));
		}
		else
		{
			return null;
		}
	}
	
	void Awake()
	{
		cat = Popup.Find("/Game/Cat");
		catLose = Popup.Find("/Game/CatLose");
		catWin = Popup.Find("/Game/CatWin");
	}
	
	IEnumerator CoroutineShowCat(Popup cat)
	{
		GameObject tooltip = cat.transform.FindChild("Tooltip").gameObject;

		yield return null;
		cat.Show(false);
		yield return null;

		// Makes the tooltip invisible at once (zero duration) so it can fade in later.
		FadeCoroutine.Fade(tooltip, 1, 0, 0);

		for (float t = 0; t < 0.5f; t += Time.deltaTime)
		{
			if (Input.GetMouseButtonDown(0))
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		// GetMouseButtonDown is true only in the frame of the press, so this is normally false
		// after a timeout and true when the loop broke on a click, which skips the slide-in.
		if (!Input.GetMouseButtonDown(0))
		{
			tooltip.SetActive(true);
			tooltip.transform.localPosition += new Vector3(1, 0);
			MoveCoroutine.Decelerate(tooltip, tooltip.transform.localPosition - new Vector3(1, 0), 0.5f);
			FadeCoroutine.Fade(tooltip, 0, 1, 0.5f);
		}

		for (float t = 0; t < 2.5f; t += Time.deltaTime)
		{
			if (Input.GetMouseButtonDown(0))
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		// Only a click during the 2.5 second wait slides the tooltip back out; after a timeout it
		// stays put until the popup hides.
		if (Input.GetMouseButtonDown(0))
		{
			MoveCoroutine.Accelerate(tooltip, tooltip.transform.localPosition + new Vector3(1, 0), 0.5f);
			FadeCoroutine.Fade(tooltip, 1, 0, 0.5f);
		}

		for (float t = 0; t < 0.5f; t += Time.deltaTime)
		{
			if (Input.GetMouseButtonDown(0))
			{
				break;
			}
			else
			{
				yield return null;
			}
		}

		while (cat.IsMoving)
			yield return null;

		cat.Hide();
	}
}
