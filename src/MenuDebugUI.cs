/*
 * Debug-only panel with two buttons. One sets the currencies, unlocks power-ups 0 to 6 and sets
 * the level to 999; the other clears all prefs and re-seeds the defaults. Outside debug builds,
 * Awake destroys the panel and this component. Each action shows a short message that fades in,
 * holds and fades out.
 */
using UnityEngine;
using System.Collections;

public class MenuDebugUI : SingletonBehaviour<MenuDebugUI>
{
	private tk2dUIItem buttonKrava;
	private tk2dUIItem buttonClear;
	private tk2dTextMesh textMeshMessage;
	
	// Methods
	private void Awake()
	{
		// Menu/Debug
		this.buttonKrava = GameObject.Find("/Menu/Debug/ButtonKrava").GetComponent<tk2dUIItem>();
		this.buttonClear = GameObject.Find("/Menu/Debug/ButtonClear").GetComponent<tk2dUIItem>();
		this.textMeshMessage = GameObject.Find("/Menu/Debug/Message").GetComponent<tk2dTextMesh>();
		
		// The lookups above run first, so the panel objects must exist in every build.
		if (Debug.isDebugBuild == false)
		{
			Object.Destroy(GameObject.Find("/Menu/Debug"));
			Object.Destroy(this);
			return;
		}
	}
	
	private void OnEnable()
	{
		this.buttonKrava.OnClick += this.buttonKrava_OnClick;
		this.buttonClear.OnClick += this.buttonClear_OnClick;
	}
	
	private void OnDisable()
	{
		this.buttonKrava.OnClick -= this.buttonKrava_OnClick;
		this.buttonClear.OnClick -= this.buttonClear_OnClick;
	}
	
	private void Start()
	{
		// The message starts fully transparent until CoroutineMessage fades it in.
		this.textMeshMessage.color = new Color(1f, 1f, 1f, 0f);
	}

	private void buttonKrava_OnClick()
	{
		Currency.Coins = 9000;
		Currency.Gems = 1337;
        Currency.Energy = Currency.EnergyLimit;
		Store.UnlockPowerUp(0);
		Store.UnlockPowerUp(1);
		Store.UnlockPowerUp(2);
		Store.UnlockPowerUp(3);
		Store.UnlockPowerUp(4);
		Store.UnlockPowerUp(5);
		Store.UnlockPowerUp(6);
		GamePrefs.Level = 999;
		
		this.Message("Secret Krava mode unlocked!");
	}
	
	private void buttonClear_OnClick()
	{
		DalrilinPrefs.ClearAll();
		// Called right after ClearAll, so InitialPrefs can write the first-run defaults again.
		Main.InitialPrefs();
		
		this.Message("Cleared all data.");
	}
	
    // Instance Methods
    private void Message(string message)
    {
        Coroutine.Create(this, this.CoroutineMessage(message));
    }

    private IEnumerator CoroutineMessage(string message)
    {
        this.textMeshMessage.text = message;
        this.textMeshMessage.gameObject.SetActive(true);
        yield return FadeCoroutine.Fade(this.textMeshMessage.gameObject, 0f, 1f, 0.25f);
        yield return 1f;
        yield return FadeCoroutine.Fade(this.textMeshMessage.gameObject, 1f, 0f, 0.25f);
        this.textMeshMessage.gameObject.SetActive(false);
    }
}
