/*
 * Describes one achievement with a title, a value, gauge bounds and a list of stage entries that
 * starts empty.
 */
using System.Collections.Generic;

public class AchieveInfo
{
	public int achieve_type;
	public string title;
	public string value;
	public int gauge_min;
	public int gauge_max;
	public List<AchieveStateInfo> achieveStateInfos = new List<AchieveStateInfo>();

	public AchieveInfo()
	{
	}
}
