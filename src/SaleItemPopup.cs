/*
 * Shows one store item: its name on a frame sized to the text, a description, cost displays for an
 * in-app or in-game price, and either a loaded asset prefab or a sprite. OnBuyItem buys the item;
 * an in-game purchase hides the popup at once, and an in-app one waits for the store's response.
 */
using CardBabies.Utils;
using TMPro;
using UnityEngine;

public class SaleItemPopup : Popup
{
	public TextMeshPro ItemNameText;
	public tk2dSlicedSprite ItemNameFrame;
	public TextMeshPro ItemDescription;
	public ShopCostDisplay[] CostDisplays;
	public tk2dSprite ItemImage;
	public AssetPrefab Prefab;
	
	private string originTracking;
	
	public ServiceStoreItemData model { get; private set; }

	public SaleItemPopup Init(ServiceStoreItemData item, string shopTabName = "")
	{
		base.Init();
		model = item;
		originTracking = shopTabName;
		ItemNameText.text = model.Name;
		// Forces TextMeshPro to rebuild now, so the line extents below measure the new name rather
		// than the previous one.
		ItemNameText.ForceMeshUpdate();
		float nameWidth = ItemNameText.textInfo.lineInfo[0].lineExtents.max.x - ItemNameText.textInfo.lineInfo[0].lineExtents.min.x;
		nameWidth += ItemNameText.textContainer.margins.x + ItemNameText.textContainer.margins.z;
		// The frame width is the text width plus its left and right margins, times 100, with a
		// minimum of 105. For example, 1.5 plus 0.2 of margins gives 170.
		ItemNameFrame.dimensions = new Vector2(Mathf.Max(nameWidth * 100f, 105f), ItemNameFrame.dimensions.y);
		ItemDescription.text = model.Desc;
		if (model.IsIAP)
		{
			foreach (ShopCostDisplay costDisplay in CostDisplays)
			{
				costDisplay.ShowCost(model.PurchasePrice, true, false);
			}
		}
		else
		{
			foreach (ShopCostDisplay costDisplay in CostDisplays)
			{
				costDisplay.ShowCost(model.Cost.ToString(), model.IsPremium, true);
			}
		}
		if (model.AssetPrefab != null)
		{
			Prefab.gameObject.SetActive(true);
			ItemImage.gameObject.SetActive(false);
			Prefab.LoadAsset(model.AssetPrefab.assetName, model.AssetPrefab.assetBundleID, "Prefabs/");
		}
		else
		{
			Prefab.gameObject.SetActive(false);
			ItemImage.gameObject.SetActive(true);
			ScreenUtil.SetSprite(ItemImage, model.Picture, "pack1");
		}
		// Reapplies Prefab's own layer to all of its children.
		ScreenUtil.ChangeLayerWithChildren(Prefab.gameObject, Prefab.gameObject.layer);
		return this;
	}

	public void OnBuyItem()
	{
		// Touch is turned off before buying. Only a failed in-app purchase turns it back on; every
		// other path hides the popup.
		IsTouchEnabled = false;
		if (!model.IsIAP)
		{
			Hide();
		}
		Managers.Store.BuyItem(model, originTracking, response =>
		{
			if (model.IsIAP)
			{
				if (response.Response.Result)
				{
					Hide();
				}
				else
				{
					IsTouchEnabled = true;
				}
			}
		});
	}
}
