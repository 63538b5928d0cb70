/*
 * Reply to upgrading a card; the base constructor does the parsing.
 */
using DorvaDex.Data;

public class UpgradeCardResponse : GameServiceResponse
{
    public UpgradeCardResponse(JSONObject json) : base(json) {}
}
