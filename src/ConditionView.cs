using UnityEngine;

/// <summary>
/// One condition of a level (a colour, horseshoe or score goal): icon, count text and a complete
/// or failed mark.
/// </summary>
public class ConditionView : MonoBehaviour {

	tk2dSprite spriteIcon;
	tk2dTextMesh textMeshText;
	GameObject complete;
	GameObject failed;
	Status status;

	/// <summary>
	/// The icon's sprite name, e.g. "IconRed" or "Horseshoe2".
	/// </summary>
	public string Icon {
		set {
			spriteIcon.SetSprite(value);
		}
	}

	public string Text {
		set {
			textMeshText.text = value;
		}
	}

	public Status Status {
		get {
			return status;
		}
		set {
			status = value;
			complete.SetActive(status == Status.Complete);
			failed.SetActive(status == Status.Failed);
		}
	}

	void Awake() {
		spriteIcon = gameObject.FindChild("Icon").GetComponent<tk2dSprite>();
		textMeshText = gameObject.FindChild("Text").GetComponent<tk2dTextMesh>();
		complete = gameObject.FindChild("Complete");
		failed = gameObject.FindChild("Failed");
		Status = Status.None;
	}
}
