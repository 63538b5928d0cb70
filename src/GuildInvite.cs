/*
 * Shows one pending guild invite: guild name, member count, average-rank bar and who sent it. Taps
 * on details, accept and reject go to callbacks set by the owning screen. Unlike the guild row,
 * each callback receives this component rather than the data, so a handler reaches the invite
 * through the public model property set in init.
 */
using UnityEngine;
using System;

public class GuildInvite : MonoBehaviour
{
    public TMPro.TextMeshPro GuildNameText;
    public TMPro.TextMeshPro MembersText;
    public PVPTierBar RankPanel;
    public TMPro.TextMeshPro InviteText;
    public tk2dSprite BadgeIcon;

    public ServiceGuildInviteData model { get; private set; }
    private Action<GuildInvite> _OnDetailsAction;
    private Action<GuildInvite> _OnAcceptAction;
    private Action<GuildInvite> _OnRejectAction;

    public void init(ServiceGuildInviteData inviteData)
    {
        model = inviteData;
        GuildNameText.text = model.GuildName;
        // GuildNameText, MembersText and InviteText are used without null checks, unlike
        // RankPanel.
        MembersText.text = "Members: " + model.MemberCount + "/" + model.MaxMembers;
        // As in the guild list row, the total rank divided by MaxMembers picks the tier shown,
        // while the bar is labelled with the total.
        var rankLevel = Mathf.RoundToInt(model.TotalMemberRank / model.MaxMembers);

        if (RankPanel != null)
            RankPanel.initialize(Managers.Arena.GetRankData(rankLevel), model.TotalMemberRank);
        InviteText.text = model.InviterName + " invited you.";
    }

    public void setOnDetailsAction(Action<GuildInvite> callback)
    {
        _OnDetailsAction = callback;
    }

    public void OnDetails()
    {
        if (_OnDetailsAction != null)
        {
            _OnDetailsAction(this);
        }
    }

    public void setOnAcceptAction(Action<GuildInvite> callback)
    {
        _OnAcceptAction = callback;
    }

    public void OnAccept()
    {
        if (_OnAcceptAction != null)
        {
            _OnAcceptAction(this);
        }
    }

    public void setOnRejectAction(Action<GuildInvite> callback)
    {
        _OnRejectAction = callback;
    }

    public void OnReject()
    {
        if (_OnRejectAction != null)
        {
            _OnRejectAction(this);
        }
    }
}
