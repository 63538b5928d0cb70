/*
 * Describes one combat action from JSON: the acting card, a skill or quest marker, target IDs, a
 * value, and lists of status changes and blocks. Map switches to a quest form when quest_id is
 * positive. CardStatus and CardBlock return the first entry matching a card UID and key, or null.
 * ToString joins targets, blocks and statuses into one line.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceCombatActionData : ServiceData {
	public int QuestID;

	public ServiceCombatActionData() {
		Targets = new List<int>();
		Status = new List<ServiceCombatStatusData>();
		Block = new List<ServiceCombatBlockData>();
	}

	public ServiceCombatActionData( JSONObject json ) {
		Map( json );
	}

	public int CardUID { get; set; }
	public string SkillID { get; set; }
	public List<int> Targets { get; set; }
	public int Value { get; set; }
	public List<ServiceCombatStatusData> Status { get; set; }
	public List<ServiceCombatBlockData> Block { get; set; }
	public bool Instant { get; set; }
	public int Trample { get; set; }
	public int TrampleCardUID { get; set; }
	public string Message { get; set; }

	public override void Map( JSONObject json ) {
		base.Map( json );

		CardUID = json.ToJSONInt( "card_uid", 0 );
		
		QuestID = json.ToJSONInt( "quest_id", 0 );
		// A positive quest_id turns the action into quest progress. For example, quest_id 7 with
		// progress 3 and user_id 42 gives SkillID "quest", Value 3 and Targets [42].
		if ( QuestID > 0 ) {
			SkillID = "quest";
			Value = json.ToJSONInt( "progress", 0 );
			Targets = new List<int>();
			Targets.Add( json.ToJSONInt( "user_id", 0 ) );
		} else {
			SkillID = json.ToJSONString( "skill_id", "0" );
			Targets = json.ToJSONIntList( "targets" );
			Value = json.ToJSONInt( "value", 0 );
		}
		
		Instant = json.ToJSONInt( "instant", 0 ) > 0;

		Block = json.ToJSONList<ServiceCombatBlockData>( "block" );
		Status = json.ToJSONList<ServiceCombatStatusData>( "status" );

		Trample = json.ToJSONInt( "trample", 0 );
		// TrampleCardUID is -1 when CardUID is 100 or more and -2 otherwise, whatever trample
		// holds.
		TrampleCardUID = CardUID >= 100 ? -1 : -2;

		// Message stays null unless the field exists.
		if ( json.HasField( "message" ) ) {
			Message = json.ToJSONString( "message", string.Empty );
		}
	}

	public ServiceCombatStatusData CardStatus( int CardUID, string StatusFlag ) {
		foreach ( ServiceCombatStatusData status in Status ) {
			if ( status.CardUID == CardUID && status.StatusFlag == StatusFlag ) {
				return status;
			}
		}

		return null;
	}

	public ServiceCombatBlockData CardBlock( int CardUID, string SkillID ) {
		foreach ( ServiceCombatBlockData block in Block ) {
			if ( block.CardUID == CardUID && block.SkillID == SkillID ) {
				return block;
			}
		}

		return null;
	}

	string StatusText {
		get {
			string result = string.Empty;
			foreach ( ServiceCombatStatusData status in Status ) {
				result += status.ToString();
			}
			return result;
		}
	}

	string BlockText {
		get {
			string result = string.Empty;
			foreach ( ServiceCombatBlockData block in Block ) {
				result += block.ToString();
			}
			return result;
		}
	}

	string TargetText {
		get {
			string result = string.Empty;
			// Concatenates targets with no separator, so 1 and 23 print as 123.
			foreach ( int target in Targets ) {
				result += target.ToString();
			}
			return result;
		}
	}

	public override string ToString() {
		return string.Format("[ServiceCombatActionData: CardUID={0}, SkillID={1}, Targets={2}, Value={3}, Block={4}, Status={5}]", CardUID, SkillID, TargetText, Value, BlockText, StatusText );
	}
}
