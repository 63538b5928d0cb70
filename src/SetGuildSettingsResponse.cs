/*
 * Reply to changing guild settings; the base handles all parsing.
 */
using DorvaDex.Data;

public class SetGuildSettingsResponse : GameServiceResponse
{
    public SetGuildSettingsResponse(JSONObject json) : base(json) { }
}
