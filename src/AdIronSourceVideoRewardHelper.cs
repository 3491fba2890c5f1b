/*
 * Wraps the IronSource rewarded video. Reward, show-failed, close and click events are subscribed
 * while the component is enabled. The availability-changed event is subscribed once, in Init, and
 * keeps the inherited available flag in step with the SDK. Show checks connectivity and SDK state,
 * shows a toast notice when it can't play, and otherwise shows a loading toast and plays the video
 * for the given placement. The reward callback passed to Show runs once, in RewardedEvent, after
 * the OnFinished event. No load call is made here, so availability depends only on the SDK
 * callback or a direct query.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class AdIronSourceVideoRewardHelper : AdsHelper
{
    /// <summary>
    /// Set by Show before the availability check, so a Show call with no ad still replaces a
    /// pending callback; it is run and cleared in RewardedEvent.
    /// </summary>
    public Action ActionOnRewared;

	void Start ()
    {
        Init();
	}

    private void OnEnable()
    {
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += ShowFailedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += ClosedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent += ClickedEvent;
    }

    private void OnDisable()
    {
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= ShowFailedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= ClosedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent -= ClickedEvent;
    }

    public void Init()
    {
        if (ConnectionHelper.IsConnected && GameHelper.ironSourceInit && !isInit)
        {
            try
            {
                // Added once because of the isInit guard, and never removed.
                IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += AvailabilityChangedEvent;
                isInit = true;
            }
            catch (Exception e)
            {
                UILog.Log("[IronSource] RewardedVideo: OnEnable: " + e.Message);
            }
        }
    }

    public void Show(Action onRewarded, string placement = "DefaultRewardedVideo")
    {
        try
        {
            if (ConnectionHelper.IsConnected)
            {
                if (!GameHelper.ironSourceInit)
                {
                    // Returns without showing or telling the user, so the caller must call Show
                    // again once the SDK is ready.
                    GameHelper.InitIronSoure();
                    return;
                }

                if (GameHelper.ironSourceInit && !isInit)
                    Init();

                if (GameHelper.ironSourceInit && isInit)
                {
                    ActionOnRewared = onRewarded;
                    // Stored in the base field so later click and reward analytics report this
                    // placement.
                    placementName = placement;

                    // For Some Case Ready doesn't Call, but Available. So Ads will NOT Show because NOT Available but Available True.
                    if (!available)
                        available = IronSource.Agent.isRewardedVideoAvailable();

                    if (available)
                    {
                        // The loading toast lasts up to 30 seconds; ClosedEvent, ShowFailedEvent
                        // or RewardedEvent hide it earlier.
                        UIToast.ShowLoading(LocalizationHelper.Key("CheckingVideo"), 30);

                        if (onRewarded != null)
                            ActionOnRewared = onRewarded;

                        IronSource.Agent.showRewardedVideo(placementName);
                        AdsHelper.isShowing = true;
                    }
                    else
                    {
                        UILog.Log("[IronSource] RewardedVideo: Show But NOT Availability --> Change Network");

                        // The "not ready" notice is delayed by half a second using a DOTween
                        // delayed call.
                        DOVirtual.DelayedCall(0.5f, () =>
                        {
                            UIToast.ShowNotice(LocalizationHelper.Key("ShowVideoAdNotReady"), 3, "sfx_show_all");
                        });
                    }
                }
                else
                {
                    // Reached when Init could not set isInit, for example if subscribing threw.
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        UIToast.ShowNotice(LocalizationHelper.Key("ShowVideoAdNotReady"), 3, "sfx_show_all");
                    });
                }
            }
            else
            {
                UIToast.ShowWaring(LocalizationHelper.Key("PleaseConnectToTheInternet"));
            }
        }
        catch (Exception e)
        {
            UILog.LogError("[IronSource] RewardedVideo: Exception: " + e.Message);
        }
    }

    private void AvailabilityChangedEvent(bool isAvailable)
    {
        // The SDK pushes availability here, which is the main way available becomes true for
        // rewarded video.
        available = isAvailable;
    }

    private void ClosedEvent()
    {
        // Checked because the toast instance may already be destroyed when the SDK calls back.
        if (UIToast.instance)
            UIToast.Hide(true);

        AdsHelper.isShowing = false;
    }

    private void ClickedEvent(IronSourcePlacement placement)
    {
        AppsFlyerHelper.Log(AppsFlyerHelper.eventId.video_ads_click);

        if (GameUIManager.UserData != null)
        {
            GameUIManager.UserData.adsRewardedClick++;
            FirebaseHelper.UserRewardedVideoClick(GameUIManager.UserData.adsRewardedClick);
            // Unlike the interstitial click, this analytics call only runs when user data exists.
            AnalyticsHelper.Rewarded_Click(placementName);
        }
    }

    private void ShowFailedEvent(IronSourceError error)
    {
        if (UIToast.instance)
            UIToast.Hide(true);

        AdsHelper.isShowing = false;

        if (error != null)
        {
            UILog.LogError("[IronSource] RewardedVideoShowFailed: " + error.getErrorCode() + " - Description: " + error.getDescription());
        }
        else
        {
            UILog.LogError("[IronSource] RewardedVideoShowFailed: Unknow Error");
        }
    }

    private void RewardedEvent(IronSourcePlacement placement)
    {
        try
        {
            // Reset here as well as in ClosedEvent, so the flag clears even if the reward arrives
            // first.
            AdsHelper.isShowing = false;

            if (UIToast.instance)
                UIToast.Hide(true);

            AnalyticsHelper.ShowAdRewarded_Success(placementName);
            AppsFlyerHelper.Log(AppsFlyerHelper.eventId.video_ads);

            if (OnFinished != null)
                OnFinished.Invoke();

            if (ActionOnRewared != null)
            {
                // Cleared after running, so each Show grants at most one reward. If it throws, the
                // steps after it are skipped and the exception is only logged.
                ActionOnRewared();
                ActionOnRewared = null;
            }

            if (GameUIManager.UserData != null)
            {
                GameUIManager.UserData.adsRewardedImpression++;
                // The new impression total is stored on the user data and reported to Firebase.
                FirebaseHelper.UserRewardedVideoImpression(GameUIManager.UserData.adsRewardedImpression);
            }

            if (placement != null)
                UILog.Log("[IronSource] RewardedVideo: Rewarded " + placementName + "/" + placement.getPlacementName());
        }
        catch (Exception e)
        {
            UILog.LogError("RewardedEvent: " + e.Message);
        }
    }
}
