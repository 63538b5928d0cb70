/*
 * Fills a shop item view from a ServiceStoreItemData. It sets the name, sizes the name frame,
 * shows either a loaded asset prefab or a sprite, sets the description and cost, and forwards buy
 * clicks with the model. The static Instantiate loads the prefab, calls Init and returns the
 * component.
 */
using CardBabies.Utils;
using System;
using TMPro;
using UnityEngine;

public class ShopItemView : MonoBehaviour
{
    public TextMeshPro ItemNameText;
    public tk2dSlicedSprite ItemNameFrame;
    public tk2dSprite ItemImage;
    public AssetPrefab Prefab;
    public ShopCostDisplay CostDisplay;
    public TextMeshPro ItemDescription;

    public ServiceStoreItemData model { get; private set; }
    private tk2dUILayout _Layout;
    private GameObject _Prefab;

    public Action<ServiceStoreItemData> OnBuyClick { get; set; }

    public static ShopItemView Instantiate(ServiceStoreItemData item)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/ShopItem")) as GameObject;
        go.GetComponent<ShopItemView>().Init(item);

        return go.GetComponent<ShopItemView>();
    }

    void Awake()
    {
        _Layout = GetComponent<tk2dUILayout>();
    }

    public void Init(ServiceStoreItemData item)
    {
        model = item;

        ItemNameText.text = model.Name;
        ItemNameText.ForceMeshUpdate();

        // The frame width is the first line's width plus the left and right margins, times 100,
        // with a minimum of 105. Example: 1.5 + 0.1 + 0.1 = 1.7 gives 170.
        float lineWidth = ItemNameText.textInfo.lineInfo[0].lineExtents.max.x - ItemNameText.textInfo.lineInfo[0].lineExtents.min.x;
        lineWidth += ItemNameText.textContainer.margins.x + ItemNameText.textContainer.margins.z;
        ItemNameFrame.dimensions = new Vector2(Mathf.Max(lineWidth * 100f, 105f), ItemNameFrame.dimensions.y);

        // An asset prefab replaces the sprite when one is set; only one of the two is shown.
        if (model.AssetPrefab != null)
        {
            Prefab.gameObject.SetActive(true);
            ItemImage.gameObject.SetActive(false);
            Prefab.LoadAsset(model.AssetPrefab.assetName, model.AssetPrefab.assetBundleID);
        }
        else
        {
            Prefab.gameObject.SetActive(false);
            ItemImage.gameObject.SetActive(true);
            ScreenUtil.SetSprite(ItemImage, model.Picture, "pack1");
        }

        ItemDescription.text = model.Desc;

        // In-app purchases show the PurchasePrice string with no currency icon. Other items show
        // Cost with the icon chosen by IsPremium.
        if (model.IsIAP)
        {
            CostDisplay.ShowCost(model.PurchasePrice, true, false);
        }
        else
        {
            CostDisplay.ShowCost(model.Cost.ToString(), model.IsPremium);
        }

        // Sets the prefab's children to the prefab's own layer.
        ScreenUtil.ChangeLayerWithChildren(Prefab.gameObject, Prefab.gameObject.layer);
    }

    public void BuyClicked()
    {
        if (OnBuyClick != null)
            OnBuyClick(model);
    }
}
