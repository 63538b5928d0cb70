/*
 * Shows one card from a pool, with an optional progress bar under it. The static factory loads the
 * prefab and calls initialize, which builds a card view inside ItemContainer and then sets the
 * progress values. Setting either Current or Max writes both stored values to the bar, so the bar
 * always reflects the latest pair.
 */
using UnityEngine;

public class CardpoolItem : MonoBehaviour
{
    public Transform ItemContainer;

    public GameObject ProgressContainer;
    public tk2dUIProgressBar ProgressBar;
    
    public CardViewFull CardSprite {get; private set;}

    int _current;
    public int Current {
        get{ return _current; }
        set{
            _current = value;
            updateProgressText();
        }
    }

    int _max;
    public int Max {
        get{ return _max; }
        set{
            _max = value;
            updateProgressText();
        }
    }

    public static CardpoolItem InstantiateCardpoolItem(ServiceCardData data, int current, int max, bool showProgress = true)
    {
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/CardPoolItem")) as GameObject;
        CardpoolItem item = go.GetComponent<CardpoolItem>();
        item.initialize(data, current, max, showProgress);
        return item;
    }

    public void initialize(ServiceCardData data, int current, int max, bool showProgress = true)
    {
        // The card view is parented with worldPositionStays false and given a unit scale and a
        // zero offset, so it fills the container's local frame; its layer is copied so the
        // container's camera renders it.
        CardSprite = CardViewFull.instantiateCard(data.CardID, 1).GetComponent<CardViewFull>();
        CardSprite.V2 = true;
        CardSprite.transform.SetParent(ItemContainer, false);
        CardBabies.Utils.ScreenUtil.SetLayer(CardSprite.gameObject, ItemContainer.gameObject.layer, true);
        CardSprite.transform.localScale = UnityEngine.Vector3.one;
        CardSprite.transform.localPosition = UnityEngine.Vector3.zero;
        // The collider is disabled so taps reach the row rather than the card view.
        CardSprite.GetComponent<BoxCollider>().enabled = false;

        Current = current;
        Max = max;

        ProgressContainer.SetActive(showProgress);
    }

    void updateProgressText()
    {
        ProgressBar.Value = _current;
        ProgressBar.MaxValue = _max;
    }
}
