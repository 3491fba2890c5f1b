using UnityEngine;

public static class UILog
{
    public static bool isDebugMode = false;

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// With isLog false the message is a detail, written only in debug mode.
    /// </summary>
    public static void Log(string message, bool isLog)
    {
        if (isLog || isDebugMode)
        {
            Debug.Log(message);
        }
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
