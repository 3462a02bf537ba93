/// <summary>
/// Defense item entry: type, unit id, texts, placement size and visibility flag.
/// </summary>
public class DefenseItemInfo
{
	public int item_id;
	public string item_type;
	public int unitid;
	public string name;
	public string desc;
	public int placement_size;
	public bool show;
	
	public DefenseItemInfo()
	{
	}
}
