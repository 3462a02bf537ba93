/*
 * Drives the running game through GameSession, sending messages to object paths and reading
 * labels, to check friend requests, profiles and visits, mock battles, rankings and fleet support
 * against the Rival. Every test starts its own session at the home base inside a using block and
 * builds any friendship it needs itself through BefriendRival or an accept. Paths are built from
 * the shared panel prefix. OpenFriendRequests must run before a step acts on FriendRow, because
 * that row exists only once a list is shown. The tests wait with WaitFor wherever the result
 * follows a server reply.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Between players: friends, other players' profiles, visits and mock battles, ranking and fleet
// support between friends. The other player is the Rival, who asks every new player to be friends.
public class SocialTests
{
	/// <summary>
	/// Every path below starts with this prefix; its trailing slash lets popup names be appended
	/// directly.
	/// </summary>
	const string Panel = "UI Root/InstantPanel/";
	const string Friends = Panel + "FriendPopup";
	/// <summary>
	/// Every friend row is a clone with this same name, so the lookup reaches only one of them. The
	/// tests use this path only while the list holds the Rival's single row; Row handles longer
	/// lists.
	/// </summary>
	const string FriendRow = Friends + "/svScrollView/FriendPopupFriendPanel(Clone)";
	const string Nickname = Panel + "NicknameClickPanel";
	const string Profile = Panel + "PlayerInfoPopup";
	const string Rank = Panel + "RankPopup";
	const string Support = Panel + "PopupSupport";
	/// <summary>
	/// Label of the short on-screen message that reports server replies; WaitMessage compares it
	/// exactly.
	/// </summary>
	const string Message = Panel + "InstantMessage/msgLabel";

	/// <summary>
	/// An identical text already on screen satisfies this at once, which is why
	/// AMockBattleIsForFriendsOnly clears the label before it expects the same refusal again.
	/// </summary>
	static void WaitMessage(GameSession game, string text) { game.WaitFor(() => game.Label(Message) == text); }

	// Opens the friends popup on its request tab, where the Rival's request waits.
	static void OpenFriendRequests(GameSession game)
	{
		game.Do("send UI Root/UI OnClickFriend");
		// The index picks the tab: in these tests 1 is the friend list, 2 the requests and 4 the
		// search.
		game.Do("send " + Friends + " SelectTabButton 2");
		// Later sends to FriendRow would find nothing until the list has been filled.
		game.WaitFor(() => game.Shows(FriendRow));
	}

	static void BefriendRival(GameSession game)
	{
		// Leaves the friends popup open; some callers close it with OnClose before they open
		// another popup.
		OpenFriendRequests(game);
		game.Do("send " + FriendRow + " OnClickAcceptBtn");
		WaitMessage(game, "친구 관계를 맺었습니다.");
	}

	// The row of a list whose nickname label reads that name (several rows share one path).
	static T Row<T>(string list, string nickname) where T : Component
	{
		// StartsWith also matches a label that carries text after the name. It returns null when
		// no row matches, and the WaitFor callers rely on that to wait until the list is filled.
		return GameObject.Find(list).GetComponentsInChildren<T>().FirstOrDefault(r => r.transform.Find("lbNickname").GetComponent<UILabel>().text.StartsWith(nickname));
	}

	[Fact]
	public void TheRivalsFriendRequestIsAccepted_ThenTheFriendIsDeleted()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Assert.Equal("1", game.Label("UI Root/UI/spFriendNew/lbFriendNewLabel")); // the new request, counted at login
			OpenFriendRequests(game);
			// Before acceptance, both the popup badge and the subtitle count the one pending
			// request.
			Assert.Equal("1", game.Label(Friends + "/spNewFriendRequest/lbNewFriendRequestLabel"));
			Assert.Equal("1", game.Label(Friends + "/lbSubTitleCount"));
			Assert.Equal("Rival", game.Label(FriendRow + "/lbNickname"));
			Assert.True(game.Shows(FriendRow + "/btnAccept"));

			game.Do("send " + FriendRow + " OnClickAcceptBtn");
			WaitMessage(game, "친구 관계를 맺었습니다.");
			// Accepting removes the request, so the request tab counts 0. The friend tab then
			// shows friends over its limit, 1 / 50.
			Assert.Equal("0", game.Label(Friends + "/lbSubTitleCount"));
			game.Do("send " + Friends + " SelectTabButton 1");
			Assert.Equal("1 / 50", game.Label(Friends + "/lbSubTitleCount"));
			Assert.Equal("Lv.3", game.Label(FriendRow + "/lbLevel"));
			Assert.Equal("0", game.Label(FriendRow + "/lbGiveCount"));

			// Deleting asks for confirmation; the row disappears only after OK and the server's
			// reply.
			game.Do("send " + FriendRow + " OnClickDeleteBtn");
			game.Do("send " + Panel + "OKCancelPopup OnClickOk");
			WaitMessage(game, "친구 관계가 취소되었습니다.");
			Assert.Equal("0 / 50", game.Label(Friends + "/lbSubTitleCount"));
			Assert.False(game.Shows(FriendRow));
		}
	}

	[Fact]
	public void AFoundPlayerIsAskedOnce_AndTheRequestIsWithdrawn()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenFriendRequests(game);
			// Denying the Rival's request empties tab 2; the Rival then shows up on tab 3.
			game.Do("send " + FriendRow + " OnClickDenyBtn");
			game.WaitFor(() => !game.Shows(FriendRow));
			game.Do("send " + Friends + " SelectTabButton 3");
			game.WaitFor(() => game.Shows(FriendRow));
			Assert.Equal("Rival", game.Label(FriendRow + "/lbNickname"));

			game.Do("send " + Friends + " SelectTabButton 4");
			// The lower-case, partial text "riv" still finds Rival, so the search is not an exact
			// nickname match.
			game.Do("input " + Friends + "/lbSearchNickname riv");
			game.Do("send " + Friends + " OnClickSearch");
			// The subtitle is checked as well, so that the row left over from tab 3 is not taken
			// for a search result.
			game.WaitFor(() => game.Shows(FriendRow) && game.Label(Friends + "/lbSubTitle") == "친구 찾기 목록 (");
			Assert.Equal("Rival", game.Label(FriendRow + "/lbNickname"));
			game.Do("send " + FriendRow + " OnClickRequestBtn");
			WaitMessage(game, "친구를 요청하였습니다.");
			// A second request to the same player is refused with a message and is not sent twice.
			game.Do("send " + FriendRow + " OnClickRequestBtn");
			WaitMessage(game, "이미 요청중입니다.");

			game.Do("send " + Friends + " SelectTabButton 2");
			Assert.Equal("Rival", game.Label(FriendRow + "/lbNickname"));
			Assert.False(game.Shows(FriendRow + "/btnAccept")); // one's own request waits for the other side
			// One's own request is withdrawn with the same deny button; the count reaching 0 shows
			// it is gone.
			game.Do("send " + FriendRow + " OnClickDenyBtn");
			game.WaitFor(() => game.Label(Friends + "/lbSubTitleCount") == "0");
		}
	}

	[Fact]
	public void TheRivalsProfileIsShown_AndItsBaseVisitedAndLeft()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenFriendRequests(game);
			// The row's profile tap opens the nickname panel, whose ShowProfile opens the full
			// profile popup.
			game.Do("send " + FriendRow + " OnClickProfile");
			game.Do("send " + Nickname + " OnClickShowProfile");
			// Waits on a value inside the achievement tab because the popup's labels are filled by
			// the reply.
			game.WaitFor(() => game.Shows(Profile + "/objTabPage1/achieveItem01/lbValue"));
			Assert.Equal("Rival", game.Label(Profile + "/lbNicknameLabel"));
			Assert.Equal("[60e5f5]LV.3[-]", game.Label(Profile + "/lbLevel"));
			Assert.Equal("Nebula", game.Label(Profile + "/lbEmpirename"));
			// The colour tags are stripped so that only the text is compared.
			Assert.Equal("방어력 300", game.Label(Profile + "/objTabPage1/achieveItem03/lbDesc").Replace("[9a9e9f]", "").Replace("[-]", ""));
			Assert.True(game.Shows(Profile + "/btnAddFriend"));
			game.Do("send " + Profile + " SelectTabButton 3");
			// Assert.Contains with a predicate passes if any ship item shows level 1.
			Assert.Contains(GameObject.Find(Profile + "/objTabPage3/svShipScrollView").GetComponentsInChildren<PlayerInfoPopupShipItem>(), s => s.lbLevel.text == "[60e5f5]LV.1[-]");

			game.Do("send " + Profile + " OnClickVisit");
			// Visiting sets GameManager's visit mode and shows a return button; the home UI then
			// shows the Rival's nickname and defense.
			game.WaitFor(() => GameManager.Instance.isVisitMode && game.Shows("UI Root/UI/objReturnBtn"));
			Assert.Equal("Rival", game.Label("UI Root/UI/lbPlayerNickname"));
			Assert.Equal("300", game.Label("UI Root/UI/lbDefensePoint"));
			// The visited base's defenses are read from VisitInfo, not UserInfo.
			Assert.Contains(GenericSingleton<VisitInfo>.Instance.defensesData.Values, d => d.unitid == 101 && d.unitcount == 10);

			game.Do("send UI Root/UI OnClickReturn");
			// Checking both the flag and the label waits until the home screen shows the player's
			// own nickname again.
			game.WaitFor(() => !GameManager.Instance.isVisitMode && game.Shows("UI Root/UI/lbPlayerNickname") && game.Label("UI Root/UI/lbPlayerNickname") == "Commander");
			Assert.False(game.Shows("UI Root/UI/objReturnBtn"));
		}
	}

	[Fact]
	public void AMockBattleIsForFriendsOnly()
	{
		using (var game = GameSession.AtHomeBase())
		{
			OpenFriendRequests(game);
			game.Do("send " + FriendRow + " OnClickProfile");
			game.Do("send " + Nickname + " OnClickExercises");
			// Without a friendship, the nickname panel refuses the mock battle with a message, and
			// no attack entry opens.
			WaitMessage(game, "모의전투은 같은 제국원이나 친구간에만 실시할 수 있습니다.");
			Assert.False(game.Shows(Panel + "PopupAttackEntry"));

			// The Rival leaves Nebula, its last member: two players in no empire are not in the same one.
			EmpireTests.AsRival("empire_withdraw", "empireno", "1");
			GameObject.Find(Message).GetComponent<UILabel>().text = ""; // the refusal is told again, not still on screen
			// With both players now outside any empire, the same refusal follows.
			game.Do("send " + FriendRow + " OnClickProfile");
			game.Do("send " + Nickname + " OnClickExercises");
			WaitMessage(game, "모의전투은 같은 제국원이나 친구간에만 실시할 수 있습니다.");
			Assert.False(game.Shows(Panel + "PopupAttackEntry"));
			game.Do("send " + FriendRow + " OnClickProfile");
			game.Do("send " + Nickname + " OnClickShowProfile");
			game.WaitFor(() => game.Label(Profile + "/lbNicknameLabel") == "Rival");
			// The profile popup's own button is checked too; no attack entry opens from it either.
			game.Do("send " + Profile + " OnClickExcersice");
			Assert.False(game.Shows(Panel + "PopupAttackEntry"));
			game.Do("send " + Profile + " OnClose");

			// The Rival's request is still on the request tab. Accepting it makes them friends,
			// after which the same steps from the friend tab open the attack entry.
			game.Do("send " + FriendRow + " OnClickAcceptBtn");
			WaitMessage(game, "친구 관계를 맺었습니다.");
			game.Do("send " + Friends + " SelectTabButton 1");
			game.Do("send " + FriendRow + " OnClickProfile");
			game.Do("send " + Nickname + " OnClickExercises");
			game.WaitFor(() => game.Shows(Panel + "PopupAttackEntry"));
		}
	}

	[Fact]
	public void TheRankingListsPlayersByPoints_WithLeagueRewardsWeeklyRewardsAndEmpires()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/UI OnClickRank");
			// Rows share one path, so each row is found by nickname. Waiting for Commander's row
			// waits until the list has arrived.
			game.WaitFor(() => Row<RankPopupPlayerItem>(Rank + "/objTabPage1/svRankAccumScrollView", "Commander") != null);
			// In the accumulated ranking, Rival is first and Commander second.
			Assert.Equal("1 위", Row<RankPopupPlayerItem>(Rank + "/objTabPage1/svRankAccumScrollView", "Rival").lbRankLabel.text);
			Assert.Equal("2 위", Row<RankPopupPlayerItem>(Rank + "/objTabPage1/svRankAccumScrollView", "Commander").lbRankLabel.text);

			game.Do("send " + Rank + " SelectTabButton 2");
			game.WaitFor(() => Row<RankPopupPlayerItem>(Rank + "/objTabPage2/svRankScrollView", "Rival") != null);
			// The weekly tab lists Rival with a score of 100.
			Assert.Equal("100", Row<RankPopupPlayerItem>(Rank + "/objTabPage2/svRankScrollView", "Rival").lbScore.text);
			Assert.Equal("주간 랭킹 순위", game.Label(Rank + "/lbSubTitle"));

			game.Do("send " + Rank + " SelectTabButton 3");
			// The league tab opens on 브론즈 견습 with a reward of 100 crystals, and the next-tier
			// button moves the selection to 브론즈 5.
			Assert.Equal("브론즈 견습", game.Label(Rank + "/objTabPage3/lbSelectedLeague"));
			Assert.Equal("100", game.Label(Rank + "/objTabPage3/lbSelectedLeagueRewardCrystal"));
			game.Do("send " + Rank + " OnClickNextLeagueTier");
			Assert.Equal("브론즈 5", game.Label(Rank + "/objTabPage3/lbSelectedLeague"));

			game.Do("send " + Rank + " SelectTabButton 4");
			game.WaitFor(() => game.Shows(Rank + "/objTabPage4/svRewardScrollView/RankPopupRankRewardItem(Clone)"));
			// Only the background sprite tells the player's own reward bracket apart; Single fails
			// if no item, or more than one, uses it.
			var mine = GameObject.Find(Rank + "/objTabPage4/svRewardScrollView").GetComponentsInChildren<RankPopupRankRewardItem>().Single(i => i.spBg.spriteName == "basic_popup_rainkinginfo2_back1");
			// Commander is second, so its bracket is the one from 2 to 10.
			Assert.Equal("2위 ~ 10위", mine.lbTitle.text);

			game.Do("send " + Rank + " SelectTabButton 5");
			game.WaitFor(() => game.Shows(Rank + "/objTabPage5/svEmpireRankScrollView/RankPopupEmpireItem(Clone)"));
			// With a single empire row, the path reaches Nebula at rank 1.
			Assert.Equal("Nebula", game.Label(Rank + "/objTabPage5/svEmpireRankScrollView/RankPopupEmpireItem(Clone)/lbEmpirename"));
			Assert.Equal("1 위", game.Label(Rank + "/objTabPage5/svEmpireRankScrollView/RankPopupEmpireItem(Clone)/lbRankLabel"));
		}
	}

	[Fact]
	public void AnIntroIsWrittenOnOnesOwnRankingRow_ATooLongOneIsRefused()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/UI OnClickRank");
			string list = Rank + "/objTabPage1/svRankAccumScrollView";
			game.WaitFor(() => Row<RankPopupPlayerItem>(list, "Commander") != null);
			var mine = Row<RankPopupPlayerItem>(list, "Commander");
			// Only one's own row shows the intro button; the Rival's button is hidden.
			Assert.False(Row<RankPopupPlayerItem>(list, "Rival").btnSetIntro.gameObject.activeSelf);

			// OnClickSetIntro alternates: the first call opens the input and the second submits
			// the typed text.
			mine.gameObject.SendMessage("OnClickSetIntro");
			mine.inputIntro.mInput.value = "은하의 평화를 지키는 사령관입니다";
			mine.gameObject.SendMessage("OnClickSetIntro");
			// The first text is 18 characters counting spaces (3+1+3+1+3+1+6), over the 12
			// allowed. The second is exactly 12 (5+1+6) and is accepted.
			WaitMessage(game, "소개말은 최대 12글자 이내여야 합니다.");

			mine.gameObject.SendMessage("OnClickSetIntro");
			mine.inputIntro.mInput.value = "반갑습니다 사령관입니다";
			mine.gameObject.SendMessage("OnClickSetIntro");
			WaitMessage(game, "소개말을 변경하였습니다.");
			// The row is looked up again on each poll. The null-conditional keeps the condition
			// false while no Commander row exists.
			game.WaitFor(() => Row<RankPopupPlayerItem>(list, "Commander")?.lbIntro.text == "반갑습니다 사령관입니다");
		}
	}

	[Fact]
	public void AFriendSendsTheShipsAskedFor_WhichAreSentBack()
	{
		using (var game = GameSession.AtHomeBase())
		{
			BefriendRival(game);
			game.Do("send UI Root/UI/bottomButtons OnClickSupport");
			game.WaitFor(() => game.Shows(Support + "/btnRequest"));
			game.Do("send " + Support + " OnClickRequest");
			// Picking the second ship item sends the request. The Rival, now a friend, fills it,
			// so the supported nickname and a full 10 / 10 appear.
			game.Do("send " + Panel + "PopupSupportSelectShipModal/shipItem02 OnClick");
			game.WaitFor(() => game.Label(Support + "/objSupported/lbSupportedNickname") == "Rival [60e5f5]Lv.3[-]");
			Assert.Equal("10 / 10", game.Label(Support + "/lbSupportTitleSub"));
			// The countdown is read just after the support starts; the pattern accepts 24:00:00 or
			// any second of 23:59.
			Assert.Matches("^(23:59:..|24:00:00)$", game.Label(Support + "/objSupported/lbSupportedTime"));

			game.Do("send " + Support + " OnClickReturn");
			// Returning the ships needs confirmation; afterwards the popup again shows that it
			// holds no support.
			game.Do("send " + Panel + "OKCancelPopup OnClickOk");
			game.WaitFor(() => game.Label(Support + "/spAlertTextBg/lbAlertText") == "지원 받은 함선이 없습니다.");
		}
	}

	[Fact]
	public void ShipsAskedOfNoFriendWaitAndTheRequestIsWithdrawn_AFriendsAskNeedsEnoughShips()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/UI/bottomButtons OnClickSupport");
			// Without a friend, the popup starts empty at 0 of 10.
			game.WaitFor(() => game.Label(Support + "/spAlertTextBg/lbAlertText") == "지원 받은 함선이 없습니다.");
			Assert.Equal("0 / 10", game.Label(Support + "/lbSupportTitleSub"));
			game.Do("send " + Support + " OnClickRequest");
			Assert.Equal("10", game.Label(Panel + "PopupSupportSelectShipModal/shipItem02/lbShipCount"));
			game.Do("send " + Panel + "PopupSupportSelectShipModal/shipItem02 OnClick");
			// Asked of no friend, the request waits: the alert shows it as pending with its count
			// of 10, until OnClickCancel withdraws it.
			WaitMessage(game, "함선 지원을 요청하였습니다.");
			Assert.Equal("지원 요청 중", game.Label(Support + "/spAlertTextBg/lbAlertText"));
			Assert.Equal("10", game.Label(Support + "/objSupported/lbSupportedShipCount"));
			game.Do("send " + Support + " OnClickCancel");
			game.WaitFor(() => game.Label(Support + "/spAlertTextBg/lbAlertText") == "지원 받은 함선이 없습니다.");
			game.Do("send " + Support + " OnClose");

			BefriendRival(game);
			game.Do("send " + Friends + " OnClose");
			game.Do("send UI Root/UI/bottomButtons OnClickSupport");
			string asked = Support + "/scrollView/PopupSupportRequested(Clone)";
			// Once they are friends, the Rival's own request for ships is listed in this popup.
			game.WaitFor(() => game.Shows(asked));
			Assert.Equal("1", game.Label(Support + "/lbScrollViewListCount"));
			Assert.Equal("Rival [60e5f5]Lv.3[-]", game.Label(asked + "/lbNickname"));
			Assert.Equal("10", game.Label(asked + "/lbShipCount"));
			game.Do("send " + asked + " OnClickSupport");
			// Answering is refused, because the player cannot yet cover the 10 ships asked for.
			Assert.Equal("지원할 함선이 부족합니다.", game.Label(Panel + "ConfirmPopup/label"));
		}
	}

	[Fact]
	public void AFriendsAskIsAnsweredWithOnesOwnFreeShips()
	{
		using (var game = GameSession.AtHomeBase())
		{
			BefriendRival(game);
			game.Do("send " + Friends + " OnClose");
			game.Do("send UI Root/UI/bottomButtons OnClickShipyard");
			string yard = Panel + "PopupShipyard";
			// Both the build panels and the production data must be loaded before the build button
			// is pressed.
			game.WaitFor(() => game.Shows(yard + "/objProducePage/shipSelectScrollView/ShipBuildPanel(Clone)") && GenericSingleton<UserInfo>.Instance.producesData.Count > 0);
			var fighter = GameObject.Find(yard).GetComponentsInChildren<ShipBuildPanel>().First(p => p.unitid == 102).transform.Find("btnBuildShip").gameObject;
			// Each press and release is one tap on the fighter's (unit 102) build button; five
			// taps are expected to queue five.
			for (int i = 0; i < 5; i++) { fighter.SendMessage("OnPress", true); fighter.SendMessage("OnPress", false); game.Do("wait 0.1"); }
			// Waits until the queue holds five fighters and has a production time set.
			game.WaitFor(() => GenericSingleton<UserInfo>.Instance.producesData[0].unitcount == 5 && GenericSingleton<UserInfo>.Instance.producesData[0].next_produce_time > 0);
			game.Do("send " + yard + " OnClickBuildNow");
			game.Do("send " + Panel + "OKCancelPopup OnClickOk");
			// Building now finishes after OK; the wait lasts until 10 fighters are free, the
			// number the Rival asked for.
			game.WaitFor(() => GenericSingleton<UserInfo>.Instance.unitsData[102].free_unit_count == 10);
			game.Do("send " + yard + " OnClose");

			game.Do("send UI Root/UI/bottomButtons OnClickSupport");
			string asked = Support + "/scrollView/PopupSupportRequested(Clone)";
			game.WaitFor(() => game.Shows(asked));
			game.Do("send " + asked + " OnClickSupport");
			// Carriage returns are removed so the label matches whatever the line ending.
			Assert.Equal("전투기 10대를 지원 보내시겠습니까?\n지원 보낸 함선은 24시간 동안 활동합니다.", game.Label(Panel + "OKCancelPopup/label").Replace("\r", ""));
			game.Do("send " + Panel + "OKCancelPopup OnClickOk");
			WaitMessage(game, "함선을 지원하였습니다.\n플레이어 경험치를 획득하였습니다.");
			// Answering removes the request from the list, and the 10 sent fighters leave the free
			// count at 0.
			Assert.Equal("0", game.Label(Support + "/lbScrollViewListCount"));
			game.WaitFor(() => GenericSingleton<UserInfo>.Instance.unitsData[102].free_unit_count == 0);
		}
	}
}
