/// <summary>
/// Groups ceiling values for unit stats (range, hp, speed, attack, steal) and for added capacities
/// such as populations, queues, hourly resource gains and several numbered counts. Every field is
/// initialized to 0, so any maximum that is never assigned reads as 0. The class has no behavior of
/// its own.
/// </summary>
public class UnitSpecMaxInfo
{
	public int max_attack_range		= 0;
	public int max_hp				= 0;
	public int max_hp_ship			= 0;
	public int max_speed			= 0;
	public int max_attack			= 0;
	public int max_steal			= 0;
	public int max_add_satellite_pop = 0;
	public int max_add_starport_pop = 0;
	public int max_add_starport_reserve = 0;
	public int max_add_starport_queue = 0;
	public int max_add_attack_fleet_pop = 0;
	public int max_add_defense_fleet_pop = 0;
	public int max_add_defense_fleet_count = 0;
	public int max_add_crystal_inc_hour = 0;
	public int max_add_gas_inc_hour = 0;
	public int max_add_antimatter_inc_hour = 0;
	public int max_add_301_count = 0;
	public int max_add_302_count = 0;
	public int max_add_303_count = 0;
	public int max_add_1002_count = 0;
	public int max_add_1003_count = 0;
	public int max_add_research_queue = 0;
	public int max_add_robot_queue = 0;
	public int max_add_support_pop = 0;
	public int max_add_mission_queue = 0;
	public int max_add_storage_pop = 0;

	public UnitSpecMaxInfo()
	{
	}
}
