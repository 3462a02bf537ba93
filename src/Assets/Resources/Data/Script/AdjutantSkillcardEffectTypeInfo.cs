/// <summary>
/// Effect type entry with two text strings and an effect maximum.
/// </summary>
public class AdjutantSkillcardEffectTypeInfo
{
	public int effect_type;
	public string effect_text1;
	public string effect_text2;
	public int effect_max;

	public AdjutantSkillcardEffectTypeInfo()
	{
	}
}
