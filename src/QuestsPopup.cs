/*
 * Lists every achievement as a scrollable column of quest views. The player can expand a quest
 * into its sub-quests or jump to where a quest is played. Init builds one view per achievement in
 * a fixed order and can scroll to and highlight one of them. OnAfterShow and OnHide add and remove
 * the tutorial and DISPLAY_MULTI_QUEST listeners as a pair. ShowQuestDetails edits the layout
 * container in place, so quests, subQuests and currentExpandedQuest must stay in step with what
 * the container holds.
 */
using UnityEngine;
using CardBabies.Data;
using System.Collections.Generic;
using System.Linq;

public class QuestsPopup : Popup
{
    public tk2dUIScrollableArea QuestsScroller;
    public tk2dUILayoutContainerSizer QuestsContainer;
    public GameObject QuestPrefab;
    public GameObject SubQuestPrefab;

    /// <summary>
    /// Top-level views in display order; while nothing is expanded, their indexes match their
    /// positions in the container.
    /// </summary>
    private List<QuestView> quests;
    private List<QuestView> subQuests;

    /// <summary>
    /// The quest whose sub-quests are currently inserted below it, or null when the list is
    /// collapsed.
    /// </summary>
    private QuestView currentExpandedQuest;

    public QuestsPopup Init(int highlightedQuestID = -1)
    {
        base.Init();

        quests = new List<QuestView>();
        subQuests = new List<QuestView>();

        currentExpandedQuest = null;

        // defining quests order explicitly using the quest.Order field
        var questsData = Managers.Achievement.GetAllAchievements();
        // Order decides first and ID breaks ties. Order 1 with ID 42 gives 10042, which sorts
        // before Order 2 with ID 5 at 20005.
        questsData =
            questsData
                .OrderBy(x => x.Order * 10000 + x.ID)
                .ToList();

        foreach (var data in questsData)
        {
            QuestView view = Instantiate(QuestPrefab).GetComponent<QuestView>();
            view.initialize(data, true);
            view.SetOnShowInfo(questID =>
            {
                HandleQuestAction(questID);
            });

            view.gameObject.name = "Quest" + data.ID;

            // During the tutorial each quest view is registered so the tutorial can point at it.
            if (Managers.Tutorial.IsActive)
            {
                Managers.Tutorial.SetHighlightable(view.gameObject);
            }

            QuestsContainer.AddLayout(view.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());

            quests.Add(view);
        }

        // The scroll length is taken from the container only after every view has been added, so
        // it covers the full list.
        QuestsScroller.ContentLength = QuestsContainer.GetInnerSize().y;

        if (highlightedQuestID != -1)
        {
            HighlightQuest(highlightedQuestID);
        }

        // These run after the views have already been initialized from the achievement data.
        Managers.Achievement.MarkSeenAllAchievements();
        Managers.Achievement.SetProgressCheckpointForAllAchievements();

        return this;
    }

    public override void OnAfterShow()
    {
        base.OnAfterShow();

        Messenger<TutorialAction>.AddListener("TUTORIAL_ACTION", OnTutorialAction);
        Messenger<int>.AddListener("DISPLAY_MULTI_QUEST", ShowQuestDetails);

        if (Managers.Tutorial.IsActive)
        {
            Managers.Tutorial.EventTriggered("questsOpened");
        }

        foreach (QuestView view in quests)
        {
            view.AnimateProgress();
        }
    }

    public override void OnHide()
    {
        base.OnHide();

        Messenger<TutorialAction>.RemoveListener("TUTORIAL_ACTION", OnTutorialAction);
        Messenger<int>.RemoveListener("DISPLAY_MULTI_QUEST", ShowQuestDetails);
    }

    public void HighlightQuest(int questID)
    {
        foreach (tk2dUILayoutItem item in QuestsContainer.layoutItems)
        {
            // Only the first view with a matching ID is scrolled to and highlighted.
            if (item.gameObj.GetComponent<QuestView>().questID == questID)
            {
                // Turns the item's position into a scroll offset clamped to the scrollable range.
                // An item at y -12 with margin 1 gives 11; with content 30 and a visible area of
                // 10 the limit is 20, so 11 stands. An offset of 0 leaves the scroll where it is.
                float highlightedPos = -(float)item.gameObj.transform.localPosition.y - QuestsContainer.margin.y;
                float maxScrollPos = Mathf.Max(QuestsScroller.ContentLength - QuestsScroller.VisibleAreaLength, 0);
                highlightedPos = Mathf.Min(Mathf.Max(highlightedPos, 0), maxScrollPos);

                if (highlightedPos > 0)
                {
                    Vector3 scrollPos = QuestsScroller.contentContainer.transform.localPosition;
                    scrollPos.y = highlightedPos;
                    QuestsScroller.contentContainer.transform.localPosition = scrollPos;
                }

                item.gameObj.GetComponent<QuestView>().Frame.SetSprite("btn_yellow");

                break;
            }
        }
    }

    void OnTutorialAction(TutorialAction action)
    {
        switch (action.Name)
        {
            case "goToQuest":
                HandleQuestAction(1002);
                break;
        }
    }

