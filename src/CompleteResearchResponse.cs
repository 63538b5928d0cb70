/*
 * Builds NewComboStats from new_combo_stats only when that field exists. Otherwise the property is
 * null.
 */
using UnityEngine;
using DorvaDex.Data;

public class CompleteResearchResponse : GameServiceResponse
{
    public CompleteResearchResponse(JSONObject json) : base(json)
    {
        if (json.HasField("new_combo_stats"))
        {
            this.NewComboStats = new ServiceCardStatsData(json.GetField("new_combo_stats"));
        }
    }

    public ServiceCardStatsData NewComboStats { get; set; }
}
