using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Added to a fired colour ball: where the shot hits the chain it joins it, and a row of three or
/// more of its colour clears. The static part is the match-3 rule that joining parts and
/// power-ups use too: score, combo, chain, colour counts, achievements and stats.
/// </summary>
public class MatchingBubble : MonoBehaviour {
	/// <summary>
	/// Puts ball into target's chain, in front of target when it is nearer that side, and matches
	/// it. A shot that makes a match adds to the chain of shots; one that doesn't ends it.
	/// </summary>
	public static void Hit(GameObject ball, PathwayBubble target) {
		var pathway = target.Pathway;
		var index = pathway.Bubbles.IndexOf(target);
		var w = target.W;
		var position = ball.transform.position;
		if(Vector3.Distance(position, pathway.GetPosition(w + Pathway.config.distance)) < Vector3.Distance(position, pathway.GetPosition(w - Pathway.config.distance))) {
			index++;
			w += Pathway.config.distance;
		}
		
		// The bubbles ahead are pushed on by one distance when the pathway next rolls.
		var bubble = ball.UseComponent<PathwayBubble>();
		pathway.Insert(index, bubble, w);
		bubble.Offset = position - pathway.GetPosition(w);
		
		if(Match(bubble))
			Game.Chain++;
		else
			Game.Chain = 0;
	}
	
	/// <summary>
	/// Clears bubble's row when it holds three or more; each match in a row raises the combo and
	/// scores scorePerCombo more.
	/// </summary>
	public static bool Match(PathwayBubble bubble) {
		var run = bubble.Pathway.GetRun(bubble);
		if(run.Count < 3)
			return false;
		
		var color = bubble.ColorID;
		Game.LastComboPosition = bubble.transform.position;
		Clear(run, Game.Combo * Game.config.scorePerCombo);
		
		Achievements.ClearedBall(color);
		Achievements.MadeMatches(1);
		Stats.Match(1);
		
		// Raised after the row is gone, so a special bubble added on the combo isn't one of it.
		Game.Combo++;
		EndCombo();
		return true;
	}
	
	/// <summary>
	/// Clears the bubbles, scoring scorePerBubble each plus bonus.
	/// </summary>
	public static void Clear(List<PathwayBubble> bubbles, int bonus) {
		var points = bubbles.Count * Game.config.scorePerBubble + bonus;
		Game.Prototypes.FloatingTexts.Score.Spawn(bubbles[bubbles.Count / 2].transform.position, "+" + points);
		Game.Score += points;
		
		for(var i = 0; i < bubbles.Count; i++)
			bubbles[i].Pop();
	}
	
	/// <summary>
	/// The combo ends once no pathway pulls a part back for a further match; Game then awards its
	/// horseshoe.
	/// </summary>
	public static void EndCombo() {
		for(var i = 0; i < Pathway.all.Count; i++) {
			if(Pathway.all[i].IsPulling)
				return;
		}
		Game.Combo = 0;
	}
	
	
	private void Awake() {
		GetComponent<ShotBubble>().OnHit += ShotBubble_OnHit;
	}
	
	private void ShotBubble_OnHit(PathwayBubble bubble) {
		Hit(gameObject, bubble);
	}
}
