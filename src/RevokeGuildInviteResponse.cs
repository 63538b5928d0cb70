/*
 * Reply to revoking one guild invite; the base handles parsing.
 */
using DorvaDex.Data;

public class RevokeGuildInviteResponse : GameServiceResponse
{
    public RevokeGuildInviteResponse(JSONObject json) : base(json) { }
}
