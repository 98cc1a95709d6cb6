using UnityEngine;

/// <summary>
/// The cooldown of a HUD power-up slot: Go starts a countdown from CooldownMaximum to zero, drawn
/// as the fill of the child progress bar "Cooldown" (full right after Go, empty when ready).
/// </summary>
public class CooldownView : MonoBehaviour {

	tk2dUIProgressBar progressBar;
	float cooldown;
	float cooldownMaximum = 1;

	/// <summary>
	/// Seconds left.
	/// </summary>
	public float Cooldown {
		set {
			cooldown = value;
			Refresh();
		}
	}

	/// <summary>
	/// Seconds a full cooldown lasts; must not be zero.
	/// </summary>
	public float CooldownMaximum {
		set {
			cooldownMaximum = value;
			Refresh();
		}
	}

	public bool IsReady {
		get {
			return cooldown <= 0;
		}
	}

	public void Go() {
		Cooldown = cooldownMaximum;
	}

	void Awake() {
		progressBar = gameObject.FindChild("Cooldown").GetComponent<tk2dUIProgressBar>();
	}

	void Update() {
		if (cooldown > 0) {
			Cooldown = cooldown - Time.deltaTime;
		}
	}

	void Refresh() {
		progressBar.Value = Mathf.Max(cooldown, 0) / cooldownMaximum;
	}
}
