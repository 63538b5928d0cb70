/*
 * Holds one reward unit: its id, level and count, mapped from JSON.
 */
using DorvaDex.Data;

public class ServiceRewardUnitData : ServiceData
{
	public ServiceRewardUnitData() : base()
	{ 
	}
	
	public ServiceRewardUnitData(JSONObject json) : base()
	{
		Map(json);
	}
	
	#region Fields
	public int ID {get;set;}
	public int Level {get;set;}
	public int Number {get;set;}
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		// A "unit_id" of zero is treated as missing, and "id" is tried next; if both are absent,
		// ID stays 0.
		ID = json.ToJSONInt("unit_id", 0);
        if (ID == 0) // Deprecation warning - the output data structure has changed recently.
        {
            ID = json.ToJSONInt("id", 0);
        }

		Level = json.ToJSONInt("level", 0);
		// Number defaults to 1, so an entry without "num" counts as a single unit.
		Number = json.ToJSONInt("num", 1);
	}
}
