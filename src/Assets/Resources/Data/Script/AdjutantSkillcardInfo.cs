/*
 * Describes a skill card: its name, effect type, role, fixed adjutant and required level and
 * professional type. Its per-class effect data sits in a dictionary created empty at construction.
 */
using System.Collections.Generic;

public class AdjutantSkillcardInfo
{
	public int skillcard_id;
	public string skillcard_name;
	public string desc;
	public int effect_type;
	public int fixed_adjutant;
	public char role_type;
	public int adjutant_required_level;
	public int adjutant_professional_type;

	public Dictionary<int, AdjutantSkillcardClassInfo> adjutantSkillcardClassInfos = new Dictionary<int, AdjutantSkillcardClassInfo>();

	public AdjutantSkillcardInfo()
	{
	}
}
