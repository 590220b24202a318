// Stand-in for the Unbiased Time plug-in: the device clock, with no cheat-proof correction.
using System;

public class UnbiasedTime
{
    private static UnbiasedTime instance;

    public static UnbiasedTime Instance
    {
        get { return instance ?? (instance = new UnbiasedTime()); }
    }

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
