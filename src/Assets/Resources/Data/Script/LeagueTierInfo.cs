/// <summary>
/// A league tier with a min and max score and crystal, gas and antimatter attack amounts.
/// </summary>
public class LeagueTierInfo
{
	public int tier_id;
	public string tier_name;
	public int min_score;
	public int max_score;
	public int attack_crystal;
	public int attack_gas;
	public int attack_antimatter;
	
	public LeagueTierInfo()
	{
	}
}
