/// <summary>
/// One game notice: its id and its text.
/// </summary>
public class GameNoticeInfo
{
	public int notice_id;
	public string notice_context;
}
