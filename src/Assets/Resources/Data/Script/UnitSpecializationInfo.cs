/*
 * Describes a unit specialization: unit name, five spec strings and a description, plus per-level
 * info and skill ids as ints. Both lists start null.
 */
using System.Collections.Generic;

public class UnitSpecializationInfo
{
	public int specialization_id;
	public string specialization_unitname;
	public string spec1;
	public string spec2;
	public string spec3;
	public string spec4;
	public string spec5;
	public string desc;

	public List<UnitLevelInfo> unitLevelInfos;
	public List<int> unitSkills;

	public UnitSpecializationInfo()
	{
	}
}
