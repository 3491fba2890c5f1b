/*
 * Static connectivity checks. Both properties read Application.internetReachability on every
 * access. IsConnected is true for local-area or carrier networks and false otherwise, and stores
 * the latest reading in stage. NetworkType maps the same states to display strings.
 */
using UnityEngine;

public class ConnectionHelper
{
    public static NetworkReachability stage;
    static bool isConnected = false;
    public static bool IsConnected
    {
        get
        {
            // The reading is refreshed on each get, so stage always holds the latest value.
            stage = Application.internetReachability;

            if (stage == NetworkReachability.ReachableViaLocalAreaNetwork || stage == NetworkReachability.ReachableViaCarrierDataNetwork)
                isConnected = true;
            else
                isConnected = false;

            return isConnected;
        }
    }

    public static string NetworkType
    {
        get
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "WIFI NETWORK";
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "MOBILE NETWORK";
                default:
                    return "NO INTERNET";
            }
        }
    }
}
