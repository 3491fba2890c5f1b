/*
 * Wraps the IronSource interstitial ad. The show, click and close events are subscribed only while
 * the component is enabled, and the ready and load-failed events are subscribed once, in Init,
 * when the device is online and GameHelper.ironSourceInit is set. Load asks the SDK for an ad only
 * when none is loading or available; if one is, it can show that ad at once. The isLoading flag
 * and the inherited available flag are the shared state: ReadyEvent sets available, and load
 * failure, show failure and show success clear both. After a successful show, the stored success
 * callback runs once and Load(false) preloads the next ad.
 */
using System;
using UnityEngine;

public class AdIronSourceInterstitialHelper : AdsHelper
{
    /// <summary>
    /// True from the loadInterstitial request until ReadyEvent or LoadFailedEvent fires; while
    /// true, Load makes no new request.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Set by every Show call, even when no ad ends up showing, and run and cleared only in
    /// ShowSucceededEvent.
    /// </summary>
    private Action ActionOnShowSuccess;

    void Start()
    {
        // Init does nothing when offline or when the SDK flag is not set; Load calls Init again
        // later, so the start-up attempt may be retried there.
        Init();
    }

    private void OnEnable()
    {
        try
        {
            // These handlers are paired with the removals in OnDisable, so a disabled helper does
            // not react to ad show results.
            IronSourceEvents.onInterstitialAdClosedEvent += ClosedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += ClickedEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += ShowFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += ShowSucceededEvent;
        }
        catch (Exception e)
        {
            UILog.LogError("[IronSource] Interstitial: Loading: " + e.Message);
        }
    }

    private void OnDisable()
    {
        IronSourceEvents.onInterstitialAdClosedEvent -= ClosedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent -= ClickedEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent -= ShowFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent -= ShowSucceededEvent;
    }

