/*
 * Sends each eventId to AppsFlyer under its enum name, with an empty parameter set.
 */
using System.Collections.Generic;

public static class AppsFlyerHelper
{
    public enum eventId
    {
        video_ads,
        video_ads_click,
        interstitial_ads,
        interstitial_ads_click
    }

    public static void Log(eventId id)
    {
        AppsFlyer.trackRichEvent(id.ToString(), new Dictionary<string, string>());
    }
}
