// Stand-in for ironSource's IronSourceEvents: the SDK's events, raised on later frames; an ad loads in LoadSeconds and plays for ShowSeconds (unscaled time), a tap while it plays is a click.
using System;
using System.Collections;
using UnityEngine;

public class IronSourceEvents : MonoBehaviour
{
    public const float LoadSeconds = 0.5f;
    public const float ShowSeconds = 1f;

    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdClosedEvent;

    internal bool rewardedVideoAvailable;
    internal bool interstitialReady;
    private bool interstitialLoading;

    void Start()
    {
        StartCoroutine(LoadRewardedVideo());
    }

    internal void ShowRewardedVideo(string placementName)
    {
        StartCoroutine(PlayRewardedVideo(placementName, rewardedVideoAvailable));
        rewardedVideoAvailable = false;
    }

    internal void LoadInterstitial()
    {
        if (!interstitialLoading && !interstitialReady)
        {
            interstitialLoading = true;
            StartCoroutine(LoadInterstitialAd());
        }
    }

    internal void ShowInterstitial(string placementName)
    {
        StartCoroutine(PlayInterstitial(interstitialReady));
        interstitialReady = false;
    }

    /// <summary>
    /// Loading always succeeds here, after LoadSeconds, unlike ironSource, where no ad may be
    /// filled.
    /// </summary>
    IEnumerator LoadRewardedVideo()
    {
        yield return new WaitForSecondsRealtime(LoadSeconds);
        rewardedVideoAvailable = true;
        if (onRewardedVideoAvailabilityChangedEvent != null)
            onRewardedVideoAvailabilityChangedEvent(true);
    }

    /// <summary>
    /// Never fails, so onInterstitialAdLoadFailedEvent is never raised here.
    /// </summary>
    IEnumerator LoadInterstitialAd()
    {
        yield return new WaitForSecondsRealtime(LoadSeconds);
        interstitialLoading = false;
        interstitialReady = true;
        if (onInterstitialAdReadyEvent != null)
            onInterstitialAdReadyEvent();
    }

    IEnumerator PlayRewardedVideo(string placementName, bool available)
    {
        yield return null;
        if (!available)
        {
            if (onRewardedVideoAdShowFailedEvent != null)
                onRewardedVideoAdShowFailedEvent(new IronSourceError(509, "Show Fail - No ads to show"));
            yield break;
        }

        if (onRewardedVideoAvailabilityChangedEvent != null)
            onRewardedVideoAvailabilityChangedEvent(false);

        IronSourcePlacement placement = new IronSourcePlacement(placementName);
        yield return Play(() =>
        {
            if (onRewardedVideoAdClickedEvent != null)
                onRewardedVideoAdClickedEvent(placement);
        });

        // The reward is always granted here, as an ad cannot be closed early.
        if (onRewardedVideoAdRewardedEvent != null)
            onRewardedVideoAdRewardedEvent(placement);
        if (onRewardedVideoAdClosedEvent != null)
            onRewardedVideoAdClosedEvent();

        StartCoroutine(LoadRewardedVideo());
    }

    IEnumerator PlayInterstitial(bool ready)
    {
        yield return null;
        if (!ready)
        {
            if (onInterstitialAdShowFailedEvent != null)
                onInterstitialAdShowFailedEvent(new IronSourceError(509, "Show Fail - No ads to show"));
            yield break;
        }

        if (onInterstitialAdShowSucceededEvent != null)
            onInterstitialAdShowSucceededEvent();

        yield return Play(() =>
        {
            if (onInterstitialAdClickedEvent != null)
                onInterstitialAdClickedEvent();
        });

        if (onInterstitialAdClosedEvent != null)
            onInterstitialAdClosedEvent();
    }

    IEnumerator Play(Action onClick)
    {
        for (float played = 0; played < ShowSeconds; played += Time.unscaledDeltaTime)
        {
            yield return null;
            // Any tap while the ad plays counts as a click here.
            if (Input.GetMouseButtonDown(0))
                onClick();
        }
    }
}
