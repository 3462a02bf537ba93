/*
 * Runs a fullscreen shipyard popup with two pages. The production page lists buildable ships,
 * build queues, idle ships and fleet population. The info page shows one ship's stats, skills and
 * specialization tree. Init draws at once from cached UserInfo data and then asks the game server
 * for fresh shipyard data; ProcessNetworkMessage writes each reply into UserInfo and redraws
 * through Refresh. ShowShipyardPage switches pages and, for the info page, calls
 * SelectSpecialization. That method fills the stat, skill and tree widgets and stores the skill
 * ids and research requirement that the click handlers read later. UpdateCallback runs two timed
 * actions: hiding the skill tooltip and opening the research popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A PopupFullscreen subclass whose public fields are NGUI widgets assigned in the scene. The
/// private fields below keep the current page and selection between redraws, so Refresh(false) can
/// redraw the same view after a server reply.
/// </summary>
public class PopupShipyard : PopupFullscreen {
	public UIButton btnBack;
	public GameObject objPageBg1;
	public GameObject objPageBg2;
	public GameObject objProducePage;

	/// <summary>
	/// Holds one ShipBuildPanel child per ship unit id from 101 to 199. Existing children are
	/// reused in order and new ones are created when there are not enough.
	/// </summary>
	public UIScrollView shipSelectScrollView;

	/// <summary>
	/// Parent of the ShipBuildQueue children. ShowShipyardPage initializes them and OnClickBuildNow
	/// looks here for the selected one.
	/// </summary>
	public Transform trBuildWindow;
	public UILabel lbTotalTime;

	/// <summary>
	/// Parent of the ShipyardCurrentShipIcon children, one for each unit with free_unit_count above
	/// zero.
	/// </summary>
	public Transform trFleetPanel;

	/// <summary>
	/// Shows queued plus used population against the maximum plus bonus capacity, computed at the
	/// end of the page-0 drawing.
	/// </summary>
	public UILabel lbShipPopulation;
	public UILabel lbShipPopulationNumber;

	// 함선 정보
	public GameObject objShipInfoPage;

	/// <summary>
	/// Front and back sides of the info page, flipped by TogglePage. Refresh(true) always returns
	/// to the front side.
	/// </summary>
	public GameObject objShipInfoFrontPage;
	public GameObject objShipInfoBackPage;

	public UILabel lbShipInfoName;
	public UITweener twShipInfoIcon;
	public UISprite spShipInfoImage;
	public UILabel lbShipInfoTime;
	public UILabel lbShipInfoPop;
	public UILabel lbShipInfoDetailText;

	/// <summary>
	/// Five stat rows. Each gauge shows its ratio by setting the sprite's localScale.x in
	/// SelectSpecialization.
	/// </summary>
	public UILabel lbShipInfoSpecSubject1;
	public UISprite spShipInfoSpecSubject1Gauge;
	public UILabel lbShipInfoSpecSubject1Value;
	public UILabel lbShipInfoSpecSubject2;
	public UISprite spShipInfoSpecSubject2Gauge;
	public UILabel lbShipInfoSpecSubject2Value;
	public UILabel lbShipInfoSpecSubject3;
	public UISprite spShipInfoSpecSubject3Gauge;
	public UILabel lbShipInfoSpecSubject3Value;
	public UILabel lbShipInfoSpecSubject4;
	public UISprite spShipInfoSpecSubject4Gauge;
	public UILabel lbShipInfoSpecSubject4Value;
	public UILabel lbShipInfoSpecSubject5;
	public UISprite spShipInfoSpecSubject5Gauge;
	public UILabel lbShipInfoSpecSubject5Value;

	/// <summary>
	/// The shared skill tooltip is filled by OnClickSkillIcon1..3. It is hidden by UpdateCallback
	/// three seconds later, or by the next SelectSpecialization.
	/// </summary>
	public UISprite spShipInfoSkillToolTip;
	public UILabel lbShipInfoSkillToolTipTitle;
	public UILabel lbShipInfoSkillToolTipText;
	public UISprite spShipInfoSkillIconBg1;
	public UISprite spShipInfoSkillIconBg2;
	public UISprite spShipInfoSkillIconBg3;
	public UISprite spShipInfoSkillIcon1;
	public UISprite spShipInfoSkillIcon2;
	public UISprite spShipInfoSkillIcon3;
	public UILabel lbShipInfoSkillIconLabel1;
	public UILabel lbShipInfoSkillIconLabel2;
	public UILabel lbShipInfoSkillIconLabel3;
	public GameObject objShipInfoSkillIconEffect1;
	public GameObject objShipInfoSkillIconEffect2;
	public GameObject objShipInfoSkillIconEffect3;

	/// <summary>
	/// Tree nodes named after specialization ids 11, 21, 22, 31 and 32: the first digit is the tier
	/// and the second the branch. SelectSpecialization shows, hides and moves them according to
	/// which rows UserInfo holds.
	/// </summary>
	public ShipyardSpecializationIcon shipyardSpecializationIcon11;
	public ShipyardSpecializationIcon shipyardSpecializationIcon21;
	public ShipyardSpecializationIcon shipyardSpecializationIcon22;
	public ShipyardSpecializationIcon shipyardSpecializationIcon31;
	public ShipyardSpecializationIcon shipyardSpecializationIcon32;
	public ShipyardSpecializationSelector shipyardSpecializationSelector;
	/// <summary>
	/// Connectors between tiers. Which ones are visible, and whether each uses the -1 or -2 line
	/// sprite, is chosen per tree shape in SelectSpecialization.
	/// </summary>
	public UISprite spArrow11_1;
	public UISprite spArrow11_2;
	public UISprite spArrow21_1;
	public UISprite spArrow21_2;

	public UILabel lbDescText;
	public UIButton btnChangeSpecialization;
	public UILabel lbChangeSpecialization;

	public UISprite spTypeBg;
	public UILabel lbTypeLabel;

	/// <summary>
	/// The specialization highlighted on the info page, which may differ from the one the ship
	/// uses. OnClickChangeSpecialization sends this value to the server.
	/// </summary>
	int selected_specialization_id = 11;

	int page_step = 0; // 0:cur ship info, 1:ship select
	/// <summary>
	/// Unit id shown on the info page, 0 on the production page. Combined with a specialization id
	/// as shipid * 100 + specId to form lookup keys.
	/// </summary>
	int showing_shipid = 0;

	bool shipInfoShowFront = true;
	/// <summary>
	/// Skill ids of the highlighted specialization, 0 for an empty slot. The OnClickSkillIcon
	/// handlers read these rather than looking the skills up again.
	/// </summary>
	int[] skills = new int[3];

	/// <summary>
	/// Time.time at which UpdateCallback hides the tooltip; 0 means no hide is pending.
	/// </summary>
	float skillDescShowTime = 0f;

	/// <summary>
	/// Set by SelectSpecialization when the highlighted specialization is still locked behind
	/// research. research_id and research_level are the two halves of a research kind number.
	/// </summary>
	bool research_required = false;
	string required_research_name = string.Empty;
	int research_id = 0;
	int research_level = 0;

	/// <summary>
	/// Time.time at which UpdateCallback opens the research popup; 0 means none is pending. Refresh
	/// clears it.
	/// </summary>
	float openPopupResearchTime = 0f;

	/// <summary>
	/// Order matters here: draw from cached data first so the popup is never empty, show it, then
	/// start the server request whose reply triggers a second Refresh.
	/// </summary>
	public void Init() {
		InitPopup();
	
		// Switching the scroll view's object off and on runs Unity's OnDisable and OnEnable on its
		// components before panels are filled.
		shipSelectScrollView.gameObject.SetActive(false);
		shipSelectScrollView.gameObject.SetActive(true);

		Refresh(true);

		if (!IsShow()) {
			Show();
		}

		StartCoroutine(NetworkInit());
	}

	/// <summary>
	/// Waits 0.2 seconds, then requests shipyard data. Setting network_waiting makes
	/// OnClickChangeSpecialization do nothing until the get_shipyard_data reply clears the flag, on
	/// success or failure.
	/// </summary>
	IEnumerator NetworkInit() {
		yield return new WaitForSeconds(0.2f);

		// 조선소 정보 얻기
		WWWForm form = new WWWForm();
		form.AddField("refresh", 1);

		NetworkManager.Instance.SendPacketToGameServer(this, "get_shipyard_data", form, true);
		network_waiting = true;
	}

	/// <summary>
	/// showEmpty true resets to the production page and the front side of the info card. false
	/// keeps page_step and showing_shipid, so a server reply redraws whatever the user is viewing.
	/// </summary>
	public void Refresh(bool showEmpty) {
		if (showEmpty) {
			page_step = 0;
			showing_shipid = 0;

			shipInfoShowFront = true;
			objShipInfoFrontPage.SetActive(true);
			objShipInfoBackPage.SetActive(false);
		}

		if (topResourceBar != null) {
			topResourceBar.Init();
		}

		// Cancels a research popup that is still pending from an earlier OnClickGotoResearchOk.
		openPopupResearchTime = 0f;

		// 페이지 그리기
		ShowShipyardPage(page_step, showing_shipid);

		// 알림 팝업 정리
		GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", false);
		// Hides the shared OK/Cancel popup if one is returned, so a prompt raised for the previous
		// state does not stay open over redrawn data.
		if (popup != null) {
			popup.SetActive(false);
		}
	}

	/// <summary>
	/// step - 0:cur_ships, 1:ship info
	/// </summary>
	public void ShowShipyardPage(int _page_step, int _showing_shipid) {
		// Stored so a later Refresh(false) can redraw the same page and ship.
		page_step = _page_step;
		showing_shipid = _showing_shipid;

		// 공통 비주얼
		if (page_step == 0) {
			btnBack.gameObject.SetActive(false);
			objPageBg1.SetActive(true);
			objPageBg2.SetActive(false);
			objProducePage.SetActive(true);
			objShipInfoPage.SetActive(false);

			UIManager.Instance.sceneBase.SetTutorialCondition("shipyardshippage", "false");
		}
		else {
			btnBack.gameObject.SetActive(true);
			objPageBg1.SetActive(false);
			objPageBg2.SetActive(true);
			objProducePage.SetActive(false);
			objShipInfoPage.SetActive(true);

			UIManager.Instance.sceneBase.SetTutorialCondition("shipyardshippage", "true");
		}

		// 페이지에 따라 비주얼 변경
		if (page_step == 0) {
			// 건조 가능 함선
			if (shipSelectScrollView != null) {
				// Includes inactive children, so panels left from an earlier draw are reused
				// before new ones are created. For example, with 3 existing panels and 5 eligible
				// ships, panels 0 to 2 are reinitialized and 2 new ones are created.
				ShipBuildPanel[] labels = shipSelectScrollView.GetComponentsInChildren<ShipBuildPanel>(true);
				bool newCreateLabel = false;
				int loop_index = 0;
				if (GenericSingleton<UserInfo>.Instance.unitsData.Count > 0) {
					foreach(KeyValuePair<int, UserUnitData> item in GenericSingleton<UserInfo>.Instance.unitsData) {
						// Bounds are exclusive, so only unit ids 101 to 199 get a build panel.
						// Idle ships in the fleet panel below are not filtered this way.
						if (item.Value.unitid > 100 && item.Value.unitid < 200) {
							if (loop_index < labels.Length) {
								labels[loop_index].gameObject.SetActive(true);
								labels[loop_index].Init(this, loop_index, item.Value.unitid);
							}
							else {
								GameObject obj = ResourceManager.Instance.CreateObject("UI", "ShipBuildPanel", shipSelectScrollView.gameObject);
								obj.GetComponent<ShipBuildPanel>().Init(this, loop_index, item.Value.unitid);
								newCreateLabel = true;
							}
							loop_index++;
						}
					}
				}

				// Resets the scroll position only when panels were added.
				if (newCreateLabel)
					shipSelectScrollView.ResetPosition();
			}

			// 함선 건조 명령
			if (trBuildWindow != null) {
				lbTotalTime.text = string.Empty;

				// Each queue is re-initialized, and the index of the last one reporting selected
				// is kept.
				ShipBuildQueue[] queues = trBuildWindow.GetComponentsInChildren<ShipBuildQueue>(true);
				int selected_queue_index = 0;
				for (int i=0,i_max=queues.Length; i<i_max; i++) {
					queues[i].Init(this);
					if (queues[i].GetSelected()) {
						selected_queue_index = i;
					}
				}

				// selected_queue_index is also 0 when queue 0 itself is selected, so GetSelected
				// is checked again. Queue 0 is auto-selected only when nothing was selected and
				// the user has at least one production slot.
				if (selected_queue_index == 0 && GenericSingleton<UserInfo>.Instance.produce_queue_max > 0 && queues[0].GetSelected() == false) {
					queues[0].SetSelected(true);
				}
			}

			// 현재 보유 함선
			if (trFleetPanel != null) {
				// All icons are hidden first. Then the list is walked twice: once to count
				// eligible units, then to fill icons. Each icon gets its own index and the total
				// count.
				ShipyardCurrentShipIcon[] icons = trFleetPanel.GetComponentsInChildren<ShipyardCurrentShipIcon>(true);
				for (int i=0,i_max=icons.Length; i<i_max; i++) {
					icons[i].gameObject.SetActive(false);
				}
				
				int icon_count = 0;
				if (GenericSingleton<UserInfo>.Instance.unitsData.Count > 0) {
					// 아이템 갯수 세기
					foreach(KeyValuePair<int, UserUnitData> item in GenericSingleton<UserInfo>.Instance.unitsData) {
						if (item.Value.free_unit_count > 0) {
							icon_count++;
						}
					}

					// 아이템 채우기
					int loop_index = 0;
					foreach(KeyValuePair<int, UserUnitData> item in GenericSingleton<UserInfo>.Instance.unitsData) {
						if (item.Value.free_unit_count > 0) {
							if (loop_index < icons.Length) {
								icons[loop_index].gameObject.SetActive(true);
								icons[loop_index].Init(item.Value.unitid, item.Value.free_unit_specialization_id, item.Value.free_unit_count, loop_index, icon_count);
							}
							else {
								GameObject obj = ResourceManager.Instance.CreateObject("UI", "ShipyardCurrentShipIcon", trFleetPanel.gameObject);
								obj.GetComponent<ShipyardCurrentShipIcon>().Init(item.Value.unitid, item.Value.free_unit_specialization_id, item.Value.free_unit_count, loop_index, icon_count);
							}
							loop_index++;
						}
					}
				}
			}

			// 함대 인구수 및 보유 가능 함대수
			{
				// Population counts ships already in use plus every queued unit at its per-unit
				// population. For example, 10 used plus a queue entry of 3 units with population 2
				// shows 16 against max + max_add.
				int pop = GenericSingleton<UserInfo>.Instance.starport_population_use;
				for (int i=0,i_max=GenericSingleton<UserInfo>.Instance.producesData.Count; i<i_max; i++) {
					UserProduceData data = GenericSingleton<UserInfo>.Instance.producesData[i];
					if (data.unitcount > 0 && data.unitid > 0) {
						UnitInfo info = GameManager.Instance.unitInfos[data.unitid];
						pop += info.population * data.unitcount;
					}
				}

				lbShipPopulation.text = "인구수:";
				lbShipPopulationNumber.text = string.Format("{0:0} / {1:0}", pop, GenericSingleton<UserInfo>.Instance.starport_population_max + GenericSingleton<UserInfo>.Instance.starport_population_max_add);
			}
		}
		else if (page_step == 1 && showing_shipid > 0) {
			// Only runs on the info page with a real ship id; step 1 with id 0 switches visuals
			// only.
			UserUnitData unitdata = GenericSingleton<UserInfo>.Instance.unitsData[showing_shipid];
			
			// 시작은 현재 특화 값으로
			SelectSpecialization(unitdata.free_unit_specialization_id, false);

			// Restarts the icon tween from its first frame each time the page opens.
			twShipInfoIcon.ResetToBeginning();
			twShipInfoIcon.Play(true);
		}
	}

	/// <summary>
	/// Draws everything for one ship-and-specialization pair. kind = showing_shipid * 100 +
	/// specialization id; for example, ship 101 with specialization 21 gives 10121. That key is
	/// used for the user's specialization row and for the sprite name "i10121".
	/// </summary>
	public void SelectSpecialization(int _selected_specialization_id, bool _play_selection_ani) {
		selected_specialization_id = _selected_specialization_id;

		int kind = showing_shipid * 100 + _selected_specialization_id;

		UserUnitData unit_data = GenericSingleton<UserInfo>.Instance.unitsData[showing_shipid];
		UserUnitSpecializationData spec_data = GenericSingleton<UserInfo>.Instance.unitSpecializationsData[kind];

		UnitInfo unitInfo = GameManager.Instance.unitInfos[showing_shipid];
		UnitSpecializationInfo unitSpecInfo = unitInfo.unitSpecializationInfos[_selected_specialization_id];
		// The last level entry is passed to the log scale as the ceiling for this specialization.
		UnitLevelInfo unitLevelInfo_max = unitSpecInfo.unitLevelInfos[unitSpecInfo.unitLevelInfos.Count - 1];

		// A locked specialization has level 0. It is shown as level 1 so the lookups by level - 1
		// below read the first entry.
		int _specialization_unitlevel = spec_data.specialization_unitlevel;
		if (_specialization_unitlevel == 0) _specialization_unitlevel = 1;

		int cur_hp = unitSpecInfo.unitLevelInfos[_specialization_unitlevel-1].hp;
		int cur_attack = unitSpecInfo.unitLevelInfos[_specialization_unitlevel - 1].attack;
		int cur_speed = unitSpecInfo.unitLevelInfos[_specialization_unitlevel - 1].speed;
		int cur_steal = unitSpecInfo.unitLevelInfos[_specialization_unitlevel - 1].steal;

		// Attack range comes from the unit, not from a level entry, so it is the same for every
		// specialization and level.
		int cur_attack_range = unitInfo.attack_range;
		int max_hp = GameManager.Instance.unitSpecMaxInfo.max_hp_ship;
		int max_attack = GameManager.Instance.unitSpecMaxInfo.max_attack;
		int max_speed = GameManager.Instance.unitSpecMaxInfo.max_speed;
		int max_steal = GameManager.Instance.unitSpecMaxInfo.max_steal;
		int max_attack_range = GameManager.Instance.unitSpecMaxInfo.max_attack_range;

		// 특화 스탯 정보
		float logValue = 0f;

		// The returned value goes straight into the gauge's x scale, with the global ship maximum
		// and this specialization's top level as references.
		logValue = GameManager.Instance.GetLogscaleSpecValue(cur_hp, unitLevelInfo_max.hp, max_hp);
		lbShipInfoSpecSubject1.text = "체력:";
		lbShipInfoSpecSubject1Value.text = string.Format("[63b4c5]{0:#,##0}[-]", cur_hp);
		spShipInfoSpecSubject1Gauge.transform.localScale = new Vector3(logValue, 1f, 1f);

		logValue = GameManager.Instance.GetLogscaleSpecValue(cur_attack, unitLevelInfo_max.attack, max_attack);
		lbShipInfoSpecSubject2.text = "공격력:";
		lbShipInfoSpecSubject2Value.text = string.Format("[63b4c5]{0:#,##0}[-]", cur_attack);
		spShipInfoSpecSubject2Gauge.transform.localScale = new Vector3(logValue, 1f, 1f);

		logValue = GameManager.Instance.GetLogscaleSpecValue(cur_speed, unitLevelInfo_max.speed, max_speed);
		lbShipInfoSpecSubject3.text = "이동속도:";
		lbShipInfoSpecSubject3Value.text = string.Format("[63b4c5]{0:#,##0}[-]", cur_speed);
		spShipInfoSpecSubject3Gauge.transform.localScale = new Vector3(logValue, 1f, 1f);

		logValue = GameManager.Instance.GetLogscaleSpecValue(cur_steal, unitLevelInfo_max.steal, max_steal);
		lbShipInfoSpecSubject4.text = "약탈능력:";
		lbShipInfoSpecSubject4Value.text = string.Format("[63b4c5]{0:#,##0}[-]", cur_steal);
		spShipInfoSpecSubject4Gauge.transform.localScale = new Vector3(logValue, 1f, 1f);

		// Range uses a plain ratio instead of the log scale. For example, range 3 with a maximum
		// of 6 fills half the gauge.
		logValue = (float)cur_attack_range / (float)max_attack_range;
		lbShipInfoSpecSubject5.text = "사거리:";
		lbShipInfoSpecSubject5Value.text = string.Format("[63b4c5]{0:#,##0}[-]", cur_attack_range);
		spShipInfoSpecSubject5Gauge.transform.localScale = new Vector3(logValue, 1f, 1f);

		// 정보 보여주기
		lbShipInfoName.text = unitSpecInfo.specialization_unitname + " [659caa]Lv." + _specialization_unitlevel + "[-]";
		spShipInfoImage.spriteName = "i" + kind;
		lbShipInfoTime.text = GameUtils.SecondsToTimeString(unitSpecInfo.unitLevelInfos[_specialization_unitlevel - 1].build_time, true);
		lbShipInfoPop.text = unitInfo.population.ToString();
		lbShipInfoDetailText.text = "[959595]" + unitInfo.desc + "[-]";

		// 관련된 스킬 이미지
		ResourceManager.Instance.SetSpriteAtlas("ShipyardImageAtlas", spShipInfoImage);

		// Slots are cleared first, so a specialization with fewer than three skills leaves the
		// rest at 0, and those are hidden below.
		for (int i=0; i<3; i++) {
			skills[i] = 0;
		}
		for (int i=0,i_max=unitSpecInfo.unitSkills.Count; i<i_max; i++) {
			skills[i] = unitSpecInfo.unitSkills[i];
		}

		// 스킬1
		if (skills[0] > 0) {
			ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spShipInfoSkillIcon1);
			lbShipInfoSkillIconLabel1.gameObject.SetActive(true);
			spShipInfoSkillIcon1.gameObject.SetActive(true);

			spShipInfoSkillIcon1.spriteName = skills[0] + "_2";

			if (GameManager.Instance.skillInfos.ContainsKey(skills[0])) {
				SkillInfo skillInfo = GameManager.Instance.skillInfos[skills[0]];
				if (skillInfo.active_skill_shortname != string.Empty)
					lbShipInfoSkillIconLabel1.text = skillInfo.active_skill_shortname;
				else
					lbShipInfoSkillIconLabel1.text = skillInfo.skillname;

				if (skillInfo.is_active_skill == 1) {
					objShipInfoSkillIconEffect1.SetActive(true);
					spShipInfoSkillIconBg1.spriteName = "fleet_upgrade_skill2";
				}
				else {
					objShipInfoSkillIconEffect1.SetActive(false);
					spShipInfoSkillIconBg1.spriteName = "fleet_upgrade_skill1";
				}
			}
		}
		else {
			lbShipInfoSkillIconLabel1.gameObject.SetActive(false);
			spShipInfoSkillIcon1.gameObject.SetActive(false);
			objShipInfoSkillIconEffect1.SetActive(false);
			spShipInfoSkillIconBg1.spriteName = "fleet_upgrade_skill1";
		}

		// 스킬2
		if (skills[1] > 0) {
			ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spShipInfoSkillIcon2);
			lbShipInfoSkillIconLabel2.gameObject.SetActive(true);
			spShipInfoSkillIcon2.gameObject.SetActive(true);

			spShipInfoSkillIcon2.spriteName = skills[1] + "_2";

			if (GameManager.Instance.skillInfos.ContainsKey(skills[1])) {
				SkillInfo skillInfo = GameManager.Instance.skillInfos[skills[1]];
				if (skillInfo.active_skill_shortname != string.Empty)
					lbShipInfoSkillIconLabel2.text = skillInfo.active_skill_shortname;
				else
					lbShipInfoSkillIconLabel2.text = skillInfo.skillname;

				if (skillInfo.is_active_skill == 1) {
					objShipInfoSkillIconEffect2.SetActive(true);
					spShipInfoSkillIconBg2.spriteName = "fleet_upgrade_skill2";
				}
				else {
					objShipInfoSkillIconEffect2.SetActive(false);
					spShipInfoSkillIconBg2.spriteName = "fleet_upgrade_skill1";
				}

			}
		}
		else {
			lbShipInfoSkillIconLabel2.gameObject.SetActive(false);
			spShipInfoSkillIcon2.gameObject.SetActive(false);
			objShipInfoSkillIconEffect2.SetActive(false);
			spShipInfoSkillIconBg2.spriteName = "fleet_upgrade_skill1";
		}

		// 스킬3
		if (skills[2] > 0) {
			ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spShipInfoSkillIcon3);
			lbShipInfoSkillIconLabel3.gameObject.SetActive(true);
			spShipInfoSkillIcon3.gameObject.SetActive(true);

			spShipInfoSkillIcon3.spriteName = skills[2] + "_2";

			if (GameManager.Instance.skillInfos.ContainsKey(skills[2])) {
				SkillInfo skillInfo = GameManager.Instance.skillInfos[skills[2]];
				if (skillInfo.active_skill_shortname != string.Empty)
					lbShipInfoSkillIconLabel3.text = skillInfo.active_skill_shortname;
				else
					lbShipInfoSkillIconLabel3.text = skillInfo.skillname;

				if (skillInfo.is_active_skill == 1) {
					objShipInfoSkillIconEffect3.SetActive(true);
					spShipInfoSkillIconBg3.spriteName = "fleet_upgrade_skill2";
				}
				else {
					objShipInfoSkillIconEffect3.SetActive(false);
					spShipInfoSkillIconBg3.spriteName = "fleet_upgrade_skill1";
				}
			}
		}
		else {
			lbShipInfoSkillIconLabel3.gameObject.SetActive(false);
			spShipInfoSkillIcon3.gameObject.SetActive(false);
			objShipInfoSkillIconEffect3.SetActive(false);
			spShipInfoSkillIconBg3.spriteName = "fleet_upgrade_skill1";
		}
		// A new selection always hides a tooltip left from the previous one.
		spShipInfoSkillToolTip.gameObject.SetActive(false);

		// 특화 타입 정보
		int kind_Level_1	= showing_shipid * 100 + 11;
		int kind_Level_2_1	= showing_shipid * 100 + 21;
		int kind_Level_2_2	= showing_shipid * 100 + 22;
		int kind_Level_3_1	= showing_shipid * 100 + 31;
		int kind_Level_3_2	= showing_shipid * 100 + 32;

		// have_ means UserInfo holds a row for that node, which decides the tree shape. unlock_
		// means the row exists with a level above 0, which decides the connector sprites.
		bool have_Level_2_2	= false;
		bool have_Level_3_1	= false;
		bool have_Level_3_2	= false;

		bool unlock_Level_1 = false;
		bool unlock_Level_2_1 = false;
		bool unlock_Level_2_2 = false;
		

		if (GenericSingleton<UserInfo>.Instance.unitSpecializationsData.ContainsKey(kind_Level_2_2))
			have_Level_2_2 = true;

		if (GenericSingleton<UserInfo>.Instance.unitSpecializationsData.ContainsKey(kind_Level_3_1))
			have_Level_3_1 = true;

		if (GenericSingleton<UserInfo>.Instance.unitSpecializationsData.ContainsKey(kind_Level_3_2))
			have_Level_3_2 = true;

		if (GenericSingleton<UserInfo>.Instance.unitSpecializationsData.ContainsKey(kind_Level_1)) {
			UserUnitSpecializationData data = GenericSingleton<UserInfo>.Instance.unitSpecializationsData[kind_Level_1];
			if (data.specialization_unitlevel > 0)
				unlock_Level_1 = true;
		}

		if (GenericSingleton<UserInfo>.Instance.unitSpecializationsData.ContainsKey(kind_Level_2_1)) {
			UserUnitSpecializationData data = GenericSingleton<UserInfo>.Instance.unitSpecializationsData[kind_Level_2_1];
			if (data.specialization_unitlevel > 0)
				unlock_Level_2_1 = true;
		}

		if (GenericSingleton<UserInfo>.Instance.unitSpecializationsData.ContainsKey(kind_Level_2_2)) {
			UserUnitSpecializationData data = GenericSingleton<UserInfo>.Instance.unitSpecializationsData[kind_Level_2_2];
			if (data.specialization_unitlevel > 0)
				unlock_Level_2_2 = true;
		}

		// 몇번 트리인지 파악해서 아이콘 배치, 색상 조정
		if (have_Level_2_2) {
			shipyardSpecializationIcon21.transform.localPosition = new Vector3(shipyardSpecializationIcon21.transform.localPosition.x, 58f, 0f);
			shipyardSpecializationIcon22.gameObject.SetActive(true);
			shipyardSpecializationIcon31.gameObject.SetActive(false);
			shipyardSpecializationIcon32.gameObject.SetActive(false);
			spArrow11_1.gameObject.SetActive(false);
			spArrow11_2.gameObject.SetActive(true);
			spArrow21_1.gameObject.SetActive(false);
			spArrow21_2.gameObject.SetActive(false);

			if (unlock_Level_1) {
				spArrow11_2.spriteName = "fleet_popup_skillline2-1";
			}
			else {
				spArrow11_2.spriteName = "fleet_popup_skillline2-2";
			}
		}
		else if (have_Level_3_1 && have_Level_3_2) {
			shipyardSpecializationIcon21.transform.localPosition = new Vector3(shipyardSpecializationIcon21.transform.localPosition.x, 0f, 0f);
			shipyardSpecializationIcon22.gameObject.SetActive(false);
			shipyardSpecializationIcon31.gameObject.SetActive(true);
			shipyardSpecializationIcon31.transform.localPosition = new Vector3(shipyardSpecializationIcon31.transform.localPosition.x, 58f, 0f);
			shipyardSpecializationIcon32.gameObject.SetActive(true);
			spArrow11_1.gameObject.SetActive(true);
			spArrow11_2.gameObject.SetActive(false);
			spArrow21_1.gameObject.SetActive(false);
			spArrow21_2.gameObject.SetActive(true);

			if (unlock_Level_1) {
				spArrow11_1.spriteName = "fleet_popup_skillline1-1";
			}
			else {
				spArrow11_1.spriteName = "fleet_popup_skillline1-2";
			}

			if (unlock_Level_2_1) {
				spArrow21_2.spriteName = "fleet_popup_skillline2-1";
			}
			else {
				spArrow21_2.spriteName = "fleet_popup_skillline2-2";
			}
		}
		else if (have_Level_3_1) {
			shipyardSpecializationIcon21.transform.localPosition = new Vector3(shipyardSpecializationIcon21.transform.localPosition.x, 0f, 0f);
			shipyardSpecializationIcon22.gameObject.SetActive(false);
			shipyardSpecializationIcon31.gameObject.SetActive(true);
			shipyardSpecializationIcon31.transform.localPosition = new Vector3(shipyardSpecializationIcon31.transform.localPosition.x, 0f, 0f);
			shipyardSpecializationIcon32.gameObject.SetActive(false);
			spArrow11_1.gameObject.SetActive(true);
			spArrow11_2.gameObject.SetActive(false);
			spArrow21_1.gameObject.SetActive(true);
			spArrow21_2.gameObject.SetActive(false);

			if (unlock_Level_1) {
				spArrow11_1.spriteName = "fleet_popup_skillline1-1";
			}
			else {
				spArrow11_1.spriteName = "fleet_popup_skillline1-2";
			}

			if (unlock_Level_2_1) {
				spArrow21_1.spriteName = "fleet_popup_skillline1-1";
			}
			else {
				spArrow21_1.spriteName = "fleet_popup_skillline1-2";
			}
		}
		else {
			shipyardSpecializationIcon21.transform.localPosition = new Vector3(shipyardSpecializationIcon21.transform.localPosition.x, 0f, 0f);
			shipyardSpecializationIcon22.gameObject.SetActive(false);
			shipyardSpecializationIcon31.gameObject.SetActive(false);
			shipyardSpecializationIcon32.gameObject.SetActive(false);
			spArrow11_1.gameObject.SetActive(true);
			spArrow11_2.gameObject.SetActive(false);
			spArrow21_1.gameObject.SetActive(false);
			spArrow21_2.gameObject.SetActive(false);

			if (unlock_Level_1) {
				spArrow11_1.spriteName = "fleet_popup_skillline1-1";
			}
			else {
				spArrow11_1.spriteName = "fleet_popup_skillline1-2";
			}
		}
			
		// All five icons are initialized, including hidden ones, each with the ship id.
		shipyardSpecializationIcon11.Init(showing_shipid);
		shipyardSpecializationIcon21.Init(showing_shipid);
		shipyardSpecializationIcon22.Init(showing_shipid);
		shipyardSpecializationIcon31.Init(showing_shipid);
		shipyardSpecializationIcon32.Init(showing_shipid);
		
		// 선택 아이콘
		if (selected_specialization_id == 11) {
			shipyardSpecializationIcon11.SetSelect(true);
			shipyardSpecializationSelector.transform.localPosition = shipyardSpecializationIcon11.transform.localPosition;
		}
		else if (selected_specialization_id == 21) {
			shipyardSpecializationIcon21.SetSelect(true);
			shipyardSpecializationSelector.transform.localPosition = shipyardSpecializationIcon21.transform.localPosition;
		}
		else if (selected_specialization_id == 22) {
			shipyardSpecializationIcon22.SetSelect(true);
			shipyardSpecializationSelector.transform.localPosition = shipyardSpecializationIcon22.transform.localPosition;
		}
		else if (selected_specialization_id == 31) {
			shipyardSpecializationIcon31.SetSelect(true);
			shipyardSpecializationSelector.transform.localPosition = shipyardSpecializationIcon31.transform.localPosition;
		}
		else if (selected_specialization_id == 32) {
			shipyardSpecializationIcon32.SetSelect(true);
			shipyardSpecializationSelector.transform.localPosition = shipyardSpecializationIcon32.transform.localPosition;
		}

		// The selector animation plays only when the caller asks for it; redraws from
		// ShowShipyardPage and after a change pass false.
		if (_play_selection_ani) {
			shipyardSpecializationSelector.Init();
		}

		// 타입 구분
		if (_selected_specialization_id == 11) {
			spTypeBg.spriteName = "fleet_upgrade1";
			lbTypeLabel.text = "[729598]기본형[-]";
		}
		else if (_selected_specialization_id >= 21 && _selected_specialization_id <= 29) {
			spTypeBg.spriteName = "fleet_upgrade2";
			lbTypeLabel.text = "[6891be]개량형[-]";
		}
		else if (_selected_specialization_id >= 31 && _selected_specialization_id <= 39) {
			spTypeBg.spriteName = "fleet_upgrade3";
			lbTypeLabel.text = "[a07e9a]최종형[-]";
		}

		// 해금여부
		research_required = false;
		research_id = 0;
		research_level = 0;
		required_research_name = string.Empty;

		// When unlocked, the change button is disabled only if the ship already uses this
		// specialization.
		if (spec_data.specialization_unitlevel > 0) { // 해금되었다.
			if (unit_data.free_unit_specialization_id == _selected_specialization_id) { // 현재 선택된 값
				lbDescText.text = "[a4d2d7]현재 사용중인 함선타입입니다.[-]";
				btnChangeSpecialization.isEnabled = false;
				lbChangeSpecialization.text = "함선교체";
			}
			else {
				lbDescText.text = "[a4d2d7]선택된 타입으로 함선을 교체할 수 있습니다.[-]";
				btnChangeSpecialization.isEnabled = true;
				lbChangeSpecialization.text = "함선교체";
			}
		}
		else {
			// The requirement comes from the first level entry. The kind splits into id and level
			// by hundreds: for example, 1203 gives research 12 at level 3.
			int researchKind = unitSpecInfo.unitLevelInfos[0].required_research;
			if (GameManager.Instance.researchInfos.ContainsKey(researchKind)) {
				ResearchInfo info = GameManager.Instance.researchInfos[researchKind];
				
				research_required = true;
				research_id = researchKind / 100;
				research_level = researchKind % 100;
				required_research_name = info.name;
			}
			else {
				research_required = false;
				research_id = 0;
				research_level = 0;
				required_research_name = string.Empty;
			}

			// The button stays enabled while research is required, so clicking it can offer to
			// open the research screen instead of sending a change.
			if (research_required) {
				lbDescText.text = string.Format("[ff0000]{0} Lv.{1} 연구가 필요합니다.[-]", required_research_name, research_level);
				btnChangeSpecialization.isEnabled = true;
				lbChangeSpecialization.text = "[ff0000]함선교체[-]";
			}
		}
	}

	/// <summary>
	/// Both timers compare an absolute Time.time against now, and 0 means off. Each resets itself
	/// to 0 before acting, so each fires once.
	/// </summary>
	public override void UpdateCallback () {
		if (skillDescShowTime > 0f && skillDescShowTime < Time.time) {
			skillDescShowTime = 0f;
			spShipInfoSkillToolTip.gameObject.SetActive(false);
		}

		if (openPopupResearchTime > 0f && openPopupResearchTime < Time.time) {
			openPopupResearchTime = 0f;

			// Reached 0.2 seconds after OnClickGotoResearchOk closed the shipyard, and opens the
			// research popup on the stored research_id.
			GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupResearch", true);
			if (popup != null) {
				popup.SetActive(true);
				popup.GetComponent<PopupResearch>().Init(100, research_id);
			}
		}
	}

	/// <summary>
	/// Flips the info card between front and back. The same tutorial event fires for both sides.
	/// </summary>
	public void TogglePage() {
		shipInfoShowFront = !shipInfoShowFront;

		if (shipInfoShowFront) {
			objShipInfoFrontPage.SetActive(true);
			objShipInfoBackPage.SetActive(false);

			UIManager.Instance.sceneBase.SetTutorialEvent("clickshipinfo");
		}
		else {
			objShipInfoFrontPage.SetActive(false);
			objShipInfoBackPage.SetActive(true);

			UIManager.Instance.sceneBase.SetTutorialEvent("clickshipinfo");
		}
	}

	/// <summary>
	/// Acts only for a filled slot whose skill is known. The tooltip is placed at a fixed offset
	/// from this slot's background, and UpdateCallback hides it 3 seconds later.
	/// </summary>
	public void OnClickSkillIcon1() {
		int skill_kind = skills[0];
		if (skill_kind > 0 && GameManager.Instance.skillInfos.ContainsKey(skill_kind)) {
			SkillInfo skillInfo = GameManager.Instance.skillInfos[skill_kind];

			if (skillInfo.is_active_skill == 1) {
				lbShipInfoSkillToolTipTitle.text = skillInfo.skillname + " (액티브)";
			}
			else {
				lbShipInfoSkillToolTipTitle.text = skillInfo.skillname;
			}

			lbShipInfoSkillToolTipText.text = "[969696]" + skillInfo.skilldesc + "[-]";
			spShipInfoSkillToolTip.gameObject.SetActive(true);
			spShipInfoSkillToolTip.transform.localPosition = new Vector3(spShipInfoSkillIconBg1.transform.localPosition.x - 251f, -75f, 0f);

			skillDescShowTime = Time.time + 3f;

			UIManager.Instance.sceneBase.SetTutorialEvent("clickshipskillinfo");
		}
	}

	/// <summary>
	/// Same as OnClickSkillIcon1, for the second slot and its background position.
	/// </summary>
	public void OnClickSkillIcon2() {
		int skill_kind = skills[1];
		if (skill_kind > 0 && GameManager.Instance.skillInfos.ContainsKey(skill_kind)) {
			SkillInfo skillInfo = GameManager.Instance.skillInfos[skill_kind];

			if (skillInfo.is_active_skill == 1) {
				lbShipInfoSkillToolTipTitle.text = skillInfo.skillname + " (액티브)";
			}
			else {
				lbShipInfoSkillToolTipTitle.text = skillInfo.skillname;
			}

			lbShipInfoSkillToolTipText.text = "[969696]" + skillInfo.skilldesc + "[-]";
			spShipInfoSkillToolTip.gameObject.SetActive(true);
			spShipInfoSkillToolTip.transform.localPosition = new Vector3(spShipInfoSkillIconBg2.transform.localPosition.x - 251f, -75f, 0f);

			skillDescShowTime = Time.time + 3f;

			UIManager.Instance.sceneBase.SetTutorialEvent("clickshipskillinfo");
		}
	}

	/// <summary>
	/// Same as OnClickSkillIcon1, for the third slot and its background position.
	/// </summary>
	public void OnClickSkillIcon3() {
		int skill_kind = skills[2];
		if (skill_kind > 0 && GameManager.Instance.skillInfos.ContainsKey(skill_kind)) {
			SkillInfo skillInfo = GameManager.Instance.skillInfos[skill_kind];

			if (skillInfo.is_active_skill == 1) {
				lbShipInfoSkillToolTipTitle.text = skillInfo.skillname + " (액티브)";
			}
			else {
				lbShipInfoSkillToolTipTitle.text = skillInfo.skillname;
			}

			lbShipInfoSkillToolTipText.text = "[969696]" + skillInfo.skilldesc + "[-]";
			spShipInfoSkillToolTip.gameObject.SetActive(true);
			spShipInfoSkillToolTip.transform.localPosition = new Vector3(spShipInfoSkillIconBg3.transform.localPosition.x - 251f, -75f, 0f);

			skillDescShowTime = Time.time + 3f;

			UIManager.Instance.sceneBase.SetTutorialEvent("clickshipskillinfo");
		}
	}

	/// <summary>
	/// With research required, it only prompts to go to research. Otherwise it sends a change only
	/// when a ship and specialization are set, no request is pending, and the selection differs
	/// from the one in use.
	/// </summary>
	public void OnClickChangeSpecialization() {
		if (research_required == false) {
			if (showing_shipid > 0 && selected_specialization_id > 0 && network_waiting == false) {
				UserUnitData unit_data = GenericSingleton<UserInfo>.Instance.unitsData[showing_shipid];
				if (unit_data.free_unit_specialization_id != selected_specialization_id) {
					// 서버에 전송
					WWWForm wf = new WWWForm();
					wf.AddField("shipid", showing_shipid);
					wf.AddField("specialization_id", selected_specialization_id);

					NetworkManager.Instance.SendPacketToGameServer(this, "set_ship_specialization", wf, false); // 특화 변경의 경우 느리다.

					// 강제로 넣어주자
					unit_data.free_unit_specialization_id = selected_specialization_id;
					SelectSpecialization(unit_data.free_unit_specialization_id, false);
				
					network_waiting = true;
					SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
				}
			}
		}
		else {
			GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
			if (popup != null) {
				popup.SetActive(true);
				popup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickGotoResearchOk", null, "연구가 필요합니다.\n지금 연구소로 이동하시겠습니까?");
			}
		}
	}

	/// <summary>
	/// The shipyard closes first. UpdateCallback opens the research popup 0.2 seconds later, using
	/// the research_id stored by SelectSpecialization.
	/// </summary>
	public void OnClickGotoResearchOk() {
		OnClose();

		openPopupResearchTime = Time.time + 0.2f;
	}

	/// <summary>
	/// If several queues report selected, the last one found wins. With none selected, a confirm
	/// popup asks the user to pick a production queue.
	/// </summary>
	public void OnClickBuildNow() {
		ShipBuildQueue focusQueue = null;

		ShipBuildQueue[] queues = trBuildWindow.GetComponentsInChildren<ShipBuildQueue>(true);
		for (int i=0; i<queues.Length; i++) {
			if (queues[i].GetSelected()) {
				focusQueue = queues[i];
			}
		}

		if (focusQueue != null) {
			focusQueue.BuildShipNow();
		}
		else {
			GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
			if (popup != null) {
				popup.GetComponent<ConfirmPopup>().Init(null, null, "생산중인 큐를 선택해주세요.");
				popup.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Dispatches on the order name, and unhandled orders go to the base class. Each handled
	/// success writes the reply into UserInfo before Refresh(false), because the redraw reads only
	/// from UserInfo.
	/// </summary>
	public override void ProcessNetworkMessage (string order, SimpleJSON.JSONNode data) {
		// Clears network_waiting on both success and failure, which lets specialization changes
		// proceed. Runs the scene-wide refresh only when the reply's refresh field is 1.
		if (order.Equals("get_shipyard_data")) {
			if (data["ret"].AsInt > 0) {
				network_waiting = false;
				GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
				GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
				GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);
				GenericSingleton<UserInfo>.Instance.UpdateUnitSpecializationInfo(data["unitspecializationdata"]);
				GenericSingleton<UserInfo>.Instance.UpdateProduceInfo(data["producedata"]);

				Refresh(false);

				// 재료 갱신 등
				int resource_refresh = data["refresh"].AsInt;
				if (resource_refresh == 1) {
					// 상단 전역 갱신 필요.
					UIManager.Instance.sceneBase.Refresh(false);
				}
			}
			else {
				network_waiting = false;
				UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
			}
		}
		else if (order.Equals("produce_ship") || order.Equals("produce_ship_now") || order.Equals("produce_ship_cancel")) {
			if (data["ret"].AsInt > 0) {
				GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
				GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
				GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);

				// 가장 최근의 요청일 경우에만 업데이트 한다.
				if (GenericSingleton<UserInfo>.Instance.last_produce_packet == 0 || GenericSingleton<UserInfo>.Instance.last_produce_packet == data["packetid"].AsInt) {
					GenericSingleton<UserInfo>.Instance.UpdateProduceInfo(data["producedata"]);
				}

				Refresh(false);
				UIManager.Instance.sceneBase.Refresh(false);
			}
			else {
				UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
			}
		}
		else if (order.Equals("set_ship_specialization")) {
			// Clears network_waiting on either result, then reloads unit and specialization data
			// and redraws both the popup and the scene.
			if (data["ret"].AsInt > 0) {
				network_waiting = false;
				int shipid = data["shipid"].AsInt;
				GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);
				GenericSingleton<UserInfo>.Instance.UpdateUnitSpecializationInfo(data["unitspecializationdata"]);

				Refresh(false);
				UIManager.Instance.sceneBase.Refresh(false);
				
				UIManager.Instance.ShowInstantMessage("함선을 교체하였습니다.", 1);
			}
			else {
				network_waiting = false;
				UIManager.Instance.ShowInstantMessage("오류가 발생하였습니다.", 2);
			}
		}
		else {
			base.ProcessNetworkMessage(order, data);
		}
	}

	/// <summary>
	/// Returns the first build panel, active or not, whose unitid matches, or null if none does.
	/// </summary>
	public Transform GetShipPanel(int shipid) {
		ShipBuildPanel[] labels = shipSelectScrollView.GetComponentsInChildren<ShipBuildPanel>(true);
		for(int i=0,i_max=labels.Length; i<i_max; i++) {
			if (labels[i].unitid == shipid)
				return labels[i].transform;
		}

		return null;
	}

	/// <summary>
	/// Returns to the production page with no ship selected.
	/// </summary>
	public void OnClickBackButton() {
		ShowShipyardPage(0, 0);
		SoundManager.Instance.PlayUISound("일반 취소 효과음");
	}

	/// <summary>
	/// Fires the shipyard-exit tutorial event after the base close.
	/// </summary>
	public override void OnClose() {
		base.OnClose();

		UIManager.Instance.sceneBase.SetTutorialEvent("clickshipyardexit");
	}

	/// <summary>
	/// The prompt calls OnClickAddPopOk on this object by method name when confirmed.
	/// </summary>
	public void OnClickAddPop() {
		GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (popup != null) {
			string popText = "조선소의 함대 보유 인구수 최대량입니다.\n" +
				"보유 가능한 최대 인구수를 증가시키기 위하여 상점으로 이동하시겠습니까?";

			popup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickAddPopOk", null, popText);
			popup.SetActive(true);
		}
	}

	/// <summary>
	/// Opens the shop at a fixed category and item kind.
	/// </summary>
	public void OnClickAddPopOk() {
		string category = "etc";
		int itemkind = 40001;

		GameManager.Instance.GotoShop(category, itemkind);
	}
}
