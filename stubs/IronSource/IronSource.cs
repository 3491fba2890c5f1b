// Stand-in for ironSource's IronSource SDK entry (IronSource.Agent): starts the SDK and loads and shows rewarded videos and interstitials through IronSourceEvents.
using UnityEngine;

public class IronSource
{
    private static IronSource agent = new IronSource();
    private IronSourceEvents sdk;

    public static IronSource Agent
    {
        get { return agent; }
    }

    /// <summary>
    /// The SDK here is only IronSourceEvents on this machine; no ad network is contacted.
    /// </summary>
    public void init(string appKey)
    {
        if (sdk == null && !string.IsNullOrEmpty(appKey))
        {
            sdk = new GameObject("IronSourceEvents").AddComponent<IronSourceEvents>();
            Object.DontDestroyOnLoad(sdk.gameObject);
        }
    }

    public bool isRewardedVideoAvailable()
    {
        return sdk != null && sdk.rewardedVideoAvailable;
    }

    public void showRewardedVideo(string placementName)
    {
        if (sdk != null)
            sdk.ShowRewardedVideo(placementName);
    }

    public void loadInterstitial()
    {
        if (sdk != null)
            sdk.LoadInterstitial();
    }

    public bool isInterstitialReady()
    {
        return sdk != null && sdk.interstitialReady;
    }

    public void showInterstitial(string placementName)
    {
        if (sdk != null)
            sdk.ShowInterstitial(placementName);
    }
}
