/// <summary>
/// One level of a consumable skill: three resource costs, power, range, duration in seconds, use
/// count and required research.
/// </summary>
public class ConsumableSkillLevelInfo
{
	public int level;
	public int cost_crystal;
	public int cost_gas;
	public int cost_antimatter;
	public int skill_power;
	public int skill_range;
	public float skill_duration_sec;
	public int skill_max_count;
	public int required_research;
	
	public ConsumableSkillLevelInfo()
	{
	}
}
