/*
 * Builds the analytics, ad, purchase-restore, sign-in and cross-promotion components. Helpers with
 * no visible part go under a root named SDKs, and those with UI go under the given canvas.
 * Placement names, product ids and the save name are set directly on the components.
 */
using System.Collections.Generic;
using Evvezo.CrossPromotion;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildAds(Transform canvas)
    {
        var sdks = new GameObject("SDKs").transform;
        Add<GameHelper>("GameHelper", sdks);
        Add<AnalyticsHelper>("AnalyticsHelper", sdks);
        Add<FirebaseAnalytor>("FirebaseAnalytor", sdks);
        Add<TapStreamHelper>("TapStreamHelper", sdks);
        Add<ApplovinHelper>("ApplovinHelper", sdks);

        Add<AdIronSourceVideoRewardHelper>("AdsRewarded", sdks);
        Add<AdIronSourceInterstitialHelper>("AdsInterstitial", sdks).placementName = "DefaultInterstitial";
        Add<UnityAdManager>("UnityAdManager", sdks);
        Add<UnityAdHelper>("UnityAdHelper", sdks);
        Add<AdUnityVideoRewardHelper>("AdUnityVideoReward", sdks).placementName = "rewardedVideo";

        // The restore list names the same two VIP product ids that BuildPopupIAP gives its IAP
        // buttons.
        var restore = Add<Button>("ButtonRestore", canvas).gameObject.AddComponent<UIButtonRestore>();
        restore.productIdList = new List<string> { "com.evvezo.db.vip", "com.evvezo.db.vip_discount" };

        var games = Add<GooglePlayGamesHelper>("GooglePlayGames", canvas);
        games.saveName = "UserData";
        // The sign-in toggle is a child of the GooglePlayGames object.
        games.authenticatedToggle = Add<Toggle>("SignInToggle", games.transform);

        var promotion = Add<InHouseCrossPromotion>("InHouseCrossPromotion", sdks);
        promotion.adsLinks = new List<string> { "market://details?id=com.example.promoted" };
        // Test is added to the Text's own object, so GetComponent<Text> finds that Text.
        var sample = Add<Text>("CrossPromotionSample", canvas).gameObject.AddComponent<Test>();
        sample.textA = sample.GetComponent<Text>();
    }
}
