/*
 * Shows the player's soft currency, refreshing at Start and on each currency-updated message. A
 * tap runs the callback set through SetOnTap, or opens the shop popup when none is set.
 */
using DorvaDex;
using TMPro;
using UnityEngine;

public class SoftCurrencyBar : MonoBehaviour
{
    public TextMeshPro QuantityText;
    public string originSource;
	System.Action _OnTap;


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

	public void SetOnTap(System.Action onTap) {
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
            // The popup receives originSource from the inspector along with the "coin_meter" tag.
            Managers.Popup.Shop(1, "coin_meter", originSource).Show();
		}
    }

    void updateCurrencyDisplay()
    {
        QuantityText.text = Managers.Player.SoftCurrency.ToString();
    }
}
