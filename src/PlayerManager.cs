using System;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using static DorvaDex.AbstractManagers;
using DorvaDex.Data;

/// Manager for handling all Tyrant player data, includes the local player data table and acts as the interface
/// to remote services for ALL operation, when the player is logged in
[AddComponentMenu("Tyrant/Managers/Player Manager")]
public class PlayerManager : GameManager
{
	private Dictionary<int, int> _XPLevels;

	/// Block of session data, reset when the game is initialized
	///	<returns>
	/// Mapping from identifier keys to arbitrary game data that persists for the current session
	/// </returns>
	public Dictionary<string, object> SessionData { get; private set; }

	/// Block of user data, persistant for the duration of the user's account
	/// <returns>
	/// User Data
	/// </returns>
	public ServiceUserData UserData { get; private set; }

	/// Block of info about the level rewards at next level
	/// <returns>
	/// Level Reward Data
	/// </returns>
	public ServiceLevelRewardData LevelRewardData { get; private set; }

	/// Block of config data, which includes limits of the server
	/// <returns>
	/// Config Data
	/// </returns>
	public ServiceConfigData ConfigData { get; private set; }

	/// Block of task metadata, including user's current task state
	/// <returns>
	/// Task Data
	/// </returns>
	public List<ServiceUserTaskData> taskData { get; private set; }

	/// Most recent date/time stamp of last client-side user data update
	/// <returns>
	/// Local Update Stamp
	/// </returns>
	public int LastLocalUpdateTime { get; private set; }

	/// Most recent date/time stamp of last server-provided user data update
	/// <returns>
	/// Server Update Stamp
	/// </returns>
	public int LastServerUpdateTime { get; private set; }

	/// Current user's unique id
	/// <returns>
	/// User ID
	/// </returns>
	public int UserID { get; private set; }

	/// Date that this user first logged in
	/// <returns>
	/// User Install Date
	/// </returns>
	public DateTime InstallDate { get; private set; }

	/// Amount of soft currency this player has
	/// <returns>
	/// Soft currency
	/// </returns>
	public int SoftCurrency { get; private set; }

	/// Amount of hard currency this player has
	/// <returns>
	/// Hard currency
	/// </returns>
	public int HardCurrency { get; private set; }

	/// Amount of Salvage Points this player has
	/// <returns>
	/// Salvage points
	/// </returns>
	public int SalvagePoints { get; private set; }

	/// Max salvage that can be held
	/// <returns>
	/// Max Salvage
	/// </returns>
	public int MaxSalvage { get; private set; }

	/// Max number of cards that can be held
	/// <returns>
	/// Max Cards
	/// </returns>
	public int MaxCards { get; private set; }

	/// Current active deck ID
	/// <returns>
	/// Active deck
	/// </returns>
	public int ActiveDeckID { get; private set; }

	/// Rarity at which commanders are unlocked
	/// <returns>
	/// Commander unlock rarity
	/// </returns>
	public int CommanderUnlockRarity { get; private set; }

	/// XP required to reach the player's current level
	/// <returns>
	/// Base XP
	/// </returns>
	public int BaseXP { get; private set; }

	/// Player's current XP
	/// <returns>
	/// XP
	/// </returns>
	public int XP { get; private set; }

	/// XP required to reach the next level
	/// <returns>
	/// Next XP
	/// </returns>
	public int NextXP { get; private set; }

	/// Player's current level
	/// <returns>
	/// Level
	/// </returns>
	public int Level { get; private set; }

	/// Maximum number of research slots
	/// <returns>
	/// Max research slots
	/// </returns>
	public int MaxResearchSlots { get; private set; }

	/// Cost in hard currency to refill the player's energy
	/// <returns>
	/// Energy refill cost
	/// </returns>
	public int EnergyRefillCost { get { return ConfigData == null ? 999 : ConfigData.EnergyRechargeCost; } }
	/// Cost in hard currency to refill the player's stamina
	/// <returns>
	/// Stamina refill cost
	/// </returns>
	public int StaminaRefillCost { get { return ConfigData == null ? 999 : ConfigData.StaminaRechargeCost; } }

