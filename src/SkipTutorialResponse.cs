/*
 * Reply to skipping the tutorial; the base handles all parsing.
 */
using DorvaDex.Data;

public class SkipTutorialResponse : GameServiceResponse
{
    public SkipTutorialResponse(JSONObject json) : base(json) {}
}
