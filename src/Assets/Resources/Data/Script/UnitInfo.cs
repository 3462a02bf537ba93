/*
 * Plain data row for one unit type; its specializations sit in a dictionary that DefenseFleetPopup
 * looks up by specialization id.
 */
using System.Collections.Generic;

public class UnitInfo
{
	public int unitid;
	public string unitname;
	public int population;
	public int attack_range;
	public int sight_range;
	public int detect_type;
	public int attack_type;
	public int mother_unitid;
	public bool limit_maxcount;
	public string unitclass;
	public string desc;

	public Dictionary<int, UnitSpecializationInfo> unitSpecializationInfos;
}
