/*
 * Turns the user_cards object, keyed by card ID, into a list of card data.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

public class GetUserCardsReponse : GameServiceResponse
{
    public GetUserCardsReponse() { }
    public GetUserCardsReponse(JSONObject json) : base(json)
    {
        Cards = new List<ServiceDeckCardData>();

        int index = 0;
        // user_cards must exist, since its list is read directly.
        JSONObject cardData = json.GetField("user_cards");
        foreach (JSONObject j in cardData.list)
        {
            if (j)
            {
                Cards.Add(new ServiceDeckCardData(Convert.ToInt32(cardData.keys[index]), j));
            }

            // index follows every entry, skipped ones included, so keys and list entries stay
            // aligned. A non-numeric key makes Convert.ToInt32 throw.
            ++index;
        }
    }

    #region Properties

    public List<ServiceDeckCardData> Cards { get; set; }
    #endregion
}
