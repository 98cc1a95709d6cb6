using UnityEngine;

/// <summary>
/// The turning platform under the character; its Next and Nexter sprites show the queued ammo.
/// </summary>
public class Platform : MonoBehaviour {
	/// <summary>
	/// The platform the character stands on.
	/// </summary>
	public static Platform Current { get { return Game.Character.transform.parent.GetComponent<Platform>(); } }
	
	public tk2dSprite Next { get; private set; }
	public tk2dSprite Nexter { get; private set; }
	
	private void Awake() {
		Next = gameObject.FindChild("Next").GetComponent<tk2dSprite>();
		Nexter = gameObject.FindChild("Nexter").GetComponent<tk2dSprite>();
	}
}
