/*
 * A thin static front for analytics. Events go to FirebaseAnalytor, and rewarded or interstitial
 * click and impression counts are set there as user values under fixed names.
 */
using System.Collections.Generic;
using Firebase;

public static class FirebaseHelper
{
    /// <summary>
    /// Stays UnavailableOther until GameHelper's dependency check stores its result.
    /// </summary>
    public static DependencyStatus DependencyStatus = DependencyStatus.UnavailableOther;

    public static void LogEvent(string name, Dictionary<string, object> parameters)
    {
        FirebaseAnalytor.LogEvent(name, parameters);
    }

    public static void UserRewardedVideoClick(int count)
    {
        FirebaseAnalytor.SetUser("rewarded_click", count);
    }

    public static void UserRewardedVideoImpression(int count)
    {
        FirebaseAnalytor.SetUser("rewarded_impression", count);
    }

    public static void UserIntersititialClick(int count)
    {
        FirebaseAnalytor.SetUser("interstitial_click", count);
    }

    public static void UserIntersititialImpression(int count)
    {
        FirebaseAnalytor.SetUser("interstitial_impression", count);
    }
}
