/*
 * Drives a horizontally scrolling campaign map. A Container transform holds one MapCampaignView
 * per visible campaign, spaced CampaignWidth apart, and dragging or the scroll helpers tween the
 * Container's x so that -x / CampaignWidth is the fractional campaign index. Init picks the
 * starting campaign and calls OnScrollEnd. OnScrollEnd recycles the fixed pool of campaign views
 * around the current index, rebuilds node links and lock states, and records any node unlock or
 * mastery change for UnlockRoutine to animate later. During movement OnScrollUpdate cross-fades
 * two alternating sets of title frame, sky and background. Init must run before any scrolling,
 * since every path reads Campaigns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CardBabies.Data;
using CardBabies.Utils;

public class MapScroller : MonoBehaviour {

    /// <summary>
    /// Parent of all campaign views. Its local x is the negative scroll offset, so x =
    /// -CampaignWidth * index centres campaign index.
    /// </summary>
    public Transform Container;
    /// <summary>
    /// Distance in Container local units between neighbouring campaign views.
    /// </summary>
    public float CampaignWidth = 10;

    /// <summary>
    /// Two alternating display sets are used: campaigns at even indices use the Even title frame,
    /// sky and background, and odd indices use the Odd ones. This lets two adjacent campaigns be
    /// shown and cross-faded at once.
    /// </summary>
    public CampaignTitleFrame OddTitleFrame;
    public tk2dTiledSprite OddSky;
    public MapBackground OddBackgroundContainer;

    public CampaignTitleFrame EvenTitleFrame;
    public tk2dTiledSprite EvenSky;
    public MapBackground EvenBackgroundContainer;
    /// <summary>
    /// Extra downward distance, added to the frame height, by which a title frame is pushed out of
    /// view.
    /// </summary>
    public float TitleFrameOffsetY = 0.1f;


    public Transform PreviousButton;
    public Transform NextButton;

    /// <summary>
    /// The sprite collection data with all of the campaign sprites packed into it.
    /// </summary>
    public tk2dSpriteCollectionData CampaignSpriteCollection;

    /// <summary>
    /// All of the campaign views available in the map scroller. Expected to be
    /// a length of 3. SetWithCampaignId will shift the campaign views around.
    /// </summary>
    public MapCampaignView[] CampaignViews;

    private Action<Mission, bool> _OnPlayCutscene;
    private Action<int, int> _OnMapNodeTap;

    public List<Campaign> Campaigns { get; private set; }
    public int CurrentCampaignIndex { get; private set; }
    public int CurrentUnlockedCampaignIndex { get; private set; }

    public int CurrentCampaignID
    {
        get { return Campaigns[CurrentCampaignIndex].ID; }
    }

    public MapCampaignView PrevCampaignView
    {
        get { return CurrentCampaignIndex == 0 ? null : CampaignViews[(CurrentCampaignIndex - 1) % CampaignViews.Length]; }
    }

    public MapCampaignView NextCampaignView
    {
        get { return CurrentCampaignIndex == Campaigns.Count - 1 ? null : CampaignViews[(CurrentCampaignIndex + 1) % CampaignViews.Length]; }
    }

    public MapCampaignView CurrentCampaignView
    {
        get { return CampaignViews[CurrentCampaignIndex % CampaignViews.Length]; }
    }

    public MapBackground CurrentBackground
    {
        get { return CurrentCampaignIndex % 2 == 0 ? EvenBackgroundContainer : OddBackgroundContainer; }
    }

    public tk2dTiledSprite CurrentSky
    {
        get { return CurrentCampaignIndex % 2 == 0 ? EvenSky : OddSky; }
    }

    private const float CURRENT_SKY_POS_Z = 0.0f;
    private const float CURRENT_BG_POS_Z = -1f;
    private const float DESTINATION_SKY_POS_Z = 2.0f;
    private const float DESTINATION_BG_POS_Z = 1.0f;

    /// <summary>
    /// Campaign index currently shown by the odd and even display sets, or -1 when that set has
    /// nothing to show. Set by OnScrollUpdate and read by updateCampaignDisplay.
    /// </summary>
    private int _oddIndex = 0;
    private int _evenIndex = 0;

    /// <summary>
    /// Mission IDs whose unlock or mastery change should be animated, with zero meaning none.
    /// OnScrollEnd records the matching node and campaign view in the fields below, and
    /// UnlockRoutine consumes them.
    /// </summary>
    private int _unlockedMissionID = 0;
    private int _masteryMissionID = 0;
    private MapNodeView _unlockedNode = null;
    private MapNodeView _masteryNode = null;
    private MapCampaignView _unlockedCampaign = null;
    /// <summary>
    /// Bumped by GoToIndex so that a ScrollToIndex coroutine started earlier does not overwrite the
    /// index when its wait ends.
    /// </summary>
    private int _scrollVersion = 0;

    /// <summary>
    /// Chooses the starting campaign in priority order: the campaign holding UnlockedMissionID,
    /// then the one holding MasteryMissionID, then the one whose ID is CurrentCampaignID (this
    /// parameter hides the property of the same name), and finally index 0.
    /// </summary>
    public void Init(List<Campaign> campaigns, int CurrentCampaignID, int UnlockedMissionID = 0, int MasteryMissionID = 0)
    {
        Campaigns = campaigns;
        _unlockedMissionID = UnlockedMissionID;
        _masteryMissionID = MasteryMissionID;
        _unlockedNode = null;
        _masteryNode = null;
        _unlockedCampaign = null;

        CurrentCampaignIndex = -1;

        if (UnlockedMissionID > 0)
        {
            CurrentCampaignIndex = campaigns.FindIndex(x => x.Missions.Contains(UnlockedMissionID));
            // When the unlocked mission is the first of its campaign, the map starts one campaign
            // earlier so UnlockRoutine can scroll forward into the newly opened campaign. For
            // example, the first mission of the campaign at index 2 starts the map at index 1. At
            // index 0 there is no earlier campaign, so there is no step back.
            if (CurrentCampaignIndex > 0)
            {
                if (Campaigns[CurrentCampaignIndex].Missions.IndexOf(UnlockedMissionID) == 0)
                {
                    CurrentCampaignIndex--;
                }
            }
        }
        else if (MasteryMissionID > 0)
        {
            CurrentCampaignIndex = campaigns.FindIndex(x => x.Missions.Contains(MasteryMissionID));
        }

        // FindIndex gives -1 when no campaign matches, which falls through to the next rule.
        if (CurrentCampaignIndex < 0)
        {
            CurrentCampaignIndex = campaigns.FindIndex(x => x.ID == CurrentCampaignID);
        }

        if (CurrentCampaignIndex < 0)
        {
            CurrentCampaignIndex = 0;
        }

        // Lays out the views and display sets for the chosen index with no animation.
        OnScrollEnd();
    }

    /// <summary>
    /// Updates the campaign views back on drag end and on init.
    /// Rearranges the campaign views if necessary and initializes
    /// the campaign view if needed.
    /// </summary>
    private void OnScrollEnd()
    {
        // Views cover a window centred on the current index. With 3 views and index 4 the window
        // is campaigns 3 to 5.
        int startingCampaignIndex = CurrentCampaignIndex - (CampaignViews.Length / 2);
        for (int i = 0; i < CampaignViews.Length; i++)
        {
            // Maps slot i to the window entry congruent to i modulo the view count, so each view
            // keeps a fixed slot and only the view that leaves the window gets a new campaign. The
            // double modulo keeps the remainder non-negative under C#'s signed %. Example with 3
            // views and index 5: start is 4, slot 0 gets 6, slot 1 gets 4 and slot 2 gets 5. With
            // index 0, slot 2 gets -1 and is hidden. This matches CurrentCampaignView, which reads
            // slot index % length.
            int campaignIndex = startingCampaignIndex + (((-startingCampaignIndex + i) % CampaignViews.Length + CampaignViews.Length) % CampaignViews.Length);

            MapCampaignView view = CampaignViews[i];
            view.transform.localPosition = new Vector3(CampaignWidth * campaignIndex, 0, 0);

            // Slots whose index falls before the first campaign or after the last are hidden and
            // skipped.
            if (campaignIndex < 0 || campaignIndex >= Campaigns.Count)
            {
                view.gameObject.SetActive(false);
                continue;
            }
            else
            {
                view.gameObject.SetActive(true);
            }

            // A view already showing the right campaign keeps its nodes and state; only a slot
            // whose campaign changed is rebuilt.
            if (view.CampaignID != Campaigns[campaignIndex].ID)
            {
                view.Initialize(Campaigns[campaignIndex]);
                view.name = "Campaign " + Campaigns[campaignIndex].ID;
                view.IsLocked = Managers.Mission.IsCampaignLocked(Campaigns[campaignIndex].ID);

                for (int j = 0; j < view.Nodes.Length; j++)
                {
                    MapNodeView node = view.Nodes[j];
                    if (j > 0)
                    {
                        node.PreviousNode = view.Nodes[j - 1];
                    }
                    else if (campaignIndex > 0)
                    {
                        // The preceding slot holds campaignIndex - 1, so the first node links back
                        // to that campaign's last node.
                        MapCampaignView prevCampaign = CampaignViews[(i - 1 + CampaignViews.Length) % CampaignViews.Length];
                        node.PreviousNode = prevCampaign.Nodes[prevCampaign.Nodes.Length - 1];
                    }
                    else
                    {
                        node.PreviousNode = null;
                    }

                    // A mission with no unlocked data is locked. Mastery is that data's Level
                    // minus one, so Level 4 gives mastery 3.
                    ServiceMissionData missionData = Managers.Mission.UnlockedMissionData(node.MissionID);
                    node.IsLocked = missionData == null;
                    node.Mastery = missionData == null ? 0 : missionData.Level - 1;

                    // Defer unlocking campaign and node otherwise campaign will be unlocked before map scrolls
                    if (node.MissionID == _unlockedMissionID)
                    {
                        // The node stays locked and is kept for UnlockRoutine. If it opens a
                        // campaign, the whole view is also held locked until that routine scrolls
                        // to it.
                        node.IsLocked = true;
                        _unlockedNode = node;

                        if (node.IsFirstMissionInCampaign)
                        {
                            view.IsLocked = true;
                            _unlockedCampaign = view;
                        }
                    }

                    // Defer updating mastery otherwise the badge will animate in before map scrolls
                    if (node.MissionID == _masteryMissionID)
                    {
                        // Only mastery 3, 6 and 9 have a staged transition. For these the node is
                        // shown in its pre-change state and kept for UnlockRoutine; other values
                        // leave _masteryNode unset.
                        switch (node.Mastery)
                        {
                            case 3:
                                node.SetStateBeforeMasteryBronzeToSilver();
                                _masteryNode = node;
                                break;
                            case 6:
                                node.SetStateBeforeMasterySilverToGold();
                                _masteryNode = node;
                                break;
                            case 9:
                                node.SetStateBeforeMasteryGoldComplete();
                                _masteryNode = node;
                                break;
                        }
                    }

                    // Taps go through mapNodeTap, which reads _OnMapNodeTap at tap time, so a
                    // callback set later with SetOnMapNodeTap is still reached.
                    node.SetOnAction(delegate(int missionID, int campaignID)
                    {
                        mapNodeTap(missionID, campaignID);
                    });
                }
            }
        }

        // Puts the current campaign at the Container origin. With width 10 and index 4, the
        // Container sits at -40 while that view sits at 40.
        Container.localPosition = new Vector3(-CurrentCampaignIndex * CampaignWidth, 0, 0);
        // Runs against the new Container position to set the odd/even indices and fades before the
        // display and button state are refreshed.
        OnScrollUpdate();

        updateCampaignDisplay();
        updateMapUI();

        // Keeps the drag collider under the current campaign, since the Container moves by the
        // opposite amount.
        Container.GetComponent<BoxCollider>().center = new Vector3(CampaignWidth * CurrentCampaignIndex, 0, 0);

        // Set our earliest unlocked index.
        if (!Managers.Mission.IsCampaignLocked(CurrentCampaignID))
        {
            CurrentUnlockedCampaignIndex = CurrentCampaignIndex;
        }

        // Lets Unity release assets no longer referenced after views were rebuilt.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Colors the campaign views and campaign titles based on their position
    /// </summary>
    private void OnScrollUpdate()
    {
        // Fractional campaign position: a Container x of -25 with width 10 gives 2.5, so the
        // campaigns at 2 and 3 are both partly in view.
        float val = -Container.localPosition.x / CampaignWidth;
        int val1 = Mathf.Clamp(Mathf.FloorToInt(val), 0, Campaigns.Count - 1);
        int val2 = Mathf.Clamp(Mathf.CeilToInt(val), 0, Campaigns.Count - 1);

        // Floor and ceiling differ in parity unless they are equal, so at most one even and one
        // odd index are set. At rest, one of the two stays at -1.
        _oddIndex = -1;
        _evenIndex = -1;
        if (val1 % 2 == 0)
        {
            _evenIndex = val1;
        }
        else
        {
            _oddIndex = val1;
        }
        if (val2 % 2 == 0)
        {
            _evenIndex = val2;
        }
        else
        {
            _oddIndex = val2;
        }

        updateCampaignDisplay();

        // Opacity is 1 minus the distance from that campaign, so at 2.5 both sets get 0.5. When
        // one set is absent, the other is forced fully opaque.
        float oddOpacity = _oddIndex < 0 ? 0 : 1 - Mathf.Abs(val - _oddIndex);
        float evenOpacity = _evenIndex < 0 ? 0 : 1 - Mathf.Abs(val - _evenIndex);
        if (oddOpacity == 0)
            evenOpacity = 1;
        if (evenOpacity == 0)
            oddOpacity = 1;

        // Odd title frames
        float maxFrameY = -OddTitleFrame.dimensions.y * 0.01f - TitleFrameOffsetY;
        // maxFrameY is negative and is the hidden position. The frame slides only over the last
        // quarter of the approach: opacity 1 gives 0, 0.75 gives maxFrameY, and anything lower
        // clamps to maxFrameY. With maxFrameY at -1, an opacity of 0.9 gives -0.4.
        float positionY = Mathf.Clamp(maxFrameY * (4 - 4 * oddOpacity), maxFrameY, 0);
        OddTitleFrame.transform.localPosition = new Vector3(0, positionY, 0);

        // Even title frames
        maxFrameY = -EvenTitleFrame.dimensions.y * 0.01f - TitleFrameOffsetY;
        positionY = Mathf.Clamp(maxFrameY * (4 - 4 * evenOpacity), maxFrameY, 0);
        EvenTitleFrame.transform.localPosition = new Vector3(0, positionY, 0);

        // Sky
        bool isEven = CurrentCampaignIndex % 2 == 1;
        EvenSky.color = isEven ? Color.white : new Color(1, 1, 1, 2 * evenOpacity - 0.5f);
        EvenSky.transform.localPosition = new Vector3(0, 0, isEven ? CURRENT_SKY_POS_Z : CURRENT_SKY_POS_Z - 2);
        OddSky.color = !isEven ? Color.white : new Color(1, 1, 1, 2 * oddOpacity - 0.5f);
        OddSky.transform.localPosition = new Vector3(0, 0, isEven ? CURRENT_SKY_POS_Z - 2 : CURRENT_SKY_POS_Z);

        // Background
        OddBackgroundContainer.alpha = isEven ? 4 * oddOpacity - 2 : 4 * oddOpacity - 2;
        OddBackgroundContainer.transform.localPosition = new Vector3(0, 0, isEven ? CURRENT_BG_POS_Z - 2 : CURRENT_BG_POS_Z);
        EvenBackgroundContainer.alpha = !isEven ? 4 * evenOpacity - 2 : 4 * evenOpacity - 2;
        EvenBackgroundContainer.transform.localPosition = new Vector3(0, 0, isEven ? CURRENT_BG_POS_Z : CURRENT_BG_POS_Z - 2);
    }

    public void SetOnMapNodeTap(Action<int, int> callback)
    {
        _OnMapNodeTap = callback;
    }

    /// <summary>
    /// When no callback is set, taps are ignored.
    /// </summary>
    private void mapNodeTap(int missionID, int campaignID)
    {
        if (_OnMapNodeTap != null)
        {
            _OnMapNodeTap(missionID, campaignID);
        }
    }

    /// <summary>
    /// Plays the changes recorded by OnScrollEnd and is meant to run as a coroutine after Init.
    /// First comes the ink path and unlock for a newly unlocked node, with a scroll to its campaign
    /// beforehand if that campaign was unlocked too. Then comes the mastery badge transition. Each
    /// stage waits for the one before it.
    /// </summary>
    public IEnumerator UnlockRoutine()
    {
        if (_unlockedNode != null)
        {
            // In case this is called more than once
            _unlockedMissionID = 0;

            // First unlock the campaign, if any
            if (_unlockedCampaign)
            {
                // Draw ink line on previous node
                MapNodeView previousNode = CurrentCampaignView.Nodes[CurrentCampaignView.Nodes.Length - 1];
                // The map started on the campaign before the new one (see Init), so the current
                // view's last node is the one whose path leads out.
                yield return StartCoroutine(previousNode.ShowOutPathRoutine());

                int index = Campaigns.FindIndex(x => x.ID == _unlockedCampaign.CampaignID);
                // The unlock tween is built before the scroll but played only after it, so the
                // campaign opens once it is in view.
                AbstractGoTween tween = _unlockedCampaign.UnlockTween();
                yield return StartCoroutine(ScrollToIndex(index));
                tween.play();
                // Waits for the tween's duration rather than a completion callback.
                yield return new WaitForSeconds(tween.duration);

                _unlockedCampaign = null;
            }
            else
            {
                // Draw ink line on previous node
                if (_unlockedNode.PreviousNode)
                {
                    yield return StartCoroutine(_unlockedNode.PreviousNode.ShowOutPathRoutine());
                }
            }

            // Draw ink line on this node
            yield return StartCoroutine(_unlockedNode.ShowInPathRoutine());

            // Unlock node
            yield return StartCoroutine(_unlockedNode.UnlockRoutine());
            // Cleared so the same node is not animated twice.
            _unlockedNode = null;
        }

        if (_masteryNode != null)
        {
            // In case this is called more than once
            _masteryMissionID = 0;
            AbstractGoTween tween = null;

            // Picks the transition matching the recorded mastery. Any other value gives no tween
            // and only clears the node.
            switch (_masteryNode.Mastery)
            {
                case 3:
                    tween = _masteryNode.MasteryBronzeToSilverTween();
                    break;
                case 6:
                    tween = _masteryNode.MasterySilverToGoldTween();
                    break;
                case 9:
                    tween = _masteryNode.MasteryGoldCompleteTween();
                    break;
            }

            if (tween != null)
            {
                tween.play();
                yield return new WaitForSeconds(tween.duration);
            }

            _masteryNode = null;
        }
    }

    public void OnDragStart()
    {
    }

    /// <summary>
    /// Any horizontal swipe moves exactly one campaign: negative x goes to the previous index,
    /// positive x to the next, and no swipe snaps to the nearest campaign.
    /// </summary>
    public void OnDragEnd()
    {
        Vector2 swipe = Container.GetComponent<tk2dUIDragItem>().swipeVector;

        if (swipe.x < 0)
        {
            StartCoroutine(ScrollLeft());
        }
        else if (swipe.x > 0)
        {
            StartCoroutine(ScrollRight());
        }
        else
        {
            StartCoroutine(ScrollToClosest());
        }
    }

    public void OnDragMove()
    {
        // Clamp the scroller if it goes too far
        if (Container.localPosition.x > CampaignWidth * .5f)
        {
            Container.localPosition = new Vector3(CampaignWidth * .5f, 0, 0);
        }
        else if (Container.localPosition.x < -CampaignWidth * (Campaigns.Count - .5f))
        {
            Container.localPosition = new Vector3(-CampaignWidth * (Campaigns.Count - .5f), 0, 0);
        }

        OnScrollUpdate();
    }

    public void ScrollToNextCampaign(Action callback = null)
    {
        StartCoroutine(ScrollRight(callback));
    }

    public void ScrollToPreviousCampaign(Action callback = null)
    {
        StartCoroutine(ScrollLeft(callback));
    }

    /// <summary>
    /// Scrolls the campaign view one to the left.
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    private IEnumerator ScrollLeft(Action callback = null)
    {
        return ScrollToIndex(CurrentCampaignIndex - 1, callback);
    }

    /// <summary>
    /// Scrolls the campaign view one to the right.
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    private IEnumerator ScrollRight(Action callback = null)
    {
        return ScrollToIndex(CurrentCampaignIndex + 1, callback);
    }

    /// <summary>
    /// Closest campaign is determined by dividing the x position of the Container
    /// by the width of the campaign.
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    private IEnumerator ScrollToClosest(Action callback = null)
    {
        // Rounds the fractional position: a Container x of -37 with width 10 gives 3.7, so index
        // 4.
        return ScrollToIndex(Mathf.RoundToInt(-Container.localPosition.x / CampaignWidth), callback);
    }

    /// <summary>
    /// Smoothly scrolls to the campaign at the index passed in.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    private IEnumerator ScrollToIndex(int index, Action callback = null)
    {
        // Out-of-range targets clamp to the ends, so scrolling left at index 0 just settles back
        // on 0.
        index = Mathf.Clamp(index, 0, Campaigns.Count - 1);
        // Snapshot of _scrollVersion. If GoToIndex bumps it during the wait, the end-of-scroll
        // update below is skipped.
        int scrollVersion = _scrollVersion;
        float targetPosX = -(CampaignWidth * index);
        float currentPosX = Container.localPosition.x;

        // Moves at 25 units per second with a 0.1 s floor, so one campaign of width 10 takes 0.4
        // s.
        float duration = Mathf.Max(Mathf.Abs(targetPosX - currentPosX) / 25.0f, 0.1f);


        // Disable map input during transition between missions.
        Container.GetComponent<tk2dUIItem>().enabled = false;

        GoTween tween = new GoTween(Container,
                                    duration,
                                    new GoTweenConfig()
                                    .localPosition(new Vector3(targetPosX, 0, 0), false)
                                    .setEaseType(GoEaseType.QuadInOut));
        // Each tween step reruns OnScrollUpdate so the fades and title frames follow the movement.
        tween.setOnUpdateHandler((x) => { OnScrollUpdate(); });
        Go.addTween(tween);

        yield return new WaitForSeconds(duration);

        Container.GetComponent<tk2dUIItem>().enabled = true;

        if (scrollVersion == _scrollVersion)
        {
            CurrentCampaignIndex = index;
            OnScrollEnd();
        }

        // The callback runs even when the scroll was superseded by GoToIndex.
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Jumps without animation: it cancels any running scroll tween, invalidates pending
    /// ScrollToIndex coroutines and lays out the target index. Out-of-range indices are ignored.
    /// </summary>
    public void GoToIndex(int targetIndex)
    {
        if (targetIndex < 0 || targetIndex > Campaigns.Count - 1)
        {
            return;
        }

        Go.killAllTweensWithTarget(Container);
        _scrollVersion++;

        CurrentCampaignIndex = targetIndex;
        OnScrollEnd();
    }

    public void GoToCampaign(int CampaignID)
    {
        // Running tweens are killed even when no campaign has CampaignID; in that case the index
        // is left as it was.
        Go.killAllTweensWithTarget(Container);
        
        int campaignIndex = Campaigns.FindIndex(x => x.ID == CampaignID);

        if (campaignIndex >= 0)
        {
            GoToIndex(campaignIndex);
        }
    }

    /// <summary>
    /// The movement runs in the started coroutine. The returned tween only carries a 1-second
    /// QuadInOut timing, with no property to animate.
    /// </summary>
    public AbstractGoTween ScrollLeftTween()
    {
        StartCoroutine(ScrollLeft());
        return new GoTween(Container.transform,
                           1.0f,
                           new GoTweenConfig()
                           .setEaseType(GoEaseType.QuadInOut));
    }

    public AbstractGoTween ScrollRightTween()
    {
        StartCoroutine(ScrollRight());
        return new GoTween(Container.transform,
                           1.0f,
                           new GoTweenConfig()
                           .setEaseType(GoEaseType.QuadInOut));
    }

    /// <summary>
    /// First checks which page the scroller is on, and determines if the left/right
    /// buttons are available or not.
    /// </summary>
    private void updateMapUI()
    {
        PreviousButton.gameObject.SetActive(CurrentCampaignIndex > 0);
        NextButton.gameObject.SetActive(CurrentCampaignIndex < Campaigns.Count - 1);
    }

    /// <summary>
    /// Updates each background and title frame. If the campaign isn't the same,
    /// initialize it.
    /// </summary>
    private void updateCampaignDisplay()
    {
        if (_oddIndex >= 0)
        {
            OddTitleFrame.gameObject.SetActive(true);
            OddBackgroundContainer.gameObject.SetActive(true);
            OddSky.gameObject.SetActive(true);

            // A set is reinitialised only when its campaign changes, since this runs on every
            // scroll update.
            if (Campaigns[_oddIndex].ID != OddTitleFrame.CampaignID)
            {
                OddTitleFrame.Init(Campaigns[_oddIndex], 0);
                setBackground(OddSky, OddBackgroundContainer, Campaigns[_oddIndex], Campaigns[_oddIndex].SkyImage);
            }
        }
        else
        {
            OddTitleFrame.gameObject.SetActive(false);
            OddBackgroundContainer.gameObject.SetActive(false);
            OddSky.gameObject.SetActive(false);
        }

        if (_evenIndex >= 0)
        {
            EvenTitleFrame.gameObject.SetActive(true);
            EvenBackgroundContainer.gameObject.SetActive(true);
            EvenSky.gameObject.SetActive(true);

            if (Campaigns[_evenIndex].ID != EvenTitleFrame.CampaignID)
            {
                EvenTitleFrame.Init(Campaigns[_evenIndex], 0);
                setBackground(EvenSky, EvenBackgroundContainer, Campaigns[_evenIndex], Campaigns[_evenIndex].SkyImage);
            }
        }
        else
        {
            EvenTitleFrame.gameObject.SetActive(false);
            EvenBackgroundContainer.gameObject.SetActive(false);
            EvenSky.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the sky image from the bundle; once loaded, the sky image is
    /// only replaced if it differs from the current one.
    /// </summary>
    /// <param name="skySprite"></param>
    /// <param name="backgroundContainer"></param>
    /// <param name="campaign"></param>
    /// <param name="skyImage"></param>
    private void setBackground(tk2dTiledSprite skySprite, MapBackground backgroundContainer, Campaign campaign, string skyImage)
    {
        // Lowercases the first character and adds the prefix, so Forest becomes sky_forest.
        // skyImage must have at least one character, or Substring throws.
        string skyImageName = "sky_" + skyImage.Substring(0, 1).ToLower() + skyImage.Substring(1);
        // Once the bundle sprite is set, the callback switches to CampaignSpriteCollection if the
        // sprite does not carry the expected name.
        ScreenUtil.SetSprite(skySprite, skyImageName, campaign.BundleID, "Islands", delegate(tk2dBaseSprite tk2DBaseSprite)
        {
            if (skySprite.CurrentSprite.name != skyImageName)
            {
                skySprite.SetSprite(CampaignSpriteCollection, skyImageName);
            }
        });

        backgroundContainer.Init(campaign);
    }
}
