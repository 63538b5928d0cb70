/*
 * Reads upgraded_unit_index into FusedUnitIndex, which is 0 when the field is missing.
 */
using DorvaDex.Data;

public class FuseCardResponse : GameServiceResponse
{

    public int FusedUnitIndex;

    public FuseCardResponse(JSONObject json) : base(json)
    {
        FusedUnitIndex = json.ToJSONInt("upgraded_unit_index", 0);
    }
}
