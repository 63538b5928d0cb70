/*
 * Reply to rejecting a guild invite; the base parses shared fields.
 */
using DorvaDex.Data;

public class RejectGuildInviteResponse : GameServiceResponse
{
    public RejectGuildInviteResponse(JSONObject json) : base(json) { }
}
