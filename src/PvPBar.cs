/*
 * Stamina counterpart of the energy bar. The same per-frame polling of the recharge timer and of
 * current and maximum stamina drives the countdown label and the bar. The first updateDisplay
 * call, from Start, sets the value directly. Later calls, from Update or the COMBAT_STARTED
 * message, animate it, and isAnimating keeps animations from overlapping. SetOnTap stores the
 * action run when a tap finds stamina full; otherwise the tap opens the recharge popup with true
 * as its Init argument.
 */
using System.Collections;
using System.Collections.Generic;
using CardBabies.Data;
using UnityEngine;

public class PvPBar : tk2dUIProgressBar
{
    public TMPro.TextMeshPro TimeText;
    public GameObject TimeFrame;

    private System.Action _OnTap;
    private bool isAnimating;
    /// <summary>
    /// Sentinel value, so the first Update always redraws unless the timer itself reads -1.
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
        
        if (rechargeTime != Managers.Player.StaminaRechargeTimeLeft)
        {
            rechargeTime = Managers.Player.StaminaRechargeTimeLeft;
            if (rechargeTime > 0)
            {
                TimeFrame.SetActive(true);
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
                // Hidden when the timer reaches zero and shown again when a countdown restarts.
                TimeFrame.SetActive(false);
            }
        }

        if (!isAnimating)
        {
            // Compares exact values, so any change, including a raised maximum, starts a new
            // animated update once the previous tween has ended.
            if (MaxValue != Managers.Player.MaxStamina || Value != Managers.Player.Stamina)
            {
                updateDisplay();
            }
        }
    }

    public void SetOnTap(System.Action onTap)
    {
        // Replaces any earlier action; passing null makes a tap at full stamina do nothing.
        _OnTap = onTap;
    }

    public void OnTap()
    {
        if (Managers.Player.Stamina < Managers.Player.MaxStamina)
        {
            Managers.Popup.Load<RechargePopup>(null).Init(true).Show();
        }
        else if (this._OnTap != null)
        {
            this._OnTap();
        }
    }

    private void updateDisplay(ServiceCombatData combatData = null)
    {
        MaxValue = Managers.Player.MaxStamina;

        if (this.firstUpdate)
        {
            this.Value = Managers.Player.Stamina;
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
        // The target stamina is read when this line runs; a change during the tween is picked up
        // by Update's next check after isAnimating clears.
        yield return StartCoroutine(ValueTo(Managers.Player.Stamina, 1, 0.1f));
        isAnimating = false;
    }
}
