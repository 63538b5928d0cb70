/*
 * Maps a box pool entry to an ID and a count, both read as ints with 0 as the passed default.
 */
using DorvaDex.Data;
public class ServiceBoxPoolData : ServiceData {
	public ServiceBoxPoolData() { }

	public ServiceBoxPoolData( JSONObject json ) {
		Map( json );
	}

	public int ID { get; set; }
	public int Count { get; set; }

	public override void Map( JSONObject json ) {
		base.Map( json );

		ID = json.ToJSONInt( "id", 0 );
		Count = json.ToJSONInt( "count", 0 );
	}
}
