public static class Constant
{
	/* UIManager.ShowInstantMessage()의 표시 시간(초) */
	public static class ShowInstantMessageType
	{
		public const int BelowCenter = 2;	// 짧은 알림
		public const int Center = 3;		// 중요 알림
	}
}
