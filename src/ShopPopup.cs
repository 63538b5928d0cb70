/*
 * Shows the store's items in a horizontal scroll area filtered by tab. Tapping an item opens a
 * detail popup or buys it directly, and navigation is reported to analytics. Awake subscribes to
 * store, currency and tutorial messages and caches the screen edges and the resting positions used
 * by the truck and frame animations. Init records the tracking sources, rebuilds the item views
 * and picks the starting tab. The rebuild must come first because it decides whether any featured
 * items exist. Tab changes only toggle the existing views, while a store update rebuilds them all.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CardBabies.Data;
using CardBabies.Utils;

public class ShopPopup : Popup {
    private const int SHOP_TUTORIAL_1_ID = 400, SHOP_TUTORIAL_2_ID = 401;
    
    public tk2dSprite Truck;
    public tk2dSlicedSprite Frame;

    public TMPro.TextMeshPro NoItemsMessage;

    public TMPro.TextMeshPro RegularBalance;
    public TMPro.TextMeshPro PremiumBalance;

    public tk2dUIScrollableArea ItemsScrollArea;
    public tk2dUILayoutContainer ItemsContainer;
    public tk2dUIToggleButtonGroup Tabs;

    public GameObject SoftCurrencyDisplay;

    public GameObject CardpoolPopupPrefab;
    public GameObject SaleItemPopupPrefab;
    
    private float screenLeftEdgeX;
    private float screenRightEdgeX;
    private float screenBottomEdgeY;
    private float screenTopEdgeY;
    private Vector3 truckOriginalPos;
    private Vector3 frameOriginalPos;
    private int currentCategoryId = -1;
    private bool beginTracking = false;
    private bool hasFeaturedItems = false;
    private string clickTracking;
    private string originTracking;
    private string selectedItem = null;

    private void Awake()
    {
        Messenger.AddListener("STORE_ITEMS_UPDATED", ReloadItems);
		Messenger.AddListener("PLAYER_CURRENCY_UPDATED", RefreshCurrency);
        Messenger.AddListener("TUTORIAL_ACTIVATED", StartTutorial);
        Messenger<TutorialAction>.AddListener("TUTORIAL_ACTION", OnTutorialAction);
        // A player who has finished the first shop tutorial but not the second gets the second
        // marked complete here.
        if (Managers.Tutorial.IsTutorialComplete(SHOP_TUTORIAL_1_ID) && !Managers.Tutorial.IsTutorialComplete(SHOP_TUTORIAL_2_ID))
        {
            Managers.Tutorial.AutoCompleteTutorial(SHOP_TUTORIAL_2_ID);
        }

        // Define screen bounds
        screenLeftEdgeX = Managers.Popup.V2Camera.ScreenToWorldPoint(Vector3.zero).x;
        screenRightEdgeX = -screenLeftEdgeX;
        screenBottomEdgeY = Managers.Popup.V2Camera.ScreenToWorldPoint(Vector3.zero).y;
        screenTopEdgeY = -screenBottomEdgeY;

        // Cache original post-animation positions
        truckOriginalPos = Truck.transform.localPosition;
        frameOriginalPos = Frame.transform.localPosition;
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("STORE_ITEMS_UPDATED", ReloadItems);
		Messenger.RemoveListener("PLAYER_CURRENCY_UPDATED", RefreshCurrency);
        Messenger.RemoveListener("TUTORIAL_ACTIVATED", StartTutorial);
        Messenger<TutorialAction>.RemoveListener("TUTORIAL_ACTION", OnTutorialAction);
    }

    void StartTutorial()
    {
        // Index 1 is the card-pack tab, per getTabName.
        Tabs.SelectedIndex = 1;
        RefreshTab(true);
    }

    void OnTutorialAction(TutorialAction action)
    {
        switch (action.Name)
        {
            case "buyItem":
                // int.Parse throws if itemId is not numeric; an ID with no loaded view is ignored.
                var item = GetShopItemByID(int.Parse(action.Args["itemId"]));
                if (item != null)
                {
                    item.BuyClicked();
                }
                break;
        }
    }

    public ShopPopup Init(int tab = 0, string clickSource = "shop", string originSource = "home_screen")
    {
        base.Init();
        
        this.clickTracking = clickSource;
        this.originTracking = originSource;
        // Set before the OnTabChange call below so that the initial tab selection is reported.
        this.beginTracking = true;
        this.selectedItem = null;

        // Animation
        PopAnimation = TPopAnimation.Custom;
        ShowSound = "UI/cardbabies_swipe";
        HideSound = "UI/cardbabies_swipe";

        // Player status
        RefreshCurrency();
        if (Managers.Tutorial.IsActive)
        {
            Managers.Tutorial.SetHighlightable(SoftCurrencyDisplay);
        }
        
        // Shop Items
        ReloadItems();

        // Runs after ReloadItems, which sets hasFeaturedItems; for example, Init(0) with no
        // featured item opens tab 1 instead.
        if (tab == 0 && !hasFeaturedItems)
        {
            // If featured items should be hidden, select Card Packs as default.
            this.Tabs.SelectedIndex = 1;
        }
        else
        {
            this.Tabs.SelectedIndex = tab;
        }
        
        OnTabChange();

        return this;
    }

    public override AbstractGoTween PopInAnimation()
    {
        // Pop-in Animation
        // Set initial positions
        Truck.transform.localPosition = new Vector3(screenLeftEdgeX - Truck.GetBounds().extents.x, truckOriginalPos.y, truckOriginalPos.z);
        Vector3 frameCurrPos = Frame.transform.position;
        // This sets the world position, while the tweens below target the local positions cached
        // in Awake.
        Frame.transform.position = new Vector3(frameCurrPos.x, screenTopEdgeY + Frame.dimensions.y * .005f, frameCurrPos.z);

        // Tweens
        GoTweenFlow tween = new GoTweenFlow();
        tween.autoRemoveOnComplete = true;

        // Truck tween
        Vector3 truckPretweenPos = new Vector3(truckOriginalPos.x + 1, truckOriginalPos.y, truckOriginalPos.z);
        GoTween truckRamTween = new GoTween(Truck.transform, 0.2f,
            new GoTweenConfig().localPosition(truckPretweenPos).setEaseType(GoEaseType.QuadIn));
        GoTween truckReturnTween = new GoTween(Truck.transform, 0.1f,
            new GoTweenConfig().localPosition(truckOriginalPos).setEaseType(GoEaseType.QuadOut));
        // Timeline: the truck overshoots one unit to the right from 0 to 0.2 seconds and settles
        // back by 0.3. The frame drops one unit below rest from 0.1 to 0.3 and settles by 0.4, so
        // the whole pop-in lasts 0.4 seconds.
        tween
            .insert(0, truckRamTween)
            .insert(0.2f, truckReturnTween);

        // Frame tween
        Vector3 framePretweenPos = new Vector3(frameOriginalPos.x, frameOriginalPos.y - 1, frameOriginalPos.z);
        GoTween frameJerkTween = new GoTween(Frame.transform, 0.2f,
            new GoTweenConfig().localPosition(framePretweenPos).setEaseType(GoEaseType.QuadIn));
        GoTween frameReturnTween = new GoTween(Frame.transform, 0.1f,
            new GoTweenConfig().localPosition(frameOriginalPos).setEaseType(GoEaseType.QuadOut));
        tween
            .insert(0.1f, frameJerkTween)
            .insert(0.3f, frameReturnTween);
        
        return tween;
    }

    public override AbstractGoTween PopOutAnimation()
    {
        // Pop-out Animation
        GoTweenFlow tween = new GoTweenFlow();
        tween.autoRemoveOnComplete = true;

        Vector3 truckPretweenPos = new Vector3(truckOriginalPos.x - 1, truckOriginalPos.y, truckOriginalPos.z);
        Vector3 truckSlideoffPos = new Vector3(screenRightEdgeX + Truck.GetBounds().extents.x, truckOriginalPos.y, truckOriginalPos.z);
        GoTween truckShiftTween = new GoTween(Truck.transform, 0.1f,
            new GoTweenConfig().localPosition(truckPretweenPos).setEaseType(GoEaseType.QuadOut));
        GoTween truckSlideOffTween = new GoTween(Truck.transform, 0.2f,
            new GoTweenConfig().localPosition(truckSlideoffPos).setEaseType(GoEaseType.QuadIn));
        // The truck backs up one unit for 0.1 seconds, then slides past the right edge by 0.3
        // seconds; the frame does not move.
        tween
            .insert(0, truckShiftTween)
            .insert(0.1f, truckSlideOffTween);

        return tween;
    }
    
    public override void OnShow()
    {        
        base.OnShow();
        
        RefreshCurrency();
        // Uses the default scroll-to-front, so reopening the popup starts at the first visible
        // item.
        RefreshTab();
    }

	private void RefreshCurrency()
	{
        RegularBalance.text = Managers.Player.SoftCurrency.ToString();
        PremiumBalance.text = Managers.Player.HardCurrency.ToString();
	}
    
    public void OnTabChange()
    {
        if (this.beginTracking)
        {
            this.trackNavAction("navigate", getTabName(Tabs.SelectedIndex), originTracking);
            if (Tabs.SelectedIndex == 0 || Tabs.SelectedIndex == 1)
            {
                // Tabs 0 and 1 both fire the shopOpened tutorial event; tab 2 does not.
                Managers.Tutorial.EventTriggered("shopOpened", null);
            }
        }
        
        // OnHide reports selectedItem when it is set, so clearing it here makes the exit event
        // name the tab instead.
        this.selectedItem = null;
        RefreshTab();
    }

    void ReloadItems()
    {
        List<ServiceStoreItemData> items = Managers.Store.GetAllItems();
        
        // Clear
        ItemsContainer.Clear();
        
        // Sort
        items = items.OrderBy(x => x.Priority).ToList();
        
        // Add
        foreach (ServiceStoreItemData item in items)
        {
            ShopItemView shopItemView = ShopItemView.Instantiate(item);
            shopItemView.name = "ShopItem " + item.ItemID;

            if (Managers.Tutorial.IsActive)
            {
                Managers.Tutorial.SetHighlightable(shopItemView.gameObject);
            }
            
            // The checks run in order. A card gacha opens the card pool even if it is also premium
            // or IAP, premium and IAP items open the sale popup, and anything else is bought
            // directly.
            if (item.IsCardGacha)
            {
                shopItemView.OnBuyClick = ShowCardpool;
            }
            else if (item.IsPremium || item.IsIAP)
            {
                shopItemView.OnBuyClick = ShowSaleItem;
            }
            else
            {
                shopItemView.OnBuyClick = OnBuyItemClick;
            }

            if (item.IsFeatured)
            {
                this.hasFeaturedItems = true;
            }
            
            shopItemView.transform.SetParent(ItemsContainer.transform, false);
            ItemsContainer.AddLayout(shopItemView.GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
        }
        
        // Refresh
        RefreshTab(false);
    }
	
	void RefreshTab(bool scrollerToFront = true)
	{
        // The tab index serves as the category: 0 is featured, 1 card packs, 2 currency, and any
        // other index shows every item.
        currentCategoryId = Tabs.SelectedIndex;
	    int counter = 0;
        foreach (Transform item in ItemsContainer.transform)
	    {
	        if (Managers.Tutorial.IsActive)
	        {
	            Managers.Tutorial.SetHighlightable(item.gameObject);
	        }
	        
	        bool visible;
	        ServiceStoreItemData data = item.GetComponent<ShopItemView>().model;
	        switch (currentCategoryId)
	        {
	            case 0:
	                visible = data.IsFeatured;
	                break;
	            case 1:
	                visible = data.IsCardPack;
	                break;
	            case 2:
	                visible = data.IsCurrency;
	                break;
                default:
                    visible = true;
                    break;
	        }
	
	        if (visible) counter++;
	        
	        item.gameObject.SetActive(visible);
	    }
	    // The empty message appears when no child matches, for example on the featured tab when
	    // there are no featured items.
	    NoItemsMessage.gameObject.SetActive(counter == 0);
        
        RefreshScrollers(scrollerToFront);
	}

    void RefreshScrollers(bool scrollerToFront)
    {
        ItemsContainer.Refresh();
        // Refresh must run first so that the inner width is current; the scroll area then spans
        // exactly the laid-out items.
        ItemsScrollArea.ContentLength = ItemsContainer.GetInnerSize().x;
        if (scrollerToFront)
        {
            Vector3 pos = ItemsScrollArea.contentContainer.transform.localPosition;
            pos.x = 0; 
            ItemsScrollArea.contentContainer.transform.localPosition = pos;
        }
    }

    ShopItemView GetShopItemByID(int itemID)
    {
        ShopItemView shopItem = null;
        // Linear scan of the container's children that returns the first view with the ID, or null
        // if none matches.
        foreach (Transform item in ItemsContainer.transform)
        {
            ShopItemView data = item.GetComponent<ShopItemView>();
            if (data.model.ItemID == itemID)
            {
                shopItem = data;
                break;
            }
        }

        return shopItem;
    }

    void OnBuyItemClick(ServiceStoreItemData item)
    {
        // Buys straight away, with no detail popup, passing the current tab name.
        Managers.Store.BuyItem(item, getTabName(Tabs.SelectedIndex), null);
    }

    void ShowCardpool(ServiceStoreItemData item)
    {
        this.trackNavAction("navigate", item.Name, getTabName(Tabs.SelectedIndex));
        
        // The tab name is used both as the analytics origin above and as an argument to the child
        // popup's Init.
        CardpoolPopup cardpoolPopup = Managers.Popup.Load<CardpoolPopup>(CardpoolPopupPrefab).Init(item, this.getTabName(Tabs.SelectedIndex));
        cardpoolPopup.Show();
    }

    void ShowSaleItem(ServiceStoreItemData item)
    {
        this.trackNavAction("navigate", item.Name, getTabName(Tabs.SelectedIndex));
        
        SaleItemPopup saleItemPopup = Managers.Popup.Load<SaleItemPopup>(SaleItemPopupPrefab).Init(item, getTabName(Tabs.SelectedIndex));
        saleItemPopup.Show();
    }

    public override void OnHide()
    {
        // The scroll position is left as is; only the layout and the content length are
        // recomputed.
        RefreshScrollers(false);
        if (this.selectedItem != null)
        {
            this.trackNavAction("exit", this.selectedItem, this.getTabName(Tabs.SelectedIndex));
        }
        else
        {
            // With no selected item, the exit event names the tab and the origin given to Init,
            // for example card_packs from home_screen.
            this.trackNavAction("exit", this.getTabName(Tabs.SelectedIndex), originTracking);
        }
        base.OnHide();
    }

    private string getTabName(int tabIndex)
    {
        switch (tabIndex)
        {
            case 0:
                return "featured_items";
            case 1:
                return "card_packs";
            case 2:
                return "gems";
        }

        // Indices outside 0 to 2 yield an empty name.
        return string.Empty;
    }
    
    private void trackNavAction(string actionStr, string elementName, string origin)
    {
        // Every event carries the click source given to Init as nav_element_name, whatever the
        // action.
        Managers.Analytics.SendBasicEvent("nav_actions", new Dictionary<string, object>
        {
            {"nav_element_name", this.clickTracking},
            {"sub_nav_element_name", elementName},
            {"origin", origin},
            {"result", actionStr}
        });
    }
}
