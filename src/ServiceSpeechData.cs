/*
 * Holds speech data: a trigger id, a list of lines and a quest number. It is built either from
 * JSON or from an existing Speech.
 */
using System.Collections.Generic;
using CardBabies.Data;
using DorvaDex.Data;

public class ServiceSpeechData : ServiceData
{
	public ServiceSpeechData() : base()
	{ 
	}
	/// <summary>
	/// Only Lines is taken over here, and the list reference is shared rather than copied. Trigger
	/// and DisplayQuest keep their defaults.
	/// </summary>
	public ServiceSpeechData(Speech speechData)
		: base()
	{ 
		Lines = speechData.Lines;
	}
	public ServiceSpeechData(JSONObject json) : base()
	{
		Map(json);
	}
	
	#region Data fields
	public string Trigger { get; private set; }
	public List<SpeechLine> Lines { get; set; }
	public int DisplayQuest { get; private set; }
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		// "trigger" is read without a presence check, and its nested "id" becomes the Trigger
		// string.
		JSONObject triggerField = json.GetField("trigger");
		Trigger = triggerField.ToJSONString("id", string.Empty);
		Lines = json.ToJSONList<SpeechLine>("line");
		DisplayQuest = json.ToJSONInt("display_quest", 0);
	}
}
