/*
 * Holds one event's JSON settings and the player's progress in it, and turns its view action into
 * a screen change. Map derives the claim window from the tracking end time. GoToEvent reads Action
 * to pick a target screen and hands that screen to the screen manager.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;
using DorvaDex;

public class ServiceEventData : ServiceData
{
	/// <summary>
	/// These are the Action values that GoToEvent recognises. A missing "view_action" yields 0,
	/// which matches neither.
	/// </summary>
	public const int EVENT_ACTION_PVP = 1;
	public const int EVENT_ACTION_PVE = 2;

	#region Properties

	public ServiceEventData() : base()
	{
		;
	}

	public ServiceEventData(JSONObject json)
		: base()
	{
		Map(json);
	}

	public int EventID { get; set; }

	public string Name { get; set; }

	public string Desc { get; set; }

	public string Portrait { get; set; }

	public List<int> Campaigns { get; set; }

	public long StartTime { get; set; }

	public long EndTime { get; set; }

	public long ClaimStartTime { get; set; }

	public long ClaimEndTime { get; set; }

	public int Type { get; set; }

	public List<ServiceEventRewardData> EventRewards { get; set; }

	public List<ServiceEventRewardData> MilestoneRewards { get; set; }

	public int Points { get; set; }

	public int Rank { get; set; }

	public bool HasClaimed { get; set; }

	public bool Permanent { get; set; }

	public int Priority { get; set; }

	public string WebPicture { get; set; }

	public int StoreItem { get; set; }
	public int Action { get; set; }

	#endregion

	#region Methods

	public override void Map(JSONObject json)
	{
		base.Map(json);

		EventID = json.ToJSONInt("id", 0);
		Name = json.ToJSONString("name", string.Empty);
		Desc = json.ToJSONString("desc", string.Empty);
		Portrait = json.ToJSONString("portrait", string.Empty);
		Campaigns = json.ToJSONIntList("campaign");
		StartTime = json.ToJSONLong("start_time", 0);
		// The order of these steps matters. "end_time" fills ClaimEndTime, which is the fallback
		// for EndTime when "tracking_end_time" is absent, and EndTime is then the base of
		// ClaimStartTime. For example, end_time 5000 with no tracking key and a claim_delay of 300
		// gives EndTime 5000 and ClaimStartTime 5300.
		ClaimEndTime = json.ToJSONLong("end_time", 0);
		EndTime = json.ToJSONLong("tracking_end_time", ClaimEndTime);
		ClaimStartTime = json.ToJSONLong("claim_delay", 0) + EndTime;
		Type = json.ToJSONInt("type", 0);
		EventRewards = json.ToJSONList<ServiceEventRewardData>("event_reward");
		MilestoneRewards = json.ToJSONList<ServiceEventRewardData>("milestone_reward");
		Points = json.ToJSONInt("points", 0);
		Rank = json.ToJSONInt("rank", 0);
		HasClaimed = json.ToJSONBool("has_claimed", false);
		Permanent = json.ToJSONBool("permanent", false);
		Priority = json.ToJSONInt("priority", 0);
		WebPicture = json.ToJSONString("web_picture", string.Empty);
		StoreItem = json.ToJSONInt("store_item", 0);
		Action = json.ToJSONInt("view_action", 0);
	}

	public void GoToEvent()
	{
		// Because this starts from the current screen, an unrecognised Action still navigates,
		// back to the screen already shown.
		TScreen nextScreen = Managers.Screen.CurrentScreen;
		// The dictionary passed on is always empty and never null.
		Dictionary<string, string> screenParams = new Dictionary<string, string>();

		switch (Action)
		{
			case EVENT_ACTION_PVP:
				nextScreen = TScreen.PvP;
				break;
			case EVENT_ACTION_PVE:
				nextScreen = TScreen.EventMap;
				break;
		}

		NavigateTo(nextScreen, screenParams);
	}

	private void NavigateTo(TScreen nextScreen, Dictionary<string, string> screenParams = null)
	{
		Managers.Screen.NavigateTo(nextScreen, screenParams, false, false);
	}

	#endregion
}
