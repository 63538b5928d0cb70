/*
 * Parses guild_feed into Feed when present. Otherwise Feed stays null, and callers must check
 * before iterating.
 */
using DorvaDex.Data;
using System.Collections.Generic;


public class GetGuildFeedResponse : GameServiceResponse
{
    public GetGuildFeedResponse(JSONObject json) :base(json)
    {
        if (json.HasField("guild_feed"))
        {
            Feed = json.ToJSONList<ServiceGuildActivityData>("guild_feed");
        }
    }

    public List<ServiceGuildActivityData> Feed { get; private set; }
}
