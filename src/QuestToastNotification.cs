/*
 * Queues achievements that become newly eligible and slides in a toast for each one, one at a
 * time. Progress messages add unseen IDs to the queue and start ShowUpdated, whose isActive flag
 * lets only one display loop run. A running loop picks up IDs added later because it rechecks the
 * queue on each pass. Display waits while a popup is open and stops on the combat, pre-combat and
 * intro screens, leaving the rest queued until the next trigger. Disabling the component or
 * loading a scene stops the loop and clears the flag; a scene load also parks the view and
 * restarts the loop.
 */
using System.Collections;
using System.Collections.Generic;
using CardBabies.Data;
using UnityEngine;

public class QuestToastNotification : MonoBehaviour
{
    [SerializeField]
    private QuestView questView;

    [SerializeField]
    private float displayDuration = 4;

    [SerializeField]
    private float animationDuration = 0.25f;

    [SerializeField]
    private Transform hiddenTransform;

    [SerializeField]
    private Transform activeTransform;

    /// <summary>
    /// Created on demand by SetupAchievementList, because a progress message can arrive after
    /// OnEnable but before Start.
    /// </summary>
    private List<int> achievementsToDisplay = null;

    private bool isActive = false;

    private void OnEnable()
    {
        Messenger<int>.AddListener("ACHIEVEMENT_PROGRESS_UPDATED", this.OnAchievementUpdated);
        StartCoroutine(this.ShowUpdated());
    }

    private void OnDisable()
    {
        Messenger<int>.RemoveListener("ACHIEVEMENT_PROGRESS_UPDATED", this.OnAchievementUpdated);
        StopAllCoroutines();
        this.isActive = false;
    }

    private void Start()
    {
        SetupAchievementList();
        this.isActive = false;
        this.questView.gameObject.SetActive(false);
        this.questView.SetOnShowInfo((questID) =>
        {
            Messenger<int>.Broadcast("DISPLAY_ACHIEVEMENTS_POPUP", questID);
        });
    }

    /// <summary>
    /// Tweens are killed first so that a slide in progress cannot move the view after it is parked
    /// at the hidden position.
    /// </summary>
    void OnLevelWasLoaded()
    {
        Go.killAllTweensWithTarget(this.questView.transform);
        this.questView.transform.position = this.hiddenTransform.position;
        this.questView.gameObject.SetActive(false);
        StopAllCoroutines();
        this.isActive = false;
        StartCoroutine(this.ShowUpdated());
    }

    private void SetupAchievementList()
    {
        if (this.achievementsToDisplay == null)
        {
            achievementsToDisplay = new List<int>();
        }
    }

    private void OnAchievementUpdated(int achievement_id)
    {
        SetupAchievementList();

        // An ID already waiting is not added twice, and an ID the achievement manager does not
        // report as new is ignored.
        if ((!this.achievementsToDisplay.Contains(achievement_id)) &&
            Managers.Achievement.IsNewAchievement(achievement_id))
        {
            this.achievementsToDisplay.Add(achievement_id);
        }

        StartCoroutine(this.ShowUpdated());
    }

    /// <summary>
    ///     Helper function to show changes (if necessary).
    /// </summary>
    private IEnumerator ShowUpdated()
    {
        if (this.isActive == true)
        {
            yield break;
        }

        // Unity runs OnEnable before Start, so the first call can find no list yet and simply
        // ends.
        if (this.achievementsToDisplay == null)
        {
            yield break;
        }

        if (this.achievementsToDisplay.Count <= 0)
        {
            yield break;
        }

        this.isActive = true;
        yield return new WaitForSeconds(0.5f);

        while (this.achievementsToDisplay.Count > 0 && Managers.Screen.CurrentScreen != TScreen.Combat &&
               Managers.Screen.CurrentScreen != TScreen.PreCombatScene && Managers.Screen.CurrentScreen != TScreen.Intro)
        {
            if (Managers.Popup.popupIsOpen)
            {
                yield return new WaitForSeconds(1f);
            }
            else
            {
                int achievement_id = this.achievementsToDisplay[0];
                this.achievementsToDisplay.RemoveAt(0);

                ServiceAchievementData achievementData = Managers.Achievement.GetAchievement(achievement_id);
                if (achievementData == null)
                {
                    // An ID with no achievement record is dropped without a toast.
                    continue;
                }

                this.questView.initialize(achievementData, true);
                this.questView.gameObject.SetActive(true);

                this.Show();

                // Mark the achievement as 'old' and no longer
                // eligible to be displayed.
                Managers.Achievement.MarkOldAchievement(achievement_id);

                // With the defaults, each toast stays for 0.25 + 4 = 4.25 seconds before hiding,
                // and the next one starts 0.25 seconds after that.
                yield return new WaitForSeconds(this.animationDuration + this.displayDuration);

                this.Hide();

                yield return new WaitForSeconds(this.animationDuration);
            }
        }

        this.isActive = false;
    }

    private void Show()
    {
        this.questView.transform.position = this.hiddenTransform.position;

        this.questView.TitleText.text = this.questView.TitleText.text;

        Go.addTween(new GoTween(this.questView.transform, this.animationDuration,
            new GoTweenConfig().position(this.activeTransform.position).setEaseType(GoEaseType.QuadOut)));

        this.questView.AnimateProgress();

        Managers.Audio.PlaySound("UI/cardbabies_quest_progress");
    }

    private void Hide()
    {
        Go.addTween(new GoTween(this.questView.transform, this.animationDuration,
            new GoTweenConfig().position(this.hiddenTransform.position).setEaseType(GoEaseType.QuadIn)));
    }
}
