// Stand-in for the Tapstream SDK's Tapstream: Create starts a session for the account and records the automatic open event it fires.
using System.Collections.Generic;

public class Tapstream
{
    public class Config
    {
    }

    public static string accountName;
    public static readonly List<string> firedEvents = new List<string>();

    public static void Create(string accountName, string developerSecret, Config config)
    {
        Tapstream.accountName = accountName;
        firedEvents.Add("open");
    }
}
