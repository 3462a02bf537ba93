/// <summary>
/// An explore stage with name, description and crystal, gas and antimatter rewards.
/// </summary>
public class ExploreStageInfo
{
	public int stageid;
	public string stagename;
	public string stagedesc;
	
	public int reward_crystal;
	public int reward_gas;
	public int reward_antimatter;

	public ExploreStageInfo()
	{
	}
}
