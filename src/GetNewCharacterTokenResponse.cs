/*
 * Reads character_token into CharacterToken only when the key exists. Otherwise it stays null, not
 * empty.
 */
using DorvaDex.Data;

public class GetNewCharacterTokenResponse : GameServiceResponse
{
    public GetNewCharacterTokenResponse(JSONObject json) : base(json)
    {
        if (json.HasField("character_token"))
        {
            this.CharacterToken = json.ToJSONString ("character_token", string.Empty);
        }
    }
    public string CharacterToken { get; private set; }
}
