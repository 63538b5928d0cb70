/*
 * Shows one research slot, identified by Index, in one of four states. The state is decided by
 * whether the combo manager has a researched combo for the slot, its remaining time, and the
 * player's slot limit. Update runs a local countdown and calls Refresh on each whole-second
 * boundary to read the real time again. OpenDoor and CloseDoor run pod animations as coroutines
 * and invoke a callback when they finish.
 */
using CardBabies.Utils;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class ResearchSlot : MonoBehaviour
{
    public enum ResearchStatus {locked, empty, inProgress, complete};

    /// <summary>
    /// Compared against MaxResearchSlots, so slots 1 through that maximum are unlocked.
    /// </summary>
    public int Index = 1;
    public ResearchStatus Status { get; private set; }

    public Action<ResearchSlot> OnClick { get; set; }

    /// <summary>
    /// Reads and writes the enabled flag of the tk2dUIItem on the same object, which must be
    /// present.
    /// </summary>
    public bool touchEnabled
    {
        get { return GetComponent<tk2dUIItem>().enabled; }
        set { GetComponent<tk2dUIItem>().enabled = value; }
    }

    public Animator PodAnimator;
    public TextMeshPro StatusText;
    public tk2dSprite Lock;
    public tk2dSprite StatusButton;
    public tk2dSprite ProgressFill;
    public tk2dSprite ProgressEdge;
    public tk2dUIMask ProgressMask;
    /// <summary>
    /// The local x positions of the progress mask and edge at 0% and 100% progress.
    /// </summary>
    public float ProgressMinPosX = -0.96f;
    public float ProgressMaxPosX = 0.92f;
    /// <summary>
    /// Seconds left as of the last Refresh, counted down locally in Update between refreshes.
    /// </summary>
    float researchTimeRemaining;

    void Start()
    {
        researchTimeRemaining = 0.0f;
        Refresh();

        if (Status == ResearchStatus.inProgress)
        {
            PodAnimator.Play("ResearchInProgress");
        }
    }

    void Update()
    {
        if (Status == ResearchStatus.inProgress && researchTimeRemaining > 0.0f)
        {
            // Refresh runs only when a whole second is crossed. Example: 12.3 left with a 0.5
            // frame floors to 11, below 12, so the time is read again from the manager; otherwise
            // the frame time is subtracted. Once Refresh reports 0 the status becomes complete and
            // the countdown stops.
            if (Mathf.Floor(researchTimeRemaining - Time.deltaTime) < Mathf.Floor(researchTimeRemaining))
                Refresh();
            else
                researchTimeRemaining -= Time.deltaTime;
        }
    }

    public void Refresh()
    {
        if (Managers.Combo.GetResearchedCombo(Index) != null)
        {
            researchTimeRemaining = Managers.Combo.GetResearchTimeLeft(Index);

            // Completion is detected only when the manager returns exactly 0.
            if (researchTimeRemaining == 0)
            {
                StatusText.text = "READY!";
                Lock.gameObject.SetActive(false);
                StatusButton.SetSprite("Research_Menu_green_button");
                ProgressFill.gameObject.SetActive(false);
                ProgressEdge.gameObject.SetActive(false);
                Status = ResearchStatus.complete;

                PodAnimator.Play("ResearchComplete");
            }
            else
            {
                researchTimeRemaining = Managers.Combo.GetResearchTimeLeft(Index);
                TimeSpan timeSpan = TimeSpan.FromSeconds(researchTimeRemaining);
                StatusText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

                Lock.gameObject.SetActive(false);
                StatusButton.SetSprite("Research_Menu_grey_button");
                ProgressFill.gameObject.SetActive(true);

                // calculate research progress
                float totalResearchTime = Managers.Combo.GetResearchTime(Managers.Combo.GetResearchedCombo(Index));
                // Example: total 3600 and 900 left give 0.75. With the default range of 1.88 the
                // mask moves to -0.96 + 1.41 = 0.45. Max clamps only the low end.
                float researchPercentComplete = (totalResearchTime - researchTimeRemaining)/totalResearchTime;

                // calculate progress bar position and size
                float researchProgressRange = ProgressMaxPosX - ProgressMinPosX;
                float researchProgressPosition = Mathf.Max(ProgressMinPosX + (researchProgressRange * researchPercentComplete), ProgressMinPosX);
                // The edge sprite is shown only between 5% and 95% progress.
                ProgressEdge.gameObject.SetActive(researchPercentComplete > 0.05f && researchPercentComplete < 0.95f);
                ProgressMask.transform.localPosition = new Vector3(researchProgressPosition, ProgressMask.transform.localPosition.y, ProgressMask.transform.localPosition.z);
                ProgressEdge.transform.localPosition = new Vector3(researchProgressPosition, ProgressEdge.transform.localPosition.y, ProgressEdge.transform.localPosition.z);

                Status = ResearchStatus.inProgress;
            }
        }
        else if (Index > Managers.Player.MaxResearchSlots)
        {
            // With no combo in progress, a slot whose Index exceeds the player's maximum is
            // locked.
            StatusText.text = string.Empty;
            Lock.gameObject.SetActive(true);
            StatusButton.SetSprite("Research_Menu_grey_button");
            ProgressFill.gameObject.SetActive(false);
            ProgressEdge.gameObject.SetActive(false);
            Status = ResearchStatus.locked;

            PodAnimator.Play("Locked");
        }
        else
        {
            // An unlocked slot with no combo is empty and invites research.
            StatusText.text = "Research";
            Lock.gameObject.SetActive(false);
            StatusButton.SetSprite("Research_Menu_blue_button");
            ProgressFill.gameObject.SetActive(false);
            ProgressEdge.gameObject.SetActive(false);
            Status = ResearchStatus.empty;

            PodAnimator.Play("Empty");
        }
    }

    public void OpenDoor(Action<ResearchSlot> callback = null)
    {
        StartCoroutine(EndResearch(callback));
    }

    IEnumerator EndResearch(Action<ResearchSlot> callback = null)
    {
        // Open door
        PodAnimator.Play("RevealCard");

        // Wait until the animation is complete
        AnimatorStateInfo state;

        // Yields at least one frame, then polls every frame until the base layer is no longer in
        // the RevealCard state.
        do
        {
            yield return null;
            state = PodAnimator.GetCurrentAnimatorStateInfo(0); // 0 is the base layer
        } while (state.IsName("Base.RevealCard"));

        // Add an extra delay to allow the player to see the new card with the door open a bit first
        yield return new WaitForSeconds(0.5f);

        // Send animation completed event
        if (callback != null)
            callback(this);
    }

    public void CloseDoor(Action<ResearchSlot> callback = null)
    {
        StartCoroutine(StartResearch(callback));
    }

    /// <summary>
    /// The order is reversed from EndResearch: the 0.5s pause comes before the door closes rather
    /// than after.
    /// </summary>
    IEnumerator StartResearch(Action<ResearchSlot> callback = null)
    {
        // Add an extra delay to allow the player to see the new card with the door open a bit first
        yield return new WaitForSeconds(0.5f);

        // Close door
        PodAnimator.Play("StartResearch");

        // Wait until the animation is complete
        AnimatorStateInfo state;

        do
        {
            yield return null;
            state = PodAnimator.GetCurrentAnimatorStateInfo(0); // 0 is the base layer
        } while (state.IsName("Base.StartResearch"));

        // Send animation completed event
        if (callback != null)
            callback(this);
    }

    /// <summary>
    /// Forwards the click to OnClick when one is set; otherwise does nothing.
    /// </summary>
    void OnClickHandler()
    {
        if (OnClick != null)
            OnClick(this);
    }
}
