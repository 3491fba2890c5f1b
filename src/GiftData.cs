/*
 * Builds a gift record with a type, a value and a deadline, and provides static helpers that turn
 * default or relative times into tick counts. Unity serialization skips dateTimeClamp, so
 * timeClamp is the field that carries the deadline in saved data.
 */
using UnityEngine;


[System.Serializable]
public class GiftData
{
    public int type;
    public long timeClamp;
    [System.NonSerialized]
    public System.DateTime dateTimeClamp;
    public bool canCamp;
    public string title = "!?";
    public string id = string.Empty;
    public int value = 15;

    /// <summary>
    /// Picks the deadline from _timeClamp. 0 means the next 20:00, 1 means five minutes ago
    /// (already due), and any other number is read as DateTime ticks. A zero _value also takes the
    /// 20:00 path and ignores any _timeClamp given. Example: called at 21:30 with defaults, it
    /// gives tomorrow 20:00 and value 15.
    /// </summary>
    public GiftData(GiftType giftType, long _timeClamp = 0L, int _value = 0, string _id = "HappyTime")
    {
        type = (int)giftType;
        value = _value;
        id = _id;

        if (_timeClamp == 0L || _value == 0)
        {
            // Before 20:00 the deadline is today at 20:00; from 20:00 on it is the same hour
            // tomorrow.
            if (System.DateTime.Now.Hour < 20)
            {
                dateTimeClamp = System.DateTime.Today.AddHours(20);

                if (value == 0)
                    value = 15;
            }
            else if (System.DateTime.Now.Hour >= 20)
            {
                dateTimeClamp = System.DateTime.Today.AddDays(1).AddHours(20);

                if (value == 0)
                    value = 15;
            }

            // Debug mode replaces the 20:00 deadline with one five minutes from now, so timeClamp
            // always matches the final dateTimeClamp.
            if (UILog.isDebugMode)
                dateTimeClamp = System.DateTime.Now.AddMinutes(5);

            timeClamp = dateTimeClamp.Ticks;
        }
        else if (_timeClamp == 1L)
        {
            dateTimeClamp = System.DateTime.Now.AddMinutes(-5);
            timeClamp = dateTimeClamp.Ticks;
        }
        else
        {
            dateTimeClamp = new System.DateTime(_timeClamp);
            timeClamp = dateTimeClamp.Ticks;
        }
    }

    /// <summary>
    /// The default DateTime() marks "no time given" and is replaced by the next noon or 20:00. Any
    /// other value is returned as its ticks.
    /// </summary>
    public static long DateTimeToTicks(System.DateTime timeClamp = new System.DateTime())
    {
        if (timeClamp == new System.DateTime())
        {
            // Hours below 12 give today's noon. Because those hours are already taken, the next
            // branch covers 12 to 19 and gives today's 20:00. Hours 20 to 23 give tomorrow's noon.
            if (System.DateTime.Now.Hour < 12)
            {
                timeClamp = System.DateTime.Today.AddHours(12);
            }
            else if (System.DateTime.Now.Hour >= 8 && System.DateTime.Now.Hour < 20)
            {
                timeClamp = System.DateTime.Today.AddHours(20);
            }
            else
            {
                timeClamp = System.DateTime.Today.AddDays(1).AddHours(12);
            }
        }

        return timeClamp.Ticks;
    }

    /// <summary>
    /// Adds the offset to the current local time. With the defaults, that is twelve hours ahead.
    /// </summary>
    public static long DelayToTicks(int hours = 12, int minutes = 0, int secords = 0)
    {
        return System.DateTime.Now.AddHours(hours).AddMinutes(minutes).AddSeconds(secords).Ticks;
    }
}
