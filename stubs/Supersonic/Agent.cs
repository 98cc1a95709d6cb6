// Stand-in for the Supersonic SDK (written Supersonic.Agent.X() by the game): no ad is ever shown; calls are only logged.
using UnityEngine;

namespace Supersonic
{
	public static class Agent
	{
		public static void start()
		{
			Debug.Log("[Supersonic stand-in]: start.");
		}

		public static void initInterstitial(string appKey, string userId)
		{
			Debug.Log("[Supersonic stand-in]: initInterstitial(" + appKey + ", " + userId + ").");
		}

		public static void showInterstitial()
		{
			Debug.Log("[Supersonic stand-in]: showInterstitial, no ad.");
		}

		public static void onResume()
		{
			Debug.Log("[Supersonic stand-in]: onResume.");
		}

		public static void onPause()
		{
			Debug.Log("[Supersonic stand-in]: onPause.");
		}
	}
}
