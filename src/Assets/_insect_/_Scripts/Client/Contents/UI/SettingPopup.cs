/*
 * Full-screen settings popup with account, option and sound tabs, plus account actions, the app
 * version and a derived member number. Refresh rebuilds the whole view from cate and the shared
 * GameManager, SoundManager and UserInfo state, so tab clicks only set cate and call Refresh. Each
 * option toggle flips the shared flag, shows or hides its check sprite, and writes the value to
 * PlayerPrefs at once. Account actions go through confirmation popups that call back here by
 * method name and then send requests. Replies come back in ProcessNetworkMessage, which branches
 * on the order string and then on the "ret" code.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using SimpleJSON;

public class SettingPopup : PopupFullscreen {
	public GameObject objTabPage1;
	public GameObject objTabPage2;
	public GameObject objTabPage3;

	public UILabel lbTitle;

	public UISprite spOptionAutoFocus;
	public UILabel lbOptionAutoFocus;
	public UISprite spOptionShowShipTrail;
	public UILabel lbOptionShowShipTrail;
	public UISprite spOptionSaveAutoBattle;
	public UILabel lbOptionSaveAutoBattle;
	public UISprite spOptionBgmOn;
	public UILabel lbOptionBgmOn;
	public UISprite spOptionEffectOn;
	public UILabel lbOptionEffectOn;

	public UILabel lbBtnNotice;
	public UILabel lbBtnCafe;
	public UIButton btnCoupon;
	public UILabel lbBtnCoupon;
	public UILabel lbBtnQuery;
	public UIButton btnClearTutorial;
    public UILabel lbBtnClearTutorial;
	public UILabel lbBtnContract;
	public UILabel lbBtnRevoke;
	public UIButton btnGoogle;
	public UILabel lbBtnGoogle;
	public UIButton btnGoogleLogout;
	public UILabel lbBtnGoogleLogout;
	public UILabel lbAccountDesc;

	public UILabel lbVersion;
	public UILabel lbVersionLabel;
	public UILabel lbMemberNo;
	public UILabel lbMemberNoLabel;
	

	/// <summary>
	/// Current tab: "account", "option" or "sound". Init resets it to "account" each time the popup
	/// opens.
	/// </summary>
	private string cate = "account";
	/// <summary>
	/// Set by Refresh and reused in the support mail link, so OnClickQuery depends on Refresh
	/// having run first.
	/// </summary>
	private string ecrypted_accountno = string.Empty;
	/// <summary>
	/// Keeps one sign-in attempt from sending check_account twice; OnClickSignIn clears it before
	/// each attempt.
	/// </summary>
	private bool send_check_account = false;


	public void Init() {
		InitPopup();

		cate = "account";

		Refresh();

		if(!IsShow()) Show();
	}


	private IEnumerator NetworkInit() {
		yield return new WaitForSeconds(0.2f);

		network_waiting = true;
	}

	public void Refresh() {
		// Passing true includes inactive children, so tabs on hidden pages are reset too. Each tab
		// is initialised, then selected only if its eventid matches cate (1 account, 2 option, 3
		// sound).
		TabButton[] tabs = GetComponentsInChildren<TabButton>(true);
		for(int i = 0; i < tabs.Length; i++) {
			tabs[i].Init();

			if(cate == "account" && tabs[i].eventid == 1) tabs[i].SetSelected(true);
			else if(cate == "option" && tabs[i].eventid == 2) tabs[i].SetSelected(true);
			else if(cate == "sound" && tabs[i].eventid == 3) tabs[i].SetSelected(true);
			else tabs[i].SetSelected(false);
		}

		// A cate value outside the three names leaves page visibility as it was.
		if(cate == "account") {
			objTabPage1.SetActive(true);
			objTabPage2.SetActive(false);
			objTabPage3.SetActive(false);
		}
		else if(cate == "option") {
			objTabPage1.SetActive(false);
			objTabPage2.SetActive(true);
			objTabPage3.SetActive(false);
		}
		else if(cate == "sound") {
			objTabPage1.SetActive(false);
			objTabPage2.SetActive(false);
			objTabPage3.SetActive(true);
		}

		lbOptionAutoFocus.text = "함대 컨트롤 시 자동 포커스";
		lbOptionShowShipTrail.text = "함선 항적운 보기";
		lbOptionSaveAutoBattle.text = "자동 전투 여부를 저장함";
		lbOptionBgmOn.text = "배경 음악 켜기";
		lbOptionEffectOn.text = "효과음 켜기";

		// The check sprites mirror the current flags; the toggle handlers below keep them in step
		// afterwards.
		spOptionAutoFocus.gameObject.SetActive(GameManager.Instance.optionAutoFocus);
		spOptionShowShipTrail.gameObject.SetActive(GameManager.Instance.optionShowShipTrail);
		spOptionSaveAutoBattle.gameObject.SetActive(GameManager.Instance.optionSaveAutoBattle);
		spOptionBgmOn.gameObject.SetActive(SoundManager.Instance.optionBgmOn);
		spOptionEffectOn.gameObject.SetActive(SoundManager.Instance.optionEffectOn);

		lbTitle.text = "설정";
		lbBtnNotice.text = "공지사항 & 이벤트";
		lbBtnCafe.text = "공식카페";
		lbBtnCoupon.text = "쿠폰 번호 입력";
		lbBtnQuery.text = "1:1 문의";
		lbBtnClearTutorial.text = "튜토리얼 통과";
		lbBtnContract.text = "이용약관";
		lbBtnRevoke.text = "회원탈퇴";

		// A linked account gets the sign-in button moved left and disabled to make room for the
		// logout button. An unlinked account has it recentred and enabled, with logout hidden.
		if(GenericSingleton<UserInfo>.Instance.is_google_account) {
			btnGoogle.transform.localPosition = new Vector3(-60f,40f,0f);
			btnGoogle.isEnabled = false;

			btnGoogleLogout.gameObject.SetActive(true);

			lbBtnGoogle.text = "[dca3a3]구글 계정에 연동됨[-]";
			lbBtnGoogleLogout.text = "로그아웃";
			lbAccountDesc.text = "[8ca0a8]귀하의 계정은 구글 계정에 연동되어 안전하게 저장되고 있습니다. 앱을 삭제하여도 연동된 계정을 통하여 다시 로그인할 수 있습니다.[-]";
		}
		else {
			btnGoogle.transform.localPosition = new Vector3(0f,40f,0f);
			btnGoogle.isEnabled = true;

			btnGoogleLogout.gameObject.SetActive(false);

			lbBtnGoogle.text = "구글 계정 로그인";
			lbAccountDesc.text = "[8ca0a8]귀하의 계정은 구글 계정에 연동되어있지 않습니다. 연동을 통하여 계정을 안전하게 보호할 수 있습니다. 구글 계정에 연동되지 않은 상태로 앱이 삭제되면 모든 계정 정보를 잃게됩니다.[-]";
		}

		// The tutorial skip button is shown only while the tutorial is not fully cleared.
		if(UIManager.Instance.sceneBase.GetTutorialAllCleared()) {
			btnClearTutorial.gameObject.SetActive(false);
		}
		else {
			btnClearTutorial.gameObject.SetActive(true);
		}

		lbVersion.text = "게임버전";
		lbVersionLabel.text = "[97d9ea]VER " + GenericSingleton<AppInfo>.Instance.appVersionString + "[-]";
		lbMemberNo.text = "회원번호";
		// accountno_hi holds the last three digits and accountno_lo the rest with those digits
		// zeroed. Example: accountno 12345 gives 345 and 12000, so the label reads 3016200520 +
		// 1200000 + 2415 = 3017402935.
		long accountno_hi = GenericSingleton<UserInfo>.Instance.accountno % 1000;
		long accountno_lo = GenericSingleton<UserInfo>.Instance.accountno - accountno_hi;
		ecrypted_accountno = (3016200520 + (accountno_lo * 100) + (accountno_hi * 7)).ToString();
		lbMemberNoLabel.text = "[97d9ea]" + ecrypted_accountno + "[-]";
	}

	public void SelectTabButton(int _tabId) {
		// Any other id leaves cate unchanged but still refreshes.
		if(_tabId == 1) cate = "account";
		else if(_tabId == 2) cate = "option";
		else if(_tabId == 3) cate = "sound";

		Refresh();
	}

	public override void UpdateCallback() {

	}


	public void OnClickOptionAutoFocus() {
		GameManager.Instance.optionAutoFocus = !GameManager.Instance.optionAutoFocus;

		spOptionAutoFocus.gameObject.SetActive( GameManager.Instance.optionAutoFocus );

		// Stored as 1 or 0 and saved immediately, rather than waiting for the popup to close.
		PlayerPrefs.SetInt("OptionAutoFocus"	, GameManager.Instance.optionAutoFocus ? 1 : 0);
		PlayerPrefs.Save();

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}

	public void OnClickOptionShowShipTrail() {
		GameManager.Instance.optionShowShipTrail = !GameManager.Instance.optionShowShipTrail;

		spOptionShowShipTrail.gameObject.SetActive( GameManager.Instance.optionShowShipTrail );

		PlayerPrefs.SetInt("OptionShowShipTrail"	, GameManager.Instance.optionShowShipTrail ? 1 : 0);
		PlayerPrefs.Save();

		// The scene is refreshed right after the trail flag changes.
		UIManager.Instance.sceneBase.Refresh(false);

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}

	public void OnClickOptionBgmOn() {
		SoundManager.Instance.optionBgmOn = !SoundManager.Instance.optionBgmOn;
		// The running BGM is paused or resumed at once to match the new flag.
		if(!SoundManager.Instance.optionBgmOn) {
			SoundManager.Instance.PauseBgm();
		}
		else {
			SoundManager.Instance.ResumeBgm();
		}

		spOptionBgmOn.gameObject.SetActive( SoundManager.Instance.optionBgmOn );

		PlayerPrefs.SetInt("OptionBgmOn"	, SoundManager.Instance.optionBgmOn ? 1 : 0);
		PlayerPrefs.Save();

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}

	public void OnClickOptionEffectOn() {
		SoundManager.Instance.optionEffectOn = !SoundManager.Instance.optionEffectOn;

		spOptionEffectOn.gameObject.SetActive( SoundManager.Instance.optionEffectOn );

		PlayerPrefs.SetInt("OptionEffectOn"	, SoundManager.Instance.optionEffectOn ? 1 : 0);
		PlayerPrefs.Save();

		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}


	public void OnClickNotice() {
		// Only the last entry in gameNoticeInfos is shown; with no notices the button does
		// nothing.
		if(GameManager.Instance.gameNoticeInfos.Count > 0) {
			GameNoticeInfo gameNoticeInfo = GameManager.Instance.gameNoticeInfos[GameManager.Instance.gameNoticeInfos.Count - 1];
			
			GameObject noticePopupObj = UIManager.Instance.GetInstantPanelPopup( "UI", "NoticeEventPopup", true);
			noticePopupObj.SetActive(true);
			// Both "\\\\n" (text backslash-backslash-n) and "\\n" (text backslash-n) become real
			// line breaks. The longer form is replaced first; otherwise its trailing \n would be
			// replaced alone and a stray backslash would be left.
			noticePopupObj.GetComponent<NoticeEventPopup>().Init(null, null, gameNoticeInfo.notice_context.Replace("\\\\n", Environment.NewLine).Replace("\\n",Environment.NewLine));
		}
	}

	public void OnClickCafe() {
		Application.OpenURL("http://cafe.example/official");
	}

	public void OnClickCoupon() {
		GameObject couponPopupObj = UIManager.Instance.GetInstantPanelPopup( "UI", "CouponPopup", true);
		if(couponPopupObj != null) {
			couponPopupObj.SetActive(true);
			// The popup is given this object and "SetCouponNumber" by name to hand back the
			// entered code.
			couponPopupObj.GetComponent<CouponPopup>().Init(gameObject, "SetCouponNumber");
		}
	}

	public void SetCouponNumber( string _coupon ) {
		WWWForm requestForm = new WWWForm();

		requestForm.AddField("coupon", _coupon);

		// The reply is handled under "input_coupon" in ProcessNetworkMessage.
		NetworkManager.Instance.SendPacketToGameServer(this, "input_coupon", requestForm, true);
	}

	public void OnClickQuery() {
		// Both the mail subject and body carry ecrypted_accountno as set by the last Refresh.
		Application.OpenURL("mailto:support@studio.example?subject=%EC%9D%80%ED%95%98%EC%8B%9C%EB%8C%80%201%3A1%20%EB%AC%B8%EC%9D%98%20(%EA%B3%84%EC%A0%95%EB%B2%88%ED%98%B8%3A%20" + ecrypted_accountno + ")&body=%EC%9D%B4%EA%B3%B3%EC%97%90%20%EB%AC%B8%EC%9D%98%EB%82%B4%EC%9A%A9%EC%9D%84%20%EC%9E%85%EB%A0%A5%ED%95%98%EC%84%B8%EC%9A%94.%0A%0A%0A------------------------------------------%0A%EA%B3%84%EC%A0%95%EB%B2%88%ED%98%B8%3A%20" + ecrypted_accountno);
	}

	public void OnClickClearTutorial() {
		// Marks every tutorial step cleared and closes the popup without refreshing it.
		UIManager.Instance.sceneBase.SetTutorialAllCleared();
		OnClose();
	}


	public void OnClickContract() {
		Application.OpenURL("http://cafe.example/official/4");
	}

	/// <summary>
	/// Account deletion needs two confirmations: this popup calls OnClickRevokeOk, which opens the
	/// OKCancelPopupExit prefab that calls OnClickRevokeOkOk.
	/// </summary>
	public void OnClickRevoke() {
		GameObject okcancelpopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
        if( okcancelpopup != null ){
			okcancelpopup.SetActive(true);
            okcancelpopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickRevokeOk", null
					, "회원을 탈퇴하면 모든 계정정보가 삭제되며 복구가 불가능합니다.\n탈퇴를 진행하시겠습니까?");
		}
	}

	public void OnClickRevokeOk() {
		GameObject okcancelpopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopupExit", true);
        if( okcancelpopup != null ){
			okcancelpopup.SetActive(true);
            okcancelpopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickRevokeOkOk", null
					, "계정 삭제에 대한 최종확인입니다.\n이대로 탈퇴를 진행하시겠습니까?");
		}
	}

	public void OnClickRevokeOkOk() {
		WWWForm requestForm = new WWWForm();
		// auth is 1 for Google-linked accounts and 0 otherwise. The request goes to the login
		// server, and its reply is handled under "delete_account".
		if(GenericSingleton<UserInfo>.Instance.is_google_account) {
			requestForm.AddField("auth", 1);
		}
		else {
			requestForm.AddField("auth", 0 );
		}

		NetworkManager.Instance.SendPacketToLoginServer(this, "delete_account", requestForm, true);
	}


	public void OnClickLogout() {
		GameObject okcancelpopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
        if( okcancelpopup != null ){
			okcancelpopup.SetActive(true);
            okcancelpopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickLogoutOk", null
					, "계정을 로그아웃하고 앱을 재시작하시겠습니까?");
		}
	}

	public void OnClickLogoutOk() {
		// Play Games sign-out is called only while authenticated. This handler also serves as the
		// callback when check_account reports the id is tied to another account.
		if(Social.localUser.authenticated) {
			((PlayGamesPlatform)Social.Active).SignOut();
		}

		// SignInMode 0 and the cleared Google fields reset the account state before returning to
		// the Splash scene.
		PlayerPrefs.SetInt("SignInMode", 0);
		PlayerPrefs.Save();

		GenericSingleton<UserInfo>.Instance.is_google_account = false;
		GenericSingleton<UserInfo>.Instance.google_email = string.Empty;

		GameManager.Instance.ChangeScene("Splash", null, 0);
	}


	public void OnClickSignIn() {
		// SignInMode 2 is saved before authentication starts, whether or not it succeeds.
		PlayerPrefs.SetInt("SignInMode", 2);
		PlayerPrefs.Save();
		
		send_check_account = false;

		// Both branches fetch an ID token and send check_account at most once per attempt. When
		// not yet authenticated, Authenticate runs first, and a failed authentication sends
		// nothing.
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate(success => {
				if (success) {
					((PlayGamesLocalUser)Social.localUser).GetIdToken((idToken) => {
						if(!send_check_account) {
							send_check_account= true;

							WWWForm requestForm = new WWWForm();

							requestForm.AddField("osname", GenericSingleton<AppInfo>.Instance.osName);	// 안드로이드/IOS 구별용
							// The token is passed through Aes.EncryptString before being added to
							// the form.
							requestForm.AddField("idtoken", Aes.EncryptString(idToken) );

							NetworkManager.Instance.SendPacketToLoginServer(this, "check_account", requestForm, true);
						}
					});
				}
            });
		}
		else {
			((PlayGamesLocalUser)Social.localUser).GetIdToken((idToken) => {
				if(!send_check_account) {
					send_check_account= true;

					WWWForm requestForm = new WWWForm();

					requestForm.AddField("osname", GenericSingleton<AppInfo>.Instance.osName);	// 안드로이드/IOS 구별용
					requestForm.AddField("idtoken", Aes.EncryptString(idToken) );

					NetworkManager.Instance.SendPacketToLoginServer(this, "check_account", requestForm, true);
				}
			});
		}
	}

	public void OnDeleteAccountOk() {
		if(Social.localUser.authenticated) {
			((PlayGamesPlatform)Social.Active).SignOut();
		}

		// All local prefs are wiped, including SignInMode and every option flag, before the app
		// quits.
		PlayerPrefs.DeleteAll();
		Application.Quit();
	}


	public override void ProcessNetworkMessage( string order, JSONNode data ) {
		switch(order) {
			case "check_account":
				// ret 1 means linked: the email is stored and marks the account Google-linked
				// unless it is null, empty or the text "null". ret 2 shows a confirm popup that
				// leads to OnClickLogoutOk. Other values show nothing.
				if( data["ret"].AsInt > 0 ) {
					if(data["ret"].AsInt == 1) {	// 연동 성공
						GenericSingleton<UserInfo>.Instance.google_email = data["email"].Value;

						if(GenericSingleton<UserInfo>.Instance.google_email != null && GenericSingleton<UserInfo>.Instance.google_email != string.Empty && GenericSingleton<UserInfo>.Instance.google_email != "null") {
							GenericSingleton<UserInfo>.Instance.is_google_account = true;
						}
						else {
							GenericSingleton<UserInfo>.Instance.is_google_account = false;

							UIManager.Instance.ShowInstantMessage("구글 계정 연동에 실패했습니다.", 2);
						}

						// The popup is redrawn so the account tab shows the new link state.
						Refresh();
					}
					else if(data["ret"].AsInt == 2) {	// 이미 다른 계정에 연동됨
						GameObject confirmobject = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem", true);
						if(confirmobject != null) {
							confirmobject.SetActive(true);
							confirmobject.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickLogoutOk"
								, "이미 다른 계정에 연동된 아이디입니다.\n계정을 로그아웃합니다.");
						}
					}
				}
			break;
		case "delete_account":
			// ret above 0 shows a goodbye popup whose OK runs OnDeleteAccountOk. ret 0 shows the
			// linked-account message, and any other negative value shows a generic error.
			if( data["ret"].AsInt > 0 ) {
				GameObject confirmobject = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem", true);
				if( confirmobject != null ){
					confirmobject.SetActive(true);
					confirmobject.GetComponent<ConfirmPopup>().Init(gameObject, "OnDeleteAccountOk"
							, "이용해 주셔서 감사합니다.\n탈퇴가 완료되었으며 앱을 종료합니다.");
				}
			}
			else {
				int retValue = data["ret"].AsInt;
				if(retValue == 0) {
					GameObject confirmobject = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem", true);
					if(confirmobject != null) {
						confirmobject.SetActive(true);
						confirmobject.GetComponent<ConfirmPopup>().Init(gameObject, null
								, "구글 계정에 연동된 아이디는 구글 계정에 로그인한 후 삭제할 수 있습니다.");
					}
				}
				else {
					GameObject confirmobject = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem", true);
					if(confirmobject != null) {
						confirmobject.SetActive(true);
						confirmobject.GetComponent<ConfirmPopup>().Init(gameObject, null
								, "오류가 발생하였습니다.\n잠시 후 다시 시도해주세요.");
					}
				}
			}
			break;
		case "input_coupon":
			if( data["ret"].AsInt > 0 ) {
				// On success, the server time difference and user data are updated from the reply
				// before the message is shown.
				GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

				GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);

				UIManager.Instance.ShowInstantMessage("쿠폰 보상을 수령하였습니다.\n메세지를 확인해 주세요.", 2);
			} else {
				// Each listed code maps to one message; a code not listed, such as -3, shows
				// nothing.
				int retValue = data["ret"].AsInt;
				if(retValue == 0) {
					UIManager.Instance.ShowInstantMessage("쿠폰이 일치하지 않거나 이벤트 기간이 지났습니다.", 2);
				} else if(retValue == -1) {
					UIManager.Instance.ShowInstantMessage("이미 보상을 수령하였습니다.", 2);
				} else if(retValue == -2) {
					UIManager.Instance.ShowInstantMessage("일시적인 오류가 발생하였습니다. 다시 시도해주세요.", 2);
				} else if(retValue == -10) {
					UIManager.Instance.ShowInstantMessage("잘못된 쿠폰 번호를 입력하였습니다. 5초간 입력이 제한됩니다.", 2);
				} else if(retValue == -11) {
					UIManager.Instance.ShowInstantMessage("5초 후에 다시 시도해주세요.", 2);
				} else if(retValue == -12) {
					UIManager.Instance.ShowInstantMessage("이미 소진된 쿠폰입니다.", 2);
				} else if(retValue == -13) {
					UIManager.Instance.ShowInstantMessage("이미 사용한 쿠폰입니다.", 2);
				}
			}
			break;
		default:
			// Orders not named here are passed to the base popup.
			base.ProcessNetworkMessage(order, data);
			break;
		}
	}
}
