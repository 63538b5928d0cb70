/*
 * Displays one item's icon, name, description, quantity and level restriction, each only when its
 * field is assigned. The stored item data is passed to an optional info callback. The ID overload
 * fetches the player's own item from Managers.Items and defers to the data overload.
 */
using CardBabies.Utils;
using TMPro;
using UnityEngine;

public class ItemView : MonoBehaviour
{
    public tk2dSprite Icon;
    public TextMeshPro TitleText;
    public TextMeshPro DescriptionText;
    public TextMeshPro QuantityText;
    public TextMeshPro RestrictionText;

    private System.Action<ServiceItemData> _OnShowInfo;

    public int itemID { get; private set; }
    public ServiceItemData model { get; private set; } 

    public void initialize(int ItemID)
    {
        initialize(Managers.Items.GetUserItem(ItemID));
    }

    public void initialize(ServiceItemData data)
    {
        if (Icon != null)
        {
            Icon.SetSprite(data.Icon);
            Icon.gameObject.SetActive(true);
        }
        if (TitleText != null)
        {
            TitleText.text = data.Name;
        }
        if (DescriptionText != null)
        {
            DescriptionText.text = data.Description;
        }
        if(QuantityText != null)
        {
            QuantityText.text = data.Quantity.ToString();
        }
        if(RestrictionText != null)
        {
            // The restriction line is written and shown only for a LevelReq above 0; otherwise it
            // is hidden and keeps its old text.
            if(data.LevelReq > 0)
            {
                RestrictionText.text = "Must be Level " + data.LevelReq.ToString() + " to use.";
            }
            RestrictionText.gameObject.SetActive(data.LevelReq > 0);
        }
        itemID = data.ItemID;
        model = data;
    }

    public void SetOnShowInfo(System.Action<ServiceItemData> onShowInfo)
    {
        _OnShowInfo = onShowInfo;
    }

    public void ShowInfo()
    {
        if(_OnShowInfo != null)
        {
            _OnShowInfo(model);
        }
    }
}
