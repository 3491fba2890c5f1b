// Stand-in for Firebase's Firebase.Analytics.FirebaseAnalytics and Parameter: records the events, user properties and current screen it is sent, and prints the events.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<KeyValuePair<string, Parameter[]>> loggedEvents = new List<KeyValuePair<string, Parameter[]>>();
        public static readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();
        public static string currentScreen;
        public static string currentScreenClass;

        /// <summary>
        /// Events stay in loggedEvents and go to the Unity log here; Firebase sends them to
        /// Analytics.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            loggedEvents.Add(new KeyValuePair<string, Parameter[]>(name, parameters));
            UnityEngine.Debug.Log("[FirebaseAnalytics] " + name + " " + string.Join(", ", System.Array.ConvertAll(parameters, p => p.name + "=" + p.value)));
        }

        public static void SetUserProperty(string name, string property)
        {
            userProperties[name] = property;
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            currentScreen = screenName;
            currentScreenClass = screenClass;
        }
    }

    public class Parameter
    {
        public readonly string name;
        public readonly object value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }
}
