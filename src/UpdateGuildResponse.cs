/*
 * Reply to updating a guild; only base parsing applies here.
 */
using DorvaDex.Data;

public class UpdateGuildResponse : GameServiceResponse
{
    public UpdateGuildResponse(JSONObject json) : base(json) { }
}
