/*
 * Component that asks the shared UnityAdManager to show a video ad when connected, and otherwise
 * shows a localized toast for five seconds. Its callback clears the manager's checking flag, hides
 * the toast and raises OnFinished for a finished ad.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UnityAdHelper : MonoBehaviour
{
    public string zoneId = "rewardedVideo";
    #region Events

    [SerializeField, Tooltip("Event Player finished watching the video ad and is being rewarded with OnFinished")] private RewardedVideoFinishedEvent m_OnFinish = new RewardedVideoFinishedEvent();

    public RewardedVideoFinishedEvent OnFinished
    {
        get => m_OnFinish;
        set => m_OnFinish = value;
    }

    #endregion

    public void ShowAdsCanSkip()
    {
        // The empty zone goes only to the manager; the skip check in the callback reads the zoneId
        // field instead.
        ShowAdsReward(string.Empty);
    }

    public void ShowAdsReward()
    {
        ShowAdsReward(zoneId);
    }

    /// <summary>
    /// The parameter hides the zoneId field, so the field keeps its configured value.
    /// </summary>
    private void ShowAdsReward(string zoneId)
    {
        if (ConnectionHelper.IsConnected)
            UnityAdManager.instance.ShowVideoAd(ShowAdsRewardCallBack, zoneId);
        else
        {
            UIToast.ShowLoading(LocalizationHelper.Key("PleaseConnectToTheInternet"), 5);
        }
    }

    void ShowAdsRewardCallBack(ShowResult result)
    {
        // Clears the manager's static flag so its next ShowVideoAd call is not ignored.
        UnityAdManager.isCheckingAd = false;
        UIToast.Hide(true);
        switch (result)
        {
            case ShowResult.Finished:
                UILog.Log(this.zoneId + " finished watching the video ad and is being rewarded");
                if (OnFinished != null)
                {
                    OnFinished.Invoke();
                }
                break;
            case ShowResult.Skipped:
                UILog.Log(this.zoneId + " skipped watching the video ad, no reward");
                // Reads the zoneId field, so a skipped ad still raises OnFinished only when this
                // component is configured with "video".
                if (zoneId == "video")
                {
                    if (OnFinished != null)
                    {
                        OnFinished.Invoke();
                    }
                }
                break;
            case ShowResult.Failed:
                UILog.LogError(this.zoneId + " ad failed, no reward");
                break;
        }
    }
}

[System.Serializable]
public class RewardedVideoFinishedEvent : UnityEngine.Events.UnityEvent
{
}
