/*
 * Builds Guild from guild_info when present. Otherwise Guild stays null.
 */
using DorvaDex.Data;

public class GetGuildInfoResponse : GameServiceResponse
{
    public GetGuildInfoResponse(JSONObject json) : base(json)
    {
        if (json.HasField("guild_info"))
        {
            Guild = new ServiceGuildData(json.GetField("guild_info"));
        }
    }

    public ServiceGuildData Guild { get; private set; }
}
