/*
 * Reply to salvaging a card; the base constructor does all parsing.
 */
using DorvaDex.Data;

public class SalvageCardResponse: GameServiceResponse
{
    public SalvageCardResponse(JSONObject json) : base(json) {}
}
