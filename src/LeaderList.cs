/*
 * Builds a horizontal scrolling row of LeaderCard items, one for each attainable commander, sorted
 * by PvP level requirement in ascending order. Start lays them out at fixed spacing, sizes the
 * scroll area, and then calls UpdateLeaders. UpdateLeaders syncs lock state, level and uid with
 * the player's unlocked commanders and highlights the current deck commander. Selections and
 * purchases are passed upward as indices into this sorted list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using CardBabies.Data;

public class LeaderList : MonoBehaviour
{
    public tk2dUIScrollableArea ScrollPane;

    public float ItemWidth = 1.9f;
    public float ItemSpacing = 0.2f;

    public int SelectedIndex 
    { 
        get{ return _selectedIndex; }
        set{ SetSelectedIndex(value); }
    }
    /// <summary>
    /// Reads leaders directly, so with no items it throws instead of returning null.
    /// </summary>
    public LeaderCard SelectedLeader
    {
        get { return leaders[SelectedIndex]; }
    }

    private int _selectedIndex = 0;

    private List<LeaderCard> leaders = new List<LeaderCard>();

    private Action<int> _OnSelect = null;
    private Action<int> _OnPurchase = null;

    void Start()
    {
        // OrderBy is a stable sort, so commanders with equal requirements keep the order the card
        // manager returned.
        List<Card> cards = Managers.Card.GetAttainableCommanderCards().OrderBy(
            x => { return Managers.Card.GetCommanderUnlockData(x.ID).PVPLevelReq; }
            ).ToList();
        // Clears any items from an earlier run before rebuilding; on the first Start the list is
        // already empty.
        for( int i = 0; i < leaders.Count; i++ )
        {
            Destroy( leaders[ i ].gameObject );
        }
        leaders.Clear();

        // The first item's centre is one spacing plus half a width from the origin. With the
        // defaults that is 0.2 + 0.95 = 1.15, and each later item adds 2.1, giving 3.25, 5.35 and
        // so on.
        float x_position = ItemSpacing + ( ItemWidth * 0.5f );
        for( int i = 0; i < cards.Count; i++ )
        {
            // A per-iteration copy, so each callback lambda captures its own index and not the
            // final value of i.
            int index = i;
            ServiceDeckCommanderData commander = Managers.Deck.GetCommander(cards[i].ID);
            // Falls back to level 1 when the deck has no commander data for this card.
            LeaderCard leader = LeaderCard.Instantiate(cards[i], (commander ? commander.Level : 1));
            leader.transform.SetParent( this.transform, false );
            leader.transform.localPosition = new Vector3(x_position, 0, 0);
            leader.SetOnSelect(()=>OnSelect(index));
            leader.SetOnPurchase(()=>OnPurchase(index));

            x_position += ItemSpacing + ItemWidth;

            leaders.Add( leader );
        }

        // The content length is the measured items plus a trailing spacing, but never less than
        // the visible area.
        ScrollPane.ContentLength = Mathf.Max( ScrollPane.VisibleAreaLength, ScrollPane.MeasureContentLength() + ItemSpacing );

        UpdateLeaders();
    }

    public void UpdateLeaders()
    {
        List<ServiceDeckCommanderData> deck = Managers.Deck.GetUnlockedCommanders();
        for( int i = 0; i < leaders.Count; i++ )
        {
            // Matches an owned commander to the item by CardID.
            ServiceDeckCardData commander = deck.Find( x => { return x.CardID == leaders[ i ].model.ID; } );
            if( commander != null )
            {
                leaders[ i ].IsLocked = false;
                leaders[ i ].UpdateLevel( commander.Level );
                leaders[ i ].UpdateUID( commander.UnitIndex );
                // Moving the selection to the current deck commander also moves the highlight,
                // through SetSelectedIndex.
                if( leaders[ i ].model.ID == Managers.Deck.CurrentDeckCommander.CardID )
                {
                    SelectedIndex = i;
                }
            }
            else
            {
                // A commander the player does not own is locked only while the player's PvP level
                // is below its requirement; otherwise it shows as unlocked.
                leaders[ i ].IsLocked = Managers.Arena.PlayerPvPData.Level < leaders[i].unlockData.PVPLevelReq;
            }
        }
    }

    public LeaderCard GetLeader( int index )
    {
        return leaders[ index ];
    }

    public void SetOnSelect( Action<int> callback )
    {
        _OnSelect = callback;
    }

    public void SetOnPurchase( Action<int> callback )
    {
        _OnPurchase = callback;
    }

    void OnSelect(int index)
    {
        if(_OnSelect != null)
        {
            _OnSelect(index);
        }
    }

    void OnPurchase(int index)
    {
        if(_OnPurchase != null)
        {
            _OnPurchase(index);
        }
    }

    /// <summary>
    /// The old highlight is cleared before the new one is set, so passing the current index leaves
    /// that item highlighted.
    /// </summary>
    void SetSelectedIndex( int index ) 
    { 
        leaders[ _selectedIndex ].IsHighlighted = false;
        _selectedIndex = index; 
        leaders[ index ].IsHighlighted = true;
    }
}
