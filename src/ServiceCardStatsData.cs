/*
 * Holds a card's combat stats, which are filled from JSON, copied from another instance, or built
 * from the catalog level entry for a card ID and level. Rarity and MaxLevel are looked up on the
 * catalog card while they are 0 and then cached. The display and fusion values pass them to
 * Managers.Card.
 */
using System.Collections.Generic;
using CardBabies.Data;
using DorvaDex.Data;
using UnityEngine;

public class ServiceCardStatsData : ServiceData {
	private int _rarity;
	private int _maxLevel;

	public ServiceCardStatsData() {
		Skills = new List<ServiceSkillData>();
	}

	/// <summary>
	/// The copy gets a new Skills list holding the same skill objects, so adding or removing skills
	/// does not change the source.
	/// </summary>
	public ServiceCardStatsData( ServiceCardStatsData data ) {
		CardID = data.CardID; 
		Health = data.Health;
		Attack = data.Attack;
		Level = data.Level;
		Power = data.Power;
		_rarity = data._rarity;
		_maxLevel = data._maxLevel;
		Skills = new List<ServiceSkillData>( data.Skills );
	}

	public ServiceCardStatsData( int CardID, int Level ) {
		this.CardID = CardID;
		CardLevelStats level = Managers.Card.GetCardByID(CardID).getLevel(Level);
		Skills = new List<ServiceSkillData>();
		Health = level.Health;
		Attack = level.Attack;
		this.Level = Level;
		// Skills ends up as the level entry's own list, not a copy.
		Skills = level.Skills;
	}

	public ServiceCardStatsData( JSONObject json ) {
		Map( json );
	}

	public int CardID { get; set; }
	public int Health { get; set; }
	public int Attack { get; set; }
	public int Level { get; set; }
	public int Power { get; set; }

	public int Rarity {
		get {
			// 0 marks "not loaded", so a card whose rarity is really 0 is looked up on every read.
			if ( _rarity == 0 ) {
				_rarity = Managers.Card.GetCardByID( CardID ).Rarity;
			}
			return _rarity;
		}
		set { _rarity = value; }
	}

	public int MaxLevel {
		get {
			if ( _maxLevel == 0 ) {
				_maxLevel = Managers.Card.GetCardByID( CardID ).maxLevel;
			}
			return _maxLevel;
		}
	}

	public int DisplayLevel {
		get { return Managers.Card.GetDisplayLevel( Rarity, Level ); }
	}

	public int DisplayMaxLevel {
		get { return Managers.Card.GetDisplayMaxLevel( Rarity, Level, MaxLevel ); }
	}

	public int FusionLevel {
		get { return Managers.Card.GetFusionLevel( Rarity, Level ); }
	}

	public int MaxFusionLevel {
		get { return Managers.Card.GetMaxFusionLevel( Rarity, MaxLevel ); }
	}

	public List<ServiceSkillData> Skills { get; private set; }

	public override void Map( JSONObject json ) {
		base.Map( json );

		CardID = json.ToJSONInt( "unit_id", 0 );
		Health = json.ToJSONInt( "health", 0 );
		Attack = json.ToJSONInt( "attack", 0 );
		Level = json.ToJSONInt( "level", 1 );
		Power = json.ToJSONInt( "power", 0 );
		_rarity = json.ToJSONInt( "rarity", 0 );
		_maxLevel = json.ToJSONInt( "max_level", 0 );
		Skills = json.ToJSONList<ServiceSkillData>( "skills" );
	}
}
