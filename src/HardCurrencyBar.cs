/*
 * Keeps a label showing the player's hard currency, refreshing it in Start and on every
 * PLAYER_CURRENCY_UPDATED message; the listener added in Awake is removed in OnDestroy.
 */
using TMPro;
using System;
using UnityEngine;

public class HardCurrencyBar : MonoBehaviour
{
    public TextMeshPro QuantityText;
    public string originTracking;
    Action _OnTap;

    void Awake()
    {
        Messenger.AddListener("PLAYER_CURRENCY_UPDATED", updateCurrencyDisplay);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("PLAYER_CURRENCY_UPDATED", updateCurrencyDisplay);
    }

    void Start()
    {
        updateCurrencyDisplay();
    }

    public void SetOnTap(Action onTap)
    {
        _OnTap = onTap;
    }

    public void OnTap()
    {
        if (_OnTap != null)
        {
            _OnTap();
        }
        else
        {
            // With no tap handler set, a tap opens the shop popup and passes originTracking along.
            Managers.Popup.Shop(2, "gem_meter", originTracking).Show();
        }
    }
    
    void updateCurrencyDisplay()
    {
        QuantityText.text = Managers.Player.HardCurrency.ToString();
    }
}
