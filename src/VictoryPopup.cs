/*
 * Shows the victory screen. Init silences the popup sounds, loads the current deck commander's
 * victory portrait, and shows the rating reward only when there are nonzero arena points. Once the
 * popup is shown, a coroutine waits 0.5 seconds, starts the rating animation if it is visible,
 * reveals the continue button, and hides the popup 2 seconds later. A tapVictory tutorial action
 * hides it early.
 */
using System.Collections;
using CardBabies.Utils;
using UnityEngine;
using CardBabies.Data;

using System.Collections.Generic;

public class VictoryPopup : Popup
{
    public GameObject ContinueButton;

    public tk2dSprite CommanderPortrait;
    public RatingReward RatingReward;

    public VictoryPopup Init(ServiceRewardData rewardData)
    {
        base.Init();

        // Animation
        this.ShowSound = string.Empty;
        this.HideSound = string.Empty;
        
        // Player Deck Commander
        Card leader = Managers.Deck.CurrentDeckCommander.BaseCard;
        ScreenUtil.SetSprite(CommanderPortrait, leader.LeaderPictureVictoryFull, leader.BundleID, "LeadersBosses", null);

        // Rating
        if (rewardData != null && rewardData.ArenaPoints != 0)
        {
            this.RatingReward.gameObject.SetActive(true);
            this.RatingReward.init(rewardData.ArenaPoints, Managers.Arena.PlayerPvPData);
        }
        else
        {
            this.RatingReward.gameObject.SetActive(false);
        }

        Messenger<TutorialAction>.AddListener("TUTORIAL_ACTION", OnTutorialAction);
        return this;
    }

    void OnDestroy()
    {
        Messenger<TutorialAction>.RemoveListener("TUTORIAL_ACTION", OnTutorialAction);
    }
    
    private void OnTutorialAction(TutorialAction action)
    {
        switch (action.Name)
        {
            case "tapVictory":
                Hide();
                break;
        }
    }

    public override void OnAfterShow()
    {
        base.OnAfterShow();

        ContinueButton.SetActive(false);

        StartCoroutine(ShowRoutine());
    }

    public IEnumerator ShowRoutine()
    {
        yield return new WaitForSeconds(0.5f);

        if (this.RatingReward.gameObject.activeSelf)
        {
            StartCoroutine(this.RatingReward.AnimateRoutine());
        }

        ContinueButton.SetActive(true);

        yield return new WaitForSeconds(2f);

        Hide();
    }

    public override void OnHide()
    {
        // Stops ShowRoutine so that a manual or tutorial hide is not followed by the routine's own
        // later Hide call.
        StopAllCoroutines();
        base.OnHide();
    }
}
