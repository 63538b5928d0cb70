/*
 * Plays the quest-complete celebration for one achievement. It scales in, asks the achievement
 * manager to complete the quest, and picks what happens on hide from the reply: a reward popup, or
 * straight to the after-rewards callback. Init must run before Show, because it stores the quest
 * data the later steps read.
 */
using UnityEngine;
using CardBabies.Data;

public class QuestCompletePopup : Popup
{
    public QuestView Quest;
    public Transform Contents;

    private ServiceAchievementData questData;
    private System.Action<QuestCompletePopup> _onAfterRewards;

    public QuestCompletePopup Init(ServiceAchievementData questData)
    {
        base.Init();

        // Custom pop lets the PopInAnimation and PopOutAnimation overrides below drive the
        // scaling.
        PopAnimation = TPopAnimation.Custom;

        ShowSound = "UI/cardbabies_quest_complete";
        HideSound = string.Empty;

        Quest.initialize(questData, true);

        this.questData = questData;

        return this;
    }

    /// <summary>
    /// Shrinks Contents rather than the whole popup: up to 1.1 over 0.075 s, then down to 0.5 over
    /// 0.1 s.
    /// </summary>
    public override AbstractGoTween PopOutAnimation()
    {
        GoTweenChain popOutChain = new GoTweenChain();

        GoTween popOutUp1 = new GoTween(Contents, 0.075f, new GoTweenConfig().scale(new Vector3(1.1f, 1.1f, 1.1f)).setEaseType(GoEaseType.QuadOut));
        GoTween popOutDown1 = new GoTween(Contents, 0.10f, new GoTweenConfig().scale(new Vector3(0.5f, 0.5f, 0.5f)).setEaseType(GoEaseType.QuadIn));

        popOutChain.append(popOutUp1).append(popOutDown1);

        return popOutChain;
    }

    public override AbstractGoTween PopInAnimation()
    {
        // Starts from half size so the chain grows to 1.1 in 0.1 s and then settles at 1.0 in
        // 0.075 s.
        transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        GoTween popInUp1 = new GoTween(transform, 0.10f, new GoTweenConfig().scale(new Vector3(1.1f, 1.1f, 1.1f)).setEaseType(GoEaseType.QuadIn));
        GoTween popInDown1 = new GoTween(transform, 0.075f, new GoTweenConfig().scale(new Vector3(1f, 1f, 1f)).setEaseType(GoEaseType.QuadOut));

        GoTweenChain popInChain = new GoTweenChain();

        popInChain.append(popInUp1).append(popInDown1);

        return popInChain;
    }

    public override void OnAfterShow()
    {
        base.OnAfterShow();

        // Touch stays off until the completion reply arrives, so the popup cannot be closed before
        // its hide handler is chosen.
        IsTouchEnabled = false;

        Managers.Achievement.CompleteAchievement(questData.AchievementID, OnCompleteAchievement);
        Quest.AnimateProgress();
    }

    void OnCompleteAchievement(CompleteAchievementResponse response)
    {
        IsTouchEnabled = true;
        if (!response.Response.Result)
        {
            // On failure no rewards are shown; hiding only runs the after-rewards callback.
            setOnBeforeHide(x => { if (_onAfterRewards != null) _onAfterRewards(this); });
            return;
        }

        setOnBeforeHide(x => ShowRewards());

        // Newly granted cards are appended to the quest's reward list so the reward popup lists
        // them too.
        foreach (ServiceDeckCardData card in response.NewCards)
        {
            questData.Reward.Cards.Add(card.CardID);
        }

        Debug.Log(response.Response.Result ? "Quest Complete Success:" + questData.Name : "Quest Complete Fail:" + questData.Name);
    }

    private void ShowRewards()
    {
        RewardPopup popup = Managers.Popup.Load<RewardPopup>(null).Init(
            questData.Reward, null, false, null, "Quest Rewards", true
        );

        popup.setOnHide(a =>
        {
            Messenger.Broadcast("ACHIEVEMENTS_UPDATED");

            int nextQuestID = Managers.Achievement.GetNextAchievementID();
            if (nextQuestID > 0)
            {
                Messenger<int>.Broadcast("ACHIEVEMENT_PROGRESS_UPDATED", nextQuestID);
            }

            // The after-rewards callback runs only once the reward popup has closed and the update
            // broadcasts have gone out.
            if (_onAfterRewards != null) _onAfterRewards(this);
        });

        popup.ShowNext();
    }

    public void setOnAfterRewards(System.Action<QuestCompletePopup> action)
    {
        _onAfterRewards = action;
    }
}
