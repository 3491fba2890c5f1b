// Stand-in for the AppsFlyer SDK's AppsFlyer: records every in-app event it is sent in trackedEvents and prints it.
using System.Collections.Generic;

public class AppsFlyer
{
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> trackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        trackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
        UnityEngine.Debug.Log("[AppsFlyer] " + eventName + " " + string.Join(", ", eventValues));
    }
}
