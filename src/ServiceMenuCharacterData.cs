/*
 * Maps the two menu characters and their bundle IDs from JSON, and the private setters mean only
 * Map changes them. Missing names fall back to fixed default strings, and missing bundle IDs fall
 * back to 0.
 */
using DorvaDex.Data;

public class ServiceMenuCharacterData : ServiceData
{
	#region Properties

	public ServiceMenuCharacterData() : base()
	{
		;
	}

	public ServiceMenuCharacterData(JSONObject json) : base()
	{
		Map(json);
	}

	public string Character1 { get; private set; }

	public int Character1_BundleID { get; private set; }

	public string Character2 { get; private set; }

	public int Character2_BundleID { get; private set; }

	#endregion

	public override void Map(JSONObject json)
	{
		Character1 = json.ToJSONString("c1", "bender");
		Character1_BundleID = json.ToJSONInt("c1_bundle", 0);
		Character2 = json.ToJSONString("c2", "fry");
		Character2_BundleID = json.ToJSONInt("c2_bundle", 0);
	}
}
