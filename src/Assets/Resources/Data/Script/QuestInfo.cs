/// <summary>
/// A quest: number, name, description, required condition and four reward amounts.
/// </summary>
public class QuestInfo
{
	public int questno;
	public string questname;
	public string questdesc;
	public int required_condition;
	public int reward_crystal;
	public int reward_gas;
	public int reward_antimatter;
	public int reward_starcredit;
}
