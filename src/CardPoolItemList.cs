/*
 * Rebuilds a horizontal, scrollable row of card pool items each time SetItems is called. Old items
 * are destroyed first, and the new ones are placed left to right at a fixed pitch.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardpoolItemList : MonoBehaviour {
    public tk2dUIScrollableArea ScrollPane;
    public float ItemWidth = 1.62f;
    public float ItemSpacing = 0.2f;
    private List<CardpoolItem> items = new List<CardpoolItem>();

    public void SetItems(List<ServiceCardData> itemList, Dictionary<int, int> currentProgresses = null, Dictionary<int, int> maxProgresses = null)
    {
        for (int i = 0; i < items.Count; i++) {
            Destroy (items [i].gameObject);
        }
        items.Clear ();

        // Centres start at half an item in from the first gap. With width 1.62 and spacing 0.2 the
        // centres are 1.01, 2.83, 4.65 and so on.
        float x = ItemSpacing + ItemWidth * 0.5f;
        for (int i = 0; i < itemList.Count; i++) {
            // Progress is shown only when both dictionaries are given, and then every CardID in
            // itemList must be a key in both. A missing key throws.
            CardpoolItem item =  (currentProgresses != null && maxProgresses != null) ?
                                 CardpoolItem.InstantiateCardpoolItem (itemList [i], currentProgresses[itemList [i].CardID], maxProgresses[itemList [i].CardID]) :
                                 CardpoolItem.InstantiateCardpoolItem (itemList [i], 0, 0, false);

            item.transform.SetParent (transform, false);

            item.transform.localPosition = new Vector3(x, 0, 0);
            x += ItemSpacing + ItemWidth;

            items.Add(item);
        }
        // The content length is never less than the visible area, and a trailing gap is added
        // after the last item.
        ScrollPane.ContentLength = Mathf.Max(ScrollPane.VisibleAreaLength, ScrollPane.MeasureContentLength() + ItemSpacing);
    }
}
