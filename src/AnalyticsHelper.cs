using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Helper class for analytics events, used to send analytics data to firebase and unity analytics.
/// </summary>
public class  AnalyticsHelper : MonoBehaviour {
    /// <summary>
    /// Instance of AnalyticsHelper for singleton pattern.
    /// </summary>
    public static AnalyticsHelper instance;

    #region Unity Method

    /// <summary>
    /// Sets the instance when the script is loaded.
    /// </summary>
    void Awake () {
        // The most recently awoken component becomes the instance, and LogEvent sends nothing
        // while this stays null, so every event depends on this object existing in the scene.
        instance = this;
    }

    #endregion

    #region Event for Track

    /// <summary>
    /// Logs a track event with rank, process, and perfect grade.
    /// </summary>
    /// <param name="_event">The event name to log.</param>
    /// <param name="_rank">Rank achieved in the track.</param>
    /// <param name="_process">Process completed in the track.</param>
    /// <param name="_perfect">Perfect grade received in the track.</param>
    public static void LogTrack(string _event, int _rank = 0, int _process = 0, int _perfect = 0) {
        if (instance == null || GameUIManager.curStage == null || UILog.isDebugMode) {
            return;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"event", _event},
            {"rank", _rank},
            {"process", _process},
            {"perfect", _perfect},
            {"totalPlay", GameUIManager.curStage.totalPlay},
            {"totalPlayPass", GameUIManager.curStage.totalPlayPass},
            {"totalPlayEnd", GameUIManager.curStage.totalPlayEnd},
            {"totalTime", GameUIManager.curStage.totalTime},
            {"index", GameUIManager.curStage.index},
            {"testingAB", GameUIManager.UserData.ABtesting},
            {"installVersion", GameUIManager.installVersion},
        };


