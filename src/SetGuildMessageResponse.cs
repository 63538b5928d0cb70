/*
 * Reply to setting the guild message; parsed by the base only.
 */
using DorvaDex.Data;

public class SetGuildMessageResponse : GameServiceResponse
{
    public SetGuildMessageResponse(JSONObject json) : base(json) { }
}
