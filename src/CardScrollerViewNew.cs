/*
 * Shows a horizontally scrolling strip of cards backed by a list of card data, drawing only the
 * slots near the viewport with a small pool of reused card views. Init, Add and Remove change the
 * data. Sorting and CardFilter rebuild the filtered list through ApplyFilter, and Refresh places
 * the views for the current scroll offset. Input comes either from a tk2dUIItem or from
 * FingerGestures and feeds the same drag handlers. These move the offset, record a fling speed
 * that Update decays, or lift a card out of the strip for OnCardDragEnd to accept. Taps open a
 * shared info popup for the card under the finger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardBabies;
using CardBabies.Data;
using UnityEngine;
using CardBabies.Utils;

[RequireComponent(typeof(RectTransform))]
public class CardScrollerViewNew: MonoBehaviour
{   
	
    /// <summary>
    /// Each value picks the final primary key in SortBy(SortOrder); ties fall back to name and then
    /// level.
    /// </summary>
    public enum SortOrder
    {
        Alpha,
        Attack,
        Defense,
        InDeck,
        NoDeck,
        DustInDeckRarity,
        UpgradeTutorial,
    }
	
	/// <summary>
	/// Drag-out thresholds are fractions of Screen.height, compared with screen-pixel distances. On
	/// a 1000 px tall screen, a lift needs more than 20 px of vertical travel and is ruled out
	/// after 200 px of summed horizontal movement.
	/// </summary>
	private const float DISABLE_DRAG_OUT_HORIZONTAL_DISTANCE_THRESHOLD = 0.2f;
	private const float DRAGGED_OUT_VERTICAL_DISTANCE_THRESHOLD = 0.02f;
	private const float SWIPE_VERTICAL_DISTANCE_THRESHOLD = 0.1f;
	private const float SWIPE_VELOCITY_THRESHOLD = 0.5f;

	public delegate void DataUpdateHandler(CardScrollerViewNew scroller);
	public delegate void CardTapHandler( CardScrollerViewNew scroller, int cardIndex );
	public delegate void CardDragOutHandler( CardScrollerViewNew scroller, int cardIndex, Vector2 screenPos );
	public delegate void CardSwipeOutHandler( CardScrollerViewNew scroller, int cardIndex, FingerGestures.SwipeDirection direction);
	public delegate bool CardDragEndHandler( CardScrollerViewNew scroller, int cardIndex, CardViewFull draggedCard );
	public event DataUpdateHandler OnDataUpdate = null;
    public event CardTapHandler OnCardTap = null;
	public event CardDragOutHandler OnCardDragOut = null;
	public event CardSwipeOutHandler OnCardSwipeOut = null;
	/// <summary>
	/// A plain delegate field rather than an event, so a single handler decides whether a lifted
	/// card is taken; returning true removes it from the data. A drag-out can only begin while this
	/// is set.
	/// </summary>
	public CardDragEndHandler OnCardDragEnd = null;
	
    public bool ShowInDeckBanner = false;
    public bool ShowComboBanner = false;
    public bool ScaleCardsToFit = false;
    public GameObject CardPrefab;
    public GameObject ProgressBarPrefab;
    public GameObject CardInfoPopupPrefab;
    private CardInfoPopup _InfoPopup = null;

    /// <summary>
    /// Loaded on first use and marked DontDestroyOnHide so the same popup serves every tap;
    /// OnDestroy destroys it.
    /// </summary>
    public CardInfoPopup InfoPopup
    {
        get
        {
            if( _InfoPopup == null )
            {
                _InfoPopup = Managers.Popup.Load<CardInfoPopup>( CardInfoPopupPrefab );
                _InfoPopup.DontDestroyOnHide = true;
            }
            return _InfoPopup;
        }
        private set { _InfoPopup = value; }
    }
    /// <summary>
    /// Card ID that combo banners are checked against when ShowComboBanner is set; 0 turns combo
    /// banners off.
    /// </summary>
    public int ComboableCardID{get;set;}
	
    private CardFilter _cardFilter = null;
    public CardFilter CardFilter
    {
        get
        {
            return _cardFilter;
        }
        set
        {
            // Setting the filter rebuilds the filtered list and returns the scroll to the start.
            _cardFilter = value;
            ApplyFilter();
            Reset();
        }
    }

    /// <summary>
    /// Toggles the collider that receives input; OnTap also checks it before opening the popup.
    /// </summary>
    public bool touchEnabled
    {
        get { return GetComponent<Collider>().enabled; }
        set { GetComponent<Collider>().enabled = value; }
    }

    public int Count
    {
        get { return _filteredCardData.Count; }
    }
	
    public int UnfilteredCount
    {
        get { return _cardData.Count; }
    }

    /// <summary>
    /// Index of the card under the centre of the container (local x of 0). When nothing is there,
    /// the last index is returned, which is -1 for an empty list. Example: scroll 3, card width 2,
    /// container 10 gives floor((3 + 0 + 5) / 2) = 4.
    /// </summary>
    public int CurrentIndex
    {
        get
        {
            int index = CardIndexAt( 0 );
            return index >= 0 ? index : _filteredCardData.Count - 1;
        }
    }	
	
    private int _defaultCardID = 10001;
    private float _containerWidth = 0;
	private float _containerHeight = 0;
	private float _cardScale = 1;
    /// <summary>
    /// Slot width in container units, set in Awake from the first card's collider; all scroll maths
    /// divides by it.
    /// </summary>
    private float _cardWidth = 0;
    private float _lastScrollX = 0;
    /// <summary>
    /// Content offset of the container's left edge, kept between 0 and _maxScrollX; _lastScrollX
    /// holds the offset at the last redraw in Update and is used to spot movement and large jumps
    /// in Refresh.
    /// </summary>
    private float _scrollX = 0;
    private float _maxScrollX = 0;
    /// <summary>
    /// Fling speed in container units per second. It is set while dragging, decayed in Update, and
    /// capped at plus or minus _maxSpeed, which Reset sets to 20 card widths.
    /// </summary>
    private float _scrollSpeed = 0;
    private float _maxSpeed = 0;
    private Vector2 _dragStartScreenPos;
    private Vector2 _dragStartPos;
    private int _dragStartIndex = -1;
    private float _dragStartTime = 0;
	private float _dragStartScrollX = 0;
    /// <summary>
    /// Set once a drag or vertical swipe lifts a card. It stays set until the next OnDragBegin, and
    /// while set, Update no longer redraws on scroll changes.
    /// </summary>
    private bool _draggedOut = false;
    private bool _isDragging = false;
	private float _lastDragTime = 0;
	private float _totalHorizontalDragDistance = 0;
    private bool _needsReload = false;

    /// <summary>
    /// Fraction of the release speed lost per second of coasting in Update.
    /// </summary>
    [Range(0, 1)]
    public float Deceleration = 0.9f;

    /// <summary>
    /// Pool of reusable views: data index i is drawn by _cards[i % pool size]. Awake sizes the pool
    /// to the container width in slots plus two so on-screen slots map to distinct views.
    /// </summary>
    private List<CardViewFull> _cards = new List<CardViewFull>();
    /// <summary>
    /// _cardData holds every card in sort order. _filteredCardData is the subset passing
    /// CardFilter, or the same list instance when there is no filter. Indexes used by events, taps
    /// and Remove(int) refer to the filtered list.
    /// </summary>
    private List<ServiceCardData> _cardData = new List<ServiceCardData>();
    private List<ServiceCardData> _filteredCardData = new List<ServiceCardData>();

    void Awake()
    {
		Messenger.AddListener( "TUTORIAL_ACTIVATED", StartTutorial );
        ComboableCardID = 0;
        _containerWidth = GetComponent<RectTransform>().rect.width;
		_containerHeight = GetComponent<RectTransform>().rect.height;

        // Sized to the container so taps and drags anywhere on the strip reach this object; an
        // existing BoxCollider is left as it is.
        BoxCollider col = GetComponent<BoxCollider>();
        if( col == null )
        {
            col = gameObject.AddComponent<BoxCollider>();
			col.size = new Vector3( _containerWidth, _containerHeight, 0f );
        }

        GameObject obj;
        Vector2 focus = new Vector2( 0.5f, 0.5f );

        CardViewFull[] existingCards = transform.GetComponentsInChildren<CardViewFull>( true );
        // Ten views, or the number of existing children, is only the bound until the first card is
        // measured. The loop re-reads cardCount each pass, so the count recomputed at i == 0 takes
        // over.
        int cardCount = Mathf.Max( 10, existingCards.Length );

        for( int i = 0; i < cardCount; i++ )
        {
            // Load the card prefab
            if( i < existingCards.Length ) obj = existingCards[i].gameObject;
			else if( CardPrefab == null ) obj = CardViewFull.instantiateCard();
			else obj = GameObject.Instantiate( CardPrefab ) as GameObject;
				
                
			obj.GetComponent<CardViewFull>().V2 = true;

            ScreenUtil.SetLayer( obj, gameObject.layer, true );
            obj.transform.SetParent( transform, false );
            obj.SetActive( false ); // Not needed just yet
            obj.transform.localScale = Vector3.one;

            // Init the card and add it to the deck
            _cards.Add( obj.GetComponent<CardViewFull>() );

            // Add a progress bar to the card
            GameObject progressBar = GameObject.Instantiate( ProgressBarPrefab == null ? 
				Resources.Load<GameObject>("Prefabs/UI/ProgressBar") 
				: ProgressBarPrefab 
			) as GameObject;
				
            // Each view carries an inactive progress bar child placed just below it.
            progressBar.transform.SetParent( obj.transform, false );
            progressBar.transform.localScale = Vector3.one;
            progressBar.transform.localPosition = new Vector3( 0, -3.2f, -0.05f );
            progressBar.name = "ProgressBar";
            ScreenUtil.SetLayer( progressBar, gameObject.layer, true );
            progressBar.SetActive( false );

            // Calculate the card scale and width
            if( i == 0 )
            {
                // With ScaleCardsToFit, a card's collider height fills the container height;
                // otherwise cards are drawn at half size. The 1.03 factor leaves a small gap
                // between slots. Example: a collider 4 wide at scale 0.5 gives a slot of 2.06, and
                // a container 10 wide then needs ceil(4.85) + 2 = 7 views.
                _cardScale = ScaleCardsToFit ? _containerHeight / obj.GetComponent<BoxCollider>().size.y : 0.5f;
                _cardWidth = obj.GetComponent<BoxCollider>().size.x * _cardScale * 1.03f; // Just slightly larger than the card

                // Ensure we have enough cards to fill the container plus a little more
                cardCount = Mathf.Max( Mathf.CeilToInt( _containerWidth / _cardWidth ) + 2, existingCards.Length );
            }
        }	
		
		// With a tk2dUIItem, press, per-frame move and release feed the same drag handlers;
		// otherwise FingerGestures supplies tap, drag and swipe.
		if( GetComponent<tk2dUIItem>() != null )
        {
            GetComponent<tk2dUIItem>().OnClick += OnClick;
            GetComponent<tk2dUIItem>().OnDown += OnPress;
			GetComponent<tk2dUIItem>().OnRelease += OnRelease;
        }
        else
        {
            FingerGesturesHelper.OnObjectTap(gameObject, OnTap);
            FingerGesturesHelper.OnObjectDrag(gameObject, OnDragBegin, OnDragMove, OnDragEnd);
            FingerGesturesHelper.OnObjectSwipe(gameObject, OnSwipe);
        }
    }

    void OnDestroy()
    {
		Messenger.RemoveListener( "TUTORIAL_ACTIVATED", StartTutorial );
        // Passing null clears the FingerGestures handlers registered in Awake.
        FingerGesturesHelper.OnObjectTap(gameObject, null);
        FingerGesturesHelper.OnObjectDrag(gameObject, null, null, null);
        FingerGesturesHelper.OnObjectSwipe(gameObject, null);

        if ( _InfoPopup != null )
        {
            UnityEngine.Object.Destroy(_InfoPopup.gameObject);
        }
    }

	/// <summary>
	/// Runs on the TUTORIAL_ACTIVATED message and marks every pooled view, not only the visible
	/// ones, as highlightable.
	/// </summary>
	private void StartTutorial()
	{
		foreach( CardViewFull card in _cards )
		{
			Managers.Tutorial.SetHighlightable( card.gameObject );
		}
	}
    #region Init Methods
    public void Init(List<ServiceDeckCardData> cards)
    {
        // Cast().ToList() builds a new list, so later Add and Remove do not touch the caller's
        // list.
        Init(cards.Cast<ServiceCardData>().ToList());
    }

    public void Init( List<ServiceCardData> cards )
    {
        // The list is kept by reference, so Add and Remove change the caller's list until a sort
        // replaces it. Reset after ApplyFilter returns the strip to the first card, and the next
        // Update redraws it.
        _cardData = cards;
        ApplyFilter();
        Reset();
    }
    #endregion	
    #region Sorting
    /// <summary>
    /// Does not redraw by itself; _needsReload makes the next Update hide all views and lay them
    /// out from offset 0.
    /// </summary>
    public void Reset()
    {
        _maxSpeed = _cardWidth * 20;
        _scrollX = 0;
        _needsReload = true;
        _lastScrollX = 0;
        _scrollSpeed = 0;
        _isDragging = false;
    }
	
    /// <summary>
    /// Re-sorts the full list with a stable sort and redraws, keeping the current scroll offset.
    /// </summary>
    public void SortBy(Func<ServiceCardData, int> func)
    {
        _cardData = _cardData.OrderBy( func ).ToList();  
        ApplyFilter();
    }
	
    public void SortBy(SortOrder order, List<int> cardsInFront = null ) 
    {   
        // Each OrderBy is stable, so each later sort becomes the primary key and earlier ones
        // break ties; after these two lines the order is by name, then level. The deck-based
        // orders cast each item to ServiceDeckCardData, so they need a list of deck cards or the
        // cast throws.
        _cardData = _cardData.OrderBy(x => x.Level).ToList();
        _cardData = _cardData.OrderBy(x => x.BaseCard.Name).ToList();

        switch (order)
        {
            default:
            case SortOrder.Alpha:
                break;
            case SortOrder.Attack:
                _cardData = _cardData.OrderByDescending(x => x.Stats.Attack).ToList();
                break;
            case SortOrder.Defense:
                _cardData = _cardData.OrderByDescending(x => x.Stats.Health).ToList();
                break;
            case SortOrder.InDeck:
				_cardData = _cardData.OrderByDescending(x => ((ServiceDeckCardData)x).DeckID).ToList();
                break;
            case SortOrder.NoDeck:
                _cardData = _cardData.OrderBy(x => ((ServiceDeckCardData)x).DeckID).ToList();
                break;
            case SortOrder.DustInDeckRarity:
                // Chained OrderByDescending calls are not ThenBy, so the last key wins:
                // upgrade-boost cards first, then higher DeckID, then higher rarity, then name and
                // level.
                _cardData = _cardData.OrderByDescending(x => x.Stats.Rarity).OrderByDescending(x => ((ServiceDeckCardData)x).DeckID).OrderByDescending(x => x.IsUpgradeBoost).ToList();
                break;
            case SortOrder.UpgradeTutorial:
                // Final order: cards without upgrade boost first (false sorts before true), then
                // higher DeckID, then lower rarity.
                _cardData = _cardData.OrderBy(x => x.Stats.Rarity).OrderByDescending(x => ((ServiceDeckCardData)x).DeckID).OrderBy(x => x.IsUpgradeBoost).ToList();
                break;
        }
        
        if( cardsInFront != null ) 
        {
            // Sorting on a bool descending puts listed unit indexes first while keeping the order
            // chosen above inside both groups.
            _cardData = _cardData.OrderByDescending(x => cardsInFront.Contains(x.UnitIndex) ).ToList();
        }
        
        ApplyFilter();
    }

    public void SortCardsByComboAvailability( CardView card1, CardView card2, List<int> cardsInFront = null)
    {
        _cardData = _cardData.OrderBy(x => x.Level).ToList(); // Secondary
        _cardData = _cardData.OrderBy(x => x.BaseCard.Name).ToList(); // Primary

        // Only when exactly one card is given does its ID become ComboableCardID. Cards with an
        // available combo then come first, and within each group unlearned combos come before
        // learned ones. Otherwise the ID is cleared, which turns combo banners off in Refresh.
        if ( card1 != null && card2 == null || card1 == null && card2 != null )
        {
            ComboableCardID = card1 == null ? card2.cardID : card1.cardID;
            _cardData = _cardData.OrderBy(x => Managers.Combo.IsComboLearned(ComboableCardID, x.CardID) ).ToList();
            _cardData = _cardData.OrderByDescending(x => Managers.Combo.IsComboAvailable(ComboableCardID, x.CardID) ).ToList();
        }
        else
        {
            ComboableCardID = 0; 
        }
        
        if( cardsInFront != null ) 
        {
            _cardData = _cardData.OrderByDescending(x => cardsInFront.Contains(x.UnitIndex) ).ToList();
        }
        
        ApplyFilter();
        Reset();
    }
    #endregion
    #region Filtering
    /// <summary>
    /// Rebuilds the filtered list, redraws at once with a full reload, then notifies OnDataUpdate.
    /// </summary>
    private void ApplyFilter()
    {
        if (_cardFilter == null)
        {
            _filteredCardData = _cardData;
        }
		else
		{
        	_filteredCardData = _cardData.Where(_cardFilter.IsMatch).ToList();
		}
        
        _needsReload = true;
        Refresh();
        
        if( OnDataUpdate != null ) OnDataUpdate( this );
    }
	#endregion
    #region SearchBarView
	/// <summary>
	/// Maps the search bar's sort choice to SortBy; any choice not listed falls back to
	/// alphabetical.
	/// </summary>
	private void OnSearchChange( CardScrollerSearchBarView searchBar, CardScrollerSearchBarView.TSortOrder sortOrder, string searchText )
	{
		switch ( sortOrder )
		{
        default:
        case CardScrollerSearchBarView.TSortOrder.Alpha:
            SortBy( CardScrollerViewNew.SortOrder.Alpha, null );
			break;
        case CardScrollerSearchBarView.TSortOrder.Attack:
            SortBy( CardScrollerViewNew.SortOrder.Attack, null );
			break;
        case CardScrollerSearchBarView.TSortOrder.Defense:
            SortBy( CardScrollerViewNew.SortOrder.Defense, null );
			break;
		}
	}
	#endregion
	
    #region Scroller Logic
    /// <summary>
    /// Lays out the slots from one before the first visible card to one after the last. A pooled
    /// view is given data only while inactive, so any change that could leave a view showing stale
    /// data hides every view first.
    /// </summary>
    private void Refresh()
    {
        float offset;
        float scale;
        CardView card;
        ServiceCardData cardData;

        if(_needsReload)
        {
            // Taken before the new bound is computed so a strip scrolled to its end stays pinned
            // to the new end. Example: 10 cards of width 2 in a container 10 wide give a bound of
            // 10; after one removal it is 8, and an offset of 10 moves to 8.
            bool atMaxScroll = _scrollX >= _maxScrollX;

            // Only some will be in view but they all need to be recalculated
            _maxScrollX = Mathf.Max( 0, _cardWidth * _filteredCardData.Count - _containerWidth );

            if( _scrollX > _maxScrollX || atMaxScroll) 
                _scrollX = _maxScrollX;

            _cards.ForEach( delegate( CardViewFull c ) { 
                c.gameObject.SetActive(false);
                c.status = CardView.CardStatus.inHand;
            });

            _needsReload = false;
        }
        else if( Mathf.Abs( _scrollX - _lastScrollX ) >= _cardWidth )
        {
            // A jump of a card width or more can skip past the edge slots, so every view is
            // hidden and the visible ones are set up again below.
            _cards.ForEach( delegate( CardViewFull c ) { c.gameObject.SetActive(false); } );
        }

        // offset is measured from the container's left edge; adding center converts it to the
        // centred local space.
        float center = -_containerWidth / 2;
        // Example: scroll 3, card width 2, container 10: the first visible slot is floor(1.5) = 1
        // and the last is ceil(6.5) - 1 = 6, so slots 0 to 7 are visited.
        int offsetOffscreenMin = Mathf.FloorToInt(_scrollX / _cardWidth);
        int offsetOffscreenMax = Mathf.Min(_filteredCardData.Count, Mathf.CeilToInt((_scrollX + _containerWidth) / _cardWidth)) - 1;

        for (int i = Mathf.Max(0, offsetOffscreenMin - 1); i <= Mathf.Min(_filteredCardData.Count - 1, offsetOffscreenMax + 1); i++)
        {
            card = CardAtIndex( i );
            offset = _cardWidth / 2 + i * _cardWidth - _scrollX;

            // Distance of the card's centre from the nearer edge; at minus half a card or less,
            // the card lies wholly outside and is hidden.
            float cardEdgeDistance = Mathf.Min( offset, _containerWidth - offset );
            if( cardEdgeDistance <= -_cardWidth / 2 )
            {
                card.gameObject.SetActive(false);
                continue;
            }
            // Reconfigure the card if it needs it
            if( !card.gameObject.activeSelf && _filteredCardData[i] != null )
            {
                cardData = _filteredCardData[i];
                card.GetComponent<CardViewFull>().initialize( cardData, CardView.CardStatus.offScreen, 0);
                card.status = CardView.CardStatus.inHand;
                card.name = "Card " + i;
                if ( ShowComboBanner )
                {
                    if (ComboableCardID > 0)
                    {
                        Combo combo = Managers.Combo.GetComboResult(card.cardID, ComboableCardID);
                        if (combo == null)
                        {
                            card.banner = CardView.Banner.noCombo;
                        }
                        else
                        {
                            card.banner = (Managers.Combo.IsComboInInventory(combo) || Managers.Combo.IsResearchingCombo(combo))
                                ? CardView.Banner.ready : CardView.Banner.none;
                        }
                    }
                    else
                    {
                        card.banner = CardView.Banner.none;
                    }
                }
                else if( ShowInDeckBanner ) 
                {
                    card.banner = Managers.Deck.IsCardInDeck( (ServiceDeckCardData)cardData ) ? CardView.Banner.inDeck : CardView.Banner.none;
                }
                else 
                {
                    card.banner = CardView.Banner.none;
                }
            }

            // A card partly past an edge is pulled back inside by 90% of its overhang and shrunk
            // in proportion to its centre's distance from that edge. Example: width 2, centre 0.5
            // from the left edge: the overhang of 0.5 moves it to 0.95 and scales it to 0.95.
            if( cardEdgeDistance < _cardWidth / 2 ) // Is teetering on the edge of the screen
            {
                if( offset < -center )
                {
                    offset += ( _cardWidth / 2 - cardEdgeDistance ) * 0.9f;
                    scale = offset / _cardWidth * 2;
                }
                else
                {
                    offset -= ( _cardWidth / 2 - cardEdgeDistance ) * 0.9f;
                    scale = ( _containerWidth - offset ) / _cardWidth * 2;
                }
            }
            else
            {
                scale = 1;
            }

            // Counts slots to the nearer end of the visible range, capped at 4. This z value gives
            // cards near the middle a more negative z than those at the ends.
            card.index = Mathf.Clamp( Mathf.Min( i - offsetOffscreenMin, offsetOffscreenMax - i ), 0, 4);
            card.gameObject.SetActive( true );
            card.transform.localPosition = new Vector3( center + offset, 0, card.index * -0.05f );
            card.transform.localScale = Vector3.one * ( scale * _cardScale );

        }
    }

    /// <summary>
    /// Wraps the data index onto the pool; slots a pool size apart share one view.
    /// </summary>
    private CardViewFull CardAtIndex( int index )
    {
        return _cards[index % _cards.Count];
    }

    /// <summary>
    /// x is a local position relative to the container centre. Half the width shifts it to the left
    /// edge, and the scroll offset moves it into content space. Returns -1 outside the data.
    /// </summary>
    protected int CardIndexAt( float x )
    {
        int index = Mathf.FloorToInt((_scrollX + x + _containerWidth / 2) / _cardWidth);
        return index < _filteredCardData.Count && index >= 0 ? index : -1;
    }
	#endregion
	
    #region Input Management
    protected void OnTap(Vector2 fingerPos)
    {
        // A tap during a fling only stops it. Otherwise, the view is found by the "Card n" name
        // Refresh gave it, and the popup opens only while touch is enabled.
        if (_scrollSpeed != 0)
        {
            _scrollSpeed = 0;
        }
        else
        {
            CardInfoPopup info;
	
            Vector3 localTap = ScreenUtil.ScreenToLocalPos( transform, fingerPos, tk2dUIManager.Instance.GetUICameraForControl(gameObject) );
            int index = CardIndexAt( localTap.x );

            if( index >= 0 )
            {
                CardViewFull card = transform.FindChild( "Card " + index ).GetComponent<CardViewFull>();
                
                if( touchEnabled )
                {
					
	                info = InfoPopup.Init( _filteredCardData[index], card, null, null );
					
                    info.Show();
                }
            }
        }
    }

    protected void OnClick()
    {
        Vector2 fingerPos = GetComponent<tk2dUIItem>().Touch.position;
        OnTap( fingerPos );
        
    }

    protected void OnPress()
    {
        Vector2 fingerPos = GetComponent<tk2dUIItem>().Touch.position;
        OnDragBegin( fingerPos, fingerPos );
        // Subscribes to the per-frame input update for the length of the press so moves reach
        // OnDragMove; OnRelease removes it before ending the drag.
        tk2dUIManager.Instance.OnInputUpdate += OnInputUpdate;
    }
    protected void OnInputUpdate()
    {
        tk2dUITouch touch = GetComponent<tk2dUIItem>().Touch;
        OnDragMove( touch.position, touch.deltaPosition );
    }
    
    protected void OnRelease()
    {
        Vector2 fingerPos = GetComponent<tk2dUIItem>().Touch.position;
        tk2dUIManager.Instance.OnInputUpdate -= OnInputUpdate;
        OnDragEnd( fingerPos );
    }
	
    protected void OnDragBegin( Vector2 startPos, Vector2 fingerPos )
    {
        // Records where, when and at which offset the drag began; later moves are measured against
        // these values, and any fling is stopped.
        _dragStartScreenPos = startPos;
        _dragStartPos = (Vector2)ScreenUtil.ScreenToLocalPos( transform, startPos, tk2dUIManager.Instance.GetUICameraForControl(gameObject) );
        _dragStartScrollX = _scrollX;
		_dragStartIndex = CardIndexAt( _dragStartPos.x );
        _dragStartTime = Time.time;
		_lastDragTime = Time.time;
		_totalHorizontalDragDistance = 0;
        _scrollSpeed = 0;
        _draggedOut = false;
        _isDragging = true;
    }
	
    protected void OnDragMove( Vector2 fingerPos, Vector2 delta)
    {
        if ( !_isDragging ) return;

        Vector3 localPos = ScreenUtil.ScreenToLocalPos( transform, fingerPos, tk2dUIManager.Instance.GetUICameraForControl(gameObject) );
        float oldScrollX = _scrollX;
        // The content follows the finger: moving it 1 unit right lowers the offset by 1, clamped
        // to the scroll range.
        _scrollX = Mathf.Clamp( _dragStartScrollX - (localPos.x - _dragStartPos.x), 0, _maxScrollX );
        
        _scrollSpeed = 0;
        // Speed is the offset change since the previous move divided by the time between moves, so
        // the last move before release sets the fling speed.
        float dragDeltaTime = Time.time - _lastDragTime;
        if( dragDeltaTime > 0 )
            _scrollSpeed = Mathf.Clamp( (_scrollX - oldScrollX) / dragDeltaTime, -_maxSpeed, _maxSpeed );
		
        _lastDragTime = Time.time;

		// delta is in screen pixels, matching the Screen.height-based thresholds.
		_totalHorizontalDragDistance += Mathf.Abs(delta.x);
		
		// Check if we should even attempt to consider this a drag out
		bool movingHorizontally = _totalHorizontalDragDistance > DISABLE_DRAG_OUT_HORIZONTAL_DISTANCE_THRESHOLD * Screen.height;
		
		// Check that we haven't started to move horizontally in the wrong direction ( strange but apparently can occur )
		bool movingVertically = Mathf.Abs( fingerPos.y-_dragStartScreenPos.y ) > Mathf.Abs( fingerPos.x-_dragStartScreenPos.x );
		
		// Check if we have been movein vertically ( up or down ) for long enough to consider this a drag up or down
		bool hasBeenMovingVertically = Mathf.Abs( fingerPos.y-_dragStartScreenPos.y ) > DRAGGED_OUT_VERTICAL_DISTANCE_THRESHOLD * Screen.height;
		
		// OnCardDragEnd must not be null 
		// Total distance dragged must not exceed the threshold
		// Vertical distance from the drag start must exceed the threshold
        _draggedOut = OnCardDragEnd != null
					&& !(movingHorizontally) 
					&& movingVertically
					&& hasBeenMovingVertically; // Must be higher then this threshold
		
		
        // Once lifted, scrolling stops for the rest of this drag, since OnDragMove returns early
        // with _isDragging cleared. The card's tk2dUIDragItem takes over its movement, and the
        // card is enlarged 1.1 times and moved 0.5 towards negative z.
        if ( (_draggedOut) && _dragStartIndex >= 0 )
        {
            _isDragging = false;
            _draggedOut = true;
            _scrollSpeed = 0;

            if( _dragStartIndex >= 0 )
            {
                // Tell the dragObject that the finger is "down" to start dragging. Never actually pass the release message, as the
                // drag ending means releasing the finger, this instead returns it to the "inhand" in the targeted CardView's object
                CardViewFull dragObj = CardAtIndex( _dragStartIndex );
                dragObj.GetComponent<tk2dUIDragItem>().enabled = true;

                // Bump the card up a little
                dragObj.transform.localScale = _cardScale * 1.1f * Vector3.one;
                dragObj.transform.localPosition -= new Vector3( 0, 0, 0.5f );
            }
        }
    }

    protected void OnDragEnd( Vector2 fingerPos )
    {
		// If we were dragging out
		// and we have a drag index
        if( _draggedOut && _dragStartIndex >= 0 )
        {
			// Disable the drag event for that card view.
            CardViewFull cardView = CardAtIndex( _dragStartIndex );
    	    cardView.GetComponent<tk2dUIDragItem>().enabled = false;
           	
			// If the card drag has trigged, fire a remove from the scroll
            if( OnCardDragEnd != null && OnCardDragEnd( this, _dragStartIndex, cardView )) 
            {
                Remove( _dragStartIndex );
            }
            else // tween it back to our spot
            {
                Go.addTween(new GoTween(cardView.transform, 0.2f,
                    new GoTweenConfig().position(GetCardPositionAt(_dragStartIndex),false).setEaseType(GoEaseType.QuadOut),
                    delegate( AbstractGoTween x ) { Refresh(); } ));
            }
        }

        // For a plain scroll, the final offset is applied and the speed from the last move is left
        // for Update to decay.
        if ( !_isDragging ) return;

        Vector3 localPos = ScreenUtil.ScreenToLocalPos( transform, fingerPos, tk2dUIManager.Instance.GetUICameraForControl(gameObject) );
        _scrollX = Mathf.Clamp( _dragStartScrollX - (localPos.x - _dragStartPos.x), 0, _maxScrollX );
        _isDragging = false;
    }

    protected void OnSwipe( Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity )
    {
        // Only swipes with an Up or Down bit count: they end scrolling, set _draggedOut and report
        // the card under the swipe's start point.
        if ( ( direction & (FingerGestures.SwipeDirection.Down | FingerGestures.SwipeDirection.Up) ) > 0 )
        {
            _isDragging = false;
            _draggedOut = true;
            if( OnCardSwipeOut != null )
            {
                Vector3 localPos = ScreenUtil.ScreenToLocalPos( transform, startPos, tk2dUIManager.Instance.GetUICameraForControl(gameObject) );
                int index = CardIndexAt( localPos.x );
                if( index >= 0 )
                {
                    OnCardSwipeOut( this, index, direction );
                }
            }
        }
    }

    void Update()
    {
        // After release, the speed decays linearly with time since the last drag move: speed × (1
        // − Deceleration × t), held between 0 and the release speed. Example: 10 units/s with
        // Deceleration 0.9 gives 5.5 after 0.5 s and stops after about 1.11 s. Speeds below a
        // thirtieth of a card width are zeroed at once.
        if (!_isDragging && _scrollSpeed != 0)
        {
            if (Mathf.Abs(_scrollSpeed) < _cardWidth / 30)
                _scrollSpeed = 0;

            float deceleration = -_scrollSpeed * Deceleration;
            float time = Time.time - _lastDragTime;
            float newScrollSpeed = _scrollSpeed < 0 ? Mathf.Clamp( _scrollSpeed + deceleration * time, _scrollSpeed, 0 ) :  Mathf.Clamp( _scrollSpeed + deceleration * time, 0, _scrollSpeed ) ;
            if( newScrollSpeed == 0 ) _scrollSpeed = 0;
            _scrollX = Mathf.Clamp( _scrollX + newScrollSpeed * Time.deltaTime, 0, _maxScrollX );
        }

        // Redraws when the offset moved since the last redraw, unless a card is lifted, or
        // whenever a reload is pending.
        if( ( !_draggedOut && _lastScrollX != _scrollX ) || _needsReload )
        {
            Refresh();
            _lastScrollX = _scrollX;
        }

    }
	#endregion
	
    #region Data Management
    public ServiceCardData GetCardData( int index )
    {
        return index < _filteredCardData.Count ? _filteredCardData[index] : null;
    }
    /// <summary>
    /// World position of a slot's centre, clamped inside the container so slots scrolled off either
    /// side map to the nearest end position.
    /// </summary>
    public Vector3 GetCardPositionAt( int index )
    {
        float offset = _cardWidth / 2 + Mathf.Clamp((index * _cardWidth - _scrollX), 0, _containerWidth - _cardWidth) - _containerWidth / 2;
        return transform.TransformPoint( new Vector3( offset, 0, 0 ) );
    }

    public void Add( ServiceCardData data )
    {
        // Duplicates by CardUID and UnitIndex are ignored; new cards go to the end without
        // re-sorting.
        int index = _cardData.FindIndex( x => x.CardUID == data.CardUID && x.UnitIndex == data.UnitIndex );
        if( index > -1 ) return;

        _cardData.Add( data );
        ApplyFilter();
    }

    public void Remove( int index )
    {
        // index refers to the filtered list; the matching object is removed from the full list and
        // the filter is reapplied.
        if( index >= _filteredCardData.Count ) return;
        _cardData.Remove( _filteredCardData[index] );
        ApplyFilter();
    }
    public void Remove( ServiceCardData cardData )
    {
        // Matches by CardUID and UnitIndex within the filtered list only, so a card hidden by the
        // filter is left in place.
        int index = _filteredCardData.FindIndex( x => x.CardUID == cardData.CardUID && x.UnitIndex == cardData.UnitIndex );
        if( index < 0 ) return;
        Remove( index );
    }
	#endregion

}
