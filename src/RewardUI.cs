/*
 * Shows a reward popup. Callers set RewardType and RewardAmount and then show the popup. The show
 * handler grants the reward through Reward.Give, displays it in the reward view and slides the cat
 * in, and hiding slides the cat out. The grant happens on show rather than on Claim, so every
 * showing grants the reward once more.
 */
using UnityEngine;

public class RewardUI : SingletonBehaviour<RewardUI> {

	tk2dUIItem buttonClaim;
	GameObject cat;
	RewardView rewardView;

	/// <summary>
	/// Returns Popup.
	/// </summary>
	public static Popup Popup { get; set; }
	public static string RewardType { get; set; }
	public static int RewardAmount { get; set; }

	void Awake() {
		buttonClaim = GameObject.Find("/Reward/PopupReward/ButtonClaim").GetComponent<tk2dUIItem>();
		cat = GameObject.Find("/Reward/CatReward");
		rewardView = GameObject.Find("/Reward/PopupReward/Carved/Reward").GetComponent<RewardView>();
		Popup = Popup.Find("/Reward/PopupReward");
	}
	
	void OnEnable() {
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
		buttonClaim.OnClick += buttonClaim_OnClick;
	}

	void OnDisable() {
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
		buttonClaim.OnClick -= buttonClaim_OnClick;
	}

	void Popup_OnShow (Popup popup) {
		Reward.Give(RewardType, RewardAmount);
		rewardView.Type = RewardType;
		rewardView.Count = RewardAmount;
		MoveCoroutine.Decelerate(cat, new Vector3(-2.4f, 0), 0.5f);
	}

	void Popup_OnHide (Popup popup) {
		MoveCoroutine.Accelerate(cat, new Vector3(-10f, 0), 0.5f);
	}

	void buttonClaim_OnClick () {
		Popup.Hide();
	}
}