	/// True if auto shift is enabled
	/// <returns>
	/// Combat Auto Shift
	/// </returns>
	public bool CombatAutoShift { get { return ConfigData == null ? false : ConfigData.CombatAutoShift; } }
	/// True if trample is enabled
	/// <returns>
	/// Combat Trample
	/// </returns>
	public bool CombatTrample { get { return ConfigData == null ? false : ConfigData.CombatTrample; } }
	/// Health multiplier modifier
	/// <returns>
	/// Combat health mod
	/// </returns>
	public float CombatHealthMod { get { return ConfigData == null ? 1.0f : ConfigData.CombatHealthMod; } }

	/// Player's rating in the arena
	/// <returns>
	/// Player Arena Rating
	/// </returns>
	public int ArenaRating { get { return UserData.ArenaRating; } }
	/// Player's current arena level
	/// <returns>
	/// Player Arena Level
	/// </returns>
	public int ArenaLevel { get { return UserData.ArenaLevel; } }
	/// Player's current number of arena wins
	/// <returns>
	/// Player Arena Wins
	/// </returns>
	public int ArenaWins { get { return UserData.ArenaWins; } }

	/// Amount of time it takes for the stamina meter to recharge
	/// <returns>
	/// Stamina recharge time
	/// </returns>
	public int StaminaRechargeTime { get; private set; }
	/// Maximum amount of stamina the player can have
	/// <returns>
	/// Max stamina
	/// </returns>
	public int MaxStamina { get; private set; }
	/// Returns the number of seconds elapsed since the "last update", used for recharge calculations
	/// based on the recharge timer
	/// <returns>
	/// stamina seconds
	/// </returns>
	private int SecondsSinceStaminaUpdate { get { return (int)(GameTime.seconds - UserData.LastStaminaTime); } }
	/// Current amount of stamina a player has, takes into account recharge time to see how much has accumulated, up to the
	/// maximum stamina level.
	/// <returns>
	/// Player stamina
	/// </returns>
	public int Stamina { get { return UserData.Stamina < MaxStamina ? Math.Min(UserData.Stamina + SecondsSinceStaminaUpdate / UserData.StaminaRechargeTime, MaxStamina) : UserData.Stamina; } }
	/// Remaining time for the player's stamina meter to be full
	/// <returns>
	/// Player Stamina Recharge time left
	/// </returns>
	public int StaminaRechargeTimeLeft { get { return Stamina < MaxStamina ? StaminaRechargeTime - (SecondsSinceStaminaUpdate % StaminaRechargeTime) : 0; } }

	
	/// Time used for energy notifications
	/// <returns>
	/// Energy notification time
	/// </returns>
	public int EnergyNotificationTime { get; private set; }
	/// Amount of time it takes for the energy meter to recharge
	/// <returns>
	/// Energy recharge time
	/// </returns>
	public int EnergyRechargeTime { get; private set; }
	/// Maximum amount of energy the player can have
	/// <returns>
	/// Max Energy
	/// </returns>
	public int MaxEnergy { get; private set; }
	/// Returns the number of seconds elapsed since the "last update", used for recharge calculations
	/// based on the recharge timer
	/// <returns>
	/// Energy seconds
	/// </returns>
	private int SecondsSinceEnergyUpdate { get { return (int)(GameTime.seconds - UserData.EnergyUpdateTime); } }
	/// Current amount of energy a player has, takes into account recharge time to see how much has accumulated, up to the
	/// maximum energy level.
	/// <returns>
	/// Player Energy
	/// </returns>
	public int Energy { get { return UserData.Energy <= UserData.MaxEnergy ? Math.Min(UserData.Energy + SecondsSinceEnergyUpdate / EnergyRechargeTime, MaxEnergy) : UserData.Energy; } }
	/// Remaining time for the player's energy meter to be full
	/// <returns>
	/// Player Energy Recharge time left
	/// </returns>
	public int EnergyRechargeTimeLeft { get { return Energy < MaxEnergy ? EnergyRechargeTime - (SecondsSinceEnergyUpdate % EnergyRechargeTime) : 0; } }
	
