/*
 * Drives the settings popup: audio toggles, language stepping, Facebook login state, support and
 * social links, and a statistics tab. Awake looks up every widget by absolute scene path. OnEnable
 * hooks each handler and OnDisable removes the same set, so the fields must be resolved before the
 * first OnEnable. Each time the popup shows, Popup_OnShow resyncs the toggles, the Facebook panel,
 * the reward hint and the stats from their stored sources, and acquires the CurrencyHUD, which
 * Popup_OnHide releases. While the object is enabled, Facebook login and logout events switch
 * between the login and logout panels.
 */
using UnityEngine;
using System;

public class SettingsUI : SingletonBehaviour<SettingsUI>
{
    tk2dUIToggleButtonGroup tabs;
	tk2dUIToggleButton toggleSound;
	tk2dUIToggleButton toggleMusic;
    tk2dTextMesh textMeshLanguage;
    tk2dUIItem buttonNextLanguage;
    tk2dUIItem buttonPreviousLanguage;
    tk2dUIItem buttonHelp;
    tk2dUIItem buttonRestore;
    GameObject facebookLogin;
    tk2dTextMesh textMeshEarn;
    tk2dUIItem buttonLogin;
    GameObject facebookLogout;
    tk2dTextMesh textMeshName;
    tk2dUIItem buttonLogout;
    tk2dUIItem buttonZA;
    tk2dUIItem buttonGP;
    tk2dUIItem buttonFB;
    tk2dUIItem buttonReport;
    tk2dUIItem buttonSuggestion;
    tk2dUIItem buttonMail;
    tk2dUIItem buttonRate;
	tk2dTextMesh textMeshGames;
	tk2dTextMesh textMeshPoints;
	tk2dTextMesh textMeshStars;
	tk2dTextMesh textMeshLevelsWon;
	tk2dTextMesh textMeshLevelsLost;
	tk2dTextMesh textMeshMatches;
	tk2dTextMesh textMeshHighestCombo;
	tk2dTextMesh textMeshHighestChain;
	tk2dTextMesh textMeshPlayTime;
	tk2dTextMesh textMeshEnergySpent;
	tk2dTextMesh textMeshCoinsCollected;
	tk2dTextMesh textMeshCoinsSpent;
	tk2dTextMesh textMeshGemsCollected;
	tk2dTextMesh textMeshGemsSpent;
	tk2dTextMesh textMeshPowerUpsUsed;
	tk2dTextMesh textMeshHighscore;
    tk2dTextMesh textMeshGameVersion;
    tk2dUIItem buttonClose;

    /// <summary>
    /// Set in Awake and read by other classes to show or hide the settings popup; the setter is
    /// private, so only this class assigns it.
    /// </summary>
    public static Popup Popup
    {
        get; private set;
    }

