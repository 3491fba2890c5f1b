/*
 * Logs one line through UILog when the component starts, and logs an error instead if that first
 * log call throws.
 */
using UnityEngine;

public class ApplovinHelper : MonoBehaviour {
    public string sdkKey = "YOUR_APPLOVIN_SDK_KEY";

    #region Unity Method

    /// <summary>Logs that the Applovin helper has started.</summary>
    void Start () {
        try {
            UILog.Log("Applovin Initialized");
        } catch (System.Exception e) {
            // The exception message is appended so the log shows why the first call failed.
            UILog.LogError("Applovin initialized: " + e.Message);
        }
    }

    #endregion
}
