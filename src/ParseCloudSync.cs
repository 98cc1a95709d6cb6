/*
 * Keeps a Parse user record in step with the local prefs of a player logged in through Facebook.
 * Start, or a Facebook login, launches a connection coroutine. It logs into Parse with the
 * Facebook token and fetches the cloud record. It then pulls the record if another device wrote
 * it, raises OnConflict if this device wrote it with different progress, and otherwise does
 * nothing. Push, Pull and RequestFriendsData return silently unless that coroutine has set
 * connected and the Parse user is authenticated. Coin and gem changes trigger a Push. Friends data
 * comes from a cloud function, with a cooldown between calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

public class ParseCloudSync : SingletonBehaviour<ParseCloudSync>
{
    /// <summary>
    /// Both callbacks start as empty handlers, so the invoke lines need no null check when nobody
    /// has subscribed.
    /// </summary>
    public static Callback<string, string> OnConflict = (string a, string b) => { };
    public static Callback OnFriendsDataRefreshed = () => { };

    [SerializeField]
    float timeReconnect = 5;
    [SerializeField]
    float timeFriendsData = 60;

    /// <summary>
    /// Earliest Time.time at which RequestFriendsData may start another fetch; it is 0 at startup,
    /// so the first request passes the cooldown.
    /// </summary>
    float timeWait;
    /// <summary>
    /// Becomes true only after both the login and the fetch succeed, and is cleared at the start of
    /// every connection attempt, so syncing stops while reconnecting.
    /// </summary>
    bool connected;
    /// <summary>
    /// Stays "[]" until the first successful GetFriendsData call replaces it with the cloud
    /// function's string.
    /// </summary>
    string friendsData = "[]";

    public static string FriendsData { get { return Instance.friendsData; } }

    public static void RequestFriendsData()
    {
        if (!DalrilinSocial.IsLoggedInFacebook ||
            ParseUser.CurrentUser == null ||
            !ParseUser.CurrentUser.IsAuthenticated ||
            !Instance.connected)
            return;

        if (Time.time < Instance.timeWait)
        {
            Debug.Log("[DalrilinCloudSync]: Too early.");
            return;
        }

        // The cooldown starts when the request is sent, not when it succeeds: a call at Time.time
        // 10 with timeFriendsData 60 blocks every request until 70, even if this fetch fails.
        Instance.timeWait = Time.time + Instance.timeFriendsData;

        Coroutine.Create(Instance, Instance.CoroutineGetFriendsData());
    }

    public static void Push()
    {
        if (!DalrilinSocial.IsLoggedInFacebook ||
            ParseUser.CurrentUser == null ||
            !ParseUser.CurrentUser.IsAuthenticated ||
            !Instance.connected)
            return;

        ParseUser.CurrentUser["udid"] = SystemInfo.deviceUniqueIdentifier;
        ParseUser.CurrentUser["device"] = SystemInfo.deviceModel;
        // Progress is stored as the string of Level + 1, so level 4 is saved as "5";
        // CoroutineConnection compares against the same expression.
        ParseUser.CurrentUser["progress"] = (GamePrefs.Level + 1) + string.Empty;

        foreach (KeyValuePair<string, string> pair in DalrilinPrefs.Data)
        {
            // Keys starting with Dalrilin or Velsato are kept on the device and never uploaded.
            if (pair.Key.StartsWith("Dalrilin") || pair.Key.StartsWith("Velsato"))
                continue;

            ParseUser.CurrentUser[pair.Key] = pair.Value;
        }

        ParseUser.CurrentUser["scores"] = GamePrefs.Scores.ToArray();

        // SaveAsync is not awaited, so the log line below runs whether or not the save succeeds.
        ParseUser.CurrentUser.SaveAsync();

        Debug.Log("[ParseCloudSync]: Pushed.");
    }

    public static void Pull()
    {
        if (!DalrilinSocial.IsLoggedInFacebook ||
            ParseUser.CurrentUser == null ||
            !ParseUser.CurrentUser.IsAuthenticated ||
            !Instance.connected)
            return;

        foreach (KeyValuePair<string, object> pair in ParseUser.CurrentUser)
        {
            // Only cloud fields whose names end in Prefs are copied into the local prefs; udid,
            // device, progress and scores are skipped.
            if (!pair.Key.EndsWith("Prefs"))
                continue;

            DalrilinPrefs.Data[pair.Key] = (string)pair.Value;
        }

        // Stamping this device's udid and saving means the next connection from this device takes
        // the progress-compare branch instead of pulling again.
        ParseUser.CurrentUser["udid"] = SystemInfo.deviceUniqueIdentifier;
        ParseUser.CurrentUser["device"] = SystemInfo.deviceModel;
        ParseUser.CurrentUser.SaveAsync();

        Debug.Log("[ParseCloudSync]: Pulled.");
    }

    void OnEnable()
    {
        DalrilinSocial.OnFacebookLoginSuccess += DalrilinSocial_OnFacebookLoginSuccess;
        // Every coin or gem change uploads the whole record through Push, which does nothing while
        // not connected.
        Currency.OnCoinsChanged += Currency_OnCoinsChanged;
        Currency.OnGemsChanged += Currency_OnGemsChanged;
    }

    void Currency_OnCoinsChanged()
    {
        Push();
    }

    void Currency_OnGemsChanged()
    {
        Push();
    }

    void OnDisable()
    {
        DalrilinSocial.OnFacebookLoginSuccess -= DalrilinSocial_OnFacebookLoginSuccess;
        Currency.OnCoinsChanged -= Currency_OnCoinsChanged;
        Currency.OnGemsChanged -= Currency_OnGemsChanged;
    }

    void Start()
    {
        if (DalrilinSocial.IsLoggedInFacebook)
            Connect();
    }

    void DalrilinSocial_OnFacebookLoginSuccess()
    {
        Connect();
    }

    void Connect()
    {
        Coroutine.Create(this, CoroutineConnection());
    }

    IEnumerator CoroutineConnection()
    {
        connected = false;
        Task<ParseUser> taskLogIn = ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt);
        while (!taskLogIn.IsCompleted)
            yield return null;
        // After the wait, a failed attempt starts a fresh coroutine through Connect, so retries
        // repeat every timeReconnect seconds until a login succeeds.
        if (taskLogIn.IsFaulted || !ParseUser.CurrentUser.IsAuthenticated)
        {
            Debug.LogError("[ParseCloudSync]: Failed to connect. Retrying in " + timeReconnect + "...");
            // DalrilinCoroutine waits timeReconnect seconds on this float before the retry.
            yield return timeReconnect;
            Connect();
            yield break;
        }

        Debug.Log("[ParseCloudSync]: Logged in.");

        Task<ParseUser> taskFetch = ParseUser.CurrentUser.FetchAsync();
        while (!taskFetch.IsCompleted)
            yield return null;
        // Nothing is pushed before the cloud record is known, so a push can't overwrite newer
        // cloud progress; a failed fetch leaves the sync off until the next login.
        if (taskFetch.IsFaulted)
        {
            Debug.LogError("[ParseCloudSync]: " + taskFetch.Exception);
            yield break;
        }
        connected = true;

        // A record without udid has never been pushed; connected is already true, so the next Push
        // fills it.
        if (!ParseUser.CurrentUser.Keys.Contains("udid"))
        {
            Debug.Log("[ParseCloudSync]: Cloud empty.");
            yield break;
        }

        // If another device wrote the record last, the cloud prefs replace the local ones. If this
        // device wrote it but the progress string differs, OnConflict handlers receive the cloud
        // device and progress.
        if ((string)ParseUser.CurrentUser["udid"] != SystemInfo.deviceUniqueIdentifier)
            Pull();
        else if ((string)ParseUser.CurrentUser["progress"] != (GamePrefs.Level + 1) + string.Empty)
        {
            Debug.Log("[ParseCloudSync]: Conflict.");
            OnConflict((string)ParseUser.CurrentUser["device"], (string)ParseUser.CurrentUser["progress"]);
        }
    }

    IEnumerator CoroutineGetFriendsData()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        Task<string> task = ParseCloud.CallFunctionAsync<string>("GetFriendsData", dict);
        while (!task.IsCompleted)
            yield return null;
        if (task.IsFaulted)
        {
            Debug.LogError("[ParseCloudSync]: " + task.Exception);
            yield break;
        }
        // task.Result is read inside try, so an exception thrown while reading it is logged and
        // friendsData keeps its previous value.
        try
        {
            friendsData = task.Result;
        }
        catch (Exception e)
        {
            Debug.LogError("[ParseCloudSync]: " + e.Message);
            yield break;
        }
        Debug.Log("[DalrilinCloudSync]: Got friends data.");

        OnFriendsDataRefreshed();
    }
}