    void Awake()
    {
        // Unity calls Awake before OnEnable, so every field below is set before OnEnable
        // subscribes to it. GameObject.Find returns null for a missing or inactive object, and the
        // GetComponent that follows then throws, so renaming or deactivating any of these nodes
        // breaks this method.
        Popup = Popup.Find("/Settings/PopupSettings");

        tabs = GameObject.Find("/Settings/PopupSettings/Tabs").GetComponent<tk2dUIToggleButtonGroup>();
        // The popup opens on the first tab; stats are refreshed when index 2 is chosen, in
        // tabs_OnChange.
        tabs.SelectedIndex = 0;

		toggleSound = GameObject.Find("/Settings/PopupSettings/Content/Settings/ToggleSound").GetComponent<tk2dUIToggleButton>();
		toggleMusic = GameObject.Find("/Settings/PopupSettings/Content/Settings/ToggleMusic").GetComponent<tk2dUIToggleButton>();
        textMeshLanguage = GameObject.Find("/Settings/PopupSettings/Content/Settings/Language").GetComponent<tk2dTextMesh>();
        buttonNextLanguage = GameObject.Find("/Settings/PopupSettings/Content/Settings/ButtonNextLanguage").GetComponent<tk2dUIItem>();
        buttonPreviousLanguage = GameObject.Find("/Settings/PopupSettings/Content/Settings/ButtonPreviousLanguage").GetComponent<tk2dUIItem>();
        buttonHelp = GameObject.Find("/Settings/PopupSettings/Content/Settings/ButtonHelp").GetComponent<tk2dUIItem>();
        buttonRestore = GameObject.Find("/Settings/PopupSettings/Content/Settings/ButtonRestore").GetComponent<tk2dUIItem>();
        // Kept as GameObjects because the code only switches these two panels on and off as a
        // whole.
        facebookLogin = GameObject.Find("/Settings/PopupSettings/Content/Settings/FacebookLogin");
        textMeshEarn = GameObject.Find("/Settings/PopupSettings/Content/Settings/FacebookLogin/Earn").GetComponent<tk2dTextMesh>();
        buttonLogin = GameObject.Find("/Settings/PopupSettings/Content/Settings/FacebookLogin/ButtonLogin").GetComponent<tk2dUIItem>();
        facebookLogout = GameObject.Find("/Settings/PopupSettings/Content/Settings/FacebookLogout");
        textMeshName = GameObject.Find("/Settings/PopupSettings/Content/Settings/FacebookLogout/Name").GetComponent<tk2dTextMesh>();
        buttonLogout = GameObject.Find("/Settings/PopupSettings/Content/Settings/FacebookLogout/ButtonLogout").GetComponent<tk2dUIItem>();
        buttonZA = GameObject.Find("/Settings/PopupSettings/Content/Social/ButtonZA").GetComponent<tk2dUIItem>();
        buttonGP = GameObject.Find("/Settings/PopupSettings/Content/Social/ButtonGP").GetComponent<tk2dUIItem>();
        buttonFB = GameObject.Find("/Settings/PopupSettings/Content/Social/ButtonFB").GetComponent<tk2dUIItem>();
        buttonReport = GameObject.Find("/Settings/PopupSettings/Content/Social/ButtonReport").GetComponent<tk2dUIItem>();
        buttonSuggestion = GameObject.Find("/Settings/PopupSettings/Content/Social/ButtonSuggestion").GetComponent<tk2dUIItem>();
        buttonMail = GameObject.Find("/Settings/PopupSettings/Content/Social/ButtonMail").GetComponent<tk2dUIItem>();
        buttonRate = GameObject.Find("/Settings/PopupSettings/Content/Social/ButtonRate").GetComponent<tk2dUIItem>();
		textMeshGames = GameObject.Find("/Settings/PopupSettings/Content/Stats/Games/Score").GetComponent<tk2dTextMesh>();
		textMeshPoints = GameObject.Find("/Settings/PopupSettings/Content/Stats/Points/Score").GetComponent<tk2dTextMesh>();
		textMeshStars = GameObject.Find("/Settings/PopupSettings/Content/Stats/Stars/Score").GetComponent<tk2dTextMesh>();
		textMeshLevelsWon = GameObject.Find("/Settings/PopupSettings/Content/Stats/LevelsWon/Score").GetComponent<tk2dTextMesh>();
		textMeshLevelsLost = GameObject.Find("/Settings/PopupSettings/Content/Stats/LevelsLost/Score").GetComponent<tk2dTextMesh>();
		textMeshMatches = GameObject.Find("/Settings/PopupSettings/Content/Stats/Matches/Score").GetComponent<tk2dTextMesh>();
		textMeshHighestCombo = GameObject.Find("/Settings/PopupSettings/Content/Stats/HighestCombo/Score").GetComponent<tk2dTextMesh>();
		textMeshHighestChain = GameObject.Find("/Settings/PopupSettings/Content/Stats/HighestChain/Score").GetComponent<tk2dTextMesh>();
		textMeshPlayTime = GameObject.Find("/Settings/PopupSettings/Content/Stats/PlayTime/Score").GetComponent<tk2dTextMesh>();
		textMeshEnergySpent = GameObject.Find("/Settings/PopupSettings/Content/Stats/EnergySpent/Score").GetComponent<tk2dTextMesh>();
		textMeshCoinsCollected = GameObject.Find("/Settings/PopupSettings/Content/Stats/CoinsCollected/Score").GetComponent<tk2dTextMesh>();
		textMeshCoinsSpent = GameObject.Find("/Settings/PopupSettings/Content/Stats/CoinsSpent/Score").GetComponent<tk2dTextMesh>();
		textMeshGemsCollected = GameObject.Find("/Settings/PopupSettings/Content/Stats/GemsCollected/Score").GetComponent<tk2dTextMesh>();
		textMeshGemsSpent = GameObject.Find("/Settings/PopupSettings/Content/Stats/GemsSpent/Score").GetComponent<tk2dTextMesh>();
		textMeshPowerUpsUsed = GameObject.Find("/Settings/PopupSettings/Content/Stats/PowerUpsUsed/Score").GetComponent<tk2dTextMesh>();
		textMeshHighscore = GameObject.Find("/Settings/PopupSettings/Content/Stats/Highscore/Score").GetComponent<tk2dTextMesh>();
        textMeshGameVersion = GameObject.Find("/Settings/PopupSettings/LabelGameVersion").GetComponent<tk2dTextMesh>();
        buttonClose = GameObject.Find("/Settings/PopupSettings/ButtonClose").GetComponent<tk2dUIItem>();
    }

