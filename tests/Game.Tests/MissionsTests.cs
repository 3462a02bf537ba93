using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Missions, explore, empire subjugation and the map editor.
public class MissionsTests
{
	const string Panel = "UI Root/InstantPanel/";
	const string Mission = Panel + "PopupMission";
	const string Modal = Panel + "PopupMissionPlayModal";
	const string Explore = Panel + "PopupExplore";
	const string Stage = Panel + "ExploreStagePopup";
	const string Message = Panel + "InstantMessage/msgLabel";
	const string Confirm = Panel + "ConfirmPopup/label";

	// Selects the base's unit of that id (as a tap on it) and taps one of its bottom buttons.
	static void Open(GameSession game, int unitid, string button)
	{
		GameObject.Find("UI Root/Space").GetComponentsInChildren<DefenseSpaceObject>().First(o => o.unitid == unitid).gameObject.SendMessage("OnClick");
		game.Do("wait 0.1");
		// The button must be at its shown height (-216) before the tap is sent, so the row laid
		// out for the selected unit is the one tapped.
		Assert.Equal(-216f, GameObject.Find("UI Root/UI/bottomButtons/trAnchor/" + button + "Btn").transform.localPosition.y);
		game.Do("send UI Root/UI/bottomButtons OnClick" + button);
	}

	// The attack entry of a stage: two fighters in the fleet, the search, the first adjutant offered.
	static void Attack(GameSession game)
	{
		string entry = Panel + "PopupAttackEntry", ships = entry + "/mUI/AttackEntryFreeShips(Clone)/FreeShip102";
		string adjutant = Panel + "AttackEntryAdjutantSelectPopup/ScrollView/AttackEntryAdjutantSelectItem(Clone)";
		game.WaitFor(() => game.Shows(ships + "/Ship"));
		// Each repeat click adds one fighter: two in all.
		game.Do("send " + ships + " OnRepeatClick");
		game.Do("send " + ships + " OnRepeatClick");
		game.Do("send " + entry + " OnClickSearchEnemy");
		game.WaitFor(() => game.Shows(adjutant));
		game.Do("send " + adjutant + " OnClickSelect");
	}

