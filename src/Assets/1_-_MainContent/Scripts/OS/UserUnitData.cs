/// <summary>
/// A user's unit counts, level and specialization id, per unit id.
/// </summary>
public class UserUnitData {
	public int unitid;
	public int free_unit_level;
	public int free_unit_count;
	public int free_unit_specialization_id;
	public int all_unit_maxcount;
}
