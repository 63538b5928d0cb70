/*
 * Pairs an asset name with a bundle ID, set once in the JSON constructor; the empty constructor
 * leaves them null and 0.
 */
using DorvaDex.Data;

public class ServiceAssetPrefabData : ServiceData {
	public readonly string assetName;
	public readonly int assetBundleID;

	public ServiceAssetPrefabData( JSONObject json ) {
		assetName = json.ToJSONString( "asset", string.Empty );
		assetBundleID = json.ToJSONInt( "bundle_id", 0 );
	}

	public ServiceAssetPrefabData() {
	}
}
