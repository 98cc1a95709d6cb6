/*
 * Drives the quit-confirmation popup. Awake caches its buttons and the cat, and exposes the popup
 * statically so Main can toggle it with Escape. The cat slides in when the popup shows and out
 * when it hides. Yes quits through Main.Transition(null), and No only hides the popup.
 */
using UnityEngine;

public class MenuQuitUI : SingletonBehaviour<MenuQuitUI>
{
    private tk2dUIItem buttonYes;
    private tk2dUIItem buttonNo;
    private GameObject cat;

    // Static
    public static Popup Popup
    {
        get;
        set;
    }

    // Methods
    private void Awake()
    {
        // Menu/PopupQuit
        this.buttonYes = GameObject.Find("/Menu/PopupQuit/ButtonYes").GetComponent<tk2dUIItem>();
        this.buttonNo = GameObject.Find("/Menu/PopupQuit/ButtonNo").GetComponent<tk2dUIItem>();

        this.cat = GameObject.Find("/Menu/CatQuit");

        // Script
        Popup = Popup.Find("/Menu/PopupQuit");
    }

    private void OnEnable()
    {
        // The Popup property is assigned in Awake, which runs before OnEnable subscribes to it.
        Popup.OnShow += this.Popup_OnShow;
        Popup.OnHide += this.Popup_OnHide;

        this.buttonYes.OnClick += this.buttonYes_OnClick;
        this.buttonNo.OnClick += this.buttonNo_OnClick;
    }

    private void OnDisable()
    {
        Popup.OnShow -= this.Popup_OnShow;
        Popup.OnHide -= this.Popup_OnHide;

        this.buttonYes.OnClick -= this.buttonYes_OnClick;
        this.buttonNo.OnClick -= this.buttonNo_OnClick;
    }

    private void Popup_OnShow(Popup popup)
    {
        // Slides the cat to x -2.4 on show. On hide it moves to x -10, outside Main.Bounds, whose
        // left edge is -6.4.
        MoveCoroutine.Decelerate(this.cat, new Vector3(-2.4f, 0f), 0.5f, true);
    }

    private void Popup_OnHide(Popup popup)
    {
        MoveCoroutine.Accelerate(this.cat, new Vector3(-10f, 0f), 0.5f, true);
    }

    private void buttonYes_OnClick()
    {
        // With null, CoroutineTransition fades out and then quits instead of loading a scene.
        Main.Transition(null);
    }

    private void buttonNo_OnClick()
    {
        Popup.Hide();
    }
}
