using System.Linq;
using UnityEngine;
using Xunit;

// Attack preparation, the battle in the Play scene, its result, replays (the opening's end among them) and revenge.
public class BattleTests
{
	const string Entry = "UI Root/InstantPanel/PopupAttackEntry";
	const string FreeShips = Entry + "/mUI/AttackEntryFreeShips(Clone)/";
	const string Message = "UI Root/InstantPanel/InstantMessage/msgLabel";
	const string Report = "UI Root/InstantPanel/MessagePopup/objTabPage1/svDefenseReportScrollView/MessagePopupReportPanel(Clone)";
	const string Result = "UI Root/InstantPanel/PlayResultPopup";

	static PlayInfo Play { get { return GenericSingleton<PlayInfo>.Instance; } }
	/// <summary>
	/// Finds UI Root at each use, so it is only valid while the Play scene is loaded.
	/// </summary>
	static PlayScript Scene { get { return GameObject.Find("UI Root").GetComponent<PlayScript>(); } }

	// The attack entry with some fighters in the first slot, the search, the first adjutant offered: the enemy's base in the Play scene.
	static void SetOut(GameSession game, int fighters, string open = "send UI Root/UI OnClickAttack")
	{
		game.Do(open);
		game.WaitFor(() => game.Shows(FreeShips + "FreeShip102/Ship"));
		// Each repeat click moves one 102 fighter from the free ships into the first slot.
		for (int i = 0; i < fighters; i++) game.Do("send " + FreeShips + "FreeShip102 OnRepeatClick");
		game.Do("send " + Entry + " OnClickSearchEnemy");
		string adjutant = "UI Root/InstantPanel/AttackEntryAdjutantSelectPopup/ScrollView/AttackEntryAdjutantSelectItem(Clone)";
		game.WaitFor(() => game.Shows(adjutant));
		game.Do("send " + adjutant + " OnClickSelect");
		// Waits on both, so the sends that follow find the ready button of the loaded scene.
		game.WaitFor(() => Application.loadedLevelName == "Play" && game.Shows("UI Root/UI/objReadyBattleBtn"));
	}

	// Ready, then a tap on the enemy's base picks the warp point there; it is in the base's range, so the warp is
	// confirmed: the fleet warps in and the battle starts.
	static void Warp(GameSession game)
	{
		game.Do("send UI Root/UI OnClickReadyBattle");
		game.Do("send UI Root/Space/PlaySpaceObjectCore(Clone) OnClick");
		// This prompt shows only for a point in the base's range. The assertion pins the warp
		// point the tap chose.
		Assert.Equal("적의 본진과 너무 가깝습니다.\n이대로 워프를 진행하시겠습니까?", game.Label("UI Root/InstantPanel/OKCancelPopup/label"));
		game.Do("send UI Root/InstantPanel/OKCancelPopup OnClickOk");
		// Both flags: the battle is started and the first sync has come. Targeting before that
		// would find no running battle.
		game.WaitFor(() => Play.battle_started && Play.first_sync_ok);
	}

