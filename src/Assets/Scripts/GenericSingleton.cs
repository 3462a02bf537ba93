/* 일반 클래스용 싱글톤 (UserInfo, PlayInfo, VisitInfo, AppInfo) */
public class GenericSingleton<T> where T : class, new()
{
	private static T _instance = null;

	public static T Instance
	{
		get
		{
			if (_instance == null)
				_instance = new T();
			return _instance;
		}
	}
}
