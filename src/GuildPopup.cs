/*
 * Shows the player's own guild in a popup with four panels: an overview with the member list,
 * perks, an activity feed, and a settings panel that only the leader sees. Awake builds the badge
 * grid once and subscribes to MY_GUILD_UPDATED. Init and each later update event run
 * OnGuildUpdate, which refills the panels from Managers.Guild and restarts three coroutines that
 * fill the member, perk and feed lists one row per frame. Member rows route their promote and
 * demote buttons to transfer, promote, demote or kick requests, and each request disables touch
 * until the server answers. Settings edits stay local in the input fields, the toggles and minRank
 * until SaveSettings sends them all together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class GuildPopup : Popup
{
    public tk2dUIToggleButtonGroup Tabs;

    public GameObject OverviewPanel;
    public GuildEntry GuildInfo;
    public tk2dUIItem InviteButton;
    public tk2dUIItem LeaveButton;
    public tk2dUIScrollableArea MemberListScroller;
    public tk2dUILayoutContainerSizer MemberListContainer;

    public GameObject PerksPanel;
    public GuildEntry PerksGuildInfo;
    public tk2dUILayoutContainerSizer PerkListContainer;
    public tk2dUIScrollableArea PerkListScroller;

    public GameObject ActivityPanel;
    public tk2dUILayoutContainerSizer ActivityListContainer;
    public tk2dUIScrollableArea ActivityListScroller;

    public GameObject SettingsTab;
    public GameObject SettingsPanel;
    public tk2dUITextInput GuildNameInputField;
    public TextMeshPro GuildNameText;
    public tk2dUITextInput GreetingInputField;
    public tk2dUIToggleButtonGroup GuildType;
    public PVPTierBar MinRankPanel;
    public tk2dUIItem MinRankLeftButton;
    public tk2dUIItem MinRankRightButton;
    public tk2dSprite SelectedBadge;
    public GameObject BadgePrefab;
    public tk2dUIToggleButtonGroup BadgeToggleGroup;
    public tk2dUIScrollableArea BadgeScrollArea;

    public GameObject GuildPerkEntryPrefab;
    public GameObject GuildMemberEntryPrefab;
    public GameObject GuildActivityEntryPrefab;
    public GameObject InviteToGuildPopupPrefab;
    public GameObject CallToActionPopupPrefab;

    /// <summary>
    /// Minimum member rank being edited in the settings panel. It is reset from the guild's value
    /// on each update, and the arrow buttons keep it within 0..RankData.Count inclusive.
    /// </summary>
    private int minRank;

    public GuildPopup()
    {
        
    }

    /// <summary>
    /// Creates one toggle button per guild icon in a grid of seven columns spaced 0.9 apart. The
    /// same sprite is set on both the On and Off children, so the badge is visible in either toggle
    /// state.
    /// </summary>
    private void Awake ()
    {
        tk2dUIToggleButton[] badgeButtons = new tk2dUIToggleButton[Managers.Guild.GuildIcons.Count];
        for(int i = 0; i < badgeButtons.Length; i++)
        {
            ServiceGuildIconData iconData = Managers.Guild.GuildIcons[i];

            tk2dUIToggleButton badgeButton = Instantiate(this.BadgePrefab).GetComponent<tk2dUIToggleButton>();
            badgeButton.gameObject.SetActive(true);

            badgeButtons[i] = badgeButton;

            badgeButton.transform.SetParent(this.BadgeScrollArea.contentContainer.transform, true);
            // Column is i % 7 and row is i / 7. For example, i = 9 gives column 2 and row 1, so x
            // = -2.7 + 1.8 = -0.9 and y = -0.6 - 0.9 = -1.5. Columns run from x = -2.7 to x = 2.7.
            badgeButton.transform.localPosition = new Vector3(-2.7f + 0.9f * (i % 7), -0.6f - (i / 7) * 0.9f, 0f);

            badgeButton.transform.Find("On").Find("Badge").GetComponent<tk2dSprite>().SetSprite(iconData.Name);
            badgeButton.transform.Find("Off").Find("Badge").GetComponent<tk2dSprite>().SetSprite(iconData.Name);
        }

        // Content length grows by 0.9 for each whole group of seven icons, using integer division.
        // For example, 15 icons give 1.2 + 2 * 0.9 = 3.0.
        this.BadgeScrollArea.ContentLength = 1.2f + (badgeButtons.Length / 7) * 0.9f;

        // Buttons are added in icon-list order, so a toggle index equals an index into
        // Managers.Guild.GuildIcons. OnGuildUpdate and SaveSettings both rely on that mapping.
        this.BadgeToggleGroup.AddNewToggleButtons(badgeButtons);

        // Paired with RemoveListener in OnDestroy rather than in OnDisable, so updates are
        // received for the whole lifetime of the object.
        Messenger.AddListener("MY_GUILD_UPDATED", OnGuildUpdate);
    }

    public GuildPopup Init()
    {
        base.Init();

        // Resets the tab selection to the first tab, which OnTabChange treats as the overview.
        this.Tabs.SelectedIndex = 0;
        OnGuildUpdate();

        return this;
    }

    public void OnDestroy()
    {
        Messenger.RemoveListener("MY_GUILD_UPDATED", OnGuildUpdate);
    }

    /// <summary>
    /// Refreshes every panel from Managers.Guild.Guild. When the player has no guild it returns at
    /// once and the previous contents stay in place.
    /// </summary>
    public void OnGuildUpdate()
    {
        if(Managers.Guild.Guild == null)
        {
            return;
        }

        // Only the leader gets the settings tab.
        this.SettingsTab.SetActive(Managers.Guild.PlayerIsLeader);

        this.GuildInfo.init(Managers.Guild.Guild);
        this.PerksGuildInfo.init(Managers.Guild.Guild);

        // Earlier popup coroutines are stopped first, so a pass from a previous update cannot keep
        // filling the same reused rows alongside the new one.
        Managers.Popup.StopAllPopupCoroutines();
        Managers.Popup.StartPopupCoroutine(PopulateMembers());
        Managers.Popup.StartPopupCoroutine(PopulatePerks());
        Managers.Popup.StartPopupCoroutine(PopulateFeed());

        // Leaders and officers may invite, but not while recruitment is Closed.
        bool showInviteButton = (Managers.Guild.PlayerIsLeader || Managers.Guild.PlayerIsOfficer) && Managers.Guild.Guild.RecruitmentStatus != GuildRecruitmentStatus.Closed;
        this.InviteButton.gameObject.SetActive(showInviteButton);

        this.GuildNameText.text = Managers.Guild.Guild.Name;
        // Maps recruitment status to the GuildType toggle: Invite is 0, Open is 1 and Closed is 2.
        // SaveSettings reverses this mapping.
        switch(Managers.Guild.Guild.RecruitmentStatus)
        {
            case GuildRecruitmentStatus.Invite:
                this.GuildType.SelectedIndex = 0;
                break;
            case GuildRecruitmentStatus.Open:
                this.GuildType.SelectedIndex = 1;
                break;
            case GuildRecruitmentStatus.Closed:
                this.GuildType.SelectedIndex = 2;
                break;
        }

        this.GuildNameInputField.Text = Managers.Guild.Guild.Name;
        this.GreetingInputField.Text = Managers.Guild.Guild.Message;

        // FindIndex returns -1 when the guild's icon id is not in GuildIcons. OnBadgeSelect then
        // copies the selected button's badge sprite into SelectedBadge.
        this.BadgeToggleGroup.SelectedIndex = Managers.Guild.GuildIcons.FindIndex(x => x.IconId == Managers.Guild.Guild.Icon);
        this.OnBadgeSelect();

        this.minRank = Managers.Guild.Guild.MinMemberRank;
        this.UpdateMinRankDisplay();

        // Scrolls all three lists back to the top. The populate coroutines set their content
        // lengths only after their last row is filled.
        this.MemberListScroller.Value = 0f;
        this.PerkListScroller.Value = 0f;
        this.ActivityListScroller.Value = 0f;
    }

    /// <summary>
    /// Hides every existing row first. For each member it then reuses the row at the same layout
    /// index, or instantiates a new row and appends it, yielding one frame per row. Rows past the
    /// member count stay hidden, and the scroll length is set once the loop ends.
    /// </summary>
    private IEnumerator PopulateMembers()
    {
        foreach (Transform child in this.MemberListContainer.transform)
        {
            child.gameObject.SetActive(false);
        }

        for (int i = 0; i < Managers.Guild.Guild.Members.Count; i++)
        {
            GameObject go = null;
            if(i < this.MemberListContainer.ItemCount)
            {
                go = this.MemberListContainer.layoutItems[i].gameObj;
            }
            else
            {
                go = GameObject.Instantiate(this.GuildMemberEntryPrefab);
                this.MemberListContainer.AddLayout(go.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
            }

            go.SetActive(true);

            var entry = go.GetComponent<GuildMemberEntry>();
            entry.init(Managers.Guild.Guild.Members[i], true);
            // A leader pressing promote on an officer hands over leadership, after a confirmation.
            // Any other promote press calls PromoteMember.
            entry.setOnPromoteAction(delegate(ServiceGuildMemberData memberData)
            {
                if (Managers.Guild.PlayerIsLeader && Managers.Guild.IsOfficer(memberData))
                {
                    TransferLeadership(memberData);
                }
                else
                {
                    PromoteMember(memberData);
                }
            });
            // Demote lowers an officer. On a non-officer the same button becomes a kick, which
            // asks for confirmation first.
            entry.setOnDemoteAction(delegate(ServiceGuildMemberData memberData)
            {
                if (memberData.IsOfficer)
                {
                    DemoteMember(memberData);
                }
                else
                {
                    KickMember(memberData);
                }
            });

            // Filling one row per frame spreads the instantiation cost over several frames.
            // OnGuildUpdate can stop this coroutine between rows.
            yield return null;
        }

        this.MemberListScroller.ContentLength = this.MemberListContainer.GetInnerSize().y;
    }

    /// <summary>
    /// Same hide-then-reuse-or-append pattern as PopulateMembers, run over
    /// Managers.Guild.GuildBonus.
    /// </summary>
    private IEnumerator PopulatePerks()
    {
        foreach (Transform child in this.PerkListContainer.transform)
        {
            child.gameObject.SetActive(false);
        }

        for (int i = 0; i < Managers.Guild.GuildBonus.Count; i++)
        {
            GameObject go = null;
            if (i < this.PerkListContainer.ItemCount)
            {
                go = this.PerkListContainer.layoutItems[i].gameObj;
            }
            else
            {
                go = GameObject.Instantiate(this.GuildPerkEntryPrefab);
                this.PerkListContainer.AddLayout(go.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
            }

            go.SetActive(true);

            var entry = go.GetComponent<GuildPerkEntry>();
            entry.init(Managers.Guild.GuildBonus[i]);

            yield return null;
        }

        this.PerkListScroller.ContentLength = this.PerkListContainer.GetInnerSize().y;
    }

    /// <summary>
    /// Same row pattern as PopulateMembers, but it first waits for the feed request to finish.
    /// </summary>
    private IEnumerator PopulateFeed()
    {
        foreach (Transform child in this.ActivityListContainer.transform)
        {
            child.gameObject.SetActive(false);
        }

        List<ServiceGuildActivityData> feed = null;
        // The request runs as a coroutine on the popup manager, and this yield waits for it to
        // complete. The callback fills feed only when the result is successful.
        yield return Managers.Popup.StartCoroutine(Managers.Guild.GetGuildFeed(delegate(GetGuildFeedResponse response)
        {
            if (response.Response.Result)
            {
                feed = response.Feed;
            }
        }));

        // When the request fails, every row stays hidden and the scroll length is left unchanged.
        if(feed == null)
        {
            yield break;
        }

        // Reverses the received list in place, so it is shown in the opposite order. For example,
        // [a, b, c] fills the rows as c, b, a.
        feed.Reverse();
        for (int i = 0; i < feed.Count; i++)
        {
            GameObject go = null;
            if (i < this.ActivityListContainer.ItemCount)
            {
                go = this.ActivityListContainer.layoutItems[i].gameObj;
            }
            else
            {
                go = GameObject.Instantiate(this.GuildActivityEntryPrefab);
                this.ActivityListContainer.AddLayout(go.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
            }

            go.SetActive(true);

            var entry = go.GetComponent<GuildActivityEntry>();
            entry.init(feed[i]);

            yield return null;
        }

        this.ActivityListScroller.ContentLength = this.ActivityListContainer.GetInnerSize().y;
    }

    /// <summary>
    /// A leader can leave only when alone in the guild; otherwise the message asks them to hand
    /// over leadership first. Everyone else gets a confirmation, and touch stays disabled until the
    /// leave request answers. The popup hides only on success.
    /// </summary>
    public void OnLeaveGuild()
    {
        if (Managers.Guild.PlayerIsLeader && Managers.Guild.Guild.MemberCount > 1)
        {
            Managers.Popup.Message("You must promote another leader before leaving this guild.", null, null, 4f);
            return;
        }

        var popup = Managers.Popup.Load<CallToActionPopup>(this.CallToActionPopupPrefab);
        popup.Init("Are You Sure?", "Leave the guild?", "Leave");
        popup.setOnAction(delegate(CallToActionPopup x)
        {
            this.IsTouchEnabled = false;
            Managers.Guild.LeaveGuild(delegate(LeaveGuildResponse response)
            {
                this.IsTouchEnabled = true;

                if (response.Response.Result)
                {
                    this.Hide();
                }
            });
        });
        popup.Show();
    }

    /// <summary>
    /// Hides this popup while the invite popup is open and shows it again when that one closes.
    /// DontDestroyOnHide is forced to true during the swap so hiding does not destroy this popup,
    /// then restored to the value captured here.
    /// </summary>
    public void ShowInvitePopup()
    {
        bool origDontDestroyOnHide = this.DontDestroyOnHide;

        var popup = Managers.Popup.Load<InviteToGuildPopup>(InviteToGuildPopupPrefab).Init();
        popup.setOnShow(delegate (Popup a)
        {
            this.DontDestroyOnHide = true;
            this.Hide();
        });
        popup.setOnHide(delegate (Popup a)
        {
            this.DontDestroyOnHide = origDontDestroyOnHide;
            this.Show();
        });
        popup.setOnInviteAction(delegate (string playerIdString)
        {
            // A sent invite only closes the invite popup, which triggers the onHide handler above
            // and brings this popup back.
            popup.Hide();
        });
        popup.Show();
    }

    /// <summary>
    /// Lowers the edited minimum rank by one, not below 0. UpdateMinRankDisplay hides the left
    /// button at 0.
    /// </summary>
    public void DecrementMinRank()
    {
        this.minRank = Mathf.Clamp(this.minRank - 1, 0, Managers.Arena.RankData.Count);
        this.UpdateMinRankDisplay();
    }

    /// <summary>
    /// Raises the rank by one, up to RankData.Count inclusive. For example, with 5 entries a value
    /// of 5 stays 5 and the right button is hidden.
    /// </summary>
    public void IncrementMinRank()
    {
        this.minRank = Mathf.Clamp(this.minRank + 1, 0, Managers.Arena.RankData.Count);
        this.UpdateMinRankDisplay();
    }

    /// <summary>
    /// This is a coroutine, so it must be started with StartCoroutine. It sends every settings
    /// field in one request and keeps touch disabled until the request coroutine completes, whether
    /// it succeeds or not. Only success shows a message.
    /// </summary>
    public IEnumerator SaveSettings()
    {
        this.IsTouchEnabled = false;

        // Any GuildType index other than 1 or 2 is saved as Invite.
        GuildRecruitmentStatus recruitmentStatus = GuildRecruitmentStatus.Invite;
        if(this.GuildType.SelectedIndex == 1)
        {
            recruitmentStatus = GuildRecruitmentStatus.Open;
        }
        else if(this.GuildType.SelectedIndex == 2)
        {
            recruitmentStatus = GuildRecruitmentStatus.Closed;
        }

        string name = this.GuildNameInputField.Text;
        string message = this.GreetingInputField.Text;
        // Relies on the toggle index matching the GuildIcons index, as built in Awake.
        int iconId = Managers.Guild.GuildIcons[this.BadgeToggleGroup.SelectedIndex].IconId;
        yield return StartCoroutine(Managers.Guild.SetGuildSettings(name, recruitmentStatus, this.minRank, message, iconId, delegate(SetGuildSettingsResponse x)
        {
            if (x.Response.Result)
            {
                Managers.Popup.Message("Guild setting updated!", null, null, 4f);
            }
        }));

        this.IsTouchEnabled = true;
    }

    /// <summary>
    /// Tab index 0, or any index outside 1 to 3, shows the overview.
    /// </summary>
    public void OnTabChange()
    {
        switch(this.Tabs.SelectedIndex)
        {
            case 1:
                this.ShowPerks();
                break;
            case 2:
                this.ShowActivity();
                break;
            case 3:
                this.ShowSettings();
                break;
            default:
                this.ShowOverview();
                break;
        }
    }

    private void ShowOverview()
    {
        this.HideAllPanels();
        this.OverviewPanel.SetActive(true);
    }

    private void ShowPerks()
    {
        this.HideAllPanels();
        this.PerksPanel.SetActive(true);
    }

    private void ShowActivity()
    {
        this.HideAllPanels();
        this.ActivityPanel.SetActive(true);
    }

    private void ShowSettings()
    {
        this.HideAllPanels();
        this.SettingsPanel.SetActive(true);
    }

    /// <summary>
    /// Each Show method calls this first, so exactly one of the four panels is active afterwards.
    /// </summary>
    private void HideAllPanels()
    {
        this.OverviewPanel.SetActive(false);
        this.PerksPanel.SetActive(false);
        this.ActivityPanel.SetActive(false);
        this.SettingsPanel.SetActive(false);
    }

    /// <summary>
    /// Asks for confirmation, then assigns memberData as leader; the confirmation text says the
    /// current leader becomes an officer. On success this method only switches to the overview
    /// panel.
    /// </summary>
    private void TransferLeadership(ServiceGuildMemberData memberData)
    {
        var popup = Managers.Popup.Load<CallToActionPopup>(this.CallToActionPopupPrefab);
        popup.Init("Promote to Leader", "Promote " + memberData.Name + " to leader? You will be demoted to officer.", "Promote");
        popup.setOnAction(delegate (CallToActionPopup x)
        {
            this.IsTouchEnabled = false;
            Managers.Guild.AssignGuildLeader(memberData.UserID, delegate (AssignGuildLeaderResponse response)
            {
                if (response.Response.Result)
                {
                    this.ShowOverview();
                }
                this.IsTouchEnabled = true;
            });
        });
        popup.Show();
    }

    /// <summary>
    /// Sends the promotion without any confirmation. Touch is off until the response arrives and is
    /// re-enabled whether or not the request succeeded.
    /// </summary>
    private void PromoteMember(ServiceGuildMemberData memberData)
    {
        this.IsTouchEnabled = false;
        Managers.Guild.PromoteMember(memberData.UserID, delegate (PromoteGuildMemberResponse response)
        {
            if (response.Response.Result)
            {
                this.ShowOverview();
            }
            this.IsTouchEnabled = true;
        });
    }

    /// <summary>
    /// Same flow as PromoteMember, for a demotion.
    /// </summary>
    private void DemoteMember(ServiceGuildMemberData memberData)
    {
        this.IsTouchEnabled = false;
        Managers.Guild.DemoteMember(memberData.UserID, delegate (DemoteGuildMemberResponse response)
        {
            if (response.Response.Result)
            {
                this.ShowOverview();
            }
            this.IsTouchEnabled = true;
        });
    }

    /// <summary>
    /// A kick needs confirmation, and touch is disabled only after the player confirms.
    /// </summary>
    private void KickMember(ServiceGuildMemberData memberData)
    {
        var popup = Managers.Popup.Load<CallToActionPopup>(this.CallToActionPopupPrefab);
        popup.Init("Are You Sure?", "Kick " + memberData.Name + " from the guild?", "Kick");
        popup.setOnAction(delegate (CallToActionPopup x)
        {
            this.IsTouchEnabled = false;
            Managers.Guild.KickMember(memberData.UserID, delegate (KickGuildMemberResponse response)
            {
                if (response.Response.Result)
                {
                    this.ShowOverview();
                }
                this.IsTouchEnabled = true;
            });
        });
        popup.Show();
    }

    /// <summary>
    /// Each arrow button appears only where a step is possible: left when minRank &gt; 0, right
    /// while minRank is below RankData.Count.
    /// </summary>
    private void UpdateMinRankDisplay()
    {
        this.MinRankLeftButton.gameObject.SetActive(this.minRank > 0);
        this.MinRankRightButton.gameObject.SetActive(this.minRank < Managers.Arena.RankData.Count);

        this.MinRankPanel.initialize(Managers.Arena.GetRankData(this.minRank), this.minRank);
    }

    /// <summary>
    /// Mirrors the chosen badge by copying the sprite id of the selected toggle's On-state badge
    /// into SelectedBadge.
    /// </summary>
    public void OnBadgeSelect()
    {
        this.SelectedBadge.SetSprite(this.BadgeToggleGroup.SelectedToggleButton.transform.Find("On").Find("Badge").GetComponent<tk2dSprite>().spriteId);
    }
}
