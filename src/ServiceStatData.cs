/*
 * Plain holder for one stat line in the UI. Unlike the other types, it is filled through its
 * constructors rather than Map. Both constructors set valueColor to white; color, skill_id,
 * isLocked and desc keep their defaults.
 */
using UnityEngine;
using DorvaDex.Data;

public class ServiceStatData : ServiceData{
	
	public string name;
	public string val;
	public string nextVal;
	public string icon;
	public Color color;
	public Color valueColor;
	
	public string skill_id;
	public bool isLocked;
	public string desc;
	
	
	public ServiceStatData(string name, string val)
	{
		this.name = name;
		this.val = val;
		
		// The two-argument form leaves nextVal and icon null.
		this.nextVal = null;
		this.valueColor = Color.white;
	}
	
	public ServiceStatData(string name, string val, string nextVal, string icon = null)
	{
		this.name = name;
		this.val = val;
		this.nextVal = nextVal;
		this.icon = icon;
		this.valueColor = Color.white;
	}
}
