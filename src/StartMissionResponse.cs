/*
 * Reply to starting a mission; the base constructor parses shared fields.
 */
using DorvaDex.Data;


public class StartMissionResponse : GameServiceResponse
{
    public StartMissionResponse(JSONObject json) : base(json) {}
}
