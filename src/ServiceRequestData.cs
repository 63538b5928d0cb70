/*
 * Maps a request payload of message, user id, password and set id from JSON. The user id is kept
 * as a string, and the set id is read from the key "set id", with a space.
 */
using DorvaDex.Data;

public class ServiceRequestData : ServiceData
{
	public ServiceRequestData() : base()
	{ 
	}
	public ServiceRequestData(JSONObject json):base()
	{
		Map(json);
	}
	
	#region Data fields
	public string Message { get; set; }
	public string UserID {get; set;}
	public string Password {get;set;}
	public int SetID {get;set;}
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
			
		this.Message = json.ToJSONString("message", string.Empty);
		this.UserID  = json.ToJSONString("user_id", string.Empty);
		this.Password = json.ToJSONString("password", string.Empty);
		this.SetID = json.ToJSONInt("set id", 0);
	}
}
