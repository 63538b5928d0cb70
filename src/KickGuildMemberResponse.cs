/*
 * Reply to kicking a guild member; only base parsing applies.
 */
using DorvaDex.Data;

public class KickGuildMemberResponse : GameServiceResponse
{
    public KickGuildMemberResponse(JSONObject json) : base(json) { }
}
