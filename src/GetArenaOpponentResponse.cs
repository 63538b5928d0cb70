/*
 * Reply to fetching an arena opponent; parsed only by the base.
 */
using DorvaDex.Data;

public class GetArenaOpponentResponse : GameServiceResponse
{
    public GetArenaOpponentResponse(JSONObject json) : base(json) { }
}
