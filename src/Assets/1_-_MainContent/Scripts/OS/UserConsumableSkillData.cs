/*
 * Plain record of a consumable skill's id, level and purchase count.
 */
using UnityEngine;

public class UserConsumableSkillData {
	public int skill_id;
	public int skill_level;
	public int purchase_count;
}
