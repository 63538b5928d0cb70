/*
 * Parses a login or account reply: credential strings, flags, current and new user data, then
 * owned cards and decks. Cards and decks are filled only when user_cards exists.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

public class GetUserAccountResponse : GameServiceResponse
{
    public GetUserAccountResponse() { }
    public GetUserAccountResponse(JSONObject json) : base(json)
    {
        NewPassword = json.ToJSONString("new_password", String.Empty);
        NewName = json.ToJSONString("new_name", String.Empty);
        NewUser = json.ToJSONString("new_user", String.Empty);
        NameMessage = json.ToJSONString("name_message", String.Empty);
        PlatformLink = json.ToJSONString("platform_link", String.Empty);
        // Any positive use_staging counts as true, but new_install must be exactly 1; e.g. 2 gives
        // UseStaging true and IsNewInstall false.
        UseStaging = json.ToJSONInt("use_staging", 0) > 0 ? true : false;
        IsNewInstall = json.ToJSONInt("new_install", 0) == 1 ? true : false;
        // Both user data fields are built without first checking that their keys exist.
        UserData = new ServiceUserData(json.GetField("user_data"));
        NewUserData = new ServiceUserData(json.GetField("new_user_data"));
        InvalidCredentials = json.ToJSONInt("invalid_credentials", 0) > 0;
        Cards = new List<ServiceDeckCardData>();
        int index = 0;
        // user_cards is an object keyed by card ID: keys and list are parallel arrays. For
        // example, keys ["12","40"] pair with list entries 0 and 1.
        JSONObject cardData = json.GetField("user_cards");
        if (cardData != null)
        {
            foreach (JSONObject j in cardData.list)
            {
                // Entries that test false are skipped.
                if (j)
                {
                    // The key is converted with Convert.ToInt32, which throws if it is not
                    // numeric.
                    Cards.Add(new ServiceDeckCardData(Convert.ToInt32(cardData.keys[index]), j));
                }

                // The index advances for skipped entries too, so each later value stays paired
                // with its own key.
                ++index;
            }


            // Decks is built only inside this branch, so it stays null when user_cards is missing.
            // Here user_decks is read without a check and must be present.
            Decks = new List<ServiceDeckData>();
            foreach (JSONObject j in json.GetField("user_decks").list)
            {
                if (j)
                    Decks.Add(new ServiceDeckData(j));
            }
        }
    }

    #region Properties

    public string NewPassword { get; set; }
    public string NewName { get; set; }
    public string NewUser { get; set; }
    public string NameMessage { get; set; }
    public string PlatformLink { get; set; }
    public bool UseStaging { get; set; }
    public bool IsNewInstall { get; set; }
    public ServiceUserData UserData { get; set; }
    public ServiceUserData NewUserData { get; set; }
    public List<ServiceDeckCardData> Cards { get; set; }
    public List<ServiceDeckData> Decks { get; set; }
    public bool InvalidCredentials { get; set; }
    #endregion
}
