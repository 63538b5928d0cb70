/*
 * Reply to leaving a guild; the base constructor does the parsing.
 */
using DorvaDex.Data;

public class LeaveGuildResponse : GameServiceResponse
{
    public LeaveGuildResponse(JSONObject json) : base(json) { }
}
