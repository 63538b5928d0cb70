/*
 * Holds the player's guild state and forwards guild actions to the shared service. OnAPIResponse
 * is where most state arrives. Each recognised field of a server response replaces the matching
 * property, and a response that touches any of them ends with one MY_GUILD_UPDATED broadcast. The
 * action methods start service coroutines and pass the caller's callback through; among them only
 * LeaveGuild changes local state itself. Startup and Shutdown add and remove the
 * CHARACTER_TOKEN_REQUEST listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DorvaDex.Data;
using static DorvaDex.AbstractManagers;
using System.Diagnostics;

public class GuildManager : GameManager
{
    /// <summary>
    /// Current guild data.
    /// </summary>
    public ServiceGuildData Guild { get; private set; }

    /// <summary>
    /// Current guild invitations data.
    /// </summary>
    public List<ServiceGuildInviteData> Invites { get; private set; }

    /// <summary>
    /// These stay 0 until a response with a faction field supplies a nonzero value, and after that
    /// they are never overwritten.
    /// </summary>
    public int CreateGuildLevelReq { get; private set; }
    public int CreateGuildCost { get; private set; }

    /// <summary>
    /// Does player have a guild.
    /// </summary>
    public bool PlayerHasGuild
    {
        get { return Guild != null; }
    }

    /// <summary>
    /// Guild member data of player.
    /// </summary>
    public ServiceGuildMemberData PlayerMemberData { get; private set; }

    /// <summary>
    /// Is player a leader.
    /// </summary>
    public bool PlayerIsLeader
    {
        // False when the player has no guild or is not in its member list, since PlayerMemberData
        // is then null.
        get { return IsLeader(PlayerMemberData); }
    }

    /// <summary>
    /// Is player an officer.
    /// </summary>
    public bool PlayerIsOfficer
    {
        get { return IsOfficer(PlayerMemberData); }
    }

    /// <summary>
    /// List of guild bonuses countries have.
    /// </summary>
    public List<ServiceGuildBonusData> GuildBonus { get; private set; }

    /// <summary>
    /// List of icon identifiers where it is index in that list.
    /// </summary>
    public List<ServiceGuildIconData> GuildIcons { get; private set; }

    /// <summary>
    /// Holds the last token handled by OnAPIResponse. It is the server value when forwarded to
    /// Kongregate and empty otherwise, and it stays null until a character_token field arrives.
    /// </summary>
    public string CharacterToken { get; private set; }

    private static Action<GetNewCharacterTokenResponse> OnNewCharacterToken;

    #region Life Cycle

    public override void Startup()
    {
        Messenger.AddListener("CHARACTER_TOKEN_REQUEST", OnCharacterTokenRequest);

        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        Messenger.RemoveListener("CHARACTER_TOKEN_REQUEST", OnCharacterTokenRequest);

        _status = TManagerStatus.Shutdown;
    }

    /// <summary>
    /// The reply passed to the empty callback is discarded.
    /// </summary>
    private void OnCharacterTokenRequest()
    {
        GetNewCharacterToken((response) =>
        {
        });
    }

    #endregion

    #region API Callbacks

    public override void OnAPIResponse(JSONObject json)
    {
        // Set for every guild field present, whether or not its value changed. The exception is
        // character_token, which counts only when the token differs from the stored one.
        bool doUpdateGuild = false;

        if (json.HasField("guild_bonus"))
        {
            // Both lists are replaced wholesale, never merged.
            GuildBonus = json.ToJSONList<ServiceGuildBonusData>("guild_bonus");
            doUpdateGuild = true;
        }

        if (json.HasField("guild_icons"))
        {
            GuildIcons = json.ToJSONList<ServiceGuildIconData>("guild_icons");
            doUpdateGuild = true;
        }
        if (json.HasField("faction"))
        {
            Guild = new ServiceGuildData(json.GetField("faction"));

            // A faction with GuildID 0 is read as no guild, so PlayerHasGuild turns false.
            if (Guild.GuildID == 0)
            {
                Guild = null;
            }

            if (CreateGuildLevelReq == 0)
                CreateGuildLevelReq = json.ToJSONInt("guild_level_req", 0);
            if (CreateGuildCost == 0)
                CreateGuildCost = json.ToJSONInt("guild_cost", 0);

            // Recomputed right after Guild is set so the player's role matches the new member
            // list; with no guild it becomes null.
            PlayerMemberData = GetMember(Managers.Player.UserID);
            doUpdateGuild = true;
        }
        if (json.HasField("faction_invites"))
        {
            Invites = json.ToJSONList<ServiceGuildInviteData>("faction_invites");
            doUpdateGuild = true;
        }

        if (json.HasField("character_token"))
        {
            var CharacterTokenInstance = json.ToJSONString("character_token", string.Empty);
            // The token is kept only when the Kongregate API exists and is ready and the token is
            // neither empty nor "0"; otherwise it is stored as empty.
            if (KongregateAPI.GetAPI() != null
                && KongregateAPI.GetAPI().IsReady()
                && CharacterTokenInstance != string.Empty
                && CharacterTokenInstance != "0"
                )
            {
                UnityEngine.Debug.Log("calling Kong API to set characterToken:" + CharacterTokenInstance);
                KongregateAPI.GetAPI().Services.SetCharacterToken(CharacterTokenInstance);
            }
            else
            {
                CharacterTokenInstance = string.Empty;
            }

            // CharacterToken starts null, so even an empty token differs on the first response and
            // triggers a broadcast. Later, a stored "" followed by a new "0" both end as "" and
            // trigger nothing.
            if (!CharacterTokenInstance.Equals(CharacterToken))
            {
                doUpdateGuild = true;
            }

            CharacterToken = CharacterTokenInstance;
        }

        if (doUpdateGuild)
        {
            Messenger.Broadcast("MY_GUILD_UPDATED");
        }        
    }
    #endregion

    #region Methods

    /// <summary>
    /// Gets guild member data of certain user.
    /// </summary>
    public ServiceGuildMemberData GetMember(int UserID)
    {
        // List.Find returns the first member with that UserID, or null when none match.
        if (Guild != null && Guild.Members != null)
            return Guild.Members.Find(x => x.UserID == UserID);
        return null;
    }

    public bool IsLeader(ServiceGuildMemberData member)
    {
        // Only a Role of exactly 10 counts, and a null member is never a leader.
        return member != null && member.Role == 10;
    }

    public bool IsOfficer(ServiceGuildMemberData member)
    {
        // Needs a Role of exactly 5, so a member with Role 10 is not counted as an officer here.
        return member != null && member.Role == 5;
    }

    /// <summary>
    /// Gets guild icon by id.
    /// </summary>
    public ServiceGuildIconData GetIcon(int iconId)
    {
        // Unknown ids fall back to the first icon, so GuildIcons must be set and non-empty before
        // this is called.
        ServiceGuildIconData icon = GuildIcons.FirstOrDefault(x => x.IconId == iconId);
        if (icon == null)
        {
            icon = GuildIcons[0];
        }
        return icon;
    }

    #endregion

    #region API Methods

    public IEnumerator CreateGuild(string Name, Action<CreateGuildResponse> callback)
    {
        // The three IEnumerator methods must themselves run as coroutines. They finish only after
        // the service coroutine does, which lets callers wait on them, while the void methods
        // return at once.
        yield return StartCoroutine(Service.CreateGuild(Name, callback));
    }

    /// <summary>
    /// Every call here uses the static Service, so PreInit must have created it first.
    /// </summary>
    public void UpdateGuild(Action<UpdateGuildResponse> callback)
    {
        StartCoroutine(Service.UpdateGuild(callback));
    }

    public void JoinGuild(int GuildID, Action<JoinGuildResponse> callback)
    {
        StartCoroutine(Service.JoinGuild(GuildID, callback));
    }

    public void LeaveGuild(Action<LeaveGuildResponse> callback)
    {
        // Guild is cleared in the wrapper for any response, before the caller's callback runs;
        // that callback may be null.
        StartCoroutine(Service.LeaveGuild((response) =>
            {
                Guild = null;

                if (callback != null)
                {
                    callback(response);
                }
            }));
    }

    public IEnumerator SetGuildSettings(string Name, int RecruitmentStatus, int MinRating, string Message, int IconID, Action<SetGuildSettingsResponse> callback)
    {
        yield return StartCoroutine(Service.SetGuildSettings(Name, RecruitmentStatus, MinRating, Message, IconID, callback));
    }

    public void AssignGuildLeader(int UserID, Action<AssignGuildLeaderResponse> callback)
    {
        StartCoroutine(Service.AssignGuildLeader(UserID, callback));
    }

    public void PromoteMember(int UserID, Action<PromoteGuildMemberResponse> callback)
    {
        StartCoroutine(Service.PromoteGuildMember(UserID, callback));
    }

    public void DemoteMember(int UserID, Action<DemoteGuildMemberResponse> callback)
    {
        StartCoroutine(Service.DemoteGuildMember(UserID, callback));
    }

    public void KickMember(int UserID, Action<KickGuildMemberResponse> callback)
    {
        StartCoroutine(Service.KickGuildMember(UserID, callback));
    }

    public void SendInvite(int UserID, Action<SendGuildInviteResponse> callback)
    {
        StartCoroutine(Service.SendGuildInvite(UserID, callback));
    }

    public void RevokeInvite(int UserID, Action<RevokeGuildInviteResponse> callback)
    {
        StartCoroutine(Service.RevokeGuildInvite(UserID, callback));
    }

    public void RevokeAllInvites(Action<RevokeAllGuildInvitesResponse> callback)
    {
        StartCoroutine(Service.RevokeAllGuildInvites(callback));
    }

    public void AcceptInvite(int GuildID, Action<AcceptGuildInviteResponse> callback)
    {
        StartCoroutine(Service.AcceptGuildInvite(GuildID, callback));
    }

    public void RejectInvite(int GuildID, Action<RejectGuildInviteResponse> callback)
    {
        StartCoroutine(Service.RejectGuildInvite(GuildID, callback));
    }

    public IEnumerator GetGuildFeed(Action<GetGuildFeedResponse> callback)
    {
        yield return StartCoroutine(Service.GetGuildFeed(callback));
    }

    public void GetRecruitingGuilds(Action<GetGuildsResponse> callback)
    {
        StartCoroutine(Service.GetRecruitingGuilds(callback));
    }

    public void SearchGuilds(string search, Action<GetGuildsResponse> callback)
    {
        StartCoroutine(Service.SearchGuilds(search, callback));
    }

    public void GetTopGuilds(Action<GetGuildsResponse> callback)
    {
        StartCoroutine(Service.GetTopGuilds(callback));
    }

    public void GetNewCharacterToken(Action<GetNewCharacterTokenResponse> callback)
    {
        StartCoroutine(Service.GetNewCharacterToken(callback));
    }

    public void GetGuildInfo(int GuildID, Action<GetGuildInfoResponse> callback)
    {
        StartCoroutine(Service.GetGuildInfo(GuildID, callback));
    }

    #endregion
}
