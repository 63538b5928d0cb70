/*
 * Reads leaderboard entries and the next update time from rankings, and the ranking index from the
 * echoed request.
 */
using CardBabies.Data;
using System.Collections.Generic;
using DorvaDex.Data;

public class GetRankingsResponse : GameServiceResponse
{
    public GetRankingsResponse(JSONObject json) : base(json)
    {
        if (json.HasField("rankings"))
        {
            JSONObject data = json.GetField("rankings");
            // Both values come from the nested rankings object. NextUpdateTime defaults to 0, and
            // Rankings is the object's data list.
            NextUpdateTime = data.ToJSONInt("next_update_time", 0);
            Rankings = data.ToJSONList<ServiceRankLeaderboardData>("data");
        }

        if (json.HasField("request"))
        {
            // RankingIndex is 0 when request or its ranking_index is missing, so index 0 is
            // indistinguishable from absent.
            RankingIndex = json.GetField("request").ToJSONInt("ranking_index", 0);
        }
    }
    public int NextUpdateTime { get; set; }
    public List<ServiceRankLeaderboardData> Rankings { get; set; }
    public int RankingIndex { get; set; }
}
