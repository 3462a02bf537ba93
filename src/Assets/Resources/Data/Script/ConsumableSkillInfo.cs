/*
 * Describes a consumable skill with its texts, target and purchase limit, plus per-level data.
 */
using System.Collections.Generic;

public class ConsumableSkillInfo
{
	public int consumable_skill_id;
	public string consumable_skill_name;
	public string shortname;
	public string desc;
	public string skill_target;
	public string skilluse;
	public string skillcancel;
	public int max_purchase_count;
	/// <summary>
	/// Has no initializer, so it stays null until assigned.
	/// </summary>
	public List<ConsumableSkillLevelInfo> consumableSkillLevelInfos;

	public ConsumableSkillInfo()
	{
	}
}
