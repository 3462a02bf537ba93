/// <summary>
/// One achievement stage: its gauge maximum, description and stage number.
/// </summary>
public class AchieveStateInfo
{
	public int max_gauge;
	public string desc;
	public int stage;
	
	public AchieveStateInfo()
	{
	}
}
