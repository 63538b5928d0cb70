/*
 * Defeat screen. Init shows the current deck commander's defeat portrait, plus an arena rating
 * change when one is given. After showing, one coroutine loops three explosions with camera
 * shakes. Another, after 0.5 s, animates the rating and reveals Continue, then continues on its
 * own 2 s later. Continuing either hides the popup or only runs OnHide, which stops both
 * coroutines.
 */
using CardBabies.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DefeatPopup : Popup {
    public GameObject ContinueButton;
    public tk2dSprite Portrait;

    public TMPro.TextMeshPro[] EnergyCostTexts;
    public Transform[] EnergyIcons;

    public tk2dSpriteAnimator[] Explosions;

    public RatingReward RatingReward;

    private IEnumerator explosionAnimator;
    private CameraShake cameraShake;
    private bool _closeOnContinue;
        
    public DefeatPopup Init(ServiceRewardData rewardData, bool CloseOnContinue = true) {
        base.Init();

        ShowSound = string.Empty;
        HideSound = string.Empty;
        _closeOnContinue = CloseOnContinue;

        var commander = Managers.Deck.CurrentDeckCommander.BaseCard;

        ScreenUtil.SetSprite(Portrait, commander.LeaderPictureDefeatFull, commander.BundleID, "LeadersBosses");

        if (rewardData != null && rewardData.ArenaPoints != 0) {
            RatingReward.gameObject.SetActive(true);
            RatingReward.init(rewardData.ArenaPoints, Managers.Arena.PlayerPvPData);
        }
        else {
            RatingReward.gameObject.SetActive(false);
        }
        
        foreach(var explosion in Explosions) {
            explosion.gameObject.SetActive(false);
        }
        
        return this;
    }

    public override void OnAfterShow() {
        base.OnAfterShow();

        // Shake does nothing if the main camera has no CameraShake.
        cameraShake = Camera.main.GetComponent<CameraShake>();

        explosionAnimator = animateExplosions();

        ContinueButton.SetActive(false);
        StartCoroutine(ShowRoutine());

        StartCoroutine(explosionAnimator);
    }

    public IEnumerator ShowRoutine() {
        yield return new WaitForSeconds(0.5f);

        if(RatingReward.gameObject.activeSelf) {
            StartCoroutine(RatingReward.AnimateRoutine());
        }

        ContinueButton.SetActive(true);

        yield return new WaitForSeconds(2f);

        // Auto-continues at 2.5 s, by which time the explosion loop has fired at 0.5, 1.3 and 1.75
        // s.
        OnContinue();
    }

    public void OnContinue() {
        // With CloseOnContinue false the popup stays shown; only OnHide runs, which stops the
        // coroutines.
        if (_closeOnContinue)
            Hide();
        else
            OnHide();       
    }

    public override void OnHide() {
        // Stops the endless explosion loop and ShowRoutine, which would otherwise keep running.
        StopAllCoroutines();
        base.OnHide();
    }

    /// <summary>
    /// Needs at least three Explosions. One cycle takes 0.5 + 0.8 + 0.45 + 1 + 2 = 4.75 s, with
    /// explosions at 0.5, 1.3 and 1.75 s and all of them hidden at 2.75 s.
    /// </summary>
    IEnumerator animateExplosions() {
        while(true) {
            yield return new WaitForSeconds(0.5f);

            Explosions[0].gameObject.SetActive(true);
            Explosions[0].Play();
            Shake(0.3f);

            yield return new WaitForSeconds(0.6f);
            yield return new WaitForSeconds(0.2f);

            Explosions[1].gameObject.SetActive(true);
            Explosions[1].Play();
            Shake(0.2f);

            yield return new WaitForSeconds(0.4f);
            yield return new WaitForSeconds(0.05f);

            Explosions[2].gameObject.SetActive(true);
            Explosions[2].Play();
            Shake(0.2f);

            yield return new WaitForSeconds(1f);

            foreach(var explosion in Explosions) {
                explosion.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(2f);
        }
    }

    private void Shake(float duration) {
        if(cameraShake == null) {
            return;
        }

        cameraShake.Shake(duration, 0.2f);
    }
}
