/*
 * Holds level and rarity bounds and a set number for a card pack pool, each read as an int with 0
 * as the passed default.
 */
using DorvaDex.Data;
public class ServiceCardPackPoolData : ServiceData {
	public ServiceCardPackPoolData() { }

	public ServiceCardPackPoolData( JSONObject json ) {
		Map( json );
	}

	public int MinLevel { get; set; }
	public int MaxLevel { get; set; }
	public int MinRarity { get; set; }
	public int MaxRarity { get; set; }
	public int Set { get; set; }

	public override void Map( JSONObject json ) {
		base.Map( json );

		MinLevel = json.ToJSONInt( "min_level", 0 );
		MaxLevel = json.ToJSONInt( "max_level", 0 );
		MinRarity = json.ToJSONInt( "min_rarity", 0 );
		MaxRarity = json.ToJSONInt( "max_rarity", 0 );
		Set = json.ToJSONInt( "set", 0 );
	}
}
