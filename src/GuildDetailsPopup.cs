/*
 * Shows one guild's summary and member list, loaded asynchronously by guild ID, with a join
 * action. Init hides the content and shows a loading indicator until OnGuildInfo receives the
 * response. OnJoin either joins directly or accepts an invite, depending on the guild's
 * recruitment status.
 */
using TMPro;
using UnityEngine;

public class GuildDetailsPopup : Popup {
  public GuildEntry GuildInfo;
  public tk2dUIScrollableArea MemberListScroller;
  public tk2dUILayoutContainerSizer MemberListContainer;
  public tk2dUIItem JoinButton;
  public GameObject Loading;

  public GameObject GuildMemberEntryPrefab;

  private ServiceGuildData model;

  public GuildDetailsPopup() {
  }

  public GuildDetailsPopup Init(int guildID) {
    base.Init();
    GuildInfo.gameObject.SetActive(false);
    MemberListScroller.gameObject.SetActive(false);
    // The join button stays hidden until a successful response sets the model, since OnJoin reads
    // it.
    Managers.Guild.GetGuildInfo(guildID, OnGuildInfo);
    JoinButton.gameObject.SetActive(false);
    Loading.SetActive(true);
    return this;
  }

  public void OnJoin() {
    // Status 0 uses a direct join; any other status goes through accepting an invite. In both
    // cases the popup closes only on success.
    if (model.RecruitmentStatus == 0) {
      Managers.Guild.JoinGuild(model.GuildID, (JoinGuildResponse r) => {
        if (r.Response.Result) {
          Hide();
        }
      });
    } else {
      Managers.Guild.AcceptInvite(model.GuildID, (AcceptGuildInviteResponse r) => {
        if (r.Response.Result) {
          Hide();
        }
      });
    }
  }

  private void OnGuildInfo(GetGuildInfoResponse response) {
    Loading.SetActive(false);
    if (response.Response.Result) {
      JoinButton.gameObject.SetActive(true);
      ServiceGuildData guild = response.Guild;
      model = guild;
      GuildInfo.init(model);
      GuildInfo.gameObject.SetActive(true);
      GuildInfo.setOnJoinAction((ServiceGuildData x) => {
        OnJoin();
      });
      // A successful response with no members is treated as a guild that no longer exists, and the
      // popup closes after the message.
      if (guild.Members != null && guild.Members.Count > 0) {
        foreach (ServiceGuildMemberData memberData in guild.Members) {
          GuildMemberEntry entry = Instantiate(GuildMemberEntryPrefab).GetComponent<GuildMemberEntry>();
          entry.init(memberData, false);
          MemberListContainer.AddLayout(entry.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
        }
        MemberListScroller.ContentLength = MemberListContainer.GetInnerSize().y;
        MemberListScroller.gameObject.SetActive(true);
      } else {
        Managers.Popup.Message("This guild no longer exists.", (Popup a) => {
          Hide();
        }, null, 4f);
      }
    } else {
      // On failure the server's message is shown and the popup closes through the message's
      // callback.
      Managers.Popup.Message(response.Response.ResultMessage, null, (Popup a) => {
        Hide();
      }, 4f);
    }
  }
}
