/*
 * Estimates server time by adding the real time elapsed since Init to the server timestamp passed
 * to it, so Init must be called first.
 */
using UnityEngine;
using System;

public class ServerTime
{
    private long initServerTs = 0;	// server : utc
    private float initClientTime = 0;

    public ServerTime()
    {
    }

    public void Init(long serverTs)
    {
        Debug.Log("### ServerTime.Init = " + serverTs);
        initServerTs = serverTs;
        initClientTime = Time.realtimeSinceStartup;
    }

    public long GetCurrentServerTime()
    {
        // Zero means Init has not run or was given 0.
        if (initServerTs == 0)
        {
            return 0;
        }

        // For example, Init(1000) at 5.0s read at 7.9s gives 1002, because fractional seconds are
        // truncated.
        return initServerTs + (int)(Time.realtimeSinceStartup - initClientTime);
    }

    public DateTime GetCurrentServerDateTime()
    {
        return Util.TimeStampToDateTime(GetCurrentServerTime());
    }
}