    /// <summary>
    /// Each += here has a matching -= in OnDisable; keeping the two lists identical stops a
    /// disabled popup from still receiving the static social events.
    /// </summary>
    void OnEnable()
    {
        DalrilinSocial.OnFacebookLoginSuccess += DalrilinSocial_OnFacebookLoginSuccess;
        DalrilinSocial.OnFacebookLogout += DalrilinSocial_OnFacebookLogout;

        Popup.OnShow += Popup_OnShow;
        Popup.OnHide += Popup_OnHide;

        tabs.OnChange += tabs_OnChange;
        toggleSound.OnToggle += toggleSound_OnToggle;
        toggleMusic.OnToggle += toggleMusic_OnToggle;
        buttonNextLanguage.OnClick += buttonNextLanguage_OnClick;
        buttonPreviousLanguage.OnClick += buttonPreviousLanguage_OnClick;
        buttonHelp.OnClick += buttonHelp_OnClick;
        buttonRestore.OnClick += buttonRestore_OnClick;
        buttonLogin.OnClick += buttonLogin_OnClick;
        buttonLogout.OnClick += buttonLogout_OnClick;
        buttonZA.OnClick += buttonZA_OnClick;
        buttonGP.OnClick += buttonGP_OnClick;
        buttonFB.OnClick += buttonFB_OnClick;
        buttonReport.OnClick += buttonReport_OnClick;
        buttonSuggestion.OnClick += buttonSuggestion_OnClick;
        buttonMail.OnClick += buttonMail_OnClick;
        buttonRate.OnClick += buttonRate_OnClick;
        buttonClose.OnClick += buttonClose_OnClick;
    }

    void OnDisable()
    {
        DalrilinSocial.OnFacebookLoginSuccess -= DalrilinSocial_OnFacebookLoginSuccess;
        DalrilinSocial.OnFacebookLogout -= DalrilinSocial_OnFacebookLogout;

        Popup.OnShow -= Popup_OnShow;
        Popup.OnHide -= Popup_OnHide;

        tabs.OnChange -= tabs_OnChange;
        toggleSound.OnToggle -= toggleSound_OnToggle;
        toggleMusic.OnToggle -= toggleMusic_OnToggle;
        buttonNextLanguage.OnClick -= buttonNextLanguage_OnClick;
        buttonPreviousLanguage.OnClick -= buttonPreviousLanguage_OnClick;
        buttonHelp.OnClick -= buttonHelp_OnClick;
        buttonRestore.OnClick -= buttonRestore_OnClick;
        buttonLogin.OnClick -= buttonLogin_OnClick;
        buttonLogout.OnClick -= buttonLogout_OnClick;
        buttonZA.OnClick -= buttonZA_OnClick;
        buttonGP.OnClick -= buttonGP_OnClick;
        buttonFB.OnClick -= buttonFB_OnClick;
        buttonReport.OnClick -= buttonReport_OnClick;
        buttonSuggestion.OnClick -= buttonSuggestion_OnClick;
        buttonMail.OnClick -= buttonMail_OnClick;
        buttonRate.OnClick -= buttonRate_OnClick;
        buttonClose.OnClick -= buttonClose_OnClick;
    }

	void Start()
	{
        // The locale entry is a format string that receives Dalrilin.Version as its first
        // argument; the label is filled once here, not on each show.
        textMeshGameVersion.text = string.Format(DalrilinLocale.Get("Settings:GameVersion"), Dalrilin.Version);
	}

