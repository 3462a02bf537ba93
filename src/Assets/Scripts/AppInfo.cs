/*
 * Default app values on a GenericSingleton: maintainance, version 38 as "1.0.38", OS and market
 * names.
 */
using UnityEngine;

public class AppInfo : GenericSingleton<AppInfo> {
	
	public int				maintainance = 0;
	public int 				appVersion = 38;
	public string			appVersionString = "1.0.38";
	
	public string			osName = "android";
	public string			appMarket = "googleplay";
}
