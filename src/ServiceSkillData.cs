/*
 * Holds a skill reference: an id, an integer X, and two strings S and Y, mapped from JSON or
 * filled directly by callers.
 */
using DorvaDex.Data;

public class ServiceSkillData : ServiceData
{
	public ServiceSkillData() : base()
	{ 
	}
	public ServiceSkillData(JSONObject json)
		: base()
	{
		Map(json);
	}
	
	#region Data fields
	public string SkillID {get; set;}
	public int X {get;set;}
	public string S {get;set;}
	public string Y {get;set;}
	
	/// <summary>
	/// False when Y is null, empty, "0" or the literal text "null"; true for anything else, e.g.
	/// "2".
	/// </summary>
	public bool HasModifier
	{
		get
		{
			return Y != string.Empty && Y != "0" && Y != null && Y != "null";
		}
	}
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		SkillID = json.ToJSONString("id", string.Empty);
		X = json.ToJSONInt("x", 0);
		S = json.ToJSONString("s", string.Empty);
		Y = json.ToJSONString("y", string.Empty);
	}
}
