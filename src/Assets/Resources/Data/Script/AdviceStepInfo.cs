/// <summary>
/// One advice substep: how it is shown, two x,y positions, title and text.
/// </summary>
public class AdviceStepInfo
{
	public int substep_id;
	public string showtype;
	public int showparam;
	public int pos1x;
	public int pos1y;
	public int pos2x;
	public int pos2y;
	
	public string title;
	public string text;
	
	public AdviceStepInfo()
	{
	}
}
