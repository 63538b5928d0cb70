/*
 * Holds a level-up result: the unit index (passed default -1, unlike the others' 0), the number of
 * levels gained, the new sp and the next cost.
 */
using DorvaDex.Data;
public class ServiceCardLevelUpData : ServiceData {
	public ServiceCardLevelUpData() { }

	public ServiceCardLevelUpData( JSONObject json ) {
		Map( json );
	}

	public int UnitIndex { get; set; }
	public int NumLevelUps { get; set; }
	public int NewSP { get; set; }
	public int NewCost { get; set; }

	public override void Map( JSONObject json ) {
		base.Map( json );

		UnitIndex = json.ToJSONInt( "unit_index", -1 );
		NumLevelUps = json.ToJSONInt( "level_ups", 0 );
		NewSP = json.ToJSONInt( "sp", 0 );
		NewCost = json.ToJSONInt( "next_cost", 0 );
	}
}
