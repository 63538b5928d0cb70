/*
 * Wraps a card-play reply. The base class reads the common fields, and BattleData is built only
 * when battle_data is present; otherwise it stays null.
 */
using DorvaDex.Data;

public class PlayCardResponse : GameServiceResponse {
	public PlayCardResponse( JSONObject json ) : base( json ) {
		if ( json.HasField( "battle_data" ) ) {
			BattleData = new ServiceCombatData( json.GetField( "battle_data" ) );
		}
	}

	public ServiceCombatData BattleData { get; private set; }
	public int CardUID { get; private set; }
	public int Card2UID { get; private set; }
}
