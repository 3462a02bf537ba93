/*
 * Shows a player's profile in a full-screen popup with three tab pages: profile and achievements,
 * adjutant skill and research effects, and ship specializations. Init resets the tabs, draws a
 * blank popup and asks the login server for the player's identity. ProcessNetworkMessage handles
 * that reply by storing the nickname, empire and relationship flags, then asks the game server
 * named in the reply for profile data. The profile reply fills the cached JSON nodes and two
 * adjutant dictionaries, and Refresh rebuilds every page from those fields. The buttons send a
 * friend request, start a visit, open a mock battle entry or jump to the empire screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerInfoPopup : PopupFullscreen
{
	/// <summary>
	/// One root object per tab. Refresh activates exactly one of them, chosen by cate; the adjutant
	/// and ship item lists are looked up under the second and third pages.
	/// </summary>
	public GameObject objTabPage1;
	public GameObject objTabPage2;
	public GameObject objTabPage3;

	public UILabel lbNicknameLabel;
	public UILabel lbEmpirename;
	public EmpireMark empireMark;

	public UILabel lbLevel;
	public Transform trExpGauge;
	public UILabel lbExp;

	public UIButton btnAddFriend;
	public UISprite spEmblem;
	public UILabel lbEmblemLabel;
	public UILabel lbRankPointLabel;
	public UILabel lbRankPointValue;
	public UIButton btnVisit;
	public UILabel lbVisitLabel;
	public UIButton btnExcersice;
	public UILabel lbExcersiceLabel;

	public UILabel lbDesc;

	/// <summary>
	/// Twenty-three fixed achievement slots. Refresh fills each one with a hard-wired item id and
	/// the matching profile counters, so slot order and id pairing are set by the code, not by the
	/// data.
	/// </summary>
	public PlayerInfoPopupAchieveItem achieveItem01;
	public PlayerInfoPopupAchieveItem achieveItem02;
	public PlayerInfoPopupAchieveItem achieveItem03;
	public PlayerInfoPopupAchieveItem achieveItem04;
	public PlayerInfoPopupAchieveItem achieveItem05;
	public PlayerInfoPopupAchieveItem achieveItem06;
	public PlayerInfoPopupAchieveItem achieveItem07;
	public PlayerInfoPopupAchieveItem achieveItem08;
	public PlayerInfoPopupAchieveItem achieveItem09;
	public PlayerInfoPopupAchieveItem achieveItem10;
	public PlayerInfoPopupAchieveItem achieveItem11;
	public PlayerInfoPopupAchieveItem achieveItem12;
	public PlayerInfoPopupAchieveItem achieveItem13;
	public PlayerInfoPopupAchieveItem achieveItem14;
	public PlayerInfoPopupAchieveItem achieveItem15;
	public PlayerInfoPopupAchieveItem achieveItem16;
	public PlayerInfoPopupAchieveItem achieveItem17;
	public PlayerInfoPopupAchieveItem achieveItem18;
	public PlayerInfoPopupAchieveItem achieveItem19;
	public PlayerInfoPopupAchieveItem achieveItem20;
	public PlayerInfoPopupAchieveItem achieveItem21;
	public PlayerInfoPopupAchieveItem achieveItem22;
	public PlayerInfoPopupAchieveItem achieveItem23;

	public UILabel lbAdjutantDesc;
	public UILabel lbAdjutantResourceLabel;
	public UILabel lbAdjutantCostLabel;
	public UILabel lbAdjutantTimeLabel;
	public UILabel lbAdjutantResourceCrystalLabel;
	public UILabel lbAdjutantResourceCrystalValue;
	public UILabel lbAdjutantResourceCrystalPlanetLabel;
	public UILabel lbAdjutantResourceCrystalPlanetValue;
	public UILabel lbAdjutantResourceCrystalPlanetPercent;
	public UILabel lbAdjutantResourceCrystalTradeLabel;
	public UILabel lbAdjutantResourceCrystalTradeValue;
	public UILabel lbAdjutantResourceCrystalTradePercent;
	public UILabel lbAdjutantResourceGasLabel;
	public UILabel lbAdjutantResourceGasValue;
	public UILabel lbAdjutantResourceGasPlanetLabel;
	public UILabel lbAdjutantResourceGasPlanetValue;
	public UILabel lbAdjutantResourceGasPlanetPercent;
	public UILabel lbAdjutantResourceGasTradeLabel;
	public UILabel lbAdjutantResourceGasTradeValue;
	public UILabel lbAdjutantResourceGasTradePercent;
	public UILabel lbAdjutantResourceAntimatterLabel;
	public UILabel lbAdjutantResourceAntimatterValue;
	public UILabel lbAdjutantResourceAntimatterPlanetLabel;
	public UILabel lbAdjutantResourceAntimatterPlanetValue;
	public UILabel lbAdjutantResourceAntimatterPlanetPercent;

	public UILabel lbResourceEnergyLabel;
	public UILabel lbResourceEnergyIncrease;

	public UILabel lbCostBuildLabel;
	public UILabel lbCostBuildPercent;
	public UILabel lbCostResearchLabel;
	public UILabel lbCostResearchPercent;
	public UILabel lbCostShipLabel;
	public UILabel lbCostShipPercent;
	public UILabel lbCostSatelliteLabel;
	public UILabel lbCostSatellitePercent;
	public UILabel lbCostSatelliteRefundLabel;
	public UILabel lbCostSatelliteRefundPercent;
	public UILabel lbCostCrystalLabel;
	public UILabel lbCostCrystalPercent;
	public UILabel lbCostGasLabel;
	public UILabel lbCostGasPercent;
	public UILabel lbCostAntimatterLabel;
	public UILabel lbCostAntimatterPercent;

	public UILabel lbTimeBuildLabel;
	public UILabel lbTimeBuildPercent;
	public UILabel lbTimeResearchLabel;
	public UILabel lbTimeResearchPercent;
	public UILabel lbTimeShipLabel;
	public UILabel lbTimeShipPercent;
	public UILabel lbTimeSatelliteLabel;
	public UILabel lbTimeSatellitePercent;

	public UILabel lbBattleStealLabel;
	public UILabel lbBattleStealPercent;
	public UILabel lbBattleShieldLabel;
	public UILabel lbBattleShieldValue;
	public UILabel lbBattleShipHpLabel;
	public UILabel lbBattleShipHpPercent;
	public UILabel lbBattleSatelliteHpLabel;
	public UILabel lbBattleSatelliteHpPercent;

	/// <summary>
	/// Holds the ship items created at runtime once the prebuilt ones run out, and owns the
	/// dummyPaddingBg child that Refresh moves to the last grid row.
	/// </summary>
	public UIScrollView svShipScrollView;

	/// <summary>
	/// Set by Init and SelectTabButton; any other value makes Refresh leave all three pages in
	/// their current active state.
	/// </summary>
	private string				cate = "profile";						// profile, adjutant, ship
	/// <summary>
	/// Account whose data is shown. It is sent as accountno, playerno or friendno depending on the
	/// request, and OnClickVisit compares it with the current visit target.
	/// </summary>
	private long                accountno;
	/// <summary>
	/// is_me and is_friend come only from the get_player_info reply and stay false until it
	/// arrives. Refresh checks is_me first, so it wins over is_friend for the button layout.
	/// </summary>
	private bool                is_me;
	private bool                is_friend;
	private string				nickname = string.Empty;
	/// <summary>
	/// Address of the game server that holds this player's profile. It is used once, to send
	/// get_profile_data after get_player_info succeeds.
	/// </summary>
	private string              gameserver = string.Empty;
	/// <summary>
	/// Values of zero or below mean the player has no empire. This changes the empire label, the
	/// mark and whether OnClickExcersice and OnClickEmpirename do anything.
	/// </summary>
	private long				empireno;
	private string				empirename = string.Empty;
	private int					mark_shape;
	private int					mark_shape_color;
	private int					mark_pattern;
	private int					mark_pattern_color;

	/// <summary>
	/// Raw JSON from the last successful get_profile_data reply. Refresh treats a null node as "no
	/// data" for its page, and Init does not clear these nodes, so they are replaced only by a new
	/// successful reply.
	/// </summary>
	private SimpleJSON.JSONNode profiledata;
	private SimpleJSON.JSONNode unitspecializationdata;
	private SimpleJSON.JSONNode adjutantdata;
	private SimpleJSON.JSONNode adjutantskillcarddata;

	/// <summary>
	/// Rebuilt from adjutantdata and adjutantskillcarddata on each profile reply, keyed by
	/// adjutantid and skillcardno. Each adjutant item gets both dictionaries so it can look up its
	/// equipped cards.
	/// </summary>
	private Dictionary<int, UserAdjutantData> playerAdjutantsData = new Dictionary<int, UserAdjutantData>();
	private Dictionary<int, UserAdjutantSkillcardData> playerAdjutantSkillcardsData = new Dictionary<int, UserAdjutantSkillcardData>();

	/// <summary>
	/// Entry point. It must run before any network reply, because it stores the account that both
	/// requests send and resets the tab to profile.
	/// </summary>
	public void Init( long _accountno )
	{
		InitPopup();
		accountno = _accountno;
		cate = "profile";

		// The inactive tabs are included too, so every tab is reset; only the first one, the
		// profile tab, is marked selected, matching cate.
		TabButton[] tabs = trContext.GetComponentsInChildren<TabButton>(true);
		for( int i=0, count=tabs.Length; i<count; ++i ) {
			tabs[i].Init();
			tabs[i].SetSelected(i == 0);
		}

		// Passing true blanks the nickname and skips the empire and achievement setup, so no
		// identity from earlier data is drawn before get_player_info answers.
		Refresh(true);
		if( !IsShow() ) { Show(); }
		// The request goes out after Show, so the popup is already visible while it waits.
		StartCoroutine(NetworkInit());
	}

	/// <summary>
	/// Sends get_player_info to the login server, with this popup as the receiver of the reply in
	/// ProcessNetworkMessage. The coroutine yields a single frame and does no more work.
	/// </summary>
	private IEnumerator NetworkInit()
	{
		WWWForm form = new WWWForm();
		form.AddField( "accountno", accountno.ToString() );
		NetworkManager.Instance.SendPacketToLoginServer( this,	"get_player_info", form, true );
		// Cleared again by Refresh and by every reply branch in ProcessNetworkMessage.
		network_waiting = true;

		yield return null;
	}

	/// <summary>
	/// Redraws all three pages from the stored fields on each call, whichever tab is active, so
	/// switching tabs or getting a reply both rebuild everything. showEmpty only controls the
	/// nickname, empire and achievement header; the profile, adjutant and ship sections depend on
	/// their own JSON nodes being non-null.
	/// </summary>
	public void Refresh( bool showEmpty )
	{
		// Every redraw ends any wait, including the first call from Init, which runs before the
		// request is sent.
		network_waiting = false;

		if( cate == "profile" ) {
			objTabPage1.SetActive(true);
			objTabPage2.SetActive(false);
			objTabPage3.SetActive(false);
		}
		else if( cate == "adjutant" ) {
			objTabPage1.SetActive(false);
			objTabPage2.SetActive(true);
			objTabPage3.SetActive(false);
		}
		else if( cate == "ship" ) {
			objTabPage1.SetActive(false);
			objTabPage2.SetActive(false);
			objTabPage3.SetActive(true);
		}

		// For the viewer's own profile the visit and add-friend buttons are hidden and the mock
		// battle button moves left to x 255 to take the freed space. For anyone else it sits at x
		// 390 beside the visit button, and add-friend shows only for non-friends.
		if( is_me ) {
			btnVisit.gameObject.SetActive(false);
			btnExcersice.transform.localPosition = new Vector3( 255.0f, 154.0f, 0.0f );
			lbExcersiceLabel.text = "모의전투";
			btnAddFriend.gameObject.SetActive(false);
		}
		else if( is_friend ) {
			btnVisit.gameObject.SetActive(true);
			lbVisitLabel.text = "방문하기";
			btnExcersice.transform.localPosition = new Vector3( 390.0f, 154.0f, 0.0f );
			lbExcersiceLabel.text = "모의전투";
			btnAddFriend.gameObject.SetActive(false);
		}
		else {
			btnVisit.gameObject.SetActive(true);
			lbVisitLabel.text = "방문하기";
			btnExcersice.transform.localPosition = new Vector3( 390.0f, 154.0f, 0.0f );
			lbExcersiceLabel.text = "모의전투";
			btnAddFriend.gameObject.SetActive(true);
		}

		// Static Korean label text is reassigned on every refresh. Only the number labels further
		// down depend on data.
		lbDesc.text = "플레이어 업적";
		lbRankPointLabel.text = "점";
		
		lbAdjutantDesc.text = "부관 스킬 및 연구 효과";
		lbAdjutantResourceLabel.text = "자원";
		lbAdjutantCostLabel.text = "비용";
		lbAdjutantTimeLabel.text = "시간 및 기타";
		lbAdjutantResourceCrystalLabel.text = "시간당 수정 생산량";
		lbAdjutantResourceCrystalPlanetLabel.text = "행성내";
		lbAdjutantResourceCrystalTradeLabel.text = "교역소";
		lbAdjutantResourceGasLabel.text = "시간당 가스 생산량";
		lbAdjutantResourceGasPlanetLabel.text = "행성내";
		lbAdjutantResourceGasTradeLabel.text = "교역소";
		lbAdjutantResourceAntimatterLabel.text = "시간당 반물질 생산량";
		lbAdjutantResourceAntimatterPlanetLabel.text = "행성내";
		lbResourceEnergyLabel.text = "플레이어 에너지 증가";
		lbCostBuildLabel.text = "건설비용";
		lbCostResearchLabel.text = "연구비용";
		lbCostShipLabel.text = "함선생산비용";
		lbCostSatelliteLabel.text = "위성건설비용";
		lbCostSatelliteRefundLabel.text = "위성 철거 시 자원회수";
		lbCostCrystalLabel.text = "수정 사용량 추가감소";
		lbCostGasLabel.text = "가스 사용량 추가감소";
		lbCostAntimatterLabel.text = "반물질 사용량 추가감소";
		lbTimeBuildLabel.text = "건설시간";
		lbTimeResearchLabel.text = "연구시간";
		lbTimeShipLabel.text = "함선생산시간";
		lbTimeSatelliteLabel.text = "위성건설시간";
		lbBattleStealLabel.text = "적의 자원 약탈량 감소";
		lbBattleShieldLabel.text = "쉴드 시간 증가";
		lbBattleShipHpLabel.text = "방어함선 체력 증가";
		lbBattleSatelliteHpLabel.text = "방어위성 체력 증가";

		// With showEmpty the empire name and mark keep whatever they showed before; only the
		// nickname is blanked.
		if( showEmpty ) {
			lbNicknameLabel.text = string.Empty;
		}
		else {
			lbNicknameLabel.text = nickname;
			// With no empire the name gets a fixed "no empire" text and the mark is reset with all
			// four values at zero.
			if( empireno > 0L ) {
				lbEmpirename.text = empirename;
				empireMark.Init( mark_shape, mark_shape_color, mark_pattern, mark_pattern_color );
			}
			else {
				lbEmpirename.text = "제국 없음";
				empireMark.Init( 0, 0, 0, 0 );
			}

			// Hidden here and shown again below only if profiledata exists, so a refresh without
			// profile data never leaves stale achievements visible.
			achieveItem01.gameObject.SetActive(false);
			achieveItem02.gameObject.SetActive(false);
			achieveItem03.gameObject.SetActive(false);
			achieveItem04.gameObject.SetActive(false);
			achieveItem05.gameObject.SetActive(false);
			achieveItem06.gameObject.SetActive(false);
			achieveItem07.gameObject.SetActive(false);
			achieveItem08.gameObject.SetActive(false);
			achieveItem09.gameObject.SetActive(false);
			achieveItem10.gameObject.SetActive(false);
			achieveItem11.gameObject.SetActive(false);
			achieveItem12.gameObject.SetActive(false);
			achieveItem13.gameObject.SetActive(false);
			achieveItem14.gameObject.SetActive(false);
			achieveItem15.gameObject.SetActive(false);
			achieveItem16.gameObject.SetActive(false);
			achieveItem17.gameObject.SetActive(false);
			achieveItem18.gameObject.SetActive(false);
			achieveItem19.gameObject.SetActive(false);
			achieveItem20.gameObject.SetActive(false);
			achieveItem21.gameObject.SetActive(false);
			achieveItem22.gameObject.SetActive(false);
			achieveItem23.gameObject.SetActive(false);
		}

		// profile
		if( profiledata != null ) {
			// Missing keys are read through SimpleJSON's AsInt and AsFloat, so they appear as zero
			// rather than failing the refresh.
			int userlevel = profiledata["userlevel"].AsInt;
			int userexp = profiledata["userexp"].AsInt;
			int userexpmax = profiledata["userexpmax"].AsInt;

			int crystal = profiledata["crystal"].AsInt;
			int crystal_inc_hour = profiledata["crystal_inc_hour"].AsInt;
			int crystal_inc_hour_add = profiledata["crystal_inc_hour_add"].AsInt;
			int crystal_max = profiledata["crystal_max"].AsInt;

			int gas = profiledata["gas"].AsInt;
			int gas_inc_hour = profiledata["gas_inc_hour"].AsInt;
			int gas_inc_hour_add = profiledata["gas_inc_hour_add"].AsInt;
			int gas_max = profiledata["gas_max"].AsInt;

			int antimatter = profiledata["antimatter"].AsInt;
			int antimatter_inc_hour = profiledata["antimatter_inc_hour"].AsInt;
			int antimatter_inc_hour_add = profiledata["antimatter_inc_hour_add"].AsInt;
			int antimatter_max = profiledata["antimatter_max"].AsInt;

			int defense_power =profiledata["defense_power"].AsInt;

			float reduce_build_cost_by_research = profiledata["reduce_build_cost_by_research"].AsFloat;
			float reduce_defense_cost_by_research = profiledata["reduce_defense_cost_by_research"].AsFloat;
			float reduce_research_cost_by_research = profiledata["reduce_research_cost_by_research"].AsFloat;
			float reduce_ship_cost_by_research = profiledata["reduce_ship_cost_by_research"].AsFloat;
			float reduce_ship_upgrade_cost_by_research = profiledata["reduce_ship_upgrade_cost_by_research"].AsFloat;

			float reduce_build_cost = profiledata["reduce_build_cost"].AsFloat; 
			float reduce_build_time = profiledata["reduce_build_time"].AsFloat; 
			float reduce_defense_cost = profiledata["reduce_defense_cost"].AsFloat; 
			float reduce_defense_time = profiledata["reduce_defense_time"].AsFloat; 
			float reduce_ship_cost = profiledata["reduce_ship_cost"].AsFloat; 
			float reduce_ship_time = profiledata["reduce_ship_time"].AsFloat; 
			float reduce_research_cost = profiledata["reduce_research_cost"].AsFloat; 
			float reduce_research_time = profiledata["reduce_research_time"].AsFloat;
			float reduce_crystal_cost = profiledata["reduce_crystal_cost"].AsFloat; 
			float reduce_gas_cost = profiledata["reduce_gas_cost"].AsFloat; 
			float reduce_antimatter_cost = profiledata["reduce_antimatter_cost"].AsFloat; 
			float increase_crystal_resource = profiledata["increase_crystal_resource"].AsFloat;
			float increase_gas_resource = profiledata["increase_gas_resource"].AsFloat;
			float increase_antimatter_resource = profiledata["increase_antimatter_resource"].AsFloat;
			float increase_trade_resource = profiledata["increase_trade_resource"].AsFloat;
			float increase_debris_resource = profiledata["increase_debris_resource"].AsFloat;
			float increase_asteroid_resource = profiledata["increase_asteroid_resource"].AsFloat;
			float increase_dark_trade_resource = profiledata["increase_dark_trade_resource"].AsFloat;
			float increase_inspection_gain = profiledata["increase_inspection_gain"].AsFloat;
			float increase_exp_gain = profiledata["increase_exp_gain"].AsFloat;
			float increase_max_energy = profiledata["increase_max_energy"].AsFloat;
			float increase_satellite_refund = profiledata["increase_satellite_refund"].AsFloat;
			float increase_shield_time = profiledata["increase_shield_time"].AsFloat;
			float reduce_stolen_resources = profiledata["reduce_stolen_resources"].AsFloat;
			float increase_satellite_hp = profiledata["increase_satellite_hp"].AsFloat;
			float increase_ship_hp = profiledata["increase_ship_hp"].AsFloat;

			int rank = profiledata["rank"].AsInt;
			int rank_max = profiledata["rank_max"].AsInt;
			int rank_percent = profiledata["rank_percent"].AsInt;
			int rank_percent_max = profiledata["rank_percent_max"].AsInt;
			int ranking_point = profiledata["ranking_point"].AsInt;
			int ranking_point_max = profiledata["ranking_point_max"].AsInt;
			int rank_accum = profiledata["rank_accum"].AsInt;
			int rank_accum_max = profiledata["rank_accum_max"].AsInt;
			int rank_accum_percent = profiledata["rank_accum_percent"].AsInt;
			int rank_accum_percent_max = profiledata["rank_accum_percent_max"].AsInt;
			int ranking_point_accum = profiledata["ranking_point_accum"].AsInt;
			int ranking_point_accum_max = profiledata["ranking_point_accum_max"].AsInt;
			int attack_win_total = profiledata["attack_win_total"].AsInt;
			int attack_win_continuous = profiledata["attack_win_continuous"].AsInt;
			int attack_win_continuous_max = profiledata["attack_win_continuous_max"].AsInt;
			int attack_perfect_total = profiledata["attack_perfect_total"].AsInt;
			int attack_perfect_continuous = profiledata["attack_perfect_continuous"].AsInt;
			int attack_perfect_continuous_max = profiledata["attack_perfect_continuous_max"].AsInt;
			int attack_destroy_core_total = profiledata["attack_destroy_core_total"].AsInt;
			int attack_destroy_ship_total = profiledata["attack_destroy_ship_total"].AsInt;
			int defense_win_total = profiledata["defense_win_total"].AsInt;
			int defense_destroy_ship_total = profiledata["defense_destroy_ship_total"].AsInt;
			long debris_total = profiledata["debris_total"].AsLong;
			int debris_max = profiledata["debris_max"].AsInt;
			long crystal_steal_total = profiledata["crystal_steal_total"].AsLong;
			long gas_steal_total = profiledata["gas_steal_total"].AsLong;
			long antimatter_steal_total = profiledata["antimatter_steal_total"].AsLong;
			int steal_max = profiledata["steal_max"].AsInt;
			int progress_build = profiledata["progress_build"].AsInt;
			int progress_research = profiledata["progress_research"].AsInt;
			int mission_play_total = profiledata["mission_play_total"].AsInt;
			int support_total = profiledata["support_total"].AsInt;

			// Defaults of 1 are overwritten by the out parameters of the call below.
			int rank_league_tierno = 1;
			int rank_step = 1;
			int rank_i = 1;
			// Maps the accumulated ranking points and rank to a league tier number, a step inside
			// that tier and an emblem index. The emblem index picks the sprite, for example 3
			// gives "offense_03_l".
			GameManager.Instance.GetRankingLeagueInfo( ranking_point_accum, rank_accum, out rank_league_tierno, out rank_step, out rank_i );

			// The bracketed hex and [-] wrap a colored span in the NGUI label markup. The EXP line
			// below uses the same markup, e.g. 1234 of 5000 shows "1,234" colored, then " / 5,000
			// EXP.".
			lbLevel.text = string.Format( "[60e5f5]LV.{0}[-]", userlevel );
			// The gauge is scaled on x only, e.g. 300 of 1200 gives 0.25. A zero maximum would
			// divide by zero, so it is drawn full instead.
			if( userexpmax > 0 ) {
				trExpGauge.localScale = new Vector3( (float)userexp / (float)userexpmax, 1.0f, 0.0f );
			}
			else {
				trExpGauge.localScale = Vector3.one;
			}
			lbExp.text = string.Format( "[60e5f5]{0:#,##0}[-] / {1:#,##0} EXP.", userexp, userexpmax );

			// The atlas must be set before spriteName, because the name is resolved in that atlas.
			ResourceManager.Instance.SetSpriteAtlas( "PlayerEmblemAtlas", spEmblem, false, 1.0f );
			spEmblem.spriteName = string.Format("offense_{0:00}_l", rank_i);

			// The tier name is set only if both the tier and the step exist in GameManager's
			// league tables; otherwise the label keeps its earlier text.
			if( GameManager.Instance.leagueInfos.ContainsKey(rank_league_tierno) ) {
				LeagueInfo info = GameManager.Instance.leagueInfos[rank_league_tierno];
				if( info.leagueTierInfos.ContainsKey(rank_step) ) {
					LeagueTierInfo info2 = info.leagueTierInfos[rank_step];
					lbEmblemLabel.text = info2.tier_name;
				}
			}
			// Shows the accumulated points, the same value used to pick the league tier above.
			lbRankPointValue.text = ranking_point_accum.ToString();

			// All slots are shown before Init, so each item is initialized while active.
			achieveItem01.gameObject.SetActive(true);
			achieveItem02.gameObject.SetActive(true);
			achieveItem03.gameObject.SetActive(true);
			achieveItem04.gameObject.SetActive(true);
			achieveItem05.gameObject.SetActive(true);
			achieveItem06.gameObject.SetActive(true);
			achieveItem07.gameObject.SetActive(true);
			achieveItem08.gameObject.SetActive(true);
			achieveItem09.gameObject.SetActive(true);
			achieveItem10.gameObject.SetActive(true);
			achieveItem11.gameObject.SetActive(true);
			achieveItem12.gameObject.SetActive(true);
			achieveItem13.gameObject.SetActive(true);
			achieveItem14.gameObject.SetActive(true);
			achieveItem15.gameObject.SetActive(true);
			achieveItem16.gameObject.SetActive(true);
			achieveItem17.gameObject.SetActive(true);
			achieveItem18.gameObject.SetActive(true);
			achieveItem19.gameObject.SetActive(true);
			achieveItem20.gameObject.SetActive(true);
			achieveItem21.gameObject.SetActive(true);
			achieveItem22.gameObject.SetActive(true);
			achieveItem23.gameObject.SetActive(true);

			// Three display modes are chosen from the maximum rank. A maximum from 1 to 1000
			// passes the rank with id 24, zero passes id 25 with no maximum, and anything larger
			// passes the percentile with id 26. In that last case the fourth argument is 100 minus
			// the stored percent, e.g. a stored 3 gives 97.
			if( rank_accum_max > 0 && rank_accum_max <= 1000 ) {
				achieveItem01.Init( 24, rank_accum_max, rank_accum, 1L );
			}
			else if( rank_accum_max == 0 ) {
				achieveItem01.Init( 25, 0L, rank_accum, 0L );
			}
			else {
				// Declared inside each else block, so this name does not clash with the one in the
				// season-rank block below.
				int cur_rank_percent = 100 - rank_accum_percent;
				achieveItem01.Init( 26, rank_accum_percent_max, rank_accum_percent, cur_rank_percent );
			}

			// The season rank follows the same three-way rule with ids 1, 2 and 3.
			if( rank_max > 0 && rank_max <= 1000 ) {
				achieveItem04.Init( 1, rank_max, rank, 1L );
			}
			else if( rank_max == 0 ) {
				achieveItem04.Init( 2, 0L, rank, 0L );
			}
			else {
				int cur_rank_percent = 100 - rank_percent;
				achieveItem04.Init( 3, rank_percent_max, rank_percent, cur_rank_percent );
			}

			// Counters that have a separate best value pass it as the maximum. Plain totals pass
			// the same number for all three value arguments.
			achieveItem02.Init( 27, ranking_point_accum_max, ranking_point_accum, ranking_point_accum_max );
			achieveItem05.Init( 4, ranking_point_max, ranking_point, ranking_point_max );
			achieveItem03.Init( 5, defense_power, defense_power, defense_power );
			achieveItem06.Init( 6, attack_win_total, attack_win_total, attack_win_total );
			achieveItem07.Init( 7, attack_win_continuous_max, attack_win_continuous, attack_win_continuous_max );
			achieveItem08.Init( 8, attack_perfect_total, attack_perfect_total, attack_perfect_total );
			achieveItem09.Init( 9, attack_perfect_continuous_max, attack_perfect_continuous, attack_perfect_continuous_max );
			achieveItem10.Init( 10, attack_destroy_core_total, attack_destroy_core_total, attack_destroy_core_total );
			achieveItem11.Init( 11, attack_destroy_ship_total, attack_destroy_ship_total, attack_destroy_ship_total );
			achieveItem12.Init( 12, defense_win_total, defense_win_total, defense_win_total );
			achieveItem13.Init( 13, defense_destroy_ship_total, defense_destroy_ship_total, defense_destroy_ship_total );
			achieveItem14.Init( 14, debris_total, debris_total, debris_total );
			achieveItem15.Init( 15, debris_max, debris_max, debris_max );
			achieveItem16.Init( 16, crystal_steal_total, crystal_steal_total, crystal_steal_total );
			achieveItem17.Init( 17, gas_steal_total, gas_steal_total, gas_steal_total );
			achieveItem18.Init( 18, antimatter_steal_total, antimatter_steal_total, antimatter_steal_total );
			achieveItem19.Init( 19, steal_max, steal_max, steal_max );
			achieveItem20.Init( 20, progress_build, progress_build, progress_build );
			achieveItem21.Init( 21, progress_research, progress_research, progress_research );
			achieveItem22.Init( 22, mission_play_total, mission_play_total, mission_play_total );
			achieveItem23.Init( 23, support_total, support_total, support_total );

			// Total hourly crystal is the planet output scaled by its bonus plus the trade output
			// scaled by the trade bonus, each rounded on its own. For example 1000 at 12.5% gives
			// 1125, and 200 at 10% gives 220, for "1,345". The per-source labels show the unscaled
			// amount followed by " (", with the percent in a separate label.
			lbAdjutantResourceCrystalValue.text = string.Format( "{0:#,##0}", Mathf.RoundToInt(crystal_inc_hour * (100.0f + increase_crystal_resource) * 0.01f) + Mathf.RoundToInt(crystal_inc_hour_add * (100.0f + increase_trade_resource) * 0.01f) );
			lbAdjutantResourceCrystalPlanetValue.text = string.Format( "{0:#,##0} (", crystal_inc_hour );
			lbAdjutantResourceCrystalPlanetPercent.text = System.Math.Round(increase_crystal_resource, 1).ToString();
			lbAdjutantResourceCrystalTradeValue.text = string.Format( "{0:#,##0} (", crystal_inc_hour_add );
			lbAdjutantResourceCrystalTradePercent.text = System.Math.Round(increase_trade_resource, 1).ToString();
			lbAdjutantResourceGasValue.text = string.Format( "{0:#,##0}", Mathf.RoundToInt(gas_inc_hour * (100.0f + increase_gas_resource) * 0.01f) + Mathf.RoundToInt(gas_inc_hour_add * (100.0f + increase_trade_resource) * 0.01f) );
			lbAdjutantResourceGasPlanetValue.text = string.Format( "{0:#,##0} (", gas_inc_hour );
			lbAdjutantResourceGasPlanetPercent.text = System.Math.Round(increase_gas_resource, 1).ToString();
			lbAdjutantResourceGasTradeValue.text = string.Format( "{0:#,##0} (", gas_inc_hour_add );
			lbAdjutantResourceGasTradePercent.text = System.Math.Round(increase_trade_resource, 1).ToString();
			// Antimatter has no trade bonus here: the add amount is added as is, after only the
			// planet amount is scaled and rounded.
			lbAdjutantResourceAntimatterValue.text = string.Format( "{0:#,##0}", Mathf.RoundToInt((antimatter_inc_hour * (100.0f + increase_antimatter_resource) * 0.01f)) + antimatter_inc_hour_add );
			lbAdjutantResourceAntimatterPlanetValue.text = string.Format( "{0:#,##0} (", antimatter_inc_hour );
			lbAdjutantResourceAntimatterPlanetPercent.text = System.Math.Round(increase_antimatter_resource, 1).ToString();
			lbResourceEnergyIncrease.text = System.Math.Round(increase_max_energy, 1).ToString();
			// Research and other reductions for the same cost are summed before rounding to one
			// decimal, e.g. 5 + 2.5 shows 7.5. Satellite rows use the defense fields.
			lbCostBuildPercent.text = System.Math.Round(reduce_build_cost_by_research + reduce_build_cost, 1).ToString();
			lbCostResearchPercent.text = System.Math.Round(reduce_research_cost_by_research + reduce_research_cost, 1).ToString();
			lbCostShipPercent.text = System.Math.Round(reduce_ship_cost_by_research + reduce_ship_cost, 1).ToString();
			lbCostSatellitePercent.text = System.Math.Round(reduce_defense_cost_by_research + reduce_defense_cost, 1).ToString();
			lbCostSatelliteRefundPercent.text = System.Math.Round(increase_satellite_refund, 1).ToString();
			lbCostCrystalPercent.text = System.Math.Round(reduce_crystal_cost, 1).ToString();
			lbCostGasPercent.text = System.Math.Round(reduce_gas_cost, 1).ToString();
			lbCostAntimatterPercent.text = System.Math.Round(reduce_antimatter_cost, 1).ToString();
			lbTimeBuildPercent.text = System.Math.Round(reduce_build_time, 1).ToString();
			lbTimeResearchPercent.text = System.Math.Round(reduce_research_time, 1).ToString();
			lbTimeShipPercent.text = System.Math.Round(reduce_ship_time, 1).ToString();
			lbTimeSatellitePercent.text = System.Math.Round(reduce_defense_time, 1).ToString();
			lbBattleStealPercent.text = System.Math.Round(reduce_stolen_resources, 1).ToString();
			// The shield bonus is multiplied by 60 and formatted as seconds, so 1.5 becomes 90
			// seconds before SecondsToTimeString formats it.
			lbBattleShieldValue.text = GameUtils.SecondsToTimeString( Mathf.RoundToInt(increase_shield_time * 60.0f), true );
			lbBattleShipHpPercent.text = System.Math.Round(increase_ship_hp, 1).ToString();
			lbBattleSatelliteHpPercent.text = System.Math.Round(increase_satellite_hp, 1).ToString();
		}
		// 데이터가 비었을 때
		else {
			// Without profile data the level, EXP and tier are blanked, the gauge collapses to
			// zero scale and the emblem falls back to a fixed sprite name.
			lbLevel.text = string.Empty;
			lbExp.text = string.Empty;
			trExpGauge.localScale = Vector3.zero;
			spEmblem.spriteName = "offense_01_s";
			lbEmblemLabel.text = string.Empty;
			lbRankPointValue.text = "0";

			achieveItem01.gameObject.SetActive(false);
			achieveItem02.gameObject.SetActive(false);
			achieveItem03.gameObject.SetActive(false);
			achieveItem04.gameObject.SetActive(false);
			achieveItem05.gameObject.SetActive(false);
			achieveItem06.gameObject.SetActive(false);
			achieveItem07.gameObject.SetActive(false);
			achieveItem08.gameObject.SetActive(false);
			achieveItem09.gameObject.SetActive(false);
			achieveItem10.gameObject.SetActive(false);
			achieveItem11.gameObject.SetActive(false);
			achieveItem12.gameObject.SetActive(false);
			achieveItem13.gameObject.SetActive(false);
			achieveItem14.gameObject.SetActive(false);
			achieveItem15.gameObject.SetActive(false);
			achieveItem16.gameObject.SetActive(false);
			achieveItem17.gameObject.SetActive(false);
			achieveItem18.gameObject.SetActive(false);
			achieveItem19.gameObject.SetActive(false);
			achieveItem20.gameObject.SetActive(false);
			achieveItem21.gameObject.SetActive(false);
			achieveItem22.gameObject.SetActive(false);
			achieveItem23.gameObject.SetActive(false);
		}

		// adjutant
		PlayerInfoPopupAdjutantItem[] adjutantItems = objTabPage2.GetComponentsInChildren<PlayerInfoPopupAdjutantItem>( true );
		// Every existing adjutant item is hidden first, so items beyond the current adjutant count
		// stay hidden after a refresh with fewer adjutants.
		for( int i=0, count=adjutantItems.Length; i<count; ++i ) {
			adjutantItems[i].gameObject.SetActive(false);
		}

		// The list is driven by playerAdjutantsData, not by the JSON node. The node only gates the
		// pass; it is assigned together with the dictionary rebuild.
		if( adjutantdata != null ) {
			int i=0;
			// Items are used in dictionary enumeration order, with i as the position passed to
			// each item.
			foreach( KeyValuePair<int, UserAdjutantData> item in playerAdjutantsData ) {
				if( i < adjutantItems.Length ) {
					adjutantItems[i].gameObject.SetActive(true);
					adjutantItems[i].Init( i, item.Value.adjutantid, playerAdjutantsData, playerAdjutantSkillcardsData );
				}
				else {
					// When the prebuilt items run out, new ones are created under the adjutant
					// page. Later refreshes find them as children and reuse them instead of
					// creating more.
					GameObject obj = ResourceManager.Instance.CreateObject( "UI", "PlayerInfoPopupAdjutantItem", objTabPage2, false );
					obj.GetComponent<PlayerInfoPopupAdjutantItem>().Init( i, item.Value.adjutantid, playerAdjutantsData, playerAdjutantSkillcardsData );
				}
				i += 1;
			}
		}

		// ship
		PlayerInfoPopupShipItem[] shipItems = objTabPage3.GetComponentsInChildren<PlayerInfoPopupShipItem>( true );
		// Hidden for the same reason as the adjutant items. This lookup searches only under the
		// third page.
		for( int i=0, count=shipItems.Length; i<count; ++i ) {
			shipItems[i].gameObject.SetActive(false);
		}

		// Entries whose unitid is outside 101 to 199 are skipped and do not take a grid slot, so
		// index counts only the shown ships.
		if( unitspecializationdata != null ) {
			int offset_y = 0;
			int index = 0;
			SimpleJSON.JSONArray jsons = unitspecializationdata.AsArray;
			for( int i=0; i<jsons.Count; ++i ) {
				SimpleJSON.JSONNode json = jsons[i];
				int unitid = json["unitid"].AsInt;
				int specialization_id = json["specialization_id"].AsInt;
				int specialization_unitlevel = json["specialization_unitlevel"].AsInt;

				if( unitid >= 101 && unitid <= 199 ) {
					if( index < shipItems.Length ) {
						shipItems[index].gameObject.SetActive(true);
						shipItems[index].Init( unitid, specialization_id, specialization_unitlevel );
						// Items are laid out in rows of six, 152 apart in x starting at -379 and
						// 195 apart downward. Index 7 lands in column 1 of row 1 at (-227, -195).
						shipItems[index].transform.localPosition = new Vector3( -379 + 152 * (index % 6), -195 * (index / 6), 0.0f );
					}
					else {
						GameObject obj = ResourceManager.Instance.CreateObject( "UI", "PlayerInfoPopupShipItem", svShipScrollView.gameObject, false );
						obj.GetComponent<PlayerInfoPopupShipItem>().Init( unitid, specialization_id, specialization_unitlevel );
						obj.transform.localPosition = new Vector3( -379 + 152 * (index % 6), -195 * (index / 6), 0.0f );
					}
					// Records the y of the last placed row. With no matching ships it stays zero.
					offset_y = -195 * (index / 6);
					index += 1;
				}
			}
			// Moving the padding object to the last row stretches the scroll content to cover
			// every row, and ResetPosition then recomputes the scroll view bounds from it.
			svShipScrollView.transform.Find("dummyPaddingBg").localPosition = new Vector3( 0.0f, offset_y, 0.0f );
			svShipScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Called by the tab buttons with ids 1 to 3. Any other id keeps the current page but still
	/// redraws.
	/// </summary>
	public void SelectTabButton( int _tabId )
	{
		if( _tabId == 1 ) {
			cate = "profile";
		}
		else if( _tabId == 2 ) {
			cate = "adjutant";
		}
		else if( _tabId == 3 ) {
			cate = "ship";
		}
		// Passes false, so the nickname and achievements are drawn from the fields already
		// received.
		Refresh(false);
	}

	/// <summary>
	/// Handles the replies to the requests this popup sends. Orders it does not know go to the base
	/// class. Each branch clears network_waiting whether the reply succeeded or failed.
	/// </summary>
	public override void ProcessNetworkMessage( string order, SimpleJSON.JSONNode data )
	{
		switch( order )
		{
		case "get_player_info":
			// A positive ret means success. Zero or below opens the "no player info" confirm
			// popup, whose callback is OnClose on this object, so confirming closes the player
			// popup.
			if( data["ret"].AsInt > 0 ) {
				network_waiting = false;
				
				// Stores the identity fields that Refresh and the button handlers read. The empire
				// mark is kept as four separate ints for empireMark.Init.
				is_me = data[ "is_me" ].AsInt > 0 ? true : false;
				is_friend = data[ "is_friend" ].AsInt > 0 ? true : false;
				nickname = data[ "nickname" ].Value;
				gameserver = data[ "gameserver" ].Value;
				empireno = data[ "empireno" ].AsLong;
				empirename = data[ "empirename" ].Value;
				mark_shape = data[ "mark_shape" ].AsInt;
				mark_shape_color = data[ "mark_shape_color" ].AsInt;
				mark_pattern = data[ "mark_pattern" ].AsInt;
				mark_pattern_color = data[ "mark_pattern_color" ].AsInt;

				WWWForm form = new WWWForm();
				form.AddField( "playerno", accountno.ToString() );
				// The second request goes to the game server address just received, sending the
				// account as playerno. Its reply arrives later under get_profile_data.
				NetworkManager.Instance.SendPacketToGameServerUri( gameserver, this, "get_profile_data", form, true );
				// Redraws the identity part right away, while profile data is still pending or
				// left over from earlier.
				Refresh(false);
			}
			else {
				network_waiting = false;
				GameObject popup = UIManager.Instance.GetInstantPanelPopup( "System", typeof(ConfirmPopup).Name, true );
				if( popup != null ) {
					popup.SetActive(true);
					popup.GetComponent<ConfirmPopup>().Init( base.gameObject, "OnClose", "플레이어 정보가 없습니다." );
				}
			}
			break;

		case "get_profile_data":
			if( data["ret"].AsInt > 0 ) {
				network_waiting = false;
				
				// Each node may be null when the key is missing. Refresh then skips that page's
				// content.
				profiledata = data[ "profiledata" ];
				unitspecializationdata = data[ "unitspecializationdata" ];

				// Clearing before the rebuild means adjutants from an earlier reply cannot
				// survive. Dictionary.Add below throws if the reply repeats an adjutantid.
				playerAdjutantsData.Clear();
				adjutantdata = data[ "adjutantdata" ];
				if( adjutantdata != null ) {
					SimpleJSON.JSONArray jsons = adjutantdata.AsArray;
					for( int i=0; i<jsons.Count; ++i ) {
						SimpleJSON.JSONNode json = jsons[i];
						UserAdjutantData data2 = new UserAdjutantData();
						data2.adjutantid = json["adjutantid"].AsInt;
						data2.levelno = json["levelno"].AsInt;
						data2.exp = json["exp"].AsInt;
						data2.expmax = json["expmax"].AsInt;
						// The completion time and state are not in this reply, so they are set to
						// zero.
						data2.action_complete_time = 0;
						data2.action_state = 0;
						data2.additional_skillcardno1 = json["additional_skillcardno1"].AsInt;
						data2.additional_skillcardno2 = json["additional_skillcardno2"].AsInt;
						data2.additional_skillcardno3 = json["additional_skillcardno3"].AsInt;
						data2.additional_skillcardid1 = json["additional_skillcardid1"].AsInt;
						data2.additional_skillcardid2 = json["additional_skillcardid2"].AsInt;
						data2.additional_skillcardid3 = json["additional_skillcardid3"].AsInt;
						data2.additional_skillcardclass1 = json["additional_skillcardclass1"].AsInt;
						data2.additional_skillcardclass2 = json["additional_skillcardclass2"].AsInt;
						data2.additional_skillcardclass3 = json["additional_skillcardclass3"].AsInt;
						playerAdjutantsData.Add( data2.adjutantid, data2 );
					}
				}

				// Skill cards are keyed by skillcardno. A repeated number in the reply makes Add
				// throw.
				playerAdjutantSkillcardsData.Clear();
				adjutantskillcarddata = data[ "adjutantskillcarddata" ];
				if( adjutantskillcarddata != null ) {
					SimpleJSON.JSONArray jsons = adjutantskillcarddata.AsArray;
					for( int i=0; i<jsons.Count; ++i ) {
						SimpleJSON.JSONNode json = jsons[i];
						UserAdjutantSkillcardData data2 = new UserAdjutantSkillcardData();
						data2.skillcardno = json["skillcardno"].AsInt;
						data2.skillcardid = json["skillcardid"].AsInt;
						data2.skillcardclass = json["skillcardclass"].AsInt;
						data2.regtime = 0;
						data2.equipped_adjutantid = json["equipped_adjutantid"].AsInt;
						data2.equipped_adjutantslot = json["equipped_adjutantslot"].AsInt;
						playerAdjutantSkillcardsData.Add( data2.skillcardno, data2 );
					}
				}

				// Redraws with the new data in a single pass after both dictionaries are complete.
				Refresh(false);
			}
			else {
				network_waiting = false;
				GameObject popup = UIManager.Instance.GetInstantPanelPopup( "System", typeof(ConfirmPopup).Name, true );
				if( popup != null ) {
					popup.SetActive(true);
					popup.GetComponent<ConfirmPopup>().Init( base.gameObject, "OnClose", "플레이어 정보가 없습니다." );
				}
			}
			break;

		// The reply to OnClickAddFriend. Failures map fixed negative ret codes to Korean messages
		// shown for 3, and codes not listed show nothing. Both -3 and -13 show the same "already
		// friends" text.
		case "add_friend_request":
			if( data["ret"].AsInt > 0 ) {
				network_waiting = false;
				if( order == "add_friend_request" ) {
					UIManager.Instance.ShowInstantMessage( "친구를 요청하였습니다.", 3 );
				}
			}
			else {
				network_waiting = false;
				int ret = data["ret"].AsInt;
				if( ret == -1 ) {
					UIManager.Instance.ShowInstantMessage( "친구 추가에 실패하였습니다.\n상대방의 친구 수가 너무 많습니다.", 3 );
				}
				else if( ret == -2 ) {
					UIManager.Instance.ShowInstantMessage( "친구를 더이상 추가할 수 없습니다.", 3 );
				}
				else if( ret == -3 ) {
					UIManager.Instance.ShowInstantMessage( "이미 친구 관계입니다.", 3 );
				}
				else if( ret == -11 ) {
					UIManager.Instance.ShowInstantMessage( "한번에 너무 많은 친구 요청을 진행중입니다.", 3 );
				}
				else if( ret == -12 ) {
					UIManager.Instance.ShowInstantMessage( "상대방의 친구 요청이 너무 많습니다.", 3 );
				}
				else if( ret == -13 ) {
					UIManager.Instance.ShowInstantMessage( "이미 친구 관계입니다.", 3 );
				}
				else if( ret == -14 ) {
					UIManager.Instance.ShowInstantMessage( "이미 요청중입니다.", 3 );
				}
			}
			break;

		default:
			base.ProcessNetworkMessage( order, data );
			break;
		}
	}

	/// <summary>
	/// Intentionally empty override; this popup needs no per-update work.
	/// </summary>
	public override void UpdateCallback()
	{
	}

	/// <summary>
	/// Sends the shown account as friendno to the login server. The result comes back to this popup
	/// as add_friend_request.
	/// </summary>
	public void OnClickAddFriend()
	{
		WWWForm form = new WWWForm();
		form.AddField( "friendno", accountno.ToString() );
		NetworkManager.Instance.SendPacketToLoginServer( this,	"add_friend_request", form, true );
	}

	/// <summary>
	/// Does nothing for the viewer's own profile. The reply is routed to GameManager rather than
	/// this popup, so the visit itself is handled there.
	/// </summary>
	public void OnClickVisit()
	{
		if( !is_me ) {
			// Skips the request when visit mode is already showing this same account.
			if( GameManager.Instance.isVisitMode == false || GenericSingleton<VisitInfo>.Instance.accountno != accountno ) {
				WWWForm form = new WWWForm();
				form.AddField( "accountno", accountno.ToString() );
				NetworkManager.Instance.SendPacketToLoginServer( GameManager.Instance, "get_visit_info", form, true );
			}
		}
	}

	/// <summary>
	/// Mock battle is allowed against yourself, a friend, or a member of your own empire.
	/// </summary>
	public void OnClickExcersice()
	{
		// Blocks only when the target is neither you nor a friend and either has no empire or is
		// in a different one. Two players who both lack an empire (empireno 0) are blocked,
		// because empireno <= 0 holds.
		if( !is_me && !is_friend && ( empireno <= 0L || empireno != GenericSingleton<UserInfo>.Instance.empireno ) ) {
			UIManager.Instance.ShowInstantMessage( "모의전투은 같은 제국원이나 친구간에만 실시할 수 있습니다.", 2 );
		}
		else {
			GameObject popup = UIManager.Instance.GetInstantPanelPopup( "UI", typeof(PopupAttackEntry).Name, true );
			if( popup != null ) {
				popup.SetActive(true);
				// Opens the attack entry popup for this account with the other arguments set to
				// false and zeros.
				popup.GetComponent<PopupAttackEntry>().Init( accountno, false, 0L, 0, 0 );
			}
		}
	}

	/// <summary>
	/// Only for players in an empire. The popup closes itself before asking GameManager to open the
	/// empire screen for that empire, passing 0.2f.
	/// </summary>
	public void OnClickEmpirename()
	{
		if( empireno > 0 ) {
			OnClose();
			GameManager.Instance.StartOpenPopupEmpireManage( empireno, 0.2f );
		}
	}
}
