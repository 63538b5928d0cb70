/*
 * Reply to setting the user's age; parsed entirely by the base.
 */
using DorvaDex.Data;

public class SetUserAgeResponse : GameServiceResponse
{
    public SetUserAgeResponse(JSONObject json) : base(json) { }
}
