/*
 * Shows a tooltip that lists the horseshoe coin bonuses. Awake collects the Bonus text meshes
 * under children #0, #1 and onward, stopping at the first missing index. Start makes the tooltip
 * transparent and inactive and writes "+" followed by the matching Game.config.coinsPerHorseshoe
 * entry into each text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TooltipButton : MonoBehaviour {
	
	tk2dUIItem button;
	GameObject tooltip;
	List<tk2dTextMesh> textMeshesHorseshoeBonuses;

	void Awake() {
		button = GetComponent<tk2dUIItem>();
		tooltip = gameObject.FindChild("Tooltip");
		textMeshesHorseshoeBonuses = new List<tk2dTextMesh>();
		for (int i = 0; ; i++) {
			var bonusObject = gameObject.FindChild("Tooltip/Content/#" + i + "/Bonus");
			if (bonusObject == null) {
				break;
			}
			textMeshesHorseshoeBonuses.Add(bonusObject.GetComponent<tk2dTextMesh>());
		}
	}

	void OnEnable() {
		button.OnClick += button_OnClick;
	}
	
	void OnDisable() {
		button.OnClick -= button_OnClick;
	}

	void Start() {
		FadeCoroutine.Fade(tooltip, 1, 0);
		tooltip.SetActive(false);
		for (int i = 0; i < textMeshesHorseshoeBonuses.Count; i++) {
			textMeshesHorseshoeBonuses[i].text = "+" + Game.config.coinsPerHorseshoe[i];
		}
	}

	void button_OnClick () {
		// Clicks are ignored while the tooltip is visible. The coroutine fades the tooltip in over
		// 0.5 seconds, waits for the next primary mouse press anywhere, then fades it out and
		// deactivates it.
		if (!tooltip.activeSelf) {
			Coroutine.Create(this, CoroutineShowTooltip());
		}
	}

	IEnumerator CoroutineShowTooltip() {
		tooltip.SetActive(true);
		yield return FadeCoroutine.Fade(tooltip, 0, 1, 0.5f);
		while (!Input.GetMouseButtonDown(0)) {
			yield return null;
		}
		yield return FadeCoroutine.Fade(tooltip, 1, 0, 0.5f);
		tooltip.SetActive(false);
	}
}
