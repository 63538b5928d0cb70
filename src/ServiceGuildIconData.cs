/*
 * Maps a guild icon's numeric ID and name from JSON, giving 0 and an empty name when keys are
 * absent.
 */
using DorvaDex.Data;

public class ServiceGuildIconData : ServiceData
{
	public ServiceGuildIconData() : base()
	{
		;
	}

	public int IconId { get; set; }
	public string Name { get; set; }

	public override void Map(JSONObject json)
	{
		IconId = json.ToJSONInt("id", 0);
		Name = json.ToJSONString("name", string.Empty);
	}
}
