using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

using TapjoyUnity;

/// <summary>
/// Hosts the ad networks, loads the ad config from disk or the server and decides when each
/// interstitial occurrence shows an ad.
/// </summary>
public class DalrilinAd : DalrilinSingleton<DalrilinAd>
{
	[Serializable()]
	public class TapjoyAction
	{
		public string name;
		public string androidKey;
		public string iOSKey;
	}

	/// <summary>
	/// Occurs when a video becomes available.
	/// </summary>
	public static event Callback OnVideoAvailable = () => { };

	/// <summary>
	/// Occurs when a video has been watched.
	/// </summary>
	public static event Callback OnVideoWatched = () => { };

	/// <summary>
	/// Gets a value indicating whether a video is available.
	/// </summary>
	/// <value><c>true</c> if a video is available; otherwise, <c>false</c>.</value>
	public static bool HasVideoAvailable
	{
		get
		{
			// Only Vungle is checked, so this reflects Vungle video alone.
			return Vungle.isAdvertAvailable();
		}
	}

	#region Serialized
	/// <summary>
	/// The configuration file.
	/// </summary>
	[SerializeField()]
	private string configurationName = string.Empty;

	/// <summary>
	/// The default configuration file.
	/// </summary>
	[SerializeField()]
	private TextAsset defaultConfigurationFile = null;

	/// <summary>
	/// The use chartboost.
	/// </summary>
	[SerializeField()]
	private bool chartboostUse = false;

	/// <summary>
	/// The chartboost android I.
	/// </summary>
	[SerializeField()]
	private string chartboostAndroidID = string.Empty;

	/// <summary>
	/// The chartboost android signature.
	/// </summary>
	[SerializeField()]
	private string chartboostAndroidSignature = string.Empty;

	/// <summary>
	/// The chartboost android amazon I.
	/// </summary>
	[SerializeField()]
	private string chartboostAndroidAmazonID = string.Empty;

	/// <summary>
	/// The chartboost android amazon signature.
	/// </summary>
	[SerializeField()]
	private string chartboostAndroidAmazonSignature = string.Empty;

	/// <summary>
	/// The chartboost IO sI.
	/// </summary>
	[SerializeField()]
	private string chartboostIOSID = string.Empty;

	/// <summary>
	/// The chartboost IO ssignature.
	/// </summary>
	[SerializeField()]
	private string chartboostIOSSignature = string.Empty;
	
	/// <summary>
	/// The use vungle.
	/// </summary>
	[SerializeField()]
	private bool vungleUse = false;
	
	/// <summary>
	/// The vungle android I.
	/// </summary>
	[SerializeField()]
	private string vungleAndroidID = string.Empty;
	
	/// <summary>
	/// The vungle IO sI.
	/// </summary>
	[SerializeField()]
	private string vungleIOSID = string.Empty;

	/// <summary>
	/// The use tap joy.
	/// </summary>
	[SerializeField()]
	private bool tapJoyUse = false;

	/// <summary>
	/// The tap joy android app I.
	/// </summary>
	[SerializeField()]
	private string tapJoyAndroidAppID = string.Empty;

	/// <summary>
	/// The tap joy android secret key.
	/// </summary>
	[SerializeField()]
	private string tapJoyAndroidSecretKey = string.Empty;

	/// <summary>
	/// The tap joy IO sapp I.
	/// </summary>
	[SerializeField()]
	private string tapJoyIOSAppID = string.Empty;

	/// <summary>
	/// The tap joy IO ssecret key.
	/// </summary>
	[SerializeField()]
	private string tapJoyIOSSecretKey = string.Empty;

	/// <summary>
	/// The tap joy actions.
	/// </summary>
	[SerializeField()]
	private List<TapjoyAction> tapJoyActions = null;
	
	/// <summary>
	/// The use supersonic.
	/// </summary>
	[SerializeField()]
	private bool supersonicUse = false;
	
