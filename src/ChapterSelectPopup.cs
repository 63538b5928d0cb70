/*
 * Lists campaigns as chapters, preselects and scrolls to selectedIndex, and forwards the chosen
 * index to the callback given to SetOnAction.
 */
using CardBabies.Utils;
using System.Collections.Generic;
using UnityEngine;

public class ChapterSelectPopup : Popup
{
    public ChapterList Chapters;
    private System.Action<int> _OnAction;

    public ChapterSelectPopup Init(List<CardBabies.Data.Campaign> campaigns, int selectedIndex = 0) {
        base.Init();
        Chapters.SetChapters(campaigns);
        Chapters.SelectedIndex = selectedIndex;
        Chapters.ScrollToChapter(selectedIndex);
        // The lambda reads _OnAction at selection time, so SetOnAction may be called before or
        // after Init.
        Chapters.SetOnAction(index=>
        {
            OnAction(index);
        });
        return this;
    }

    public override void OnShow() {
        base.OnShow();
        IsTouchEnabled = true;
    }

    public override void OnHide()
    {
        IsTouchEnabled = false;
        base.OnHide();
    }

    public void SetOnAction(System.Action<int> callback)
    {
        _OnAction = callback;
    }

    void OnAction(int index)
    {
        if (_OnAction != null)
        {
            // Touch is turned off before the callback so a second tap can't choose again; only the
            // next OnShow turns it back on.
            IsTouchEnabled = false;
            _OnAction(index);
        }
    }
}
