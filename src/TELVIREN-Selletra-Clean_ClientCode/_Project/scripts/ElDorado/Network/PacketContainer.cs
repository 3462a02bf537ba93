/*
 * Holds the signed-in player's state on the client in one shared instance and rebuilds it from
 * server JSON replies. Each Update method takes one reply node. Each of them empties its
 * collection before refilling it, so a reply replaces the earlier data rather than merging with
 * it. Timestamps go through GameManager.Instance.ServerTimeToClientTime before they are stored, so
 * stored times are on the client clock, and many of them keep 0 to mean no time set.
 * UpdateUserInfo ends by seeding the energy updater and the three resource updaters from the
 * fields it has just written, and RefreshResource repeats that seeding from whatever values are
 * stored at the time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;

/// <summary>
/// One instance is shared through the GenericSingleton base. All fields are public: the Update
/// methods below write them, and any other code can read or change them.
/// </summary>
public class UserInfo : GenericSingleton<UserInfo>
{
    public bool is_google_account;
    public long accountno;
    public string google_email = string.Empty;
    public long empireno;
    public string nickname = string.Empty;
    public string galaxy_id = string.Empty;
    public string solarsystem_id = string.Empty;
    public int empire_explore_state;
    public int empire_explore_endtime;
    public int empire_explore_stagecount;
    public int empire_explore_stageclearcount;
    public int empire_explore_rewarded_crystal;
    public int empire_explore_rewarded_gas;
    public int empire_explore_rewarded_antimatter;
    public int empire_explore_stage_playcount;

    public int notify_newbie;
    public int notify_applyer;
    public int notify_message;
    public int notify_explore;
    public int is_warsim;
    public bool is_gm;

    public int userlevel;
    public int userexp;
    public int userexpmax;
    public int userenergy;
    public int userenergymax;
    /// <summary>
    /// Client-clock time, converted in UpdateUserInfo, and passed to energy_updater.Init as that
    /// updater's time argument.
    /// </summary>
    public int userenergy_nextup_time;
    public int starcredit;
    public int starcredit_gift;
    public int shieldtime;

    public int new_friend_request;
    public int new_support_request;
    public int support_remain_time;

    public int building_queue_max;
    public int building_queue_use;
    public int research_queue_max;
    public int research_queue_use;
    public int produce_queue_max;
    public int produce_queue_use;
    public int produce_queue_max_reserve;

    /// <summary>
    /// Amount at crystal_last_update, truncated from the server's double. crystal_updater is seeded
    /// from this value, crystal_max, crystal_last_update and crystal_inc_hour. The gas and
    /// antimatter groups below follow the same pattern.
    /// </summary>
    public int crystal;
    public int crystal_inc_hour;
    public int crystal_last_update;
    public int crystal_max;
    public int gas;
    public int gas_inc_hour;
    public int gas_last_update;
    public int gas_max;
    public int antimatter;
    public int antimatter_inc_hour;
    public int antimatter_last_update;
    public int antimatter_max;
    /// <summary>
    /// Copied from each accepted reply. When the value is 1, a get_starcredit request is sent and
    /// the field is set back to 0 at once, so after UpdateUserInfo returns it reads 0 whenever that
    /// request went out.
    /// </summary>
    public int starcredit_changed;

    public int main_adjutant_id;

    public int defense_fleet_count_max;
    public int defense_fleet_population_max;
    public int defense_population_max;
    public int defense_population_use;
    public int starport_population_max;
    public int starport_population_max_add;
    public int starport_population_use;
    public int support_population_max;
    public int mission_queue_max;
    public int mission_queue_use;
    public int planet_construct_use;
    public int formation_slot_population_max;
    public int storage_population_max;
    public int storage_population_max_add;

    public int unread_attack_report_count;
    public int unread_defense_report_count;
    public int unread_message_count;
    public int unread_quest_count;
    public int unread_mission_report_count;
    public int defense_power;
    public int ranking_point;
    public int rank;
    public int max_skillcard_count;
    public int current_skillcard_count;
    /// <summary>
    /// Stored on the client clock, converted in UpdateUserInfo with no check for zero.
    /// </summary>
    public int emergency_time;

    public int daily_point_now;
    public int daily_point_type;
    public int daily_starcredit_remain;
    /// <summary>
    /// Holds 0 when the server sends 0 or less; otherwise it holds the converted client-clock time.
    /// </summary>
    public int daily_starcredit_gettime;

    public int shield_cannot_buytime;
    public int energy_unlimited_time;


    public int briefing_gather_crystal;
    public int briefing_gather_gas;
    public int briefing_gather_antimatter;

    public int briefing_stolen_crystal;
    public int briefing_stolen_gas;
    public int briefing_stolen_antimatter;

    /// <summary>
    /// UpdateUserInfo only ever overwrites these with a new value and never sets them back to 0. A
    /// reply carrying 0 leaves the old value standing. ranking_notify_required is not written
    /// anywhere in this class.
    /// </summary>
    public int leagueup_notify_required;
    public int ranking_notify_required;
    public int levelup_notify_required;

    /// <summary>
    /// Paired by index with levelup_adjutant_levels. UpdateUserInfo always clears and refills the
    /// two lists together.
    /// </summary>
    public List<int> levelup_adjutant_ids = new List<int>();
    public List<int> levelup_adjutant_levels = new List<int>();

    // TimerUpdate
    public TimerPeriodUpdater energy_updater = new TimerPeriodUpdater();
    /// <summary>
    /// Seeded in UpdateUserInfo and RefreshResource with the matching resource's amount, cap, last
    /// update time and hourly increase, in that argument order.
    /// </summary>
    public TimerResourceUpdater crystal_updater = new TimerResourceUpdater();
    public TimerResourceUpdater gas_updater = new TimerResourceUpdater();
    public TimerResourceUpdater antimatter_updater = new TimerResourceUpdater();

    /// <summary>
    /// Keyed by building id. UpdateBuildingInfo rebuilds it wholesale and also fills each entry's
    /// requiredBuildings text.
    /// </summary>
    public Dictionary<int, UserBuildingData> buildingData = new Dictionary<int, UserBuildingData>();
    public Dictionary<int, UserResearchData> researchsData = new Dictionary<int, UserResearchData>();
    public Dictionary<int, UserUnitData> unitsData = new Dictionary<int, UserUnitData>();
    /// <summary>
    /// Keyed by unitid * 100 + specialization_id, built in UpdateUnitSpecializationInfo.
    /// </summary>
    public Dictionary<int, UserUnitSpecializationData> unitSpecializationsData = new Dictionary<int, UserUnitSpecializationData>();
    /// <summary>
    /// Keyed by unitno, so two placed defenses of the same unit type are separate entries.
    /// </summary>
    public Dictionary<int, UserDefenseData> defensesData = new Dictionary<int, UserDefenseData>();
    /// <summary>
    /// A list in reply order, where each entry's queueno equals its position.
    /// </summary>
    public List<UserProduceData> producesData = new List<UserProduceData>();
    public Dictionary<int, UserFormationData> formationsData = new Dictionary<int, UserFormationData>();
    public Dictionary<int, UserConsumableSkillData> consumableskillsData = new Dictionary<int, UserConsumableSkillData>();
    public Dictionary<int, UserAdjutantData> adjutantsData = new Dictionary<int, UserAdjutantData>();
    public Dictionary<int, UserAdjutantSkillcardData> adjutantSkillcardsData = new Dictionary<int, UserAdjutantSkillcardData>();
    /// <summary>
    /// A list rather than a dictionary, so entries are kept in reply order and repeated quest
    /// numbers are all kept.
    /// </summary>
    public List<UserQuestData> questsData = new List<UserQuestData>();
    public Dictionary<int, UserExploreData> exploresData = new Dictionary<int, UserExploreData>();
    public Dictionary<int, UserEmpireExploreData> empireExploresData = new Dictionary<int, UserEmpireExploreData>();

    /// <summary>
    /// These values are copied as floats from each reply that UpdateUserInfo accepts. This class
    /// does not apply any of them itself.
    /// </summary>
    public float reduce_build_cost_by_research;
    public float reduce_defense_cost_by_research;
    public float reduce_research_cost_by_research;
    public float reduce_ship_cost_by_research;
    public float reduce_ship_upgrade_cost_by_research;
    public float reduce_build_cost;
    public float reduce_build_time;
    public float reduce_defense_cost;
    public float reduce_defense_time;
    public float reduce_ship_cost;
    public float reduce_ship_time;
    public float reduce_research_cost;
    public float reduce_research_time;
    public float reduce_crystal_cost;
    public float reduce_gas_cost;
    public float reduce_antimatter_cost;
    public float increase_crystal_resource;
    public float increase_gas_resource;
    public float increase_antimatter_resource;
    public float increase_trade_resource;
    public float increase_debris_resource;
    public float increase_asteroid_resource;
    public float increase_dark_trade_resource;
    public float increase_inspection_gain;
    public float increase_exp_gain;
    public float increase_max_energy;

    public float increase_satellite_refund;


    // event value
    public int event_001;
    public int event_002;
    public int last_produce_packet;



    /// <summary>
    /// Copies the scalar player fields from a reply, but only when the node exists and its ret
    /// value is above 0. Otherwise every field and updater keeps its previous state. Most fields
    /// are overwritten on every accepted reply. The notify flags, daily points and adjutant
    /// level-up lists are written only under the conditions checked below.
    /// </summary>
    public void UpdateUserInfo(JSONNode userdata)
    {
        if (userdata != null && userdata["ret"].AsInt > 0)
        {
            userlevel = userdata["userlevel"].AsInt;
            userexp = userdata["userexp"].AsInt;
            userexpmax = userdata["userexpmax"].AsInt;
            userenergy = userdata["userenergy"].AsInt;
            userenergymax = userdata["userenergymax"].AsInt;
            // Converted once here, so the energy updater and every reader of this field see
            // client-clock time.
            userenergy_nextup_time = GameManager.Instance.ServerTimeToClientTime(userdata["userenergy_nextup_time"].AsInt);

            building_queue_max = userdata["building_queue_max"].AsInt;
            building_queue_use = userdata["building_queue_use"].AsInt;
            research_queue_max = userdata["research_queue_max"].AsInt;
            research_queue_use = userdata["research_queue_use"].AsInt;
            produce_queue_max = userdata["produce_queue_max"].AsInt;
            produce_queue_use = userdata["produce_queue_use"].AsInt;
            produce_queue_max_reserve = userdata["produce_queue_max_reserve"].AsInt;

            // The server sends amounts as doubles, and the int cast truncates toward zero, so
            // 1250.9 is stored as 1250. UpdateDefenseInfo rounds instead.
            crystal = (int)userdata["crystal"].AsDouble;
            crystal_inc_hour = userdata["crystal_inc_hour"].AsInt;
            crystal_last_update = GameManager.Instance.ServerTimeToClientTime(userdata["crystal_last_update"].AsInt);
            crystal_max = userdata["crystal_max"].AsInt;
            gas = (int)userdata["gas"].AsDouble;
            gas_inc_hour = userdata["gas_inc_hour"].AsInt;
            gas_last_update = GameManager.Instance.ServerTimeToClientTime(userdata["gas_last_update"].AsInt);
            gas_max = userdata["gas_max"].AsInt;
            antimatter = (int)userdata["antimatter"].AsDouble;
            antimatter_inc_hour = userdata["antimatter_inc_hour"].AsInt;
            antimatter_last_update = GameManager.Instance.ServerTimeToClientTime(userdata["antimatter_last_update"].AsInt);
            antimatter_max = userdata["antimatter_max"].AsInt;
            starcredit_changed = userdata["starcredit_changed"].AsInt;

            // A value of 1 makes the client ask the login server for the star credit balance, with
            // GameManager.Instance passed as the first argument. The flag is then cleared in the
            // stored copy.
            if (starcredit_changed == 1)
            {
                NetworkManager.Instance.SendPacketToLoginServer(GameManager.Instance, "get_starcredit", null, true);
                starcredit_changed = 0;
            }

            main_adjutant_id = userdata["main_adjutant_id"].AsInt;

            defense_fleet_count_max = userdata["defense_fleet_count_max"].AsInt;
            defense_fleet_population_max = userdata["defense_fleet_population_max"].AsInt;
            defense_population_max = userdata["defense_population_max"].AsInt;
            defense_population_use = userdata["defense_population_use"].AsInt;
            starport_population_max = userdata["starport_population_max"].AsInt;
            starport_population_max_add = userdata["starport_population_max_add"].AsInt;
            starport_population_use = userdata["starport_population_use"].AsInt;
            support_population_max = userdata["support_population_max"].AsInt;
            mission_queue_max = userdata["mission_queue_max"].AsInt;
            mission_queue_use = userdata["mission_queue_use"].AsInt;
            planet_construct_use = userdata["planet_construct_use"].AsInt;
            formation_slot_population_max = userdata["formation_slot_population_max"].AsInt;
            storage_population_max = userdata["storage_population_max"].AsInt;
            storage_population_max_add = userdata["storage_population_max_add"].AsInt;

            unread_attack_report_count = userdata["unread_attack_report_count"].AsInt;
            unread_defense_report_count = userdata["unread_defense_report_count"].AsInt;
            unread_message_count = userdata["unread_message_count"].AsInt;
            unread_quest_count = userdata["unread_quest_count"].AsInt;
            unread_mission_report_count = userdata["unread_mission_report_count"].AsInt;
            defense_power = userdata["defense_power"].AsInt;
            ranking_point = userdata["ranking_point"].AsInt;
            rank = userdata["rank"].AsInt;
            max_skillcard_count = userdata["max_skillcard_count"].AsInt;
            current_skillcard_count = userdata["current_skillcard_count"].AsInt;
            emergency_time = GameManager.Instance.ServerTimeToClientTime(userdata["emergency_time"].AsInt);

            reduce_build_cost_by_research = userdata["reduce_build_cost_by_research"].AsFloat;
            reduce_defense_cost_by_research = userdata["reduce_defense_cost_by_research"].AsFloat;
            reduce_research_cost_by_research = userdata["reduce_research_cost_by_research"].AsFloat;
            reduce_ship_cost_by_research = userdata["reduce_ship_cost_by_research"].AsFloat;
            reduce_ship_upgrade_cost_by_research = userdata["reduce_ship_upgrade_cost_by_research"].AsFloat;
            reduce_build_cost = userdata["reduce_build_cost"].AsFloat;
            reduce_build_time = userdata["reduce_build_time"].AsFloat;
            reduce_defense_cost = userdata["reduce_defense_cost"].AsFloat;
            reduce_defense_time = userdata["reduce_defense_time"].AsFloat;
            reduce_ship_cost = userdata["reduce_ship_cost"].AsFloat;
            reduce_ship_time = userdata["reduce_ship_time"].AsFloat;
            reduce_research_cost = userdata["reduce_research_cost"].AsFloat;
            reduce_research_time = userdata["reduce_research_time"].AsFloat;
            reduce_crystal_cost = userdata["reduce_crystal_cost"].AsFloat;
            reduce_gas_cost = userdata["reduce_gas_cost"].AsFloat;
            reduce_antimatter_cost = userdata["reduce_antimatter_cost"].AsFloat;
            increase_crystal_resource = userdata["increase_crystal_resource"].AsFloat;
            increase_gas_resource = userdata["increase_gas_resource"].AsFloat;
            increase_antimatter_resource = userdata["increase_antimatter_resource"].AsFloat;
            increase_trade_resource = userdata["increase_trade_resource"].AsFloat;
            increase_debris_resource = userdata["increase_debris_resource"].AsFloat;
            increase_asteroid_resource = userdata["increase_asteroid_resource"].AsFloat;
            increase_dark_trade_resource = userdata["increase_dark_trade_resource"].AsFloat;
            increase_inspection_gain = userdata["increase_inspection_gain"].AsFloat;
            increase_exp_gain = userdata["increase_exp_gain"].AsFloat;
            increase_max_energy = userdata["increase_max_energy"].AsFloat;
            increase_satellite_refund = userdata["increase_satellite_refund"].AsFloat;

            // Any nonzero value is taken, negative ones included. A 0 leaves the earlier value in
            // place.
            if (userdata["leagueup_notify_required"].AsInt != 0)
            {
                leagueup_notify_required = userdata["leagueup_notify_required"].AsInt;
            }
            // Only positive values are taken, so a later reply carrying 0 does not wipe a pending
            // level-up value.
            if (userdata["levelup_notify_required"].AsInt > 0)
            {
                levelup_notify_required = userdata["levelup_notify_required"].AsInt;
            }
            // The value arrives as a brace-wrapped, comma-separated string such as {4,9}. When it
            // is the literal text null, both lists keep their previous contents.
            if (userdata["levelup_adjutant_ids"].Value != "null")
            {
                levelup_adjutant_ids.Clear();
                levelup_adjutant_levels.Clear();

                // Trimming the braces and splitting on commas turns {4,9} into 4 and 9. The levels
                // string is split the same way and read at the same index, so it must have at
                // least as many entries as the ids string, and every entry must parse as an int.
                string[] tempIds = userdata["levelup_adjutant_ids"].Value.TrimStart('{').TrimEnd('}').Split(',');
                string[] tempLevels = userdata["levelup_adjutant_levels"].Value.TrimStart('{').TrimEnd('}').Split(',');

                for (int i = 0; i < tempIds.Length; ++i)
                {
                    levelup_adjutant_ids.Add(int.Parse(tempIds[i]));
                    levelup_adjutant_levels.Add(int.Parse(tempLevels[i]));
                }
            }

            // The type is read only together with a positive point value, so a reply holding 0
            // leaves both fields at their last values.
            if (userdata["daily_point_now"].AsInt > 0)
            {
                daily_point_now = userdata["daily_point_now"].AsInt;
                daily_point_type = userdata["daily_point_type"].AsInt;
            }
            // Unlike the point value, the remaining count is overwritten every time, zero
            // included.
            daily_starcredit_remain = userdata["daily_starcredit_remain"].AsInt;
            // A server time of 0 or less is stored as 0 instead of being converted, so 0 keeps
            // meaning no time set. The shield and unlimited-energy times below use the same
            // pattern.
            if (userdata["daily_starcredit_gettime"].AsInt > 0)

                daily_starcredit_gettime = GameManager.Instance.ServerTimeToClientTime(userdata["daily_starcredit_gettime"].AsInt);

            else
                daily_starcredit_gettime = 0;

            if (userdata["shield_cannot_buytime"].AsInt > 0)
                shield_cannot_buytime = GameManager.Instance.ServerTimeToClientTime(userdata["shield_cannot_buytime"].AsInt);
            else
                shield_cannot_buytime = 0;

            if (userdata["energy_unlimited_time"].AsInt > 0)
                energy_unlimited_time = GameManager.Instance.ServerTimeToClientTime(userdata["energy_unlimited_time"].AsInt);
            else
                energy_unlimited_time = 0;


            // The gathered and stolen briefing figures are overwritten on every accepted reply,
            // zeros included.
            briefing_gather_crystal = userdata["briefing_gather_crystal"].AsInt;
            briefing_gather_gas = userdata["briefing_gather_gas"].AsInt;
            briefing_gather_antimatter = userdata["briefing_gather_antimatter"].AsInt;
            briefing_stolen_crystal = userdata["briefing_stolen_crystal"].AsInt;
            briefing_stolen_gas = userdata["briefing_stolen_gas"].AsInt;
            briefing_stolen_antimatter = userdata["briefing_stolen_antimatter"].AsInt;


            //  event value
            event_001 = userdata["event_001"].AsInt;
            event_002 = userdata["event_002"].AsInt;
            

            // The updaters are seeded last so that they receive the values written above. The
            // energy updater gets the fixed value 300 in the slot where the resource updaters get
            // their hourly increase.
            energy_updater.Init(userenergy, userenergymax, userenergy_nextup_time, 300);
            crystal_updater.Init(crystal, crystal_max, crystal_last_update, crystal_inc_hour);
            gas_updater.Init(gas, gas_max, gas_last_update, gas_inc_hour);
            antimatter_updater.Init(antimatter, antimatter_max, antimatter_last_update, antimatter_inc_hour);
        }
    }

    /// <summary>
    /// Reseeds the four updaters from the stored fields without a server reply, passing the same
    /// arguments as the end of UpdateUserInfo. It serves callers that have changed those fields
    /// directly and need the timers to follow.
    /// </summary>
    public void RefreshResource()
    {
        energy_updater.Init(userenergy, userenergymax, userenergy_nextup_time, 300);
        crystal_updater.Init(crystal, crystal_max, crystal_last_update, crystal_inc_hour);
        gas_updater.Init(gas, gas_max, gas_last_update, gas_inc_hour);
        antimatter_updater.Init(antimatter, antimatter_max, antimatter_last_update, antimatter_inc_hour);
    }

    /// <summary>
    /// Rebuilds buildingData from three parallel lists in the reply, gated on ret above 0 like
    /// UpdateUserInfo. It then builds, for each building, the text of prerequisite buildings still
    /// below their needed level. Two passes are needed: the second pass looks up other buildings'
    /// levels in buildingData, so every building has to be added before any requirement is checked.
    /// </summary>
    public void UpdateBuildingInfo(JSONNode buildingdata)
    {
        if (buildingdata != null && buildingdata["ret"].AsInt > 0)
        {
            // Cleared first, so a building missing from this reply also disappears from the
            // dictionary.
            buildingData.Clear();
            // Entry i of each list describes one building, so the level list and the upgrade-time
            // list must be at least as long as the id list.
            List<int> buildingIdList = GameUtils.GetPacketIntList(buildingdata["building_ids"].Value);
            List<int> buildingLevelList = GameUtils.GetPacketIntList(buildingdata["building_levels"].Value);
            List<int> buildingUpdateTimeList = GameUtils.GetPacketIntList(buildingdata["building_upgrade_time"].Value);

            for (int i = 0; i < buildingIdList.Count; ++i)
            {
                GameManager.Instance.Log("Building data : id=" + buildingIdList[i] + ", level=" + buildingLevelList[i] + ", upgrade=" + buildingUpdateTimeList[i]);

                UserBuildingData userBuildingData = new UserBuildingData();
                userBuildingData.buildingId = buildingIdList[i];
                userBuildingData.level = buildingLevelList[i];
                userBuildingData.requiredBuildings = new List<string>();
                // An upgrade time of 0 or less is kept as 0 rather than converted, so 0 still
                // means no time set.
                if (buildingUpdateTimeList[i] > 0)
                {
                    userBuildingData.upgradeTime = GameManager.Instance.ServerTimeToClientTime(buildingUpdateTimeList[i]);                    
                }
                else
                {
                    userBuildingData.upgradeTime = 0;                    
                }
                                    
                // Dictionary.Add throws on a repeated building id, which stops the rebuild partway
                // through.
                buildingData.Add(buildingIdList[i], userBuildingData);
            }

            // Required Building Setting
            for (int i = 0; i < buildingIdList.Count; ++i)
            {
                // Second pass: every building from the reply is now present in buildingData, so
                // other buildings' levels can be compared.
                int m_nowID = buildingIdList[i];
                int m_nowLevel = buildingLevelList[i];
                // Reads the level entry in GameManager.Instance.buildingInfos at the index equal
                // to the building's current level. A building whose level has reached the entry
                // count gets no requirement text: with 10 entries, a building at level 10 is
                // skipped.
                if( m_nowLevel < GameManager.Instance.buildingInfos[m_nowID].buildingLevels.Count )
                    {
                    // Each level entry holds up to three id and level pairs for required
                    // buildings.
                    int m_requiredID1 = GameManager.Instance.buildingInfos[m_nowID].buildingLevels[m_nowLevel].requiredbuildingno1;
                    int m_requiredID2 = GameManager.Instance.buildingInfos[m_nowID].buildingLevels[m_nowLevel].requiredbuildingno2;
                    int m_requiredID3 = GameManager.Instance.buildingInfos[m_nowID].buildingLevels[m_nowLevel].requiredbuildingno3;
                    int m_requiredLevel1 = GameManager.Instance.buildingInfos[m_nowID].buildingLevels[m_nowLevel].requiredbuildinglevel1;
                    int m_requiredLeve2 = GameManager.Instance.buildingInfos[m_nowID].buildingLevels[m_nowLevel].requiredbuildinglevel2;
                    int m_requiredLevel3 = GameManager.Instance.buildingInfos[m_nowID].buildingLevels[m_nowLevel].requiredbuildinglevel3;
                    // A pair counts only when both its id and its level are positive. The required
                    // building is looked up in buildingData, so it must appear in this reply.
                    // Example: if building 2 is required at level 3 and sits at level 1, the text
                    // Lv.3 followed by building 2's name is added to the current building's list.
                    if(m_requiredID1 > 0 && m_requiredLevel1 > 0)
                    {
                        if( buildingData[m_requiredID1].level < m_requiredLevel1 )
                        {
                            string toAdd = "Lv." + m_requiredLevel1 + " " + GameManager.Instance.buildingInfos[m_requiredID1].buildingName;
                            buildingData[m_nowID].requiredBuildings.Add(toAdd);
                        }
                    }
                    // The second pair is checked the same way and adds its own line, so a building
                    // can end up with zero to three lines.
                    if (m_requiredID2 > 0 && m_requiredLeve2 > 0)
                    {
                        if (buildingData[m_requiredID2].level < m_requiredLeve2)
                        {
                            string toAdd = "Lv." + m_requiredLeve2 + " " + GameManager.Instance.buildingInfos[m_requiredID2].buildingName;
                            buildingData[m_nowID].requiredBuildings.Add(toAdd);
                        }
                    }
                    if (m_requiredID3 > 0 && m_requiredLevel3 > 0)
                    {
                        if (buildingData[m_requiredID3].level < m_requiredLevel3)
                        {
                            string toAdd = "Lv." + m_requiredLevel3 + " " + GameManager.Instance.buildingInfos[m_requiredID3].buildingName;
                            buildingData[m_nowID].requiredBuildings.Add(toAdd);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces researchsData with the entries of a JSON array, keyed by research_id. Unlike the
    /// user and building updates, it checks only that the node exists and does not check ret. A
    /// repeated research_id makes Dictionary.Add throw partway, leaving only the entries read
    /// before it.
    /// </summary>
    public void UpdateResearchInfo(JSONNode researchdata)
    {
        if (researchdata != null)
        {
            researchsData.Clear();
            JSONArray researchArray = researchdata.AsArray;
            for (int i = 0; i < researchArray.Count; ++i)
            {
                JSONNode researchNode = researchArray[i];
                UserResearchData researchInfo = new UserResearchData();
                researchInfo.research_id = researchNode["research_id"].AsInt;
                researchInfo.research_level = researchNode["research_level"].AsInt;
                // A completion time of 0 or less is stored as 0. Any other value is converted to
                // the client clock.
                if (researchNode["complete_time"].AsInt > 0)
                    researchInfo.complete_time = GameManager.Instance.ServerTimeToClientTime(researchNode["complete_time"].AsInt);
                else
                    researchInfo.complete_time = 0;
                GameManager.Instance.Log("research_id:" + researchInfo.research_id + ", research_level:" + researchInfo.research_level + ", complete_time:" + researchInfo.complete_time);
                researchsData.Add(researchInfo.research_id, researchInfo);
            }
        }
    }

    /// <summary>
    /// Rebuilds the production queue as a list in reply order from four parallel lists. Each entry
    /// gets its position as queueno, so the third entry gets queueno 2.
    /// </summary>
    public void UpdateProduceInfo(JSONNode producedata)
    {
        if (producedata != null)
        {
            // Entry i of each list belongs to one queue slot, so the count, time and blocked lists
            // must be at least as long as the id list.
            List<int> unitIdList = GameUtils.GetPacketIntList(producedata["unitids"].Value);
            List<int> unitCountList = GameUtils.GetPacketIntList(producedata["unitcounts"].Value);
            List<int> nextProduceTimeList = GameUtils.GetPacketIntList(producedata["next_produce_times"].Value);
            List<int> blockedList = GameUtils.GetPacketIntList(producedata["blockeds"].Value);

            // Cleared before the null check, so a reply whose id list comes back null leaves the
            // queue empty rather than holding the old entries.
            producesData.Clear();
            if (unitIdList != null)
            {
                for (int i = 0; i < unitIdList.Count; ++i)
                {
                    GameManager.Instance.Log("Produce data : unitid(" + unitIdList[i] + "), unitcount(" + unitCountList[i] + ")), next_produce_time(" + nextProduceTimeList[i] + ")");
                    UserProduceData userProduceData = new UserProduceData();
                    userProduceData.queueno = i;
                    userProduceData.unitid = unitIdList[i];
                    userProduceData.unitcount = unitCountList[i];
                    // The blocked value is stored as the raw int the server sent, not turned into
                    // a bool.
                    userProduceData.blocked = blockedList[i];
                    // A time of 0 or less stays 0. Otherwise the next production time is converted
                    // to the client clock.
                    if (nextProduceTimeList[i] > 0)
                        userProduceData.next_produce_time = GameManager.Instance.ServerTimeToClientTime(nextProduceTimeList[i]);
                    else
                        userProduceData.next_produce_time = 0;
                    producesData.Add(userProduceData);
                }
            }
        }
    }

    /// <summary>
    /// Replaces unitsData from a JSON array keyed by unitid. The level, count, specialization id
    /// and all_unit_maxcount are stored exactly as sent. A repeated unitid makes Add throw.
    /// </summary>
    public void UpdateUnitInfo(JSONNode unitdata)
    {
        if (unitdata != null)
        {
            unitsData.Clear();
            JSONArray unitArray = unitdata.AsArray;
            for (int i = 0; i < unitArray.Count; ++i)
            {
                JSONNode unitNode = unitArray[i];
                UserUnitData unitInfo = new UserUnitData();
                unitInfo.unitid = unitNode["unitid"].AsInt;
                unitInfo.free_unit_level = unitNode["free_unit_level"].AsInt;
                unitInfo.free_unit_count = unitNode["free_unit_count"].AsInt;
                unitInfo.free_unit_specialization_id = unitNode["free_unit_specialization_id"].AsInt;
                unitInfo.all_unit_maxcount = unitNode["all_unit_maxcount"].AsInt;

                unitsData.Add(unitInfo.unitid, unitInfo);
            }
        }
    }

    /// <summary>
    /// Replaces unitSpecializationsData from a JSON array. Each entry is keyed by a code that
    /// combines the unit and specialization ids, so one unit can hold several specialization
    /// entries.
    /// </summary>
    public void UpdateUnitSpecializationInfo(JSONNode unitSpecializationData)
    {
        if (unitSpecializationData != null)
        {
            unitSpecializationsData.Clear();
            JSONArray unitSpecializationArray = unitSpecializationData.AsArray;
            for (int i = 0; i < unitSpecializationArray.Count; ++i)
            {
                JSONNode unitNode = unitSpecializationArray[i];
                UserUnitSpecializationData unitInfo = new UserUnitSpecializationData();

                // Unit 12 with specialization 3 gives 1203. Two entries collide only when a
                // specialization id is 100 or more: unit 12 with specialization 100 and unit 13
                // with specialization 0 both give 1300, and Add then throws.
                unitInfo.code = unitNode["unitid"].AsInt * 100 + unitNode["specialization_id"].AsInt;
                unitInfo.unitid = unitNode["unitid"].AsInt;
                unitInfo.specialization_id = unitNode["specialization_id"].AsInt;
                unitInfo.specialization_unitlevel = unitNode["specialization_unitlevel"].AsInt;

                unitSpecializationsData.Add(unitInfo.code, unitInfo);
            }
        }
    }

    /// <summary>
    /// Replaces defensesData from a JSON array keyed by unitno. Each entry keeps its own position,
    /// patrol point, level, count and resource amounts.
    /// </summary>
    public void UpdateDefenseInfo(JSONNode defensedata)
    {
        if (defensedata != null)
        {
            defensesData.Clear();
            JSONArray defenseArray = defensedata.AsArray;
            for (int i = 0; i < defenseArray.Count; ++i)
            {
                JSONNode defenseNode = defenseArray[i];
                UserDefenseData defenseInfo = new UserDefenseData();

                defenseInfo.unitno = defenseNode["unitno"].AsInt;
                defenseInfo.unitid = defenseNode["unitid"].AsInt;
                defenseInfo.unitlevel = defenseNode["unitlevel"].AsInt;
                defenseInfo.unitcount = defenseNode["unitcount"].AsInt;
                defenseInfo.x = defenseNode["x"].AsInt;
                defenseInfo.y = defenseNode["y"].AsInt;
                defenseInfo.patrol_x = defenseNode["patrol_x"].AsInt;
                defenseInfo.patrol_y = defenseNode["patrol_y"].AsInt;
                // Rounded to the nearest integer, unlike the truncating cast in UpdateUserInfo:
                // 12.7 becomes 13 here but would become 12 there.
                defenseInfo.crystal = Mathf.RoundToInt((float)defenseNode["crystal"].AsDouble);
                defenseInfo.gas = Mathf.RoundToInt((float)defenseNode["gas"].AsDouble);
                defenseInfo.antimatter = Mathf.RoundToInt((float)defenseNode["antimatter"].AsDouble);
                // Any positive value counts as destroyed. Zero and negative values count as not
                // destroyed.
                defenseInfo.destroyed = defenseNode["destroyed"].AsInt > 0 ? true : false;

                // An upgrade completion time of 0 or less is kept as 0. Any other value is
                // converted.
                if (defenseNode["upgrade_complete_time"].AsInt > 0)
                    defenseInfo.upgrade_complete_time = GameManager.Instance.ServerTimeToClientTime(defenseNode["upgrade_complete_time"].AsInt);                    
                else
                    defenseInfo.upgrade_complete_time = 0;

                defensesData.Add(defenseInfo.unitno, defenseInfo);
            }
        }
    }

    /// <summary>
    /// Replaces formationsData from a JSON array keyed by formationid.
    /// </summary>
    public void UpdateFormationInfo(JSONNode formationdata)
    {
        if (formationdata != null)
        {
            formationsData.Clear();
            JSONArray formationArray = formationdata.AsArray;
            for (int i = 0; i < formationArray.Count; ++i)
            {
                JSONNode formationNode = formationArray[i];
                UserFormationData formationInfo = new UserFormationData();
                formationInfo.formationid = formationNode["formationid"].AsInt;
                // Only the exact value 1 counts as usable, so 2 or -1 are stored as false.
                formationInfo.usable = formationNode["usable"].AsInt == 1 ? true : false;

                GameManager.Instance.Log("formationid:" + formationInfo.formationid + ", usable:" + formationInfo.usable);

                formationsData.Add(formationInfo.formationid, formationInfo);
            }
        }
    }

    /// <summary>
    /// Replaces consumableskillsData from a JSON array keyed by skill_id, storing each skill's
    /// level and purchase count.
    /// </summary>
    public void UpdateConsumableSkillInfo(JSONNode consumableskilldata)
    {
        if (consumableskilldata != null)
        {
            consumableskillsData.Clear();
            JSONArray skillArray = consumableskilldata.AsArray;
            for (int i = 0; i < skillArray.Count; ++i)
            {
                JSONNode skillNode = skillArray[i];
                UserConsumableSkillData skillInfo = new UserConsumableSkillData();
                skillInfo.skill_id = skillNode["skill_id"].AsInt;
                skillInfo.skill_level = skillNode["skill_level"].AsInt;
                skillInfo.purchase_count = skillNode["purchase_count"].AsInt;

                GameManager.Instance.Log("skill_id:" + skillInfo.skill_id + ", skill_level:" + skillInfo.skill_level + ", purchase_count:" + skillInfo.purchase_count);

                consumableskillsData.Add(skillInfo.skill_id, skillInfo);
            }
        }
    }

    /// <summary>
    /// Replaces adjutantsData from a JSON array keyed by adjutantid. Each entry holds level,
    /// experience, an action state with its end time, and three numbered card slots.
    /// </summary>
    public void UpdateAdjutantInfo(JSONNode adjutantdata)
    {
        if (adjutantdata != null)
        {
            adjutantsData.Clear();
            JSONArray adjutantArray = adjutantdata.AsArray;
            for (int i = 0; i < adjutantArray.Count; ++i)
            {
                JSONNode adjutantNode = adjutantArray[i];
                UserAdjutantData adjutantInfo = new UserAdjutantData();
                adjutantInfo.adjutantid = adjutantNode["adjutantid"].AsInt;
                adjutantInfo.levelno = adjutantNode["levelno"].AsInt;
                adjutantInfo.exp = adjutantNode["exp"].AsInt;
                adjutantInfo.expmax = adjutantNode["expmax"].AsInt;
                // An action completion time of 0 or less is stored as 0. Any other value is
                // converted to the client clock.
                if (adjutantNode["action_complete_time"].AsInt > 0)
                {
                    adjutantInfo.action_complete_time = GameManager.Instance.ServerTimeToClientTime(adjutantNode["action_complete_time"].AsInt);
                }
                else
                    adjutantInfo.action_complete_time = 0;
                adjutantInfo.action_state = adjutantNode["action_state"].AsInt;
                // Slots 1 to 3 each carry three values read under matching key suffixes: a card
                // number, a card id and a card class.
                adjutantInfo.additional_skillcardno1 = adjutantNode["additional_skillcardno1"].AsInt;
                adjutantInfo.additional_skillcardno2 = adjutantNode["additional_skillcardno2"].AsInt;
                adjutantInfo.additional_skillcardno3 = adjutantNode["additional_skillcardno3"].AsInt;
                adjutantInfo.additional_skillcardid1 = adjutantNode["additional_skillcardid1"].AsInt;
                adjutantInfo.additional_skillcardid2 = adjutantNode["additional_skillcardid2"].AsInt;
                adjutantInfo.additional_skillcardid3 = adjutantNode["additional_skillcardid3"].AsInt;
                adjutantInfo.additional_skillcardclass1 = adjutantNode["additional_skillcardclass1"].AsInt;
                adjutantInfo.additional_skillcardclass2 = adjutantNode["additional_skillcardclass2"].AsInt;
                adjutantInfo.additional_skillcardclass3 = adjutantNode["additional_skillcardclass3"].AsInt;

                adjutantsData.Add(adjutantInfo.adjutantid, adjutantInfo);
            }
        }
    }

    /// <summary>
    /// Replaces adjutantSkillcardsData from a JSON array keyed by skillcardno. Two cards with the
    /// same skillcardid but different numbers are therefore separate entries.
    /// </summary>
    public void UpdateAdjutantSkillcardInfo(JSONNode adjutantskillcarddata)
    {
        if (adjutantskillcarddata != null)
        {
            adjutantSkillcardsData.Clear();
            JSONArray adjutantskillcardArray = adjutantskillcarddata.AsArray;
            for (int i = 0; i < adjutantskillcardArray.Count; ++i)
            {
                JSONNode adjutantskillcardNode = adjutantskillcardArray[i];
                UserAdjutantSkillcardData adjutantskillcardInfo = new UserAdjutantSkillcardData();
                adjutantskillcardInfo.skillcardno = adjutantskillcardNode["skillcardno"].AsInt;
                adjutantskillcardInfo.skillcardid = adjutantskillcardNode["skillcardid"].AsInt;
                adjutantskillcardInfo.skillcardclass = adjutantskillcardNode["skillcardclass"].AsInt;

                // A registration time of 0 or less is stored as 0. Any other value is converted.
                if (adjutantskillcardNode["regtime"].AsInt > 0)
                {
                    adjutantskillcardInfo.regtime = GameManager.Instance.ServerTimeToClientTime(adjutantskillcardNode["regtime"].AsInt);
                }
                else
                    adjutantskillcardInfo.regtime = 0;
                // The adjutant id and slot number are stored as sent, with no check against
                // adjutantsData.
                adjutantskillcardInfo.equipped_adjutantid = adjutantskillcardNode["equipped_adjutantid"].AsInt;
                adjutantskillcardInfo.equipped_adjutantslot = adjutantskillcardNode["equipped_adjutantslot"].AsInt;

                GameManager.Instance.Log("skillcardno:" + adjutantskillcardInfo.skillcardno + ", skillcardid:" + adjutantskillcardInfo.skillcardid
                    + ", skillcardclass:" + adjutantskillcardInfo.skillcardclass + ", regtime:" + adjutantskillcardInfo.regtime
                    + ", equipped_adjutantid:" + adjutantskillcardInfo.equipped_adjutantid + ", equipped_adjutantslot:" + adjutantskillcardInfo.equipped_adjutantslot);

                adjutantSkillcardsData.Add(adjutantskillcardInfo.skillcardno, adjutantskillcardInfo);
            }
        }
    }

    /// <summary>
    /// Replaces questsData from a JSON array, keeping reply order. Because it is a list, repeated
    /// questno values are all kept, and finding a quest means scanning the list.
    /// </summary>
    public void UpdateQuestInfo(JSONNode questdata)
    {        
        if (questdata != null)
        {
            questsData.Clear();
            JSONArray questArray = questdata.AsArray;

            for (int i = 0; i < questArray.Count; ++i)
            {
                JSONNode questNode = questArray[i];
                UserQuestData questInfo = new UserQuestData();
                // The condition, completion, reward and daily values are all stored as raw ints.
                questInfo.questno = questNode["questno"].AsInt;
                questInfo.condition_value = questNode["condition_value"].AsInt;
                questInfo.condition_completed = questNode["condition_completed"].AsInt;
                questInfo.rewarded = questNode["rewarded"].AsInt;
                questInfo.daily = questNode["daily"].AsInt;

                GameManager.Instance.Log("questno:" + questInfo.questno 
                    + ", condition_value:" + questInfo.condition_value 
                    + ", condition_completed:" + questInfo.condition_completed 
                    + ", rewarded:" + questInfo.rewarded 
                    + ", daily:" + questInfo.daily);

                questsData.Add(questInfo);
            }
        }
    }

    /// <summary>
    /// Replaces exploresData from a JSON array keyed by exploreid, storing the cleared stage id for
    /// each entry. A repeated exploreid makes Add throw.
    /// </summary>
    public void UpdateExploreInfo(JSONNode exploredata)
    {
        if (exploredata != null)
        {
            exploresData.Clear();
            JSONArray exploreArray = exploredata.AsArray;
            for (int i = 0; i < exploreArray.Count; ++i)
            {
                JSONNode exploreNode = exploreArray[i];
                UserExploreData exploreInfo = new UserExploreData();
                exploreInfo.exploreid = exploreNode["exploreid"].AsInt;
                exploreInfo.cleared_stageid = exploreNode["cleared_stageid"].AsInt;
                GameManager.Instance.Log("exploreid:" + exploreInfo.exploreid + ", cleared_stageid:" + exploreInfo.cleared_stageid);
                exploresData.Add(exploreInfo.exploreid, exploreInfo);
            }
        }
    }

    /// <summary>
    /// Replaces empireExploresData from a JSON array keyed by explorestageid. Each entry stores its
    /// battle id with the is_cleared and is_playing values.
    /// </summary>
    public void UpdateEmpireExploreInfo(JSONNode empireexploredata)
    {
        if (empireexploredata != null)
        {
            empireExploresData.Clear();
            JSONArray empireExploreArray = empireexploredata.AsArray;
            for (int i = 0; i < empireExploreArray.Count; ++i)
            {
                JSONNode empireExploreNode = empireExploreArray[i];
                UserEmpireExploreData empireExploreInfo = new UserEmpireExploreData();
                empireExploreInfo.explorestageid = empireExploreNode["explorestageid"].AsInt;
                empireExploreInfo.battleid = empireExploreNode["battleid"].AsInt;
                // is_cleared and is_playing stay raw ints, whereas UpdateDefenseInfo and
                // UpdateFormationInfo turn their flags into bools.
                empireExploreInfo.is_cleared = empireExploreNode["is_cleared"].AsInt;
                empireExploreInfo.is_playing = empireExploreNode["is_playing"].AsInt;
                GameManager.Instance.Log("explorestageid:" + empireExploreInfo.explorestageid 
                    + ", battleid:" + empireExploreInfo.battleid 
                    + ", is_cleared:" + empireExploreInfo.is_cleared 
                    + ", is_playing:" + empireExploreInfo.is_playing);
                // A repeated explorestageid makes Add throw, leaving only the stages read before
                // it.
                empireExploresData.Add(empireExploreInfo.explorestageid, empireExploreInfo);
            }
        }
    }
}
