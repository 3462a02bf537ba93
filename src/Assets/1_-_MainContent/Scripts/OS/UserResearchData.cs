using UnityEngine;

/// <summary>
/// One entry per research id, with its current level and timer.
/// </summary>
public class UserResearchData {
	public int	research_id; // 연구아이디
	public int	research_level; // 연구레벨
	public int	complete_time; // 연구완료까지의 시간(초)
}
