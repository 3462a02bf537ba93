/// <summary>
/// One mission result: number, name, and result, continue and final messages.
/// </summary>
public class MissionResultInfo
{
	public int resultno;
	public string result_name;
	public string result_msg;
	public string continue_msg;
	public string final_msg;
}
