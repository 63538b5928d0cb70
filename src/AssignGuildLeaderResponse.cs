/*
 * Reply to assigning a guild leader; only the base constructor's shared parsing applies.
 */
using DorvaDex.Data;

public class AssignGuildLeaderResponse : GameServiceResponse
{
    public AssignGuildLeaderResponse(JSONObject json) : base(json) { }
}
