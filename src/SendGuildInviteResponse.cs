/*
 * Reply to sending a guild invite; only base parsing applies.
 */
using DorvaDex.Data;

public class SendGuildInviteResponse : GameServiceResponse
{
    public SendGuildInviteResponse(JSONObject json) : base(json) { }
}
