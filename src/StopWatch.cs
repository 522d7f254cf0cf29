/*
 * Measures wall-clock time since construction or the last reset, using UTC in 10-millisecond steps
 * counted from a fixed epoch.
 */
using System;

public class StopWatch
{
    private long resetTime;

    public StopWatch()
    {
        ResetStopWatch();
    }
    
    private long GetTotalMs()
    {
        // Ticks are 100 ns, so dividing by 100000 gives 10 ms units.
        return (DateTime.UtcNow - new DateTime(2017, 1, 1, 0, 0, 0)).Ticks / (10 * 10000);
    }

    public long GetStopWatchMs()
    {
        return (GetTotalMs() - resetTime) * 10;
    }

    public float GetStopWatchSecond()
    {
        return (GetTotalMs() - resetTime) / 100f;
    }

    public void ResetStopWatch()
    {
        resetTime = GetTotalMs();
    }
}