    private void Init()
    {
        // The isInit guard ensures the ready and load-failed handlers are added only once; they
        // are not removed in OnDisable.
        if (ConnectionHelper.IsConnected && GameHelper.ironSourceInit && !isInit)
        {
            try
            {
                IronSourceEvents.onInterstitialAdReadyEvent += ReadyEvent;
                IronSourceEvents.onInterstitialAdLoadFailedEvent += LoadFailedEvent;
                isInit = true;

                // Preloads without showing, so a later Show call can find an ad ready.
                Load(false);
            }
            catch (Exception e)
            {
                UILog.LogError("[IronSource] Interstitial: Init: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Show fullscreen ads Interstitial.
    /// Load Ads (if NOT loading and NOT available) and show otherwise.
    /// </summary>
    public void LoadAndShow()
    {
        Load(true);
    }

    /// <summary>
    /// Load fullscreen ads Interstitial.
    /// if NOT loading and NOT available.
    /// </summary>
    /// <param name="showIfAvailable">If ads is Available. It will show ads immediately.</param>
    public void Load(bool showIfAvailable, Action onNotAvailability = null)
    {
        if (ConnectionHelper.IsConnected)
        {
            if (!GameHelper.ironSourceInit)
            {
                // Only starts SDK initialisation and returns, so nothing loads on this call and
                // the caller must call Load again afterwards.
                GameHelper.InitIronSoure();
                Debug.Log("[IronSource] Interstitial: Load But NOT InitIronSoure --> InitIronSoure");
                return;
            }

            if (GameHelper.ironSourceInit && !isInit)
                Init();

            if (GameHelper.ironSourceInit && isInit)
            {
                // Example: after ReadyEvent, available is true, so no request is sent and the else
                // branch can show the ad. On a first call, only a request is sent, so LoadAndShow
                // shows nothing until a later call.
                if (!isLoading && !available)
                {
                    isLoading = true;
                    IronSource.Agent.loadInterstitial();
                    UILog.Log("[IronSource] Interstitial: Load - Loading: " + isLoading + " Available: " + available);
                }
                else
                {
                    UILog.Log("[IronSource] Interstitial: Load - Loading: " + isLoading + " Available: " + available);
                    // Show's own callback is passed as null here, which clears any success
                    // callback stored by an earlier Show.
                    if (showIfAvailable)
                        Show(onNotAvailability, null);
                }
            }
        }
    }

    public void Show(Action onNotAvailability, Action onShowSuccess)
    {
        try
        {
            if (ConnectionHelper.IsConnected)
            {
                ActionOnShowSuccess = onShowSuccess;

                if (GameHelper.ironSourceInit && isInit)
                {
                    // For Some Case Ready doesn't Call, but Available. So Ads will NOT Show because NOT Available but Available True.
                    if (!available)
                        available = IronSource.Agent.isInterstitialReady();

                    if (available)
                    {
                        IronSource.Agent.showInterstitial(placementName);
                        // isShowing is static, so it is shared with the rewarded-video helper and
                        // any other AdsHelper subclass.
                        AdsHelper.isShowing = true;
                    }
                    else if (onNotAvailability != null)
                    {
                        UILog.Log("[IronSource] Interstitial: Show: NOT Availability --> Change Network");
                        // Lets the caller fall back to another ad source when no ad is ready.
                        onNotAvailability();
                    }
                    else
                    {
                        UILog.Log("[IronSource] Interstitial: Show: NOT Availability");
                    }
                }
            }
        }
        catch (Exception e)
        {
            UILog.LogError("[IronSource] Interstitial: Show Exception: " + e.Message + "\n" + e.StackTrace);
        }
    }

    private void ClickedEvent()
    {
        // Use this function ONLY for developers to run your own code, like tracking or removing the ad from the game.
        AppsFlyerHelper.Log(AppsFlyerHelper.eventId.interstitial_ads_click);
        AnalyticsHelper.Interstitial_Click(placementName);

        if (GameUIManager.UserData != null)
        {
            // The click count is stored on the user data and the new total is reported to
            // Firebase.
            GameUIManager.UserData.adsIntersititialClick++;
            FirebaseHelper.UserIntersititialClick(GameUIManager.UserData.adsIntersititialClick);
        }
    }

    private void LoadFailedEvent(IronSourceError error)
    {
        // Clearing both flags lets the next Load call send a fresh request.
        available = false;
        isLoading = false;

        if (error != null)
        {
            UILog.LogError("[IronSource] Interstitial: LoadFailed: " + error.getErrorCode() + " - Description: " + error.getDescription());
        }
        else
        {
            UILog.LogError("[IronSource] Interstitial: LoadFailed: Unknow Error");
        }
    }

    private void ReadyEvent()
    {
        available = true;
        isLoading = false;
        UILog.Log("[IronSource] Interstitial: Ready: " + available);
    }

    private void ClosedEvent()
    {
        // ClosedEvent leaves available unchanged; ShowSucceededEvent clears it.
        UIToast.Hide(true);
        AdsHelper.isShowing = false;
    }

    private void ShowFailedEvent(IronSourceError error)
    {
        UIToast.Hide(true);
        AdsHelper.isShowing = false;

        // A failed show uses up the loaded ad state, so the next Load requests a new one.
        available = false;
        isLoading = false;

        if (error != null)
        {
            UILog.LogError("[IronSource] Interstitial: ShowFailed: " + error.getErrorCode() + " - Description: " + error.getDescription());
        }
        else
        {
            UILog.LogError("[IronSource] Interstitial: ShowFailed: Unknow Error");
        }
    }

    private void ShowSucceededEvent()
    {
        available = false;
        isLoading = false;

        // OnFinished is the inspector-wired event from AdsHelper. It runs before the per-call
        // success callback.
        if (OnFinished != null)
            OnFinished.Invoke();

        if (ActionOnShowSuccess != null)
        {
            ActionOnShowSuccess();
            // Cleared after it runs, so one Show call triggers its callback at most once.
            ActionOnShowSuccess = null;
        }

        UIToast.Hide(true);
        // Preloads the next interstitial right after the current one is shown.
        Load(false);
        UILog.Log("[IronSource] Interstitial: ShowSucceeded");
        AnalyticsHelper.ShowAdInterstitial_Success(placementName);
        AppsFlyerHelper.Log(AppsFlyerHelper.eventId.interstitial_ads);
        if (GameUIManager.UserData != null)
        {
            GameUIManager.UserData.adsIntersititialImpression++;
            FirebaseHelper.UserIntersititialImpression(GameUIManager.UserData.adsIntersititialImpression);
        }
    }
}
