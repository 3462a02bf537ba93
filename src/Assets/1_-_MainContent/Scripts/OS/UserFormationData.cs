/// <summary>
/// Holds one formation's id and whether it is usable.
/// </summary>
public class UserFormationData {
	public int formationid;
	public bool usable;
}
