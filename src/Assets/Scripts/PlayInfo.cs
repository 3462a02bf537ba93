/*
 * Holds the shared state of one battle on a class derived from GenericSingleton: mode flags,
 * attacker and defender profiles, unit lists, adjutant skill modifiers and sync timing.
 * SetupMultiplayInfo is the only method. It reads a server JSON setup node and copies the scalar
 * fields, and it parses packed list strings through GameUtils. It also compares galaxy and solar
 * system ids with UserInfo to decide whether the local player controls the attack or is the
 * defender. Passive adjutant effects arrive as parallel type and value lists and are flattened
 * into one field per effect type, after all those fields are zeroed. replay_mode must be set
 * before the call, and fields the setup data does not cover, such as the tutorial flags and
 * last_zoom, keep their previous values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using SimpleJSON;

/// <summary>
/// One battle's worth of state. SetupMultiplayInfo overwrites most fields on each call, but the
/// flags it never writes keep their values from one call to the next.
/// </summary>
public class PlayInfo : GenericSingleton<PlayInfo> {
	
	/// <summary>
	/// Set to true by SetupMultiplayInfo before any data is parsed, so it is already true if a
	/// later step throws; nothing in this class sets it back to false.
	/// </summary>
	public bool				setup_ok;
	
    /// <summary>
    /// SetupMultiplayInfo does not write this flag, iam_attacking_now, the tutorial and resume
    /// flags or shield_refresh_need, so all of them keep their values through setup.
    /// </summary>
    public bool 			explore_mission;
	/// <summary>
	/// SetupMultiplayInfo reads this flag but never writes it, so it must be set before that call.
	/// When it is true, the local player never gets control, forceshow is cleared and server_timeid
	/// starts at 0 instead of at the server's timeid.
	/// </summary>
	public bool				replay_mode = false;
	/// <summary>
	/// SetupMultiplayInfo can only clear this flag, which happens when the local player has control
	/// or replay_mode is on; in a live battle the local player does not control, a value set
	/// beforehand survives setup.
	/// </summary>
	public bool				forceshow = false;// 내가 공경할 때에도 강제로 배틀을 보여주고 싶을 때
	public bool				iam_attacking_now;	// 내가 지금 공격 중인 배틀을 보는 중이다.
	
	public bool				is_excersice;		// excersice mode
	public bool				is_revenge;			// revenge mode

	public bool				is_tutorial_first_attack;
	public bool				is_tutorial_replay;
	public bool				is_resumed;
	
	public bool				shield_refresh_need;
	
    // for AI1 player  
	public int				ai_difficulty;
	public int				ai_accumed_point;
	
	// for Real Multi player
    public long				warsimno; // form server
	/// <summary>
	/// Stored after GameManager.ServerTimeToClientTime converts the server's regtime, so it holds
	/// the converted value, not the raw one from the setup data.
	/// </summary>
	public int				regtime;
	
	public int 				explorestageid;

	public int				battleid;	// local battle number
	
	/// <summary>
	/// SetupMultiplayInfo overwrites every attacker profile field from attacker-prefixed keys;
	/// these string defaults only matter before the first setup.
	/// </summary>
	public string			attacker_nickname = string.Empty;
	public string			attacker_galaxy_id = string.Empty;
	public string			attacker_solarsystem_id = string.Empty;
	/// <summary>
	/// Always set to 0 by setup, and no setup key is read for it; defender_empireemblem is handled
	/// the same way.
	/// </summary>
	public int				attacker_empireemblem;
	/// <summary>
	/// Filled from the attackerempireno key, the same way defender_empirename is filled from
	/// defenderempireno.
	/// </summary>
	public string			attacker_empirename = string.Empty;
	public int				attacker_ranking;
	public int				attacker_rankingwin;
	public int				attacker_rankinglose;
	public int				attacker_rank;
	public int				attacker_level;
	public int				attacker_energy;
	public int				attacker_energymax;
	public int				attacker_crystal;
	public int				attacker_crystalmax;
	public int				attacker_gas;
	public int				attacker_gasmax;
	public int				attacker_antimatter;
	public int				attacker_antimattermax;

	// Adjutant skill
	public List<int> 		attacker_adjutant_active_skillcard_ids = new List<int>();
	/// <summary>
	/// Active skill card ids, classes and effects are three separate packed lists that stay as
	/// lists; only the passive lists below are flattened into single-value fields.
	/// </summary>
	public List<int>		attacker_adjutant_active_skillcard_classes = new List<int>();
	public List<float>		attacker_adjutant_active_skillcard_effects = new List<float>();
	/// <summary>
	/// Passive effect types and values are parallel by index: entry i of the values list belongs to
	/// entry i of the types list. The values list must be at least as long as the types list, or
	/// the setup loop throws when it indexes the values list.
	/// </summary>
	public List<int>		attacker_adjutant_passive_skill_effect_types = new List<int>();
	public List<float>		attacker_adjutant_passive_skill_effect_values = new List<float>();

	/// <summary>
	/// Copied from attackeradjutant_level; this class does not use it to scale any effect value.
	/// </summary>
	public int				attacker_adjutant_level;
	/// <summary>
	/// Unit ids, specialization ids, levels and counts are parsed as four separate packed lists, so
	/// whether their lengths match depends on the setup data, not on this code.
	/// </summary>
	public List<int>		attacker_unit_ids = new List<int>();
	public List<int>		attacker_unit_specialization_ids = new List<int>();
	public List<int>		attacker_unit_levels = new List<int>();
	public List<int>		attacker_unit_counts = new List<int>();
		
	/// <summary>
	/// Defender profile, overwritten by setup from defender-prefixed keys; unlike the attacker
	/// profile it has power but no energy, win or lose fields.
	/// </summary>
	public string			defender_nickname = string.Empty;
	public string			defender_galaxy_id = string.Empty;
	public string			defender_solarsystem_id = string.Empty;
	public int				defender_empireemblem;
	public string			defender_empirename = string.Empty;
	public int				defender_ranking;
	public int				defender_rank;
	public int				defender_power;
	public int				defender_level;

	public int				defender_crystal;
	public int				defender_crystalmax;
	public int				defender_gas;
	public int				defender_gasmax;
	public int				defender_antimatter;
	public int				defender_antimattermax;

	// Adjutant skill
	public List<int>		defender_adjutant_skill_effect_types = new List<int>();
	/// <summary>
	/// Defender adjutant effects use the same parallel type and value layout as the attacker's
	/// passive lists, and the second setup loop flattens them into the adjutant_skill_defender_
	/// fields.
	/// </summary>
	public List<float>		defender_adjutant_skill_effect_values = new List<float>();

	// Database contained data
	public List<int> 		defender_unit_nos = new List<int>();
	/// <summary>
	/// Per-unit defender data, with each attribute in its own packed list read separately from the
	/// setup data; index alignment across the lists is not checked here.
	/// </summary>
	public List<int> 		defender_unit_ids = new List<int>();
	public List<int>		defender_unit_specialization_ids = new List<int>();
	public List<int>		defender_unit_levels = new List<int>();
	public List<int>		defender_unit_counts = new List<int>();
	public List<int>		defender_unit_xs = new List<int>();
	public List<int>		defender_unit_ys = new List<int>();
	public List<int>		defender_unit_crystals = new List<int>();
	public List<int>		defender_unit_gass = new List<int>();
	public List<int>		defender_unit_antimatters = new List<int>();

	/// <summary>
	/// Set to the number of entries in defender_unit_nos, so it counts list entries, not units: two
	/// entries with counts 5 and 3 give 2, not 8.
	/// </summary>
	public int				defense_unit_count;
	
	/// <summary>
	/// Plain copies of the bonus_ keys; nothing in this class adds them to the defender's resource
	/// fields.
	/// </summary>
	public int				bonus_crystal;
	public int				bonus_gas;
	public int				bonus_antimatter;	// bonus resoruces when ai maded is attacked
	
	// 배틀 시뮬레이션 초기화 플래그들
    public bool				battle_started;
	public bool				battle_ended = false;
	public bool				battle_paused = false;
	/// <summary>
	/// Adjutant and formation ids for the battle, copied as ints from the matching battle_ keys.
	/// </summary>
	public int				battle_adjutant_id;
	public int				battle_formationid;
	
	/// <summary>
	/// Consumable skill id, level and count, plus the start coordinates of two subformations, all
	/// copied unchanged from battle_ keys with no range checks.
	/// </summary>
	public int				battle_consumable_skill_id;
	public int				battle_consumable_skill_level;
	public int				battle_consumable_skill_count;
	public int 				battle_subformation1_start_posx;
	public int 				battle_subformation1_start_posy;
	public int 				battle_subformation2_start_posx;
	public int 				battle_subformation2_start_posy;
	
	/// <summary>
	/// Lineup lists of subformation numbers, slot numbers, unit numbers, unit ids and counts, each
	/// parsed from its own packed string; their lengths are not compared.
	/// </summary>
	public List<int>		battle_subformation_nos = new List<int>();
	public List<int>		battle_slot_nos = new List<int>();
	public List<int> 		battle_unit_nos = new List<int>();
	public List<int> 		battle_unit_ids = new List<int>();
	public List<int> 		battle_unit_counts = new List<int>();


	// 배틀 중에 어쨌든 배틀 시작 커맨드는 처리되어야 하는데 말이다. 이건 초기 상태에서 처리되도록 한다.
	public bool				simulation_play;	// a signant for game start
	public float			synctime;
	public float			simtime;
	
	public int				server_timeid;	// 현재 배틀의 동기화 타임 스탬프
	public int				want_to_terminate;
	public bool				first_sync_ok; // 최초 동기화가 되었는가?
	/// <summary>
	/// True only when the attacker's galaxy and solar system ids both equal the ids in UserInfo and
	/// replay_mode is off.
	/// </summary>
	public bool				i_have_control;
	/// <summary>
	/// True only when the local player lacks control and the defender's galaxy and solar system ids
	/// both match UserInfo, so a live attack on your own solar system gives control, not defender
	/// status.
	/// </summary>
	public bool				i_am_defender;
	
	// 어드주턴트 스킬
	public int 				adjutant_skill_defender_reinforce = 0;
	/// <summary>
	/// Each defender effect field holds the raw value of its effect type, or 0 when the defender
	/// sent no such effect, because setup zeroes all of them before filling.
	/// </summary>
	public float 			adjutant_skill_defender_satellite_hp_inc = 0;
	public float 			adjutant_skill_defender_ship_hp_inc = 0;
	public float 			adjutant_skill_defender_enemy_nuclear_damage_dec = 0;
	public float 			adjutant_skill_defender_enemy_antimatter_damage_dec = 0;
	public float 			adjutant_skill_defender_enemy_hacking_time_dec = 0;
	public float 			adjutant_skill_defender_enemy_emp_time_dec = 0;

	/// <summary>
	/// One field per attacker passive effect type handled by the first setup loop. Each holds the
	/// raw value sent for that type, or 0 if the type is absent, and this class does no percent
	/// conversion.
	/// </summary>
	public float 			adjutant_skill_attacker_ship_small_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship_medium_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship_big_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship101_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship102_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship103_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship104_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship105_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship106_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship107_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship108_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship109_attack_inc = 0;
	public float 			adjutant_skill_attacker_ship110_attack_inc = 0;
	public float 			adjutant_skill_attacker_absorb_cannon = 0;
	public float 			adjutant_skill_attacker_absorb_missile = 0;
	public float 			adjutant_skill_attacker_absorb_laser = 0;

	/// <summary>
	/// The skill-up fields work the same way: each gets the value of its matching SKILL_..._UP
	/// effect type, or 0.
	/// </summary>
	public float 			adjutant_skill_attacker_skill_10121_up = 0;
	public float 			adjutant_skill_attacker_skill_10211_up = 0;
	public float 			adjutant_skill_attacker_skill_10221_up = 0;
	public float 			adjutant_skill_attacker_skill_10231_up = 0;
	public float 			adjutant_skill_attacker_skill_10232_up = 0;
	public float 			adjutant_skill_attacker_skill_10311_up = 0;
	public float 			adjutant_skill_attacker_skill_10321_up = 0;
	public float 			adjutant_skill_attacker_skill_10411_up = 0;
	public float 			adjutant_skill_attacker_skill_10421_up = 0;
	public float 			adjutant_skill_attacker_skill_10521_up = 0;
	public float 			adjutant_skill_attacker_skill_10531_up = 0;
	public float 			adjutant_skill_attacker_skill_10611_up = 0;
	public float 			adjutant_skill_attacker_skill_10621_up = 0;
	public float 			adjutant_skill_attacker_skill_10631_up = 0;
	public float 			adjutant_skill_attacker_skill_10632_up = 0;
	public float 			adjutant_skill_attacker_skill_10711_up = 0;
	public float 			adjutant_skill_attacker_skill_10721_up = 0;
	public float 			adjutant_skill_attacker_skill_10731_up = 0;
	public float 			adjutant_skill_attacker_skill_10811_up = 0;
	public float 			adjutant_skill_attacker_skill_10821_up = 0;
	public float 			adjutant_skill_attacker_skill_10911_up = 0;
	public float 			adjutant_skill_attacker_skill_10921_up = 0;
	public float 			adjutant_skill_attacker_skill_10931_up = 0;
	public float 			adjutant_skill_attacker_skill_10932_up = 0;
	public float 			adjutant_skill_attacker_skill_11021_up = 0;
	public float 			adjutant_skill_attacker_enemy_emp_duration_dec = 0;
	public float 			adjutant_skill_attacker_enemy_mine_attack_dec = 0;
	public float 			adjutant_skill_attacker_formation_triangle_bonus = 0;
	public float 			adjutant_skill_attacker_formation_dual_triangle_bonus = 0;
	public float 			adjutant_skill_attacker_formation_inverse_triangle_bonus = 0;
	public float 			adjutant_skill_attacker_formation_dual_inverse_triangle_bonus = 0;
	public float 			adjutant_skill_attacker_formation_horizontal_bonus = 0;
	public float 			adjutant_skill_attacker_formation_dual_horizontal_bonus = 0;
	public float 			adjutant_skill_attacker_formation_vertical_bonus = 0;
	public float 			adjutant_skill_attacker_formation_dual_vertical_bonus = 0;
	public float 			adjutant_skill_attacker_ship_survive_rate = 0;
	public float 			adjutant_skill_attacker_repair = 0;

	/// <summary>
	/// Starts at 1.0, and SetupMultiplayInfo never writes it, so it keeps its value from one setup
	/// to the next.
	/// </summary>
	public float			last_zoom	= 1.0f;

	/// <summary>
	/// Fills this object from one server setup node, and the order of steps matters. replay_mode
	/// must already be set, the attacker ids are read before the control check, and the defender
	/// check reads the result of the control check. Every passive and defender skill field is
	/// zeroed before its loop, because the loops only write fields whose type appears in the data.
	/// </summary>
	public void SetupMultiplayInfo(JSONNode setupdata)
	{
	    // Logs both nicknames before anything is stored, using the string conversion of the JSON
	    // nodes.
	    GameManager.Instance.Log("SetupMultiplayInfo! attacker:" + (string)setupdata["attackernickname"] + ", defender:" + (string)setupdata["defendernickname"]);
		setup_ok = true;

		regtime = GameManager.Instance.ServerTimeToClientTime(setupdata["regtime"].AsInt);

		// Attacker strings use the string conversion of each key; the galaxy and solar system ids
		// are read here because the control check below compares them.
		attacker_nickname = 				(string)setupdata["attackernickname"];
		attacker_galaxy_id = 				(string)setupdata["attackergalaxy_id"];
		attacker_solarsystem_id = 			(string)setupdata["attackersolarsystem_id"];
		attacker_empireemblem =				0;
		attacker_empirename = 				(string)setupdata["attackerempireno"];
		attacker_ranking =					setupdata["attackerranking"].AsInt;
		attacker_rankingwin =				setupdata["attackerrankingwin"].AsInt;
		attacker_rankinglose =				setupdata["attackerrankinglose"].AsInt;
		attacker_rank =						setupdata["attackerrank"].AsInt;
		attacker_level =					setupdata["attackerlevel"].AsInt;
		attacker_energy =					setupdata["attackerenergy"].AsInt;
		attacker_energymax =				setupdata["attackerenergymax"].AsInt;
		attacker_crystal =					setupdata["attackercrystal"].AsInt;
		attacker_crystalmax =				setupdata["attackercrystalmax"].AsInt;
		attacker_gas =						setupdata["attackergas"].AsInt;
		attacker_gasmax =					setupdata["attackergasmax"].AsInt;
		attacker_antimatter =				setupdata["attackerantimatter"].AsInt;
		attacker_antimattermax =			setupdata["attackerantimattermax"].AsInt;


		// Worked case: UserInfo has galaxy g1 and solar system s1, and the attacker is g1/s1. With
		// replay_mode false, i_have_control becomes true; with replay_mode true, or if either id
		// differs, it becomes false. The comparisons are exact, case-sensitive string matches.
		if(attacker_galaxy_id == GenericSingleton<UserInfo>.Instance.galaxy_id &&
			attacker_solarsystem_id == GenericSingleton<UserInfo>.Instance.solarsystem_id
			&& replay_mode == false)
		{
			i_have_control = true;
		}
		else
		{
			i_have_control = false;
		}

		// Runs after i_have_control is decided, so forceshow is dropped whenever the local player
		// attacks live or a replay is shown.
		if(i_have_control || replay_mode == true)
		{
			forceshow = false;
		}

		attacker_adjutant_level =			setupdata["attackeradjutant_level"].AsInt;

		// Each list field is reassigned to the list GameUtils returns for its packed string, not
		// filled in place.
		attacker_adjutant_active_skillcard_ids = GameUtils.GetPacketIntList(setupdata["attackeradjutant_active_skillcard_ids"].Value);
		attacker_adjutant_active_skillcard_classes = GameUtils.GetPacketIntList(setupdata["attackeradjutant_active_skillcard_classes"].Value);
		attacker_adjutant_active_skillcard_effects = GameUtils.GetPacketFloatList(setupdata["attackeradjutant_active_skillcard_effects"].Value);

		attacker_adjutant_passive_skill_effect_types = GameUtils.GetPacketIntList(setupdata["attackeradjutant_passive_skill_effect_types"].Value);
		attacker_adjutant_passive_skill_effect_values = GameUtils.GetPacketFloatList(setupdata["attackeradjutant_passive_skill_effect_values"].Value);

		// Zero every attacker passive field first. The loop below only writes fields whose effect
		// type is present, so without this reset a value from an earlier setup would remain.
		adjutant_skill_attacker_ship_small_attack_inc = adjutant_skill_attacker_ship_medium_attack_inc = adjutant_skill_attacker_ship_big_attack_inc = 0f;
		adjutant_skill_attacker_ship101_attack_inc = adjutant_skill_attacker_ship102_attack_inc = adjutant_skill_attacker_ship103_attack_inc = adjutant_skill_attacker_ship104_attack_inc = adjutant_skill_attacker_ship105_attack_inc = 0f;
		adjutant_skill_attacker_ship106_attack_inc = adjutant_skill_attacker_ship107_attack_inc = adjutant_skill_attacker_ship108_attack_inc = adjutant_skill_attacker_ship109_attack_inc = adjutant_skill_attacker_ship110_attack_inc = 0f;
		adjutant_skill_attacker_absorb_cannon = adjutant_skill_attacker_absorb_missile = adjutant_skill_attacker_absorb_laser = 0f;
		adjutant_skill_attacker_skill_10121_up = adjutant_skill_attacker_skill_10211_up = adjutant_skill_attacker_skill_10221_up = adjutant_skill_attacker_skill_10231_up = adjutant_skill_attacker_skill_10232_up = 0f;
		adjutant_skill_attacker_skill_10311_up = adjutant_skill_attacker_skill_10321_up = adjutant_skill_attacker_skill_10411_up = adjutant_skill_attacker_skill_10421_up = adjutant_skill_attacker_skill_10521_up = 0f;
		adjutant_skill_attacker_skill_10531_up = adjutant_skill_attacker_skill_10611_up = adjutant_skill_attacker_skill_10621_up = adjutant_skill_attacker_skill_10631_up = adjutant_skill_attacker_skill_10632_up = 0f;
		adjutant_skill_attacker_skill_10711_up = adjutant_skill_attacker_skill_10721_up = adjutant_skill_attacker_skill_10731_up = adjutant_skill_attacker_skill_10811_up = adjutant_skill_attacker_skill_10821_up = 0f;
		adjutant_skill_attacker_skill_10911_up = adjutant_skill_attacker_skill_10921_up = adjutant_skill_attacker_skill_10931_up = adjutant_skill_attacker_skill_10932_up = adjutant_skill_attacker_skill_11021_up = 0f;
		adjutant_skill_attacker_enemy_emp_duration_dec = adjutant_skill_attacker_enemy_mine_attack_dec = 0f;
		adjutant_skill_attacker_formation_triangle_bonus = adjutant_skill_attacker_formation_dual_triangle_bonus = adjutant_skill_attacker_formation_inverse_triangle_bonus = adjutant_skill_attacker_formation_dual_inverse_triangle_bonus = 0f;
		adjutant_skill_attacker_formation_horizontal_bonus = adjutant_skill_attacker_formation_dual_horizontal_bonus = adjutant_skill_attacker_formation_vertical_bonus = adjutant_skill_attacker_formation_dual_vertical_bonus = 0f;
		adjutant_skill_attacker_ship_survive_rate = adjutant_skill_attacker_repair = 0f;

		// Maps each passive effect entry to its field. Example: types [ABSORB_LASER, REPAIR] with
		// values [5, 2] set absorb_laser to 5 and repair to 2 and leave all other fields at 0. If
		// a type is listed twice the later value is kept, and a type with no branch is skipped.
		for(int i = 0; i < attacker_adjutant_passive_skill_effect_types.Count; i++)
		{
			// The else-if chain compares the type with each enum value in turn, and at most one
			// branch runs for each entry.
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ALL_ATTACK_INCREASE_SMALL_BY_PERCENT)
			{
				adjutant_skill_attacker_ship_small_attack_inc =  attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ALL_ATTACK_INCREASE_MEDIUM_BY_PERCENT)
			{
				adjutant_skill_attacker_ship_medium_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ALL_ATTACK_INCREASE_BIG_BY_PERCENT)
			{
				adjutant_skill_attacker_ship_big_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_101_BY_PERCENT)
			{
				adjutant_skill_attacker_ship101_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_102_BY_PERCENT)
			{
				adjutant_skill_attacker_ship102_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_103_BY_PERCENT)
			{
				adjutant_skill_attacker_ship103_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_104_BY_PERCENT)
			{
				adjutant_skill_attacker_ship104_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_105_BY_PERCENT)
			{
				adjutant_skill_attacker_ship105_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_106_BY_PERCENT)
			{
				adjutant_skill_attacker_ship106_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_107_BY_PERCENT)
			{
				adjutant_skill_attacker_ship107_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_108_BY_PERCENT)
			{
				adjutant_skill_attacker_ship108_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_109_BY_PERCENT)
			{
				adjutant_skill_attacker_ship109_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ATTACK_INCREASE_110_BY_PERCENT)
			{
				adjutant_skill_attacker_ship110_attack_inc = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ABSORB_CANNON)
			{
				adjutant_skill_attacker_absorb_cannon = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ABSORB_MISSILE)
			{
				adjutant_skill_attacker_absorb_missile = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ABSORB_LASER)
			{
				adjutant_skill_attacker_absorb_laser = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10121_UP)
			{
				adjutant_skill_attacker_skill_10121_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10211_UP)
			{
				adjutant_skill_attacker_skill_10211_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10221_UP)
			{
				adjutant_skill_attacker_skill_10221_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10231_UP)
			{
				adjutant_skill_attacker_skill_10231_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10232_UP)
			{
				adjutant_skill_attacker_skill_10232_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10311_UP)
			{
				adjutant_skill_attacker_skill_10311_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10321_UP)
			{
				adjutant_skill_attacker_skill_10321_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10411_UP)
			{
				adjutant_skill_attacker_skill_10411_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10421_UP)
			{
				adjutant_skill_attacker_skill_10421_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10521_UP)
			{
				adjutant_skill_attacker_skill_10521_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10531_UP)
			{
				adjutant_skill_attacker_skill_10531_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10611_UP)
			{
				adjutant_skill_attacker_skill_10611_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10621_UP)
			{
				adjutant_skill_attacker_skill_10621_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10631_UP)
			{
				adjutant_skill_attacker_skill_10631_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10632_UP)
			{
				adjutant_skill_attacker_skill_10632_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10711_UP)
			{
				adjutant_skill_attacker_skill_10711_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10721_UP)
			{
				adjutant_skill_attacker_skill_10721_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10731_UP)
			{
				adjutant_skill_attacker_skill_10731_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10811_UP)
			{
				adjutant_skill_attacker_skill_10811_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10821_UP)
			{
				adjutant_skill_attacker_skill_10821_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10911_UP)
			{
				adjutant_skill_attacker_skill_10911_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10921_UP)
			{
				adjutant_skill_attacker_skill_10921_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10931_UP)
			{
				adjutant_skill_attacker_skill_10931_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_10932_UP)
			{
				adjutant_skill_attacker_skill_10932_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SKILL_11021_UP)
			{
				adjutant_skill_attacker_skill_11021_up = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ENEMY_EMP_DURATION_DEC)
			{
				adjutant_skill_attacker_enemy_emp_duration_dec = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ENEMY_MINE_ATTACK_DEC)
			{
				adjutant_skill_attacker_enemy_mine_attack_dec = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.FORMATION_TRIANGLE_BONUS)
			{
				adjutant_skill_attacker_formation_triangle_bonus = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.FORMATION_DUAL_TRIANGLE_BONUS)
			{
				adjutant_skill_attacker_formation_dual_triangle_bonus = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.FORMATION_INVERSE_TRIANGLE_BONUS)
			{
				adjutant_skill_attacker_formation_inverse_triangle_bonus = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.FORMATION_DUAL_INVERSE_TRIANGLE_BONUS)
			{
				adjutant_skill_attacker_formation_dual_inverse_triangle_bonus = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.FORMATION_HORIZONTAL_BONUS)
			{
				adjutant_skill_attacker_formation_horizontal_bonus = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.FORMATION_DUAL_HORIZONTAL_BONUS)
			{
				adjutant_skill_attacker_formation_dual_horizontal_bonus = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.FORMATION_VERTICAL_BONUS)
			{
				adjutant_skill_attacker_formation_vertical_bonus = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.FORMATION_DUAL_VERTICAL_BONUS)
			{
				adjutant_skill_attacker_formation_dual_vertical_bonus = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SHIP_SURVIVE_RATE)
			{
				adjutant_skill_attacker_ship_survive_rate = attacker_adjutant_passive_skill_effect_values[i];
			}
			else
			if( attacker_adjutant_passive_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.REPAIR)
			{
				adjutant_skill_attacker_repair = attacker_adjutant_passive_skill_effect_values[i];
			}
		}

		// Attacker unit lists are reassigned on every call, so after setup each field refers to
		// the list parsed from this call's data.
		attacker_unit_ids =			GameUtils.GetPacketIntList(setupdata["attackerunit_ids"].Value);
		attacker_unit_specialization_ids =	GameUtils.GetPacketIntList(setupdata["attackerunit_specialization_ids"].Value);
		attacker_unit_levels =		GameUtils.GetPacketIntList(setupdata["attackerunit_levels"].Value);
		attacker_unit_counts =		GameUtils.GetPacketIntList(setupdata["attackerunit_counts"].Value);

		// The defender string and int fields mirror the attacker block, and defender_empireemblem
		// is again fixed at 0.
		defender_nickname = 		(string)setupdata["defendernickname"];
		// Read before the i_am_defender check below, which compares these two ids with UserInfo.
		defender_galaxy_id = 		(string)setupdata["defendergalaxy_id"];
		defender_solarsystem_id = 	(string)setupdata["defendersolarsystem_id"];
		defender_empireemblem =		0;
		defender_empirename = 		(string)setupdata["defenderempireno"];
		defender_ranking =			setupdata["defenderranking"].AsInt;
		defender_rank =				setupdata["defenderrank"].AsInt;
		defender_power =			setupdata["defenderpower"].AsInt;
		defender_level =			setupdata["defenderlevel"].AsInt;
		defender_crystal =			setupdata["defendercrystal"].AsInt;
		defender_crystalmax =		setupdata["defendercrystalmax"].AsInt;
		defender_gas =				setupdata["defendergas"].AsInt;
		defender_gasmax =			setupdata["defendergasmax"].AsInt;
		defender_antimatter =		setupdata["defenderantimatter"].AsInt;
		defender_antimattermax =	setupdata["defenderantimattermax"].AsInt;

		// Must come after i_have_control is set, because it reads that flag. Example: a replay of
		// a battle the local player defended gives i_have_control false and matching defender ids,
		// so i_am_defender becomes true.
		if(i_have_control == false &&
			defender_galaxy_id == GenericSingleton<UserInfo>.Instance.galaxy_id &&
			defender_solarsystem_id == GenericSingleton<UserInfo>.Instance.solarsystem_id)
		{
			i_am_defender = true;
		}
		else
		{
			i_am_defender = false;
		}

		defender_adjutant_skill_effect_types = GameUtils.GetPacketIntList(setupdata["defenderadjutant_skill_effect_types"].Value);
		// Defender values are parsed as floats, including the RECOVER_UNIT_COUNT value, which the
		// loop rounds to an int.
		defender_adjutant_skill_effect_values = GameUtils.GetPacketFloatList(setupdata["defenderadjutant_skill_effect_values"].Value);

		// Reset the seven defender effect fields before the loop, because entries with unmatched
		// types leave fields untouched.
		adjutant_skill_defender_reinforce = 0;
		adjutant_skill_defender_satellite_hp_inc = adjutant_skill_defender_ship_hp_inc = adjutant_skill_defender_enemy_nuclear_damage_dec = 0f;
		adjutant_skill_defender_enemy_antimatter_damage_dec = adjutant_skill_defender_enemy_hacking_time_dec = adjutant_skill_defender_enemy_emp_time_dec = 0f;

		// Same dispatch as the attacker loop, over the defender's types and values: a duplicated
		// type keeps the later value and an unknown type is ignored.
		for(int i = 0; i < defender_adjutant_skill_effect_types.Count; i++)
		{

			if( defender_adjutant_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.RECOVER_UNIT_COUNT)
			{
				// Rounded here because the reinforce field is an int while the effect values
				// arrive as floats.
				adjutant_skill_defender_reinforce = Mathf.RoundToInt(defender_adjutant_skill_effect_values[i]);
			}
			else
			if( defender_adjutant_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SATELLITE_HP_UP)
			{
				adjutant_skill_defender_satellite_hp_inc = defender_adjutant_skill_effect_values[i];
			}
			else
			if( defender_adjutant_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.SHIP_HP_UP)
			{
				adjutant_skill_defender_ship_hp_inc = defender_adjutant_skill_effect_values[i];
			}
			else
			if( defender_adjutant_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ENEMY_NUCLEAR_DAMAGE_DEC)
			{
				adjutant_skill_defender_enemy_nuclear_damage_dec = defender_adjutant_skill_effect_values[i];
			}
			else
			if( defender_adjutant_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ENEMY_ANTIMATTER_DAMAGE_DEC)
			{
				adjutant_skill_defender_enemy_antimatter_damage_dec = defender_adjutant_skill_effect_values[i];
			}
			else
			if( defender_adjutant_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ENEMY_HACKING_TIME_DEC)
			{
				adjutant_skill_defender_enemy_hacking_time_dec = defender_adjutant_skill_effect_values[i];
			}
			else
			if( defender_adjutant_skill_effect_types[i] == (int)NetworkDefine.ADJUTANT_SKILL_EFFECTS.ENEMY_EMP_TIME_DEC)
			{
				adjutant_skill_defender_enemy_emp_time_dec = defender_adjutant_skill_effect_values[i];
			}
		}

		// Parsed after the defender skills and before defense_unit_count, which is derived from
		// the first of these lists.
		defender_unit_nos =					GameUtils.GetPacketIntList(setupdata["defenderunit_nos"].Value);
		defender_unit_ids =					GameUtils.GetPacketIntList(setupdata["defenderunit_ids"].Value);
		defender_unit_specialization_ids =	GameUtils.GetPacketIntList(setupdata["defenderunit_specialization_ids"].Value);
		defender_unit_levels =				GameUtils.GetPacketIntList(setupdata["defenderunit_levels"].Value);
		defender_unit_counts =				GameUtils.GetPacketIntList(setupdata["defenderunit_counts"].Value);
		defender_unit_xs =					GameUtils.GetPacketIntList(setupdata["defenderunit_xs"].Value);
		defender_unit_ys =					GameUtils.GetPacketIntList(setupdata["defenderunit_ys"].Value);
		defender_unit_crystals =			GameUtils.GetPacketIntList(setupdata["defenderunit_crystals"].Value);
		defender_unit_gass =				GameUtils.GetPacketIntList(setupdata["defenderunit_gass"].Value);
		defender_unit_antimatters =			GameUtils.GetPacketIntList(setupdata["defenderunit_antimatters"].Value);
 
		defense_unit_count = defender_unit_nos.Count;
	
		bonus_crystal = 					setupdata["bonus_crystal"].AsInt;
		bonus_gas =							setupdata["bonus_gas"].AsInt;
		bonus_antimatter =					setupdata["bonus_antimatter"].AsInt;

		// Any AsInt result above 0 counts as true, so a sent 1 marks the battle as started and a
		// sent 0 does not.
		battle_started =					setupdata["battle_started"].AsInt>0?true:false;
		battle_ended		=				setupdata["battle_ended"].AsInt>0?true:false;
		// Pause is always cleared by setup, whatever value the previous battle left in it.
		battle_paused		= 				false;
		battle_adjutant_id	=				setupdata["battle_adjutant_id"].AsInt;
		battle_formationid	=				setupdata["battle_formationid"].AsInt;
		
		battle_consumable_skill_id =		setupdata["battle_consumable_skill_id"].AsInt;
		battle_consumable_skill_level =		setupdata["battle_consumable_skill_level"].AsInt;
		battle_consumable_skill_count =		setupdata["battle_consumable_skill_count"].AsInt;
		battle_subformation1_start_posx =	setupdata["battle_subformation1_start_posx"].AsInt;
		battle_subformation1_start_posy =	setupdata["battle_subformation1_start_posy"].AsInt;
		battle_subformation2_start_posx =	setupdata["battle_subformation2_start_posx"].AsInt;
		battle_subformation2_start_posy =	setupdata["battle_subformation2_start_posy"].AsInt;

		// Each lineup list is parsed on its own, and the code does not check that their lengths
		// agree.
		battle_subformation_nos =			GameUtils.GetPacketIntList(setupdata["battle_subformation_nos"].Value);
		battle_slot_nos =					GameUtils.GetPacketIntList(setupdata["battle_slot_nos"].Value);
		battle_unit_nos =					GameUtils.GetPacketIntList(setupdata["battle_unit_nos"].Value);
		battle_unit_ids =					GameUtils.GetPacketIntList(setupdata["battle_unit_ids"].Value);
		battle_unit_counts =				GameUtils.GetPacketIntList(setupdata["battle_unit_counts"].Value);

		// 배틀 중에 어쨌든 배틀 시작 커맨드는 처리되어야 하는데 말이다. 이건 초기 상태에서 처리되도록 한다.
		simulation_play =					true;
		
		// Both timers read Time.time in the same frame, so they are equal right after setup.
		synctime =							Time.time;
		simtime =							Time.time;

		// In replay mode the timeid key is ignored and the counter starts at 0; a live battle
		// takes the server's timeid.
		if(replay_mode)
		{
			server_timeid = 0;
		}
		else
		{
			server_timeid =	setupdata["timeid"].AsInt;
		}

		// Copied as a plain int; nothing else in this class is derived from it.
		want_to_terminate =	setupdata["want_to_terminate"].AsInt;
		// Cleared on every setup, so a sync from an earlier battle does not count for this one.
		first_sync_ok =		false;

		// Both mode flags are overwritten here: any AsInt result above 0 gives true, so 1 or 2
		// mean true and 0 or -1 mean false.
		is_excersice =		setupdata["is_excersice"].AsInt>0?true:false;
		is_revenge =		setupdata["is_revenge"].AsInt>0?true:false;

		// The AI difficulty and accumulated point values are copied as plain ints with no range
		// check, and this class only stores them.
		ai_difficulty = 	setupdata["ai_difficulty"].AsInt;
		ai_accumed_point = 	setupdata["ai_accumed_point"].AsInt;
	}
}
