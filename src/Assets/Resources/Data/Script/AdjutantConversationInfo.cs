/// <summary>
/// One conversation entry with a picture name, its text and a next id.
/// </summary>
public class AdjutantConversationInfo
{
	public int conversation_id;
	public int next;
	public string picture;
	public string conversation;
	
	public AdjutantConversationInfo()
	{
	}
}
