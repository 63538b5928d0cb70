/*
 * Fills a popup with the current event's details across four tabbed panels: overview text, a
 * rankings list, rank rewards and point milestones. Init reads the event from the events manager
 * and builds the reward and milestone views right away. It also requests the rankings with
 * OnRankingsUpdated as the callback, so that list fills in whenever the response arrives. The tab
 * group decides which panel is visible, and Update refreshes the countdown every frame from the
 * stored event.
 */
using System;
using static DorvaDex.AbstractManagers;
using TMPro;
using UnityEngine;

public class EventInfoPopup : Popup {
    public TextMeshPro TitleText;
    public TextMeshPro TimeRemainingText;
    public TextMeshPro PointsText;
    public TextMeshPro RankText;
    public tk2dUIScrollableArea PlayerListScroller;
    public tk2dUILayoutContainerSizer PlayerListContainer;
    public tk2dUIScrollableArea RewardsScroller;
    public tk2dUILayoutContainerSizer RewardsContainer;
    public tk2dUIScrollableArea MilestonesScroller;
    public tk2dUILayoutContainerSizer MilestonesContainer;

    public tk2dUIToggleButtonGroup Tabs;
    public GameObject OverviewPanel;
    public GameObject RankingsPanel;
    public GameObject RewardsPanel;
    public GameObject MilestonesPanel;
    public GameObject LeaderboardEntryPrefab;
    public GameObject EventRewardPrefab;

    /// <summary>
    /// Seconds left as last shown; showTimeRemaining compares against it so the text is rebuilt
    /// only when the whole-second value changes.
    /// </summary>
    private long _eventTimeLeft;
	private ServiceEventData _event;
	
	public EventInfoPopup() {
    }

    public EventInfoPopup Init() {
        base.Init();
        _event = Managers.Events.GetEvent(Managers.Events.CurrentEvent.EventID);
        // Basic Info
        TitleText.text = _event.Name;
        PointsText.text = "Points: " + _event.Points;
        int r = _event.Rank;
        // A rank of zero or less is shown as not available.
        RankText.text = r > 0 ? "Rank #" + r : "Rank N/A";

        // Rankings
        Managers.Events.GetEventRankings(Managers.Events.CurrentEvent.EventID, OnRankingsUpdated);

        // Rewards
        int playerRank = Managers.Events.GetEvent(Managers.Events.CurrentEvent.EventID).Rank;
        foreach (ServiceEventRewardData reward in Managers.Events.GetEvent(Managers.Events.CurrentEvent.EventID).EventRewards) {
            EventRewardView view = Instantiate(EventRewardPrefab).GetComponent<EventRewardView>();
            view.init(reward);
            // A rank reward is highlighted when the player's rank is at or better than its
            // MinRank, so rank 5 highlights a reward with MinRank 10 but not one with MinRank 3;
            // rank 0 means unranked and never highlights.
            view.IsHighlighted = playerRank <= view.model.MinRank && playerRank != 0;
            RewardsContainer.AddLayout(view.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
        }
        // Rewards scroll horizontally, so the scroll length is the container's width.
        RewardsScroller.ContentLength = RewardsContainer.GetInnerSize().x;

        // Milestones
        int playerPoints = Managers.Events.GetEvent(Managers.Events.CurrentEvent.EventID).Points;
        foreach (ServiceEventRewardData milestone in Managers.Events.GetEvent(Managers.Events.CurrentEvent.EventID).MilestoneRewards) {
            EventRewardView view = Instantiate(EventRewardPrefab).GetComponent<EventRewardView>();
            view.init(milestone);
            // A milestone is highlighted once the player's points reach its MinPoints, e.g. 500
            // points highlights a 500 milestone but not a 600 one.
            view.IsHighlighted = playerPoints >= view.model.MinPoints;
            MilestonesContainer.AddLayout(view.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
        }
        MilestonesScroller.ContentLength = MilestonesContainer.GetInnerSize().x;

        // Applies the tab group's current selection so the matching panel is the one shown when
        // the popup opens.
        OnTabChange();

        return this;
    }

    private void Update() {
        showTimeRemaining();
    }

    public void OnTabChange() {
        // Indexes outside 0 to 3 leave the panels as they are.
        switch (Tabs.SelectedIndex) {
        case 0:
            showOverview();
            break;
        case 1:
            showRankings();
            break;
        case 2:
            showRewards();
            break;
        case 3:
            showMilestones();
            break;
        }
    }

    private void showTimeRemaining() {
		// Nothing is written for a missing or permanent event, when the remaining seconds match
		// what is already shown, or once the end time has passed, so after the end the last value
		// stays on screen.
		if (_event == null || _event.Permanent ||
			(_event.EndTime - GameTime.seconds) == _eventTimeLeft ||
			(_event.EndTime - GameTime.seconds) < 0
		) {
			return;
		}

		_eventTimeLeft = _event.EndTime - GameTime.seconds;
        string remaining = string.Empty;
        // Beyond one day only whole days are shown: 200000 seconds divides to 2 and reads "2 Days
        // Left"; otherwise 3725 seconds becomes "Time Left: 01:02:05".
        if (_eventTimeLeft > 24 * 60 * 60) {
            int days = Mathf.FloorToInt(_eventTimeLeft / (24 * 60 * 60));
            remaining = string.Format("{0} Day{1} Left", days, days == 1 ? string.Empty : "s");
        }
        else {
            TimeSpan t = TimeSpan.FromSeconds(_eventTimeLeft);
            remaining = "Time Left: " + string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        }
        TimeRemainingText.text = remaining;
    }

    private void showOverview() {
        hideAllPanels();
        OverviewPanel.SetActive(true);
    }

    private void showRankings() {
        hideAllPanels();
        RankingsPanel.SetActive(true);
    }

    private void showRewards() {
        hideAllPanels();
        RewardsPanel.SetActive(true);
    }

    private void showMilestones() {
        hideAllPanels();
        MilestonesPanel.SetActive(true);
    }

    private void hideAllPanels() {
        OverviewPanel.SetActive(false);
        RankingsPanel.SetActive(false);
        RewardsPanel.SetActive(false);
        MilestonesPanel.SetActive(false);
    }

    private void OnRankingsUpdated(GetRankingsResponse response) {
        // A failed response leaves the rankings list empty.
        if (!response.Response.Result) return;

        foreach (ServiceRankLeaderboardData model in response.Rankings) {
            LeaderboardEntryView view = Instantiate(LeaderboardEntryPrefab).GetComponent<LeaderboardEntryView>();
            view.initialize(model, true);
            // Marks the entry whose user ID matches the local player's.
            view.IsPlayer = Managers.Player.UserID == model.UserId;
            PlayerListContainer.AddLayout(view.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
            // Reparents while keeping the local position, rotation and scale, so the entry keeps
            // its prefab values under the container.
            view.transform.SetParent(PlayerListContainer.transform, false);
        }
        // Rankings scroll vertically, so the scroll length is the container's height.
        PlayerListScroller.ContentLength = PlayerListContainer.GetInnerSize().y;
    }

    private void AutoScrollToPlayer() {
    }
}
