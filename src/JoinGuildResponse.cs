/*
 * Reply to joining a guild; all parsing is in the base.
 */
using DorvaDex.Data;

public class JoinGuildResponse : GameServiceResponse
{
    public JoinGuildResponse(JSONObject json) : base(json) { }
}
