using UnityEngine;

/// <summary>
/// One line of a level's objectives: its text and a complete or failed mark (none for
/// Status.None or Status.Playing).
/// </summary>
public class ObjectiveView : MonoBehaviour {

	tk2dTextMesh textMeshText;
	GameObject complete;
	GameObject failed;

	public string Text {
		set {
			textMeshText.text = value;
		}
	}

	public Status Status {
		set {
			complete.SetActive(value == Status.Complete);
			failed.SetActive(value == Status.Failed);
		}
	}

	void Awake() {
		textMeshText = gameObject.FindChild("Text").GetComponent<tk2dTextMesh>();
		complete = gameObject.FindChild("Complete");
		failed = gameObject.FindChild("Failed");
		Status = Status.None;
	}
}
