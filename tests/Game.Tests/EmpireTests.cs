/*
 * Drives the empire popups through the whole game client, typing commands and waiting on what the
 * screen shows, with every request served by the local server process that GameSession starts. The
 * Rival has no client of his own, so AsRival posts his requests (join, accept, yield) straight to
 * that server, and the Commander's screen picks them up the next time a popup is opened.
 * OpenEmpire must run first in every flow: it waits until the client's status request has been
 * answered. RuleNebula builds on it to make the Commander emperor of Nebula, and Members and
 * ChatLines read the results back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using SimpleJSON;
using UnityEngine;
using Xunit;

// Empires: founding one with its mark, its chat (messages, notice, shared reports), joining one, and its management
// (intro, mark, members, ministers, applicants, leaving). The Rival leads the server's first empire, "Nebula".
public class EmpireTests
{
	/// <summary>
	/// Scene paths of the popups and the shared instant message label; every command and check
	/// below builds on them.
	/// </summary>
	const string Chat = "UI Root/InstantPanel/PopupEmpireChat";
	const string Manage = "UI Root/InstantPanel/PopupEmpireManage";
	const string Mark = "UI Root/InstantPanel/PopupEmpireMarkSetupModal";
	const string Input = "UI Root/InstantPanel/CustomInputPopup";
	const string OkCancel = "UI Root/InstantPanel/OKCancelPopup";
	const string Message = "UI Root/InstantPanel/InstantMessage/msgLabel";

	/// <summary>
	/// Set before the session starts, because the server process takes its environment from this
	/// process when it is launched; the finally block clears it so the other tests run at the
	/// default level.
	/// </summary>
	[Fact]
	public void AFoundedEmpireCarriesItsMarkAndItsChatCarriesMessagesTheNoticeAndSharedReports()
	{
		Environment.SetEnvironmentVariable("GAMESERVER_USERLEVEL", "10"); // founding an empire needs level 10
		try
		{
			using (var game = GameSession.AtHomeBase())
			{
				OpenEmpire(game);
				game.Do("send " + Chat + " OnClickEmpireCreate");
				game.Do("input " + Chat + "/objCreatePage/inputLabelCreatePageEmpireName/mInput Orion");
				game.Do("input " + Chat + "/objCreatePage/inputLabelCreatePageEmpireIntroduce/mInput 함께 은하를 지켜요");
				// The mark modal's first mark is picked, then the first colour on its second tab;
				// the assertion below checks the pattern sprite this yields.
				game.Do("send " + Chat + " OnClickChangeMark");
				game.WaitFor(() => game.Shows(Mark + "/trContext/MarkScrollView"));
				game.Do("send " + Mark + "/trContext/MarkScrollView/EmpireMarkSelector(Clone) OnClick");
				game.Do("send " + Mark + "/trContext/TabButtonGroup/Tab2 OnClickTabButton");
				game.Do("send " + Mark + "/trContext/ColorScrollView/EmpireColorSelector(Clone) OnClick");
				game.Do("send " + Mark + " OnClickConfirm");
				game.Do("send " + Chat + " OnClickEmpireCreateNow");
				game.WaitFor(() => game.Shows(Chat + "/objChatPage"));
				// The expected texts keep the labels' trailing spaces and bracket exactly as the
				// client builds them.
				Assert.Equal("Orion ( ", game.Label(Chat + "/lbEmpireName"));
				Assert.Equal("1 / 20 ", game.Label(Chat + "/objChatPage/lbEmpireMemberCount"));
				Assert.Equal("mark_pattern_1_1", GameObject.Find(Chat + "/empireMark/spPattern").GetComponent<UISprite>().spriteName);
				// A positive empireno shows the client stored the new empire the server gave back.
				Assert.True(GenericSingleton<UserInfo>.Instance.empireno > 0);

				game.Do("input " + Chat + "/objChatPage/inputLabelChat/mInput 반갑습니다");
				game.Do("send " + Chat + " OnClickSendMessage");
				game.WaitFor(() => ChatLines(game).Contains("[ffd92a]반갑습니다[-]")); // the emperor's colour

				// OnClickChangeNotice is sent twice: the first tap opens the notice for editing
				// and the second saves the typed text.
				game.Do("send " + Chat + " OnClickChangeNotice");
				game.Do("input " + Chat + "/objChatPage/inputEmpireNotice/mInput 매일 접속!");
				game.Do("send " + Chat + " OnClickChangeNotice");
				game.WaitFor(() => game.Label(Message) == "공지를 변경하였습니다.");

				// The argument goes to the chat's report handler; the test only checks that a
				// report panel appears in the chat with the sender's nickname.
				game.Do("send " + Chat + " SendReportMessage 7"); // a report panel's share button
				game.WaitFor(() => game.Shows(Chat + "/objChatPage/scrollViewMessage/EmpireChatMessagePanel(Clone)/EmpireChatMessageReportPanel(Clone)"));
				Assert.Equal("Commander", game.Label(Chat + "/objChatPage/scrollViewMessage/EmpireChatMessagePanel(Clone)/EmpireChatMessageReportPanel(Clone)/lbNickname"));
			}
		}
		finally { Environment.SetEnvironmentVariable("GAMESERVER_USERLEVEL", null); }
	}

	/// <summary>
	/// Runs at the default user level, which is below 10, so founding is refused with the level
	/// message and the test moves on to joining.
	/// </summary>
	[Fact]
	public void BelowLevel10NoEmpireIsFoundedAndAnEmpireFoundBySearchIsAskedToJoinOnlyOnce()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenEmpire(game);
			game.Do("send " + Chat + " OnClickEmpireCreate");
			game.Do("input " + Chat + "/objCreatePage/inputLabelCreatePageEmpireName/mInput Orion");
			game.Do("send " + Chat + " OnClickEmpireCreateNow");
			Assert.Equal("플레이어 레벨 10 이상에서 제국을 생성할 수 있습니다.", game.Label(Message));

			game.Do("send " + Chat + " OnClickBackButton");
			game.Do("send " + Chat + " OnClickEmpireJoin");
			string panel = Chat + "/objJoinPage/scrollViewEmpireList/PopupEmpireChatEmpirePanel(Clone)";
			game.WaitFor(() => game.Shows(panel));
			// A search for "zzz" matches no empire, so the list panel disappears; lowercase "neb"
			// is expected to find "Nebula" again.
			game.Do("input " + Chat + "/objJoinPage/inputLabelJoinPageEmpireSearch/mInput zzz");
			game.Do("send " + Chat + " OnClickSearchEmpire");
			game.WaitFor(() => !game.Shows(panel));
			game.Do("input " + Chat + "/objJoinPage/inputLabelJoinPageEmpireSearch/mInput neb");
			game.Do("send " + Chat + " OnClickSearchEmpire");
			game.WaitFor(() => game.Shows(panel));
			Assert.Equal("Nebula", game.Label(panel + "/lbEmpireName"));
			Assert.Equal("1 / 20", game.Label(panel + "/lbEmpireMemberCount"));

			game.Do("send " + panel + " OnClickRequestBtn");
			game.Do("input " + Input + "/inputLabel/mInput 받아주세요");
			game.Do("send " + Input + " OnClickOk");
			// After the request succeeds the input popup is closed; the second tap opens it again,
			// and OK without a message is refused as a repeated request.
			game.WaitFor(() => game.Label(Message) == "가입을 요청하였습니다. 제국장이 수락할 때까지 기다려 주세요.");
			Assert.False(game.Shows(Input));
			game.Do("send " + panel + " OnClickRequestBtn");
			game.Do("send " + Input + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "이미 가입을 요청한 제국입니다.");
		}
	}

	/// <summary>
	/// RuleNebula leaves the Commander as emperor on Nebula's info page, with the Rival as the only
	/// other member.
	/// </summary>
	[Fact]
	public void AnEmperorSetsTheIntroAndMarkAppointsAMinisterAndLeaves()
	{
		using (var game = GameSession.AtHomeBase())
		{
			RuleNebula(game);
			// The intro works like the notice: the first tap opens it for editing and the second
			// saves it.
			game.Do("send " + Manage + " OnClickEditEmpireIntro");
			game.Do("input " + Manage + "/objTabPage1/inputEmpireIntro/mInput 새 황제의 제국");
			game.Do("send " + Manage + " OnClickEditEmpireIntro");
			game.WaitFor(() => game.Label(Message) == "제국 소개글을 변경하였습니다.");

			game.Do("send " + Manage + " OnClickEditEmpireMark");
			game.WaitFor(() => game.Shows(Mark + "/trContext/MarkScrollView"));
			// The first colour on the mark modal's third tab is chosen, and the test expects it to
			// make the mark's pattern black.
			game.Do("send " + Mark + "/trContext/TabButtonGroup/Tab3 OnClickTabButton");
			game.Do("send " + Mark + "/trContext/ColorScrollView/EmpireColorSelector(Clone) OnClick");
			game.Do("send " + Mark + " OnClickConfirm");
			game.WaitFor(() => game.Label(Message) == "제국 마크를 변경하였습니다.");
			Assert.Equal(Color.black, GameObject.Find(Manage + "/objTabPage1/empireMark/spPattern").GetComponent<UISprite>().color);

			game.Do("send " + Manage + "/trContext/TabButtonGroup/Tab2 OnClickTabButton");
			string rival = Members(game);
			game.Do("send " + rival + " OnClickSet");
			game.Do("send UI Root/InstantPanel/MemberClickPanel OnClickMinisterAppoint");
			game.Do("send " + OkCancel + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "총리를 임명하였습니다.");
			// The row's place label changes to the minister title after the appointment.
			Assert.Equal("[81979f]총리[-]", game.Label(rival + "/lbPlace"));

			game.Do("send " + Manage + "/trContext/TabButtonGroup/Tab1 OnClickTabButton");
			// For a member the join button reads as leaving, so the same OnClickEmpireJoin handler
			// now leaves the empire.
			Assert.Equal("탈퇴하기", game.Label(Manage + "/objTabPage1/btnEmpireJoin/lbBtnEmpireJoin"));
			game.Do("send " + Manage + " OnClickEmpireJoin");
			game.Do("send " + OkCancel + " OnClickOk");
			// Leaving is complete once empireno is back to 0 and both empire popups have closed.
			game.WaitFor(() => GenericSingleton<UserInfo>.Instance.empireno == 0 && !game.Shows(Manage) && !game.Shows(Chat));
		}
	}

	[Fact]
	public void AnEmperorFiresDeniesAcceptsAndYieldsAndThenRulesNoMore()
	{
		using (var game = GameSession.AtHomeBase())
		{
			RuleNebula(game);
			game.Do("send " + Manage + "/trContext/TabButtonGroup/Tab2 OnClickTabButton");
			// Fires the Rival; the member count then drops back to 1 of 20, the Commander alone.
			game.Do("send " + Members(game) + " OnClickSet");
			game.Do("send UI Root/InstantPanel/MemberClickPanel OnClickFire");
			game.Do("send " + OkCancel + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "제국원을 추방하였습니다.");
			Assert.Equal("1 / 20 ", game.Label(Manage + "/objTabPage2/lbPage2EmpireMemberCount"));

			string applicant = Manage + "/objTabPage3/scrollViewApplyList/PopupEmpireManageMemberPanel(Clone)";
			// Each pass has the Rival apply again, reopens the info page so the applicant list is
			// loaded afresh, and answers once: deny first, then accept, which makes the Rival a
			// member again for the yield below.
			foreach (var answer in new[] { ("OnClickJoinDeny", "가입을 거부하였습니다."), ("OnClickJoinAccept", "가입을 수락하였습니다.") })
			{
				AsRival("empire_join_request", "empireno", "1", "message", "다시 받아주세요");
				game.Do("send " + Manage + " OnClose");
				game.Do("send " + Chat + " OnClickEmpireInfo");
				game.WaitFor(() => game.Shows(Manage + "/objTabPage1/playerInfoEmperor"));
				game.Do("send " + Manage + "/trContext/TabButtonGroup/Tab3 OnClickTabButton");
				game.WaitFor(() => game.Shows(applicant));
				Assert.Equal("다시 받아주세요", game.Label(applicant + "/lbMessage"));
				game.Do("send " + applicant + " " + answer.Item1);
				game.WaitFor(() => game.Label(Message) == answer.Item2);
				Assert.False(game.Shows(applicant));
			}

			game.Do("send " + Manage + "/trContext/TabButtonGroup/Tab2 OnClickTabButton");
			string rival = Members(game);
			game.Do("send " + rival + " OnClickSet");
			game.Do("send UI Root/InstantPanel/MemberClickPanel OnClickEmperorYield");
			game.Do("send " + OkCancel + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "황제직을 양도하였습니다.");
			Assert.Equal("[dacb1e]황제[-]", game.Label(rival + "/lbPlace"));
			// Once the throne is yielded, the Rival's row loses its set button, and the
			// Commander's info page no longer shows the mark editing button.
			Assert.False(game.Shows(rival + "/btnSet"));
			game.Do("send " + Manage + "/trContext/TabButtonGroup/Tab1 OnClickTabButton");
			Assert.Equal("Rival", game.Label(Manage + "/objTabPage1/playerInfoEmperor/lbNickname"));
			Assert.False(game.Shows(Manage + "/objTabPage1/btnEditEmpireMark")); // no longer rules: no intro or mark editing
		}
	}

	static void OpenEmpire(GameSession game)
	{
		// Called at the start of every flow; other handlers should not be driven until the client
		// has its empire status.
		game.Do("send UI Root/UI OnClickEmpire");
		game.WaitFor(() => game.Shows(Chat + "/objIntroPage"));
		game.Do("wait 1"); // get_empire_status is asked 0.2 s after opening
		// Reads the private network_waiting flag of the chat popup by reflection and waits until
		// it turns false, so no tap can overtake the reply to the status request.
		var waiting = typeof(PopupFullscreen).GetField("network_waiting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		game.WaitFor(() => !(bool)waiting.GetValue(GameObject.Find(Chat).GetComponent<PopupEmpireChat>())); // answered: in no empire
	}

	// The Commander asks to join Nebula from its info page; the Rival takes him in and hands him the throne.
	// Ends on his empire's info page.
	static void RuleNebula(GameSession game)
	{
		OpenEmpire(game);
		// Opens Nebula's info page from the join list, checks that the Rival rules it and that the
		// button offers joining, then sends the join request with a message.
		game.Do("send " + Chat + " OnClickEmpireJoin");
		string panel = Chat + "/objJoinPage/scrollViewEmpireList/PopupEmpireChatEmpirePanel(Clone)";
		game.WaitFor(() => game.Shows(panel));
		game.Do("send " + panel + " OnClickEmpire");
		game.WaitFor(() => game.Shows(Manage) && game.Label(Manage + "/objTabPage1/lbEmpireName") == "Nebula");
		Assert.Equal("가입하기", game.Label(Manage + "/objTabPage1/btnEmpireJoin/lbBtnEmpireJoin"));
		Assert.Equal("Rival", game.Label(Manage + "/objTabPage1/playerInfoEmperor/lbNickname"));
		game.Do("send " + Manage + " OnClickEmpireJoin");
		game.Do("input " + Input + "/inputLabel/mInput 받아주세요");
		game.Do("send " + Input + " OnClickOk");
		game.WaitFor(() => game.Label(Message) == "가입을 요청하였습니다. 제국장이 수락할 때까지 기다려 주세요.");

		// The Rival must accept the Commander before he can hand him the throne, so the two
		// requests run in this order, both for empire 1.
		string me = GenericSingleton<UserInfo>.Instance.accountno.ToString();
		AsRival("empire_join_accept", "empireno", "1", "accountno", me);
		AsRival("empire_emperor_yield", "empireno", "1", "accountno", me);
		// Both popups are closed and opened again so the client reloads the empire, now as its
		// ruler; the welcome line in the chat shows that this reload has happened.
		game.Do("send " + Manage + " OnClose");
		game.Do("send " + Chat + " OnClose");
		game.Do("wait 0.5");
		game.Do("send UI Root/UI OnClickEmpire");
		game.WaitFor(() => ChatLines(game).Contains("[ffffff]어서 오세요, 통치자님![-]"));
		game.Do("send " + Chat + " OnClickEmpireInfo");
		game.WaitFor(() => game.Shows(Manage + "/objTabPage1/playerInfoEmperor") && game.Label(Manage + "/objTabPage1/playerInfoEmperor/lbNickname") == "Commander");
	}

	// The Rival's row on the members tab.
	static string Members(GameSession game)
	{
		// Waits for a member row and checks it is the Rival's, so the commands sent to it act on
		// him.
		string row = Manage + "/objTabPage2/scrollViewMemberList/PopupEmpireManageMemberPanel(Clone)";
		game.WaitFor(() => game.Shows(row));
		Assert.Equal("Rival", game.Label(row + "/lbNickname"));
		return row;
	}

	static string[] ChatLines(GameSession game)
	{
		GameObject view = GameObject.Find(Chat + "/objChatPage/scrollViewMessage");
		// Returns an empty array while the chat page isn't built, so WaitFor conditions that use
		// it can be checked safely before then.
		return view == null ? new string[0] : view.GetComponentsInChildren<EmpireChatMessagePanel>().Select(p => p.lbMessage.text).ToArray();
	}

	// The other player's own taps (there is no second client here): an order to the login server as the Rival.
	internal static JSONNode AsRival(string order, params string[] fields)
	{
		// The current Unix time is appended to both the uuid and the order before each is
		// encrypted; the version field is sent as is.
		string time = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		var form = new Dictionary<string, string> { ["uuid"] = Aes.EncryptString("rival:" + time), ["order"] = Aes.EncryptString(order + ":" + time), ["version"] = "38" };
		// Extra fields come as name/value pairs; a last name without a value is skipped because
		// the loop needs i + 1 in range.
		for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		// The proxy is turned off because http_proxy already holds the local server's address,
		// which the form is posted to directly; the call blocks on Result and returns the reply's
		// "result" node.
		using (var http = new HttpClient(new HttpClientHandler { UseProxy = false })) // straight to the servers' stand-in
			return JSON.Parse(http.PostAsync(Environment.GetEnvironmentVariable("http_proxy") + "/login.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result)["result"];
	}
}
