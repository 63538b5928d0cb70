/*
 * Reads a new arena rival only when hunting_targets is present: the new_rival ID and the first
 * listed opponent, or null if the list is empty. Further entries are ignored.
 */
using DorvaDex.Data;

public class RefreshArenaOpponentResponse : GameServiceResponse {
	public RefreshArenaOpponentResponse( JSONObject json ) : base( json ) {
		if ( json.HasField( "hunting_targets" ) ) {
			OpponentID = json.ToJSONInt( "new_rival", 0 );
			var list = json.ToJSONList<ServiceOpponentData>( "hunting_targets" );
			if ( list.Count > 0 ) {
				Opponent = list[0];
			} else {
				Opponent = null;
			}
		}
	}

	public int OpponentID { get; private set; }
	public ServiceOpponentData Opponent { get; private set; }
}
