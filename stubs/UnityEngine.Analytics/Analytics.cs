// Stand-in for Unity Analytics' UnityEngine.Analytics.Analytics: records every custom event it is sent in customEvents and prints it.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> customEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

        /// <summary>
        /// Both overloads return void in this stub, while Unity's CustomEvent returns an
        /// AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName)
        {
            customEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, null));
            Debug.Log("[Analytics] " + customEventName);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            customEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Debug.Log("[Analytics] " + customEventName + " " + string.Join(", ", eventData));
        }
    }
}
