/*
 * Parses the server's startup reply into one object. The base class gets the whole JSON first;
 * then player data, quests, owned cards, store and starter pack lists, active events, caps, the
 * latest client version, the store app ID and a per-level XP table are read from named fields into
 * public settable properties. ToString reports the user data and the card count.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class InitResponse : APIResponse {
	public InitResponse() { }
	public InitResponse( JSONObject json ) : base( json ) {

		// Player data
		UserData = new ServiceUserData( json.GetField( "user_data" ) );

		// Achievement Data (QUESTS!)
		UserTaskData = json.ToJSONList<ServiceUserTaskData>( "user_tasks" );

		// Card Data
		Cards = json.ToJSONList<ServiceDeckCardData>( "user_units" );

		// The store itself
		StoreItems = json.ToJSONList<ServiceStoreItemData>( "store_items" );

		StarterPacks = json.ToJSONList<ServiceStarterPackData>( "starter_packs" );

		// The int becomes a flag: 1 or more gives true, while 0 or a negative gives false.
		battleToResume = json.ToJSONInt( "battle_to_resume", 0 ) > 0;

		MaxEnergy = json.ToJSONInt( "max_energy", 0 );

		MaxStamina = json.ToJSONInt( "max_stamina", 0 );

		LatestClientVersion = json.ToJSONInt( "client_version", 0 );

		iTunesAppID = json.ToJSONString( "iTunesAppId", string.Empty );

		EventData = json.ToJSONList<ServiceEventData>( "active_events" );

		// UserLevels stays null when player_levels is absent. Each child key must parse as an int;
		// for example, key "3" with xp 1200 adds 3 → 1200. A non-numeric key or a repeated key
		// throws.
		if ( json.HasField( "player_levels" ) ) {
			UserLevels = new Dictionary<int, int>();
			JSONObject json2 = json.GetField( "player_levels" );
			foreach ( JSONObject child in json2.list ) {
				UserLevels.Add( int.Parse( child.Key ), child.ToJSONInt( "xp", 0 ) );
			}
		}
	}

	public ServiceUserData UserData { get; set; }
	public List<ServiceUserTaskData> UserTaskData { get; set; }
	public List<ServiceDeckCardData> Cards { get; set; }
	public List<ServiceStoreItemData> StoreItems { get; set; }
	public List<ServiceEventData> EventData { get; set; }
	public List<ServiceStarterPackData> StarterPacks { get; set; }
	public Dictionary<int, int> UserLevels { get; set; }
	public int MaxEnergy { get; set; }
	public int MaxStamina { get; set; }
	public string iTunesAppID { get; set; }
	public int LatestClientVersion { get; set; }
	public bool battleToResume { get; set; }

	public override string ToString() {
		return string.Format("[InitResponse: UserData={0}, Cards={1}]", UserData.ToString(), Cards.Count );
	}
}
