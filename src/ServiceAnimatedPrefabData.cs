/*
 * Holds a prefab name and an animation name, each read with an empty string as its passed default,
 * after the base mapping.
 */
using DorvaDex.Data;
public class ServiceAnimatedPrefabData : ServiceData {
	public ServiceAnimatedPrefabData() { }

	public ServiceAnimatedPrefabData( JSONObject json ) {
		Map( json );
	}

	public string PrefabName { get; set; }
	public string AnimationName { get; set; }

	public override void Map( JSONObject json ) {
		base.Map( json );

		PrefabName = json.ToJSONString( "prefab", string.Empty );
		AnimationName = json.ToJSONString( "animation", string.Empty );
	}
}
