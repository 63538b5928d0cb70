/*
 * Keeps an energy progress bar and a countdown label in step with the player's energy. Update
 * polls the player every frame. A change in the recharge time redraws or hides the countdown, and
 * a change in energy or its maximum calls updateDisplay while no animation is running.
 * updateDisplay sets the bar directly on its first call, which comes from Start, and animates it
 * on every later call; the COMBAT_STARTED message also triggers it. A tap opens the recharge popup
 * unless energy is full.
 */
using System.Collections;
using CardBabies.Data;
using UnityEngine;
using System.Collections.Generic;

public class PvEBar : tk2dUIProgressBar
{
    public TMPro.TextMeshPro TimeText;
    public GameObject TimeFrame;

    private System.Action _OnTap;
    private bool isAnimating;
    /// <summary>
    /// -1 makes the first poll differ from any non-negative timer, so the label is drawn at once.
    /// </summary>
    private int rechargeTime = -1;
    private bool firstUpdate = true;


    void Awake()
    {
        Messenger<ServiceCombatData>.AddListener("COMBAT_STARTED", updateDisplay);
    }

    void OnDestroy()
    {
        Messenger<ServiceCombatData>.RemoveListener("COMBAT_STARTED", updateDisplay);
    }

    // Use this for initialization
    void Start()
    {
        updateDisplay(null);
    }

    void Update()
    {
        if (Managers.Player == null) return;

        if (rechargeTime != Managers.Player.EnergyRechargeTimeLeft)
        {
            rechargeTime = Managers.Player.EnergyRechargeTimeLeft;
            if (rechargeTime > 0)
            {
                TimeFrame.SetActive(true);
                // Example: 125 seconds takes the mm:ss branch and shows 2:05, while 3725 seconds
                // shows 1:02:05.
                if (rechargeTime > 60 * 60)
                {
                    // hh:mm:ss if appropriate.
                    TimeText.text = string.Format("{0:D}:{1:D2}:{2:D2}", ((rechargeTime % (3600 * 60)) / 3600),
                        ((rechargeTime % 3600) / 60), (rechargeTime % 60));
                }
                else
                {
                    // otherwise... mm:ss
                    TimeText.text = string.Format("{0:D}:{1:D2}", ((rechargeTime % 3600) / 60), (rechargeTime % 60));
                }
            }
            else
            {
                // hide everything.
                TimeText.text = string.Empty;
                // The frame is reactivated when a new countdown starts.
                TimeFrame.SetActive(false);
            }
        }

        // Skipped while AnimateUpdate runs so that each frame does not start another coroutine; a
        // mismatch left after the tween is caught on a later frame.
        if (!isAnimating)
        {
            if (MaxValue != Managers.Player.MaxEnergy || Value != Managers.Player.Energy)
            {
                updateDisplay();
            }
        }
    }

    public void OnTap()
    {
        if (Managers.Player.Energy < Managers.Player.MaxEnergy)
        {
            Managers.Popup.Load<RechargePopup>(null).Init(false).Show();
        }
        else if (this._OnTap != null)
        {
            this._OnTap();
        }
    }

    private void updateDisplay(ServiceCombatData combatData = null)
    {
        MaxValue = Managers.Player.MaxEnergy;

        if (this.firstUpdate)
        {
            this.Value = Managers.Player.Energy;
            this.firstUpdate = false;
        }
        else
        {
            StartCoroutine(AnimateUpdate());
        }
    }

    /// Animate display update
    private IEnumerator AnimateUpdate()
    {
        isAnimating = true;
        yield return StartCoroutine(ValueTo(Managers.Player.Energy, 1, 0.1f));
        isAnimating = false;
    }
}
