using System.Diagnostics;

public static class TimeUtils
{
    static Stopwatch stopwatch = new Stopwatch();

    /// <summary>
    /// start restarts the clock; otherwise the time since the last start is logged with the name.
    /// </summary>
    public static void LogTime(bool start, string name)
    {
        if (start)
        {
            stopwatch.Restart();
            UILog.Log("[Time] " + name);
        }
        else
        {
            UILog.Log("[Time] " + name + ": " + stopwatch.ElapsedMilliseconds + " ms");
        }
    }
}
