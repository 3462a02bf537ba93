/// <summary>
/// A message: type, title, text, and star credit and shop item rewards.
/// </summary>
public class MessageInfo
{
	public int message_type;
	public string title;
	public string message_text;
	public int reward_starcredit;
	public int reward_shop_item;
}
