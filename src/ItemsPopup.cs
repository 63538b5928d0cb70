/*
 * Lists the player's items and shows details for one selected item. Refresh destroys all item
 * views, rebuilds them from Managers.Items and then selects the first one. Refresh runs from Init,
 * and also whenever ITEM_INVENTORY_UPDATED fires while the popup is active, because the listener
 * is added in OnEnable and removed in OnDisable. Pressing a view's info button stores its item id
 * in selectedItemID, and UseItem spends one unit of that item.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemsPopup : Popup
{
    public tk2dUIScrollableArea ItemsScroller;
    public tk2dUILayoutContainerSizer ItemsContainer;
    public ItemView SelectedItemView;
    public GameObject UseItemButton;
    public GameObject ItemPrefab;

    private List<ItemView> items;
    private int selectedItemID;

    public ItemsPopup()
    {
        
    }

    private void OnEnable()
    {
        Messenger.AddListener("ITEM_INVENTORY_UPDATED", this.Refresh);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("ITEM_INVENTORY_UPDATED", this.Refresh);
    }

    private void SetupItemsList()
    {
        if (this.items == null)
        {
            this.items = new List<ItemView>();
        }
    }

    /// <summary>
    /// Each view is removed from the layout before its object is destroyed, and the list is emptied
    /// afterwards.
    /// </summary>
    private void ClearItemsList()
    {
        if(this.items != null)
        {
            foreach(ItemView item in this.items)
            {
                this.ItemsContainer.RemoveLayout(item.GetComponent<tk2dUILayout>());
                Destroy(item.gameObject);
            }
            this.items.Clear();
        }
    }

    public ItemsPopup Init(int highlightedItemID = -1)
    {
        base.Init();

        this.Refresh();

        return this;
    }

    public override void OnAfterShow()
    {
        base.OnAfterShow();

        Managers.Tutorial.EventTriggered("inventoryOpened", null);
    }

    private void Refresh()
    {
        // Clearing and then re-creating the list means every refresh starts from an empty
        // container.
        this.ClearItemsList();
        this.SetupItemsList();

        var userItems = Managers.Items.GetAllUserItems();
        foreach (ServiceItemData itemData in userItems)
        {
            ItemView go = Instantiate(this.ItemPrefab).GetComponent<ItemView>();
            go.initialize(itemData);
            go.SetOnShowInfo(delegate(ServiceItemData _itemData)
            {
                this.ShowItemDetails(_itemData);
            });

            this.ItemsContainer.AddLayout(go.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
            this.items.Add(go);
        }
        this.ItemsScroller.ContentLength = this.ItemsContainer.GetInnerSize().y;
        if(this.items.Count > 0)
        {
            // Selecting the first item fills the detail view and sets the use button's visibility.
            this.items[0].ShowInfo();
        }
    }

    public void ShowItemDetails(ServiceItemData itemData)
    {
        this.selectedItemID = itemData.ItemID;
        this.SelectedItemView.initialize(itemData);
        this.UseItemButton.SetActive(itemData.IsUsable);
    }

    public void UseItem()
    {
        // Uses one unit of the item currently shown in the detail view.
        Managers.Items.UseItem(this.selectedItemID, 1);
    }
}
