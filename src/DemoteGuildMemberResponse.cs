/*
 * Reply to demoting a guild member; only base parsing applies.
 */
using DorvaDex.Data;

public class DemoteGuildMemberResponse : GameServiceResponse
{
    public DemoteGuildMemberResponse(JSONObject json) : base(json) { }
}
