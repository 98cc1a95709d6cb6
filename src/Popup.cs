using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a popup's root. Show activates the popup and slides its local position from
/// positionHidden to positionVisible; Hide slides it back and then deactivates it.
/// </summary>
public class Popup : MonoBehaviour {

	const float slideTime = 0.5f;

	/// <summary>
	/// Popups shown and not yet fully hidden, in the order they were shown. A popup leaves the
	/// list only when its hide slide ends, so Hide can be called while looping over it.
	/// </summary>
	public static readonly List<Popup> Visible = new List<Popup>();

	public Vector3 positionVisible;
	public Vector3 positionHidden;

	public event Callback<Popup> OnShow = delegate {};
	public event Callback<Popup> OnHide = delegate {};

	bool companion;
	Coroutine coroutine;

	/// <summary>
	/// The last popup shown with Show(false) that is still visible, or null. Back closes it.
	/// </summary>
	public static Popup Current {
		get {
			for (int i = Visible.Count - 1; i >= 0; i--) {
				if (Visible[i].IsVisible && !Visible[i].companion) {
					return Visible[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// True from Show until Hide; the slides run while IsMoving.
	/// </summary>
	public bool IsVisible { get; private set; }
	public bool IsMoving { get; private set; }

	public static Popup Find(string path) {
		return GameObject.Find(path).GetComponent<Popup>();
	}

	/// <summary>
	/// Popups start active so the *UI classes can find them in Awake; they hide once every Awake
	/// has run, unless already shown.
	/// </summary>
	void Start() {
		if (!IsVisible && !IsMoving) {
			gameObject.SetActive(false);
		}
	}

	void OnDestroy() {
		Visible.Remove(this);
	}

	/// <summary>
	/// A companion (true) is a panel shown beside another popup, such as the Facebook friends
	/// strip; it never becomes Current. Showing a visible popup does nothing.
	/// </summary>
	public void Show(bool companion = false) {
		if (IsVisible) {
			return;
		}
		IsVisible = true;
		this.companion = companion;
		Visible.Remove(this);
		Visible.Add(this);
		gameObject.SetActive(true);
		Slide(MoveCoroutine.Decelerate(gameObject, positionHidden, positionVisible, slideTime, true), false);
		OnShow(this);
	}

	/// <summary>
	/// Hiding a popup that is not visible does nothing.
	/// </summary>
	public void Hide() {
		if (!IsVisible) {
			return;
		}
		IsVisible = false;
		Slide(MoveCoroutine.Accelerate(gameObject, positionVisible, positionHidden, slideTime, true), true);
		OnHide(this);
	}

	/// <summary>
	/// Done once the popup is hidden again. It runs on DalrilinCoroutine, since the hidden popup
	/// is inactive.
	/// </summary>
	public Coroutine Wait() {
		return Coroutine.Create(CoroutineWait());
	}

	void Slide(Coroutine move, bool hide) {
		// A new slide replaces the running one, so an interrupted hide never deactivates.
		if (coroutine != null) {
			coroutine.Stop();
		}
		IsMoving = true;
		coroutine = Coroutine.Create(this, CoroutineSlide(move, hide));
	}

	IEnumerator CoroutineSlide(Coroutine move, bool hide) {
		yield return move;
		IsMoving = false;
		if (hide) {
			Visible.Remove(this);
			gameObject.SetActive(false);
		}
	}

	IEnumerator CoroutineWait() {
		while (IsVisible || IsMoving) {
			yield return null;
		}
	}
}
