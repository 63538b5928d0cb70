/*
 * Response with a settable server time and a common-fields object; the JSON constructor only runs
 * base parsing.
 */
using DorvaDex.Data;

public class APIResponse : GameServiceResponse
{
    public APIResponse() { }
    public APIResponse(JSONObject json) : base(json) { }
    public int serverTime { get; set; }
    public JSONObject commonFields { get; private set; }
}
