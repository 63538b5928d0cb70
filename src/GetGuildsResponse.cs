/*
 * Fills Guilds from recruiting_guilds or guilds.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class GetGuildsResponse : GameServiceResponse
{
    public GetGuildsResponse(JSONObject json) :base(json)
    {
        if (json.HasField("recruiting_guilds"))
        {
            Guilds = json.ToJSONList<ServiceGuildData>("recruiting_guilds");
        }
        // If both keys exist, guilds is read last and replaces the first list. With neither key,
        // Guilds stays null.
        if (json.HasField("guilds"))
        {
            Guilds = json.ToJSONList<ServiceGuildData>("guilds");
        }
    }

    public List<ServiceGuildData> Guilds { get; private set; }

}
