/// <summary>
/// A user's quest progress: condition value, completion, reward and daily flags.
/// </summary>
public class UserQuestData {
	public int questno;
	public int condition_value;
	public int condition_completed; // 1 = 완료
	public int rewarded; // 1 = 보상 받음
	public int daily;
}
