/*
 * Drives the social popups: a Facebook leaderboard, a sign-in offer, success and failure notices,
 * and a cloud-save conflict prompt. Awake looks up every popup and widget by absolute scene path
 * and hides the row prototype, while OnEnable and OnDisable attach and detach the matching
 * handlers. Facebook login results open the success or failure popup. A successful login while the
 * leaderboard is open slides it out, rebuilds it and slides it back. The leaderboard is rebuilt
 * from ParseCloudSync.FriendsData for the static Level each time it is shown while logged in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocialUI : SingletonBehaviour<SocialUI>
{
    private GameObject connected;
    private tk2dClipping clipping;
    private tk2dUIDragExItem dragPlayers;
    /// <summary>
    /// Rows currently built for the leaderboard; RefreshScores destroys and rebuilds them.
    /// </summary>
    private List<PlayerView> playerViews;
    private tk2dUIItem buttonInviteFriends;

    private GameObject notConnected;
    private tk2dUIItem buttonFacebook;
    private tk2dTextMesh textMeshAmountFacebook;
    private PlayerView playerViewMe;

    private tk2dTextMesh textMeshAmountOffer;
    private tk2dUIItem buttonNotNow;
    private tk2dUIItem buttonSignIn;

    private tk2dTextMesh textMeshDevice;
    private tk2dTextMesh textMeshProgressLocal;
    private tk2dTextMesh textMeshProgressRemote;
    private tk2dUIItem buttonKeepLocal;
    private tk2dUIItem buttonKeepRemote;

    private tk2dUIItem buttonOKSuccess;
    private tk2dUIItem buttonOKFailure;

    /// <summary>
    /// Index into each player's score list; both the leaderboard rows and the Me row read scores at
    /// this index.
    /// </summary>
    public static int Level { get; set; }

    public static Popup PopupFacebook { get; private set; }
    public static Popup PopupOffer { get; private set; }
    public static Popup PopupSuccess { get; private set; }
    public static Popup PopupFail { get; private set; }
    public static Popup PopupConflict { get; private set; }

    private void Awake()
    {
        // Runs first so the prototype is found while its parent is still active; GameObject.Find
        // does not return inactive objects.
        AwakePrototypes();

        PopupFacebook = Popup.Find("/Social/PopupFacebook");
        PopupOffer = Popup.Find("/Social/PopupOffer");
        PopupSuccess = Popup.Find("/Social/PopupSuccess");
        PopupFail = Popup.Find("/Social/PopupFail");
        PopupConflict = Popup.Find("/Social/PopupConflict");

        connected = GameObject.Find("/Social/PopupFacebook/Offset/Connected");
        clipping = GameObject.Find("/Social/PopupFacebook/Offset/Connected").GetComponent<tk2dClipping>();
        dragPlayers = GameObject.Find("/Social/PopupFacebook/Offset/Connected/Players").GetComponent<tk2dUIDragExItem>();
        playerViews = new List<PlayerView>();
        buttonInviteFriends = GameObject.Find("/Social/PopupFacebook/Offset/Connected/ButtonInviteFriends").GetComponent<tk2dUIItem>();

        notConnected = GameObject.Find("/Social/PopupFacebook/Offset/NotConnected");
        buttonFacebook = GameObject.Find("/Social/PopupFacebook/Offset/NotConnected/ButtonFacebook").GetComponent<tk2dUIItem>();
        textMeshAmountFacebook = GameObject.Find("/Social/PopupFacebook/Offset/NotConnected/Amount").GetComponent<tk2dTextMesh>();
        playerViewMe = GameObject.Find("/Social/PopupFacebook/Offset/NotConnected/Ме").GetComponent<PlayerView>();

        textMeshAmountOffer = GameObject.Find("/Social/PopupOffer/Amount").GetComponent<tk2dTextMesh>();
        buttonNotNow = GameObject.Find("/Social/PopupOffer/ButtonNotNow").GetComponent<tk2dUIItem>();
        buttonSignIn = GameObject.Find("/Social/PopupOffer/ButtonSignIn").GetComponent<tk2dUIItem>();

        textMeshDevice = GameObject.Find("/Social/PopupConflict/LabelDevice").GetComponent<tk2dTextMesh>();
        textMeshProgressLocal = GameObject.Find("/Social/PopupConflict/LabelProgressLocal").GetComponent<tk2dTextMesh>();
        textMeshProgressRemote = GameObject.Find("/Social/PopupConflict/LabelProgressRemote").GetComponent<tk2dTextMesh>();
        buttonKeepLocal = GameObject.Find("/Social/PopupConflict/ButtonKeepLocal").GetComponent<tk2dUIItem>();
        buttonKeepRemote = GameObject.Find("/Social/PopupConflict/ButtonKeepRemote").GetComponent<tk2dUIItem>();

        buttonOKSuccess = GameObject.Find("/Social/PopupSuccess/ButtonOK").GetComponent<tk2dUIItem>();
        buttonOKFailure = GameObject.Find("/Social/PopupFail/ButtonOK").GetComponent<tk2dUIItem>();
    }
    private void AwakePrototypes()
    {
        Prototypes.playerView = GameObject.Find("/Social/Prototypes/Player").GetComponent<PlayerView>();
        // Deactivating the parent keeps the prototype out of view while it stays available for
        // cloning.
        GameObject.Find("/Social/Prototypes").SetActive(false);
    }

    private void OnEnable()
    {
        DalrilinSocial.OnFacebookLoginSuccess += DalrilinSocial_OnFacebookLoginSuccess;
        DalrilinSocial.OnFacebookLoginFail += DalrilinSocial_OnFacebookLoginFail;
        ParseCloudSync.OnConflict += ParseCloudSync_OnConflict;

        PopupFacebook.OnShow += PopupFacebook_OnShow;
        PopupFacebook.OnHide += PopupFacebook_OnHide;
        buttonInviteFriends.OnClick += buttonInviteFriends_OnClick;
        buttonFacebook.OnClick += buttonFacebook_OnClick;

        PopupOffer.OnShow += PopupOffer_OnShow;
        PopupOffer.OnHide += PopupOffer_OnHide;
        buttonNotNow.OnClick += buttonNotNow_OnClick;
        buttonSignIn.OnClick += buttonSignIn_OnClick;

        buttonKeepLocal.OnClick += buttonKeepLocal_OnClick;
        buttonKeepRemote.OnClick += buttonKeepRemote_OnClick;

        buttonOKSuccess.OnClick += buttonOKSuccess_OnClick;
        buttonOKFailure.OnClick += buttonOKFailure_OnClick;
    }
    private void OnDisable()
    {
        DalrilinSocial.OnFacebookLoginSuccess -= DalrilinSocial_OnFacebookLoginSuccess;
        DalrilinSocial.OnFacebookLoginFail -= DalrilinSocial_OnFacebookLoginFail;
        ParseCloudSync.OnConflict -= ParseCloudSync_OnConflict;

        PopupFacebook.OnShow -= PopupFacebook_OnShow;
        PopupFacebook.OnHide -= PopupFacebook_OnHide;
        buttonInviteFriends.OnClick -= buttonInviteFriends_OnClick;
        buttonFacebook.OnClick -= buttonFacebook_OnClick;

        PopupOffer.OnShow -= PopupOffer_OnShow;
        PopupOffer.OnHide -= PopupOffer_OnHide;
        buttonNotNow.OnClick -= buttonNotNow_OnClick;
        buttonSignIn.OnClick -= buttonSignIn_OnClick;

        buttonKeepLocal.OnClick -= buttonKeepLocal_OnClick;
        buttonKeepRemote.OnClick -= buttonKeepRemote_OnClick;

        buttonOKSuccess.OnClick -= buttonOKSuccess_OnClick;
        buttonOKFailure.OnClick -= buttonOKFailure_OnClick;
    }

    private void DalrilinSocial_OnFacebookLoginSuccess()
    {
        PopupSuccess.Show(false);

        // The rebuild only runs while the leaderboard is on screen; otherwise the next show
        // rebuilds it.
        if (PopupFacebook.IsVisible) Coroutine.Create(Instance, CoroutineRefreshFacebook());
    }
    private void DalrilinSocial_OnFacebookLoginFail(string error)
    {
        Debug.LogError(error);
        PopupFail.Show(false);
    }
    private void ParseCloudSync_OnConflict(string device, string progress)
    {
        textMeshDevice.text = device;
        // Local progress is shown as the stored level plus one, e.g. stored 4 reads Level 5, while
        // the remote progress string is shown as given.
        textMeshProgressLocal.text = "Level " + (GamePrefs.Level + 1);
        textMeshProgressRemote.text = "Level " + progress;
        PopupConflict.Show(false);
    }

    private void PopupFacebook_OnShow(Popup popup)
    {
        // Logged in: show the leaderboard scrolled back to its start and rebuild its rows. Not
        // logged in: show the sign-in panel with only the player's own score.
        if (DalrilinSocial.IsLoggedInFacebook)
        {
            connected.SetActive(true);
            notConnected.SetActive(false);
            dragPlayers.transform.localPosition = new Vector3(0, 0);

            RefreshScores();
        }
        else
        {
            connected.SetActive(false);
            notConnected.SetActive(true);

            // The reward amount, from entry 1 of freeGemRewards, is shown only until the Facebook
            // reward has been given.
            if (CurrencyPrefs.HasRewardedForFacebook)
            {
                textMeshAmountFacebook.gameObject.SetActive(false);
            }
            else
            {
                textMeshAmountFacebook.gameObject.SetActive(true);
                textMeshAmountFacebook.text = "+" + Currency.config.freeGemRewards[1].amount;
            }

            playerViewMe.Name = "Me";
            playerViewMe.Score = GamePrefs.Scores[Level];
            playerViewMe.CanAsk = false;
        }
    }
    private void PopupFacebook_OnHide(Popup popup) { }

    private void buttonInviteFriends_OnClick()
    {
        // The completion callback does nothing; the invite is logged to analytics as soon as the
        // request is made, whatever its outcome.
        FB.AppRequest(DalrilinLocale.Get("Facebook:InviteFriends:Message"), null, null, null, null, string.Empty, DalrilinLocale.Get("Facebook:InviteFriends:Title"), AppRequest_OnComplete);

        DalrilinAnalytics.Log("InviteFriends");
    }
    private void buttonFacebook_OnClick()
    {
        DalrilinSocial.LoginWithFacebook();
    }

    private void PopupOffer_OnShow(Popup popup)
    {
        if (CurrencyPrefs.HasRewardedForFacebook)
        {
            textMeshAmountOffer.gameObject.SetActive(false);
        }
        else
        {
            textMeshAmountOffer.gameObject.SetActive(true);
            textMeshAmountOffer.text = "+" + Currency.config.freeGemRewards[1].amount;
        }
    }
    private void PopupOffer_OnHide(Popup popup) { }

    private void buttonNotNow_OnClick()
    {
        PopupOffer.Hide();
    }
    private void buttonSignIn_OnClick()
    {
        // The offer closes before login starts; the result arrives later through the login events.
        PopupOffer.Hide();
        DalrilinSocial.LoginWithFacebook();
    }

    private void buttonKeepLocal_OnClick()
    {
        // Keeping local data pushes it to the cloud and only closes this prompt.
        ParseCloudSync.Push();

        PopupConflict.Hide();
    }
    private void buttonKeepRemote_OnClick()
    {
        // Keeping remote data pulls it, hides the visible popups and moves to the Menu scene.
        ParseCloudSync.Pull();

        for (int i = 0; i < Popup.Visible.Count; i++) Popup.Visible[i].Hide();

        Main.Transition("Menu");
    }

    private void buttonOKSuccess_OnClick()
    {
        PopupSuccess.Hide();
    }
    private void buttonOKFailure_OnClick()
    {
        PopupFail.Hide();
    }

    private void AppRequest_OnComplete(FBResult result) { }

    private void RefreshScores()
    {
        for (int i = 0; i < playerViews.Count; i++)
        {
            // Old rows leave the clipping region before being destroyed.
            clipping.RemoveAll(playerViews[i].gameObject);
            Destroy(playerViews[i].gameObject);
        }
        playerViews.Clear();

        // Each friend entry supplies id, name and a scores array indexed by Level; friends with no
        // positive score at this level are skipped.
        var root = JSON.Parse(ParseCloudSync.FriendsData);
        for (int i = 0; i < root.Count; i++)
        {
            var score = (int)root[i]["scores"][Level];
            if (score <= 0) continue;

            var playerView = Prototypes.playerView.Clone();
            playerView.UserID = (string)root[i]["id"];
            playerView.Name = (string)root[i]["name"];
            playerView.Score = score;
            // Asking is allowed once DateTimeExt.Timestamp minus the stored request time for this
            // friend exceeds cooldownEnergyRequest.
            playerView.CanAsk = DateTimeExt.Timestamp - MessagesPrefs.RequestTimes[playerView.UserID] > Messages.config.cooldownEnergyRequest;
            playerViews.Add(playerView);
        }

        // The player's own row is always added, even with a zero score, and can never ask itself.
        var playerViewMe = Prototypes.playerView.Clone();
        playerViewMe.UserID = DalrilinSocial.ID;
        playerViewMe.Name = DalrilinSocial.Name;
        playerViewMe.Score = GamePrefs.Scores[Level];
        playerViewMe.CanAsk = false;
        playerViews.Add(playerViewMe);

        // Sorts highest score first; List.Sort is not stable, so tied rows may come out in any
        // order.
        playerViews.Sort((a, b) => b.Score.CompareTo(a.Score));

        for (int i = 0; i < playerViews.Count; i++)
        {
            // Ranks are 1-based in sorted order, so the top score shows 1.
            playerViews[i].Position = i + 1;

            clipping.AddAll(playerViews[i].gameObject);
            playerViews[i].transform.parent = dragPlayers.transform;
            var position = playerViews[i].transform.localPosition;
            position.x = 2.4f;
            // Rows stack downward 1.5 units apart from y = 1: row 0 at 1, row 1 at -0.5, row 2 at
            // -2.
            position.y = 1 + i * -1.5f;
            position.z = 0;
            playerViews[i].transform.localPosition = position;
        }

        // The scroll range grows by 1.7 per row beyond the first three: three or fewer rows give
        // 0, five rows give 3.4.
        dragPlayers.max = new Vector3(0, Mathf.Max(0, (playerViews.Count - 3) * 1.7f), 0);
    }
    private IEnumerator CoroutineRefreshFacebook()
    {
        // Slides the popup out with a duration of 0.5, refills it while hidden, then slides it
        // back in.
        yield return MoveCoroutine.Accelerate(PopupFacebook.gameObject, PopupFacebook.positionVisible, PopupFacebook.positionHidden, 0.5f, true);

        PopupFacebook_OnShow(PopupFacebook);

        yield return MoveCoroutine.Decelerate(PopupFacebook.gameObject, PopupFacebook.positionHidden, PopupFacebook.positionVisible, 0.5f, true);
    }

    /// <summary>
    /// Holds the template row cloned for each leaderboard entry; set by AwakePrototypes.
    /// </summary>
    public static class Prototypes
    {
        public static PlayerView playerView;
    }
}
