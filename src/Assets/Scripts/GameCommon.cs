public static class GameCommon
{
	/* UserQuestData.condition_completed (QuestPopup: 1 = 완료) */
	public enum QuestConditionComplete
	{
		Complete = 1,
	}

	/* UserQuestData.rewarded (QuestPopup: 1 = 보상 받음) */
	public enum QuestRewardComplete
	{
		Complete = 1,
	}
}
