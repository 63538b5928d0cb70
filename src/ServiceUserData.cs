/*
 * Holds the player's profile snapshot mapped from server JSON. Both constructors create Flags,
 * LevelReward and the two dictionaries before Map runs, because Map maps into those existing
 * objects and adds to the dictionaries instead of replacing them. Many properties are renamed from
 * their server keys, e.g. "tokens" becomes HardCurrency and "pvp_rating" becomes ArenaRating.
 * Optional blocks (flags, level rewards, caps, skills, rarity counts) are applied only when
 * present.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceUserData : ServiceData
{
	public ServiceUserData() : base()
	{
		Flags = new ServiceUserFlagData();
	    LevelReward = new ServiceLevelRewardData();
		TopDeckSkills = new Dictionary<string, int>();
		CardsByRarity = new Dictionary<int, int>();
	}
	/// <summary>
	/// The order matters: these four objects must exist before Map, which calls Flags.Map and
	/// LevelReward.Map on them and adds to the dictionaries.
	/// </summary>
	public ServiceUserData(JSONObject json) : base()
	{
		Flags = new ServiceUserFlagData();
		LevelReward = new ServiceLevelRewardData();		
		TopDeckSkills = new Dictionary<string, int>();
		CardsByRarity = new Dictionary<int, int>();
		Map(json);
	}
	
	#region Data fields
	public int UserID {get;set;}
	public string Name {get;set;}
	public string UserKey {get;set;}
	public DateTime InstallDate { get; set; }
	
	public int Level { get; set; }
	public int ActiveDeckID { get; set; }
	public int DefenseDeckID { get; set; }
	
	public int LocationID { get; set; } // current region user is on.
	
	public int LastUpdateTime { get; set; }
	
	public int HardCurrency { get; set; }
	public int SoftCurrency { get; set; }
	public int MaxSoftCurrency { get; set; }
	
	public int XP { get; set; }
	public int BaseXP { get; set; }
	public int NextXP { get; set; }
	
	public int Energy { get; set; }
	public int EnergyRechargeTime { get; set; }	
	public int EnergyUpdateTime { get; set; }
	public int MaxEnergy { get; set; }
	
	public int Stamina { get; set; }
	public int MaxStamina { get; set; }
	public int StaminaRechargeTime { get; set; }
	public int LastStaminaTime { get; set; }
	
	public int SalvagePoints { get; set; }
	public int MaxSalvage { get; set; } // CAPS
	public int MaxCards { get; set; } // CAPS
	
	public int MaxResearchSlots { get; set; } // CAPS
	
	public int ArenaRating { get; set; }
	public int ArenaLevel { get; set; }		
	public int ArenaWins { get; set; }
	
	public int PvEWins { get; set; }
	
	public int DiscoveredCards { get; set; }
	public int DiscoveredCombos { get; set; }
	
	public ServiceUserFlagData Flags {get;set;}
	public ServiceLevelRewardData LevelReward {get;set;}
	
	public Dictionary<string, int> TopDeckSkills {get;set;}
	public Dictionary<int, int> CardsByRarity {get;set;}
	
	#endregion
	
	public override void Map(JSONObject json)
	{
		// A null object returns before base.Map, leaving every property as it was.
		if (json == null)
		{
			return;
		}
		
		base.Map(json);
		
		UserID = json.ToJSONInt("user_id", 0);
		Name = json.ToJSONString("name", string.Empty);
		// Without "install_date", the fallback "00:00:00" parses as midnight of the current day. A
		// malformed string makes DateTime.Parse throw a FormatException.
		InstallDate = DateTime.Parse(json.ToJSONString("install_date", "00:00:00"));
        // Mapping happens in place and only when the key exists, so absent flags keep
        // ServiceUserFlagData's constructor defaults.
        if (json.HasField("flags")) { Flags.Map(json.GetField("flags")); }
        if (json.HasField("level_rewards")) { LevelReward.Map(json.GetField("level_rewards")); }
		LocationID = json.ToJSONInt("location_id", 0);
		LastUpdateTime = json.ToJSONInt("last_update_time", 0);
		
		// HardCurrency comes from "tokens", SoftCurrency from "money", and its cap from
		// "money_cap".
		HardCurrency = json.ToJSONInt("tokens", 0);
		SoftCurrency = json.ToJSONInt("money", 0);
		MaxSoftCurrency = json.ToJSONInt("money_cap", 0);
		
		Energy = json.ToJSONInt("energy", 0);
		Stamina = json.ToJSONInt("stamina", 0);
		
		MaxStamina = json.ToJSONInt("max_stamina", 0);
		MaxEnergy = json.ToJSONInt("max_energy", 0);
		// When missing, the energy recharge time defaults to 60 and the stamina recharge time to
		// 300.
		EnergyRechargeTime = json.ToJSONInt("energy_recharge_time", 60);
		EnergyUpdateTime = json.ToJSONInt("last_energy_update_time", 0);
		StaminaRechargeTime = json.ToJSONInt("stamina_recharge_time", 300);
		LastStaminaTime = json.ToJSONInt("last_stam_update_time", 0);
		
		SalvagePoints = json.ToJSONInt("salvage", 0);
		
		ActiveDeckID = json.ToJSONInt("active_deck", 0);
		
		BaseXP = json.ToJSONInt("base_xp", 0);
		NextXP = json.ToJSONInt("next_xp", 0);
		XP = json.ToJSONInt("xp", 0);
		
		// Level falls back to 1 rather than 0, as ArenaLevel does below.
		Level = json.ToJSONInt("level", 1);
		
		// MaxSalvage and MaxCards are set only when "caps" exists, and 150 and 50 apply only to
		// keys missing inside it. Without "caps" they keep their previous values, which are zero
		// on a new instance.
		if (json.HasField("caps"))
		{
			JSONObject caps = json.GetField("caps");
			MaxSalvage = caps.ToJSONInt("max_salvage", 150);
			MaxCards = caps.ToJSONInt("max_cards", 50);
		}
		
		MaxResearchSlots = json.ToJSONInt("max_research_slots", 0);
		
		ArenaRating = json.ToJSONInt("pvp_rating", 0);
		ArenaLevel = json.ToJSONInt("pvp_level", 1);
		ArenaWins = json.ToJSONInt("pvp_wins", 0);
		
		PvEWins = json.ToJSONInt("num_missions_won", 0);
		
		DiscoveredCards = json.ToJSONInt("discovered_cards", 0);
		
		DiscoveredCombos = json.ToJSONInt("discovered_combos", 0);

		// The dictionary is not cleared first, so Map is meant to run once per instance. A key
		// that is already present makes Dictionary.Add throw.
		if(json.HasField("top_deck_skills"))
		{
			foreach(JSONObject statField in json.GetField("top_deck_skills").list)
			{
				TopDeckSkills.Add(statField.Key, statField.OwnToJSONInt(0));
			}
		}
		if (json.HasField("cards_by_rarity"))
		{
			foreach (JSONObject rarityField in json.GetField("cards_by_rarity").list)
			{
				int rarityValue = 0;
				// Keys that are not integers are skipped. E.g. {"3":12,"x":1} yields only
				// CardsByRarity[3] = 12.
				if (int.TryParse(rarityField.Key, out rarityValue))
				{
					CardsByRarity.Add(rarityValue, rarityField.OwnToJSONInt(0));
				}
			}
		}
	}
}
