/*
 * Lets a player without a guild browse, search and join guilds, answer pending invites, view guild
 * perks, or open guild creation. Awake fills the perk tab once. Init resets the list to a loading
 * state and clears recruitingGuildsLoaded, so the next OnAfterShow fetches recruiting guilds. Both
 * that fetch and a search end in displayGuilds, which destroys the old rows except the create
 * button and then rebuilds the invites and guilds. Joining or accepting an invite hides the popup
 * and calls the join callback; OnShow also calls it at once if the player already has a guild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class JoinGuildPopup : Popup
{
    public tk2dUIToggleButtonGroup Tabs;

    public GameObject GuildsPanel;
    public GameObject PerksPanel;

    public tk2dUIScrollableArea GuildListScroller;
    public tk2dUILayoutContainerSizer GuildListContainer;
    public TextMeshPro[] CostTexts;
    public tk2dUITextInput SearchInput;
    public tk2dUIItem ClearButton;
    public GameObject CreateButton;

    public tk2dUIScrollableArea PerkListScroller;
    public tk2dUILayoutContainerSizer PerkListContainer;

    public GameObject GuildInvitePrefab;
    public GameObject GuildEntryPrefab;
    public GameObject GuildPerkEntryPrefab;
    public GameObject GuildDetailsPopupPrefab;
    public GameObject CreateGuildPopupPrefab;

    public GameObject Loading;
    public TextMeshPro NoMatchText;

    private Action _OnJoinAction;

    public JoinGuildPopup()
    {
        
    }

    public void Awake()
    {
        // Adds a perk row for every bonus. An existing row is reused and is not added to the
        // layout again.
        for (int i = 0; i < Managers.Guild.GuildBonus.Count; i++)
        {
            bool reused = i < this.PerkListContainer.ItemCount;
            GameObject go = reused ? this.PerkListContainer.layoutItems[i].gameObj : GameObject.Instantiate(this.GuildPerkEntryPrefab);
            go.SetActive(true);

            var entry = go.GetComponent<GuildPerkEntry>();
            entry.init(Managers.Guild.GuildBonus[i]);
            
            if (!reused)
            {
                this.PerkListContainer.AddLayout(entry.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
            }
        }
        // Scroll length is set once, after all perk rows are laid out.
        this.PerkListScroller.ContentLength = this.PerkListContainer.GetInnerSize().y;
    }

    public override void OnShow()
    {
        base.OnShow();

        // A player who already has a guild skips this popup: it is deactivated and hidden, and the
        // join callback runs as if a join had just happened.
        if (Managers.Guild.PlayerHasGuild)
        {
            base.gameObject.SetActive(false);
            this.Hide();
            if (this._OnJoinAction != null)
            {
                this._OnJoinAction();
            }
        }
    }

    /// <summary>
    /// Set once the recruiting list has been requested since the last Init. Later shows only
    /// re-enable touch instead of fetching again.
    /// </summary>
    private bool recruitingGuildsLoaded = false;
    public override void OnAfterShow()
    {
        if(!this.recruitingGuildsLoaded)
        {
            this.loadRecruitingGuilds();
            this.recruitingGuildsLoaded = true;
        }
        else
        {
            this.IsTouchEnabled = true;
        }
    }

    public JoinGuildPopup Init()
    {
        base.Init();

        // Every cost label shows the same guild-creation cost.
        foreach(TextMeshPro text in this.CostTexts)
        {
            text.text = Managers.Guild.CreateGuildCost.ToString();
        }

        // Starts in the loading state: the list is hidden, the Loading object is shown, and the
        // no-match text and clear button are hidden.
        this.GuildListScroller.gameObject.SetActive(false);
        this.Loading.SetActive(true);
        this.NoMatchText.gameObject.SetActive(false);
        this.ClearButton.gameObject.SetActive(false);

        this.SearchInput.Text = string.Empty;
        this.GuildListScroller.Value = 0;

        this.recruitingGuildsLoaded = false;

        return this;
    }

    /// <summary>
    /// Only tabs 0 and 1 are handled; any other index leaves both panels as they are.
    /// </summary>
    public void OnTabChange()
    {
        switch (this.Tabs.SelectedIndex)
        {
            case 0:
                this.GuildsPanel.SetActive(true);
                this.PerksPanel.SetActive(false);
                break;
            case 1:
                this.PerksPanel.SetActive(true);
                this.GuildsPanel.SetActive(false);
                break;
        }
    }

    public void setOnJoinAction(Action callback)
    {
        this._OnJoinAction = callback;
    }

    public void ShowCreateGuildPopup()
    {
        // Creating a guild requires a minimum player level; below it, a message names the required
        // level.
        if(Managers.Player.Level < Managers.Guild.CreateGuildLevelReq)
        {
            Managers.Popup.Message("Reach level " + Managers.Guild.CreateGuildLevelReq + " to create a guild.", null, null, 4f);
            return;
        }

        CreateGuildPopup popup = Managers.Popup.Load<CreateGuildPopup>(CreateGuildPopupPrefab).Init();
        popup.Show();
    }

    private void OnSearchClick()
    {
        // Whitespace-only input counts as empty and returns to the recruiting list with invites
        // and the create button. Anything else runs a search and shows the clear button.
        string search = this.SearchInput.Text.Trim();
        if(search.Length > 0)
        {
            this.ClearButton.gameObject.SetActive(true);
            this.searchGuilds(search);
        }
        else
        {
            this.ClearButton.gameObject.SetActive(false);
            this.loadRecruitingGuilds();
        }
    }

    private void OnClearClick()
    {
        this.SearchInput.Text = string.Empty;
        this.ClearButton.gameObject.SetActive(false);
        this.loadRecruitingGuilds();
    }

    private void ShowGuildDetailsPopup(int guildID)
    {
        GuildDetailsPopup popup = Managers.Popup.Load<GuildDetailsPopup>(GuildDetailsPopupPrefab).Init(guildID);
        popup.Show();
    }

    /// <summary>
    /// Touch is restored before the result is checked. Only success hides the popup and calls the
    /// join callback.
    /// </summary>
    private void JoinGuild(ServiceGuildData guildData)
    {
        this.IsTouchEnabled = false;
        Managers.Guild.JoinGuild(guildData.GuildID, delegate (JoinGuildResponse response)
        {
            this.IsTouchEnabled = true;
            if (response.Response.Result)
            {
                this.Hide();
                if (this._OnJoinAction != null)
                {
                    this._OnJoinAction();
                }
            }
        });
    }

    /// <summary>
    /// Same flow as JoinGuild, using the invite's guild id.
    /// </summary>
    private void AcceptInvite(GuildInvite invite)
    {
        this.IsTouchEnabled = false;
        Managers.Guild.AcceptInvite(invite.model.GuildID, delegate (AcceptGuildInviteResponse response)
        {
            this.IsTouchEnabled = true;
            if (response.Response.Result)
            {
                this.Hide();
                if (this._OnJoinAction != null)
                {
                    this._OnJoinAction();
                }
            }
        });
    }

    /// <summary>
    /// Hides the invite row at once, before the server answers, and resizes the list; the response
    /// is ignored. The hidden row stays in the layout until the next displayGuilds destroys it.
    /// </summary>
    private void RejectInvite(GuildInvite invite)
    {
        invite.gameObject.SetActive(false);
        this.GuildListContainer.Refresh();
        this.GuildListScroller.ContentLength = this.GuildListContainer.GetInnerSize().y;

        Managers.Guild.RejectInvite(invite.model.GuildID, delegate (RejectGuildInviteResponse response)
        {
            
        });
    }

    /// <summary>
    /// Puts the list into the loading state and fetches recruiting guilds. On success they are
    /// shown together with the player's pending invites and the create button. Touch comes back
    /// whether or not the request succeeded.
    /// </summary>
    private void loadRecruitingGuilds()
    {
        this.IsTouchEnabled = false;
        this.GuildListScroller.gameObject.SetActive(false);
        this.Loading.SetActive(true);
        this.NoMatchText.gameObject.SetActive(false);
        Managers.Guild.GetRecruitingGuilds(delegate (GetGuildsResponse response)
        {
            if (response.Response.Result)
            {
                this.displayGuilds(response.Guilds, Managers.Guild.Invites, true);
            }
            this.IsTouchEnabled = true;
        });
    }

    /// <summary>
    /// Same loading flow for a name search. Results show no invites, and the create button is
    /// hidden.
    /// </summary>
    private void searchGuilds(string search)
    {
        this.IsTouchEnabled = false;
        this.GuildListScroller.gameObject.SetActive(false);
        this.Loading.SetActive(true);
        this.NoMatchText.gameObject.SetActive(false);
        Managers.Guild.SearchGuilds(search, delegate (GetGuildsResponse response)
        {
            if (response.Response.Result)
            {
                this.displayGuilds(response.Guilds);
            }
            this.IsTouchEnabled = true;
        });
    }

    private void displayGuilds(List<ServiceGuildData> guilds, List<ServiceGuildInviteData> invites = null, bool showCreate = false)
    {
        // Iterates over a copy, because RemoveLayout changes layoutItems during the loop.
        List<tk2dUILayoutItem> layouts = this.GuildListContainer.layoutItems.ToList<tk2dUILayoutItem>();

        foreach (tk2dUILayoutItem item in layouts)
        {
            // The create button is the only row kept across rebuilds; only its visibility changes.
            if(item.gameObj == this.CreateButton)
            {
                item.gameObj.SetActive(showCreate);
            }
            else
            {
                this.GuildListContainer.RemoveLayout(item.layout);
                Destroy(item.gameObj);
            }
        }

        if (invites != null)
        {
            foreach (ServiceGuildInviteData inviteData in invites)
            {
                GuildInvite entry = Instantiate(this.GuildInvitePrefab).GetComponent<GuildInvite>();
                entry.init(inviteData);
                entry.setOnDetailsAction(delegate (GuildInvite x)
                {
                    this.ShowGuildDetailsPopup(x.model.GuildID);
                });
                entry.setOnAcceptAction(this.AcceptInvite);
                entry.setOnRejectAction(this.RejectInvite);
                // Each invite is inserted at index 0, so invites end up above the create button
                // and in reverse order. For example, invites [A, B] give B, A, the create button,
                // then the guilds.
                this.GuildListContainer.AddLayoutAtIndex(entry.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem(), 0);
            }
        }

        foreach (ServiceGuildData guildData in guilds)
        {
            GuildEntry entry = Instantiate(this.GuildEntryPrefab).GetComponent<GuildEntry>();
            entry.ForceShowGuildType = false;
            entry.init(guildData);
            entry.setOnDetailsAction(delegate (ServiceGuildData x)
            {
                this.ShowGuildDetailsPopup(x.GuildID);
            });
            entry.setOnJoinAction(this.JoinGuild);
            this.GuildListContainer.AddLayout(entry.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
        }
        // The length is measured after all rows are added, then the list replaces the Loading
        // object.
        this.GuildListScroller.ContentLength = this.GuildListContainer.GetInnerSize().y;
        this.Loading.SetActive(false);
        this.GuildListScroller.gameObject.SetActive(true);
        // The no-match text depends only on the guild count, so it can show even while invites are
        // listed.
        this.NoMatchText.gameObject.SetActive(guilds.Count == 0);
    }
}
