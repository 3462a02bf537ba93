/*
 * Keeps a snapshot of a visited player as a singleton: level, queues, resources and ranking, plus
 * that player's units and defenses. Each of the three Update methods takes a SimpleJSON node from
 * a server reply and overwrites matching state: the scalar fields, the unitsData map keyed by
 * unitid, or the defensesData map keyed by unitno. Time values are passed through
 * GameManager.ServerTimeToClientTime before being stored. The two map updates clear their map
 * first, so each call replaces the previous contents rather than merging with them.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class VisitInfo : GenericSingleton<VisitInfo>
{
	/// <summary>
	/// accountno, nickname, gameserver and shieldtime are not written by any method in this class.
	/// </summary>
	public long accountno;
	public string nickname = string.Empty;
	public string gameserver = string.Empty;
	public int userlevel;
	public int userexp;
	public int userexpmax;
	public int shieldtime;
	public int building_queue_max;
	public int building_queue_use;
	public int research_queue_max;
	public int research_queue_use;
	public int produce_queue_max;
	public int produce_queue_use;
	public int mission_queue_max;
	public int mission_queue_use;
	public int planet_construct_use;
	public int crystal;
	public int crystal_max;
	public int gas;
	public int gas_max;
	public int antimatter;
	public int antimatter_max;
	public int defense_power;
	public int ranking_point;
	public int rank;
	public int emergency_time;
	
	public Dictionary<int, UserUnitData> unitsData = new Dictionary<int, UserUnitData>();
	public Dictionary<int, UserDefenseData> defensesData = new Dictionary<int, UserDefenseData>();
	
	public VisitInfo()
	{
	}
	
	public void UpdateVisitUserInfo(JSONNode userdata)
	{
		if (userdata == null)
			return;
			
		// A ret value of 0 or less leaves every field unchanged.
		if (userdata["ret"].AsInt <= 0)
			return;
		
		userlevel = userdata["userlevel"].AsInt;
		userexp = userdata["userexp"].AsInt;
		userexpmax = userdata["userexpmax"].AsInt;
		
		building_queue_max = userdata["building_queue_max"].AsInt;
		building_queue_use = userdata["building_queue_use"].AsInt;
		research_queue_max = userdata["research_queue_max"].AsInt;
		research_queue_use = userdata["research_queue_use"].AsInt;
		produce_queue_max = userdata["produce_queue_max"].AsInt;
		produce_queue_use = userdata["produce_queue_use"].AsInt;
		mission_queue_max = userdata["mission_queue_max"].AsInt;
		mission_queue_use = userdata["mission_queue_use"].AsInt;
		planet_construct_use = userdata["planet_construct_use"].AsInt;
		
		// Resource amounts are read as doubles and truncated by the cast, so 1234.9 becomes 1234,
		// while the maxima are read directly as ints.
		crystal = (int)userdata["crystal"].AsDouble;
		crystal_max = userdata["crystal_max"].AsInt;
		gas = (int)userdata["gas"].AsDouble;
		gas_max = userdata["gas_max"].AsInt;
		antimatter = (int)userdata["antimatter"].AsDouble;
		antimatter_max = userdata["antimatter_max"].AsInt;
		
		defense_power = userdata["defense_power"].AsInt;
		ranking_point = userdata["ranking_point"].AsInt;
		rank = userdata["rank"].AsInt;
		
		// Stored in client time after conversion through GameManager.
		emergency_time = GameManager.Instance.ServerTimeToClientTime(userdata["emergency_time"].AsInt);
	}
	
	public void UpdateUnitInfo(JSONNode unitdata)
	{
		if (unitdata == null)
			return;
			
		// Cleared before parsing, so if an entry throws midway the map holds only the entries read
		// so far.
		unitsData.Clear();
		
		// unitdata is expected to be a JSON array of unit objects.
		JSONArray jsonData = unitdata.AsArray;
		for (int i = 0; i < jsonData.Count; i++)
		{
			JSONNode item = (JSONNode)jsonData[i];
			UserUnitData userUnitItem = new UserUnitData();
			
			userUnitItem.unitid = item["unitid"].AsInt;
			userUnitItem.free_unit_level = item["free_unit_level"].AsInt;
			userUnitItem.free_unit_count = item["free_unit_count"].AsInt;
			userUnitItem.free_unit_specialization_id = item["free_unit_specialization_id"].AsInt;
			userUnitItem.all_unit_maxcount = item["all_unit_maxcount"].AsInt;
			
			// Dictionary.Add throws ArgumentException when two entries share a unitid.
			unitsData.Add(userUnitItem.unitid, userUnitItem);
		}
	}
	
	public void UpdateDefenseInfo(JSONNode defensedata)
	{
		if (defensedata == null)
			return;
			
		defensesData.Clear();

		JSONArray jsonData = defensedata.AsArray;
		for (int i = 0; i < jsonData.Count; i++)
		{
			JSONNode item = (JSONNode)jsonData[i];
			UserDefenseData userDefenseItem = new UserDefenseData();
			
			userDefenseItem.unitno = item["unitno"].AsInt;
			userDefenseItem.unitid = item["unitid"].AsInt;
			userDefenseItem.unitlevel = item["unitlevel"].AsInt;
			userDefenseItem.unitcount = item["unitcount"].AsInt;
			
			userDefenseItem.x = item["x"].AsInt;
			userDefenseItem.y = item["y"].AsInt;
			userDefenseItem.patrol_x = item["patrol_x"].AsInt;
			userDefenseItem.patrol_y = item["patrol_y"].AsInt;
			
			// Rounded to nearest instead of truncated as in UpdateVisitUserInfo: 12.6 gives 13.
			// Mathf.RoundToInt sends exact halves to the even integer, so 12.5 gives 12.
			userDefenseItem.crystal = Mathf.RoundToInt((float)item["crystal"].AsDouble);
			userDefenseItem.gas = Mathf.RoundToInt((float)item["gas"].AsDouble);
			userDefenseItem.antimatter = Mathf.RoundToInt((float)item["antimatter"].AsDouble);
			
			// Any positive destroyed value counts as destroyed; 0 or a negative value does not.
			userDefenseItem.destroyed = (item["destroyed"].AsInt > 0) ? true : false;
			
			// Only positive times are converted. Zero or less is stored as plain 0 without going
			// through the server-to-client conversion.
			if (item["upgrade_complete_time"].AsInt > 0)
				userDefenseItem.upgrade_complete_time = GameManager.Instance.ServerTimeToClientTime(item["upgrade_complete_time"].AsInt);
			else
				userDefenseItem.upgrade_complete_time = 0;
			
			// Keyed by unitno, so entries that share a unitid but differ in unitno are all kept. A
			// repeated unitno makes Add throw.
			defensesData.Add(userDefenseItem.unitno, userDefenseItem);
		}
	}
}
