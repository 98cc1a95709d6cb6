// Stand-in for the Chartboost SDK: no ad is ever available; calls are only logged.
using UnityEngine;

namespace ChartboostSDK
{
	public static class Chartboost
	{
		public static void cacheInterstitial(CBLocation location)
		{
			Debug.Log("[Chartboost stand-in]: cacheInterstitial(" + location + "), no ad.");
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return false;
		}

		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("[Chartboost stand-in]: showInterstitial(" + location + "), no ad.");
		}
	}
}
