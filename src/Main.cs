/*
 * Persistent root object that owns the fade overlay, seeds first-run preferences, decides what
 * Escape does and performs each scene change as fade out, load, fade in. Start seeds the prefs and
 * loads the Loading scene. Transition(scene) is the entry point for scene changes: null quits the
 * application, and "Loading" first destroys leftover root objects. Update reads the loaded level
 * name and treats Escape differently on level select, in a gameplay level and everywhere else.
 * Pause changes and prefs corruption are reported to analytics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Main : SingletonBehaviour<Main>
{
	// Static
	public static Rect	Bounds
	{
		// A fixed world rectangle centred on the origin, with x from -6.4 to 6.4 and y from -4 to
		// 4.
		get { return new Rect(-6.4f, -4f, 12.8f, 8f); }
	}
	
	public static GameObject Overlay
	{
		// Valid only after Awake has run on the instance.
		get { return Main.Instance.overlay; }
	}
	
	// Private
	private GameObject	overlay;
	
	/// <summary>
	/// Remembers the last reported state, so repeated pause callbacks with the same value are
	/// logged only once.
	/// </summary>
	private bool		paused;
	
	// Methods

    public static void InitialPrefs()
    {
		// Workaround to avoid resetting currency after version 2.0 was installed
        if (MainPrefs.Version_2_0_0 == false)
        {
            // Defaults and the first character are written only while the flag is false; the flag
            // is set last, so later calls do nothing.
            CurrencyPrefs.Coins = Currency.config.coinsDefault;
            CurrencyPrefs.Gems = Currency.config.gemsDefault;
            CurrencyPrefs.Energy = Currency.config.energyDefault;

            StorePrefs.IsCharacterUnlocked[0] = true;

            MainPrefs.Version_2_0_0 = true;
        }
    }

    /// <summary>
    /// The coroutine runs on Main.Instance, which is kept across loads, so it survives the
    /// LoadLevel inside it.
    /// </summary>
    public static void Transition(string scene)
	{
		Coroutine.Create(Main.Instance, Main.Instance.CoroutineTransition(scene));
	}
	
	private void Awake()
	{
		GameObject.DontDestroyOnLoad(this.gameObject);
		
		// Root
		this.overlay = this.gameObject.FindChild("Overlay");
		// Stays inactive until a transition needs it.
		this.overlay.SetActive(false);
	}
	
	private void OnEnable()
	{
		// Subscribed only while enabled and removed in OnDisable, so the handler is never attached
		// twice.
		DalrilinPrefs.OnCorruptionDetected += DalrilinPrefs_OnCorruptionDetected;
	}

	private void OnDisable()
	{
		DalrilinPrefs.OnCorruptionDetected -= DalrilinPrefs_OnCorruptionDetected;
	}

	private void Start()
	{
        Main.InitialPrefs();
		// Prefs are seeded before the Loading scene starts, so menus read initialized values.
		Application.LoadLevel("Loading");
    }

    private void OnApplicationPause(bool pause)
    {
        // Only real state changes are logged: a pause while already paused, or a resume while
        // already running, is ignored.
        if (pause == true && this.paused == false)
        {
            DalrilinAnalytics.Log("Minimize");

            this.paused = true;
        }

        else if (pause == false && this.paused == true)
        {
            DalrilinAnalytics.Log("Maximize");

            this.paused = false;
        }
    }

    private void OnApplicationQuit()
    {
	}

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            // This check must come before StartsWith("Level"), because "LevelSelect" also starts
            // with "Level".
            if (Application.loadedLevelName == "LevelSelect")
            {
                // Escape closes an open popup first and returns to the menu only when no popup is
                // open.
                if(Popup.Current != null)
                {
                    Popup.Current.Hide();
                }

                else
                {
                    Main.Transition("Menu");
                }
            }

            else if (Application.loadedLevelName.StartsWith("Level") == true)
            {
                // Presses are ignored while either popup is animating, so a tween is never
                // reversed halfway through.
                if (GamePauseUI.Popup.IsMoving == false && GamePauseUI.PopupAreYouSure.IsMoving == false)
                {
                    // Exceptional condition: popup are you sure has to be hidden first before the pause popup
                    if (GamePauseUI.PopupAreYouSure.IsVisible == true)
                    {
                        GamePauseUI.PopupAreYouSure.Hide();
                    }

                    else if (GamePauseUI.Popup.IsVisible == false && Game.IsPaused == false)
                    {
                        // Pauses only when the popup is hidden and the game is running; a
                        // mismatched pair, such as visible but unpaused, does nothing.
                        Game.IsPaused = true;
                        GamePauseUI.Popup.Show(false);
                    }

                    else if (GamePauseUI.Popup.IsVisible == true && Game.IsPaused == true)
                    {
                        Game.IsPaused = false;
                        GamePauseUI.Popup.Hide();
                    }
                }
            }

            else
            {
                // Quit game prompt
                if (MenuQuitUI.Popup.IsMoving == false)
                {
                    // Escape toggles the quit prompt, except while the prompt is moving.
                    if (MenuQuitUI.Popup.IsVisible == false)
                    {
                        MenuQuitUI.Popup.Show(false);
                    }

                    else
                    {
                        MenuQuitUI.Popup.Hide();
                    }
                }
            }
        }
    }
	
	private void DalrilinPrefs_OnCorruptionDetected(string prefs)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// The analytics event carries the corrupted prefs name under the key "prefs".
		parameters["prefs"] = prefs;
		
		DalrilinAnalytics.Log("Corruption", parameters);
	}
	
	private IEnumerator CoroutineTransition(string scene)
	{
		// The overlay is faded to opaque before anything changes, which hides the scene switch.
		Main.Overlay.SetActive(true);
		
		yield return FadeCoroutine.Fade(Main.Overlay, 0f, 1f, 0.5f);
		
		// Waits one more frame after the fade completes.
		yield return null;
		
		// Quit
		if (scene == null)
		{
			Debug.Log("Quit.");
			Application.Quit();
			yield break;
		}
		
		// Destroy all objects when going to loading, to prevent errors
		if (scene == "Loading")
		{
			// Runs before LoadLevel; objects kept with DontDestroyOnLoad would otherwise survive
			// into the fresh Loading scene alongside new copies.
			GameObject[] objects = Object.FindObjectsOfType<GameObject>();
			
			// Delete gameobjects
			for (int i = 0; i < objects.Length; i++)
			{
				// Only root objects are destroyed, since children go with their roots. Main,
				// Dalrilin and Camera persist.
				if (objects[i].transform.parent != null || objects[i].name == "Main" || objects[i].name == "Dalrilin" || objects[i].name == "Camera")
					continue;
				
				Object.Destroy(objects[i]);
			}
		}
		
		// Loads the new scene, fades the overlay back out and deactivates it last.
		Application.LoadLevel(scene);
		
		yield return FadeCoroutine.Fade(Main.Overlay, 1f, 0f, 0.5f);
		
		Main.Overlay.SetActive(false);
	}
}