	/// <summary>
	/// The supersonic android I.
	/// </summary>
	[SerializeField()]
	private string supersonicAndroidID = string.Empty;
	
	/// <summary>
	/// The supersonic IO sI.
	/// </summary>
	[SerializeField()]
	private string supersonicIOSID = string.Empty;
	#endregion

	private bool paused = false;
	private bool watchingVungle = false;

	private string path;

	private AdsConfig adsConfiguration = new AdsConfig();

	/// <summary>
	/// Shows the interstitial for the given occurrence.
	/// </summary>
	/// <param name="occurrence">Occurrence.</param>
	public static void ShowInterstitial(string occurrence)
	{
		DalrilinAd.Instance.ShowInterstitialInternal(occurrence);
	}

	/// <summary>
	/// Shows the video ad.
	/// </summary>
	public static void ShowVideo()
	{
		DalrilinAd.Instance.ShowVideoInternal();
	}

	/// <summary>
	/// Completes the tapjoy action with the given name.
	/// </summary>
	/// <param name="name">Name.</param>
	public static void Action(string name)
	{
		// The name must match an entry in tapJoyActions, or Find returns null and this line
		// throws.
		TapjoyPlugin.ActionComplete(DalrilinAd.Instance.tapJoyActions.Find(x => x.name == name).androidKey);
	}

	void Awake()
	{
		// configurationName is a format string; "{0}" is replaced by Dalrilin.Platform, so "ads_{0}"
		// becomes "ads_Android Google".
		this.configurationName = string.Format(this.configurationName, Dalrilin.Platform);
		
		if (this.defaultConfigurationFile == null) {
			throw new Exception("Missing local config file.");
		}

		this.path = Application.persistentDataPath + "/adConfig.bin";

		// A missing file or a failed hash check falls back to the bundled config, which is then
		// written out so the next launch can load it. The stored time is cleared with it, so the
		// server sends its config again.
		if (!this.TryLoadAndParse())
		{
			this.Parse(this.defaultConfigurationFile.text);
			this.Save(this.defaultConfigurationFile.text);
			DalrilinAdPrefs.TimeModified = 0;
		}
	}

	void OnEnable()
	{
		UserREC.OnAuthenticateSuccess += this.UserREC_OnAuthenticateSuccess;
		UserREC.OnReplyConfig += this.UserREC_OnReplyConfig;

		// Subscribed only when Vungle is used; OnDisable must keep the same condition so every
		// handler added here is removed.
		if (this.vungleUse)
		{
			Vungle.onCachedAdAvailableEvent += Vungle_OnCachedAdAvailableEvent;
			Vungle.onAdStartedEvent += Vungle_onAdStartedEvent;
			Vungle.onAdEndedEvent += Vungle_onAdEndedEvent;
			Vungle.onAdViewedEvent += Vungle_OnAdViewedEvent;
		}
	}

	void OnDisable()
	{
		UserREC.OnAuthenticateSuccess -= this.UserREC_OnAuthenticateSuccess;
		UserREC.OnReplyConfig -= this.UserREC_OnReplyConfig;

		if (this.vungleUse)
		{
			Vungle.onCachedAdAvailableEvent -= Vungle_OnCachedAdAvailableEvent;
			Vungle.onAdStartedEvent -= Vungle_onAdStartedEvent;
			Vungle.onAdEndedEvent -= Vungle_onAdEndedEvent;
			Vungle.onAdViewedEvent -= Vungle_OnAdViewedEvent;
		}
	}

	private void Vungle_OnCachedAdAvailableEvent()
	{
		DalrilinAd.OnVideoAvailable();
	}

	/// <summary>
	/// Game audio is muted for the length of a Vungle ad and restored to full volume when it ends.
	/// </summary>
	private void Vungle_onAdStartedEvent()
	{
		this.watchingVungle = true;
		AudioListener.volume = 0;
	}

