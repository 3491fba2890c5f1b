/*
 * Shows a Unity Ads placement and passes its result to reward callbacks. Show checks the
 * connection, refreshes the shared available flag, shows a loading toast and starts the ad. Later,
 * Unity Ads calls ResultCallback, which hides the toast and rewards through OnFinished and the
 * callback stored by the latest Show. An ad that is not ready, or no connection, only logs and
 * shows a notice, except for the "video" placement.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdUnityVideoRewardHelper : AdsHelper
{
    private RewardedFinishedEvent onShowFinished;

    private void OnEnable()
    {
        // Readiness is sampled each time the component is enabled, and it stands until Show
        // rechecks it.
        available = Advertisement.IsReady(placementName);
    }

    public void Show() {
        Show(null);
    }

    public void Show(RewardedFinishedEvent onFinished)
    {
        if (ConnectionHelper.IsConnected) {
            // Availability is rechecked only while it is false; once true it is not rechecked
            // here, and a show spends it.
            if (!available) available = Advertisement.IsReady(placementName);

            AnalyticsHelper.ShowAd("[UnityAd] " + placementName, "RewardedVideo " + available);
            if (available)
            {
                // Kept for ResultCallback. A later Show that starts an ad replaces it, and the
                // parameterless Show sets it to null.
                onShowFinished = onFinished;
                UILog.Log("[UnityAd] RewardedVideo: Show");

                // ResultCallback hides this toast when the result arrives.
                UIToast.ShowLoading(LocalizationHelper.Key("CheckingVideo"), 3);
                Advertisement.Show(placementName, new ShowOptions { resultCallback = ResultCallback });
                // Cleared once the ad starts, so the next Show asks Advertisement.IsReady again.
                available = false;
            }
            else if (!available)
            {
                UILog.Log("[UnityAd] RewardedVideo: Show But NOT Availability");
 
                // The "video" placement gets neither the not-ready notice nor the offline message.
                if (placementName != "video")
                {
                    // The final true makes the half-second delay ignore Unity's time scale, so the
                    // notice still appears while the game is paused at time scale zero.
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        UIToast.ShowNotice(LocalizationHelper.Key("ShowVideoAdNotReady"));
                    }, true);
                }
            }
        }
        else if (placementName != "video")
        {
            UIToast.ShowLoading(LocalizationHelper.Key("PleaseConnectToTheInternet"), 5);
        }
    }

    private void ResultCallback(ShowResult result)
    {
        if (UIToast.instance) UIToast.Hide(true);

        switch (result)
        {
            case ShowResult.Finished:
                UILog.Log("[UnityAd] " + placementName + " Finished - Offer a reward to the player");
                // OnFinished runs before the callback passed to Show; Show() with no argument runs
                // OnFinished alone.
                if (OnFinished != null) OnFinished.Invoke();
                if (onShowFinished != null) onShowFinished.Invoke();
                break;
            case ShowResult.Skipped:
                UILog.Log("[UnityAd] " + placementName + " Skipped - Do NOT reward the player");
                // Skips normally withhold the reward, but the "video" placement still rewards
                // when skipped.
                if (placementName == "video" && OnFinished != null) OnFinished.Invoke();
                if (placementName == "video" && onShowFinished != null) onShowFinished.Invoke();
                break;
            // A failure only logs, and neither callback runs.
            case ShowResult.Failed:
                UILog.LogError("[UnityAd] " + placementName + " Failed to show");
                break;
        }
    }
}
