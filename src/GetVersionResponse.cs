/*
 * Reply to a version request; the base constructor runs the version check.
 */
using DorvaDex.Data;

public class GetVersionResponse : GameServiceResponse
{
    public GetVersionResponse(JSONObject json) : base(json) { }
}
