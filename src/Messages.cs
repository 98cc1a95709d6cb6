/*
 * Caches the player's Facebook app requests and sends energy asks and gifts. GetRequests downloads
 * the requests in a coroutine, replaces the cached list and raises OnRequestsDataChanged.
 * DeleteRequest removes one request both remotely and locally and raises the same event.
 * AskForEnergy excludes friends asked within the cooldown, and its completion callback stamps each
 * recipient into MessagesPrefs so the cooldown applies next time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class Messages : SingletonBehaviour<Messages>
{
    [System.Serializable]
    public class Config
    {
        /// <summary>
        /// Minimum gap, in DateTimeExt.Timestamp units, before the same friend can be asked again.
        /// </summary>
        public int cooldownEnergyRequest;
    }

    public static Config config = new Config();
	
	// Events
	public static event Callback OnRequestsDataChanged = delegate { };

    // Private
    private List<RequestData> requestDatas = new List<RequestData>();

    public static ReadOnlyCollection<RequestData> RequestsData
    {
        // The wrapper refers to the live list: callers can't modify it, but they see later
        // changes.
        get { return new ReadOnlyCollection<RequestData>(Messages.Instance.requestDatas); }
    }

    public static void GetRequests()
    {
        if (DalrilinSocial.IsLoggedInFacebook == false)
            return;

        // When the player is not logged in, nothing is fetched and the cached list keeps its old
        // contents.
        Coroutine.Create(Messages.Instance.CoroutineRequests());
    }

    public static void AskForEnergy(string[] who = null)
    {
        List<string> ignore = new List<string>();

        foreach (KeyValuePair<string, int> entry in MessagesPrefs.RequestTimes)
        {
            // For example, with a cooldown of 86400, a friend asked at 1000 and a current time of
            // 50000, the gap is 49000, which is less than 86400, so that friend is excluded.
            if (DateTimeExt.Timestamp - entry.Value < Messages.config.cooldownEnergyRequest)
                ignore.Add(entry.Key);
        }

        // Tagged "askfor", which MessagesUI reads as a request for energy.
        FB.AppRequest(
               message: DalrilinLocale.Get("Messages:Request:Send:Description"),
               to: who,
               filters: null,
               excludeIds: ignore.ToArray(),
               maxRecipients: null,
               data: "askfor",
               title: DalrilinLocale.Get("Facebook:InviteFriends:Title"),
               callback: Messages.Instance.AppRequest_OnComplete
        );
    }

    public static void SendEnergy(string[] who = null)
    {
        // No callback is passed, so gifts sent this way never record cooldown timestamps.
        FB.AppRequest(
               message: DalrilinLocale.Get("Messages:Request:Receive:Description"),
               to: who,
               filters: null,
               excludeIds: null,
               maxRecipients: null,
               data: "send",
               title: DalrilinLocale.Get("Facebook:InviteFriends:Title"),
               callback: null
        );
    }

    public static void DeleteRequest(string requestID)
    {
        int i = Messages.Instance.requestDatas.FindIndex(x => x.ID == requestID);

        // Unknown IDs are ignored: no API call is made and no event fires.
        if (i == -1)
            return;

        // The local entry is removed without waiting for the API result.
        FB.API("/" + requestID, Facebook.HttpMethod.DELETE, null);

        Messages.Instance.requestDatas.RemoveAt(i);

        Messages.OnRequestsDataChanged();
    }
	
	private void AppRequest_OnComplete(FBResult result)
	{
        // Reads the "to" array of recipients from the response text.
        JSON recipients = JSON.Parse(result.Text)["to"];

		for (int i = 0; i < recipients.Count; i++)
		{
			// Caching for friends that users wanted energy from
			MessagesPrefs.RequestTimes[(string)recipients[i]] = DateTimeExt.Timestamp;
		}
	}
	
	private System.Collections.IEnumerator CoroutineRequests()
	{
		UnityEngine.WWW www = new UnityEngine.WWW("https://graph.facebook.com/v2.1/" + DalrilinSocial.ID + "/apprequests?access_token=" + FB.AccessToken);
		
		yield return www;
		
		// On failure the cached list is left as it was and no event fires.
		if (www.error != null)
		{
			UnityEngine.Debug.LogError(www.error);
			yield break;
		}
		
        JSON response = JSON.Parse(www.text)["data"];

        // The list is cleared only after a successful download and then refilled in response
        // order.
        this.requestDatas.Clear();

        int i = 0;
        while (i < response.Count)
        {
            RequestData requestData = new RequestData();
            requestData.ID = (string)response[i]["id"];
            requestData.FromUserID = (string)response[i]["from"]["id"];
            requestData.FromName = (string)response[i]["from"]["name"];
            requestData.Data = (string)response[i]["data"];

			this.requestDatas.Add(requestData);

            i++;
		}
		
		Messages.OnRequestsDataChanged();
	}
}
