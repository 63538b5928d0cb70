/*
 * Displays a purchasable card box. SetItem fills the pool list, the new-combo list, the collection
 * totals, the cost labels, the currency icons, the poster, the chase card and the countdown from
 * one store item. SetItem runs again whenever a STORE_PURCHASE message arrives, using that item's
 * fresh data from the store manager. Init stores the shop tab name that OnBuyItem passes to the
 * purchase call. The model's EndTime drives a countdown that Update recomputes about once a second
 * while it is positive, and the bonus button opens either a prize card popup or a plain message.
 */
using CardBabies.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardpoolPopup : Popup {
    public ServiceStoreItemData model { get; private set; }  

    public TMPro.TextMeshPro[] CostTexts;
    public Transform[] HardCurrencyIcons;
    public Transform[] SoftCurrencyIcons;
    public TMPro.TextMeshPro ChaseCardDescriptionText;
    public TMPro.TextMeshPro NewComboCountText;
    public TMPro.TextMeshPro TotalProgressText;
    public TMPro.TextMeshPro TimeRemainingText;

    public tk2dSprite BoxPoster;
    public CardpoolItem ChaseCard;
    public tk2dUIToggleButtonGroup Tabs;
    public GameObject[] Scrollers;
    public CardpoolItemList Cardpool;
    public CardpoolItemList NewCombos;

    public GameObject PrizeCardPopupPrefab;

    private string originTracking;

    /// <summary>
    /// Seconds left until model.EndTime; Update stops refreshing once this is no longer positive.
    /// </summary>
    private int timeRemaining;
    /// <summary>
    /// Accumulates frame time so the countdown is recomputed about once per second; subtracting 1
    /// rather than resetting to 0 carries the leftover fraction into the next second.
    /// </summary>
    private float elapsedTime;

    private void Update() {
		if (gameObject.activeSelf && timeRemaining > 0) {
			elapsedTime += Time.deltaTime;
			if (elapsedTime > 1f) {
                // Recomputed from game time rather than decremented, so the display follows the
                // clock even if frames are slow.
                timeRemaining = (int)(model.EndTime - DorvaDex.AbstractManagers.GameTime.seconds);
				elapsedTime -= 1f;
				showTimeRemaining();
			}
		}
	}

    public CardpoolPopup Init(ServiceStoreItemData item, string shopTabName = "") {
        base.Init();
        originTracking = shopTabName;

        SetItem(item);
        
        return this;
    }
    
    void Awake() {
        // Listens for store purchases for the popup's lifetime; it is paired with RemoveListener
        // in OnDestroy so the messenger stops calling a destroyed popup.
        Messenger<ServiceStoreItemData>.AddListener("STORE_PURCHASE", updateItem);
    }

    void OnDestroy() {
        Messenger<ServiceStoreItemData>.RemoveListener("STORE_PURCHASE", updateItem);
    }

    void updateItem(ServiceStoreItemData item) {
        // Fetches the item afresh by ItemID from the store manager instead of using the message
        // payload, then rebuilds every display from it.
        SetItem(Managers.Store.GetStoreItemByID(item.ItemID));
    }
    
    /// <summary>
    /// BoxPool IDs must be distinct, since counts.Add and progress.Add throw on a repeat, and
    /// ChaseCardID must be one of them or the chase card lookups throw KeyNotFoundException.
    /// Example: pool {A: 3, B: 2} with BoxProgress {A: 1} gives progress A=1, B=0 and "Collected:
    /// 1/5".
    /// </summary>
    void SetItem(ServiceStoreItemData item) {
        model = item;

        var cardpool = new List<ServiceCardData>();
        var progress = new Dictionary<int, int>();
        var counts = new Dictionary<int, int>();
        var totalProgress = 0;
        var totalCounts = 0;

        for(int i = 0; i < item.BoxPool.Count; i++) {
            var cardID = item.BoxPool[i].ID;

            // Each pool card is listed once; the owned and required figures travel separately in
            // the progress and counts maps.
            cardpool.Add(new ServiceCardData(cardID, 1));
            counts.Add(cardID, item.BoxPool[i].Count);
            totalCounts += item.BoxPool[i].Count;

            if(item.BoxProgress.ContainsKey(cardID)) {
                progress.Add(cardID, item.BoxProgress[item.BoxPool[i].ID]);
                totalProgress += item.BoxProgress[item.BoxPool[i].ID];
            }
            else {
                // Cards absent from BoxProgress count as zero collected.
                progress.Add(cardID, 0);
            }
        }

        Cardpool.SetItems(cardpool, progress, counts);

        var newCombos = new List<ServiceCardData>();

        for(int i = 0; i < item.NewCombos.Count; i++) {
            var cardID = item.NewCombos[i].CardID;

            newCombos.Add(new ServiceCardData(cardID, 1));
        }

        NewCombos.SetItems(newCombos);
        
        TotalProgressText.text = "Collected: " + totalProgress + "/" + totalCounts;

        foreach(var text in CostTexts) {
            text.text = model.Cost.ToString();
        }
        
        // The icon's x offset follows the digit count of the cost: below 10 gives 0.55, 10 to 99
        // gives 0.4, and 100 or more gives 0.25, so a cost of 250 puts the icon at 0.25. Only one
        // currency set is shown, chosen by IsPremium.
        foreach(var transform in HardCurrencyIcons) {
            transform.localPosition = new Vector3(
                model.Cost < 10 ? 0.55f : model.Cost < 100 ? 0.4f : 0.25f,
                transform.localPosition.y, transform.localPosition.z);
            transform.gameObject.SetActive(model.IsPremium);
        }

        foreach(var transform in SoftCurrencyIcons) {
            transform.localPosition = new Vector3(
                model.Cost < 10 ? 0.55f : model.Cost < 100 ? 0.4f : 0.25f,
                transform.localPosition.y, transform.localPosition.z);
            transform.gameObject.SetActive(!model.IsPremium);
        }
        
        ScreenUtil.SetSprite(BoxPoster, model.Picture + "_poster", defaultSpriteName: "placeholder_poster");
        
        var data = new ServiceCardData(model.ChaseCardID, 1);
        ChaseCard.initialize(data, progress[model.ChaseCardID], counts[model.ChaseCardID], true);
        ChaseCardDescriptionText.text = model.ChaseCardDescription;
        NewComboCountText.text = model.NewCombos.Count + " powerful new combos!";

        elapsedTime = 0f;
        // Clamped at zero, so an expired box shows 00:00:00 and Update never starts counting.
        timeRemaining = Mathf.Max(0, (int)(model.EndTime - DorvaDex.AbstractManagers.GameTime.seconds));
        showTimeRemaining();
    }
    
    /// <summary>
    /// Over one day (86400 s) it shows whole days: 200000 s reads 2 Days Left in yellow, 86401 s
    /// reads 1 Day Left, and three or more days are white. Otherwise it shows hours:minutes:seconds
    /// in red, so 3725 s reads 01:02:05.
    /// </summary>
    private void showTimeRemaining() {
        string str;
        if(timeRemaining > 24 * 60 * 60) {
            var days = Mathf.FloorToInt(timeRemaining / (24 * 60 * 60));
            str = string.Format("{0} Day{1} Left", days, days == 1 ? string.Empty : "s");
            
            TimeRemainingText.color = days > 2 ? Color.white : Color.yellow;
        }
        else {
            var timeSpan = System.TimeSpan.FromSeconds(timeRemaining);
            str = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            
            TimeRemainingText.color = Color.red;
        }
        
        TimeRemainingText.text = str;
        // Makes TextMeshPro rebuild its mesh now so the new text and color appear at once.
        TimeRemainingText.ForceMeshUpdate();
    }

    public void OnTabChange() {
        // Shows only the scroller whose index matches the selected tab, so Scrollers must be
        // ordered like the tabs.
        for(int i = 0; i < Scrollers.Length; i++) {
            Scrollers[i].SetActive(i == Tabs.SelectedIndex);
        }
    }

    public void ShowBonusCardPopup()
    {
        // A reward card ID of 0 means there is no completion card, so the item's description is
        // shown as a message instead.
        if (model.BoxRewardCardID == 0)
        {
            Managers.Popup.Message(model.Desc);
        }
        else
        {
            var header = "Completion Bonus";
            var description = "Complete your collection and receive this bonus card!";

            Managers.Popup
                .Load<PrizeCardPopup>(PrizeCardPopupPrefab)
                .Init(model.BoxRewardCardID, header, description)
                .Show();
        }
    }
	
    public void OnBuyItem() {
        // The response callback is empty; this popup refreshes only through updateItem on
        // STORE_PURCHASE.
        Managers.Store.BuyItem(model, originTracking, response => { });
    }
}
