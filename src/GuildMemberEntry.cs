/*
 * Renders one guild member row: name, level, arena rank, commander portrait, activity state and
 * role, plus an admin panel. The admin panel's buttons depend on both the member's role and the
 * viewing player's role in Managers.Guild. Role 10 is read as leader, 5 as officer and any other
 * value as member; activity 2 is active, 1 is slacking and other values are absent. Promote and
 * demote taps pass the stored member record to callbacks registered by the owner, while a portrait
 * tap opens that member's profile popup directly.
 */
using UnityEngine;
using System;
using CardBabies.Utils;

public class GuildMemberEntry : MonoBehaviour
{
    public tk2dSprite Portrait;
    public TMPro.TextMeshPro NameText;
    public TMPro.TextMeshPro LevelText;
    public PVPTierBar RankPanel;
    public TMPro.TextMeshPro OnlineStatusText;
    public TMPro.TextMeshPro RoleText;
    public GameObject AdminPanel;
    public tk2dUIItem PromoteButton;
    public tk2dUIItem DemoteButton;
    public tk2dUIItem KickButton;



    private ServiceGuildMemberData model;
    private Action<ServiceGuildMemberData> _OnPromoteAction;
    private Action<ServiceGuildMemberData> _OnDemoteAction;

    /// <summary>
    /// Turns a span in seconds into its largest whole unit and drops the remainder: 90000 gives "1
    /// Day", 7200 gives "2 Hours", 150 gives "2 Minutes", and anything under 60 gives an empty
    /// string.
    /// </summary>
    private string RelativeTime(long time)
    {
        long days = time / 86400;
        if (days > 0)
            return days + " Day" + (days > 1 ? "s" : string.Empty);

        long hours = time / 3600;
        if(hours > 0)
            return hours + " Hour" + (hours > 1 ? "s" : string.Empty);

        long minutes = time / 60;
        if(minutes > 0)
            return minutes + " Minute" + (minutes > 1 ? "s" : string.Empty);

        return string.Empty;
    }

    public void init(ServiceGuildMemberData memberData, bool adminMode)
    {
        model = memberData;
        NameText.text = model.Name;
        RankPanel.initialize(Managers.Arena.GetRankData(model.PVPRank), model.PVPRank);
        var card = Managers.Card.GetCardByID(model.CommanderID);
        // When no card is found for the commander ID, the portrait keeps whatever sprite it
        // already showed.
        if(card != null)
            ScreenUtil.SetSprite(Portrait, card.LeaderPictureHUD, card.BundleID, "LeadersBosses");
        LevelText.text = model.Level.ToString();

        switch(model.Online)
        {
            case 2:
                OnlineStatusText.text = "<color=green>Active</color>";
                break;
            case 1:
                OnlineStatusText.text = "<color=yellow>Slacking</color>";
                break;
            default:
                OnlineStatusText.text = "<color=red>Absent</color> <color=black>";
                break;
        }

        switch(model.Role)
        {
            case 10:
                RoleText.text = "Leader";
                break;
            case 5:
                RoleText.text = "Officer";
                break;
            default:
                RoleText.text = "Member";
                break;
        }

        // adminMode is the first gate; for admins, the role switch below then narrows visibility
        // to what the viewer's own rank permits.
        AdminPanel.SetActive(adminMode);
        if (adminMode)
        {
            switch (model.Role)
            {
                case 10: // nobody can fuck with the leader
                    AdminPanel.SetActive(false);
                    break;
                case 5: // only leaders have exclusive control over officers
                    AdminPanel.SetActive(Managers.Guild.PlayerIsLeader);
                    PromoteButton.gameObject.SetActive(true);
                    DemoteButton.gameObject.SetActive(true);
                    KickButton.gameObject.SetActive(false);
                    break;
                default: // any officer or leader can mess with members
                    AdminPanel.SetActive(Managers.Guild.PlayerIsOfficer || Managers.Guild.PlayerIsLeader);
                    PromoteButton.gameObject.SetActive(true);
                    DemoteButton.gameObject.SetActive(false);
                    KickButton.gameObject.SetActive(true);
                    break;

            }
        }
        // The rank bar moves to x = -0.3 when the admin panel is showing and sits at 3.3
        // otherwise, keeping y and z. It reads activeSelf after the switch, so it reflects the
        // final visibility.
        RankPanel.transform.localPosition = new Vector3(AdminPanel.activeSelf?-0.3f:3.3f, RankPanel.transform.localPosition.y, RankPanel.transform.localPosition.z);
    }

    public void setOnPromoteAction(Action<ServiceGuildMemberData> callback)
    {
        _OnPromoteAction = callback;
    }

    public void setOnDemoteAction(Action<ServiceGuildMemberData> callback)
    {
        _OnDemoteAction = callback;
    }

    public void OnPromote()
    {
        if(_OnPromoteAction != null)
        {
            _OnPromoteAction(model);
        }
    }

    public void OnDemote()
    {
        if(_OnDemoteAction != null)
        {
            _OnDemoteAction(model);
        }
    }

    public void OnPortraitClick()
    {
        // A new popup is loaded and shown on every tap, keyed by the member's UserID.
        var popup = Managers.Popup.Load<PlayerProfilePopup>(null);
        popup.Init(model.UserID).Show();
    }

}
