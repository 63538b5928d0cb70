/*
 * Reply to setting the tutorial pack; only base parsing runs.
 */
using DorvaDex.Data;

public class SetTutorialPackResponse : GameServiceResponse
{
    public SetTutorialPackResponse(JSONObject json): base(json) { }
}
