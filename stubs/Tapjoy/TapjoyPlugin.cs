// Stand-in for the Tapjoy plugin: no offers and no network; calls are only logged.
using UnityEngine;

namespace TapjoyUnity
{
	public static class TapjoyPlugin
	{
		public static void RequestTapjoyConnect(string appId, string secretKey)
		{
			Debug.Log("[Tapjoy stand-in]: RequestTapjoyConnect(" + appId + ").");
		}

		public static void ActionComplete(string actionId)
		{
			Debug.Log("[Tapjoy stand-in]: ActionComplete(" + actionId + ").");
		}
	}
}