        // The track id is the event name itself, so each track gets its own event; ids of 32
        // characters or more are cut to 32 by LogEvent.
        LogEvent(GameUIManager.curTrack.id, parameters);
    }

    /// <summary>
    /// Logs the first track unlock event.
    /// </summary>
    /// <param name="stars">Number of stars achieved in the track.</param>
    public static void FirstUnlock (int stars) {
        if (instance == null) {
            return;
        }

        // Minutes are truncated toward zero, so 90.7 minutes since first open is reported as 90.
        long finishIn = (long) GameUIManager.timeSpanFromFirstOpen.TotalMinutes;
        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"id", GameUIManager.curTrack.id},
            {"index", GameUIManager.curTrack.index},
            {"finishIn", finishIn},
            {"trackRank", stars},
            {"totalPlayPass", GameUIManager.curStage.totalPlayPass},
            {"totalPlayEnd", GameUIManager.curStage.totalPlayEnd},
            {"testingAB", GameUIManager.UserData.ABtesting},
        };

        LogEvent("FirstUnlock", parameters);
    }

    /// <summary>
    /// Logs the most hardest track with total play and total play end.
    /// </summary>
    public static void MostHardTrack (int count = 0) {
        if (instance == null || GameUIManager.curStage == null || GameUIManager.curTrack == null) {
            return;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"id", GameUIManager.curTrack.id},
            {"totalPlay", GameUIManager.curStage.totalPlay},
            {"totalPlayPass", GameUIManager.curStage.totalPlayPass},
            {"totalPlayEnd", GameUIManager.curStage.totalPlayEnd}
        };

        // A positive count makes a separate event per count, such as MostHardTrack_3; zero or a
        // negative count uses the plain name.
        if (count > 0) {
            LogEvent("MostHardTrack_" + count, parameters);
        } else {
            LogEvent("MostHardTrack", parameters);
        }
    }

    /// <summary>
    /// Logs the most populated track with total play and stars achieved.
    /// </summary>
    public static void MostPopulatedTrack () {
        if (instance == null) {
            return;
        }

        if (GameUIManager.curTrack == null || GameUIManager.curStage == null) {
            return;
        }


        // Only stages with a rank of at least 2 are reported; lower ranks send nothing.
        if (GameUIManager.curStage.rank >= 2) {
            string eventName = "MostPopulatedTrack";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                {"id", GameUIManager.curTrack.id},
                {"totalPlay", GameUIManager.curStage.totalPlay}
            };

            LogEvent(eventName, parameters);
        }
    }

    /// <summary>
    /// Logs error when loading content fails.
    /// </summary>
    /// <param name="message">Error message to log.</param>
    public static void LoadContentError (string message) {
        if (instance == null) {
            return;
        }

        // Both URLs must be non-empty, otherwise nothing is logged for this track.
        if (GameUIManager.curTrack != null && !string.IsNullOrEmpty(GameUIManager.curTrack.urlAudio) && !string.IsNullOrEmpty(GameUIManager.curTrack.urlMidi)) {
            string urlAudio = GameUIManager.curTrack.urlAudio;
            // The middle third of the URL is replaced by "...". For a 30-character URL, characters
            // 0 to 9 are kept, then "...", then characters 20 to 29. Under 3 characters the length
            // is 0, so the result is "..." followed by the whole URL.
            int length = urlAudio.Length / 3;
            string maskedUrlAudio = urlAudio.Substring(0, length) + "..." + urlAudio.Substring(length * 2);

            string urlMidi = GameUIManager.curTrack.urlMidi;
            int lengthMidi = urlMidi.Length / 3;
            string maskedUrlMidi = urlMidi.Substring(0, lengthMidi) + "..." + urlMidi.Substring(lengthMidi * 2);

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                {"message", message},
                { "trackId", GameUIManager.curTrack.id},
                { "urlAudio", maskedUrlAudio},
                { "urlMidi", maskedUrlMidi},
            };

            LogEvent("LoadContentError", parameters);
        }
    }
    
    /// <summary>
    /// Logs event when content is successfully loaded.
    /// </summary>
    /// <param name="message">Success message to log.</param>
    public static void LoadContentDone (string message) {
        if (instance == null) {
            return;
        }

        if (GameUIManager.curTrack != null && !string.IsNullOrEmpty(GameUIManager.curTrack.urlAudio) && !string.IsNullOrEmpty(GameUIManager.curTrack.urlMidi)) {
            string urlAudio = GameUIManager.curTrack.urlAudio;
            // Same masking as LoadContentError: the first and last thirds are kept and the middle
            // third becomes "...".
            int length = urlAudio.Length / 3;
            string maskedUrlAudio = urlAudio.Substring(0, length) + "..." + urlAudio.Substring(length * 2);

            string urlMidi = GameUIManager.curTrack.urlMidi;
            int lengthMidi = urlMidi.Length / 3;
            string maskedUrlMidi = urlMidi.Substring(0, lengthMidi) + "..." + urlMidi.Substring(lengthMidi * 2);

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                {"message", message},
                { "trackId", GameUIManager.curTrack.id},
                { "urlAudio", maskedUrlAudio},
                { "urlMidi", maskedUrlMidi},
            };

            LogEvent("LoadContentDone", parameters);
        }
    }
    #endregion

    #region For Advertising

    /// <summary>
    /// Logs event when ad is shown to get lives.
    /// </summary>
    /// <param name="_action">Action related to getting lives.</param>
    public void ShowAd_ToGetLifes (string _action) {
        ShowAd("ShowAd_ToGetLifes", _action);
    }

    /// <summary>
    /// Logs event when ad is shown to reborn.
    /// </summary>
    /// <param name="_action">Action related to reborn.</param>
    public void ShowAd_ToReborn (string _action) {
        ShowAd("ShowAd_ToReborn", _action);
    }

    /// <summary>
    /// Logs event when ad is shown to unlock content.
    /// </summary>
    /// <param name="_action">Action related to unlocking content.</param>
    public void ShowAd_ToUnlock (string _action) {
        ShowAd("ShowAd_ToUnlock", _action);
    }

    /// <summary>
    /// Logs event when ad is shown to unlock a character.
    /// </summary>
    /// <param name="_action">Action related to unlocking a character.</param>
    public void ShowAd_ToUnlockChar (string _action) {
        ShowAd("ShowAd_ToUnlockChar", _action);
    }

    /// <summary>
    /// Logs event when ad is shown after game over.
    /// </summary>
    /// <param name="_action">Action related to game over.</param>
    public void ShowAd_GameOver (string _action) {
        ShowAd("ShowAd_GameOver", _action);
    }
    public static void ShowAdRewarded_Success(string placementName) {
        // The generic ShowAd event is logged first, before and independently of the Firebase-only
        // events below.
        ShowAd("ShowAd_Rewarded", placementName);
        if (instance == null || GameUIManager.UserData == null) {
            return;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            { "action", placementName},
            { "lives", GameUIManager.UserData.currentLife},
            { "stageUnlocked", GameUIManager.UserData.stages.Count(x => x.unlock == 1)},
        };

        // These calls go straight to FirebaseHelper, so LogEvent's debug-mode check, instance
        // check and 32-character cut do not apply to them.
        FirebaseHelper.LogEvent("VideoAds_Show", parameters);
        // The placement name is appended, giving one Firebase event per placement in addition to
        // the shared VideoAds_Show.
        FirebaseHelper.LogEvent("VideoAds_Show_" + placementName, parameters);
    }
    public static void ShowAdInterstitial_Success(string placementName) {
        ShowAd("ShowAd_Interstitial", placementName);

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            { "action", placementName}
        };
        // Sent only to Firebase, bypassing LogEvent and its checks.
        FirebaseHelper.LogEvent("FullAds_Show", parameters);
    }
    public static void ShowAdBanner_Success(string placementName) {
        ShowAd("ShowAd_Banner", placementName);

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            { "action", placementName}
        };
        FirebaseHelper.LogEvent("BannerAds_Show", parameters);
    }
    /// <summary>
    /// Logs event when ad is shown with detailed parameters.
    /// </summary>
    /// <param name="eventName">Name of the event for ad shown.</param>
    /// <param name="_action">Action related to the ad shown.</param>
    public static void ShowAd (string eventName, string _action) {
        if (instance == null || GameUIManager.UserData == null) {
            return;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            { "testingAB", GameUIManager.UserData.ABtesting},
            { "stage", GameUIManager.curTrack != null ? GameUIManager.curTrack.name : "Main"},
            { "internet", Application.internetReachability.ToString()},
            { "action", _action}
        };

        LogEvent(eventName, parameters);
    }

    /// <summary>
    /// Logs interstitial ad click event.
    /// </summary>
    /// <param name="placementName">Name of the ad placement.</param>
    public static void Interstitial_Click (string placementName) {
        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"event", placementName}
        };
        // Firebase only; this event never reaches Unity Analytics.
        FirebaseHelper.LogEvent("Interstitial_Click", parameters);
    }

    /// <summary>
    /// Logs rewarded ad click event.
    /// </summary>
    /// <param name="placementName">Name of the ad placement.</param>
    public static void Rewarded_Click (string placementName) {
        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"event", placementName}
        };
        FirebaseHelper.LogEvent("Rewarded_Click", parameters);
    }
    #endregion

    #region Log Event Button

    /// <summary>
    /// Logs button click event with name parameter.
    /// </summary>
    /// <param name="name">Name of the clicked button.</param>
    public void ButtonClick (string name) {
        if (instance == null || GameUIManager.curTrack == null) {
            return;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"trackIndex", GameUIManager.curTrack.index},
            {"trackId", GameUIManager.curTrack.id},
            {"action", "Click"}
        };

        // The button name is used as the event name, so each button forms its own event.
        LogEvent(name, parameters);
    }

    /// <summary>
    /// Logs rating event with feedback event name.
    /// </summary>
    /// <param name="_event">Feedback event name.</param>
    public static void Rate (string _event) {
        if (instance == null) {
            return;
        }

        LogEvent("Rate", new Dictionary<string, object>() { { "event", _event} });
    }

    /// <summary>
    /// Logs event when a character is selected with its id and unlock type.
    /// </summary>
    /// <param name="_id">Character's unique identifier.</param>
    /// <param name="_unlockType">Unlock type of the character.</param>
    public static void CharacterSelect (string _id, string _unlockType) {
        if (instance == null) {
            return;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"id", _id},
            {"unlockType", _unlockType}
        };

        LogEvent("CharacterSelect", parameters);
        // Firebase gets a second, parameterless event with the unlock type in its name, such as
        // CharacterSelect_ads for a type of "ads".
        FirebaseHelper.LogEvent("CharacterSelect_" + _unlockType, null);
    }

    /// <summary>
    /// Logs general exception event with custom message and exception details.
    /// </summary>
    /// <param name="message">Custom message describing the exception.</param>
    /// <param name="ex">Exception object containing error details.</param>
    public static void LogException (string message, Exception ex) {
        // Messages are capped at 99 characters; a null or empty message is passed through
        // unchanged.
        if (!string.IsNullOrEmpty(message) && message.Length > 99) {
            message = message.Substring(0, 99);
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"message", message}
        };

        // Exception details are added only when an exception is given, so the event may carry the
        // message alone.
        if (ex != null) {
            parameters.Add("source", ex.Source);
            parameters.Add("exMessage", ex.Message);
        }

        LogEvent("Exception", parameters);
    }

    /// <summary>
    /// Logs event when a map is clicked with its id.
    /// </summary>
    /// <param name="_id">Map's unique identifier.</param>
    public static void MapClick(string _id) {
        if (instance == null) {
            return;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"id", _id},
        };

        LogEvent("MapSelect", parameters);
    }
    
    /// <summary>
    /// Logs level process event with detailed track and stage information.
    /// </summary>
    /// <param name="actionName">Name of the level process action.</param>
    public static void LevelProcess (string actionName) {
        if (instance == null || GameUIManager.UserData == null || GameUIManager.UserData.stages == null || GameUIManager.UserData.tracks == null || GameUIManager.curStage == null || UILog.isDebugMode) {
            return;
        }

        // Stars are the sum of every stage's rank, and unlocked stages are those whose unlock
        // equals 1.
        int stageUnlocked = GameUIManager.UserData.stages.Count(x => x.unlock == 1);
        int totalStars = GameUIManager.UserData.stages.Sum(x => x.rank);
        int totalStage = GameUIManager.UserData.stages.Count();

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"trackIndex", GameUIManager.curStage.index},
            {"trackRank", GameUIManager.curStage.rank},
            {"stageUnlocked", stageUnlocked},
            {"totalStars", totalStars},
            {"totalStage", totalStage},
            { "testingAB", GameUIManager.UserData.ABtesting},
            { "installVersion", GameUIManager.installVersion},
        };

        LogEvent(actionName, parameters);
    }

    /// <summary>
    /// Logs in-app purchase event with product id.
    /// </summary>
    /// <param name="productId">Id of the purchased product.</param>
    public static void IAP (string productId, string _action) {
        if (instance == null) {
            return;
        }

        if (GameUIManager.UserData != null) {
            string eventName = "IAP";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                {"productId", productId},
                {"screenId", UIManager.screenMainName + "-" + UIManager.screenPopupName},
                { "testingAB", GameUIManager.UserData.ABtesting},
                { "action", _action}
            };

            LogEvent(eventName, parameters);
        }
    }

    /// <summary>
    /// Logs user log event with detailed user information.
    /// </summary>
    /// <param name="_action">Log event action.</param>
    public static void LogUser (string _action) {
        if (instance == null) {
            return;
        }

        if (GameUIManager.UserData != null && GameHelper.instance != null) {
            string eventName = "LogUser";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                {"action", _action},
                { "testingAB", GameUIManager.UserData.ABtesting},
                { "buildVersion", GameHelper.instance.buildVersion},
                { "installVersion", GameUIManager.installVersion},
            };

            LogEvent(eventName, parameters);
        }
    }

    /// <summary>
    /// Logs clamp event with type, value, and time.
    /// </summary>
    /// <param name="_type">Event type.</param>
    /// <param name="_value">Event value.</param>
    /// <param name="_timeClamp">Date and time of the event.</param>
    public static void Clamp (string _type, int _value, DateTime _timeClamp) {
        if (instance == null) {
            return;
        }

        string eventName = "Clamp";
        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"type", _type},
            {"timeClamp", _timeClamp.ToString("HH:mm:ss")},
            {"value", _value}
        };

        LogEvent(eventName, parameters);
    }

    /// <summary>
    /// Logs come back event with details of the returning user.
    /// </summary>
    /// <param name="_from">Source of the come back event.</param>
    public static void ComeBack (string _from) {
        if (instance == null) {
            return;
        }

        if (GameUIManager.UserData != null) {
            string eventName = "ComeBack";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                {"testingAB", GameUIManager.UserData.ABtesting},
                {"lastHour", GameUIManager.lastHoursAgo},
                {"from", _from},
                {"session", GameUIManager.UserData.totalOpen}
            };

            LogEvent(eventName, parameters);
        }
    }

    /// <summary>
    /// Logs content version event with details of the version.
    /// </summary>
    /// <param name="_version">Content version to log.</param>
    public static void ContentVersion (string _version) {
        if (instance == null) {
            return;
        }

        if (GameUIManager.UserData != null) {
            string eventName = "ContentVersion";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                {"testingAB", GameUIManager.UserData.ABtesting},
                {"version", _version}
            };

            LogEvent(eventName, parameters);
        }
    }
    /// <summary>
    /// Records download completion event with URL, message, speed, size, and elapsed time.
    /// </summary>
    /// <param name="url">URL of the downloaded content.</param>
    /// <param name="mes">Message on download status.</param>
    /// <param name="speed">Download speed.</param>
    /// <param name="size">Size of the downloaded content.</param>
    /// <param name="time">Elapsed time of the download.</param>
    public static void DownloadContentDone(string url, string mes, float speed, float size, float time) {
        string eventName = "DownloadContentDone";
        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"url", url},
            {"mes", mes},
            {"size", size.ToString("0.0")},
            {"speed", speed.ToString("0.0")},
            {"time", time.ToString("0.0")}
        };

        LogEvent(eventName, parameters);
    }


    /// <summary>
    /// Records download failure event with URL, error message, and download speed.
    /// </summary>
    /// <param name="url">URL of the downloaded content.</param>
    /// <param name="mes">Error message on download failure.</param>
    /// <param name="speed">Download speed.</param>
    /// <param name="size">Size of the downloaded content.</param>
    /// <param name="time">Elapsed time of the download.</param>
    public static void DownloadContentFail(string url, string mes, float speed, float size, float time) {
        string eventName = "DownloadContentFail";
        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"url", url},
            {"mes", mes},
            {"size", size.ToString("0.0")},
            {"speed", speed.ToString("0.0")},
            {"time", time.ToString("0.0")}
        };

        LogEvent(eventName, parameters);
    }

    /// <summary>
    /// Records timer event with the specified action name, elapsed time, and internet connectivity status.
    /// </summary>
    /// <param name="actionName">Name of the timer action.</param>
    /// <param name="seconds">Time elapsed in seconds for the timer event.</param>
    /// <param name="internet">Internet connectivity status during the timer event.</param>
    /// <remarks>This method logs timer events with additional time interval categorization based on elapsed seconds.</remarks>
    public static void Timer (string actionName, double seconds, string internet) {
        string eventName = "Timer";
        // Buckets are checked from the largest down, so each value lands in the highest threshold
        // it exceeds: 12.5 seconds gives Timer_10, and 5 seconds or less keeps the plain name
        // "Timer". Each bound is exclusive, so exactly 10 seconds gives Timer_7.
        if (seconds > 30) {
            eventName += "_30";
        } else if (seconds > 20) {
            eventName += "_20";
        } else if (seconds > 15) {
            eventName += "_15";
        } else if (seconds > 10) {
            eventName += "_10";
        } else if (seconds > 7) {
            eventName += "_7";
        } else if (seconds > 5) {
            eventName += "_5";
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"event", actionName},
            {"seconds", seconds.ToString("0.0")},
            {"internet", internet},
            {"testingAB", GameUIManager.UserData.ABtesting}
        };

        LogEvent(eventName, parameters);
    }

    /// <summary>
    /// Records a special "Start" event when the count matches a specific threshold (20) and conditions are met.
    /// </summary>
    /// <param name="count">Count associated with the start event.</param>
    /// <remarks>This method logs special "Start" events for count 20 and when conditions, such as the first 7 days, are met.</remarks>
    public static void Start (int count) {
        // Days are truncated toward zero, so 7.9 days counts as 7 and still qualifies.
        long finishIn = (long) GameUIManager.timeSpanFromFirstOpen.TotalDays;
        string eventName = "Start";
        // Only a count of exactly 20 within the first 7 days gets the Start_20 name; every other
        // count logs plain "Start", with the count kept as a parameter.
        if (count == 20 && finishIn <= 7) {
            eventName = eventName + "_" + count;
        }

        LogEvent(eventName, new Dictionary<string, object>() { { "count", count} });
    }

    /// <summary>
    /// Logs a special "Unlock" event when the count matches a specific threshold (3) and conditions are met.
    /// </summary>
    /// <param name="count">Count associated with the unlock event.</param>
    /// <remarks>This method logs special "Unlock" events when the count is 3 and the first 7 days condition is met.</remarks>
    public static void Unlock (int count) {
        long finishIn = (long) GameUIManager.timeSpanFromFirstOpen.TotalDays;
        string eventName = "Unlock";
        // Only a count of exactly 3 within the first 7 days becomes Unlock_3; other counts log
        // plain "Unlock".
        if (count == 3 && finishIn <= 7) {
            eventName = eventName + "_" + count;
        }

        LogEvent(eventName, new Dictionary<string, object>() { { "count", count} });
    }

    public static void LivesEmpty(string screen) {
        string eventName = "LivesEmpty";
        LogEvent(eventName, new Dictionary<string, object>() { { "screen", screen} });
    }
    public static void LivesEmptyThenQuit(string screen) {
        string eventName = "LivesEmptyThenQuit";
        LogEvent(eventName, new Dictionary<string, object>() { { "screen", screen} });
    }
    public static void LivesEmptyThenComeBack(string screen) {
        string eventName = "LivesEmptyThenComeBack";
        LogEvent(eventName, new Dictionary<string, object>() { { "screen", screen} });
    }
    public static void SuggestUnlock(string action, string type) {
        string eventName = "SuggestUnlock";
        LogEvent(eventName, new Dictionary<string, object>() { { "action", action },{ "type", type }});
    }
    public void LivesByAds(string screen) {
        // Logged only when the player had no lives left at the moment of the call.
        if (GameUIManager.UserData.currentLife == 0) {
            string eventName = "LivesByAds";
            LogEvent(eventName, new Dictionary<string, object>() { { "screen", screen } });
        }
    }

    public static void LivesByIAP(string package) {
        // Logged only when lives are at zero, so a purchase made while lives remain sends nothing.
        if (GameUIManager.UserData.currentLife == 0) {
            string eventName = "LivesByIAP";
            LogEvent(eventName, new Dictionary<string, object>() { { "package", package } });
        }
    }

    /// <summary>Logs an event with a specified name and optional data.</summary>
    /// <param name="eventName">Name of the event to log.</param>
    /// <param name="eventData">Optional data associated with the event.</param>
    /// <remarks>This method logs an event with the given name and optional data, truncating event names exceeding 32 characters. It also logs the event to Firebase and Unity Analytics.</remarks>
    public static void LogEvent (string eventName, Dictionary<string, object> eventData = null) {
        // Every event routed through here is dropped in debug mode, with no instance, or with an
        // empty name.
        if (instance == null || string.IsNullOrEmpty(eventName) || UILog.isDebugMode) {
            return;
        }

        // Names of 32 characters or more are cut to their first 32 characters, so two long names
        // sharing that prefix end up as the same event.
        if (eventName.Length >= 32) {
            eventName = eventName.Substring(0, 32);
        }

        // The same name and data go to both Unity Analytics and Firebase, in that order.
        if (eventData == null) {
            Analytics.CustomEvent(eventName);
            FirebaseHelper.LogEvent(eventName, null);
        } else {
            Analytics.CustomEvent(eventName, eventData);
            FirebaseHelper.LogEvent(eventName, eventData);
        }
    }
    #endregion
}
