/*
 * Singleton component that shows Unity Ads video ads and routes their results. ShowVideoAd runs
 * only while no request is pending: it shows a five-second loading toast, sets the static
 * isCheckingAd and zoneId, starts a coroutine that pauses time and audio while an ad shows, then
 * either shows the ad with the caller's callback or reports Failed at once. The static
 * ShowAdsReward installs the caller's event as OnFinished and uses the manager's own callback,
 * which clears isCheckingAd and invokes OnFinished only for a finished ad.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UnityAdManager : MonoBehaviour
{
    #region Default

    public static string zoneId;
    /// <summary>
    /// Set when a request starts and cleared only by the result callbacks, so further ShowVideoAd
    /// calls are ignored until then.
    /// </summary>
    public static bool isCheckingAd;
    
    #endregion
    
    #region Events

    [SerializeField, Tooltip("Event Player finished watching the video ad and is being rewarded with OnFinished")] private RewardedVideoFinishedEvent m_OnFinish = new RewardedVideoFinishedEvent();

    public RewardedVideoFinishedEvent OnFinished
    {
        get => m_OnFinish;
        set => m_OnFinish = value;
    }

    #endregion

    public static UnityAdManager instance;
    private void Awake()
    {
        // Static callers reach the component through this field, so an instance must have woken
        // before they run.
        instance = this;
    }

    private void Start()
    {
        UILog.Log("[AdManager] Unity Ads isInitialized: " + Advertisement.isInitialized + " isSupported: " + Advertisement.isSupported );
    }

    public void ShowVideoAd(System.Action<ShowResult> adCallBackAction = null, string zone = "video")
    {
        if (!isCheckingAd)
        {
            UIToast.ShowLoading(LocalizationHelper.Key("CheckingVideo"), 5);
            isCheckingAd = true;
            zoneId = zone;
            // Starts before the readiness check, so time and audio pause even when the ad is not
            // ready; the coroutine then restores them on the next frame because no ad is showing.
            StartCoroutine(WaitForAdEditor());
            if (Advertisement.IsReady(zone))
            {
                UILog.Log("[UnityAdManager] IsReady: " + zone);
                Advertisement.Show(zone, new ShowOptions
                {
                    resultCallback = adCallBackAction
                });
            }
            else
            {
                if(adCallBackAction != null)
                    adCallBackAction(ShowResult.Failed);
                // The final true makes the one-second delay ignore Time.timeScale, which the
                // coroutine has just set to zero.
                if (zone != "video")
                {
                    DOVirtual.DelayedCall(1.0f, () => { UIToast.ShowNotice(LocalizationHelper.Key("ShowVideoAdNotReady")); }, true);
                }
            }
        }
    }

    public static bool IsAdWithZoneIdReady(string zoneId = "video")
    {
        return Advertisement.IsReady(zoneId);
    }
    private static TweenCallback _actionOnFinished;

    public static void ShowAdsReward(RewardedVideoFinishedEvent actionOnFinished, string zone = "rewardedVideo")
    {
        // Replaces the serialized event, so the most recent caller's event is the one a finished
        // ad invokes.
        instance.OnFinished = actionOnFinished;
        instance.ShowVideoAd(instance.ShowAdsRewardCallBack, zone);
    }

    void ShowAdsRewardCallBack(ShowResult result)
    {
        isCheckingAd = false;
        UIToast.Hide(true);
        switch (result)
        {
            case ShowResult.Finished:
                UILog.Log(zoneId + " finished watching the video ad and is being rewarded");
                if (OnFinished != null)
                {
                    OnFinished.Invoke();
                }
                break;
            case ShowResult.Skipped:
                UILog.Log(zoneId + " skipped watching the video ad, no reward");
                break;
            case ShowResult.Failed:
                UILog.LogError(zoneId + " ad failed, no reward");
                break;
        }
    }
    IEnumerator WaitForAdEditor()
    {

        // Cache timescale and set it to zero
        float currentTimescale = Time.timeScale;
        Time.timeScale = 0f;

        // Pause the AudioListener
        AudioListener.pause = true;

        // Wait until the ad is not showing anymore
        yield return null;
        while (Advertisement.isShowing)
        {
            yield return null;
        }

        // Set timescale and resume AudioListener
        AudioListener.pause = false;
        // A scale of 0 cached before the ad is restored as 1, so the game resumes rather than
        // staying paused.
        if (currentTimescale > 0f)
        {
            Time.timeScale = currentTimescale;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }
}
