/*
 * Reads a profile from user_profile_info: user data, PVP data, a commander built from its unit ID
 * and level, and an optional guild.
 */
using DorvaDex.Data;

public class GetUserProfileResponse : GameServiceResponse
{
    public GetUserProfileResponse(JSONObject json) : base (json)
    {
        // Without user_profile_info, all four properties stay null.
        if (json.HasField("user_profile_info"))
        {
            JSONObject ujData = json.GetField("user_profile_info");
            this.UserData = new ServiceUserData(ujData);
            this.PVPData = new ServicePVPPlayerData(ujData.GetField("pvp_data"));
            // Missing commander fields default to unit 0 and level 1, so a profile without a
            // commander still gets CommanderData.
            int commanderId = JSONUtils.ToJSONInt(ujData.GetField("commander"), "unit_id", 0);
            int commanderLevel = JSONUtils.ToJSONInt(ujData.GetField("commander"), "level", 1);
            this.CommanderData = new ServiceCardData(commanderId, commanderLevel);
            // GuildData is set only when guild exists; otherwise it stays null.
            if (ujData.HasField("guild"))
                this.GuildData = new ServiceGuildData(ujData.GetField("guild"));
        }
    }

    public ServiceUserData UserData { get; private set; }
    public ServicePVPPlayerData PVPData { get; private set; }
    public ServiceCardData CommanderData { get; private set; }
    public ServiceGuildData GuildData { get; private set; }
}
