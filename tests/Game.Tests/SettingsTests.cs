using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Tutorials and advice, settings and account, quit. The returning player "Commander" (adjutant 나츠)
// arrives at the home base to the server's notice; its device is signed in as a guest.
public class SettingsTests
{
	const string P = "UI Root/InstantPanel/";
	const string Setting = P + "SettingPopup";
	const string AccountPage = Setting + "/objTabPage1";
	const string Page = P + "TutorialFullscreenPopup";

	static UserInfo User { get { return GenericSingleton<UserInfo>.Instance; } }

	static void AtHomeBase(GameSession game)
	{
		// A longer limit, since a start goes through loading before the base.
		game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows("UI Root/UI"), 40);
	}

	// The app started again on the same device (its prefs kept), against the same server.
	static void Restart()
	{
		// Nothing from the last start is carried over except the prefs, which stand for the
		// device's storage.
		EngineHost.Reset();
		GameSession.ClearDataHolders();
		GamePlayer.Boot.Start();
	}

	// A tap on the full-screen tutorial page once it takes taps.
	static void TapPage(GameSession game)
	{
		game.Do("wait 0.8");
		game.Do("send " + Page + " OnClickBg");
	}

	// Closes the arrival's notice and daily reward until the given object shows.
	static void AfterArrival(GameSession game, string shown)
	{
		game.WaitFor(() => {
			// The checks run on every poll, so the popups are closed in whatever order and frame
			// they arrive.
			if (game.Shows(P + "NoticeEventPopup")) game.Do("send " + P + "NoticeEventPopup OnClickClose");
			if (game.Shows(P + "DailyRewardPopup")) game.Do("send " + P + "DailyRewardPopup OnClickBg");
			return game.Shows(shown);
		});
	}

	static void SignIn(GameSession game)
	{
		game.Do("send UI Root/UI OnClickSetting");
		game.Do("send " + Setting + " OnClickSignIn");
		game.WaitFor(() => game.Label(AccountPage + "/lbBtnGoogle") == "[dca3a3]구글 계정에 연동됨[-]");
	}

	[Fact]
	public void TheBackKeyClosesPopupsThenAsksAndQuits()
	{
		using (var game = GameSession.AtHomeBase())
		{
			string exit = "UI Root/InstantPanel/OKCancelPopupExit";
			// Each press closes one popup; the loop stops once the exit question shows, so no
			// extra press can cancel it.
			for (int i = 0; i < 5 && !game.Shows(exit); i++) game.Do("key Escape");
			Assert.Equal("게임을 종료하시겠습니까?", game.Label(exit + "/label"));
			// The question alone does not quit; only its OK does.
			Assert.False(GamePlayer.Boot.Quit);
			game.Do("send " + exit + " OnClickOk");
			Assert.True(GamePlayer.Boot.Quit);
		}
	}

	// The arrival's notice marks the settings NEW; the settings clear the mark, switch their tabs, show the notice
	// again (its written \n as a line break) and link the account to the device's Google user.
	[Fact]
	public void TheSettingsShowTheNoticeAndLinkTheAccountToGoogle()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Assert.True(game.Shows(P + "NoticeEventPopup"));
			Assert.Equal("NEW", game.Label("UI Root/UI/spSettingNew/lbSettingNewLabel"));
			game.Do("send " + P + "NoticeEventPopup OnClickClose");
			game.Do("send UI Root/UI OnClickSetting");
			// Opening the settings clears the NEW mark.
			Assert.False(game.Shows("UI Root/UI/spSettingNew"));
			Assert.Equal("설정", game.Label(Setting + "/lbTitle"));
			Assert.Equal("[97d9ea]3016200534[-]", game.Label(AccountPage + "/lbMemberNoLabel"));
			game.Do("send " + Setting + "/Tabs/Tab2 OnClickTabButton");
			Assert.False(game.Shows(AccountPage));
			Assert.Equal("함대 컨트롤 시 자동 포커스", game.Label(Setting + "/objTabPage2/lbOptionAutoFocus"));
			game.Do("send " + Setting + "/Tabs/Tab1 OnClickTabButton");
			game.Do("send " + Setting + " OnClickNotice");
			Assert.Equal("은하 전쟁에 오신 것을 환영합니다!" + System.Environment.NewLine + "이 서버는 개발용 대역입니다.", game.Label(P + "NoticeEventPopup/lbNotice"));
			game.Do("send " + P + "NoticeEventPopup OnClickClose");

			Assert.Equal("구글 계정 로그인", game.Label(AccountPage + "/lbBtnGoogle"));
			game.Do("send " + Setting + " OnClickSignIn");
			game.WaitFor(() => game.Label(AccountPage + "/lbBtnGoogle") == "[dca3a3]구글 계정에 연동됨[-]");
			Assert.Equal("idtoken-localuser@google.example", User.google_email);
			Assert.True(game.Shows(AccountPage + "/btnGoogleLogout"));
			Assert.Equal("로그아웃", game.Label(AccountPage + "/btnGoogleLogout/lbBtnGoogleLogout"));
			// The sign-in mode is kept on the device; logging out sets it back to 0.
			Assert.Equal(2, PlayerPrefs.GetInt("SignInMode"));
		}
	}

	// The options are kept on the device; the next start reads them back (the settings show them as they were left).
	[Fact]
	public void OptionsAreKeptOnTheDeviceAndReadBackAtTheNextStart()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/UI OnClickSetting");
			game.Do("send " + Setting + "/Tabs/Tab2 OnClickTabButton");
			Assert.True(game.Shows(Setting + "/objTabPage2/spOptionAutoFocus"));
			game.Do("send " + Setting + " OnClickOptionAutoFocus");
			game.Do("send " + Setting + " OnClickOptionShowShipTrail");
			Assert.False(game.Shows(Setting + "/objTabPage2/spOptionAutoFocus"));
			game.Do("send " + Setting + "/Tabs/Tab3 OnClickTabButton");
			game.Do("send " + Setting + " OnClickOptionBgmOn");
			Assert.False(game.Shows(Setting + "/objTabPage3/spOptionBgmOn"));
			// The option is written to the prefs at once, before any restart.
			Assert.Equal(0, PlayerPrefs.GetInt("OptionBgmOn"));

			Restart();
			AtHomeBase(game);
			Assert.False(GameManager.Instance.optionAutoFocus);
			Assert.False(SoundManager.Instance.optionBgmOn);
			game.Do("send UI Root/UI OnClickSetting");
			game.Do("send " + Setting + "/Tabs/Tab2 OnClickTabButton");
			Assert.False(game.Shows(Setting + "/objTabPage2/spOptionAutoFocus"));
			Assert.False(game.Shows(Setting + "/objTabPage2/spOptionShowShipTrail"));
			game.Do("send " + Setting + "/Tabs/Tab3 OnClickTabButton");
			Assert.False(game.Shows(Setting + "/objTabPage3/spOptionBgmOn"));
			// The option left untouched stays on, so the restart does not just turn everything
			// off.
			Assert.True(game.Shows(Setting + "/objTabPage3/spOptionEffectOn"));
		}
	}

	static void Revoke(GameSession game)
	{
		game.Do("send " + Setting + " OnClickRevoke");
		// Deletion asks twice; the system popup then gives either the refusal or the farewell.
		game.Do("send " + P + "OKCancelPopup OnClickOk");
		Assert.Equal("계정 삭제에 대한 최종확인입니다.\n이대로 탈퇴를 진행하시겠습니까?", game.Label(P + "OKCancelPopupExit/label"));
		game.Do("send " + P + "OKCancelPopupExit OnClickOk");
		game.WaitFor(() => game.Shows(P + "ConfirmPopupSystem"));
	}

	// A linked account logs out to the start and comes back as a guest; as such it cannot be deleted until it
	// signs in to Google again; then the deletion clears the device and ends the app.
	[Fact]
	public void ALinkedAccountIsDeletedOnlyWhenSignedInToGoogle()
	{
		using (var game = GameSession.AtHomeBase())
		{
			SignIn(game);
			game.Do("send " + Setting + " OnClickLogout");
			game.Do("send " + P + "OKCancelPopup OnClickOk");
			game.WaitFor(() => Application.loadedLevelName == "Loading" && game.Shows("UI Root/objGuestButton"));
			Assert.True(game.Shows("UI Root/objLoginButton"));
			Assert.Equal(0, PlayerPrefs.GetInt("SignInMode"));
			// The device keeps its UniqueID, so the guest login brings back the same account.
			game.Do("send UI Root OnClickGuestLogin");
			AtHomeBase(game);
			Assert.Equal("Commander", User.nickname);
			Assert.False(User.is_google_account);

			game.Do("send UI Root/UI OnClickSetting");
			Revoke(game);
			Assert.Equal("구글 계정에 연동된 아이디는 구글 계정에 로그인한 후 삭제할 수 있습니다.", game.Label(P + "ConfirmPopupSystem/label"));
			game.Do("send " + P + "ConfirmPopupSystem OnClickOk");
			game.Do("send " + Setting + " OnClickSignIn");
			game.WaitFor(() => User.is_google_account);
			Revoke(game);
			Assert.Equal("이용해 주셔서 감사합니다.\n탈퇴가 완료되었으며 앱을 종료합니다.", game.Label(P + "ConfirmPopupSystem/label"));
			Assert.False(GamePlayer.Boot.Quit);
			game.Do("send " + P + "ConfirmPopupSystem OnClickOk");
			Assert.True(GamePlayer.Boot.Quit);
			// The deletion removes the device's id, so the next start would make a new account.
			Assert.False(PlayerPrefs.HasKey("UniqueID"));
		}
	}

	// The account linked to Google on one phone is found from a new phone's Google sign-in, which offers to leave
	// the new phone's fresh account for it.
	[Fact]
	public void ALinkedAccountIsTakenOverOnANewDevice()
	{
		using (var game = GameSession.AtHomeBase())
		{
			SignIn(game);
			string uuid = PlayerPrefs.GetString("UniqueID");
			// Clearing the prefs makes the device look like a new phone.
			PlayerPrefs.DeleteAll();
			Restart();
			game.WaitFor(() => game.Shows(P + "ConfirmContractPopup"), 40);
			game.Do("send " + P + "ConfirmContractPopup OnClickOk");
			game.WaitFor(() => game.Shows("UI Root/objLoginButton"));
			game.Do("send UI Root OnClickLogin");
			game.WaitFor(() => game.Shows(P + "OKCancelPopupExit"));
			// The new phone was given a fresh account before Google was asked.
			Assert.NotEqual(uuid, PlayerPrefs.GetString("UniqueID"));
			Assert.Equal("구글 계정에 연동된 아이디가 있습니다.\n현재의 행성을 버리고 연동된 아이디로 로그인하시겠습니까?", game.Label(P + "OKCancelPopupExit/label"));
			game.Do("send " + P + "OKCancelPopupExit OnClickOk");
			game.WaitFor(() => game.Shows(P + "ConfirmPopupSystem"));
			game.Do("send " + P + "ConfirmPopupSystem OnClickOk");
			AtHomeBase(game);
			Assert.Equal("Commander", User.nickname);
			// Taking over writes the linked account's id back to the device.
			Assert.Equal(uuid, PlayerPrefs.GetString("UniqueID"));
			Assert.True(User.is_google_account);
		}
	}

	// The quest tutorial: the main adjutant talks (full screen, a tap each), a window points at the quest button,
	// whose tap ends the tutorial on the device; the rank tutorial follows once the quests close, and the settings skip it.
	[Fact]
	public void ATutorialGuidesStepByStepAndIsKeptClearedOnTheDevice()
	{
		using (var game = new GameSession("Commander", GameSession.ReturningDevice("quest", "rank")))
		{
			AtHomeBase(game);
			game.WaitFor(() => game.Shows(Page + "/printingLabel"));
			Assert.Equal("나츠", game.Label(Page + "/lbTitle"));
			Assert.Equal("adjutantsay_ch001", GameObject.Find(Page + "/spAdjutantImage").GetComponent<UISprite>().spriteName);
			game.WaitFor(() => game.Label(Page + "/printingLabel/lbLabel") == "[aad7c0]퀘스트를 완료하면 보상을 받을 수 있어요.[-]");
			TapPage(game);
			game.WaitFor(() => game.Label(Page + "/printingLabel/lbLabel") == "[aad7c0]매일 바뀌는 일일 퀘스트도 있어요.[-]");
			TapPage(game);
			game.WaitFor(() => game.Shows(P + "TutorialWindowUp"));
			Assert.False(game.Shows(Page));
			Assert.Equal("[aad7c0]퀘스트 버튼을 누르세요.[-]", game.Label(P + "TutorialWindowUp/lbText"));
			// The tutorial counts as cleared only once the quest button is tapped.
			Assert.Equal(0, PlayerPrefs.GetInt("Tutorial_quest"));
			game.Do("send UI Root/UI OnClickQuest");
			game.Do("wait 0.1");
			Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_quest"));
			Assert.False(game.Shows(P + "TutorialWindowUp"));

			game.Do("send " + P + "QuestPopup OnClose");
			game.WaitFor(() => game.Shows(Page) && game.Label(Page + "/printingLabel/lbLabel") == "[aad7c0]다른 통치자들과 순위를 겨뤄 보세요.[-]");
			game.Do("send UI Root/UI OnClickSetting");
			Assert.Equal("튜토리얼 통과", game.Label(AccountPage + "/btnClearTutorial/lbBtnClearTutorial"));
			game.Do("send " + Setting + " OnClickClearTutorial");
			game.Do("wait 0.1");
			// Skipping from the settings marks the rank tutorial cleared just as finishing it
			// does.
			Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_rank"));
			Assert.False(game.Shows(Page));
		}
	}

	// The first-skill-card and level-5 tutorials each ask the server for their gift, which arrives in the inbox
	// (the tutorial points at its reward button); started again mid-way, the tutorials ask again, are refused (given
	// once) and close themselves.
	[Fact]
	public void TutorialGiftsArriveByMailOnce()
	{
		GameSession game;
		// Only the server started by this constructor gets the level; finally clears the variable
		// even if construction fails.
		System.Environment.SetEnvironmentVariable("GAMESERVER_USERLEVEL", "5");
		try { game = new GameSession("Commander", GameSession.ReturningDevice("firstskillcard", "congratulationplayer5")); }
		finally { System.Environment.SetEnvironmentVariable("GAMESERVER_USERLEVEL", null); }
		using (game)
		{
			AtHomeBase(game);
			AfterArrival(game, Page); // the notice and the daily reward come first, while the gifts are asked for
			game.WaitFor(() => game.Label(Page + "/printingLabel/lbLabel") == "[aad7c0]첫 승리를 축하해요! 선물을 보내 드렸어요.[-]");
			TapPage(game);
			game.WaitFor(() => game.Shows(P + "TutorialWindowUp"));
			Assert.Equal("[aad7c0]메일함을 여세요.[-]", game.Label(P + "TutorialWindowUp/lbText"));
			game.Do("send UI Root/UI OnClickMail");
			game.WaitFor(() => game.Shows(P + "TutorialArrowBottom"));
			Assert.Equal("[aad7c0]보상 받기 버튼을 누르세요.[-]", game.Label(P + "TutorialArrowBottom/lbText"));
			string popup = P + "MessagePopup";
			game.Do("send " + popup + " SelectTabButton 3");
			game.WaitFor(() => game.Shows(popup + "/objTabPage3/svMessageScrollView/MessagePopupMessagePanel(Clone)"));
			var rows = GameObject.Find(popup).GetComponentsInChildren<MessagePopupMessagePanel>();
			// The level-5 gift is here, but only the skill-card gift is taken.
			Assert.Equal("레벨 5 달성 축하", rows.Single(m => m.message_type == 97).lbTitle.text);
			rows.Single(m => m.message_type == 99).SendMessage("OnClickReward");
			game.WaitFor(() => game.Shows(P + "AdjutantAcquireSkillcardPopup"));
			// Taking the gift does not clear the tutorial, so the restart below finds it still
			// open.
			Assert.Equal(0, PlayerPrefs.GetInt("Tutorial_firstskillcard"));

			Restart();
			AtHomeBase(game);
			// Asked again, the server refuses the given gifts and both tutorials mark themselves
			// cleared.
			game.WaitFor(() => PlayerPrefs.GetInt("Tutorial_firstskillcard") == 1 && PlayerPrefs.GetInt("Tutorial_congratulationplayer5") == 1);
			Assert.False(game.Shows(Page));
		}
	}

	// The advice on debris comes after the arrival's messages: a full-screen page, then a window that the tap on
	// the debris itself closes.
	[Fact]
	public void AdviceOnDebrisLeadsToTheDebris()
	{
		using (var game = GameSession.AtHomeBase())
		{
			string advice = P + "AdviceFullscreenPopup";
			AfterArrival(game, advice + "/printingLabel");
			Assert.Equal("안내원", game.Label(advice + "/lbTitle"));
			Assert.Equal("tutorial_guidech2-2", GameObject.Find(advice + "/spGuideImage").GetComponent<UISprite>().spriteName);
			game.WaitFor(() => game.Label(advice + "/printingLabel/lbLabel") == "[aad7c0]Commander 사령관님, 기지 주변에 잔해가 떠 있습니다.[-]");
			game.Do("send " + advice + " OnClickBg");
			Assert.False(game.Shows(advice));
			Assert.Equal("[aad7c0]잔해를 선택해 수거하면 자원을 얻을 수 있습니다.[-]", game.Label(P + "AdviceWindowBottom/lbText"));
			// Taps the debris object itself; its window closes without a further tap.
			GameObject.Find("UI Root/Space").GetComponentsInChildren<DefenseSpaceObject>().First(o => o.unitid == 9997).SendMessage("OnClick");
			game.Do("wait 0.1");
			Assert.False(game.Shows(P + "AdviceWindowBottom"));
		}
	}
}
