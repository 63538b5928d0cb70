/*
 * Reply to setting a deck; shared fields are parsed by the base.
 */
using DorvaDex.Data;

public class SetDeckResponse : GameServiceResponse
{
    public SetDeckResponse(JSONObject json) : base(json) { }
}
