/*
 * Reads the IDs of cards granted in the tutorial; cards stays null when new_cards is absent.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class TutorialGiveUpgradeCardResponse : GameServiceResponse {
	public TutorialGiveUpgradeCardResponse( JSONObject json ) : base( json ) {
		if ( json.HasField( "new_cards" ) ) {
			cards = json.ToJSONIntList( "new_cards" );
		}
	}
	
	public List<int> cards { get; set; }
}
