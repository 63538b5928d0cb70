/*
 * ServiceUserData owns one instance and maps into it when a "flags" object is present. Map reads
 * the audio and VFX toggles with a true fallback, the auto toggles with false, and tutorial and
 * speed with zero.
 */
using DorvaDex.Data;

/// <summary>
/// User settings flags. Music, sound and VFX default to on.
/// </summary>
public class ServiceUserFlagData : ServiceData
{
	/// <summary>
	/// The JSON constructor does not set these three directly; it relies on Map's true fallbacks,
	/// so a missing key gives the same result either way.
	/// </summary>
	public ServiceUserFlagData() : base()
	{
		MusicOn = SoundOn = VfxOn = true;
	}
	public ServiceUserFlagData(JSONObject json) : base()
	{
		Map(json);
	}
	
	#region Data fields
	public bool MusicOn {get;set;}
	public bool SoundOn {get;set;}
	public bool VfxOn {get;set;}
	public int Tutorial {get;set;}
	public bool AutoPilotOn {get;set;}
	public bool AutoComboOn { get; set; }
	public bool AutoDeckOn { get; set; }
	public int Speed { get; set; }
	public bool ShowFilters { get; set; }
	public bool ShowMissions { get; set; }
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		MusicOn = json.ToJSONBool("music", true);
		SoundOn = json.ToJSONBool("sound", true);
		// VfxOn is read from the "high_quality_vfx" key.
		VfxOn = json.ToJSONBool("high_quality_vfx", true);
		Tutorial = json.ToJSONInt("tutorial", 0);
		AutoPilotOn = json.ToJSONBool("autopilot", false);
		Speed = json.ToJSONInt("speed", 0);
		AutoComboOn = json.ToJSONBool("autocombo", false);
		AutoDeckOn = json.ToJSONBool("autodeck", false);
	}
}
