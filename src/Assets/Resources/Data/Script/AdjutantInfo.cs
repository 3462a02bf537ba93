/*
 * Holds an adjutant's profile (age, height, weight, race, profession), its skill card settings and
 * three conversation tables.
 */
using System.Collections.Generic;

public class AdjutantInfo
{
	public int id;
	public string name;
	public int age;
	public int tall;
	public int weight;
	public string race;
	public string desc;
	public int default_skillcard;
	/// <summary>
	/// Three additional skill card roles, each stored as a single char.
	/// </summary>
	public char additional_skillcard_role1;
	public char additional_skillcard_role2;
	public char additional_skillcard_role3;
	public int professional_type;
	public string profession;
	
	/// <summary>
	/// Each conversation map is created empty and is keyed by an int; each entry's next field holds
	/// another conversation id.
	/// </summary>
	public Dictionary<int, AdjutantConversationInfo> mainConversations = new Dictionary<int, AdjutantConversationInfo>();
	public Dictionary<int, AdjutantConversationInfo> headerConversations = new Dictionary<int, AdjutantConversationInfo>();
	public Dictionary<int, AdjutantConversationInfo> textConversations = new Dictionary<int, AdjutantConversationInfo>();

	public AdjutantInfo()
	{
	}
}
