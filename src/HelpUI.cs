/*
 * Wires the help popup. Awake finds the popup, its help page and its close button. Handlers are
 * attached on enable and detached on disable in matching pairs. The close button hides the popup,
 * and every show puts the help page back at the content origin with z at -1.
 */
using UnityEngine;

class HelpUI : SingletonBehaviour<HelpUI>
{
	public static Popup Popup
	{
		get;
		private set;
	}

	private GameObject pageHelp;
	private tk2dUIItem buttonClose;

	private void Awake()
	{
		Popup = Popup.Find("/Help/PopupHelp");
		pageHelp = GameObject.Find("/Help/PopupHelp/Content/Help");
		buttonClose = GameObject.Find("/Help/PopupHelp/ButtonClose").GetComponent<tk2dUIItem>();
	}

	private void OnEnable()
	{
		buttonClose.OnClick += buttonClose_OnClick;
		Popup.OnShow += Popup_OnShow;
		Popup.OnHide += Popup_OnHide;
	}

	private void OnDisable()
	{
		buttonClose.OnClick -= buttonClose_OnClick;
		Popup.OnShow -= Popup_OnShow;
		Popup.OnHide -= Popup_OnHide;
	}

	private void buttonClose_OnClick()
	{
		Popup.Hide();
	}

	private void Popup_OnShow(Popup popup)
	{
		pageHelp.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
	}

	private void Popup_OnHide(Popup popup)
	{
	}
}