	/// SECTION: VALUES SET BY THE CLIENT - STORED ON SERVER ///
	/// Has the player gained a level?
	/// <returns>
	/// Gained level
	/// </returns>
	protected bool _gainedLevel;
	public bool GainedLevel { get { return _gainedLevel; } }
	/// Player name
	///	<param name="value">
	/// Arbitrary name chosen by the player on first login
	/// </param>
	/// <returns>
	/// Player name
	/// </returns>
	public string PlayerName
	{
		get { return UserData.Name; }
		set
		{
			if(UserData.Name != value)
			{
				UserData.Name = value;
				// The local name changes at once; the server update runs as a coroutine that is
				// not awaited.
				StartCoroutine(Service.SetUserName(value, null));
			}
		}
	}

	/// Returns the amount of xp required to advance from level -1 to level0, 0 to 1, 1 to 2, etc
	///	<param name="Level">
	/// XP level
	/// </param>
	/// <returns>
	/// BaseXP - XP required to advance from "level -1 to this level"
	/// </returns>
	public int LevelBaseXP(int Level)
	{
		// Levels missing from the table give 0 instead of throwing.
		if( !this._XPLevels.ContainsKey(Level) )
			return 0;
		return this._XPLevels[Level];
	}
	
	/// Returns the amount of xp required to advance from <pre>Level</pre> to <pre>Level+1</pre>
	///	<param name="Level">
	/// XP level
	/// </param>
	/// <returns>
	/// MaxXP - total XP required to achieve this Level
	/// </returns>
	public int LevelMaxXP(int Level)
	{
		// At the highest level in the table, no next entry exists, so its own base XP is returned.
		if( !this._XPLevels.ContainsKey(Level + 1) )
			return this.LevelBaseXP(Level);
		return this._XPLevels[Level + 1];
	}
	
	/// True if music is enabled
	/// <returns>
	/// Music enabled
	/// </returns>
	private bool _musicSetting = true;
	public bool MusicSetting
	{
		get { return _musicSetting; }
		set
		{
			if(_musicSetting == value)
			{
				return;
			}
			_musicSetting = value;

			StartCoroutine(Service.SetUserFlag("music", value ? 1 : 0, OnUserFlagSet));

			Messenger.Broadcast("PLAYER_SETTING_UPDATED");
		}
	}

	/// True if sound is enabled
	/// <returns>
	/// Sound enabled
	/// </returns>
	private bool _soundSetting = true;
	public bool SoundSetting
	{
		get { return _soundSetting; }
		set
		{
			if(_soundSetting == value)
			{
				return;
			}
			_soundSetting = value;
		
			StartCoroutine(Service.SetUserFlag("sound", value ? 1 : 0, OnUserFlagSet));

			Messenger.Broadcast("PLAYER_SETTING_UPDATED");
		}
	}

	/// True if VFX shaders are enabled
	/// <returns>
	/// VFX enabled
	/// </returns>
	private bool _vfxSetting = true;
	public bool VfxSetting
	{
		get { return _vfxSetting; }
		set
		{
			if(_vfxSetting == value)
			{
				return;
			}
			_vfxSetting = value;
			
			StartCoroutine(Service.SetUserFlag("high_quality_vfx", value ? 1 : 0, OnUserFlagSet));

			Messenger.Broadcast("PLAYER_SETTING_UPDATED");
		}
	}

	/// See if we should send out a local push notification
	///	<returns>
	/// Local notifications enabled
	/// </returns>
	private bool _energyNotifSetting = true;
	public bool EnergyNotifSetting
	{
		get { return _energyNotifSetting; }
		set
		{
			if(_energyNotifSetting == value)
			{
				return;
			}
			_energyNotifSetting = value;
			PlayerPrefs.SetInt("energy_notifications", value ? 1 : 0);
			Messenger.Broadcast("PLAYER_SETTING_UPDATED");
		}
	}
	
