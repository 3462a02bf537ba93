public class MissionChoiceInfo
{
	public int choiceno;
	public string choice_name;
	/// <summary>
	/// Five numbered ints rather than an array; all default to zero.
	/// </summary>
	public int param_add1;
	public int param_add2;
	public int param_add3;
	public int param_add4;
	public int param_add5;
	public string success_msg;	// 선택이 성공일 경우
	public string fail_msg;		// 선택이 실패일 경우

	public MissionChoiceInfo()
	{
	}
}
