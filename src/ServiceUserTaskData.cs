/*
 * Holds one timed task slot mapped from JSON: its type, indexes, two task ids and start and end
 * times. Unlike the other types, Map does not call base.Map, and it returns without changes on
 * null input.
 */
using System;
using DorvaDex.Data;

public class ServiceUserTaskData : ServiceData
{
	public ServiceUserTaskData() : base()
	{ 
	}
	
	public ServiceUserTaskData(JSONObject json) : base()
	{
		Map(json);
	}
	
	/// <summary>
	/// Callers can compare Type against this code.
	/// </summary>
	public static int TYPE_RESEARCH = 1;
	
	#region Fields
	public int Type { get; set; }
	public int Index { get; set; }
	public int Slot { get; set; }
	public int TaskID1 { get; set; }
	public int TaskID2 { get; set; }	
	public long StartTime { get; set; }
	public long EndTime { get; set; }	
	#endregion
	
	public override void Map(JSONObject json)
	{
		if (json == null)
		{
			return;
		}
		
		Type = json.ToJSONInt("task_type", 0);
		Index = json.ToJSONInt("task_index", 0);
		Slot = json.ToJSONInt("slot_index", 0);
		TaskID1 = json.ToJSONInt("task_id_1", 0);
		TaskID2 = json.ToJSONInt("task_id_2", 0);
		// StartTime and EndTime are long, but both are read through ToJSONInt, so their values
		// come through the int range before widening.
		StartTime = json.ToJSONInt("start_time", 0);
		EndTime = json.ToJSONInt("end_time", 0);
	}
}