	private void Vungle_onAdEndedEvent()
	{
		this.watchingVungle = false;
		AudioListener.volume = 1;
	}

	private void Vungle_OnAdViewedEvent(double watched, double total)
	{
		DalrilinAd.OnVideoWatched();
	}

	void Start()
	{
		if (this.supersonicUse)
		{
			Supersonic.Agent.start();
			Supersonic.Agent.initInterstitial(this.supersonicAndroidID, "DemoStudio");
		}

		if (this.chartboostUse)
		{
			ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
		}

		if (this.vungleUse)
		{
			Vungle.init(this.vungleAndroidID, this.vungleIOSID);
		}

		if (this.tapJoyUse)
		{
			TapjoyPlugin.RequestTapjoyConnect(this.tapJoyAndroidAppID, this.tapJoyAndroidSecretKey);
		}
	}

	void OnApplicationPause(bool pause)
	{
		// Acts only on a real change of state, so repeated pause or resume calls do nothing;
		// resuming also asks the server for a newer config.
		if (this.paused && !pause)
		{
			this.RequestAdConfig();
			this.paused = false;

			Supersonic.Agent.onResume();
		}
		else if (!this.paused && pause)
		{
			this.paused = true;

			Supersonic.Agent.onPause();
		}
	}

	void UserREC_OnAuthenticateSuccess (NetSocket netSocket, uint userID, string displayname, AuthenticationType authenticationType)
	{
		this.RequestAdConfig();
	}

	void UserREC_OnReplyConfig (NetSocket netSocket, string name, string text, int timeModified)
	{
		// Replies for other config names are ignored.
		if (name != this.configurationName) {
			return;
		}

		// Parsed before saving, so the in-memory config and the file hold the same text; text that
		// does not parse is neither saved nor dated.
		if (!this.Parse(text)) {
			return;
		}
		this.Save(text);

		DalrilinAdPrefs.TimeModified = timeModified;
		
		Debug.Log("[DalrilinAd]: Updated config (" + DateTimeExt.FromUnixTime(timeModified).ToString("yyyy-MM-dd HH:mm:ss") + ").");
	}

	private void RequestAdConfig()
	{
		// Without authentication nothing is sent; UserREC_OnAuthenticateSuccess requests again
		// once signed in.
		if (!DalrilinNet.IsAuthenticated) {
			return ;
		}

		DalrilinNet.Socket.Send(UserREC.OnRequestConfig.Call(this.configurationName, DalrilinAdPrefs.TimeModified));
	}

	private void Save(string text)
	{
		// FileMode.Create truncates any earlier file. The text is followed by its SHA1, both as
		// length-prefixed strings, and TryLoadAndParse reads them back in that order.
		using (FileStream fileStream = File.Open(this.path, FileMode.Create))
		{
			using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
			{
				binaryWriter.Write(text);
				binaryWriter.Write(text.ToSHA1());
			}
		}
	}

	private bool TryLoadAndParse()
	{
		if (!File.Exists (this.path)) {
			return false;
		}

		using (FileStream fileStream = File.Open(this.path, FileMode.Open))
		{
			using (BinaryReader binaryReader = new BinaryReader(fileStream))
			{
				string text, hash;
				try
				{
					text = binaryReader.ReadString();
					hash = binaryReader.ReadString();
				}
				catch (EndOfStreamException)
				{
					return false;
				}
				
				// A hash that does not match the text rejects the file.
				if (text.ToSHA1() != hash) {
					return false;
				}
				
				this.Parse(text);
			}
		}

		return true;
	}
	
	/// <summary>
	/// On malformed JSON the error is logged, the previous config stays in place and false is
	/// returned.
	/// </summary>
	private bool Parse(string text)
	{
		try
		{
			JSON json = JSON.Parse(text);
			JSONSerializer serializer = new JSONSerializer();
			this.adsConfiguration = (AdsConfig)serializer.Deserialize(json, this.adsConfiguration.GetType());
		}
		catch (JSON.Exception ex)
		{
			Debug.LogError("[DalrilinAd]: " + ex.Message + " at line " + ex.Line + ".");
			return false;
		}
		return true;
	}

