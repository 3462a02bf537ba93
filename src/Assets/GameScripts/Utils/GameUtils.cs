using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

public static class GameUtils
{
	/* 현재 시각 (Unix time, 초) - 클라이언트 시계 기준.
	   서버 시각은 UserInfo에서 GameManager.ServerTimeToClientTime()으로 클라이언트 시각으로 바꿔 두므로 보정하지 않는다. */
	public static int GetCurrentTimestamp()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	/* Unix time -> 로컬 시각 */
	public static DateTime ToDateTime(int timestamp)
	{
		return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
	}

	/* 초 -> "1일 2시간 3분 4초" (shortForm이면 큰 단위 두 개만: "1일 2시간", "3분 4초") */
	public static string SecondsToTimeString(int seconds, bool shortForm = false)
	{
		if (seconds < 0) seconds = 0;
		int[] values = { seconds / 86400, (seconds % 86400) / 3600, (seconds % 3600) / 60, seconds % 60 };
		string[] units = { "일", "시간", "분", "초" };

		StringBuilder sb = new StringBuilder();
		int first = -1;
		for (int i = 0; i < 4; i++)
		{
			if (values[i] == 0) continue;
			if (first < 0) first = i;
			else if (shortForm && i > first + 1) break;
			if (sb.Length > 0) sb.Append(' ');
			sb.Append(values[i]).Append(units[i]);
		}
		return sb.Length > 0 ? sb.ToString() : "0초";
	}

	/* 초 -> "01:02:03" */
	public static string SecondsToTimeFormat(int seconds)
	{
		if (seconds < 0) seconds = 0;
		return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, (seconds % 3600) / 60, seconds % 60);
	}

	/* 기기 고유 아이디 (최초 1회 생성 후 PlayerPrefs에 보관) */
	public static string GetUniqueID()
	{
		if (!PlayerPrefs.HasKey("UniqueID"))
			SetUniqueID(Guid.NewGuid().ToString());
		return PlayerPrefs.GetString("UniqueID");
	}

	public static void SetUniqueID(string uuid)
	{
		PlayerPrefs.SetString("UniqueID", uuid);
		PlayerPrefs.Save();
	}

	/* 서버 패킷의 PostgreSQL 배열 문자열 "{a,b,c}" 파싱 */
	public static List<int> GetPacketIntList(string text)
	{
		return SplitPacketList(text).ConvertAll(s => int.Parse(s, CultureInfo.InvariantCulture));
	}

	public static List<float> GetPacketFloatList(string text)
	{
		return SplitPacketList(text).ConvertAll(s => float.Parse(s, CultureInfo.InvariantCulture));
	}

	public static List<string> GetPacketStringList(string text)
	{
		return SplitPacketList(text);
	}

	/* "{{1,2},{3,4}}" */
	public static List<List<int>> GetPacketIntListOfList(string text)
	{
		return SplitPacketList(text).ConvertAll(s => GetPacketIntList(s));
	}

	/* 바깥 중괄호를 벗기고 최상위 쉼표로 나눈다. 큰따옴표/역슬래시 이스케이프 처리, 안쪽 배열은 그대로 둔다. */
	private static List<string> SplitPacketList(string text)
	{
		List<string> items = new List<string>();
		if (text == null) return items;
		text = text.Trim();
		if (text.StartsWith("{") && text.EndsWith("}")) text = text.Substring(1, text.Length - 2);
		if (text.Length == 0 || text == "null") return items;

		StringBuilder sb = new StringBuilder();
		bool quoted = false;
		int depth = 0;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (depth == 0 && c == '"') { quoted = !quoted; continue; }
			if (depth == 0 && quoted && c == '\\' && i + 1 < text.Length) { sb.Append(text[++i]); continue; }
			if (!quoted)
			{
				if (c == '{') depth++;
				else if (c == '}') depth--;
				else if (c == ',' && depth == 0) { items.Add(sb.ToString()); sb.Length = 0; continue; }
			}
			sb.Append(c);
		}
		items.Add(sb.ToString());
		return items;
	}

	/* 파일 캐시 (GAME_CACHE_DIR 또는 실행 파일 옆 cache 폴더) */
	private static string CachePath(string filename)
	{
		string dir = Environment.GetEnvironmentVariable("GAME_CACHE_DIR");
		if (string.IsNullOrEmpty(dir)) dir = Path.Combine(AppContext.BaseDirectory, "cache");
		return Path.Combine(dir, filename);
	}

	public static bool ExistFileInCache(string filename)
	{
		return File.Exists(CachePath(filename));
	}

	public static byte[] ReadFileInCache(string filename)
	{
		return File.ReadAllBytes(CachePath(filename));
	}

	public static void WriteFileInCache(string filename, byte[] bytes)
	{
		string path = CachePath(filename);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, bytes);
	}

	public static void DeleteFileInCache(string filename)
	{
		File.Delete(CachePath(filename));
	}
}
