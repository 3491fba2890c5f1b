/*
 * Creates the Tapstream SDK instance once, when the component starts, with the account name and
 * secret set on it. It logs success, and logs the exception message and stack trace if creation
 * throws.
 */
using System;
using UnityEngine;

public class TapStreamHelper : MonoBehaviour
{
    public string accountName = "YOUR_TAPSTREAM_ACCOUNT_NAME";
    public string developerSecret = "YOUR_TAPSTREAM_DEVELOPER_SECRET";

    private void Start()
    {
        try
        {
            var config = new Tapstream.Config();
            Tapstream.Create(accountName, developerSecret, config);
            UILog.Log("[Tapstream] Create: " + accountName);
        } catch (Exception exception)
        {
            UILog.LogError("[Tapstream] " + exception.Message + "\n" + exception.StackTrace);
        }
    }
}
