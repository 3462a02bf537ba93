/// <summary>
/// Plain data row for one unit level: build costs in four resources, build time and exp, hp, speed,
/// attack and steal, then a required research and a run of add_ fields for extra population, queue,
/// count and hourly income values, with the numbered add_ names kept as they stand.
/// </summary>
public class UnitLevelInfo
{
	public int level;
	public int cost_crystal;
	public int cost_gas;
	public int cost_antimatter;
	public int cost_energy;
	public int build_time;
	public int build_exp;
	public int hp;
	public int speed;
	public int attack;
	public int steal;

	public int required_research;
	public int add_satellite_pop;
	public int add_starport_pop;
	public int add_starport_reserve;
	public int add_starport_queue;
	public int add_attack_fleet_pop;
	public int add_defense_fleet_pop;
	public int add_defense_fleet_count;
	public int add_crystal_inc_hour;
	public int add_gas_inc_hour;
	public int add_antimatter_inc_hour;
	public int add_301_count;
	public int add_302_count;
	public int add_303_count;
	public int add_1002_count;
	public int add_1003_count;
	public int add_research_queue;
	public int add_robot_queue;
	public int add_support_pop;
	public int add_mission_queue;
	public int add_storage_pop;
}