	// The opening's end: the new nickname leads to the replay of the raid on the base, its narration, then the home base.
	[Fact]
	public void TheOpeningReplaysTheRaidOnTheNewBaseThenTheHomeBase()
	{
		using (var game = new GameSession())
		{
			// No nickname is given, so the guest login leads to the nickname prompt of a new
			// account.
			game.LogInAsGuest();
			string input = "UI Root/InstantPanel/IntroNicknamePopup/inputLabel";
			game.WaitFor(() => game.Shows(input));
			game.Do("input " + input + "/mInput Newcomer");
			game.Do("send " + input + " ClickOK");
			string narration = "UI Root/InstantPanel/FullscreenNarration/lbNarrationLabel";
			game.WaitFor(() => game.Shows(narration));
			Assert.True(Play.is_tutorial_replay);
			Assert.Equal("밖이 매우 소란스럽다.\n적의 공격이 시작된 것 같다.", game.Label(narration));
			// The narration's last page begins with 안드로메다력. It may take up to 30.
			game.WaitFor(() => game.Shows(narration) && game.Label(narration).StartsWith("안드로메다력"), 30);
			Assert.Equal("Rival", Play.attacker_nickname);
			// alive is 0 or 1. The core unit 1001 was destroyed in the replayed raid.
			Assert.Equal(0, Scene.defensePlaySpaceObjects.Values.First(o => o.unitid == 1001).alive);
			game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows("UI Root/UI"));
			Assert.Equal("Newcomer", game.Label("UI Root/UI/lbPlayerNickname"));
		}
	}

	// The ships placed in a formation slot leave the free ships; the search costs an energy and finds the Rival.
	[Fact]
	public void AnAttackSetsOutWithTheShipsPlacedAndCostsAnEnergy()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/UI OnClickAttack");
			// Also waits for the formations, so the registry popup has something to list.
			game.WaitFor(() => game.Shows(FreeShips + "FreeShip102/Ship") && GenericSingleton<UserInfo>.Instance.formationsData.Count > 0);
			Assert.Equal("5", game.Label(FreeShips + "FreeShip102/Count"));
			for (int i = 0; i < 3; i++) game.Do("send " + FreeShips + "FreeShip102 OnRepeatClick");
			// 5 free fighters, 3 moved into the slot: 2 left, and the slot holds 3 of its 10.
			Assert.Equal("2", game.Label(FreeShips + "FreeShip102/Count"));
			Assert.Equal("3/10", game.Label(Entry + "/space/AttackEntryFormationEmptySlot(Clone)/lbPopulation"));
			game.Do("send " + Entry + " OnClickFleetOrganization");
			string formations = "UI Root/InstantPanel/FormationRegistryPopup/trContext";
			game.WaitFor(() => game.Shows(formations + "/FormationScrollView/FormationItem(Clone)"));
			Assert.Equal("( [00f0ff]1[-] / 3 )", game.Label(formations + "/TitleLabel/Count"));
			game.Do("send " + formations + "/FormationScrollView/FormationItem(Clone) OnClickRegister");
			// Registering stores the formation's id in PlayerPrefs, the key the entry reads.
			Assert.Equal(1602, PlayerPrefs.GetInt("SelectedFormationId"));
			Assert.Equal("삼각 진형", game.Label(Entry + "/lbFleetFormationName"));
			Assert.Equal(10, GenericSingleton<UserInfo>.Instance.energy_updater.GetCurrentValue());
			// The entry is already open with 3 fighters, so SetOut gets "wait 0" in place of the
			// tap and adds none. It only searches and picks the adjutant.
			SetOut(game, 0, "wait 0");
			// The search cost one energy: 10 became 9.
			Assert.Equal(9, GenericSingleton<UserInfo>.Instance.energy_updater.GetCurrentValue());
			Assert.Equal("Rival", game.Label("UI Root/UI/objDefenderInfo/lbDefenderNickname"));
			Assert.Equal("전투 준비!", game.Label("UI Root/UI/objReadyBattleBtn/lbReadyBattleBtn"));
			// The slot itself is kept in PlayerPrefs: unit 102, count 3.
			Assert.Equal(new[] { 102, 3 }, new[] { PlayerPrefs.GetInt("SubFormation1_Slot1_UnitId"), PlayerPrefs.GetInt("SubFormation1_Slot1_UnitCount") });
		}
	}

	// The fleet warps in, the battle runs on the warsim's syncs and the unit the player targets loses ships.
	[Fact]
	public void TheTargetedEnemyLosesShipsInTheSimulatedBattle()
	{
		using (var game = GameSession.AtHomeBase())
		{
			SetOut(game, 5);
			Warp(game);
			Assert.Equal("전투시간", game.Label("UI Root/UI/playTimer/lbTimeLabel"));
			PlaySpaceObject fighters = Scene.attackerPlaySpaceObjects.Values.Single(o => o.unitid == 102);
			// The five fighters SetOut placed.
			Assert.Equal(5, fighters.next_unit_count);
			string enemy = "UI Root/Space/PlaySpaceObjectShips(Clone)"; // the Rival's fleet, set up before the player's
			PlaySpaceObject enemyFleet = GameObject.Find(enemy).GetComponent<PlaySpaceObject>();
			Assert.Equal(new[] { 2, 101 }, new[] { enemyFleet.owner_type, enemyFleet.unitid });
			game.Do("send " + enemy + " OnClick");
			// Any loss below 10 ships ends the wait. The fleet must still be alive after it.
			game.WaitFor(() => enemyFleet.next_unit_count < 10);
			Assert.Equal(1, enemyFleet.alive);
			Assert.Equal(2, Scene.defensePlaySpaceObjects.Values.Count(o => o.unitid == 201 && o.alive == 1));
			// No objective is destroyed yet, so the status stays at 0%.
			Assert.Equal("0%", game.Label("UI Root/UI/objBattleStatus/lbBattleStatusPercent"));
		}
	}

	// A retreat ends the battle a few steps later; the result is a defeat with the ships left, which is all the
	// player keeps; the attacked Rival is shielded, so a revenge on it is refused.
	[Fact]
	public void ARetreatEndsInADefeatThatCostsTheLostShipsAndShieldsTheRival()
	{
		using (var game = GameSession.AtHomeBase())
		{
			SetOut(game, 5);
			Warp(game);
			game.Do("wait 2");
			game.Do("send UI Root/UI OnClickGotoHome");
			game.WaitFor(() => game.Shows("UI Root/InstantPanel/OKCancelPopup"));
			Assert.Equal("전투를 종료하시겠습니까?\n지금 종료하시면 패배하게 됩니다.", game.Label("UI Root/InstantPanel/OKCancelPopup/label"));
			game.Do("send UI Root/InstantPanel/OKCancelPopup OnClickOk");
			game.WaitFor(() => game.Shows(Result + "/ResultLabel"));
			Assert.Equal("공격결과 :", game.Label(Result + "/ResultLabel"));
			Assert.Equal("defeat_title", GameObject.Find(Result + "/BigTitle").GetComponent<UISprite>().spriteName);
			Assert.Equal("0%", game.Label(Result + "/ObjectiveBg/Percent"));
			string ships = game.Label(Result + "/AttackerShips/PlayResultPopupShip(Clone)/lbShipCount");
			// The label is "left/sent", e.g. "3/5" gives left = 3.
			Assert.EndsWith("/5", ships);
			int left = int.Parse(ships.Split('/')[0]);
			game.Do("send " + Result + " OnClickConfirm");
			string exp = "UI Root/InstantPanel/ExpUpPopup";
			game.WaitFor(() => game.Shows(exp) && game.Label(exp + "/lbUserExpCurrent") == "5 / 100 EXP");
			game.Do("wait 1");
			game.Do("send " + exp + " OnClick");
			game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows("UI Root/UI"));
			// All 5 free fighters were sent, so the free count equals the ships left.
			Assert.Equal(left, GenericSingleton<UserInfo>.Instance.unitsData[102].free_unit_count);
			Assert.Equal(5, GenericSingleton<UserInfo>.Instance.userexp);
			game.Do("send UI Root/UI OnClickMail");
			// While the popup is absent, ?. gives null and null > 0 is false, so the wait goes on.
			game.WaitFor(() => GameObject.Find("UI Root/InstantPanel/MessagePopup")?.GetComponent<MessagePopup>().defense_report_count > 0);
			game.Do("send UI Root/InstantPanel/MessagePopup SelectTabButton 1"); // the popup opens on the newest report's tab
			game.Do("send " + Report + " OnClickRevenge");
			// Waits for any message text, then checks which one.
			game.WaitFor(() => game.Label(Message).Length > 0);
			Assert.Equal("지금은 공격할 수 없습니다.\n쉴드가 작동중입니다.", game.Label(Message));
		}
	}

	// A defence report's replay plays the raid back from the warsim's frames to its result.
	[Fact]
	public void ADefenceReportReplaysTheRaidToItsResult()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/UI OnClickMail");
			game.WaitFor(() => game.Shows(Report));
			Assert.Equal("Rival", game.Label(Report + "/lbNickname"));
			game.Do("send " + Report + " OnClickReplay");
			game.WaitFor(() => Application.loadedLevelName == "Play" && Play.first_sync_ok);
			Assert.True(Play.replay_mode);
			Assert.True(Play.i_am_defender);
			// The replay runs to its end, which may take up to 30.
			game.WaitFor(() => game.Shows(Result + "/ResultLabel"), 30);
			Assert.Equal("방어결과 :", game.Label(Result + "/ResultLabel"));
			Assert.Equal("100%", game.Label(Result + "/ObjectiveBg/Percent"));
			// The attacker's ships in the replayed raid: 60 of 60.
			Assert.Equal("60/60", game.Label(Result + "/AttackerShips/PlayResultPopupShip(Clone)/lbShipCount"));
			game.Do("send " + Result + " OnClickConfirm");
			game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows("UI Root/UI"));
		}
	}

	// A defence report's revenge opens the attack entry against its attacker and leads into that battle.
	[Fact]
	public void ADefenceReportLeadsToARevengeOnItsAttacker()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/UI OnClickMail");
			game.WaitFor(() => game.Shows(Report));
			// The revenge button opens the attack entry in place of the attack button. One fighter
			// is enough to set out.
			SetOut(game, 1, "send " + Report + " OnClickRevenge");
			Assert.True(Play.is_revenge);
			Assert.Equal("Rival", game.Label("UI Root/UI/objDefenderInfo/lbDefenderNickname"));
			// A revenge does not show objNextBtn.
			Assert.False(game.Shows("UI Root/UI/objNextBtn"));
		}
	}

	// The first attack's tutorial (the only one not cleared): search_first_enemy leads to an abandoned AI base with a
	// fighter of the 20 the tutorial offers, and in the battle the tutorial pauses it while it explains (pause_battle).
	[Fact]
	public void TheFirstAttacksTutorialFightsAnAbandonedBaseAndPausesTheBattle()
	{
		using (var game = new GameSession("Commander", GameSession.ReturningDevice("firstattack", "play")))
		{
			string tutorial = "UI Root/InstantPanel/TutorialFullscreenPopup";
			game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows(tutorial), 40);
			game.Do("send UI Root/UI OnClickAttack");
			game.WaitFor(() => game.Shows(FreeShips + "FreeShip102/Ship"));
			Assert.Equal("20", game.Label(FreeShips + "FreeShip102/Count"));
			game.Do("send " + FreeShips + "FreeShip102 OnRepeatClick");
			game.Do("send " + Entry + " OnClickSearchEnemy");
			// The defender label shows before its text is set, so the wait also needs a non-empty
			// name.
			game.WaitFor(() => Application.loadedLevelName == "Play" && game.Shows("UI Root/UI/objDefenderInfo/lbDefenderNickname") && game.Label("UI Root/UI/objDefenderInfo/lbDefenderNickname") != "");
			Assert.True(Play.is_tutorial_first_attack);
			Assert.Equal("버려진 본부", game.Label("UI Root/UI/objDefenderInfo/lbDefenderNickname"));
			foreach (string page in new[] { "[aad7c0]크하하! 이 기지는 이제 우리 것이다![-]", "[aad7c0]Commander 사령관님, 반격할 시간입니다.[-]" })
			{
				game.WaitFor(() => game.Shows(tutorial) && game.Label(tutorial + "/printingLabel/lbLabel") == page);
				// Each page gets a pause before its tap.
				game.Do("wait 0.8");
				game.Do("send " + tutorial + " OnClickBg");
			}
			game.Do("send UI Root/UI OnClickReadyBattle");
			game.Do("send UI Root/Space/PlaySpaceObjectEtcTradeCenter(Clone) OnClick"); // a warp point out of the base's range
			// No too-close prompt comes here, unlike in Warp, so the tutorial's pause is awaited
			// at once.
			game.WaitFor(() => Play.battle_paused);
			game.WaitFor(() => game.Label(tutorial + "/printingLabel/lbLabel") == "[aad7c0]함대가 적에게 다가가고 있습니다.[-]");
			Assert.True(Play.battle_paused);
			game.Do("wait 0.8");
			game.Do("send " + tutorial + " OnClickBg");
			game.WaitFor(() => !Play.battle_paused);
		}
	}

	// The entry refuses a search without a fleet (the client's own check), and tactical items are bought from the
	// crystal up to their purchase limit, which the server refuses past.
	[Fact]
	public void TheEntryNeedsAFleetAndTacticalItemsStopAtTheirLimit()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/UI OnClickAttack");
			game.WaitFor(() => game.Shows(FreeShips + "FreeShip102/Ship") && GenericSingleton<UserInfo>.Instance.consumableskillsData.Count > 0);
			game.Do("send " + Entry + " OnClickSearchEnemy");
			// Read with no wait: the refusal comes from the client before any request.
			Assert.Equal("워프할 함대를 편성하지 않았습니다.\n함선을 투입하여 함대를 편성해주세요", game.Label("UI Root/InstantPanel/ConfirmPopup/label"));
			game.Do("send UI Root/InstantPanel/ConfirmPopup OnClickOk");
			game.Do("send " + Entry + " OnClickSkillSet");
			string item = "UI Root/InstantPanel/PopupAttackEntrySkillSet/scrollView/PopupAttackEntrySkillSetItem(Clone)";
			game.WaitFor(() => game.Shows(item + "/lbBtnBuyAmount"));
			Assert.Equal("200", game.Label(item + "/lbBtnBuyAmount"));
			int crystal = GenericSingleton<UserInfo>.Instance.crystal_updater.GetCurrentValue();
			// Five purchases at 200 each, checked one by one through the count label.
			for (int bought = 1; bought <= 5; bought++)
			{
				game.Do("send " + item + " OnClickBtn");
				game.WaitFor(() => game.Label(item + "/lbCount") == bought.ToString());
			}
			// 1000 crystal spent. The range tolerates up to 10 gained while the purchases ran.
			Assert.InRange(GenericSingleton<UserInfo>.Instance.crystal_updater.GetCurrentValue(), crystal - 1000, crystal - 990);
			// A sixth purchase is refused and the count stays 5.
			game.Do("send " + item + " OnClickBtn");
			game.WaitFor(() => game.Label(Message) == "더이상 구매할 수 없습니다.");
			Assert.Equal("5", game.Label(item + "/lbCount"));
		}
	}
}
