// The start: what the prefab files nest. A label or icon sits inside the background, button, badge or group that the
// game's code hides and shows, so that it goes with it (the wired fields are built as siblings), and a page's fields sit
// in the tab page that the popup shows with them; and the OK/Cancel buttons of the input and question popups close
// their popup after the popup's own method, as a button's second action does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GamePlayer
{
	// The button's second action: after the popup's OnClickOk/OnClickCancel, the popup is closed.
	public class ClosingButtons : MonoBehaviour
	{
		/// <summary>
		/// Unity's SendMessage reaches every component on a GameObject that has a method of the
		/// given name, private ones included. So an OnClickOk sent that way to the popup also runs
		/// here, and deactivating the object hides the popup together with every child under it.
		/// </summary>
		void OnClickOk() { gameObject.SetActive(false); }
		/// <summary>
		/// Cancel closes the popup exactly as OK does; nothing here tells the two buttons apart.
		/// </summary>
		void OnClickCancel() { gameObject.SetActive(false); }
	}

	public static partial class Boot
	{
		/// <summary>
		/// Calls Values while Boot's static fields initialize, mapping each of these four prefab
		/// names to an action that adds ClosingButtons to the GameObject it is given.
		/// </summary>
		static readonly bool closing = Values(new[] { "OKCancelPopup", "OKCancelPopupExit", "CouponPopup", "CustomInputPopup" }
			.ToDictionary(name => name, name => (Action<GameObject>)(go => go.AddComponent<ClosingButtons>())));

		/// <summary>
		/// These lines are shared by every space object prefab, and the prefabs that add lines
		/// append them after these. Order matters: the text background takes its label first, and
		/// only then moves under spUnderControlAlert. Reversed, the background would already sit
		/// one level down, and the next plain-name Find of spUnderControlAlertTextBg, which
		/// searches only the root's direct children, would return null.
		/// </summary>
		static readonly string[] spaceObject = { "spUnderControlAlertTextBg: lbUnderControlAlertText", "spUnderControlAlert: spUnderControlAlertTextBg",
			"spInnerCircle: spInnerCircle1 spInnerCircle2 spInnerCircle3 spInnerCircle4" };
		/// <summary>
		/// Puts all five time labels, colons included, under timerContainer, so deactivating the
		/// container takes the whole clock with it in both adjutant select items.
		/// </summary>
		static readonly string[] timer = { "timerContainer: lbTime lbTimeColon lbMinute lbMinuteColon lbSecond" };
		/// <summary>
		/// Shared by the three upgrade modals. Each resource icon goes under its amount label, and
		/// each button's labels go under the button, so a hidden button also hides its text and its
		/// time or credit amount.
		/// </summary>
		static readonly string[] upgradeButtons = { "lbResource1: spResource1Icon", "lbResource2: spResource2Icon", "lbResource3: spResource3Icon",
			"lbResource4: spResource4Icon", "btnUpgrade: lbUpgrade lbUpgradeTime", "btnUpgradeCancel: lbUpgradeCancel", "btnUpgradeNow: lbUpgradeNow lbUpgradeNowStarCredit" };
		/// <summary>
		/// PopupShipyard lists these lines before its page line, which then moves
		/// spShipInfoSkillToolTip, already holding both labels, into objShipInfoPage.
		/// </summary>
		static readonly string[] skillToolTip = { "spShipInfoSkillToolTip: lbShipInfoSkillToolTipTitle lbShipInfoSkillToolTipText" };
		/// <summary>
		/// Used by four prefabs, two of which append their own lines after it.
		/// </summary>
		static readonly string[] newBadge = { "spNew: lbNewLabel" };

		// prefab -> "parent: children" (paths in the prefab; the children are the parent's siblings)
		static readonly Dictionary<string, string[]> nests = new Dictionary<string, string[]>
		{
			{ "DefenseUI", new[] { "bottomButtons/objNameBg: lbName", "spEmpireNew: lbEmpireNewLabel", "spFriendNew: lbFriendNewLabel",
				"spQuestNew: lbQuestNewLabel", "spMailNew: lbMailNewLabel", "spSettingNew: lbSettingNewLabel", "spSkillCardNew: lbSkillCardNewLabel",
				"spShopNew: lbShopNewLabel", "spRankNew: lbRankNewLabel", "btnEmergency: lbBtnEmergencyEnergy lbBtnEmergencyLabel",
				"spEmergencyDescBg: lbEmergencyDesc", "objReturnBtn: lbReturnBtnLabel", "spConstructionBg: lbConstructionRobot lbConstructionRobotCount",
				"spPlayerStarCredit: lbPlayerStarCreditAmount", "spAdjutantInfo: spAdjutantPortrait", "playerAntimatter: gaugeBarAntimatter labelAntimatter" } },
			{ "DefenseSpaceObjectCore", spaceObject.Append("spNotice: lbNoticeLabel lbNoticeCountLabel").ToArray() },
			{ "DefenseSpaceObjectCoreBuilding", spaceObject.Append("spNotice: lbNoticeLabel lbNoticeCountLabel").ToArray() },
			{ "DefenseSpaceObjectWarpGate", spaceObject.Append("spNotice: lbNoticeLabel").ToArray() },
			{ "DefenseSpaceObjectShips", spaceObject.Concat(new[] { "spNoShipAlertTextBg: lbNoShipAlertText", "spNoShipAlert: spNoShipAlertTextBg",
				"spDirectionCircle: spDirectionCircle2", "patrolPoint: spPatrolCircle1 spPatrolCircle2 spPatrolCircleDeactive" }).ToArray() },
			{ "DefenseSpaceObjectController", spaceObject }, { "DefenseSpaceObjectDebris", spaceObject }, { "DefenseSpaceObjectEtcForceField", spaceObject },
			{ "DefenseSpaceObjectEtcMine", spaceObject }, { "DefenseSpaceObjectEtcTradeCenter", spaceObject }, { "DefenseSpaceObjectSatellite", spaceObject },
			{ "PopupSupport", new[] { "spAlertTextBg: lbAlertText", "btnRequest: lbBtnRequestLabel", "btnSupportedReturn: lbBtnSupportedReturnLabel",
				"btnSupportedCancel: lbBtnSupportedCancelLabel", "objInfoToolTip: lbInfoToolTipLabel", "lbSupportedTime: lbSupportedTimeLeft",
				"objSupported: lbSupportedNickname spSupportedNicknameProfile lbSupportedTime lbSupportedDesc spShipIcon spShipLevel lbSupportedShipCount btnSupportedReturn btnSupportedCancel" } },
			{ "QuestPopupQuestPanel", new[] { "btnReward: lbRewardLabel", "lbResourceNum1: spResourceNum1Icon", "lbResourceNum2: spResourceNum2Icon",
				"lbResourceNum3: spResourceNum3Icon", "spGaugeBg: spGauge" } },
			{ "PopupMissionPanel", new[] { "spMissionPlaying: lbMissionPlayingState lbMissionPlayingTime", "btnPlay: lbBtnPlay",
				"btnPlayNow: lbBtnPlayNow lbBtnPlayNowStarCredit" } },
			{ "PlayUI", new[] { "objReadyBattleBtn: lbReadyBattleBtn", "objNextBtn: lbNextBtn lbNextBtnCostLabel", "objReturnBtn: lbReturnBtn",
				"objBattleStatus: lbBattleStatusLabel lbBattleStatusPercent lbBattleStatusStar1 lbBattleStatusStar2 lbBattleStatusStar3",
				"objAttackerInfo: lbAttackerNickname lbAttackerLevel lbAttackerRankLabel spAttackerRankEmblem",
				"objAttackerResources: attackerEnergy attackerCrystal attackerGas attackerAntimatter",
				"objDefenderInfo: lbDefenderNickname lbDefenderLevel lbDefenderRankLabel spDefenderRankEmblem",
				"objDefenderDefense: lbDefenderPoint lbDefenderDifficulty", "objDefenderResources: defenderCrystal defenderGas defenderAntimatter",
				"objRankChange: lbRankChangeWinLabel lbRankChangeWinRankLabel lbRankChangeWinRankLabelBonus spRankChangeWinRankEmblem lbRankChangeLoseLabel lbRankChangeLoseRankLabel spRankChangeLoseRankEmblem",
				"btnMenuAutoBattle: spMenuAutoBattle lbMenuBtnAutoBattle", "objMenuExpand: spMenuExpandBg lbMenuExpandBg btnMenuAutoBattle btnMenuReturn lbMenuBtnReturn",
				"objMenu: spMenu btnMenu objMenuExpand" } },
			{ "PlayerInfoPopup", new[] { "btnVisit: lbVisitLabel", "objTabPage1: lbDesc " + Fields<PlayerInfoPopup>("achieveItem"),
				"objTabPage2: " + Fields<PlayerInfoPopup>("lbAdjutant", "lbResourceEnergy", "lbCost", "lbTime", "lbBattle"), "objTabPage3: svShipScrollView" } },
			{ "AttackEntryAdjutantSelectItem", timer.Append("btnSelectStatusBg: btnSelectStatusLabel").ToArray() },
			{ "MissionAdjutantSelectItem", timer.Append("btnSelectBonusValue: btnSelectBonusValuePlus").ToArray() },
			{ "PopupDefenseInformationModal", upgradeButtons.Append("spFolderTabBox: lbQueueTitle lbQueue").ToArray() },
			{ "PopupResearchItemResearchModal", upgradeButtons.Concat(skillToolTip).Concat(new[] { "btnInfo: lbInfoLabel",
				"objLevelBar: lbLevelStatus lbLevelNumber spLevelFill", "objTextBg: lbTextDesc" }).ToArray() },
			{ "PopupBuildItemConstructionModal", upgradeButtons },
			{ "PopupShipyard", skillToolTip.Concat(new[] {
				"objProducePage: shipSelectScrollView trBuildWindow lbTotalTime trFleetPanel lbShipPopulation lbShipPopulationNumber",
				"objShipInfoPage: objShipInfoFrontPage objShipInfoBackPage lbShipInfoName twShipInfoIcon spShipInfoImage lbShipInfoTime lbShipInfoPop lbShipInfoDetailText "
					+ "spShipInfoSkillToolTip lbDescText btnChangeSpecialization lbChangeSpecialization spTypeBg lbTypeLabel " + Fields<PopupShipyard>("lbShipInfoSpec",
					"spShipInfoSpec", "spShipInfoSkillIcon", "lbShipInfoSkillIcon", "objShipInfoSkillIcon", "shipyardSpecialization", "spArrow") }).ToArray() },
			{ "PopupMissionPlayModal", new[] { "lbResource1: spResource1Icon", "lbResource2: spResource2Icon", "lbResource3: spResource3Icon",
				"btnAccidentChoice3: btnAccidentChoice3Label" } },
			{ "ShopItem", new[] { "spBonus: lbBonusLabel", "objBackPage: lbBackPageLabel", "lbAmount: spAmountIcon", "lbAmountText: spAmountTextIcon",
				"lbResourceNum: spResourceIcon spMoneyIcon" } },
			{ "ShopDefenseUnitItem", newBadge.Concat(new[] { "objBackPage: labelBackPage", "resourceNum1: resourceIcon1", "resourceNum2: resourceIcon2" }).ToArray() },
			{ "PopupShop", new[] { "spNewCount: lbNewCountLabel" } },
			{ "FriendPopup", new[] { "spNewFriendRequest: lbNewFriendRequestLabel" } },
			{ "MessagePopup", new[] { "objNewTab1: lbNewTab1", "objNewTab2: lbNewTab2", "objNewTab3: lbNewTab3", "objNewTab4: lbNewTab4",
				"objTabPage1: svDefenseReportScrollView", "objTabPage2: svAttackReportScrollView", "objTabPage3: svMessageScrollView lbSubTitle lbSubTitleDesc",
				"objTabPage4: svMissionScrollView" } },
			{ "RankPopup", new[] { "objNewTab3: lbNewTab3", "objNewTab4: lbNewTab4", "btnShowRanker: lbShowRankerLabel", "objTabPage1: svRankAccumScrollView",
				"objTabPage2: svRankScrollView", "objTabPage3: leaqueItem01 leaqueItem02 leaqueItem03 leaqueItem04 leaqueItem05 leaqueItem06 spSelectedLeagueEmblem lbSelectedLeague lbSelectedLeagueScore lbSelectedLeagueReward lbSelectedLeagueRewardCrystal lbSelectedLeagueRewardGas lbSelectedLeagueRewardAntimatter",
				"objTabPage4: svRewardScrollView", "objTabPage5: svEmpireRankScrollView lbShowEmpireRankerLabel" } },
			{ "PopupEmpireManage", new[] { "spEmpireNewMember: lbEmpireNewMemberLabel", "spEmpireNewApply: lbEmpireNewApplyLabel", "btnEmpireJoin: lbBtnEmpireJoin",
				"objTabPage1: empireMark lbEmpireName inputEmpireIntro btnEditEmpireMark lbBtnEditEmpireIntro btnEmpireJoin lbEmpireRank lbEmpireScore lbEmpireMemberCount playerInfoEmperor playerInfoMinister01 playerInfoMinister02",
				"objTabPage2: lbPage2EmpireMember lbPage2EmpireMemberCount scrollViewMemberList", "objTabPage3: scrollViewApplyList" } },
			{ "PopupEmpireChat", new[] { "spEmpireNew: lbEmpireNewLabel",
				"objIntroPage: lbIntroPageBtnCreateTitle lbIntroPageBtnCreateSubTitle lbIntroPageBtnJoinTitle lbIntroPageBtnJoinSubTitle lbIntroPageDesc",
				"objCreatePage: inputLabelCreatePageEmpireName inputLabelCreatePageEmpireIntroduce empireMarkCreatePage",
				"objJoinPage: scrollViewEmpireList inputLabelJoinPageEmpireSearch",
				"objChatPage: lbEmpireMemberCount spEmpireNew scrollViewMessage inputEmpireNotice inputLabelChat btnChangeNotice lbExploreTime lbExploreProgress" } },
			{ "FriendPopupFriendPanel", new[] { "lbRankingPoint: lbRankingPointLabel", "lbGiveCount: lbGiveCountLabel", "lbTakeCount: lbTakeCountLabel" } },
			{ "SettingPopup", new[] { "objTabPage1/btnGoogleLogout: lbBtnGoogleLogout", "objTabPage1/btnClearTutorial: lbBtnClearTutorial" } },
			{ "PopupAttackEntry", newBadge }, { "FormationItem", newBadge },
			{ "ShipBuildPanel", newBadge.Concat(new[] { "labelRes1: spRes1", "labelRes2: spRes2" }).ToArray() },
			{ "PopupAdjutant", new[] { "spSkillCardNew: lbSkillCardNewLabel" } },
			{ "ExploreStagePopup", new[] { "btnInfo: lbInfo" } },
			{ "AdjutantSkillcardInfoPopup", new[] { "spToolTip: lbToolTipLabel", "btn1: lbBtn1" } },
			{ "PopupExplore", new[] { "spRewardToolTip: lbRewardToolTipDesc" } },
			{ "LevelUpPopup", new[] { "objUserBg: lbUserLevel lbUserLevelUpDesc", "objAdjutantBg: spAdjutantImage" } },
		};

		// The names of T's fields that begin with one of the prefixes.
		static string Fields<T>(params string[] prefixes) => string.Join(" ", typeof(T).GetFields().Select(f => f.Name).Where(n => prefixes.Any(n.StartsWith)));

		// Adds the nesting to each prefab's values (after what its own values build).
		static void AddNests()
		{
			// Each entry of nests is handled once; a prefab with no entry keeps its registered
			// action unchanged.
			foreach (var kv in nests)
			{
				// Takes the action registered so far; when there is none, values stays null and
				// the wrapper skips it through ?.Invoke. Only what was registered before this call
				// is captured, so AddNests must run after the registrations it is meant to follow.
				EngineHost.PrefabValues.TryGetValue(kv.Key, out Action<GameObject> values);
				// This local copy is captured by the lambda, so each wrapper keeps its own
				// prefab's lines next to its own action.
				string[] lines = kv.Value;
				// The prefab's own action runs first because the nest paths assume the layout it
				// leaves. For example, SettingPopup's line names objTabPage1/btnGoogleLogout,
				// which exists only once Page has moved that button and its label into
				// objTabPage1. A second AddNests call would wrap again and run Nest twice, and the
				// repeated sibling lookup of an already moved child would find nothing.
				EngineHost.PrefabValues[kv.Key] = go => { values?.Invoke(go); Nest(go, lines); };
			}
		}

		/// <summary>
		/// Handles lines in array order, so a later line can move a parent that an earlier line has
		/// already filled. Setting Transform.parent keeps world position, so nothing shifts on
		/// screen; only the hierarchy changes.
		/// </summary>
		static void Nest(GameObject go, string[] lines)
		{
			foreach (string line in lines)
			{
				// Example: "btnUpgrade: lbUpgrade lbUpgradeTime" gives p[0] = "btnUpgrade" and
				// p[1] = "lbUpgrade lbUpgradeTime". A line without ": " has no p[1] and throws
				// IndexOutOfRangeException.
				string[] p = line.Split(": ");
				// A path with slashes descends through the prefab, as in
				// "bottomButtons/objNameBg", while a bare name matches only a direct child of the
				// root. A miss returns null, and the next line then throws NullReferenceException.
				Transform parent = go.transform.Find(p[0]);
				// Children are looked up beside the parent, under parent.parent. For
				// "bottomButtons/objNameBg: lbName", lbName must sit directly under bottomButtons,
				// and it ends up under objNameBg.
				foreach (string child in p[1].Split(' ')) parent.parent.Find(child).parent = parent;
			}
		}
	}
}