	// Back home from the battle scene before the battle starts: the explore popup opens again at the stage's explore.
	static void Home(GameSession game)
	{
		game.WaitFor(() => game.Shows("UI Root/UI/objReadyBattleBtn"));
		// Going home before the battle starts.
		game.Do("send UI Root/UI OnClickGotoHome");
		game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows(Explore));
	}

	static string StagePath(int exploreid, int stageid)
	{
		// The stage number is padded to two digits. Example: StagePath(1000, 1) ends
		// "ExploreStages1000(Clone)/Stage01".
		return string.Format(Explore + "/objStages/ScrollSpace/ExploreStages{0}(Clone)/Stage{1:00}", exploreid, stageid);
	}

	// Briefing, two accidents with their choices, the adjutant; the mission runs, is completed at once for star
	// credits, and its report arrives in the messages.
	[Fact]
	public void AMissionIsPlannedRunAndCompletedAndItsReportArrivesInTheMessages()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Open(game, 1008, "Mission");
			string panel = Mission + "/scrollView/PopupMissionPanel(Clone)";
			game.WaitFor(() => game.Shows(panel + "/RequiredShips/PopupMissionPanelShip(Clone)"));
			Assert.Equal("수송선 호위", game.Label(panel + "/lbTitle"));
			Assert.Equal("1 / 1", game.Label(Mission + "/lbMissionCount"));
			game.Do("send " + panel + " OnClickPlay");
			Assert.Equal("[9ca4a7]아군 수송선을 안전하게 호위하세요.[-]", game.Label(Modal + "/lbDesc"));
			game.Do("send " + Modal + " OnClickBriefingConfirm");
			game.WaitFor(() => game.Label(Modal + "/lbAccidentTitle") == "임무 계획 (1/2)");
			Assert.Equal("[9ca4a7]수송선 항로에 해적이 나타났습니다.[-]", game.Label(Modal + "/lbAccidentDesc"));
			Assert.Equal("정면 돌파", game.Label(Modal + "/btnAccidentChoice1Label"));
			// The first accident's choice brings up the second accident (its choice label
			// changes). The choice that follows ends the planning and offers the adjutants.
			game.Do("send " + Modal + " OnClickChoice1");
			Assert.Equal("천천히 통과", game.Label(Modal + "/btnAccidentChoice1Label"));
			game.Do("send " + Modal + " OnClickChoice2");
			string adjutant = Panel + "MissionAdjutantSelectPopup/ScrollView/MissionAdjutantSelectItem(Clone)";
			Assert.Equal("나츠 [60e5f5]Lv.3[-]", game.Label(adjutant + "/lbName"));
			game.Do("send " + adjutant + " OnClickSelect");
			game.WaitFor(() => game.Label(Message) == "부관과 함대가 임무를 시작했습니다.");
			Assert.Equal("수행중", game.Label(panel + "/spMissionPlaying/lbMissionPlayingState"));
			Assert.Equal("0 / 1", game.Label(Mission + "/lbAdjutantCount"));
			Assert.Equal(3, GenericSingleton<UserInfo>.Instance.unitsData[102].free_unit_count);

			game.Do("send " + panel + " OnClickPlayNow");
			game.Do("send " + Panel + "OKCancelPopup OnClickOk");
			game.WaitFor(() => game.Label(Message) == "임무를 즉시 완료하였습니다.\n보고는 메세지에서 확인할 수 있습니다.");
			// Completing at once costs 10 star credits here: 100 → 90.
			game.WaitFor(() => GenericSingleton<UserInfo>.Instance.starcredit == 90);
			Assert.Equal(1, GenericSingleton<UserInfo>.Instance.unread_mission_report_count);

			game.Do("send UI Root/UI OnClickMail");
			// Tab 4 is the mission reports.
			game.Do("send " + Panel + "MessagePopup SelectTabButton 4");
			string report = Panel + "MessagePopup/objTabPage4/svMissionScrollView/MessagePopupMissionReportPanel(Clone)";
			game.WaitFor(() => game.Shows(report));
			Assert.Equal("수송선 호위", game.Label(report + "/lbTitle"));
			Assert.Equal("성공", game.Label(report + "/lbResult"));
			Assert.Equal("400", game.Label(report + "/lbCrystalNum"));
		}
	}

	// The mission's checks before the accidents: ships lacking, then no free adjutant once the only one is on a mission.
	[Fact]
	public void AMissionWithoutItsShipsOrAFreeAdjutantIsNotPlanned()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Open(game, 1008, "Mission");
			string list = Mission + "/scrollView";
			// Both mission panels must exist before they are read by index.
			game.WaitFor(() => GameObject.Find(list).transform.childCount == 2);
			var panels = GameObject.Find(list).GetComponentsInChildren<PopupMissionPanel>();
			panels[1].SendMessage("OnClickPlay"); // 적 기지 정찰: 2 탐사정 (none built) and a 전략폭격기
			game.Do("send " + Modal + " OnClickBriefingConfirm");
			Assert.Equal("함선이 부족합니다.", game.Label(Confirm));
			game.Do("send " + Panel + "ConfirmPopup OnClickOk");
			// The modal is closed before the next mission is planned.
			game.Do("send " + Modal + " OnClose");

			panels[0].SendMessage("OnClickPlay");
			game.Do("send " + Modal + " OnClickBriefingConfirm");
			game.WaitFor(() => game.Shows(Modal + "/objAccident"));
			// One choice for each of the two accidents.
			game.Do("send " + Modal + " OnClickChoice1");
			game.Do("send " + Modal + " OnClickChoice1");
			game.Do("send " + Panel + "MissionAdjutantSelectPopup/ScrollView/MissionAdjutantSelectItem(Clone) OnClickSelect");
			game.WaitFor(() => game.Label(Message) == "부관과 함대가 임무를 시작했습니다.");
			// The only adjutant is now on a mission, so this check refuses even before the ships
			// are counted.
			panels[1].SendMessage("OnClickPlay");
			game.Do("send " + Modal + " OnClickBriefingConfirm");
			Assert.Equal("임무를 수행할 부관이 없습니다.", game.Label(Confirm));
		}
	}

	// The warp gate's explore, a category's stages, the first stage's briefing and its attack: the stage is started
	// on the server (one energy) and the battle scene opens; back home, the explore opens again at that stage.
	[Fact]
	public void AnExploreStageIsChosenAndItsAttackStartsTheBattle()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Open(game, 1004, "Explore");
			game.Do("wait 1"); // the explore data it asks for 0.2 s after opening
			string category = Explore + "/trContext/svCategory/Explore1000";
			// None of the category's three stages is cleared yet.
			Assert.Equal("0/3", game.Label(category + "/lbCount"));
			Assert.Equal("외곽 소행성대", game.Label(category + "/lbTitle"));
			game.Do("send " + category + " OnClick");
			game.WaitFor(() => game.Shows(StagePath(1000, 1)));
			Assert.Equal("explore_stage3", GameObject.Find(StagePath(1000, 1) + "/spBg").GetComponent<UISprite>().spriteName); // the next to clear
			game.Do("send " + StagePath(1000, 1) + " OnClick");
			Assert.Equal("소행성대 입구", game.Label(Stage + "/lbTitle"));
			Assert.Equal("300", game.Label(Stage + "/lbResource0"));
			game.Do("send " + Stage + " OnClickStart");
			Attack(game);
			game.WaitFor(() => Application.loadedLevelName == "Play");
			Assert.True(GenericSingleton<PlayInfo>.Instance.explore_mission);
			Home(game);
			game.WaitFor(() => game.Shows(StagePath(1000, 1)));
			Assert.Equal("explore_stage3", GameObject.Find(StagePath(1000, 1) + "/spBg").GetComponent<UISprite>().spriteName);
			// Starting the stage used one energy (10 → 9) even though the battle never began.
			Assert.Equal(9, GenericSingleton<UserInfo>.Instance.energy_updater.GetCurrentValue());
		}
	}

	// The explore's refusals in the client: a stage after one not cleared yet, and the empire's explore outside an empire.
	[Fact]
	public void AStageAfterAnUnclearedOneAndTheEmpireExploreWithoutAnEmpireAreRefused()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Open(game, 1004, "Explore");
			game.Do("wait 1");
			// Category ids are appended to this prefix, as "Explore9000" and "Explore2000".
			string category = Explore + "/trContext/svCategory/Explore";
			game.Do("send " + category + "9000 OnClick");
			Assert.Equal("제국 토벌전은 제국에 가입해야 입장할 수 있습니다.", game.Label(Confirm));
			game.Do("send " + Panel + "ConfirmPopup OnClickOk");
			game.Do("send " + category + "2000 OnClick");
			game.WaitFor(() => game.Shows(StagePath(2000, 2)));
			game.Do("send " + StagePath(2000, 2) + " OnClick");
			// A red start label marks a stage whose previous stage is not cleared.
			Assert.Equal("[ff0000]시작[-]", game.Label(Stage + "/lbBtnStart"));
			game.Do("send " + Stage + " OnClickStart");
			Assert.Equal("스테이지를 시작할 수 없습니다.\n이전 스테이지를 완료하지 않았습니다.", game.Label(Confirm));
		}
	}

	// The emperor of a new empire starts its subjugation from the empire's chat, sees its members' plays and
	// sets out on a stage, but going home before its battle uses none of the two plays, and the stage's play report lists none.
	[Fact]
	public void AnEmperorStartsTheSubjugationAndAttacksAStage()
	{
		// The server inherits this process's environment when it is started, so the variable is
		// set before the session. It is cleared in finally so later sessions in the same process
		// do not get it.
		Environment.SetEnvironmentVariable("GAMESERVER_USERLEVEL", "10"); // founding an empire needs level 10
		try
		{
			using (var game = GameSession.AtHomeBase())
			{
				string chat = Panel + "PopupEmpireChat", mark = Panel + "PopupEmpireMarkSetupModal";
				game.Do("send UI Root/UI OnClickEmpire");
				game.WaitFor(() => game.Shows(chat + "/objIntroPage"));
				game.Do("wait 1");
				game.Do("send " + chat + " OnClickEmpireCreate");
				game.Do("input " + chat + "/objCreatePage/inputLabelCreatePageEmpireName/mInput Orion");
				game.Do("send " + chat + " OnClickChangeMark");
				game.WaitFor(() => game.Shows(mark + "/trContext/MarkScrollView"));
				game.Do("send " + mark + "/trContext/MarkScrollView/EmpireMarkSelector(Clone) OnClick");
				game.Do("send " + mark + " OnClickConfirm");
				game.Do("send " + chat + " OnClickEmpireCreateNow");
				game.WaitFor(() => game.Shows(chat + "/objChatPage"));

				game.Do("send " + chat + " OnClickGotoExplore");
				game.WaitFor(() => game.Shows(Explore + "/btnExploreStart") && game.Label(Explore + "/lbProgressLabel") == "0 / 3");
				Assert.Equal("시작 가능", game.Label(Explore + "/lbRemainTimeTimer"));
				game.Do("send " + Explore + " OnClickExploreStart");
				game.Do("send " + Panel + "OKCancelPopup OnClickOk");
				game.WaitFor(() => game.Label(Message) == "토벌전을 시작하였습니다");
				// A started subjugation runs for 24 hours, so the timer reads just under that.
				Assert.StartsWith("23시간 59분", game.Label(Explore + "/lbRemainTimeTimer"));
				Assert.False(game.Shows(Explore + "/btnExploreStart"));

				game.Do("send " + Explore + " OnClickProgressInfo");
				string member = Panel + "EmpireExploreInfoPopup/svMemberScrollView/EmpireExploreInfoPopupMemberPanel(Clone)";
				game.WaitFor(() => game.Shows(member));
				Assert.Equal("Commander", game.Label(member + "/playerInfo/lbNickname"));
				Assert.Equal("참여안함", game.Label(member + "/lbDesc"));
				game.Do("send " + Panel + "EmpireExploreInfoPopup OnClose");

				game.WaitFor(() => game.Shows(StagePath(9000, 2)));
				game.Do("send " + StagePath(9000, 2) + " OnClick");
				Assert.Equal("토벌 2구역", game.Label(Stage + "/lbTitle"));
				game.Do("send " + Stage + " OnClickStart");
				// Two plays are left before this one.
				Assert.EndsWith("(참여 가능 횟수 2번 남음)", game.Label(Panel + "OKCancelPopup/label"));
				game.Do("send " + Panel + "OKCancelPopup OnClickOk");
				Attack(game);
				game.WaitFor(() => Application.loadedLevelName == "Play");
				Home(game);
				// Going home before the battle leaves both plays unused (2 / 2).
				game.WaitFor(() => game.Shows(StagePath(9000, 2)) && game.Label(Explore + "/lbProgressAttackLabel") == "2 / 2");
				game.Do("send " + StagePath(9000, 2) + " OnClick");
				game.Do("wait 1");
				Assert.False(game.Shows(Stage + "/svPlayReport/EmpireExploreStagePlayReportPanel(Clone)"));
			}
		}
		finally { Environment.SetEnvironmentVariable("GAMESERVER_USERLEVEL", null); }
	}

	// A unit is added to an explore battle's map, the map is saved on the editor server under a battle id and
	// loaded back (another battle id's map is empty).
	[Fact]
	public void AMapEditorMapIsSavedAndLoadedByBattleId()
	{
		using (var game = GameSession.AtHomeBase())
		{
			string add = Panel + "AddNewMapUnitPopupForMapEditor", save = Panel + "SaveMapPopup";
			game.Do("send UI Root/UI OnClickAddNewMapUnit");
			game.Do("input " + add + "/inputUnitIdLabel/mInput 201");
			game.Do("input " + add + "/inputLevelLabel/mInput 1");
			game.Do("send " + add + " OnClickOk");
			// Single fails unless the map holds exactly this one unit.
			Assert.Equal(201, GameManager.Instance.exploreMapUnitsData.Values.Single().unitid);
			game.Do("send UI Root/UI OnClickSaveMap");
			Assert.Equal("저장하기", game.Label(save + "/lbTitle"));
			game.Do("input " + save + "/inputLabel/mInput 1001");
			game.Do("send " + save + " OnClickOk");
			game.Do("wait 1");
			// The empty id comes first so the last load is the one holding the unit read after the
			// loop.
			foreach (string battleid in new[] { "1002", "1001" })
			{
				// Loading reloads the scene. Unity's == compares equal to null once this old root
				// is destroyed, which tells a finished reload from the old screen.
				GameObject before = GameObject.Find("UI Root");
				game.Do("send UI Root/UI OnClickLoadMap");
				game.Do("input " + save + "/inputLabel/mInput " + battleid);
				game.Do("send " + save + " OnClickOk");
				game.WaitFor(() => before == null && game.Shows(Panel + "InstantMessage")); // the home base loaded again has started
				Assert.Equal(battleid, GameManager.Instance.mapEditorBattleId.ToString());
				Assert.Equal(battleid == "1001" ? 1 : 0, GameManager.Instance.exploreMapUnitsData.Count);
			}
			var unit = GameManager.Instance.exploreMapUnitsData.Values.Single();
			// owner_type 2, unit 201, level 1, count 1.
			Assert.Equal(new[] { 2, 201, 1, 1 }, new[] { unit.owner_type, unit.unitid, unit.unitlevel, unit.unitcount });
			Assert.Equal("Defense", Application.loadedLevelName);
			game.Do("send UI Root/UI OnClickLoadMap");
			// "10a" is not an integer, so the load is refused with the range message.
			game.Do("input " + save + "/inputLabel/mInput 10a");
			game.Do("send " + save + " OnClickOk");
			game.WaitFor(() => game.Label(Message) == "0-9999 사이의 정수를 입력하시오.");
		}
	}
}
