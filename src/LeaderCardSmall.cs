/*
 * A compact leader portrait built from the LeaderCardSmall prefab; it stores the card, the level
 * and that level's stats, and shows the HUD picture. Unlike LeaderCard, a click does nothing
 * unless a handler was set with SetOnClick.
 */
using CardBabies.Data;
using DorvaDex.Data;
using System;
using UnityEngine;
using CardBabies.Utils;

public class LeaderCardSmall : MonoBehaviour
{
    public tk2dSprite Portrait;

    private Action _OnClick;

    public static LeaderCardSmall Instantiate(Card c, int l = 1)
    {
        var o = GameObject.Instantiate(Resources.Load("Prefabs/LeaderCardSmall")) as GameObject;
        var lc = o.GetComponent<LeaderCardSmall>();
        lc.Init(c, l);
        return lc;
    }

    public Card model { get; private set; }
    public int level { get; private set; }
    public CardLevelStats stats { get; private set; }
    public ServiceCommanderUnlockData unlockData { get; private set; }

    public void Init(Card c, int l = 1)
    {
        model = c;
        level = l;
        stats = Managers.Card.GetCardStats(model.ID, level);

        // Uses the HUD-sized leader picture from the card's bundle.
        ScreenUtil.SetSprite(this.Portrait, c.LeaderPictureHUD, c.BundleID, "LeadersBosses");
    }

    public void SetOnClick(Action callback)
    {
        _OnClick = callback;
    }

    public void OnClick()
    {
        if (_OnClick != null)
        {
            _OnClick();
        }
    }
}
