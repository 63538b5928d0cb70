/*
 * Reply to accepting a guild invite; the base constructor parses and version-checks it.
 */
using DorvaDex.Data;

public class AcceptGuildInviteResponse : GameServiceResponse
{
    public AcceptGuildInviteResponse(JSONObject json) : base(json) { }
}