    public void ShowQuestDetails(int questID)
    {
        // Collapse first: the sub-quest views are removed and destroyed, and the expanded quest is
        // put back at its index in quests.
        if (currentExpandedQuest != null)
        {
            currentExpandedQuest.transform.SetParent(null);
            QuestsContainer.RemoveLayout(currentExpandedQuest.GetComponent<tk2dUILayout>());

            foreach (QuestView v in subQuests)
            {
                v.transform.SetParent(null);
                QuestsContainer.RemoveLayout(v.GetComponent<tk2dUILayout>());

                Destroy(v.gameObject);
            }

            subQuests.Clear();

            int idx = quests.IndexOf(currentExpandedQuest);
            QuestsContainer.AddLayoutAtIndex(currentExpandedQuest.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem(), idx);

            // Tapping the quest that is already expanded keeps it set here. That sends control to
            // the else branch, so the list simply stays collapsed.
            if (currentExpandedQuest.questID != questID)
            {
                currentExpandedQuest = null;
            }
        }

        if (currentExpandedQuest == null)
        {
            currentExpandedQuest = quests.Find(x => x.questID == questID);

            if (currentExpandedQuest != null)
            {
                int idx = quests.FindIndex(x => x.questID == questID);

                // Sub-quests are inserted from the quest's own index onward, and the quest is
                // reinserted at that index afterwards, so it ends up directly above them.
                int targetPos = idx;

                currentExpandedQuest.transform.SetParent(null);
                QuestsContainer.RemoveLayout(currentExpandedQuest.GetComponent<tk2dUILayout>());

                var quest = currentExpandedQuest.model.SubQuests;
                // Sorted by Status, so sub-quests appear grouped by status value; null entries are
                // skipped below.
                quest = quest.OrderBy(x => x.Status).ToList();

                foreach (var data in quest)
                {
                    if (data == null)
                    {
                        continue;
                    }

                    QuestView view = Instantiate(SubQuestPrefab).GetComponent<QuestView>();
                    view.initialize(data, false);
                    view.SubQuestIndicator.gameObject.SetActive(true);
                    // The first sub-quest gets a short indicator of height 75 and each later one
                    // 175.
                    view.SubQuestIndicator.dimensions = new Vector2(29, (targetPos == idx) ? 75 : 175);
                    view.SetOnShowInfo(subQuestID =>
                    {
                        var data2 = Managers.Achievement.GetAchievement(subQuestID);

                        if (data2 != null)
                        {
                            // Tapping a sub-quest of type 13 does nothing; any other type goes to
                            // where that quest is played.
                            if (data2.Type != 13)
                            {
                                data2.GoToQuest();
                            }
                        }
                    });
                    QuestsContainer.AddLayoutAtIndex(view.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem(), targetPos);

                    view.transform.localPosition += new Vector3(0.3f, 0, 0);

                    targetPos++;

                    subQuests.Add(view);
                }

                QuestsContainer.AddLayoutAtIndex(currentExpandedQuest.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem(), idx);

                QuestsScroller.ContentLength = QuestsContainer.GetInnerSize().y;

                // Same clamp as in HighlightQuest, but here the scroll is tweened over 0.25 s
                // instead of set at once.
                float highlightedPos = -(float)currentExpandedQuest.transform.localPosition.y - QuestsContainer.margin.y;
                float maxScrollPos = Mathf.Max(QuestsScroller.ContentLength - QuestsScroller.VisibleAreaLength, 0);
                highlightedPos = Mathf.Min(Mathf.Max(highlightedPos, 0), maxScrollPos);

                if (highlightedPos > 0)
                {
                    Vector3 scrollPos = QuestsScroller.contentContainer.transform.localPosition;
                    scrollPos.y = highlightedPos;
                    Go.addTween(new GoTween(QuestsScroller.contentContainer.transform, 0.25f, new GoTweenConfig().localPosition(scrollPos).setEaseType(GoEaseType.QuadInOut)));
                }
            }
        }
        else
        {
            currentExpandedQuest = null;
            // Collapsing shrinks the content, so the scroll length is recomputed.
            QuestsScroller.ContentLength = QuestsContainer.GetInnerSize().y;
        }
    }

    public void HandleQuestAction(int questID)
    {
        ServiceAchievementData questData = Managers.Achievement.GetAchievement(questID);

        if (questData == null)
        {
            Debug.LogError("Cannot find Quest ID=" + questID);

            return;
        }

        // The popup hides for every quest type except 13, which leaves it open.
        if (questData.Type != 13)
        {
            Hide();
        }

        // When the manager shows a start dialog, the dialog's callback goes to the quest directly
        // and skips the nav tracking. Otherwise GoToQuest both tracks and goes.
        if (Managers.Achievement.DisplayDialog(questData.AchievementID, "start", () => questData.GoToQuest()))
        {
        }
        else
        {
            GoToQuest(questData.AchievementID);
        }

        return;
    }

    public void GoToQuest(int questID)
    {
        ServiceAchievementData achievement = Managers.Achievement.GetAchievement(questID);

        trackNavAction(questID);

        achievement.GoToQuest();

        return;
    }

    #region [ tracking ]

    private void NavigateTo(TScreen nextScreen, Dictionary<string, string> screenParams = null)
    {
        Managers.Screen.NavigateTo(nextScreen, screenParams);
    }

    private void trackNavAction(int questID)
    {
        // Sends a nav_actions analytics event carrying the quest ID, with home_screen as the
        // origin.
        Managers.Analytics.SendBasicEvent("nav_actions", new Dictionary<string, object> {
            { "nav_element_name", "quest" },
            { "sub_nav_element_name", questID.ToString() },
            { "origin", "home_screen" }
        });
    }

    #endregion
}
