/*
 * Identifies a card by ID and level; the catalog card and the stats come from Managers.Card on
 * first use and are cached.
 */
using CardBabies.Data;
using DorvaDex.Data;
using UnityEngine;

public class ServiceCardData : ServiceData {
	private Card _BaseCard;
	private ServiceCardStatsData _Stats;

	public ServiceCardData() {
	}

	/// <summary>
	/// The copy gets its own stats object when the source has one; CardUID and UnitIndex are not
	/// copied.
	/// </summary>
	public ServiceCardData( ServiceCardData data ) {
		CardID = data.CardID;
		Level = data.Level;
		if ( data._Stats != null ) {
			_Stats = new ServiceCardStatsData( data._Stats );
		}
	}

	public ServiceCardData( int CardID, int Level ) {
		this.CardID = CardID;
		this.Level = Level;
	}

	public ServiceCardData( CardBabies.Data.Card card, int level ) {
		this.CardID = card.ID;
		this.Level = level;
	}

	public ServiceCardData( JSONObject json ) {
		Map( json );
	}

	public int CardID { get; set; }
	public int CardUID { get; set; }
	public int UnitIndex { get; set; }
	public int Level { get; set; }

	public int MaxLevel {
		get { return BaseCard.maxLevel; }
	}

	public Card BaseCard {
		get {
			// The cached card is refetched whenever its ID differs from CardID, so changing CardID
			// never returns the old card.
			if( _BaseCard == null || _BaseCard.ID != CardID ) {
				_BaseCard = Managers.Card.GetCardByID ( CardID );
			}
			return _BaseCard; 
		}
	}

	public ServiceCardStatsData Stats {
		get {
			// Built from the catalog for CardID and Level on the first read, then kept even if
			// Level changes later.
			if ( _Stats == null ) {
				_Stats = new ServiceCardStatsData( CardID, Level );
			}
			return _Stats;
		}
		set {
			_Stats = value;
		}
	}

	public bool IsCommander {
		get { 
			return CardID >= 1000 && CardID < 10000;
		}
	}

	public bool IsUpgradeBoost {
		get { return BaseCard.CardSet == 9000; }
	}

	public bool IsDefenseCard {
		// Tests the thousands digit: 14250 % 10000 / 1000 is 4, so that card counts as defense.
		get { return ( CardID % 10000 / 1000 ) == 4; }
	}

	public override void Map( JSONObject json ) {
		base.Map( json );

		CardID = json.ToJSONInt( "unit_id", 0 );
		Level = json.ToJSONInt( "level", 1 );
		if ( json.HasField( "stats" ) ) {
			_Stats = new ServiceCardStatsData( json.GetField( "stats" ) );
			_Stats.CardID = CardID;
		} else {
			_Stats = null;
		}
	}
}
