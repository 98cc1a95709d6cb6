using UnityEngine;

/// <summary>
/// A reward: the icon of its type (the sprite named like the type, e.g. "Coins") and "+count".
/// </summary>
public class RewardView : MonoBehaviour {

	tk2dSprite spriteIcon;
	tk2dTextMesh textMeshCount;
	string type;
	int count;

	/// <summary>
	/// A reward type as Reward.Give takes it.
	/// </summary>
	public string Type {
		get {
			return type;
		}
		set {
			type = value;
			spriteIcon.SetSprite(type);
		}
	}

	public int Count {
		get {
			return count;
		}
		set {
			count = value;
			textMeshCount.text = "+" + count;
		}
	}

	void Awake() {
		spriteIcon = gameObject.FindChild("Icon").GetComponent<tk2dSprite>();
		textMeshCount = gameObject.FindChild("Count").GetComponent<tk2dTextMesh>();
	}
}
