/// <summary>
/// Plain data row for one skill: texts, range, power, duration, cooldown and target, with int flags
/// for active, auto and adjutant skills, plus an enum numbering owner sides.
/// </summary>
public class SkillInfo
{
	/* 스킬 사용 유닛의 소속 (action_owner_type: 1 아군, 2 적군, 3 중립) */
	public enum Unit_onwer_types
	{
		OUR_UNIT = 1,
		ENEMY_UNIT = 2,
		NEUTRAL_UNIT = 3,
	}

	public int skillid;
	public string skillname;
	public string active_skill_shortname;
	public string skilldesc;
	public string skilluse;
	public string skillcancel;
	public int skill_range;
	public int skill_power;
	public int skill_duration;
	public int skill_cooltime;
	public string skill_target;
	public int is_active_skill;
	public int is_auto_skill;
	public int is_adjutant_skill;
}
