/*
 * Boots the game by loading a fixed list of UI scenes and copying their combined load progress
 * onto a progress bar. After loading it fades the bar out, wires up network authentication and
 * reveals the main menu, then destroys its own object. Awake caches the bar, Start queues the
 * loads and starts CoroutineLoad, and that coroutine polls Scene.Progress once per frame.
 * Authentication can start from three places: socket connect, Facebook login and game-service
 * login. Each uses the same preference order: Facebook first, then the game service, then the
 * device.
 */
using UnityEngine;
using System.Collections;

public class LoadingUI : SingletonBehaviour<LoadingUI>
{
	private tk2dUIProgressBar		progressBarLoading;
	
	// Methods
	private void Awake()
	{
		// Kept alive across scene loads so CoroutineLoad can run to its end, where the object is
		// destroyed explicitly.
		GameObject.DontDestroyOnLoad(this.gameObject);
		
		// LoadingBar
		this.progressBarLoading = GameObject.Find("/Loading/LoadingBar").GetComponent<tk2dUIProgressBar>();
	}
	
	private void Start()
	{
		// Load all scenes
		Scene.Load("Menu");
		Scene.Load("CurrencyHUD");
		Scene.Load("Store");
		Scene.Load("Achievements");
		Scene.Load("Settings");
		Scene.Load("Help");
		Scene.Load("Currency");
		Scene.Load("Energy");
		Scene.Load("WheelOfFortune");
		Scene.Load("PowerUpSelect");
		Scene.Load("Offer");
		Scene.Load("Gift");
		Scene.Load("Tutorial");
		Scene.Load("Social");
		Scene.Load("Feedback");
		Scene.Load("Messages");
		Scene.Load("Rate");
		Scene.Load("Purchase");
		Scene.Load("Reward");

        // Started only after every load above has been requested.
        Coroutine.Create(this, this.CoroutineLoad());
    }

    /// <summary>
    /// Only one provider is used per connect; for example, with both Facebook and the game service
    /// logged in, only Facebook authentication is sent.
    /// </summary>
    private void Socket_OnConnectSuccess(NetSocket netSocket)
    {
        if (DalrilinSocial.IsLoggedInFacebook == true)
        {
            DalrilinNet.AuthenticateWithFacebook();
        }

        else if (DalrilinSocial.IsLoggedInGameService == true)
        {
            DalrilinNet.AuthenticateWithGameService();
        }

        else
        {
            DalrilinNet.AuthenticateWithDevice();
        }
    }

    private void DalrilinSocial_OnFacebookLoginSuccess()
    {
        // Authentication needs a live socket; without one, nothing is sent here and
        // Socket_OnConnectSuccess picks the provider once the socket connects.
        if (DalrilinNet.Socket.IsConnected == false)
            return;

        DalrilinNet.AuthenticateWithFacebook();
    }

    private void DalrilinSocial_OnGameServiceLoginSuccess()
    {
        if (DalrilinNet.Socket.IsConnected == false)
            return;

        // Facebook has priority, so a game-service login never replaces a Facebook identity on the
        // connection.
        if (DalrilinSocial.IsLoggedInFacebook == true)
            return;

        DalrilinNet.AuthenticateWithGameService();
    }

    private IEnumerator CoroutineLoad()
	{
		do
        {
            // The loop body runs at least once, and the loop exits only when the value copied from
            // Scene.Progress is 1 or more.
            this.progressBarLoading.Value = Scene.Progress;

			yield return null;
		}
        while (this.progressBarLoading.Value < 1f);

		// Wait for all tweens to display as full progress
		yield return FadeCoroutine.Fade(this.progressBarLoading.gameObject, 1f, 0f, 0.5f);

        // These handlers are attached only after loading finishes, so the connected-socket check
        // below catches a connection made during loading.
        DalrilinNet.Socket.OnConnectSuccess += Socket_OnConnectSuccess;

        DalrilinSocial.OnFacebookLoginSuccess += DalrilinSocial_OnFacebookLoginSuccess;
        DalrilinSocial.OnGameServiceLoginSuccess += DalrilinSocial_OnGameServiceLoginSuccess;

        if (DalrilinNet.Socket.IsConnected == true)
            Socket_OnConnectSuccess(DalrilinNet.Socket);

        // The first launch sets the flag and skips the interstitial; every later launch shows it
        // at boot.
        if (MainPrefs.HasPlayedBefore == false)
        {
            MainPrefs.HasPlayedBefore = true;
        }
        else
        {
            DalrilinAd.ShowInterstitial("Boot");
        }
		
		// Now activate main menu
		MenuUI.Instance.gameObject.SetActive(true);
		
		// Wait after main menu activation and refresh
		yield return null;
		
		// Dummy GameObject is no longer needed
		GameObject.Destroy(this.gameObject);
	}
}
