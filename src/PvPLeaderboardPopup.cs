/*
 * Shows a two-tab PvP leaderboard: global rankings, and commander milestones unlocked by PvP
 * level. Init fills the player's own entry, requests the rankings asynchronously, builds the
 * milestone list at once and shows whichever tab is selected. Switching tabs hides both panels and
 * then activates one. Clicking a milestone opens a shared leader info popup that is created on
 * first use.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using CardBabies;
using CardBabies.Data;
using CardBabies.Utils;
using DorvaDex.Data;
using DorvaDex;

public class PvPLeaderboardPopup : Popup {
    public enum eTabType { Rankings, Milestones }
    public GameObject LeaderboardEntryPrefab;
    public GameObject PVPRewardPrefab;
    public GameObject LeaderInfoPopupPrefab;

    public tk2dUIToggleButtonGroup Tabs;

    // Rankings tab stuff
    public GameObject RankingsPanel;
    public tk2dUIScrollableArea PlayerListScroller;
    public tk2dUILayoutContainerSizer PlayerListContainer;
    public LeaderboardEntryView PlayerEntry;
    
    // Milestones
    public GameObject MilestonesPanel;
    public tk2dUILayoutContainerSizer MilestonesContainer;
    public tk2dUIScrollableArea MilestonesScroller;

    private LeaderInfoPopup _InfoPopup;
    /// <summary>
    /// Loaded from LeaderInfoPopupPrefab on first access and kept across hides, so every milestone
    /// click reuses one instance.
    /// </summary>
    public LeaderInfoPopup InfoPopup {
        get {
            if (_InfoPopup == null) {
                _InfoPopup = Managers.Popup.Load<LeaderInfoPopup>(LeaderInfoPopupPrefab);
                _InfoPopup.DontDestroyOnHide = true;
            }
            return _InfoPopup;
        }
        private set {
            _InfoPopup = value;
        }
    }
    
    ServicePVPPlayerData UserRank;

	public PvPLeaderboardPopup() {}
 
	public PvPLeaderboardPopup Init () {
		base.Init();

        PlayerEntry.initializeForPlayer();
        Managers.Arena.GetGlobalRankings(OnRankingsUpdated);
        PopulateMilestones();
        OnTabChange();

		return this;
	}

    public void OnTabChange() {
        ShowTab(Tabs.SelectedIndex);
    }

    public void ShowTab (int tabIndex) {
        // Highlight current tab if not already set
        if (tabIndex != Tabs.SelectedIndex) {
            Tabs.SelectedIndex = tabIndex;
        }

        switch (tabIndex) {
            // Global Rankings
            case 0: ShowRankings(true); break;
            // Milestones
            case 1: ShowMilestones(); break;
        }
    }

    void HideAllPanels() {
        RankingsPanel.SetActive(false);
        MilestonesPanel.SetActive(false);
    }

    #region Rankings
    void ShowRankings(bool showGlobal) {
        HideAllPanels();
        RankingsPanel.SetActive(true);
    }

    void OnRankingsUpdated(GetRankingsResponse response) {
        // A failed request adds no rows.
        if (!response.Response.Result) {
            return;
        }

        foreach (ServiceRankLeaderboardData rank in response.Rankings) {
            // Entries with rank 0 are skipped and get no row.
            if (rank.Rank == 0) {
                continue;
            }
            GameObject entryObj = GameObject.Instantiate(LeaderboardEntryPrefab) as GameObject;
            LeaderboardEntryView entry = entryObj.GetComponent<LeaderboardEntryView>();
            entry.initialize(rank, false);
            entry.transform.SetParent(PlayerListContainer.transform, false);
            // Marks the row that belongs to the local player.
            entry.IsPlayer = rank.UserId == Managers.Player.UserID;
            PlayerListContainer.AddLayout(entry.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
        }
        // The scroll length is the container's height after all rows are added.
        PlayerListScroller.ContentLength = PlayerListContainer.GetInnerSize().y;
    }
    #endregion Rankings

    #region Milestones tab
    void PopulateMilestones () {
        List<Card> cardList = Managers.Card.GetAttainableCommanderCards();
        // Sorted ascending by required PvP level, so the lowest unlocks come first.
        cardList = cardList.OrderBy(x => Managers.Card.GetCommanderUnlockData(x.ID).PVPLevelReq).ToList();

        foreach (Card card in cardList) {
            LeaderIsland reward = Instantiate(PVPRewardPrefab).GetComponent<LeaderIsland>();
            ScreenUtil.SetLayer(reward.gameObject, gameObject.layer);

            ServiceDeckCommanderData commander = Managers.Deck.GetCommander(card.ID);
            // Uses the owned commander's level, or 1 when the player has no such commander.
            reward.Init(card, commander? commander.Level : 1);
            
            int levelReq = reward.unlockData.PVPLevelReq;
            // Locked while the requirement exceeds the player's PvP level: a requirement of 10 is
            // locked at level 7 and unlocked at level 10.
            reward.IsLocked = levelReq > Managers.Arena.PlayerPvPData.Level;

            reward.SetOnClick(() => OnLeaderRewardClicked(reward));
            MilestonesContainer.AddLayout(reward.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
        }

        // Milestones scroll horizontally, so the container width is used, minus 0.8 units.
        MilestonesScroller.ContentLength = MilestonesContainer.GetInnerSize().x - 0.8f;
    }

    void OnLeaderRewardClicked(LeaderIsland island) {
        // Milestone info shows XP progress instead of the level.
        InfoPopup.ShowLevel = false;
        InfoPopup.ShowXPProgress = true;
        InfoPopup.Init(new ServiceCardData(island.model, island.level), island).Show();
    }

    void ShowMilestones () {
        HideAllPanels();
        MilestonesPanel.SetActive(true);

        AutoScrollToHero();
    }

    void AutoScrollToHero (){
    }
    #endregion Milestones tab
}
