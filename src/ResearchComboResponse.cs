/*
 * Reply to researching a combo; only shared base parsing applies.
 */
using DorvaDex.Data;

public class ResearchComboResponse : GameServiceResponse
{
    public ResearchComboResponse(JSONObject json) : base (json) {}
}
