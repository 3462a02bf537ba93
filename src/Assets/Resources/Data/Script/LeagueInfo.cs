/*
 * Describes a league with a minimum score and its tiers in an int-keyed map that starts empty.
 */
using System.Collections.Generic;

public class LeagueInfo
{
	public int league_id;
	public string name;
	public int min_score;
	public Dictionary<int, LeagueTierInfo> leagueTierInfos = new Dictionary<int, LeagueTierInfo>();

	public LeagueInfo()
	{
	}
}
