/*
 * Holds a starter pack offered to the player: its id, texts, commander id and card ids, mapped
 * from JSON. Card ids stay strings.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceStarterPackData : ServiceData
{
	public ServiceStarterPackData() : base()
	{ 
		// Only this constructor initializes CardIDs; the JSON path assigns it from
		// ToJSONStringList.
		CardIDs = new List<string>();
	}
	public ServiceStarterPackData(JSONObject json) : base()
	{
		Map(json);
	}
	
	#region Data fields
	
	public int PackID { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public string CommanderId { get; set; }
	public List<string> CardIDs { get; set; }
	
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		PackID = json.ToJSONInt("id", 0);
		Name = json.ToJSONString("name", string.Empty);
		Description = json.ToJSONString("description", string.Empty);
		CommanderId = json.ToJSONString("commander_id", string.Empty);
		CardIDs = json.ToJSONStringList("card");
	}
	
	/// <summary>
	/// Returns an empty string, so logging or formatting this object prints nothing.
	/// </summary>
	public override string ToString()
	{
		return string.Empty;
	}
}
