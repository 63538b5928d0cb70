/*
 * Fills NewCards from new_units, or an empty list when absent. Callers can therefore iterate it
 * without a null check.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class CompleteAchievementResponse : GameServiceResponse
{
    public List<ServiceDeckCardData> NewCards;
    public CompleteAchievementResponse(JSONObject json) : base(json)
    {
        if (json.HasField("new_units"))
        {
            NewCards = json.ToJSONList<ServiceDeckCardData>("new_units");
        }
        else
        {
            NewCards = new List<ServiceDeckCardData>();
        }
    }
}
