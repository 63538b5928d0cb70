/*
 * Caches the events from the latest reply that carries active_events and answers questions about
 * them against GameTime.seconds. Running events are ordered by descending Priority, so
 * CurrentEvent is the highest-priority event that is running. On a successful claim reply, the
 * cached event is marked claimed locally before the caller's callback runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

[AddComponentMenu("Tyrant/Managers/Event Manager")]
public class EventManager : GameManager
{
    List<ServiceEventData> _events = new List<ServiceEventData>();

    public override void Startup()
    {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject json)
    {
        // A reply with the key replaces the whole list, so an empty array clears every event. A
        // reply without the key leaves the list alone.
        if (json.HasField("active_events"))
        {
            _events = json.ToJSONList<ServiceEventData>("active_events");
        }
    }

    // Running: started, and not past its tracking end unless permanent.
    bool IsRunning(ServiceEventData e)
    {
        long now = AbstractManagers.GameTime.seconds;
        // StartTime counts as started, while an event whose EndTime equals now has already ended.
        return e.StartTime <= now && (e.Permanent || e.EndTime > now);
    }

    List<ServiceEventData> RunningEvents()
    {
        // OrderByDescending is stable, so events of equal priority keep their list order.
        return _events.Where(IsRunning).OrderByDescending(e => e.Priority).ToList();
    }

    public ServiceEventData CurrentEvent { get { return RunningEvents().FirstOrDefault(); } }

    public ServiceEventData GetEvent(int eventID)
    {
        return _events.Find(e => e.EventID == eventID);
    }

    public int EventTimeLeft(int eventID)
    {
        ServiceEventData e = GetEvent(eventID);
        // Clamped to the range 0 to int.MaxValue, so EndTime 1000 at now 940 gives 60, while an
        // ended event or an unknown ID gives 0.
        return e == null ? 0 : (int)Math.Min(int.MaxValue, Math.Max(0, e.EndTime - AbstractManagers.GameTime.seconds));
    }

    public bool IsEventMission(int missionID)
    {
        // Checks every cached event, running or not. Campaigns the mission manager cannot find are
        // skipped.
        return _events.Exists(e => e.Campaigns.Exists(id =>
        {
            var c = Managers.Mission.GetCampaign(id);
            return c != null && c.Missions.Contains(missionID);
        }));
    }

    public List<ServiceEventData> GetUnlockedNewsEvents()
    {
        return RunningEvents();
    }

    // An event whose claim window is open, not yet claimed, with a rank that earns a reward; 0 if none.
    public int EventWithUnclaimedRewards()
    {
        long now = AbstractManagers.GameTime.seconds;
        // Returns the first match only. The window includes ClaimStartTime and excludes
        // ClaimEndTime. A reward qualifies when Rank is at most its MinRank, so rank 3 earns a
        // MinRank 5 reward but not a MinRank 2 one.
        ServiceEventData ev = _events.Find(e => !e.HasClaimed && e.ClaimStartTime <= now && now < e.ClaimEndTime
            && e.Rank > 0 && e.EventRewards.Exists(r => e.Rank <= r.MinRank));
        return ev == null ? 0 : ev.EventID;
    }

    public bool HasUnclaimedMilestoneRewards(int eventID)
    {
        ServiceEventData e = GetEvent(eventID);
        return e != null && e.MilestoneRewards.Exists(m => !m.IsClaimed && e.Points >= m.MinPoints);
    }

    public void GetEventRankings(int eventID, Action<GetRankingsResponse> callback)
    {
        StartCoroutine(Service.GetEventRankings(eventID, callback));
    }

    public void ClaimMilestoneRewards(int eventID, Action<ClaimEventRewardsResponse> callback)
    {
        StartCoroutine(Service.ClaimEventMilestoneRewards(eventID, r =>
        {
            ServiceEventData e = GetEvent(eventID);
            // |= never clears a milestone already claimed, and milestones below Points stay
            // unchanged.
            if (r.Response.Result && e != null) e.MilestoneRewards.ForEach(m => m.IsClaimed |= e.Points >= m.MinPoints);
            if (callback != null) callback(r);
        }));
    }

    /// <summary>
    /// Returns the Coroutine so a caller can yield until the claim finishes.
    /// </summary>
    public Coroutine ClaimEventRewards(int eventID, Action<ClaimEventRewardsResponse> callback)
    {
        return StartCoroutine(Service.ClaimEventRewards(eventID, r =>
        {
            ServiceEventData e = GetEvent(eventID);
            if (r.Response.Result && e != null) e.HasClaimed = true;
            if (callback != null) callback(r);
        }));
    }
}
