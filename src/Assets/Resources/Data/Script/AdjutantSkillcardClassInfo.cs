/// <summary>
/// Per-class effect numbers: base effect and level factor, in normal and professional variants.
/// </summary>
public class AdjutantSkillcardClassInfo
{
	public int classno;
	public float base_effect;
	public float level_factor;
	public float professional_base_effect;
	public float professional_level_factor;
	
	public AdjutantSkillcardClassInfo()
	{
	}
}
