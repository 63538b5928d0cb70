/*
 * Offers to refill energy, or stamina when Init is passed true, using gems priced per missing
 * point. On confirm it either buys the refill or points the player to the gem shop.
 */
using UnityEngine;
using TMPro;

public class RechargePopup : Popup
{
    public TextMeshPro MessageText;
    public TextMeshPro CharacterText;
    public TextMeshPro[] CostText;

    private bool _isPVP;
    private int _cost;

    public RechargePopup Init(bool PVPEnergy = false)
    {
        base.Init();

        _isPVP = PVPEnergy;

        MessageText.text = "Recharge energy using gems?";

        // The price is the cost per point times the points missing. A cost of 5 with 14 of 20
        // energy gives 30, and full energy gives 0.
        _cost = Managers.Player.EnergyRefillCost * (Managers.Player.MaxEnergy - Managers.Player.Energy);

        if (_isPVP)
        {
            MessageText.text = "Recharge stamina using gems?";

            _cost = Managers.Player.StaminaRefillCost * (Managers.Player.MaxStamina - Managers.Player.Stamina);
        }

        CharacterText.text = "[BZZZZZZZZZZZZZZZZZZZ]";

        foreach (var cTxt in CostText)
        {
            cTxt.text = _cost.ToString();
        }

        return this;
    }

    public void OnRechargeClick()
    {
        if (Managers.Player.HardCurrency >= _cost)
        {
            if (_isPVP)
            {
                Managers.Store.RechargeStamina();
            }
            else
            {
                Managers.Store.RechargeEnergy();
            }
        }
        else
        {
            CallToActionPopup ctap = Managers.Popup.Load<CallToActionPopup>(null);
            ctap.Init(
                "Not Enough Gems",
                "Get more gems to finish this research.",
                "Get Gems",
                null,
                "HardCurrencyIconLarge",
                false
            );

            // The shop opens only after the call-to-action popup has been hidden following its
            // action.
            ctap.setOnAction(x =>
            {
                ctap.setOnHide(a =>
                {
                    Managers.Popup.Shop(2, "shop", "home_screen").Show();
                });
            });

            ctap.Show();
        }

        // Hides in both outcomes: after the purchase call, or after showing the shortage popup.
        Hide();
    }
}
