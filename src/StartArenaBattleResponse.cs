/*
 * Reply to starting an arena battle; parsed only by the base.
 */
using DorvaDex.Data;

public class StartArenaBattleResponse : GameServiceResponse
{
    public StartArenaBattleResponse(JSONObject json) : base(json) { }
}
