/*
 * Describes an asset bundle entry: id, file name, version, whether to preload it, whether it is
 * required, and a minimum level. Map sets each field from JSON with its own passed defaults, such
 * as version 1, preload true and required false.
 */
using DorvaDex.Data;

namespace Synodex {
	public class ServiceAssetBundleData : ServiceData {
		public ServiceAssetBundleData() { }

		public ServiceAssetBundleData( JSONObject json ) {
			Map( json );
		}

		public int id { get; set; }
		public string name { get; set; }
		public int version { get; set; }
		public bool preload { get; set; }
		public int minLevel { get; set; }
		public bool required { get; set; }

		public override void Map( JSONObject json ) {
			id = json.ToJSONInt( "id", 0 );
			name = json.ToJSONString( "bundle_name", "bundle1.unity3d" );
			version = json.ToJSONInt( "version", 1 );
			preload = json.ToJSONBool( "preload", true );
			required = json.ToJSONBool( "required", false );
			minLevel = json.ToJSONInt( "min_level", 0 );
		}
	}
}
