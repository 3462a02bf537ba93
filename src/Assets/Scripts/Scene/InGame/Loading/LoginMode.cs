/* PlayerPrefs "SignInMode" 값 (SettingPopup/LoadingScript: 0 선택 안함, 1 게스트, 2 구글) */
public enum LoginMode
{
	LOGIN_MODE_NONE = 0,
	LOGIN_MODE_GUEST = 1,
	LOGIN_MODE_GOOGLE = 2,
}