	/// See if we should send out a local push notification for research
	///	<returns>
	/// Local notifications enabled
	/// </returns>
	private bool _researchNotifSetting = true;
	public bool ResearchNotifSetting
	{
		get { return _researchNotifSetting; }
		set
		{
			if(_researchNotifSetting == value)
			{
				return;
			}
			_researchNotifSetting = value;
			PlayerPrefs.SetInt("research_notifications", value ? 1 : 0);
			Messenger.Broadcast("PLAYER_SETTING_UPDATED");
		}
	}
	

	/// True if auto-battle mode is enabled
	/// <returns>
	/// Auto-battle enabled
	/// </returns>
	private bool _autoPilotSetting;
	public bool AutoPilotSetting
	{
		get { return _autoPilotSetting; }
		set
		{
			if(_autoPilotSetting == value)
			{
				return;
			}
			_autoPilotSetting = value;

			StartCoroutine(Service.SetUserFlag("autopilot", value ? 1 : 0, OnUserFlagSet));
		}
	}

	/// Player's battle animation speed setting (1=slow, 2=normal, 3=fast, 4=insane [autoset])
	/// <returns>
	/// Combat Speed
	/// </returns>
	private int _combatSpeedSetting;
	public int CombatSpeedSetting
	{
		// Going into debug mode sets the speed to INSANE (4)
		get { return SkipCombatActions ? 4 : (_combatSpeedSetting > 0 ? _combatSpeedSetting : 1); }
		set
		{
			if(_combatSpeedSetting == value)
			{
				return;
			}
			// The equality check uses the unclamped value, so a value outside 1 to 4 is clamped
			// and still sent to the server.
			_combatSpeedSetting = Mathf.Clamp(value, 1, 4);
			
			StartCoroutine(Service.SetUserFlag("speed", _combatSpeedSetting, OnUserFlagSet));
		}
	}

	/// True if battle is moving at "instant-win" insane speed
	/// <returns>
	/// Combat skip enabled
	/// </returns>
	public bool SkipCombatActions { get; set; }

	/// Which tutorial the player has reached (an int, 0 means tutorial is completed, or hasn't been started for legacy players)
	/// <returns>
	/// Player tutorial stage
	/// </returns>
	private int _tutorialSetting;
	public int TutorialSetting
	{
		get { return _tutorialSetting; }
		set
		{
			if(_tutorialSetting == value)
			{
				return;
			}
			_tutorialSetting = value;
			
			StartCoroutine(Service.SetUserFlag("tutorial", _tutorialSetting, OnUserFlagSet));
		}
	}

	/// True if player wants to automatically discover card combinations
	/// <returns>
	/// Auto combo enabled
	/// </returns>
	private bool _autoComboSetting;
	public bool AutoComboSetting
	{
		get { return _autoComboSetting; }
		set
		{
			if(_autoComboSetting == value)
			{
				return;
			}
			_autoComboSetting = value;
			
			StartCoroutine(Service.SetUserFlag("autocombo", _autoComboSetting ? 1 : 0, OnUserFlagSet));
		}
	}

	/// True if player wants to automatically replace cards in the deck after battles
	/// <returns>
	/// Auto Deck enabled
	/// </returns>
	private bool _autoDeckSetting;
	public bool AutoDeckSetting
	{
		get { return _autoDeckSetting; }
		set
		{
			if(_autoDeckSetting == value)
			{
				return;
			}
			_autoDeckSetting = value;
		
			StartCoroutine(Service.SetUserFlag("autodeck", _autoDeckSetting ? 1 : 0, OnUserFlagSet));
		}
	}
	
