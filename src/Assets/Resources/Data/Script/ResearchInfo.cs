/// <summary>
/// Plain data row for one level of one research, with its name, resource costs, time, needed lab
/// level and six required codes.
/// </summary>
public class ResearchInfo
{
	public int code;		// id * 100 + level
	public int id;
	public int level;
	public int maxlevel;
	public string name;
	public string desc;
	public int lablevel;
	public int time;
	public int energy;
	public int crystal;
	public int gas;
	public int antimatter;
	public int required_code1;
	public int required_code2;
	public int required_code3;
	public int required_code4;
	public int required_code5;
	public int required_code6;
}
