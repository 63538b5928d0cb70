/*
 * Reply to revoking all guild invites; parsing is in the base.
 */
using DorvaDex.Data;

public class RevokeAllGuildInvitesResponse : GameServiceResponse
{
    public RevokeAllGuildInvitesResponse(JSONObject json) : base(json) { }
}