	#region Ad management
	/// <summary>
	/// Shows the interstitial.
	/// </summary>
	/// <param name="occurrence">Occurrence.</param>
	private void ShowInterstitialInternal(string occurrence)
	{
		if (!this.adsConfiguration.enabled) {
			return;
		}

		// The counter rises even for occurrences absent from the config.
		DalrilinAdPrefs.Occurances[occurrence]++;

		AdsConfig.Occurrence occ = this.adsConfiguration.occurrences.Find(x => x.name == occurrence);

		if (occ == null) {
			return;
		}

		// With every = 3 the third, sixth, ninth call shows an ad; every of 0 or 1 tries on each
		// call.
		if (DalrilinAdPrefs.Occurances[occurrence] < occ.every) {
			return;
		}
		
		DalrilinAdPrefs.Occurances[occurrence] = 0;

		// One weight per configured network, in config order; a network with no ad ready gets 0 so
		// it is never picked. With Chartboost 2 and Supersonic 1 but no Chartboost ad cached,
		// Supersonic is always chosen.
		float[] chances = new float[this.adsConfiguration.interstitials.Count];

		for (int i = 0; i < this.adsConfiguration.interstitials.Count; i++)
		{
			if (this.adsConfiguration.interstitials[i].name == "Chartboost" && !ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default)) {
				chances[i] = 0;
			}
			else if (this.adsConfiguration.interstitials[i].name == "Vungle" && !Vungle.isAdvertAvailable()) {
				chances[i] = 0;
			}
			else {
				chances[i] = this.adsConfiguration.interstitials[i].chance;
			}
		}

		int index = RandomExt.Chances(chances);

		// All weights zero gives -1 and no ad.
		if (index == -1) {
			return;
		}
		
		if (this.adsConfiguration.interstitials[index].name == "Chartboost")
		{
			Debug.Log("[DalrilinAd]: Show Chartboost.");

			ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
			// Caches the next Chartboost ad right after showing one, so a later call can pick it
			// again.
			ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
		}
		else if (this.adsConfiguration.interstitials[index].name == "Supersonic")
		{
			Debug.Log("[DalrilinAd]: Show Supersonic.");

			Supersonic.Agent.showInterstitial();
		}
		else if (this.adsConfiguration.interstitials[index].name == "Tapjoy")
		{
			Debug.Log("[DalrilinAd]: Show Tapjoy.");
		}
		else
		{
			Debug.LogError("[DalrilinAd]: Unknown AdNetwork: " + this.adsConfiguration.interstitials[index].name);
		}
	}

	/// <summary>
	/// Shows the video ad.
	/// </summary>
	private void ShowVideoInternal()
	{
		if (!DalrilinAd.HasVideoAvailable) {
			return;
		}
		
		Vungle.playAd(true, string.Empty, 6);
	}

	#endregion
	
	/// <summary>
	/// Filled from JSON by field name; absent keys keep these defaults, so no interstitial shows
	/// until the config sets enabled.
	/// </summary>
	private class AdsConfig
	{
		public bool enabled = false;
		public float cooldown = 0;

		
		public List<AdNetwork> interstitials = new List<AdNetwork>();
		public List<Occurrence> occurrences = new List<Occurrence>();

		#region Helpers

		public class AdNetwork
		{
			public string name = string.Empty;
			/// <summary>
			/// A relative weight among the networks, not a percentage.
			/// </summary>
			public float chance = 0;
		}

		public class Occurrence
		{
			public string name = string.Empty;
			/// <summary>
			/// Number of calls per occurrence between ads.
			/// </summary>
			public int every = 0;
		}

		#endregion
	}
}
