using UnityEngine;

/// <summary>
/// Sits beside a tk2dTextMesh and holds the locale key of its text. While enabled it is
/// registered with DalrilinLocale, which calls Localize when the language changes.
/// </summary>
public class tk2dTextMeshLocalizer : MonoBehaviour {

	/// <summary>
	/// The key in the language files, e.g. "Objectives:ClearAll".
	/// </summary>
	public string key;

	tk2dTextMesh textMesh;

	void Awake() {
		textMesh = GetComponent<tk2dTextMesh>();
	}

	void OnEnable() {
		DalrilinLocale.AddLocalizer(this);
		Localize();
	}

	void OnDisable() {
		DalrilinLocale.RemoveLocalizer(this);
	}

	/// <summary>
	/// Sets the text from the current language.
	/// </summary>
	public void Localize() {
		textMesh.text = DalrilinLocale.Get(key);
	}
}
