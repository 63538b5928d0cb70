/*
 * Reply to promoting a guild member; parsed only by the base.
 */
using DorvaDex.Data;

public class PromoteGuildMemberResponse : GameServiceResponse
{
    public PromoteGuildMemberResponse(JSONObject json) : base(json) { }
}
