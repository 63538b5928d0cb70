/*
 * Reply carrying store data; parsing is left to the base.
 */
using DorvaDex.Data;

public class GetStoreDataResponse : GameServiceResponse
{
    public GetStoreDataResponse(JSONObject json) : base(json) {}
}