	/// SECTION: Task Updating ///
	/// Timers for task updates and data refreshes
	protected float taskTimer;
	protected float refreshTimer;
	protected bool needRefresh;
	/// Updates the task timer
	void Update()
	{
		// Recalculate tasks every second anyway to make sure they're up to date
		this.taskTimer -= UnityEngine.Time.deltaTime;
		// Tasks are recomputed at most once per second, whatever the frame rate.
		if(this.taskTimer <= 0)
		{
			this.updateTasks();
			this.taskTimer = 1f;
		}
		// After a forced refresh, further requests wait at least 5 seconds and then collapse into
		// a single refresh.
		if(this.refreshTimer > 0)
		{
			this.refreshTimer -= UnityEngine.Time.deltaTime;
		}
		else if( this.needRefresh )
		{
			this.needRefresh = false;
			this.StartCoroutine( Managers.Initialization.ForceRefresh() );
			this.refreshTimer = 5f;
		}
	}
	
	/// Called when the game is starting up
	public override void Startup()
	{	
		SessionData = new Dictionary<string, object>();

		/// Add a listener for new initial data. It updates the player data
		Messenger.AddListener("INITIAL_DATA_UPDATED", OnInitialDataUpdated);
		// Called once directly, so data already loaded before the listener was added is picked up
		// too.
		OnInitialDataUpdated();
		
		_status = TManagerStatus.Started;
	}

	//Sended when this object won't be used completely
	public override void Shutdown()
	{
		Messenger.RemoveListener("INITIAL_DATA_UPDATED", OnInitialDataUpdated);
		_status = TManagerStatus.Shutdown;
	}
	
	void OnInitialDataUpdated()
	{
		InitResponse lastInit = Managers.Initialization.LastResponse;
		taskData = lastInit.UserTaskData;
		// A response with no level table keeps the previous one, so LevelBaseXP continues to use
		// the last known levels.
		if(lastInit.UserLevels != null)
		{
			this._XPLevels = lastInit.UserLevels;
		}
	}
	
	// Called when there's a response from the service - check to see if the player is in the packet
	public override void OnAPIResponse(JSONObject json)
	{
		if(json.HasField("user_data")) 
		{
			UpdateUserData(new ServiceUserData(json.GetField("user_data")));
		}
		
		if (json.HasField("user_tasks")) 
		{
			taskData = json.ToJSONList<ServiceUserTaskData>("user_tasks");
		}
		
		
		if (json.HasField("config_data"))
		{
			ConfigData = new ServiceConfigData(json.GetField("config_data"));
		}
	}

	/// Update user data, and set the most recent update stamp at the current GMT time.
	///	<param name="data">
	/// A <see cref="ServiceUserData"/>
	/// </param>
	public void UpdateUserData(ServiceUserData data)
	{
		UserData = data;
		Debug.Log("user data updated");
		if (data == null)
		{
			return;
		}

		// The comparison uses Level before it is overwritten below; an initial Level of 0 means
		// the first update never counts as a level gain.
		_gainedLevel = Level > 0 && data.Level > Level;
		LevelRewardData = data.LevelReward;

		MaxEnergy = data.MaxEnergy;
		
		UserID = data.UserID;

		EnergyRechargeTime = data.EnergyRechargeTime;
		
		SalvagePoints = data.SalvagePoints;
		MaxSalvage = data.MaxSalvage;
		
		MaxCards = data.MaxCards;

		BaseXP = data.BaseXP;
		NextXP = data.NextXP;
		XP = data.XP;
		Level = data.Level;

		SoftCurrency = data.SoftCurrency;
		HardCurrency = data.HardCurrency;

		MaxResearchSlots = data.MaxResearchSlots;

		MaxStamina = data.MaxStamina;
		StaminaRechargeTime = data.StaminaRechargeTime;

		ActiveDeckID = data.ActiveDeckID;
		
		// Set the Notification settings
		_energyNotifSetting = PlayerPrefs.GetInt("energy_notifications", 1) > 0;
		_researchNotifSetting = PlayerPrefs.GetInt("research_notifications", 1) > 0;

		_autoPilotSetting = data.Flags.AutoPilotOn;
		_soundSetting = data.Flags.SoundOn;
		_vfxSetting = data.Flags.VfxOn;
		_musicSetting = data.Flags.MusicOn;
		_combatSpeedSetting = data.Flags.Speed;
		_tutorialSetting = data.Flags.Tutorial;
		_autoComboSetting = data.Flags.AutoComboOn;
		_autoDeckSetting = data.Flags.AutoDeckOn;
		InstallDate= data.InstallDate;
    	// Rounding to whole days means each milestone matches about a day-wide window, and an
    	// event is sent on every user data update inside that window.
    	double daysSinceInstall = Math.Round(DateTime.Now.Subtract(this.InstallDate).TotalDays);
    	if(daysSinceInstall == 30)
    	{
    		Managers.Analytics.SendFilteredAdXEvent("day30");
    	}
		else if(daysSinceInstall == 14)
		{
			Managers.Analytics.SendFilteredAdXEvent("day14");
		}
		else if(daysSinceInstall == 7)
		{
			Managers.Analytics.SendFilteredAdXEvent("day7");
		}
		else if(daysSinceInstall== 3)
		{
			Managers.Analytics.SendFilteredAdXEvent("day3");
		}
		else if(daysSinceInstall == 1)
		{
			Managers.Analytics.SendFilteredAdXEvent("day1");
		}
		
		// Ticks are 64-bit, so this cast to int keeps only the low 32 bits and can wrap to
		// negative values.
		LastLocalUpdateTime = (int)DateTime.Now.Ticks;
		LastServerUpdateTime = data.LastUpdateTime;

		Messenger.Broadcast("PLAYER_DATA_UPDATED");
		Messenger.Broadcast("PLAYER_CURRENCY_UPDATED");
		Messenger.Broadcast("PLAYER_SETTING_UPDATED");
	}

