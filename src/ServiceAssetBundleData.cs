/*
 * Bundle record filled by Map from JSON; missing keys get defaults, the name comes from
 * "bundle_name", and preload is true only when the value is 1, also its default.
 */
using DorvaDex.Data;

public class ServiceAssetBundleData : ServiceData
{
	public ServiceAssetBundleData() {}

	public ServiceAssetBundleData(JSONObject json)
	{
		Map(json);
	}

	public int id { get; set; }
	public string name { get; set; }
	public int version { get; set; }
	public bool preload { get; set; }

	public override void Map(JSONObject json)
	{
		base.Map(json);
		id = json.ToJSONInt("id", 0);
		name = json.ToJSONString("bundle_name", "bundle1.unity3d");
		version = json.ToJSONInt("version", 1);
		preload = (json.ToJSONInt("preload", 1) == 1);
	}
}
