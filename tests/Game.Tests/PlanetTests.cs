/*
 * Drives the home base through GameSession commands ("send", "input", "wait") and WaitFor polls,
 * then checks popup labels and the UserInfo singleton for the planet's buildings, research and
 * shipyard. Open sends a bottom-button handler and then Settle waits out the popup's data request;
 * Select and Tap send a message straight to one object; OpenResearchItem and ResearchNow work only
 * once the research popup is open. Resource checks read a value before an action and compare it
 * after the server's answer, with ranges where the amount can move in between.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The planet: buildings, research and the shipyard, opened from the selected unit's bottom buttons.
public class PlanetTests
{
	/// <summary>
	/// Every popup path hangs under the instant panel, so a renamed panel or popup breaks all the
	/// lookups built from these constants.
	/// </summary>
	const string Panel = "UI Root/InstantPanel/";
	const string Build = Panel + "PopupBuild";
	const string BuildModal = Panel + "PopupBuildItemConstructionModal";
	const string Research = Panel + "PopupResearch";
	const string ResearchModal = Panel + "PopupResearchItemResearchModal";
	const string Yard = Panel + "PopupShipyard";
	const string Message = Panel + "InstantMessage/msgLabel";

	/// <summary>
	/// Read anew on each access, so a WaitFor lambda sees the values as the latest server answers
	/// leave them; a value kept in a local is a snapshot for comparing before and after.
	/// </summary>
	static UserInfo User { get { return GenericSingleton<UserInfo>.Instance; } }

	// A tap on one of several rows of the same name (the path only reaches the first): what `send` does, on that row.
	static void Tap(GameSession game, Component row, string method)
	{
		// The 0.1 s wait lets frames run, so the popup opened by the handler is there before the
		// next assertion or command.
		row.gameObject.SendMessage(method);
		game.Do("wait 0.1");
	}

	// Selects the base's unit of that id, as a tap on it does.
	static void Select(GameSession game, int unitid)
	{
		// First throws if no space object carries that unit id, so a missing unit fails here
		// rather than at a later path lookup.
		Tap(game, GameObject.Find("UI Root/Space").GetComponentsInChildren<DefenseSpaceObject>().First(o => o.unitid == unitid), "OnClick");
	}

	static void Ok(GameSession game)
	{
		// Waits for the popup to show before its OK is sent, since it may open some frames after
		// the tap that asks for it.
		game.WaitFor(() => game.Shows(Panel + "OKCancelPopup"));
		game.Do("send " + Panel + "OKCancelPopup OnClickOk");
	}

	// A bottom button's popup, once it has the account's data that it asks for 0.2 s after opening (the spinner is gone).
	static void Open(GameSession game, string handler)
	{
		// The handler is a method name on the bottom buttons, such as "OnClickResearch" or
		// "OnClickShipyard".
		game.Do("send UI Root/UI/bottomButtons " + handler);
		Settle(game);
	}

	static void Settle(GameSession game)
	{
		// The 0.3 s wait outlasts the 0.2 s delay before the popup asks for its data, so the
		// spinner check cannot pass before the spinner has appeared; it is also called alone when
		// the shipyard hands over to the research popup.
		game.Do("wait 0.3");
		game.WaitFor(() => !game.Shows("LoadingCircle1(Clone)"));
	}

	static void OpenResearchItem(GameSession game, int cate, int id)
	{
		// The category is tapped first because the item's path lies under that category's scroll
		// view: cate 100 and id 10111 give ResearchScrollViewCate100/Item10111.
		game.Do("send " + Research + "/trContext/CatagoryScrollView/Category" + cate + " OnClick");
		game.Do("send " + Research + "/trContext/ResearchScrollViewCate" + cate + "/Item" + id + " OnClick");
		game.WaitFor(() => game.Shows(ResearchModal));
	}

	// Researches the next level of an item of the open research popup and finishes it with star credits.
	static void ResearchNow(GameSession game, int cate, int id)
	{
		// Level 0 when the item has never been researched; the last wait expects one more, so two
		// calls on item 101 from scratch wait for levels 1 and then 2.
		int level = User.researchsData.ContainsKey(id) ? User.researchsData[id].research_level : 0;
		OpenResearchItem(game, cate, id);
		game.Do("send " + ResearchModal + " OnClickUpgrade");
		// A complete_time above zero marks the research as running; the modal is opened again to
		// reach the upgrade-now button of that running research.
		game.WaitFor(() => User.researchsData.ContainsKey(id) && User.researchsData[id].complete_time > 0);
		OpenResearchItem(game, cate, id);
		game.Do("send " + ResearchModal + " OnClickUpgradeNow");
		Ok(game);
		game.WaitFor(() => User.researchsData[id].research_level == level + 1);
	}

	[Fact]
	public void ThePlanetsCrystalMineIsBuiltAndFinishedWithStarCredits()
	{
		using (var game = GameSession.AtHomeBase())
		{
			game.Do("send UI Root/Space/DefenseSpaceObjectCore(Clone) OnClick");
			// The value -216 is the y of a shown bottom button, so this checks the core's
			// selection put the planet button in place.
			Assert.Equal(-216f, GameObject.Find("UI Root/UI/bottomButtons/trAnchor/PlanetBtn").transform.localPosition.y); // shown
			Open(game, "OnClickPlanetManage");
			string mine = Build + "/trContext/scrollView/PopupBuildItem(Clone)";
			// Seven entries in buildingData mark the account's building data as arrived, not just
			// the first row drawn.
			game.WaitFor(() => game.Shows(mine) && User.buildingData.Count == 7);
			Assert.Equal("수정 채굴기", game.Label(mine + "/lbName"));

			game.Do("send " + mine + " OnClickBuildingBg");
			Assert.Equal("수정 채굴기 [60e5f5]Lv.1[-]", game.Label(BuildModal + "/lbTitle"));
			Assert.Equal("100", game.Label(BuildModal + "/lbResource2"));
			Assert.Equal("30초", game.Label(BuildModal + "/btnUpgrade/lbUpgradeTime"));
			int crystal = User.crystal;
			game.Do("send " + BuildModal + " OnClickUpgrade");
			game.WaitFor(() => User.buildingData[101].upgradeTime > 0);
			// The range leaves room for up to 5 crystal mined between the two reads, around the
			// cost of 100 shown on the modal.
			Assert.InRange(User.crystal, crystal - 100, crystal - 95);
			Assert.Equal(1, User.planet_construct_use);
			// A timer starting "00:00:" has under a minute left, and the button asserted next
			// shows a cost of one star credit.
			game.WaitFor(() => game.Label(mine + "/spUpgrading/lbUpgradingTimer").StartsWith("00:00:"));

			game.Do("send " + mine + " OnClickBuildingBg");
			game.WaitFor(() => game.Shows(BuildModal + "/btnUpgradeNow"));
			Assert.Equal("1", game.Label(BuildModal + "/btnUpgradeNow/lbUpgradeNowStarCredit"));
			int credits = User.starcredit;
			game.Do("send " + BuildModal + " OnClickBuildNow");
			Ok(game);
			game.WaitFor(() => User.buildingData[101].level == 1 && User.starcredit == credits - 1);
			Assert.Equal("[00ff79]수정 채굴기 레벨1[-] 건설 완료\n수정 생산량이 증가했습니다.", game.Label(Message).Replace("\r", ""));
			Assert.Equal("수정 채굴기 [60e5f5]Lv.1[-]", game.Label(mine + "/lbName"));
			Assert.Equal("[677a80]시간당 수정 채취량:[-] [797979]100[-]", game.Label(Build + "/lbPlanetInfo6"));
			Assert.Equal(0, User.planet_construct_use);
		}
	}

	[Fact]
	public void ABuildingWaitsForTheOneItNeeds_AndACancelledConstructionGivesHalfBack()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Open(game, "OnClickPlanetManage");
			game.WaitFor(() => User.buildingData.Count == 7 && GameObject.Find(Build).GetComponentsInChildren<PopupBuildItem>().Length == 7);
			// Looks the rows up anew on each call rather than keeping one, and picks by building
			// id because the rows share one object name.
			PopupBuildItem Item(int id) => GameObject.Find(Build).GetComponentsInChildren<PopupBuildItem>().First(i => i.buildingId == id);

			// The grey name goes with the unmet requirement checked next: the storage needs a
			// level 1 crystal mine.
			Assert.Equal("[898989]수정 저장고[-]", Item(102).lbName.text);
			Tap(game, Item(102), "OnClickBuildingBg");
			Assert.Equal("[ff0000]Lv.1 수정 채굴기 필요[-]", game.Label(BuildModal + "/btnUpgrade/lbUpgrade"));
			game.Do("send " + BuildModal + " OnClickUpgrade");
			Assert.Equal("필요건물을 먼저 건설해야 합니다.", game.Label(Panel + "ConfirmPopup/label"));
			game.Do("send " + Panel + "ConfirmPopup OnClickOk");
			game.Do("send " + BuildModal + " OnClose");

			int crystal = User.crystal, gas = User.gas;
			Tap(game, Item(103), "OnClickBuildingBg");
			game.Do("send " + BuildModal + " OnClickUpgrade");
			game.WaitFor(() => User.buildingData[103].upgradeTime > 0);
			Tap(game, Item(103), "OnClickBuildingBg");
			game.WaitFor(() => game.Shows(BuildModal + "/btnUpgradeCancel"));
			game.Do("send " + BuildModal + " OnClickAbort");
			Ok(game);
			// An upgradeTime back at 0 marks the construction as stopped, and the level staying 0
			// shows nothing was built.
			game.WaitFor(() => User.buildingData[103].upgradeTime == 0);
			Assert.Equal(0, User.buildingData[103].level);
			// Net losses of 45 to 50 crystal and 20 to 25 gas, the ranges leaving room for
			// production during the wait.
			Assert.InRange(User.crystal, crystal - 50, crystal - 45);
			Assert.InRange(User.gas, gas - 25, gas - 20);
			Assert.Equal("가스 추출기", Item(103).lbName.text);
		}
	}

	[Fact]
	public void AResearchRunsInTheLabsProjectSlotAndIsFinishedWithStarCredits()
	{
		using (var game = GameSession.AtHomeBase())
		{
			// Unit 1005 is selected so the research button moves to its shown position before the
			// popup is opened from it.
			Select(game, 1005);
			Assert.Equal(-216f, GameObject.Find("UI Root/UI/bottomButtons/trAnchor/ResearchBtn").transform.localPosition.y);
			Open(game, "OnClickResearch");
			OpenResearchItem(game, 1, 101);
			Assert.Equal("자원 채굴 기술 [60e5f5]Lv.1[-]", game.Label(ResearchModal + "/lbTitle"));
			Assert.Equal("200", game.Label(ResearchModal + "/lbResource2"));
			Assert.Equal(" Lv.1 연구하기", game.Label(ResearchModal + "/btnUpgrade/lbUpgrade"));

			game.Do("send " + ResearchModal + " OnClickUpgrade");
			string project = Research + "/trContext/Projects/ResearchProject1";
			game.WaitFor(() => game.Shows(project + "/nameLabel"));
			Assert.Equal("자원 채굴 기술", game.Label(project + "/nameLabel"));
			// The started research takes one slot of the research queue; the project slot shows
			// its name until the research ends.
			Assert.Equal(1, User.research_queue_use);
			// A timer ending in "초" (seconds) shows the project is counting down before the
			// finish-now path is tried.
			game.WaitFor(() => game.Label(project + "/timerLabel").EndsWith("초"));
			Assert.True(game.Shows(Research + "/trContext/ResearchScrollViewCate1/Item101/Researching"));

			OpenResearchItem(game, 1, 101);
			Assert.Equal("[a4d2d7]현재 연구를 진행중입니다.[-]", game.Label(ResearchModal + "/lbText2"));
			Assert.Equal("1", game.Label(ResearchModal + "/btnUpgradeNow/lbUpgradeNowStarCredit"));
			int credits = User.starcredit;
			game.Do("send " + ResearchModal + " OnClickUpgradeNow");
			Ok(game);
			game.WaitFor(() => User.researchsData[101].research_level == 1);
			game.WaitFor(() => game.Label(Message) == "[00ff79]자원 채굴 기술 레벨1[-] 연구 완료");
			Assert.Equal("자원 채굴 기술 Lv.1", game.Label(Research + "/trContext/ResearchScrollViewCate1/Item101/Name"));
			Assert.False(game.Shows(project + "/nameLabel"));
			game.WaitFor(() => User.starcredit == credits - 1);
		}
	}

	[Fact]
	public void AResearchWaitsForItsPrerequisite_AndTheServerRefusesALevelAboveTheLab()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Open(game, "OnClickResearch");
			OpenResearchItem(game, 1, 102);
			Assert.Equal("[ff0000]선행연구 필요[-]", game.Label(ResearchModal + "/btnUpgrade/lbUpgrade"));
			Assert.Equal("자원 채굴 기술", game.Label(ResearchModal + "/trRequiredResearchItemBg/RequiredItemSlot1/nameLabel"));
			game.Do("send " + ResearchModal + " OnClickUpgrade");
			// Refused in the client with a message only: no entry for 102 is created in
			// researchsData.
			Assert.Equal("선행 연구가 완료되지 않았습니다.", game.Label(Message));
			Assert.False(User.researchsData.ContainsKey(102));

			ResearchNow(game, 1, 101);
			ResearchNow(game, 1, 101);
			OpenResearchItem(game, 1, 101);
			Assert.Equal("자원 채굴 기술 [60e5f5]Lv.3[-]", game.Label(ResearchModal + "/lbTitle"));
			// Levels 1 and 2 went through; the third is sent and refused by the server, which
			// leaves complete_time at 0 and the level at 2.
			game.Do("send " + ResearchModal + " OnClickUpgrade");
			game.WaitFor(() => game.Label(Message) == "연구소를 업그레이드해야 합니다.");
			Assert.Equal(0, User.researchsData[101].complete_time);
			Assert.Equal(2, User.researchsData[101].research_level);
		}
	}

	[Fact]
	public void TheShipyardSendsAnUnresearchedShipToTheLab_ThenBuildsItAndFinishesItWithStarCredits()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Select(game, 1007);
			Assert.Equal(-216f, GameObject.Find("UI Root/UI/bottomButtons/trAnchor/ShipyardBtn").transform.localPosition.y);
			Open(game, "OnClickShipyard");
			string probe = Yard + "/objProducePage/shipSelectScrollView/ShipBuildPanel(Clone)";
			// The grey name marks the probe as unresearched; after its research the same row turns
			// white.
			game.WaitFor(() => game.Shows(probe) && game.Label(probe + "/labelShipName") == "[888888]탐사정[-]");
			Assert.Equal("[ff0000]함선 연구 필요[-]", game.Label(probe + "/labelResearchAlert"));
			game.Do("send " + probe + " OnClickShipIcon");
			Assert.Equal("[ff0000]탐사정 Lv.1 연구가 필요합니다.[-]", game.Label(Yard + "/objShipInfoPage/lbDescText"));
			// For an unresearched ship this button, after the OK, closes the shipyard and opens
			// the lab's modal for that ship's research.
			game.Do("send " + Yard + " OnClickChangeSpecialization");
			Ok(game);
			game.WaitFor(() => game.Shows(ResearchModal) && !game.Shows(Yard));
			Assert.Equal("탐사정 [60e5f5]Lv.1[-]", game.Label(ResearchModal + "/lbTitle"));
			Assert.True(game.Shows(Research + "/trContext/ResearchScrollViewCate100"));
			Settle(game);
			game.Do("send " + ResearchModal + " OnClickUpgrade");
			// Research 10111 is the probe's type: finishing it sets unit 101's free_unit_level to
			// 1.
			game.WaitFor(() => User.researchsData.ContainsKey(10111) && User.researchsData[10111].complete_time > 0);
			OpenResearchItem(game, 100, 10111);
			game.Do("send " + ResearchModal + " OnClickUpgradeNow");
			Ok(game);
			game.WaitFor(() => User.unitsData[101].free_unit_level == 1);
			game.Do("send " + Research + " OnClose");

			Open(game, "OnClickShipyard");
			game.WaitFor(() => game.Shows(probe) && game.Label(probe + "/labelShipName") == "[ffffff]탐사정[-]");
			Assert.Equal("[60e5b5]LV. 1[-]", game.Label(probe + "/lbShipLevel"));
			int crystal = User.crystal;
			// A press and release with no wait between queue one probe, as the count label "1"
			// checks.
			game.Do("send " + probe + "/btnBuildShip OnPress true");
			game.Do("send " + probe + "/btnBuildShip OnPress false");
			string queue = Yard + "/objProducePage/trBuildWindow/ShipBuildQueue1";
			Assert.Equal("[367c8f]1[-]", game.Label(queue + "/labelShipCount"));
			Assert.Equal("mss_10111", GameObject.Find(queue + "/spShipIcon").GetComponent<UISprite>().spriteName);
			game.WaitFor(() => User.producesData[0].next_produce_time > 0);
			// The probe costs between 35 and 40 crystal as read here; production during the wait
			// accounts for the spread.
			Assert.InRange(User.crystal, crystal - 40, crystal - 35);
			Assert.Equal(1, User.produce_queue_use);

			game.Do("send " + Yard + " OnClickBuildNow");
			Ok(game);
			game.WaitFor(() => User.unitsData[101].free_unit_count == 1);
			// An empty count label marks the queue as emptied once the probe is finished and joins
			// the fleet.
			Assert.Equal("", game.Label(queue + "/labelShipCount"));
			Assert.Equal(0, User.producesData[0].unitcount);
			Assert.Contains("msb_10111", GameObject.Find(Yard + "/objProducePage/trFleetPanel").GetComponentsInChildren<ShipyardCurrentShipIcon>().Select(i => i.spShipIcon.spriteName));
		}
	}

	[Fact]
	public void AFighterChangesToItsImprovedTypeOnceThatTypeIsResearched()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Open(game, "OnClickResearch");
			// Research 10211 at level 1 is the starting fighters' type; researching 10221 opens
			// specialization 21, the improved type chosen next.
			Assert.Equal(1, User.researchsData[10211].research_level); // the starting fighters' own type
			ResearchNow(game, 100, 10221);
			game.Do("send " + Research + " OnClose");

			Open(game, "OnClickShipyard");
			ShipBuildPanel Fighter() => GameObject.Find(Yard).GetComponentsInChildren<ShipBuildPanel>().First(p => p.unitid == 102);
			Tap(game, Fighter(), "OnClickShipIcon");
			Assert.Equal("[a4d2d7]현재 사용중인 함선타입입니다.[-]", game.Label(Yard + "/objShipInfoPage/lbDescText"));
			Assert.Equal("fleet_upgrade_pan2", GameObject.Find(Yard + "/objShipInfoPage/shipyardSpecializationIcon21/spBg").GetComponent<UISprite>().spriteName);
			game.Do("send " + Yard + "/objShipInfoPage/shipyardSpecializationIcon21 OnClick");
			Assert.Equal("[a4d2d7]선택된 타입으로 함선을 교체할 수 있습니다.[-]", game.Label(Yard + "/objShipInfoPage/lbDescText"));
			Assert.Equal("[6891be]개량형[-]", game.Label(Yard + "/objShipInfoPage/lbTypeLabel"));
			game.Do("send " + Yard + " OnClickChangeSpecialization");
			game.WaitFor(() => game.Label(Message) == "함선을 교체하였습니다.");
			// The server's answer sets unit 102's specialization to the id of the icon tapped, 21.
			Assert.Equal(21, User.unitsData[102].free_unit_specialization_id);
			game.Do("send " + Yard + " OnClickBackButton");
			Assert.Equal("[ffffff]개량형 전투기[-]", Fighter().labelShipName.text);
			Assert.Equal("[6891be]개량형[-]", Fighter().lbTypeLabel.text);
		}
	}

	[Fact]
	public void HoldingBuildFillsAQueueToItsReserveThenTheNextUntilTheFleetIsFull_AndMinusGivesAShipBack()
	{
		using (var game = GameSession.AtHomeBase())
		{
			Open(game, "OnClickResearch");
			ResearchNow(game, 100, 10111);
			game.Do("send " + Research + " OnClose");
			Open(game, "OnClickShipyard");
			int room = User.starport_population_max + User.starport_population_max_add - User.starport_population_use;
			// The room must exceed one queue's reserve but not two, so the overflow lands in the
			// second queue only: with a reserve of 5 and room 8, queue 1 holds 5 and queue 2 holds
			// 3.
			Assert.InRange(room, User.produce_queue_max_reserve + 1, 2 * User.produce_queue_max_reserve);
			string probe = Yard + "/objProducePage/shipSelectScrollView/ShipBuildPanel(Clone)", queues = Yard + "/objProducePage/trBuildWindow/ShipBuildQueue";

			game.Do("send " + probe + "/btnBuildShip OnPress true");
			// Holding for 3 s lets the repeated build fill both queues until the population
			// message ends it.
			game.Do("wait 3");
			game.Do("send " + probe + "/btnBuildShip OnPress false");
			game.WaitFor(() => game.Label(Message).StartsWith("보유 가능한 함대 인구수를 초과합니다."));
			int second = room - User.produce_queue_max_reserve;
			Assert.Equal("[878787]" + User.produce_queue_max_reserve + "[-]", game.Label(queues + "1/labelShipCount"));
			Assert.Equal("[367c8f]" + second + "[-]", game.Label(queues + "2/labelShipCount"));
			// a probe takes one place, queued or built; the queues go on building meanwhile (a probe each 10 s)
			int places = User.starport_population_max + User.starport_population_max_add;
			Func<int> taken = () => User.starport_population_use + User.producesData.Sum(p => p.unitcount);
			// Queued probes plus built ones reach the fleet's places, whatever the queues have
			// finished by then.
			game.WaitFor(() => taken() == places);

			int crystal = User.crystal;
			for (int press = 0; press < 2; press++) // the first press selects the queue, the next takes a ship out
			{
				System.Threading.Thread.Sleep(1000); // the user's pause: no frame runs between typed commands
				game.Do("send " + queues + "1/btnSubtract OnPress true");
				game.Do("send " + queues + "1/btnSubtract OnPress false");
			}
			// The queue's label follows producesData right after the second press, before the
			// server answers.
			Assert.Equal("[367c8f]" + User.producesData[0].unitcount + "[-]", game.Label(queues + "1/labelShipCount"));
			// One probe leaves the queue at once in the client, so the places taken drop by one.
			Assert.Equal(places - 1, taken());
			game.Do("wait 1"); // the server's answer
			// The server's answer gives the probe's crystal back, at least the 35 its build took
			// at the lowest.
			game.WaitFor(() => taken() == places - 1 && User.crystal >= crystal + 35);
		}
	}
}