    /// <summary>
    /// Called both by the login event and by Popup_OnShow, so the panel matches the current login
    /// state even when the login happened while this object was disabled.
    /// </summary>
    void DalrilinSocial_OnFacebookLoginSuccess()
    {
        facebookLogin.SetActive(false);
        facebookLogout.SetActive(true);
        textMeshName.text = DalrilinSocial.Name;
    }

    void DalrilinSocial_OnFacebookLogout()
    {
        facebookLogin.SetActive(true);
        facebookLogout.SetActive(false);
    }

    /// <summary>
    /// Only the tab at index 2 refreshes the stats; other indexes do nothing.
    /// </summary>
    void tabs_OnChange(tk2dUIToggleButtonGroup tabs)
    {
        if (tabs.SelectedIndex == 2)
            RefreshStats();
    }

	void Popup_OnShow(Popup popup)
    {
		// Each show calls Acquire once, matched by the Release in Popup_OnHide.
		CurrencyHUD.Acquire();

        // Once the Facebook reward has been granted the hint is hidden. Otherwise the locale
        // string is formatted with the amount of freeGemRewards entry 1, which throws if that
        // array has fewer than two entries.
        if (CurrencyPrefs.HasRewardedForFacebook)
           textMeshEarn.gameObject.SetActive(false);
        else
        {
            textMeshEarn.gameObject.SetActive(true);
            textMeshEarn.text = string.Format(DalrilinLocale.Get("Settings:Settings:FacebookEarn"), Currency.config.freeGemRewards[1].amount);
        }

        // The toggles are set from the stored audio flags on every show, so they reflect changes
        // made elsewhere.
        toggleSound.IsOn = DalrilinAudio.Sound;
        toggleMusic.IsOn = DalrilinAudio.Music;

        // Reuses the two event handlers to set the login and logout panels from the current state.
        if (DalrilinSocial.IsLoggedInFacebook)
            DalrilinSocial_OnFacebookLoginSuccess();
        else
            DalrilinSocial_OnFacebookLogout();

        // Stats are refreshed on every show as well as on switching to the stats tab, so values
        // recorded since the last opening appear.
        RefreshStats();

        DalrilinAnalytics.Log("Settings");
	}

	void Popup_OnHide(Popup popup)
	{
		CurrencyHUD.Release();
	}

	void toggleSound_OnToggle(tk2dUIToggleButton toggle)
    {
        // The stored flag is written first and then read back, so the analytics event reports
        // whatever DalrilinAudio.Sound kept.
        DalrilinAudio.Sound = toggle.IsOn;

        if (DalrilinAudio.Sound)
            DalrilinAnalytics.Log("SoundOn");
        else
            DalrilinAnalytics.Log("SoundOff");
    }

    void toggleMusic_OnToggle(tk2dUIToggleButton toggle)
    {
        // Same order as the sound toggle: store the flag, then log the stored music value.
        DalrilinAudio.Music = toggle.IsOn;

        if (DalrilinAudio.Music)
            DalrilinAnalytics.Log("MusicOn");
        else
            DalrilinAnalytics.Log("MusicOff");
    }

    void buttonNextLanguage_OnClick()
    {
        // Only the index is stepped here. Range checking and wrap-around, if any, happen inside
        // DalrilinLocale.LanguageID.
        DalrilinLocale.LanguageID++;
    }

    void buttonPreviousLanguage_OnClick()
    {
        // Steps the index down by one, with the same range handling as the next button.
        DalrilinLocale.LanguageID--;
    }

    void buttonHelp_OnClick()
    {
        HelpUI.Popup.Show(false);
    }

    void buttonRestore_OnClick()
    {
        // The purchase restore runs inside DalrilinStore; the popup stays open meanwhile.
        DalrilinStore.Restore();
    }

    void buttonLogin_OnClick()
    {
        DalrilinSocial.LoginWithFacebook();
    }

    void buttonLogout_OnClick()
    {
        // Logout comes first so the logout event can update the panels; the popup then hides
        // before Main.Transition moves to Menu.
        DalrilinSocial.Logout();
        Popup.Hide();
        Main.Transition("Menu");
    }

    void buttonZA_OnClick()
    {
        // Each link button passes a fixed address to Application.OpenURL; nothing else in the
        // popup changes.
        Application.OpenURL("http://velsato.com/");
    }

    void buttonGP_OnClick()
    {
        Application.OpenURL("https://plus.google.com/u/0/b/000000000000000000000/000000000000000000000/posts");
    }

