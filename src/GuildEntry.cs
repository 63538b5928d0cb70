/*
 * Fills one guild row in a list from a ServiceGuildData and hands that same record to whichever
 * details or join callback the owning screen registered. init must run first, because it stores
 * the model that both button handlers pass on. Most text fields are optional and are skipped when
 * unassigned. Whether the join button shows, and what the recruitment label says, come from the
 * guild's recruitment status together with the player's current guild and pending invites held by
 * Managers.Guild.
 */
using System;
using System.Linq;
using UnityEngine;

public class GuildEntry : MonoBehaviour
{
    public TMPro.TextMeshPro GuildNameText;
    public TMPro.TextMeshPro MembersText;
    public GameObject GuildTypePanel;
    public TMPro.TextMeshPro GuildTypeText;
    public TMPro.TextMeshPro DescriptionText;
    public TMPro.TextMeshPro ActiveMembersText;
    public PVPTierBar RankPanel;
    public tk2dSprite BadgeIcon;

    public GameObject JoinButton;

    public bool ForceShowGuildType;

    private ServiceGuildData model;
    private Action<ServiceGuildData> _OnDetailsAction;
    private Action<ServiceGuildData> _OnJoinAction;

    public void init(ServiceGuildData guildData)
    {
        model = guildData;
        GuildNameText.text = model.Name;
        if (MembersText != null)
            MembersText.text = "Members: " + model.MemberCount + "/" + model.MaxMembers;
        // The tier is chosen by average rank per member slot, but the bar is labelled with the
        // total; for example a total of 120 over 30 slots picks the rank data for level 4.
        var rankLevel = Mathf.RoundToInt(model.TotalMemberRank / model.MaxMembers);
        
        if (RankPanel != null)
            RankPanel.initialize(Managers.Arena.GetRankData(rankLevel), model.TotalMemberRank);
        if (DescriptionText != null)
            DescriptionText.text = model.Message;
        if (ActiveMembersText != null)
            ActiveMembersText.text = "Active Members: " + model.ActiveMemberCount + "/" + model.MemberCount;

        // It is hidden first so that only the public and invite-only cases below can turn it on;
        // for a closed guild, or a player already in a guild, it stays hidden.
        if (JoinButton != null)
            JoinButton.SetActive(false);

        switch(model.RecruitmentStatus)
        {
            case 0:
                // Without ForceShowGuildType a public guild leaves the label text untouched, so
                // the panel check below goes by whatever text the label already held.
                if(GuildTypeText != null && ForceShowGuildType)
                    GuildTypeText.text = " <color=green>Public</color>";
                if (JoinButton != null && Managers.Guild.Guild == null)
                    JoinButton.SetActive(true);
                break;
            case 1:
                if(GuildTypeText != null)
                    GuildTypeText.text = " <color=yellow>Invite Only</color>";
                // An invite-only guild can be joined only by a player with no guild who holds an
                // invite whose GuildID matches this guild.
                if (JoinButton != null && Managers.Guild.Guild == null && Managers.Guild.Invites != null)
                    JoinButton.SetActive(Managers.Guild.Invites.Any(x => x.GuildID == model.GuildID));
                break;
            case 2:
                if (GuildTypeText != null)
                    GuildTypeText.text = " <color=red>Closed</color>";
                break;
        }

        if (GuildTypePanel != null && GuildTypeText != null)
            GuildTypePanel.SetActive(GuildTypeText.text != string.Empty);

        if(BadgeIcon != null) {
            BadgeIcon.SetSprite(Managers.Guild.GetIcon(guildData.Icon).Name);
        }
    }

    public void setOnDetailsAction(Action<ServiceGuildData> callback)
    {
        _OnDetailsAction = callback;
    }

    public void OnDetails()
    {
        if(_OnDetailsAction != null)
        {
            _OnDetailsAction(model);
        }
    }

    public void setOnJoinAction(Action<ServiceGuildData> callback)
    {
        _OnJoinAction = callback;
    }

    public void OnJoin()
    {
        if(_OnJoinAction != null)
        {
            _OnJoinAction(model);
        }
    }
}
