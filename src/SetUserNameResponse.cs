/*
 * Reply to setting the user name; only shared base parsing applies.
 */
using DorvaDex.Data;

public class SetUserNameResponse : GameServiceResponse
{
    public SetUserNameResponse(JSONObject json) : base(json) { }
}
