/*
 * Populates a horizontal, scrollable row of MissionReward items from a reward list and forwards
 * card taps through OnRewardClick. Existing layout items are reused, and more are instantiated
 * from the prefab when the list is longer. The Level-based helpers map a mission level to a reward
 * slot in order to look it up, scroll it into view or play its unlock.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CardBabies.Data;
using CardBabies.Utils;

public class MissionRewardList : MonoBehaviour {

    public tk2dUIScrollableArea ScrollPane;

    public tk2dUILayoutContainerSizer ItemContainer;

    public GameObject MissionRewardPrefab;

    public Action<MissionReward, int> OnRewardClick { get; set; }

    public void SetRewards(List<ServiceMissionRewardData> rewardList, int level)
    {
        for (int i = 0; i < rewardList.Count; i++)
        {
            MissionReward newItem;
            // Existing items are reused, and items beyond the list length are hidden below rather
            // than destroyed.
            if (i < ItemContainer.ItemCount)
            {
                newItem = ItemContainer.layoutItems[i].gameObj.GetComponent<MissionReward>();
            }
            else
            {
            	GameObject go = Instantiate(MissionRewardPrefab);
                newItem = go.GetComponent<MissionReward>();
                ItemContainer.AddLayout(newItem.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
            }

            newItem.gameObject.SetActive(true);
            ScreenUtil.SetLayer(newItem.gameObject, gameObject.layer);
            
            // A reward at position i starts locked when i + 1 >= level, so with level 3 the first
            // two are unlocked.
            newItem.initialize(rewardList[i], (i + 1 >= level));

            // Removing the handler first keeps a reused item from getting it twice.
            newItem.CardSprite.GetComponent<tk2dUIItem>().OnClickUIItem -= _OnRewardUIItemClick;
            newItem.CardSprite.GetComponent<tk2dUIItem>().OnClickUIItem += _OnRewardUIItemClick;
        }

        for (int i = rewardList.Count; i < ItemContainer.ItemCount; i++)
        {
            ItemContainer.layoutItems[i].gameObj.SetActive(false);
        }

        ItemContainer.Refresh();

        // Content length is read after Refresh, and the scroll is reset to the start.
        ScrollPane.ContentLength = ItemContainer.GetInnerSize().x;
        Vector3 newPos = ScrollPane.contentContainer.transform.localPosition;
        newPos.x = 0;
        ScrollPane.contentContainer.transform.localPosition = newPos;
    }

    public MissionReward GetMissionReward(int Level)
    {
        // Level 1 or 2 maps to slot 0 and Level 4 to slot 2; the slot is Level - 2, floored at 0.
        int mastery = Mathf.Max(Level - 1, 1);
        return ItemContainer.layoutItems[mastery - 1].gameObj.GetComponent<MissionReward>();
    }

    public IEnumerator ScrollToReward(int Level)
    {
        int mastery = Mathf.Max(Level - 1, 1);

        tk2dUILayoutItem item = ItemContainer.layoutItems[mastery - 1];
        float posX = -item.gameObj.transform.localPosition.x;
        float ItemWidth = (item.layout.bMax - item.layout.bMin).x;

        // Centres the item in the visible area, then clamps the result between the content end and
        // 0. An item at x 300 with width 100 and a visible length of 400 gives -150.
        posX = posX + ScrollPane.VisibleAreaLength * .5f - ItemWidth * .5f;

        float minPosX = ScrollPane.VisibleAreaLength - ScrollPane.ContentLength;
        posX = Mathf.Max(Mathf.Min(posX, 0), minPosX);

        // No tween or wait happens when the clamped target is 0.
        if (posX < 0)
        {
            Vector3 localPos = ScrollPane.contentContainer.transform.localPosition;
            localPos.x = posX;

            Go.addTween(new GoTween(ScrollPane.contentContainer.transform,
                                                        0.5f,
                                                        new GoTweenConfig()
                                                        .localPosition(localPos, false)
                                                        .setEaseType(GoEaseType.QuadInOut)));

            yield return new WaitForSeconds(0.5f);
        }
    }

    public IEnumerator ShowUnlock(int Level)
    {
        int mastery = Mathf.Max(Level - 1, 1);

        tk2dUILayoutItem item = ItemContainer.layoutItems[mastery - 1];
        MissionReward reward = item.gameObj.GetComponent<MissionReward>();

        reward.IsLocked = true;
        AbstractGoTween tween = reward.UnlockTween();
        tween.play();

        // Returns after one frame without waiting for the unlock tween to finish.
        yield return null;
    }

    private void _OnRewardUIItemClick(tk2dUIItem item)
    {
        if (OnRewardClick != null)
        {
            MissionReward reward = ItemContainer.layoutItems.Find(x => x.gameObj.GetComponent<MissionReward>().CardSprite.gameObject == item.gameObject).gameObj.GetComponent<MissionReward>();
            // The value passed as Level is the item's zero-based position in the list.
            int Level = ItemContainer.layoutItems.FindIndex(x => x.gameObj == reward.gameObject);

            OnRewardClick(reward, Level);
        }
    }
}
