/*
 * Maps one rarity's cost table: the object key is the rarity and each child key is an index, so
 * children "1":50 and "2":80 give Costs [0,50,80].
 */
using DorvaDex.Data;
public class ServiceCardUpgradeCostData : ServiceData {
	public ServiceCardUpgradeCostData() {
		Costs = new int[0];
	}

	public ServiceCardUpgradeCostData( JSONObject json ) {
		Map( json );
	}

	public int Rarity { get; set; }
	public int[] Costs { get; set; }

	public override void Map( JSONObject json ) {
		Rarity = int.Parse( json.Key );
		Costs = new int[json.numChildren + 1];
		foreach ( string key in json.keys ) {
			Costs[int.Parse( key )] = json[key].OwnToJSONInt( 0 );
		}
	}
}
