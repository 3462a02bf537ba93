/// <summary>
/// Plain data row: rank bounds as percents and as ranks, with star credit and skill card rewards.
/// </summary>
public class RankRewardInfo
{
	public int rank_reward_id;
	public string title;
	public int min_rank_percent;
	public int max_rank_percent;
	public int min_rank;
	public int max_rank;
	public int starcredit;
	public int skillcard_class;
	public int skillcard_count;
}
