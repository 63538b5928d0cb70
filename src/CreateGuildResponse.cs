/*
 * Reply to creating a guild; base constructor handles all parsing.
 */
using DorvaDex.Data;

public class CreateGuildResponse : GameServiceResponse
{
    public CreateGuildResponse(JSONObject json) : base(json) { }
}