    void buttonFB_OnClick()
    {
        Application.OpenURL("https://www.facebook.com/pages/Bubble-Zoo/000000000000000");
    }

    void buttonReport_OnClick()
    {
        // The body begins with three blank lines so the player writes above the marked block,
        // which carries the user ID, device model, OS and game version.
        string reportText = "\r\n\r\n\r\n==== Please don`t remove this! ====" +
            "\r\nID: " + DalrilinNet.UserID +
            "\r\nDevice: " + SystemInfo.deviceModel +
            "\r\nOS version: " + SystemInfo.operatingSystem +
            "\r\nGame version: " + Dalrilin.Version +
            "\r\n===============================\r\n";

        ApplicationExt.OpenMail("support@velsato.com", "Bubble Zoo 2 - Report a problem", reportText);
    }

    void buttonSuggestion_OnClick()
    {
        // Same diagnostic block as the problem report; only the mail subject differs.
        string mailText = "\r\n\r\n\r\n==== Please don`t remove this! ====" + 
            "\r\nID: " + DalrilinNet.UserID +
            "\r\nDevice: " + SystemInfo.deviceModel +
            "\r\nOS version: " + SystemInfo.operatingSystem +
            "\r\nGame version: " + Dalrilin.Version +
            "\r\n===============================\r\n";

        ApplicationExt.OpenMail("support@velsato.com", "Bubble Zoo 2 - Make a suggestion", mailText);
    }

    void buttonMail_OnClick()
    {
        Application.OpenURL("http://www.velsato.com/subscribe/mobile/googleplay/bubble-zoo-2/");
    }

    void buttonRate_OnClick()
    {
        DalrilinAnalytics.Log("RateSettings");

        Application.OpenURL("market://details?id=com.velsato.bubblezoo2");
    }

    void buttonClose_OnClick()
    {
        // Closing only hides the popup; nothing needs saving here because each toggle stores its
        // value as it changes.
        Popup.Hide();
    }

    void RefreshStats()
    {
        // Each counter becomes text by concatenating with string.Empty, which formats the int with
        // ToString.
        textMeshGames.text = StatsPrefs.Games + string.Empty;
        textMeshPoints.text = StatsPrefs.Points + string.Empty;
        textMeshStars.text = StatsPrefs.Stars + string.Empty;
        textMeshLevelsWon.text = StatsPrefs.LevelsWon + string.Empty;
        textMeshLevelsLost.text = StatsPrefs.LevelsLost + string.Empty;
        textMeshMatches.text = StatsPrefs.Matches + string.Empty;
        textMeshHighestCombo.text = StatsPrefs.HighestCombo + string.Empty;
        textMeshHighestChain.text = StatsPrefs.HighestChain + string.Empty;

        // PlayTime is read as whole seconds and split into hh:mm:ss. For example, 3725 leaves 5
        // seconds, shown as 05. Dividing by 60 gives 62 minutes, which shows 02 minutes and 01
        // hour, so the label reads 01:02:05.
        int timePlayed = StatsPrefs.PlayTime;
        string strSecondsPlayed = (timePlayed % 60).ToString().PadLeft(2, '0');
        timePlayed /= 60;
        string strMinutesPlayed = (timePlayed % 60).ToString().PadLeft(2, '0');
        // Hours are not wrapped, so 100 hours or more show three digits; PadLeft only adds zeros
        // to shorter strings.
        string strHoursPlayed = (timePlayed / 60).ToString().PadLeft(2, '0');
        textMeshPlayTime.text = strHoursPlayed + ":" + strMinutesPlayed + ":" + strSecondsPlayed;

        textMeshEnergySpent.text = StatsPrefs.EnergySpent + string.Empty;
        textMeshCoinsCollected.text = StatsPrefs.CoinsCollected + string.Empty;
        textMeshCoinsSpent.text = StatsPrefs.CoinsSpent + string.Empty;
        textMeshGemsCollected.text = StatsPrefs.GemsCollected + string.Empty;
        textMeshGemsSpent.text = StatsPrefs.GemsSpent + string.Empty;
        textMeshPowerUpsUsed.text = StatsPrefs.PowerUpsUsed + string.Empty;
        textMeshHighscore.text = StatsPrefs.Highscore + string.Empty;
    }
}
