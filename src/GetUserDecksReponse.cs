/*
 * Fills Decks from the user_decks array, which must be present, skipping entries that test false.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class GetUserDecksReponse : GameServiceResponse
{
    public GetUserDecksReponse() { }
    public GetUserDecksReponse(JSONObject json) : base(json)
    {
        // Decks is always created, so it is empty, not null, when every entry is skipped.
        Decks = new List<ServiceDeckData>();
        foreach (JSONObject j in json.GetField("user_decks").list)
        {
            if (j)
                Decks.Add(new ServiceDeckData(j));
        }
    }

    #region Properties

    public List<ServiceDeckData> Decks { get; set; }
    #endregion
}
