/*
 * Drives the ad, purchase, Play Games and analytics helpers through the scene's UI and Ads parts
 * and checks what they pay, count and report. The constructor resets the static state these
 * helpers share (SDK event delegates, init flags, sign-in, network reachability and a fresh
 * UserData) before the scene loads, so each test starts from the same point. Each test then steps
 * the engine with Engine.Frame, Engine.RunFor or RunUntil so queued callbacks and timed ad flows
 * complete. It reads the outcome from counters the test closes over or from the recorded analytics
 * collections. Get, Pay and Tracked are shorthand for finding a scene component, wrapping a payout
 * as an event and counting tracked events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Evvezo.CrossPromotion;
using Firebase;
using Firebase.Analytics;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Soomla.Traceback;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class AdsTests : EngineTest
{
    public AdsTests()
    {
        // Static delegate fields hold event subscribers; nulling every one drops handlers that
        // components from earlier tests attached, so they can't fire or pay again in this test.
        foreach (Type sdk in new[] { typeof(IronSourceEvents), typeof(InHouseCrossPromotion) })
            foreach (FieldInfo f in sdk.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                f.SetValue(null, null);
        GameHelper.ironSourceInit = false;
        UnityAdManager.isCheckingAd = false;
        (Social.Active as PlayGamesPlatform)?.SignOut();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // A fresh UserData, with GameConfig pointing at its own gameConfig, is set before the
        // scene parts load, so the impression counters asserted below start at zero.
        GameUIManager.UserData = new UserData();
        GameUIManager.GameConfig = GameUIManager.UserData.gameConfig;
        Scenes.LoadParts("UI", "Ads");
    }

    /// <summary>
    /// Looks up a scene object by name and returns its component of type T; the name must match an
    /// object in the loaded parts.
    /// </summary>
    static T Get<T>(string name) where T : Component => Scenes.Find(name).GetComponent<T>();

    /// <summary>
    /// Wraps a plain action as a RewardedFinishedEvent listener, so a test can count payouts from
    /// helpers that take that event type.
    /// </summary>
    static RewardedFinishedEvent Pay(Action action)
    {
        var e = new RewardedFinishedEvent();
        e.AddListener(() => action());
        return e;
    }

    /// <summary>
    /// Counts recorded events whose key is the enum name, e.g. eventId.video_ads_click matches the
    /// key "video_ads_click"; tests take a baseline first rather than assuming the list starts
    /// empty.
    /// </summary>
    static int Tracked(AppsFlyerHelper.eventId id) => AppsFlyer.trackedEvents.Count(e => e.Key == id.ToString());

    [Fact]
    public void RewardedVideoPaysOnceAndNotBeforeTheSdkStarts()
    {
        var rewarded = Get<AdIronSourceVideoRewardHelper>("AdsRewarded");
        int paid = 0, clicks = Tracked(AppsFlyerHelper.eventId.video_ads_click);
        // Showing before the SDK has started only starts it: ironSourceInit turns true, but no
        // payout follows, even after two seconds.
        rewarded.Show(() => paid++);
        Assert.True(GameHelper.ironSourceInit);
        Engine.RunFor(2f);
        Assert.Equal(0, paid);

        Assert.True(rewarded.available);
        // The second show, now with a placement name, runs the ad; the touch stands for the
        // player's click, which the click counter below records once.
        rewarded.Show(() => paid++, "OnGetLifes");
        Engine.RunFor(0.5f);
        Assert.True(AdsHelper.isShowing);
        Input.Touch(Vector3.zero);
        Engine.RunFor(3f);
        Assert.Equal(1, paid);
        Assert.False(AdsHelper.isShowing);
        Assert.Equal(clicks + 1, Tracked(AppsFlyerHelper.eventId.video_ads_click));
        // One finished rewarded view raises the saved impression count to 1 and mirrors it as the
        // Firebase user property "1"; available is true again afterwards.
        Assert.Equal(1, GameUIManager.UserData.adsRewardedImpression);
        Assert.Equal("1", FirebaseAnalytics.userProperties["rewarded_impression"]);
        Assert.True(rewarded.available);
    }

    [Fact]
    public void InterstitialLoadsShowsAndCallsNotAvailable()
    {
        var interstitial = Get<AdIronSourceInterstitialHelper>("AdsInterstitial");
        int shown = 0, notAvailable = 0, impressions = Tracked(AppsFlyerHelper.eventId.interstitial_ads);
        Assert.True(RunUntil(() => interstitial.available));
        // Show takes the not-available callback first and the shown callback second; the first
        // call uses the loaded ad and the call one frame later finds none, so each counter ends at
        // 1.
        interstitial.Show(() => notAvailable++, () => shown++);
        Engine.Frame(0.02f);
        interstitial.Show(() => notAvailable++, () => shown++);
        Assert.Equal((1, 1), (shown, notAvailable));

        // The first LoadAndShow only loads; once the ad is available the second call shows it.
        // LoadAndShow takes no callbacks, so shown stays 1, while tracked impressions and UserData
        // each count two showings.
        interstitial.LoadAndShow();
        Assert.True(RunUntil(() => interstitial.available));
        interstitial.LoadAndShow();
        Engine.RunFor(2f);
        Assert.Equal(1, shown);
        Assert.Equal(impressions + 2, Tracked(AppsFlyerHelper.eventId.interstitial_ads));
        Assert.Equal(2, GameUIManager.UserData.adsIntersititialImpression);
        Assert.False(AdsHelper.isShowing);
    }

    [Fact]
    public void UnityAdsPayOnFinishedOnly()
    {
        int paid = 0;
        var reward = new RewardedVideoFinishedEvent();
        reward.AddListener(() => paid++);
        // Asking before the placement is ready pays nothing and leaves isCheckingAd false.
        UnityAdManager.ShowAdsReward(reward);
        Assert.False(UnityAdManager.isCheckingAd);
        Assert.True(RunUntil(() => Advertisement.IsReady("rewardedVideo")));
        // Once ready, the rewarded ad pauses the game by setting timeScale to 0; after it
        // finishes, the payout runs once and timeScale is back to 1.
        UnityAdManager.ShowAdsReward(reward);
        Assert.Equal(0f, Time.timeScale);
        Engine.RunFor(1.5f);
        Assert.Equal((1, 1f), (paid, Time.timeScale));

        var helper = Get<UnityAdHelper>("UnityAdHelper");
        helper.OnFinished = reward;
        Assert.True(RunUntil(() => Advertisement.IsReady("")));
        // A skippable ad leaves the count at 1 even after a touch; only the helper's rewarded call
        // pays, through the OnFinished event assigned above.
        helper.ShowAdsCanSkip();
        Engine.RunFor(0.2f);
        Input.Touch(Vector3.zero);
        Engine.RunFor(1.5f);
        Assert.Equal(1, paid);
        helper.ShowAdsReward();
        Engine.RunFor(0.2f);
        Input.Touch(Vector3.zero);
        Engine.RunFor(1.5f);
        Assert.Equal(2, paid);
        Assert.False(UnityAdManager.isCheckingAd);
    }

    [Fact]
    public void UnityRewardedVideoPaysThroughItsHelper()
    {
        var helper = Get<AdUnityVideoRewardHelper>("AdUnityVideoReward");
        int paid = 0, inspector = 0;
        // Listeners added to the helper's own OnFinished run alongside the event passed to Show;
        // inspector staying at 1 shows that only one ad finished.
        helper.OnFinished.AddListener(() => inspector++);
        // This first Show comes before the placement is ready, so its payout never runs.
        helper.Show(Pay(() => paid++));
        Assert.True(RunUntil(() => Advertisement.IsReady(helper.placementName)));
        helper.Show(Pay(() => paid++));
        Engine.RunFor(0.2f);
        Input.Touch(Vector3.zero);
        Assert.True(RunUntil(() => paid == 1));
        Assert.Equal(1, inspector);
        // Also expects a Unity Analytics custom event for the placement whose action value records
        // a successful rewarded view.
        Assert.Contains(Analytics.customEvents, e => e.Key == "[UnityAd] rewardedVideo" && (string)e.Value["action"] == "RewardedVideo True");
    }

    [Fact]
    public void RestoreFindsNoReceiptUntilTheStoreHoldsOne()
    {
        var restore = Get<UIButtonRestore>("ButtonRestore");
        var restored = new List<string>();
        // OnRestore receives each restored product id; one frame runs before the click so the
        // component has started.
        restore.OnRestore = restored.Add;
        Engine.Frame(0.02f);
        restore.GetComponent<Button>().onClick.Invoke();
        Assert.Empty(restored);
        // The receipt is cleared in finally, because the store listener is static and a leftover
        // receipt would show up in later restore checks.
        try
        {
            CodelessIAPStoreListener.SetReceiptForTest("com.evvezo.db.vip_discount", "receipt");
            restore.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { "com.evvezo.db.vip_discount" }, restored);
        }
        finally
        {
            CodelessIAPStoreListener.SetReceiptForTest("com.evvezo.db.vip_discount", null);
        }
    }

    [Fact]
    public void GooglePlayGamesSignsInThroughTheToggleKeepsScoresAndAchievements()
    {
        var games = Get<GooglePlayGamesHelper>("GooglePlayGames");
        // One frame runs the helper's startup before its methods are called.
        Engine.Frame(0.02f);
        var results = new List<bool>();
        // Adding a score while signed out reports nothing; passing true as the last argument signs
        // in first, which also switches the toggle on.
        games.LeaderboardAddScore(results.Add, GPGSIds.leaderboard_perfect_master, 50);
        Assert.Empty(results);
        games.LeaderboardAddScore(results.Add, GPGSIds.leaderboard_perfect_master, 120, true);
        Assert.True(games.authenticatedToggle.isOn);
        // SignIn acts as a switch: while signed in, it signs out, clears the toggle and stores 0
        // under "authenticated"; the next call signs in again.
        games.SignIn();
        Assert.False(games.authenticatedToggle.isOn || Social.localUser.authenticated);
        Assert.Equal(0, PlayerPrefs.GetInt("authenticated", -1));
        games.SignIn();
        Assert.True(games.authenticatedToggle.isOn && Social.localUser.authenticated);
        // A lower score of 80 doesn't replace the best, so the board still holds 120.
        games.LeaderboardAddScore(results.Add, GPGSIds.leaderboard_perfect_master, 80);
        Assert.Equal("120", BestScore());

        // Incrementing the 25-star achievement by 20 leaves it locked; the further 5 (20 + 5 = 25)
        // unlocks it, and the one-stage achievement unlocks after its increments of 1.
        games.AchievementIncrementing(results.Add, GPGSIds.achievement_get_25_stars, 20);
        Assert.False(PlayGamesPlatform.Instance.GetAchievement(GPGSIds.achievement_get_25_stars).IsUnlocked);
        games.AchievementIncrementing(results.Add, GPGSIds.achievement_get_25_stars, 5);
        games.AchievementIncrementing(results.Add, GPGSIds.achievement_unlock_one_stage, 1);
        games.AchievementIncrementing(results.Add, GPGSIds.achievement_unlock_one_stage, 1);
        Assert.True(PlayGamesPlatform.Instance.GetAchievement(GPGSIds.achievement_get_25_stars).IsUnlocked);
        Assert.True(PlayGamesPlatform.Instance.GetAchievement(GPGSIds.achievement_unlock_one_stage).IsUnlocked);
        Assert.Equal(new[] { true, true, true, true, true }, results);
    }

    [Fact]
    public void GooglePlayGamesSignsInWithoutAToggleAndUnlocksAnAchievementAfterSignIn()
    {
        var games = Get<GooglePlayGamesHelper>("GooglePlayGames");
        // The toggle is removed before the first frame, so startup and sign-in must work without
        // it.
        games.authenticatedToggle = null;
        Engine.Frame(0.02f);
        int saved = 0;
        // Save reports status 1 on success.
        games.SaveGameData<UserData>(s => saved = s, new UserData());
        Assert.Equal(1, saved);

        PlayGamesPlatform.Instance.SignOut();
        var results = new List<bool>();
        // With the player signed out, passing true signs in before incrementing, and the unlock is
        // reported as a single true.
        games.AchievementIncrementing(results.Add, GPGSIds.achievement_unlock_one_stage, 1, true);
        Assert.Equal(new[] { true }, results);
        Assert.True(PlayGamesPlatform.Instance.GetAchievement(GPGSIds.achievement_unlock_one_stage).IsUnlocked);
    }

    /// <summary>
    /// Reads the leaderboard's only score; the LoadScores callback is ignored and scores is read
    /// right after, so this relies on scores being filled before LoadScores returns.
    /// </summary>
    static string BestScore()
    {
        var board = PlayGamesPlatform.Instance.CreateLeaderboard();
        board.id = GPGSIds.leaderboard_perfect_master;
        board.LoadScores(ok => { });
        return board.scores.Single().formattedValue;
    }

    [Fact]
    public void SavedGameComesBackDeletesAndResolvesToTheNewerCopy()
    {
        var games = Get<GooglePlayGamesHelper>("GooglePlayGames");
        Engine.Frame(0.02f);
        int saved = 0, deleted = 0;
        UserData loaded = null;
        // Round trip: the saved fields come back from a load, and after a delete a load yields
        // null.
        games.SaveGameData<UserData>(s => saved = s, new UserData { totalOpen = 7, ABtesting = "B" });
        Assert.True(Social.localUser.authenticated);
        games.LoadGameData<UserData>((s, data) => loaded = data);
        Assert.Equal((1, 7, "B"), (saved, loaded.totalOpen, loaded.ABtesting));

        games.DeleteGameData(s => deleted = s);
        games.LoadGameData<UserData>((s, data) => loaded = data);
        Assert.Equal(1, deleted);
        Assert.Null(loaded);

        var client = PlayGamesPlatform.Instance.SavedGame;
        var copies = new List<ISavedGameMetadata>();
        // Opening the same save twice with manual resolution gives two copies. Committing
        // totalOpen 1 to the first and 2 to the second leaves two versions, and a load resolves to
        // the later commit, 2.
        for (int i = 0; i < 2; i++)
            client.OpenWithManualConflictResolution(games.saveName, DataSource.ReadCacheOrNetwork, true, null, (s, m) => copies.Add(m));
        foreach (var (copy, open) in copies.Zip(new[] { 1, 2 }))
            client.CommitUpdate(copy, new SavedGameMetadataUpdate.Builder().Build(), JsonBytes(new UserData { totalOpen = open }), (s, m) => { });
        games.LoadGameData<UserData>((s, data) => loaded = data);
        Assert.Equal(2, loaded.totalOpen);
    }

    /// <summary>
    /// Serializes with JsonUtility and encodes the text as ASCII bytes for committing as save data.
    /// </summary>
    static byte[] JsonBytes(object data) => System.Text.Encoding.ASCII.GetBytes(JsonUtility.ToJson(data));

    [Fact]
    public void AnalyticsEventsReachBothStandInsCutAndDroppedInDebugMode()
    {
        Engine.Frame(0.02f);
        int unity = Analytics.customEvents.Count, firebase = FirebaseAnalytics.loggedEvents.Count;
        // The 36-character name is cut to its first 32 characters for both analytics targets;
        // Firebase receives the int 3 as a long and the float 1.5 as a double.
        AnalyticsHelper.LogEvent("AnEventNameThatIsLongerThanThirtyTwo", new Dictionary<string, object> { { "count", 3 }, { "speed", 1.5f } });
        Assert.Equal("AnEventNameThatIsLongerThanThirt", Analytics.customEvents.Last().Key);
        var sent = FirebaseAnalytics.loggedEvents.Last();
        Assert.Equal("AnEventNameThatIsLongerThanThirt", sent.Key);
        Assert.Equal(new object[] { 3L, 1.5 }, sent.Value.Select(p => p.value));

        // The click count is stored as a string user property.
        FirebaseHelper.UserIntersititialClick(4);
        Assert.Equal("4", FirebaseAnalytics.userProperties["interstitial_click"]);

        // In debug mode the event is dropped, so each collection has grown by exactly one, from
        // the first event.
        UILog.isDebugMode = true;
        AnalyticsHelper.LogEvent("Dropped");
        Assert.Equal((unity + 1, firebase + 1), (Analytics.customEvents.Count, FirebaseAnalytics.loggedEvents.Count));
    }

    [Fact]
    public void AnalyticsTrackAndAdEventsWaitForAStageAndUserData()
    {
        Engine.Frame(0.02f);
        // With no current stage or track, the three track-level calls send nothing.
        GameUIManager.curStage = null;
        GameUIManager.curTrack = null;
        int sent = Analytics.customEvents.Count;
        AnalyticsHelper.LogTrack("Play");
        AnalyticsHelper.MostHardTrack(3);
        AnalyticsHelper.LevelProcess("Level");
        Assert.Equal(sent, Analytics.customEvents.Count);

        // An ad event is sent even so, tagged with stage "Main"; with UserData null, the
        // rewarded-success event is skipped, leaving exactly one new event.
        AnalyticsHelper.ShowAd("ShowAd_ToGetLifes", "Click");
        Assert.Equal("Main", Analytics.customEvents.Last().Value["stage"]);
        GameUIManager.UserData = null;
        AnalyticsHelper.ShowAdRewarded_Success("OnGetLifes");
        Assert.Equal(sent + 1, Analytics.customEvents.Count);
    }

    [Fact]
    public void SdksStartWithTheScene()
    {
        // Resets the SDK start markers so the test sees the scene's startup set them again.
        FirebaseHelper.DependencyStatus = DependencyStatus.UnavailableOther;
        SoomlaAdsTrackingHelper.isInit = false;
        Tapstream.accountName = null;
        Assert.True(RunUntil(() => FirebaseHelper.DependencyStatus == DependencyStatus.Available));
        Assert.True(GameHelper.ironSourceInit && SoomlaAdsTrackingHelper.isInit);
        Assert.Equal(Get<TapStreamHelper>("TapStreamHelper").accountName, Tapstream.accountName);
        // Outside debug mode, Soomla traceback gets the helper's app key, an empty user id and
        // test mode off.
        Assert.Equal((SoomlaAdsTrackingHelper.appKey, "", false), (SoomlaTraceback.appKey, SoomlaTraceback.userId, SoomlaTraceback.testMode));

        UILog.isDebugMode = true;
        // In debug mode, Initialize turns test mode on and stores a fixed user id instead of the
        // given ad id.
        SoomlaAdsTrackingHelper.Initialize("ad-id");
        Assert.Equal(("00000000-0000-0000-0000-000000000000", true), (SoomlaTraceback.userId, SoomlaTraceback.testMode));
    }

    [Fact]
    public void CrossPromotionSampleHearsShowClickAndClose()
    {
        var sample = Get<Test>("CrossPromotionSample");
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured because the sample reports its callbacks by writing lines;
        // finally restores the real writer even if a step throws.
        Console.SetOut(log);
        try
        {
            for (int i = 0; i < 2; i++)
            {
                sample.ShowAds();
                Engine.RunFor(0.2f);
                Input.Touch(Vector3.zero);
                Engine.RunFor(1.5f);
                // The sample is disabled after the first cycle, and the assertion expects exactly
                // one Show, Click and Close, so the second cycle must log no callbacks.
                sample.enabled = false;
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        string link = "market://details?id=com.example.promoted";
        // Each matching line holds Sample->On, then the callback name, then AdsCallback: and the
        // link; splitting on "->On" and then on that suffix extracts the name.
        Assert.Equal(new[] { "Show", "Click", "Close" }, log.ToString().Split('\n').Where(l => l.Contains("Sample->")).Select(l => l.Split("->On")[1].Split("AdsCallback:" + link)[0]));
        Assert.Contains("OpenURL " + link, log.ToString());
        Assert.NotEqual("0", sample.textA.text);
    }
}
