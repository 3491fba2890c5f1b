/*
 * Startup helper. Awake keeps the instance and app version. Start initialises IronSource and
 * begins the Firebase dependency check. Rate opens the store page for the configured Android app
 * id.
 */
using System.Collections;
using Firebase;
using UnityEngine;

public class GameHelper : MonoBehaviour
{
    public static GameHelper instance;
    public static bool ironSourceInit;
    public static string ironSourceAppKey = "YOUR_IRONSOURCE_APP_KEY";

    public string buildVersion;

    private void Awake()
    {
        instance = this;
        buildVersion = Application.version;
    }

    private void Start()
    {
        InitIronSoure();
        StartCoroutine(CheckFirebase());
        SoomlaAdsTrackingHelper.Initialize(string.Empty);
    }

    public static void InitIronSoure()
    {
        IronSource.Agent.init(ironSourceAppKey);
        ironSourceInit = true;
        UILog.Log("[IronSource] Init: " + ironSourceAppKey);
    }

    IEnumerator CheckFirebase()
    {
        var task = FirebaseApp.CheckAndFixDependenciesAsync();
        // Waits one frame at a time until the task completes, then stores its result for
        // FirebaseHelper.
        yield return new WaitUntil(() => task.IsCompleted);
        FirebaseHelper.DependencyStatus = task.Result;
        UILog.Log("[Firebase] DependencyStatus: " + task.Result);
    }

    public void Rate()
    {
        Application.OpenURL("market://details?id=" + GameUIManager.GameConfig.appIdAndroid);
    }
}
