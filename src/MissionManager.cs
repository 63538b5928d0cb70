/*
 * Loads missions and campaigns from the "missionsdata" file at Startup and tracks the player's
 * progress from server replies. OnAPIResponse merges user_missions into per-mission progress,
 * applies completed_missions as adds or removals, and replaces the campaign list. From these it
 * flags newly unlocked missions, mastery increases and unlocked rewards in public properties,
 * which the shown code never resets. The tutorial mission, the current campaign and seen intros
 * and outros live in PlayerPrefs, so they survive a Shutdown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using CardBabies.Data;

[AddComponentMenu("Tyrant/Managers/Mission Manager")]
public class MissionManager : GameManager
{
    const string TUTORIAL_MISSION_KEY = "tutorial_mission";

    List<Campaign> _campaigns = new List<Campaign>();
    Dictionary<int, Mission> _missions = new Dictionary<int, Mission>();
    // Player progress from the replies: the unlocked missions with their mastery level, the
    // completed missions and the completed campaigns.
    Dictionary<int, ServiceMissionData> _progress = new Dictionary<int, ServiceMissionData>();
    HashSet<int> _completed = new HashSet<int>();
    List<ServiceCampaignData> _campaignProgress = new List<ServiceCampaignData>();
    bool _progressLoaded;

    public int UnlockedMissionID { get; set; }
    public int UnlockedMissionReward { get; set; }
    public int IncreasedMissionMastery { get; set; }
    public int LastMissionID { get; set; }

    public int CurrentCampaignID
    {
        get { return PlayerPrefs.GetInt("current_campaign", 0); }
        set { PlayerPrefs.SetInt("current_campaign", value); }
    }

    public int CompleteCampaignCount { get { return _campaignProgress.Count(c => c.Completed); } }

    public override void Startup()
    {
        string xml = AbstractManagers.Data.GetData("missionsdata");
        // ToDictionary throws on a repeated mission ID, so the file must list each ID once; both
        // providers read the same XML string.
        _missions = new StaticDataProvider<Mission, MissionMapper>(xml).SelectAll().ToDictionary(m => m.ID);
        _campaigns = new StaticDataProvider<Campaign, CampaignMapper>(xml).SelectAll();
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        // Campaign progress and the static data are left in place; resetting _progressLoaded makes
        // the next user_missions reply a first load again, so it flags no unlocks.
        _progress.Clear();
        _completed.Clear();
        _progressLoaded = false;
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject json)
    {
        if (json.HasField("user_missions"))
        {
            // Entries are merged; after the first load a new entry is a newly unlocked mission and a
            // higher level is a mastery increase that unlocks the reward at that level.
            bool first = !_progressLoaded;
            _progressLoaded = true;
            foreach (ServiceMissionData m in json.ToJSONList<ServiceMissionData>("user_missions"))
            {
                ServiceMissionData old;
                if (_progress.TryGetValue(m.MissionID, out old))
                {
                    if (m.Level > old.Level)
                    {
                        IncreasedMissionMastery = m.MissionID;
                        // Example: a mission going from level 2 to 3 with 2 rewards passes 2 >= 3
                        // - 1 and is flagged; with 1 reward only IncreasedMissionMastery is set.
                        if (m.Rewards.Count >= m.Level - 1) UnlockedMissionReward = m.MissionID;
                    }
                }
                else if (!first)
                {
                    UnlockedMissionID = m.MissionID;
                }
                _progress[m.MissionID] = m;
            }
        }

        if (json.HasField("completed_missions"))
        {
            foreach (ServiceMissionCompleteData c in json.ToJSONList<ServiceMissionCompleteData>("completed_missions"))
            {
                // An entry can also un-complete a mission, and a later entry for the same ID
                // overrides an earlier one.
                if (c.IsComplete) _completed.Add(c.MissionId); else _completed.Remove(c.MissionId);
            }
        }

        if (json.HasField("user_campaigns"))
        {
            // Replaced rather than merged, so CompleteCampaignCount reflects only the latest list.
            _campaignProgress = json.ToJSONList<ServiceCampaignData>("user_campaigns");
        }
    }

    public void StartMission(int missionID, Action<StartMissionResponse> callback)
    {
        // The battle in the reply reaches CombatManager through its own OnAPIResponse (battle_data).
        LastMissionID = missionID;
        // The ID is recorded before the request starts, so LastMissionID changes whatever the
        // reply turns out to be.
        StartCoroutine(Service.StartMission(missionID, callback));
    }

    public ServiceMissionData UnlockedMissionData(int missionID)
    {
        ServiceMissionData data;
        return _progress.TryGetValue(missionID, out data) ? data : null;
    }

    public Mission GetMission(int missionID)
    {
        Mission m;
        return _missions.TryGetValue(missionID, out m) ? m : null;
    }

    public Campaign GetCampaign(int campaignID)
    {
        return _campaigns.Find(c => c.ID == campaignID);
    }

    public List<Campaign> GetCampaigns()
    {
        return _campaigns;
    }

    public List<Mission> CampaignMissions(int campaignID)
    {
        Campaign c = GetCampaign(campaignID);
        // IDs with no mission in the data file are skipped, so the list can be shorter than
        // c.Missions.
        return c == null ? new List<Mission>() : c.Missions.Select(GetMission).Where(m => m != null).ToList();
    }

    public bool IsCampaignLocked(int campaignID)
    {
        Campaign c = GetCampaign(campaignID);
        // An unknown campaign counts as locked; a known one opens as soon as any one of its
        // missions has progress.
        return c == null || !c.Missions.Exists(id => _progress.ContainsKey(id));
    }

    public bool IsLTECampaign(int campaignID)
    {
        return CampaignMissions(campaignID).Exists(m => Managers.Events.IsEventMission(m.ID));
    }

    public bool TutorialMissionsActive { get { return CurrentTutorialMissionID > 0; } }

    public int CurrentTutorialMissionID { get { return PlayerPrefs.GetInt(TUTORIAL_MISSION_KEY, 0); } }

    // The tutorial missions are the first regular campaign's missions, played in order.
    public void ActivateTutorialMissions()
    {
        // 0 is not in the mission list, so IndexOf gives -1 and the search starts at the first
        // mission; a result of 0 means none remain, which turns TutorialMissionsActive off.
        PlayerPrefs.SetInt(TUTORIAL_MISSION_KEY, NextTutorialMission(0));
    }

    public void CompleteCurrentTutorialMission()
    {
        _completed.Add(CurrentTutorialMissionID);
        // The mission is marked done locally before the search, so the search moves past it
        // without waiting for a server reply.
        PlayerPrefs.SetInt(TUTORIAL_MISSION_KEY, NextTutorialMission(CurrentTutorialMissionID));
    }

    int NextTutorialMission(int after)
    {
        Campaign c = _campaigns.Find(x => !IsLTECampaign(x.ID));
        if (c == null) return 0;
        // Example: with missions [5, 6, 7] and after = 5, the loop checks 6 and then 7 and returns
        // the first one not in _completed. An "after" missing from the list restarts the search at
        // the first mission.
        for (int i = c.Missions.IndexOf(after) + 1; i < c.Missions.Count; i++)
        {
            if (!_completed.Contains(c.Missions[i])) return c.Missions[i];
        }
        return 0;
    }

    /// <summary>
    /// GetInt gives 0 for a missing key, so every intro counts as unseen until it is marked.
    /// </summary>
    public bool IsUnseenMissionIntro(int missionID) { return PlayerPrefs.GetInt("mission_intro_" + missionID) == 0; }

    public void MarkSeenMissionIntro(int missionID) { PlayerPrefs.SetInt("mission_intro_" + missionID, 1); }

    public bool IsUnseenMissionOutro(int missionID) { return PlayerPrefs.GetInt("mission_outro_" + missionID) == 0; }

    public void MarkSeenMissionOutro(int missionID) { PlayerPrefs.SetInt("mission_outro_" + missionID, 1); }
}
