/*
 * Wraps Firebase Analytics calls in static helpers. They ignore empty input, trim event names,
 * convert dictionary values into Firebase parameters and write any exception to the Unity console
 * instead of letting it propagate. Callers use the static methods directly, and the private
 * instance method only sends a sample event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Firebase.Analytics;

public class FirebaseAnalytor : MonoBehaviour
{
    void LogHelloWord ()
    {
        //create a dictionary of key-values
        Dictionary<string, object> dictionary = new Dictionary<string, object>()
        {
            {"message","Hello FirebaseAnalytics!"},
            {"dateTime",DateTime.Now.ToString()},
            {"parameterName","object in here"}
        };

        //create a event key and log it to firebase
        string eventName = "eventName";
        LogEvent(eventName, dictionary);
    }

    public static void LogEvent(string name, Dictionary<string, object> dictionary = null)
    {
        if (string.IsNullOrEmpty(name)) return;

        // Names of 32 or more characters are cut to 32, so a 40-character name keeps its first 32.
        if (name.Length >= 32) name = name.Substring(0, 32);

        try
        {
            if (dictionary != null)
            {
                // Each entry becomes one Parameter. A float is widened to double and an int to
                // long, a long stays as it is, and any other value is sent as its ToString text,
                // so a bool true becomes "True".
                Parameter[] data = dictionary.Select(x =>
                {
                    if (x.Value is float) return new Parameter(x.Key, (double)(float)x.Value);
                    if (x.Value is long) return new Parameter(x.Key, (long)x.Value);
                    if (x.Value is int) return new Parameter(x.Key, (long)(int)x.Value);
                    return new Parameter(x.Key, x.Value.ToString());
                }).ToArray();

                FirebaseAnalytics.LogEvent(name, data);
            }
            else
            {
                // A null dictionary logs the event with no parameters.
                FirebaseAnalytics.LogEvent(name);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[Firebase] LogEvent: " + e.Message);
        }
    }

    public static void LogScreen(string screenName, string screenPopup = "None")
    {
        try
        {
            // Returns silently when either argument is empty; when the caller omits it, "None" is
            // passed as the second argument.
            if (string.IsNullOrEmpty(screenName) || string.IsNullOrEmpty(screenPopup)) return;

            FirebaseAnalytics.SetCurrentScreen(screenName, screenPopup);
        }
        catch (Exception e)
        {
            Debug.LogError("[Firebase] LogEvent: " + e.Message);
        }
    }

    public static void SetUser(string name, System.Object property)
    {
        try
        {
            // The property value is always sent as text through ToString.
            FirebaseAnalytics.SetUserProperty(name, property.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError("[Firebase] SetUser: " + e.Message);
        }
    }
}
