/*
 * Reads the optional auto_deck object into a list of card IDs, a commander value and a deck ID.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class AutoDeckResponse : GameServiceResponse
{
    public List<int> AutoCards;
    public int AutoCommanderId;
    public int AutoDeckId;

    public AutoDeckResponse(JSONObject json) : base(json)
    {
        // Without both auto_deck and auto_deck.units, AutoCards is an empty list and both ints
        // stay 0. With units present, commander_index and deck_id are each optional and default to
        // 0.
        if (json.HasField("auto_deck") && json.GetField("auto_deck").HasField("units"))
        {
            AutoCards = json.GetField("auto_deck").ToJSONIntList("units");
            if (json.GetField("auto_deck").HasField("commander_index"))
            {
                AutoCommanderId = json.GetField("auto_deck").ToJSONInt("commander_index", 0);
            }
            if (json.GetField("auto_deck").HasField("deck_id"))
            {
                AutoDeckId = json.GetField("auto_deck").ToJSONInt("deck_id", 0);
            }
        }
        else
        {
            AutoCards = new List<int>();
        }
    }
}
