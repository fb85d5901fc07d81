// Stand-in for the UnbiasedTime plug-in: the machine's clock plus an Offset a test may set to move time.
using System;
using UnityEngine;

public class UnbiasedTime
{
    private static readonly UnbiasedTime instance = new UnbiasedTime();

    // Test switch: added to the clock; cleared by PlayerLoop.Reset.
    public static TimeSpan Offset;

    static UnbiasedTime()
    {
        PlayerLoop.OnReset += () => Offset = TimeSpan.Zero;
    }

    public static UnbiasedTime Instance
    {
        get { return instance; }
    }

    public DateTime Now()
    {
        return DateTime.Now + Offset;
    }
}
