/// <summary>
/// An explore battle entry: numeric id, name and description.
/// </summary>
public class ExploreBattleInfo
{
	public int battleid;
	public string battlename;
	public string battledesc;

	public ExploreBattleInfo()
	{
	}
}
