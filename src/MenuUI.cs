/*
 * Main menu screen that caches its logo, menu group and three buttons, and starts the menu music
 * once. It rearranges the buttons when Facebook is already linked or becomes linked. The static
 * firstTime flag makes the first instance start inactive until LoadingUI activates it, and only
 * that first appearance fades in. Play goes to level select, Facebook starts a login, and Rate
 * logs an event and opens the store page.
 */
using UnityEngine;

public class MenuUI : SingletonBehaviour<MenuUI>
{
    private GameObject      logo;
    private GameObject      menu;

    private tk2dUIItem              buttonPlay;
    private tk2dUIItem              buttonFacebook;
    private tk2dUIItem              buttonRate;
    
    private static bool firstTime = true;

    public static AudioSource Music
    {
        get;
        set;
    }

    // Methods
    private void Awake()
    {
        // Menu
        this.logo = GameObject.Find("/Menu/Logo");
        this.menu = GameObject.Find("/Menu/Menu");

        this.buttonPlay = GameObject.Find("/Menu/Menu/ButtonPlay").GetComponent<tk2dUIItem>();
        this.buttonFacebook = GameObject.Find("/Menu/Menu/ButtonFacebook").GetComponent<tk2dUIItem>();
        this.buttonRate = GameObject.Find("/Menu/Menu/ButtonRate").GetComponent<tk2dUIItem>();

        // Only the first instance is hidden for LoadingUI to reveal; menus loaded later stay
        // active.
        if (MenuUI.firstTime == true)
        {
            this.gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        if (MenuUI.firstTime == true)
        {
            // Cleared here, so later menu loads neither start hidden nor fade in.
            MenuUI.firstTime = false;
            // Sets alpha to 0 instantly, then fades to 1 over 0.5 s.
            FadeCoroutine.Fade(this.menu, 0f, 0f, 0f);
            FadeCoroutine.Fade(this.logo, 0f, 0f, 0f);
            FadeCoroutine.Fade(this.menu, 0f, 1f, 0.5f);
            FadeCoroutine.Fade(this.logo, 0f, 1f, 0.5f);
        }

        if (DalrilinSocial.IsLoggedInFacebook == true)
        {
            // With the Facebook button gone, Play moves to y 0 and Rate to y -1.5; the login
            // handler animates to the same targets.
            this.buttonFacebook.gameObject.SetActive(false);
            this.buttonPlay.transform.localPosition = new Vector3(0f, 0f, 0f);
            this.buttonRate.transform.localPosition = new Vector3(0f, -1.5f, 0f);
        }

        // Rate stays hidden while the level is below 3, that is for levels 0 to 2.
        if (GamePrefs.Level < 3)
            this.buttonRate.gameObject.SetActive(false);

        // Music is static and started only once, so returning to the menu doesn't restart it.
        if(MenuUI.Music == null)
            MenuUI.Music = DalrilinAudio.PlayMusic("Menu");

		ParseCloudSync.Instance.enabled = true;
    }

    private void OnEnable()
    {
        DalrilinSocial.OnFacebookLoginSuccess += this.DalrilinSocial_OnFacebookLoginSuccess;

        this.buttonPlay.OnClick += this.buttonPlay_OnClick;
        this.buttonFacebook.OnClick += this.buttonFacebook_OnClick;
        this.buttonRate.OnClick += this.buttonRate_OnClick;
    }

    private void OnDisable()
    {
        DalrilinSocial.OnFacebookLoginSuccess -= this.DalrilinSocial_OnFacebookLoginSuccess;

        this.buttonPlay.OnClick -= this.buttonPlay_OnClick;
        this.buttonFacebook.OnClick -= this.buttonFacebook_OnClick;
        this.buttonRate.OnClick -= this.buttonRate_OnClick;
    }

    private void DalrilinSocial_OnFacebookLoginSuccess()
    {
        // Same layout as in Start, but animated over 0.5 s because the login finishes while the
        // menu is visible.
        this.buttonFacebook.gameObject.SetActive(false);

        MoveCoroutine.Decelerate(this.buttonPlay.gameObject, new Vector3(0f, 0f, 0f), 0.5f, true);
        MoveCoroutine.Decelerate(this.buttonRate.gameObject, new Vector3(0f, -1.5f, 0f), 0.5f, true);
    }

    private void buttonPlay_OnClick()
    {
        Main.Transition("LevelSelect");
    }

    private void buttonFacebook_OnClick()
    {
        DalrilinSocial.LoginWithFacebook();
    }

    private void buttonRate_OnClick()
    {
        DalrilinAnalytics.Log("Rate");

        Application.OpenURL("market://details?id=com.example.puzzlegame");
    }
}
