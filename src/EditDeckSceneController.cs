/*
 * Runs the deck editing screen, where one scroller shows the current deck and another shows the
 * remaining library. Dropping a card onto the other scroller's collider first updates the deck
 * manager. An animated copy then flies to the target, and the card is added there. Start wires up
 * the message listeners, both popups and both scrollers, and prefetches an auto deck. StartRoutine
 * runs after Start and on every SCREEN_LOADED broadcast, blocking touch while achievements show
 * and opening the leader popup if the screen parameters ask for it. Leaving enforces the deck size
 * limits, then saves and goes home. While Auto Deck is on, manual edits are refused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardBabies.Data;

public class EditDeckSceneController : MonoBehaviour
{
    public const string PARAM_POPUP = "Popup";
    public const string PARAM_LEADER_SELECT_POPUP = "LeaderSelectPopup";

    /// <summary>
    /// Proxies the screen manager's global touch flag, so setting it false blocks input for the
    /// whole screen until something sets it back.
    /// </summary>
    public bool touchEnabled {get{return Managers.Screen.TouchEnabled;} set{Managers.Screen.TouchEnabled = value;}}

    public LeaderCard Leader;

    public CardScrollerViewNew NewDeck;
    public CardScrollerViewNew NewLibrary;

    public TMPro.TextMeshPro DeckCardCountText;
    public TMPro.TextMeshPro LibraryCardCountText;

    public GameObject FilterButton;

    public tk2dUIToggleButton AutoDeckButton;

    public CardViewFull DraggedCard;

    public CardFilterPopup FilterPopup;

    private LeaderSelectPopup _leaderSelectPopup;

    /// <summary>
    /// These three fields are filled by the GetAutoDeck callback; a null _potentialAutoDeck means
    /// the response has not arrived yet.
    /// </summary>
    private List<int> _potentialAutoDeck;
    private int _potentialAutoCommander;
    private int _potentialAutoDeckId;

	/// <summary>
	/// Each size warning is shown at most once per visit; both flags are reset in Start.
	/// </summary>
	private bool _hasSeenMaxMsg;
	private bool _hasSeenMinMsg;

    void Start()
    {
        Messenger.AddListener("SCREEN_LOADED", OnScreenLoaded);
        Messenger.AddListener("BACK_BUTTON_PRESSED", GoBack);
        Messenger.AddListener("PLAYER_DATA_UPDATED", updateLeaderCard);

        // The popup is kept alive across hides so it can be shown again, and each hide refreshes
        // the leader card from the deck manager.
        _leaderSelectPopup = Managers.Popup.Load<LeaderSelectPopup>().Init();
        _leaderSelectPopup.DontDestroyOnHide = true;
		_leaderSelectPopup.setOnHide(popup => { updateLeaderCard(); });

        Leader.SetOnClick(() => 
            {
                ShowLeaderSelectPopup();
            });
		
		FilterPopup.DontDestroyOnHide = true;
		FilterPopup.SetOnAction(filter => { NewLibrary.CardFilter = filter; });
		Managers.Popup.Add<CardFilterPopup>(FilterPopup.gameObject);

		// Both scrollers share OnDeckUpdate, which recomputes both counts from the deck manager
		// and ignores which scroller fired.
		NewDeck.OnDataUpdate += OnDeckUpdate;
		NewDeck.OnCardDragEnd = OnDeckDragEnd;
		// Deck and library are filled from separate manager queries and both sorted
		// alphabetically.
		NewDeck.Init(Managers.Deck.CurrentDeckCards.Cast<ServiceCardData>().ToList());
		NewDeck.InfoPopup.ShowLevel = false;
		NewDeck.SortBy(CardScrollerViewNew.SortOrder.Alpha);

        NewLibrary.OnDataUpdate += OnDeckUpdate;
        NewLibrary.OnCardDragEnd = OnLibraryDragEnd;
		NewLibrary.Init(Managers.Deck.GetCardsWithoutDeck().Cast<ServiceCardData>().ToList());
		NewLibrary.InfoPopup.ShowLevel = false;
		NewLibrary.SortBy(CardScrollerViewNew.SortOrder.Alpha);

		updateLeaderCard();

        AutoDeckButton.IsOn = Managers.Player.AutoDeckSetting;
        // The auto deck is fetched ahead of time; until the response arrives, the toggle cannot
        // be switched on.
        Managers.Deck.GetAutoDeck(response => 
            {
                _potentialAutoDeck = response.AutoCards;
                _potentialAutoCommander = response.AutoCommanderId;
                _potentialAutoDeckId = response.AutoDeckId;
            });

		_hasSeenMaxMsg = false;
		_hasSeenMinMsg = false;

		StartCoroutine(StartRoutine());
    }

    void OnDestroy()
	{
		Messenger.RemoveListener("BACK_BUTTON_PRESSED", GoBack);
        Messenger.RemoveListener("PLAYER_DATA_UPDATED", updateLeaderCard);
        
		Messenger.RemoveListener("SCREEN_LOADED", OnScreenLoaded);
	}

    void OnScreenLoaded()
    {
        StartCoroutine(StartRoutine());
    }
       
    IEnumerator StartRoutine()
    {
        touchEnabled = false;

        yield return StartCoroutine(Managers.Achievement.ShowCompletedAchievements());

        // Opens the leader popup only when it is not already visible and the "Popup" parameter
        // equals "LeaderSelectPopup".
        if(!_leaderSelectPopup.IsVisible && Managers.Screen.ScreenParams.ContainsKey(PARAM_POPUP) && Managers.Screen.ScreenParams[PARAM_POPUP] == PARAM_LEADER_SELECT_POPUP)
        {
            ShowLeaderSelectPopup();
        }

        touchEnabled = true;

        Messenger.Broadcast("SCENE_READY");
    }

    public void ShowLeaderSelectPopup()
    {
        _leaderSelectPopup.Show();
    }
	
	public void ShowCardFilterPopup()
	{
		// Seeds the popup with the library's current filter; choosing an action assigns the new
		// filter back to the library.
		FilterPopup.Init(NewLibrary.CardFilter).Show();
	}

	public void GoBack()
	{
        // Enforce min deck size
        if(NewDeck.UnfilteredCount < Managers.Deck.MinDeckCards)
        {
            Managers.Popup.Message(string.Format("Your deck must contain at least {0} {1}.", Managers.Deck.MinDeckCards, Managers.Deck.MinDeckCards == 1 ? "card" : "cards"));
            return;
        }

        // Enforce max deck size
        if(NewDeck.UnfilteredCount > Managers.Deck.MaxDeckCards)
        {
            Managers.Popup.Message(string.Format("Your deck can only have up to {0} {1}.", Managers.Deck.MaxDeckCards, Managers.Deck.MaxDeckCards == 1 ? "card" : "cards"));
            return;
        }
        
		// Touch stays disabled here; the save callback navigates away instead of restoring it.
		touchEnabled = false;
        Managers.Deck.SaveDeck(Managers.Deck.CurrentDeckID, x =>
        {
            Managers.Screen.NavigateTo(TScreen.Home);
        });
	}

	void updateLeaderCard()
	{
        ServiceDeckCardData currentCommander = Managers.Deck.CurrentDeckCommander;

        // The commander's card is looked up by ID and shown at the level stored in the deck.
        Card currentCommanderData = Managers.Card.GetCardByID(currentCommander.CardID);

        Leader.Init(currentCommanderData, currentCommander.Level);
	}

    protected void OnDeckUpdate(CardScrollerViewNew scroller)
    {
        int deckCount = Managers.Deck.CurrentDeckCards.Count;
        // The library count is inventory minus deck: 60 owned cards with 25 in the deck show 35.
        int libraryCount = Managers.Deck.GetCardsInInventory().Count - deckCount;

        DeckCardCountText.text = deckCount.ToString();
        LibraryCardCountText.text = libraryCount.ToString();
    }

    bool OnDeckDragEnd(CardScrollerViewNew scroller, int cardIndex, CardViewFull deckCard)
    {
        // Expand grows the size, so the target's bounds extend 1 unit in each direction along z.
        // This lets a dragged card at a different depth still count as over the library.
        Bounds hitBounds = NewLibrary.GetComponent<BoxCollider>().bounds;
        hitBounds.Expand(new Vector3(0, 0, 2));

        if(!hitBounds.Contains(deckCard.transform.position))
            return false;

        if(Managers.Player.AutoDeckSetting)
        {
            Managers.Popup.Message("Turn Auto Deck off to modify your deck.");
            return false;
        }

        // The manager is changed before any visuals move; a null result aborts the drop with a
        // message.
        if(Managers.Deck.RemoveCardFromDeck(deckCard.CardData.UnitIndex) == null)
        {
            Managers.Popup.Message("Failed to remove card from deck.");
            return false;
        }

		// Warns once when the deck is at or below the minimum, since further removals would
		// prevent leaving.
		if(!_hasSeenMinMsg && NewDeck.UnfilteredCount <= Managers.Deck.MinDeckCards)
		{
			Managers.Popup.Message(string.Format("You won't be able to leave unless your deck contains at least {0} {1}.", Managers.Deck.MinDeckCards, Managers.Deck.MinDeckCards == 1 ? "card" : "cards"));
			_hasSeenMinMsg = true;
		}

        DraggedCard.initialize(deckCard.CardData, CardView.CardStatus.offScreen, 0);
        DraggedCard.transform.position = deckCard.transform.position;
        // Rescales the shared DraggedCard by the ratio of world scales so it matches the source
        // card's size. A source at 0.5 and a copy at 1.0 halves the copy's local scale.
        DraggedCard.transform.localScale *= deckCard.transform.lossyScale.x / DraggedCard.transform.lossyScale.x;
        DraggedCard.gameObject.SetActive(true);

        touchEnabled = false;

        // Flies the copy in 0.125 seconds to the library, 0.5 units nearer the camera. On
        // completion the card joins the library and is re-sorted, the copy is hidden, and touch
        // returns. Blocking touch until then stops a second drag from reusing DraggedCard
        // mid-flight.
        Go.addTween(new GoTween(DraggedCard.transform, 0.125f, new GoTweenConfig().position(NewLibrary.transform.position + new Vector3(0, 0, -0.5f)).setEaseType(GoEaseType.QuadIn),
                x =>
                    {
                        NewLibrary.Add(DraggedCard.GetComponent<CardViewFull>().CardData);
                        NewLibrary.SortBy(CardScrollerViewNew.SortOrder.Alpha);

                        DraggedCard.gameObject.SetActive(false);

                        touchEnabled = true;
                    }));

        return true;
    }

    bool OnLibraryDragEnd(CardScrollerViewNew scroller, int cardIndex, CardViewFull libraryCard)
    {
        Bounds hitBounds = NewDeck.GetComponent<BoxCollider>().bounds;
        hitBounds.Expand(new Vector3(0, 0, 2));

        if(!hitBounds.Contains(libraryCard.transform.position))
            return false;

        if(Managers.Player.AutoDeckSetting)
        {
            Managers.Popup.Message("Turn Auto Deck off to modify your deck.");
            return false;
        }

        if(Managers.Deck.AddCardToDeck(Managers.Deck.CurrentDeckID, libraryCard.CardData.UnitIndex) == null)
        {
            Managers.Popup.Message("Failed to add card to deck.");
            return false;
        }

		// Warns once when the deck reaches or exceeds the maximum, since going over would prevent
		// leaving.
		if(!_hasSeenMaxMsg && NewDeck.UnfilteredCount >= Managers.Deck.MaxDeckCards)
		{
			Managers.Popup.Message(string.Format("You won't be able to leave unless your deck has no more than {0} {1}.", Managers.Deck.MaxDeckCards, Managers.Deck.MaxDeckCards == 1 ? "card" : "cards"));
			_hasSeenMaxMsg = true;
		}

        DraggedCard.initialize(libraryCard.CardData, CardView.CardStatus.offScreen, 0);
        DraggedCard.transform.position = libraryCard.transform.position;
        DraggedCard.transform.localScale *= libraryCard.transform.lossyScale.x / DraggedCard.transform.lossyScale.x;
        DraggedCard.gameObject.SetActive(true);

        touchEnabled = false;

        // Same flight as the deck-to-library case, targeting the deck scroller instead.
        Go.addTween(new GoTween(DraggedCard.transform, 0.125f, new GoTweenConfig().position(NewDeck.transform.position + new Vector3(0, 0, -0.5f)).setEaseType(GoEaseType.QuadIn),
            x =>
                {
                    NewDeck.Add(DraggedCard.GetComponent<CardViewFull>().CardData);
                    NewDeck.SortBy(CardScrollerViewNew.SortOrder.Alpha);

                    DraggedCard.gameObject.SetActive(false);

                    touchEnabled = true;
                }));
            
        return true;
    }

    public void OnAutoOptimizeToggle(tk2dUIToggleButton button)
    {
        // Turning the toggle on before the prefetched deck arrives is reverted.
        if(button.IsOn && _potentialAutoDeck == null)
        {
            button.IsOn = false;
            Managers.Popup.Message("Auto Deck is not ready yet. Please try again.");
            return;
        }

        // The setting is saved either way; turning it off keeps the current deck and only lifts
        // the edit block.
        Managers.Player.AutoDeckSetting = button.IsOn;

        if(button.IsOn)
        {
            // Applies the prefetched deck, rebuilds both scrollers from the manager and refreshes
            // the leader card.
            Managers.Deck.SetDeck(_potentialAutoDeckId, _potentialAutoDeck);

            NewDeck.Init(Managers.Deck.CurrentDeckCards.Cast<ServiceCardData>().ToList());
            NewDeck.SortBy(CardScrollerViewNew.SortOrder.Alpha);

            NewLibrary.Init(Managers.Deck.GetCardsWithoutDeck().Cast<ServiceCardData>().ToList());
            NewLibrary.SortBy(CardScrollerViewNew.SortOrder.Alpha);

            updateLeaderCard();
        }
    }
}
