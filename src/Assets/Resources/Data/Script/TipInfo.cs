/// <summary>
/// Plain data row pairing a tip id with its text.
/// </summary>
public class TipInfo
{
	public int tip_id;
	public string tip_text;
}
