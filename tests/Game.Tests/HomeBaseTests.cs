/*
 * Drives the home base scene through the game client and checks both the screen and the client's
 * user data after each reply from the server. The small helpers split the roles: Tap selects a
 * unit by its id and fills the bottom buttons, Answered sends a tap and waits until the user data
 * reflects the server's answer, Unit and UnitObject read a unit's data and its scene object, and
 * Says waits for a message. Each test starts from a fresh returning account, so the numbers
 * asserted (3,000 crystal, 100 star credit, a single construction robot) come from that starting
 * state. The second group of tests covers refusals and the rules behind them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The home base (Defense scene): its units and HUD, arrival notices, moving, building, upgrading, debris,
// emergency training, the satellite hangar and the defence fleets.
public class HomeBaseTests
{
	const string Message = "UI Root/InstantPanel/InstantMessage/msgLabel";
	const string Buttons = "UI Root/UI/bottomButtons";

	/// <summary>
	/// Shortcut to the client's user data, which the server's replies update.
	/// </summary>
	static UserInfo User { get { return GenericSingleton<UserInfo>.Instance; } }

	static DefenseSpaceObject UnitObject(int unitid)
	{
		// First throws when no scene object has this unit id, so call it only for a unit known to
		// be on the base.
		return GameObject.Find("UI Root/Space").GetComponentsInChildren<DefenseSpaceObject>().First(u => u.unitid == unitid);
	}

	static string Sprite(string path) { return GameObject.Find(path).GetComponent<UISprite>().spriteName; }

	/// <summary>
	/// Returns null when the data holds no unit with this id, which is how the tests detect
	/// removals and wait for builds.
	/// </summary>
	static UserDefenseData Unit(int unitid) { return User.defensesData.Values.FirstOrDefault(d => d.unitid == unitid); }

	// A tap on a unit of the base (several share a prefab name, so it is found by its unit id).
	static void Tap(GameSession game, int unitid)
	{
		UnitObject(unitid).gameObject.SendMessage("OnClick");
		// Runs a tenth of a second of frames after the tap before the next command reads the
		// screen.
		game.Do("wait 0.1");
	}

	// Sends an order's tap and waits for the server's answer to change what the condition watches.
	static void Answered(GameSession game, string command, System.Func<bool> condition)
	{
		game.Do(command);
		// The condition should watch user data, which only changes once the server's answer
		// arrives; checking right after the tap would see the old values.
		game.WaitFor(condition);
	}

	// The shop's list of defence units (the construct button of the HUD, then the defence category).
	static ShopDefenseUnitItem[] OpenDefenseShop(GameSession game)
	{
		game.Do("send UI Root/UI OnClickConstructUnit");
		game.WaitFor(() => game.Shows("UI Root/InstantPanel/PopupShop"));
		game.Do("send UI Root/InstantPanel/PopupShop/objContextCatePage/Category_defense OnClickCategory");
		game.WaitFor(() => game.Shows("UI Root/InstantPanel/PopupShop/svDefenseScrollView/ShopDefenseUnitItem(Clone)"));
		// Every item in the defence list; callers choose one by unitid or take the first row by
		// its path.
		return GameObject.Find("UI Root/InstantPanel/PopupShop/svDefenseScrollView").GetComponentsInChildren<ShopDefenseUnitItem>();
	}

	// The client's instant message appears on the next frames.
	static void Says(GameSession game, string text)
	{
		game.WaitFor(() => game.Label(Message) == text);
	}

	[Fact]
	public void TheHomeBaseShowsEveryUnitAndTheHud()
	{
		using (var game = GameSession.AtHomeBase())
		{
			var shown = GameObject.Find("UI Root/Space").GetComponentsInChildren<DefenseSpaceObject>();
			// Sorted unit numbers from the data and from the scene must match one to one: each
			// stored unit has exactly one object on the base.
			Assert.Equal(User.defensesData.Keys.OrderBy(n => n), shown.Select(u => u.unitno).OrderBy(n => n));
			Assert.Equal("100101_top", Sprite("UI Root/Space/DefenseSpaceObjectCore(Clone)/SpriteUnitCore(Clone)/spBodyTop"));
			Assert.Equal("Commander", game.Label("UI Root/UI/lbPlayerNickname"));
			// Starting state: no robot busy out of one, full energy of 10, 3,000 crystal (with a
			// thousands separator) and 100 star credit.
			Assert.Equal("0 / 1", game.Label("UI Root/UI/spConstructionBg/lbConstructionRobotCount"));
			Assert.Equal("10 / 10", game.Label("UI Root/UI/playerEnergy/Label"));
			Assert.Equal("3,000", game.Label("UI Root/UI/playerCrystal/Label"));
			Assert.Equal("100", game.Label("UI Root/UI/spPlayerStarCredit/lbPlayerStarCreditAmount"));
			Assert.Equal("없음", game.Label("UI Root/UI/shieldTimer/lbTime1Text"));
		}
	}

	[Fact]
	public void ArrivalShowsTheNoticeThenTheDailyReward()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.WaitFor(() => game.Shows("UI Root/InstantPanel/NoticeEventPopup"));
			Assert.StartsWith("은하 전쟁에 오신 것을 환영합니다!", game.Label("UI Root/InstantPanel/NoticeEventPopup/lbNotice"));
			// The daily reward waits until the notice is closed; once it is dismissed,
			// daily_point_now reads 0.
			Assert.False(game.Shows("UI Root/InstantPanel/DailyRewardPopup"));
			game.Do("send UI Root/InstantPanel/NoticeEventPopup OnClickClose");
			game.WaitFor(() => game.Shows("UI Root/InstantPanel/DailyRewardPopup"));
			Assert.Equal("[13d5ff]일반스킬카드 1장[-]", game.Label("UI Root/InstantPanel/DailyRewardPopup/lb1DayDesc"));
			Assert.Equal("[757575]스타크레딧 +5[-]", game.Label("UI Root/InstantPanel/DailyRewardPopup/lb2DayDesc"));
			game.Do("send UI Root/InstantPanel/DailyRewardPopup OnClickBg");
			game.WaitFor(() => !game.Shows("UI Root/InstantPanel/DailyRewardPopup"));
			Assert.Equal(0, User.daily_point_now);
		}
	}

	[Fact]
	public void DraggingAUnitMovesItThere()
	{
		using (var game = GameSession.AtHomeBase())
		{
			// Target position: the stored position moved by the drag delta of (-100, -60).
			int x = Unit(1002).x - 100, y = Unit(1002).y - 60;
			game.Do("send UI Root/Space/DefenseSpaceObjectEtcTradeCenter(Clone) OnClick");
			// The drag command returns an empty string when the handler accepts it.
			Assert.Equal("", game.Do("send UI Root/Space/DefenseSpaceObjectEtcTradeCenter(Clone)/dragObject OnDrag -100,-60"));
			game.Do("wait 0.1");
			// Releasing the drag controller commits the move; waiting until the stored x matches
			// proves the server accepted the new place.
			Answered(game, "send UI Root/Space/FloatingDragController OnPress False", () => Unit(1002).x == x);
			Assert.Equal(y, Unit(1002).y);
			Assert.Equal(new Vector3(x, y, 0), UnitObject(1002).transform.localPosition);
		}
	}

	[Fact]
	public void BuildingASatelliteFromTheShopStartsItsConstruction()
	{
		using (var game = GameSession.AtHomeBase())
		{
			// Unit 204 costs 200 crystal, so building it takes the 3,000 down to 2,800; it then
			// sits at level 0 with a completion time set, a builder child object and the one robot
			// busy (1 / 1).
			var item = OpenDefenseShop(game).First(i => i.unitid == 204);
			Assert.Equal("미사일 위성", item.labelName.text);
			Assert.Equal("200", item.resourceNum1.text);
			item.SendMessage("OnClickConstructBtn");
			game.WaitFor(() => Unit(204) != null);
			Assert.Equal(0, Unit(204).unitlevel);
			Assert.True(Unit(204).upgrade_complete_time > 0);
			Assert.NotNull(UnitObject(204).transform.Find("DefenseBuilderUnit"));
			Assert.Equal("1 / 1", game.Label("UI Root/UI/spConstructionBg/lbConstructionRobotCount"));
			Assert.Equal(2800, User.crystal_updater.GetCurrentValue());
			game.WaitFor(() => !game.Shows("UI Root/InstantPanel/PopupShop"));
		}
	}

	[Fact]
	public void InspectingUpgradingAndFinishingTheCoreNow()
	{
		using (var game = GameSession.AtHomeBase())
		{
			const string modal = "UI Root/InstantPanel/PopupDefenseInformationModal";
			// Tapping the core and then the bottom bar's upgrade button switches the open modal
			// from Lv.1 to a preview of Lv.2, costing 500 and taking 5 minutes.
			Tap(game, 1001);
			Assert.Equal("[1cbdec]Lv.1[-] 본부", game.Label(Buttons + "/objNameBg/lbName"));
			game.Do("send " + Buttons + " OnClickInformation");
			game.WaitFor(() => game.Shows(modal));
			Assert.Equal("본부 [60e5f5]Lv.1[-]", game.Label(modal + "/lbTitle"));
			game.Do("send " + Buttons + " OnClickUpgrade");
			Assert.Equal("본부 [60e5f5]Lv.2[-]", game.Label(modal + "/lbTitle"));
			Assert.Equal("500", game.Label(modal + "/lbResource2"));
			Assert.Equal("5분", game.Label(modal + "/btnUpgrade/lbUpgradeTime"));
			Answered(game, "send " + modal + " OnClickUpgrade", () => Unit(1001).upgrade_complete_time > 0);
			Assert.Equal("1 / 1", game.Label("UI Root/UI/spConstructionBg/lbConstructionRobotCount"));
			// Finishing the five-minute job now costs 5 star credit, so 100 drops to 95; the core
			// reaches level 2, the robot is free again and the user has 20 experience.
			game.Do("send " + Buttons + " OnClickConstructNow");
			Assert.Equal("[ff0079][b]5[/b] 스타크레딧[-]을 소모하여 건설을 즉시 완료합니다.", game.Label("UI Root/InstantPanel/OKCancelPopup/label"));
			Answered(game, "send UI Root/InstantPanel/OKCancelPopup OnClickOk", () => Unit(1001).unitlevel == 2);
			game.WaitFor(() => game.Label("UI Root/UI/spPlayerStarCredit/lbPlayerStarCreditAmount") == "95");
			Assert.Equal("[1cbdec]Lv.2[-] 본부", game.Label(Buttons + "/objNameBg/lbName"));
			Assert.Equal("0 / 1", game.Label("UI Root/UI/spConstructionBg/lbConstructionRobotCount"));
			Assert.Equal(20, User.userexp);
		}
	}

	[Fact]
	public void GatheringDebrisAddsItsResources()
	{
		using (var game = GameSession.AtHomeBase())
		{
			// Gathering the debris removes unit 9997 and adds 300 crystal (3,000 to 3,300) and gas
			// up to 3,200.
			Tap(game, 9997);
			Assert.Equal("[1cbdec]Lv.1[-] 잔해", game.Label(Buttons + "/objNameBg/lbName"));
			Answered(game, "send " + Buttons + " OnClickGather", () => Unit(9997) == null);
			Says(game, "데브리의 자원을 수거하였습니다.");
			Assert.Equal(3300, User.crystal_updater.GetCurrentValue());
			Assert.Equal(3200, User.gas_updater.GetCurrentValue());
		}
	}

	[Fact]
	public void EmergencyTrainingRunsForTwoHours()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/UI OnClickEmergency");
			Assert.StartsWith("에너지 1을 사용하여 비상 훈련을 실시하시겠습니까?", game.Label("UI Root/InstantPanel/OKCancelPopup/label"));
			// One energy starts a two-hour run: energy drops from 10 to 9 and the emergency button
			// disappears.
			Answered(game, "send UI Root/InstantPanel/OKCancelPopup OnClickOk", () => User.emergency_time > 0);
			Says(game, "비상 훈련을 실시합니다.");
			// After a little over a second the countdown has passed the full two hours, so the
			// four timer labels joined read one hour fifty-nine minutes.
			game.Do("wait 1.1");
			Assert.Equal("9 / 10", game.Label("UI Root/UI/playerEnergy/Label"));
			Assert.False(game.Shows("UI Root/UI/btnEmergency"));
			Assert.Equal("1시간59분", game.Label("UI Root/UI/emergencyTimer/lbTime1") + game.Label("UI Root/UI/emergencyTimer/lbTime1Text")
				+ game.Label("UI Root/UI/emergencyTimer/lbTime2") + game.Label("UI Root/UI/emergencyTimer/lbTime2Text"));
		}
	}

	[Fact]
	public void ASatelliteStoredInTheHangarIsInstalledAgain()
	{
		using (var game = GameSession.AtHomeBase())
		{
			const string popup = "UI Root/InstantPanel/StoragePopup";
			// Storing satellite 201 removes it from the base; unit 1006 then opens the storage
			// popup, where the stored satellite is listed and the count labels are checked.
			Tap(game, 201);
			game.Do("send " + Buttons + " OnClickSave");
			Answered(game, "send UI Root/InstantPanel/OKCancelPopup OnClickOk", () => Unit(201) == null);
			Tap(game, 1006);
			game.Do("send " + Buttons + " OnClickStorage");
			game.WaitFor(() => game.Shows(popup + "/scrollView/StorageItem(Clone)"));
			Assert.Equal("레이저 위성 [60e5f5]Lv.1[-]", game.Label(popup + "/scrollView/StorageItem(Clone)/lbName"));
			Assert.Equal("2 / [5bc0d2]10[-]", game.Label(popup + "/lbPopStorageNumber"));
			Assert.Equal("0 / [5bc0d2]10[-]", game.Label(popup + "/lbPopNumber"));
			// Installing it again brings the satellite back at level 1 with no construction
			// running, and the popup closes.
			Answered(game, "send " + popup + "/scrollView/StorageItem(Clone) OnClickReinstall", () => Unit(201) != null);
			Assert.Equal(1, Unit(201).unitlevel);
			Assert.Equal(0, Unit(201).upgrade_complete_time);
			game.WaitFor(() => !game.Shows(popup));
		}
	}

	[Fact]
	public void ANewDefenseFleetIsManned()
	{
		using (var game = GameSession.AtHomeBase())
		{
			const string popup = "UI Root/InstantPanel/DefenseFleetPopup";
			// Reads how many fighters of type 102 are free before the fleet is built; the test
			// needs at least one.
			int free = User.unitsData[102].free_unit_count;
			Assert.True(free > 0);
			OpenDefenseShop(game);
			Assert.Equal("방어 함대", game.Label("UI Root/InstantPanel/PopupShop/svDefenseScrollView/ShopDefenseUnitItem(Clone)/labelName"));
			// The first defence item is the defence fleet; building it adds a unit with id 0.
			Answered(game, "send UI Root/InstantPanel/PopupShop/svDefenseScrollView/ShopDefenseUnitItem(Clone) OnClickConstructBtn", () => Unit(0) != null);
			Tap(game, 0);
			game.Do("send " + Buttons + " OnClickOrganization");
			// Steps through at most five ships until the fighter is shown, so the loop ends even
			// if the fighter is never found.
			for (int i = 0; i < 5 && !game.Label(popup + "/lbShipName").EndsWith("전투기"); i++) game.Do("send " + popup + " OnClickNextShip");
			Assert.Equal("[1cbdec]Lv.1[-] 전투기", game.Label(popup + "/lbShipName"));
			Assert.Equal("0 / " + free, game.Label(popup + "/lbShipCount"));
			// Max fills the fleet with every free fighter; confirming moves them all in, so unit
			// 102 holds them and the free count becomes 0.
			game.Do("send " + popup + " OnClickMax");
			Assert.Equal(free + " / " + free, game.Label(popup + "/lbShipCount"));
			Answered(game, "send " + popup + " OnClickConfirm", () => Unit(102) != null);
			Assert.Equal(free, Unit(102).unitcount);
			Assert.Equal(0, User.unitsData[102].free_unit_count);
			Assert.NotNull(UnitObject(102).GetComponentInChildren<SpriteUnitShip>());
		}
	}

	// Rules and refusals the jobs rest on.

	[Fact]
	public void AUnitDraggedOutOfTheDefenseAreaGoesBack()
	{
		using (var game = GameSession.AtHomeBase())
		{
			// Keeps the stored position; a drag of 400 upward leaves the defence area and marks
			// the position invalid, so on release the unit returns there and the stored y stays
			// the same.
			int x = Unit(1002).x, y = Unit(1002).y;
			Tap(game, 1002);
			UnitObject(1002).dragObject.gameObject.SendMessage("OnDrag", new Vector2(0, 400));
			game.Do("wait 0.1");
			Assert.False(UnitObject(1002).isValidPos);
			game.Do("send UI Root/Space/FloatingDragController OnPress False");
			game.Do("wait 0.5");
			Assert.Equal(new Vector3(x, y, 0), UnitObject(1002).transform.localPosition);
			Assert.Equal(y, Unit(1002).y);
		}
	}

	[Fact]
	public void BuildingIsRefusedAtTheUnitLimitOrWithoutAFreeRobot()
	{
		using (var game = GameSession.AtHomeBase())
		{
			// Unit 303 is already at its limit (1/1) and needs a level 2 core, so the build tap is
			// refused with a message.
			var controller = OpenDefenseShop(game).First(i => i.unitid == 303);
			Assert.Equal("[ff0000]1/1[-]", controller.labelFrontPageCount.text);
			Assert.Equal("[ff0000]본부 2레벨 필요[-]", controller.labelRequireText.text);
			controller.SendMessage("OnClickConstructBtn");
			Says(game, "더이상 설치할 수 없습니다.");
			// Building 204 takes the only robot, so the build of 301 that follows is refused for
			// lack of one and no unit 301 appears.
			OpenDefenseShop(game).First(i => i.unitid == 204).SendMessage("OnClickConstructBtn");
			game.WaitFor(() => Unit(204) != null && !game.Shows("UI Root/InstantPanel/PopupShop"));
			OpenDefenseShop(game).First(i => i.unitid == 301).SendMessage("OnClickConstructBtn");
			Says(game, "건설로봇이 부족합니다.\n[로봇관리소]를 업그레이드하거나 건설 작업을 즉시 완료하세요.");
			Assert.Null(Unit(301));
		}
	}

	[Fact]
	public void UpgradesAreRefusedAboveTheCoreOrWithoutAFreeRobot()
	{
		using (var game = GameSession.AtHomeBase())
		{
			const string modal = "UI Root/InstantPanel/PopupDefenseInformationModal";
			// Unit 1005 can't rise above the core's level, so its upgrade is refused and no
			// completion time is set.
			Tap(game, 1005);
			game.Do("send " + Buttons + " OnClickUpgrade");
			Assert.Equal("[ff0000]본부 2레벨 필요[-]", game.Label(modal + "/btnUpgrade/lbUpgrade"));
			game.Do("send " + modal + " OnClickUpgrade");
			Says(game, "본부를 먼저 업그레이드해야합니다.");
			Assert.Equal(0, Unit(1005).upgrade_complete_time);
			// Upgrading the core takes the only robot, so the upgrade of 201 that follows is
			// refused and 201 keeps no completion time.
			Tap(game, 1001);
			game.Do("send " + Buttons + " OnClickUpgrade");
			Answered(game, "send " + modal + " OnClickUpgrade", () => Unit(1001).upgrade_complete_time > 0);
			Tap(game, 201);
			game.Do("send " + Buttons + " OnClickUpgrade");
			game.Do("send " + modal + " OnClickUpgrade");
			Says(game, "건설로봇이 부족합니다.\n[로봇관리소]를 업그레이드하거나 건설 작업을 즉시 완료하세요.");
			Assert.Equal(0, Unit(201).upgrade_complete_time);
		}
	}

	[Fact]
	public void CancellingGivesHalfBackAndRemovingAThird()
	{
		using (var game = GameSession.AtHomeBase())
		{
			const string modal = "UI Root/InstantPanel/PopupDefenseInformationModal";
			Tap(game, 303);
			game.Do("send " + Buttons + " OnClickUpgrade");
			// The upgrade of 303 takes 500 crystal (3,000 to 2,500); cancelling returns half, 250,
			// bringing it to 2,750, and gas reads 2,950.
			Answered(game, "send " + modal + " OnClickUpgrade", () => Unit(303).upgrade_complete_time > 0);
			Assert.Equal(2500, User.crystal_updater.GetCurrentValue());
			game.Do("send " + Buttons + " OnClickConstructCancel");
			Answered(game, "send UI Root/InstantPanel/OKCancelPopup OnClickOk", () => Unit(303).upgrade_complete_time == 0);
			Assert.Equal(2750, User.crystal_updater.GetCurrentValue());
			Assert.Equal(2950, User.gas_updater.GetCurrentValue());
			// Removing the unit then raises crystal from 2,750 to 2,810.
			game.Do("send " + Buttons + " OnClickRemove");
			Assert.StartsWith("선택한 유닛을 제거하시겠습니까?", game.Label("UI Root/InstantPanel/OKCancelPopup/label"));
			Answered(game, "send UI Root/InstantPanel/OKCancelPopup OnClickOk", () => Unit(303) == null);
			Assert.Equal(2810, User.crystal_updater.GetCurrentValue());
		}
	}
}