	void OnUserFlagSet(SetUserFlagResponse response)
	{
		Messenger.Broadcast("PLAYER_SETTING_UPDATED");
	}

	/// Request a user data update from the server
	public void Refresh()
	{
		StartCoroutine(Service.GetUserData(null));
	}

	/// Called periodically to update tasks
	void updateTasks()
	{
		if (taskData == null)
		{
			return;
		}

	}
	
	/// Submit the player's age
	///	<param name="age">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <param name="callback">
	/// A <see cref="Action<SetUserAgeResponse>"/>
	/// </param>
	public void SetPlayerAge(int age, Action<SetUserAgeResponse> callback = null)
	{
        StartCoroutine(Service.SetUserAge(age, callback));
	}
	
	/// Submit the selected tutorial starter pack
	///	<param name="packID">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <param name="callback">
	/// A <see cref="Action<SetTutorialPackResponse>"/>
	/// </param>
	public void SetTutorialStarterPack(int packID, Action<SetTutorialPackResponse> callback = null)
	{
        StartCoroutine(Service.SetTutorialPackSelected(packID, callback));
	}

	/// Get profile info on player by user id string
	///	<param name="UserID">
	/// ID of the player to get info on
	/// </param>
	/// <param name="callback">
	/// Method to call on success
	/// </param>
	public void GetPlayerProfile(int UserID, Action<GetUserProfileResponse> callback = null)
	{
		StartCoroutine(Service.GetUserProfile(UserID, callback));
	}

	/// Skip the tutorial
	///	<param name="callback">
	/// Method to call on success
	/// </param>
	public void SkipTutorial(Action<SkipTutorialResponse> callback = null)
	{
		StartCoroutine(Service.SkipTutorial(callback));
	}

	/// Returns true if session event name is already set
	///	<param name="name">
	/// Name of session event
	/// </param>
	public bool SessionEventExists(string name)
	{
		return SessionData.ContainsKey(name);
	}

	public void SessionEventAdd(string name, object data = null)
	{
		// Adding an existing name overwrites its data, and null data still marks the event as
		// existing.
		SessionData[name] = data;
	}

	public object SessionEventGet(string name)
	{
		// A null result cannot tell a missing event from one stored with null data; use
		// SessionEventExists for that.
		return SessionData.ContainsKey(name) ? SessionData[name] : null;
	}
}
