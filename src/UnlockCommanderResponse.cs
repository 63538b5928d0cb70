/*
 * Reply to unlocking a commander; all parsing is in the base.
 */
using DorvaDex.Data;

public class UnlockCommanderResponse : GameServiceResponse
{
    public UnlockCommanderResponse(JSONObject json) : base(json) { }
}
