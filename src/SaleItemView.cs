/*
 * Shows a sale item's name, image and a countdown to its EndTime. init works out the whole seconds
 * left from the game clock. Update ticks the count down once per accumulated second and redraws
 * the text, using days above one day and a clock format below that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SaleItemView : MonoBehaviour
{
    public Text ItemName;
    public Text TimeRemainingText;
    public Image ItemImage;

    public ServiceStoreItemData model{ get; private set; }

    /// <summary>
    /// timeRemaining holds whole seconds left; elapsedTime collects the fractional frame time
    /// between ticks.
    /// </summary>
    int timeRemaining;
    float elapsedTime;
    bool _touchEnabled;

    public bool touchEnabled
    {
        get
        {
            return _touchEnabled;
        }
        // The setter touches the collider only when the requested state differs from the cached
        // flag, which starts false.
        set
        {
            if (value)
                OnTouchEnable();
            else
                OnTouchDisable();
        }
    }

    void OnTouchEnable()
    {
        if(!_touchEnabled)
        {
            GetComponent<BoxCollider>().enabled = true;
            _touchEnabled = true;
        }
    }

    void OnTouchDisable()
    {
        if(_touchEnabled)
        {
            GetComponent<BoxCollider>().enabled = false;
            _touchEnabled = false;
        }
    }

    public static GameObject Instantiate(ServiceStoreItemData item)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/SaleItem")) as GameObject;
        go.GetComponent<SaleItemView>().init(item);
        return go;
    }

    void Start()
    {
        elapsedTime = 0f;
        showTimeRemaining();
    }

    void Update()
    {
        if (timeRemaining > 0)
        {
            elapsedTime += Time.deltaTime;

            // Subtracting 1 instead of resetting keeps the overflow: 1.02 becomes 0.02. The count
            // drops by at most one second per frame.
            if (elapsedTime > 1.0f)
            {
                timeRemaining--;
                elapsedTime--;
                showTimeRemaining();
            }
        }
    }

    public void init(ServiceStoreItemData item)
    {
        model = item;

        ItemName.text = model.Name;

        // update images to new style of store items that don't use .pngs
        ItemImage.sprite = Managers.Sprite.getSpriteByName(model.Picture);

        // Truncated to whole seconds; a value of 0 or below stops the countdown and leaves the
        // text as drawn.
        timeRemaining = (int)(item.EndTime - DorvaDex.AbstractManagers.GameTime.seconds);
    }

    void showTimeRemaining()
    {
        string s = string.Empty;

        // Example: 90000 seconds floors to 1 day and shows "1 Day Left"; 172800 shows "2 Days
        // Left".
        if (timeRemaining > 86400)
        {
            int days = Mathf.FloorToInt(timeRemaining / 86400);
            s = string.Format("{0} Day{1} Left", days, days == 1 ? string.Empty : "s");
        }
        else
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(timeRemaining);
            s += string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        TimeRemainingText.text = s;
    }
}
