// Stand-in for the UnbiasedTime plug-in: the current local time, from an instance that needs no scene object.
using System;

public class UnbiasedTime
{
    public static UnbiasedTime Instance { get; } = new UnbiasedTime();

    public DateTime Now() => DateTime.Now;
}
