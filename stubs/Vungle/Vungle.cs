// Stand-in for the Vungle SDK: no video ad is ever available, so its events never fire; calls are only logged.
using System;
using UnityEngine;

public static class Vungle
{
#pragma warning disable 67 // never raised: there is never an ad
	public static event Action onCachedAdAvailableEvent;
	public static event Action onAdStartedEvent;
	public static event Action onAdEndedEvent;
	public static event Action<double, double> onAdViewedEvent;
#pragma warning restore 67

	public static void init(string androidAppId, string iosAppId)
	{
		Debug.Log("[Vungle stand-in]: init(" + androidAppId + ").");
	}

	public static bool isAdvertAvailable()
	{
		return false;
	}

	public static void playAd(bool incentivized, string user, int orientation)
	{
		Debug.Log("[Vungle stand-in]: playAd, no ad.");
	}
}
