/*
 * Reply to setting a user flag; the base constructor parses it.
 */
using DorvaDex.Data;


public class SetUserFlagResponse : GameServiceResponse
{
    public SetUserFlagResponse(JSONObject json) : base(json) { }
}
