/// <summary>
/// Messages for both outcomes of one accident, keyed by accidentno.
/// </summary>
public class MissionAccidentInfo
{
	public int accidentno;
	public string accident_name;
	public string accident_desc;
	public string success_msg;	// 선택이 성공일 경우
	public string fail_msg;		// 선택이 실패일 경우

	public MissionAccidentInfo()
	{
	}
}
