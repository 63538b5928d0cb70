/*
 * Lays out chapter buttons in a vertical grid inside a scroll area. It scrolls to a chosen
 * chapter, tracks which button is highlighted, and passes button taps on to one callback.
 * SetChapters must run before SelectedIndex or ScrollToChapter, since both rely on the layout and
 * the button list it builds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CardBabies.Data;

public class ChapterList : MonoBehaviour {

    public tk2dUIScrollableArea ScrollPane;

    public int ItemsPerRow = 3;

    public float ItemHeight = 2.6f;

    public float ItemSpacing = 0.1f;

    private List<ChapterButton> chapters = new List<ChapterButton> ();

    private int _selectedIndex = 0;
    public int SelectedIndex {
        get { return _selectedIndex; }
        set { setSelectedIndex(value); }
    }

    public void SetChapters(List<Campaign> campaigns)
    {
        // clean up old entries
        for (int i = 0; i < chapters.Count; i++) {
            Destroy (chapters [i].gameObject);
        }
        chapters.Clear ();

        // compute x positions
        List<float> xPositions = new List<float> ();
        // Column centres split the collider width evenly around the middle. For a width of 6 with
        // 3 per row, the centres are -2, 0 and 2.
        float totalWidth = ScrollPane.GetComponent<BoxCollider> ().size.x;
        float itemWidth = totalWidth / ItemsPerRow;
        float xOrigin = totalWidth * 0.5f;
        for (int r = 0; r < ItemsPerRow; r++) {
            xPositions.Add (itemWidth * (r + 0.5f) - xOrigin);
        }

        int currentRow = 0;
        for (int i = 0; i < campaigns.Count; i++) {
            ChapterButton btn = ChapterButton.Instantiate (campaigns [i], i);
            btn.IsLocked = Managers.Mission.IsCampaignLocked (btn.model.ID);
            btn.SetOnAction (index => OnAction (index));
            btn.transform.SetParent (transform, false);

            int col = i % ItemsPerRow;
            // This is the centre of the row measured down from the top. For row 0 with the default
            // sizes it is 0.1 + 1.3 = 1.4, and it is then negated.
            float y = ItemSpacing * (currentRow + 1) + ItemHeight * (currentRow + 0.5f);
            btn.transform.localPosition = new Vector3(xPositions[col], -y, 0);

            chapters.Add(btn);

            // The row advances only after its last column is filled.
            if (col == ItemsPerRow - 1) {
                currentRow++;
            }
        }

        ScrollPane.ContentLength = Mathf.Max(ScrollPane.VisibleAreaLength, ScrollPane.MeasureContentLength() + ItemSpacing);
    }

    public void ScrollToChapter(int index)
    {
        int row = Mathf.FloorToInt ((float)index / ItemsPerRow);
        // The target puts the row's centre mid-view. It is clamped to 0 at the top and to
        // ContentLength minus VisibleAreaLength at the bottom.
        float y = ItemSpacing * (row + 1) + ItemHeight * (row + 0.5f) -  ScrollPane.VisibleAreaLength * 0.5f;
        float maxY = ScrollPane.ContentLength - ScrollPane.VisibleAreaLength;
        transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Min (Mathf.Max (y, 0), maxY), transform.localPosition.z);
    }

    Action<int> _OnAction;

    public void SetOnAction(Action<int> callback)
    {
        _OnAction = callback;
    }

    private void OnAction(int index)
    {
        if (_OnAction != null) {
            _OnAction (index);
        }
    }

    void setSelectedIndex(int index)
    {
        // The old and new indices must both be in range for the chapter list. The old highlight is
        // cleared before the new one is set.
        chapters [_selectedIndex].IsHighlighted = false;

        _selectedIndex = index;
        chapters [index].IsHighlighted = true;
    }
}
