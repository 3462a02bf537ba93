/*
 * Keeps a fixed table of UI strings keyed by number; GetString looks one up and, only when
 * arguments are given, fills its slots with string.Format. An unknown id returns an empty string.
 */
using System.Collections.Generic;

/* 코드에서 번호로 찾는 UI 문자열 */
public static class StringData
{
	private static readonly Dictionary<int, string> _strings = new Dictionary<int, string>()
	{
		{ 9, "비서" },

		// 자원 정보 팝업 (ResourceInfoPopup)
		{ 10001, "통치활동에 사용되는 에너지입니다.\n시간이 지나면 최대치까지 자동으로 충전됩니다." },
		{ 10002, "안드로메다 은하에서 널리 사용되는 자원인 수정입니다.\n채굴 시설에서 매시간 생산됩니다." },
		{ 10003, "수정과 함께 유용하게 사용되는 가스입니다.\n가스 시설에서 매시간 생산됩니다." },
		{ 10004, "고급의 기술에 사용되는 희귀 자원인 반물질입니다.\n반물질 시설에서 매시간 생산됩니다." },
		{ 10005, "안드로메다의 화폐인 스타크레딧입니다.\n상점에서 자원과 아이템을 구매할 수 있습니다." },

		// 오프닝 나레이션 (IntroTrailPopup, 7장)
		{ 10011, "서기 3015년, 인류는 마침내 안드로메다 은하에 도달했다." },
		{ 10012, "수많은 제국이 새로운 별들을 차지하기 위해 앞다투어 함대를 보냈다." },
		{ 10013, "수정과 가스, 그리고 반물질. 은하의 자원을 둘러싼 전쟁이 시작되었다." },
		{ 10014, "끝없는 전쟁 속에서 수많은 행성이 불타고, 제국들이 사라져 갔다." },
		{ 10015, "그리고 지금, 변방의 작은 행성 하나가 새로운 지휘관을 기다리고 있다." },
		{ 10016, "충성스러운 비서와 함께 기지를 세우고 함대를 길러라." },
		{ 10017, "사령관님, 은하의 운명이 당신의 손에 달려 있습니다." },
	};

	public static string GetString(int id, params object[] args)
	{
		string text;
		if (!_strings.TryGetValue(id, out text))
			return string.Empty;
		// Without arguments the text is returned as is, so its braces are parsed only when
		// arguments are passed.
		return (args != null && args.Length > 0) ? string.Format(text, args) : text;
	}
}
