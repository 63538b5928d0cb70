/*
 * Tracks game time as the newest server timestamp plus the local seconds elapsed since it arrived;
 * API responses with a "time" field update that reference.
 */
using System;
using UnityEngine;

using DorvaDex.Data;

[AddComponentMenu("Synapse/Managers/Time Manager")]
public class TimeManager : AbstractManager
{
    private long _refServerTime;
    private DateTime _refDateTime;

    public TimeManager() { }

    /// <summary>
    /// Example: server time 1000 is recorded, and 30 local seconds later this returns 1030.
    /// </summary>
    public long seconds { get { return (long)System.DateTime.Now.Subtract(_refDateTime).TotalSeconds + _refServerTime; } }

    public override void PreInit() {}

    public override void Startup()
    {
        OnInitialDataUpdated();
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }
	
	public override void OnAPIResponse(JSONObject json)
    {
        JSONObject timeField;
        if (json.TryGetField("time", out timeField))
        {
            updateTime((long)timeField.n);
        }
    }

    private void OnInitialDataUpdated()
    {
    }

    private void updateTime(long serverTime)
    {
        // Older timestamps are ignored so game time never steps back; an equal one just resets the
        // local reference.
        if (serverTime < _refServerTime)
        {
            return;
        }
        _refServerTime = serverTime;
        _refDateTime = System.DateTime.Now;
    }
}
