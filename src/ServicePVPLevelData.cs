/*
 * Holds one PvP level row mapped from server JSON. Map runs the base mapping and then reads each
 * integer with a zero fallback. BasePoints is never taken from JSON: Map sets it to zero, so any
 * other value has to be assigned after mapping.
 */
using DorvaDex.Data;

public class ServicePVPLevelData : ServiceData
{
	public ServicePVPLevelData() : base()
	{ 
	}
	public ServicePVPLevelData(JSONObject json) : base()
	{
		Map(json);
	}
	
	#region Data fields
	public int Id {get;set;}
	public int BasePoints {get;set;}
	public int MaxPoints {get;set;}
	public int CannotDropLevel {get;set;}
	public int Gold {get;set;}
	public int WinPoints {get;set;}
	public int LosePoints {get;set;}
	public int RechargeTime {get;set;}
	public int DefenseCardLevel {get;set;}
	public string Image {get;set;}
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		Id = json.ToJSONInt("id", 0);
		BasePoints = 0;
		// MaxPoints is read from the "points" key and CannotDropLevel from "cannot_drop_rank".
		MaxPoints = json.ToJSONInt("points", 0);
		CannotDropLevel = json.ToJSONInt("cannot_drop_rank", 0);
		Gold = json.ToJSONInt("gold", 0);
		WinPoints = json.ToJSONInt("win", 0);
		LosePoints = json.ToJSONInt("loss", 0);
		RechargeTime = json.ToJSONInt("recharge_time", 0);
		Image = json.ToJSONString("image", string.Empty);
		DefenseCardLevel = json.ToJSONInt("defense_card_level", 0);
	}
}
