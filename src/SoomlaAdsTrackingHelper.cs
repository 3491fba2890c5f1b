/*
 * Starts Soomla Traceback tracking with the fixed app key. The user id comes from the advertising
 * id unless debug mode is on. Any exception is only logged, and isInit becomes true only after
 * Initialize returns.
 */
using UnityEngine;
using Soomla.Traceback;

public class SoomlaAdsTrackingHelper : MonoBehaviour {

	public static bool isInit = false;
	public static string appKey = "YOUR_SOOMLA_APP_KEY";
	public static string userId = string.Empty;
	
	public static void Initialize(string advertisingId) {
		try {
			Debug.Log("[Soomla] Initialize");

			if (UILog.isDebugMode) {
				userId = "00000000-0000-0000-0000-000000000000";
			} else {
				userId = advertisingId;
			}

			SoomlaTraceback.Initialize(appKey, userId, UILog.isDebugMode);
			isInit = true;
			Debug.Log("[Soomla] userId=" + userId);
		} catch (System.Exception e) {
			UILog.LogError("[Soomla] " + e.Message);
		}
	}
}
