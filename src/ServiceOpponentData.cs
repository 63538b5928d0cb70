/*
 * Holds one PvP opponent entry read from server JSON. The JSON constructor calls Map, which runs
 * the base mapping first and then reads each scalar field, falling back to zero or an empty
 * string. Commander is built from the "commander" field with no presence check, while TopSkills is
 * built only from "prominent_skills" when that key exists.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceOpponentData : ServiceData
{
	public ServiceOpponentData() : base()
	{ 
	}
	public ServiceOpponentData(JSONObject json):base()
	{
		Map(json);
	}
	
	#region Data fields
	public int UserID {get;set;}
	public int Location {get;set;} // The user's pvp rank.
	public string Name {get;set;}
	public int Level {get;set;}
	public ServiceCardData Commander {get;set;}
	public int PVPRating {get;set;}
	public int GoldReward {get;set;}
	public int PointsReward {get;set;}
	public int RefreshCost {get;set;}
	public List<ServiceSkillData> TopSkills {get;set;}
	public int LeaderTokenIDReward {get;set;}
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		UserID = json.ToJSONInt("user_id", 0);
		Location = json.ToJSONInt("location", 0);
		Name = json.ToJSONString("name", string.Empty);
		Level = json.ToJSONInt("level", 0);
		Commander = new ServiceCardData(json.GetField("commander"));
		PVPRating = json.ToJSONInt("pvp_rating", 0);
		GoldReward = json.ToJSONInt("gold_reward", 0);
		PointsReward = json.ToJSONInt("points_reward", 0);
		RefreshCost = json.ToJSONInt("refresh_cost", 0);
		// The leader token reward id comes from the "hero_xp_id" key.
		LeaderTokenIDReward = json.ToJSONInt("hero_xp_id", 0);
				
		// A new list replaces the old one on every call, so mapping again does not stack skills.
		// Each key under "prominent_skills" becomes a SkillID and its integer value becomes X;
		// e.g. {"a":3} yields one entry with SkillID "a" and X 3.
		TopSkills = new List<ServiceSkillData>();		
		if (json.HasField("prominent_skills"))
		{
			foreach (var skill in json.GetField("prominent_skills").keys)
			{
				int x = json.GetField("prominent_skills").ToJSONInt(skill, 0);
				ServiceSkillData sData = new ServiceSkillData();
				sData.SkillID = skill;
				sData.X = x;
				
				TopSkills.Add(sData);
			}
		}		
	}
}
