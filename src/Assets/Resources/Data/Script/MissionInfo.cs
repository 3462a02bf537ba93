/*
 * Describes a mission: required ships and time, crystal, gas and antimatter rewards, five
 * parameters with names and failure messages, result texts, image names, and int-keyed accident,
 * choice and result records.
 */
using System.Collections.Generic;

public class MissionInfo
{
	public int mission_type;
	public string mission_name;
	public int rotation;
	public List<int> required_ships;
	public int required_time;	// 분
	public int reward_crystal;
	public int reward_gas;
	public int reward_antimatter;
	public string mission_desc;
	public string result_msg;
	public int param1;
	public int param2;
	public int param3;
	public int param4;
	public int param5;
	public string param_name1;
	public string param_name2;
	public string param_name3;
	public string param_name4;
	public string param_name5;
	public string fail_by_param1_msg;
	public string fail_by_param2_msg;
	public string fail_by_param3_msg;
	public string fail_by_param4_msg;
	public string fail_by_param5_msg;
	public string continue_msg;
	public string final_msg;
	public string small_image;
	public string banner_image;

	public Dictionary<int, MissionAccidentInfo> missionAccidentInfos;
	public Dictionary<int, MissionChoiceInfo> missionChoiceInfos;
	public Dictionary<int, MissionResultInfo> missionResultInfos;
}
