/*
 * Parses rewards into a list when present. Otherwise rewards stays null, unlike responses that
 * default to an empty list.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ClaimEventRewardsResponse : GameServiceResponse
{
    public ClaimEventRewardsResponse(JSONObject json) : base(json)
    {
        if (json.HasField("rewards"))
        {
            rewards = json.ToJSONList<ServiceRewardUnitData>("rewards");
        }
    }
    public List<ServiceRewardUnitData> rewards { get; set; }
}
