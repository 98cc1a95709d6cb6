/*
 * Shows a popup announcing an unlocked power-up. Callers store the power-up's ID in PowerUpID
 * before showing the popup. Each show fills the title, description and icon from that ID and plays
 * a sound; each hide raises OnDone. The OK button hides the popup, and handlers are attached on
 * enable and detached on disable.
 */
using UnityEngine;

public class LevelSelectUnlockUI : SingletonBehaviour<LevelSelectUnlockUI>
{
	public static event Callback OnDone = delegate {};
	public static int PowerUpID
	{
		get;
		set;
	}

	public static Popup Popup
	{
		get;
		set;
	}

	private tk2dTextMesh textMeshTitle;
	private tk2dTextMesh textMeshText;
	private tk2dSprite spriteFrame;
	private tk2dSprite spriteIcon;
	private tk2dUIItem buttonOK;

	private void Awake()
	{
		Popup = Popup.Find("/LevelSelect/PopupUnlock");
		textMeshTitle = GameObject.Find("/LevelSelect/PopupUnlock/Title").GetComponent<tk2dTextMesh>();
		textMeshText = GameObject.Find("/LevelSelect/PopupUnlock/Text").GetComponent<tk2dTextMesh>();
		spriteFrame = GameObject.Find("/LevelSelect/PopupUnlock/Carved/Frame").GetComponent<tk2dSprite>();
		spriteIcon = GameObject.Find("/LevelSelect/PopupUnlock/Carved/Frame/Icon").GetComponent<tk2dSprite>();
		buttonOK = GameObject.Find("/LevelSelect/PopupUnlock/ButtonOK").GetComponent<tk2dUIItem>();
	}

	private void OnEnable()
	{
		buttonOK.OnClick += buttonOK_OnClick;
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
	}

	private void OnDisable()
	{
		buttonOK.OnClick -= buttonOK_OnClick;
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
	}

	private void buttonOK_OnClick()
	{
		Popup.Hide();
	}

	private void Popup_OnShow(Popup popup)
	{
		// The localized title template receives the power-up's title as its first argument.
		// Example: ID 2 reads the keys Store:PowerUps:2:Title and Store:PowerUps:2:Description.
		textMeshTitle.text = string.Format(DalrilinLocale.Get("LevelSelect:Unlocked:Title"), DalrilinLocale.Get("Store:PowerUps:" + PowerUpID + ":Title"));
		textMeshText.text = DalrilinLocale.Get("Store:PowerUps:" + PowerUpID + ":Description");
		spriteFrame.SetSprite("SlotPowerUp");
		spriteIcon.gameObject.SetActive(true);
		// Icons is indexed by the ID, so PowerUpID must be within its range.
		spriteIcon.SetSprite(PowerUp.Icons[PowerUpID]);
		DalrilinAudio.Play("Unlock", false);
	}

	private void Popup_OnHide(Popup popup)
	{
		OnDone();
	}
}
