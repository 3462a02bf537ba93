public static class MessageKind
{
	/* 오류 메시지 표시 시간(초) - UIManager.ShowInstantMessage() */
	public const int ERROR = 3;
}
