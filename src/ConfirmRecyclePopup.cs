/*
 * Shows the cards picked for recycling, sorted alphabetically, with their summed salvage value.
 * Each of the two buttons runs its optional callback, confirm or clear, and then hides the popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfirmRecyclePopup : Popup
{
    public TMPro.TextMeshPro SalvagePointsText;
    public CardScrollerViewNew CardScroller;

    private System.Action _OnClear;
    private System.Action _OnConfirm;
    public ConfirmRecyclePopup Init(List<ServiceDeckCardData> cards) {
        base.Init();

        // Sums each card's SalvageValue: 5 + 5 + 20 shows +30, and an empty list shows +0.
        var salvage = 0;
        for(var i = 0; i < cards.Count; i++) {
            salvage += cards[i].SalvageValue;
        }

        SalvagePointsText.text = "+" + salvage;

        CardScroller.Init(cards);
        CardScroller.SortBy(CardScrollerViewNew.SortOrder.Alpha);
        return this;
    }

    public void SetOnClear(System.Action OnClear)
    {
        _OnClear = OnClear;
    }

    public void SetOnConfirm(System.Action OnConfirm)
    {
        _OnConfirm = OnConfirm;
    }

    public void ConfirmRecycle() {
        if(_OnConfirm != null)
        {
            _OnConfirm();
        }

        Hide();
    }

    public void ClearList() {
        if(_OnClear != null)
        {
            _OnClear();
        }

        Hide();
    }
}
