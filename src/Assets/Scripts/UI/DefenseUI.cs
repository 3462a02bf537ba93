/*
 * Fills and drives the on-screen overlay of the defense scene. Init picks one of two layouts from
 * GameManager.Instance.isVisitMode: the player's own base is filled from the UserInfo singleton,
 * and a visited base is filled from VisitInfo. Most click handlers open a popup through
 * UIManager.GetInstantPanelPopup. The resource handlers store a shop category and item id in
 * fields that OnClickResourceOk later hands to GotoShop, so that confirm callback depends on which
 * handler ran last. Update hides the emergency description once the deadline set by
 * OnClickEmergencyInfo passes, and the map editor methods send unit data to the editor server.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Every public field is a widget reference that this class never assigns. Init and the handlers
/// only toggle, position and fill these widgets.
/// </summary>
public class DefenseUI : MonoBehaviour
{
	public DefenseBottomButtons bottomButtons;
	
	// 왼쪽 정보
	public UILabel lbConstructionRobot;
	public UILabel lbConstructionRobotCount;
	public UISprite spAttack;
	public UILabel lbFleetCount;
	
	/// <summary>
	/// Shown only for the player's own base and hidden in visit mode; objRightVisitInfo and
	/// objDefenseInfo are the reverse.
	/// </summary>
	public GameObject objLeftInfo;
	
	public UILabel lbShield;
	public RemainTimer shieldTimer;
	public UILabel lbEmergency;
	public RemainTimer emergencyTimer;
	public UIButton btnEmergency;
	public UILabel lbBtnEmergencyEnergy;
	public UILabel lbBtnEmergencyLabel;
	public UISprite spEmergencyDescBg;
	public UILabel lbEmergencyDesc;
	
	// 오른쪽 정보(방문시)
	public GameObject objRightVisitInfo;
	
	/// <summary>
	/// These visit-side widgets are filled only in the visit branch of Init, from VisitInfo rather
	/// than UserInfo.
	/// </summary>
	public UILabel lbVisitShield;
	public RemainTimer visitShieldTimer;
	public UILabel lbVisitEmergency;
	public RemainTimer visitEmergencyTimer;
	
	// 방어력
	public GameObject objDefenseInfo;
	
	public UILabel lbDefense;
	public UILabel lbDefensePoint;
	
	// 부관
	public UISprite spAdjutantInfo;
	public UISprite spAdjutantPortrait;
	
	// 플레이어 정보
	public GameObject objPlayerInfo;
	
	public UILabel lbPlayerNickname;
	public UILabel lbPlayerLevel;
	public UISprite spPlayerExpBar;
	public UISprite spPlayerRankingEmblem;
	public UILabel lbPlayerRanking;

	public GameObject objPlayerResources;
	/// <summary>
	/// In home mode these timers and gauges are started from UserInfo updater objects, so they keep
	/// counting on their own after Init.
	/// </summary>
	public RemainTimer energyUnlimitedTimer;
	public GaugeTimerPeriod playerEnergy;
	public GaugeTimerResource playerCrystal;
	public GaugeTimerResource playerGas;
	public GaugeTimerResource playerAntimatter;
	public UISprite spPlayerStarCredit;
	/// <summary>
	/// The star credit label shows starcredit plus starcredit_gift with thousands separators, here
	/// and in RefreshStarCredit.
	/// </summary>
	public UILabel lbPlayerStarCreditAmount;	// "9,999,999,999"
	
	/// <summary>
	/// The gauge bars and their labels are written only in visit mode, as static ratios taken from
	/// VisitInfo.
	/// </summary>
	public UISprite gaugeBarCrystal;
	public UILabel labelCrystal;

	public UISprite gaugeBarGas;
	public UILabel labelGas;

	public UISprite gaugeBarAntimatter;
	public UILabel labelAntimatter;
	
	// 우측 메뉴버튼
	public UISprite spRightMenu;
	
	/// <summary>
	/// Each New sprite has a matching label; RefreshNewCount changes a pair only when both
	/// references are non-null.
	/// </summary>
	public UISprite spRankNew;
	public UILabel lbRankNewLabel;
	
	public UISprite spEmpireNew;
	public UILabel lbEmpireNewLabel;
	
	public UISprite spFriendNew;
	public UILabel lbFriendNewLabel;

	public UISprite spMailNew;
	public UILabel lbMailNewLabel;

	public UISprite spQuestNew;
	public UILabel lbQuestNewLabel;
	
	public UISprite spSettingNew;
	public UILabel lbSettingNewLabel;
	
	public UISprite spSkillCardNew;
	public UILabel lbSkillCardNewLabel;

	public UISprite spShopNew;
	public UILabel lbShopNewLabel;
		
	/// <summary>
	/// Toggled together with the other home-only widgets in Init.
	/// </summary>
	public UISprite spConstructionBg;
	
	// 돌아가기 버튼
	public GameObject objReturnBtn;
	/// <summary>
	/// Set to its text only in the visit branch, where the return button is shown.
	/// </summary>
	public UILabel lbReturnBtnLabel;
	
	// 맵에디터 메뉴
	public GameObject objMapEditorMenu;
	/// <summary>
	/// Not written by any method in this class.
	/// </summary>
	public UILabel lbMapEditorBattleNum;
		
	/// <summary>
	/// Fetched lazily from the UI root on the first Init. OnClickConstructUnit and the
	/// SaveMap/LoadMap requests use it, so Init must have run before they are called.
	/// </summary>
	private DefenseScript defenseScript;
	
	// 기타 변수들...
	private string selected_resource_cate;
	/// <summary>
	/// Set together with selected_resource_cate by the OnClickResource* handlers and read only by
	/// OnClickResourceOk. Before any handler runs, they hold null and 0.
	/// </summary>
	private int selected_item_id;
	
	/// <summary>
	/// An absolute deadline in Time.time seconds after which Update hides the emergency
	/// description. Zero means no hide is pending.
	/// </summary>
	private float show_emergency_desc_timer;
	
	/// <summary>
	/// Can be called again to refresh the overlay. firstRefresh reaches only the crystal, gas and
	/// antimatter gauges, and is passed to them negated.
	/// </summary>
	public void Init(bool firstRefresh)
	{
		// Caching only when null keeps the first DefenseScript found and avoids looking it up on
		// later refreshes.
		if(defenseScript == null)
		{
			defenseScript = UIManager.Instance.uiRoot.GetComponent<DefenseScript>();
		}
		
		// Both branches set every panel's active state explicitly, so repeated calls in either
		// mode leave a consistent layout.
		if(!GameManager.Instance.isVisitMode) // 내 본부방어
		{
			objMapEditorMenu.SetActive(false);

			objLeftInfo.SetActive(true);
			objRightVisitInfo.SetActive(false);
			objDefenseInfo.SetActive(false);
			
			spAdjutantInfo.gameObject.SetActive(true);
			spAttack.gameObject.SetActive(true);
			spRightMenu.gameObject.SetActive(true); // 방문 중이 아닐 경우 우측 메뉴 보이기
			spConstructionBg.gameObject.SetActive(true);

			objReturnBtn.SetActive(false);

			// The portrait appears only when the main adjutant id is a key in adjutantInfos.
			// Otherwise it is hidden instead of showing a missing sprite.
			if(GameManager.Instance.adjutantInfos.ContainsKey(GenericSingleton<UserInfo>.Instance.main_adjutant_id))
			{
				if(spAdjutantPortrait != null)
				{
					spAdjutantPortrait.gameObject.SetActive(true);
					// The id is zero-padded to three digits, so id 7 gives the sprite name
					// "main_defence_ch007" in the CommonAdjutantAtlas.
					spAdjutantPortrait.spriteName = "main_defence_ch" + string.Format("{0:000}", GenericSingleton<UserInfo>.Instance.main_adjutant_id);
					ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spAdjutantPortrait);
				}
			} else
			{
				if(spAdjutantPortrait != null)
				{
					spAdjutantPortrait.gameObject.SetActive(false);
				}
			}
			
			lbConstructionRobot.text = "건설로봇";
			// Shows the robots in use against the maximum, for example "2 / 3".
			lbConstructionRobotCount.text = string.Concat(GenericSingleton<UserInfo>.Instance.building_queue_use, " / ", GenericSingleton<UserInfo>.Instance.building_queue_max);
			
			lbShield.text = "방어쉴드";
			shieldTimer.Init(GenericSingleton<UserInfo>.Instance.shieldtime);
			
			lbEmergency.text = "비상훈련";
			lbBtnEmergencyLabel.text = "훈련실시";
			lbEmergencyDesc.text = "[6b979d]비상훈련[-]\n[999999]비상훈련을 실시하는 동안에는 적의 약탈량이 30% 감소합니다.[-]";
			spEmergencyDescBg.gameObject.SetActive(false);
			
			// The capacity is the base maximum plus the additional amount. For example, use 12,
			// max 20 and add 5 shows "12 / 25".
			lbFleetCount.text = string.Concat(GenericSingleton<UserInfo>.Instance.starport_population_use, " / ", GenericSingleton<UserInfo>.Instance.starport_population_max + GenericSingleton<UserInfo>.Instance.starport_population_max_add);
			
			if(lbPlayerLevel != null)
			{
				lbPlayerLevel.text = GenericSingleton<UserInfo>.Instance.userlevel.ToString();
			}

			if(lbPlayerNickname != null)
			{
				lbPlayerNickname.text = GenericSingleton<UserInfo>.Instance.nickname;
			}
			
			// The guard avoids dividing by zero. With exp 30 and max 120, the bar's x scale is
			// 0.25; a zero maximum shows a full bar.
			if(GenericSingleton<UserInfo>.Instance.userexpmax > 0)
			{
				spPlayerExpBar.transform.localScale = new Vector3((float)GenericSingleton<UserInfo>.Instance.userexp / (float)GenericSingleton<UserInfo>.Instance.userexpmax, 1f, 1f);
			} else
			{
				spPlayerExpBar.transform.localScale = Vector3.one;
			}

			if(lbPlayerRanking != null)
			{
				// The "{0:0}" format rounds the ranking points to a whole number with no
				// separators.
				lbPlayerRanking.text = string.Format("{0:0}", GenericSingleton<UserInfo>.Instance.ranking_point);
			}
			
			// These defaults are overwritten, because GetRankingLeagueInfo assigns all three out
			// parameters; only rank_badge is used afterwards.
			int rank_level = 1;
			int rank_group = 1;
			int rank_badge = 1;
			GameManager.Instance.GetRankingLeagueInfo(GenericSingleton<UserInfo>.Instance.ranking_point, GenericSingleton<UserInfo>.Instance.rank, out rank_level, out rank_group, out rank_badge);

			if(spPlayerRankingEmblem != null)
			{
				// The badge number is padded to two digits, so badge 3 gives "offense_03_s".
				spPlayerRankingEmblem.spriteName = string.Format("offense_{0:00}_s", rank_badge);
				ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spPlayerRankingEmblem);
			}

			energyUnlimitedTimer.Init(GenericSingleton<UserInfo>.Instance.energy_unlimited_time);
			playerEnergy.Init(GenericSingleton<UserInfo>.Instance.energy_updater, GenericSingleton<UserInfo>.Instance.energy_unlimited_time);
			playerCrystal.Init(GenericSingleton<UserInfo>.Instance.crystal_updater, !firstRefresh);
			playerGas.Init(GenericSingleton<UserInfo>.Instance.gas_updater, !firstRefresh);
			playerAntimatter.Init(GenericSingleton<UserInfo>.Instance.antimatter_updater, !firstRefresh);
			
			// With an antimatter capacity, the antimatter gauge is shown and the star credit
			// widget sits at x 480. Without one, the gauge is hidden and the star credit moves
			// left to x 360.
			if(GenericSingleton<UserInfo>.Instance.antimatter_max > 0)
			{
				playerAntimatter.gameObject.SetActive(true);
				
				// The total is formatted with thousands separators, so 1234567 shows as
				// "1,234,567".
				lbPlayerStarCreditAmount.text = string.Format("{0:#,##0}", (GenericSingleton<UserInfo>.Instance.starcredit + GenericSingleton<UserInfo>.Instance.starcredit_gift));
				spPlayerStarCredit.transform.localPosition = new Vector3(480, 0f, 0f);
			} else
			{
				playerAntimatter.gameObject.SetActive(false);
				
				lbPlayerStarCreditAmount.text = string.Format("{0:#,##0}", (GenericSingleton<UserInfo>.Instance.starcredit + GenericSingleton<UserInfo>.Instance.starcredit_gift));
				spPlayerStarCredit.transform.localPosition = new Vector3(360, 0f, 0f);
			}
			
			// Decides between the emergency button and its countdown, using the current
			// emergency_time.
			ShowEmergencyTimer();
		} else // 약탈방문일 경우
		{
			// The visit layout hides the home-only panels, the right menu and construction, and
			// shows the return button and the defense power.
			objMapEditorMenu.SetActive(false);

			objLeftInfo.SetActive(false);
			objRightVisitInfo.SetActive(true);
			objDefenseInfo.SetActive(true);
			
			spAdjutantInfo.gameObject.SetActive(false);
			spAttack.gameObject.SetActive(false);
			spRightMenu.gameObject.SetActive(false); // 방문 중일 경우 우측 메뉴 숨김
			spConstructionBg.gameObject.SetActive(false);
			
			objReturnBtn.SetActive(true);

			lbReturnBtnLabel.text = "나가기";
			
			lbDefense.text = "방어력";
			// The defense power is rounded to a whole number with no separators.
			lbDefensePoint.text = string.Format("{0:0}", GenericSingleton<VisitInfo>.Instance.defense_power);
			
			lbVisitShield.text = "방어쉴드";
			visitShieldTimer.Init(GenericSingleton<VisitInfo>.Instance.shieldtime);
			
			lbVisitEmergency.text = "비상훈련";
			visitEmergencyTimer.Init(GenericSingleton<VisitInfo>.Instance.emergency_time);
			
			if(lbPlayerLevel != null)
			{
				lbPlayerLevel.text = GenericSingleton<VisitInfo>.Instance.userlevel.ToString();
			}

			if(lbPlayerNickname != null)
			{
				lbPlayerNickname.text = GenericSingleton<VisitInfo>.Instance.nickname;
			}
			
			// Uses the same division-by-zero guard as the home branch, this time on the visited
			// player's experience.
			if(GenericSingleton<VisitInfo>.Instance.userexpmax > 0)
			{
				spPlayerExpBar.transform.localScale = new Vector3((float)GenericSingleton<VisitInfo>.Instance.userexp / (float)GenericSingleton<VisitInfo>.Instance.userexpmax, 1f, 1f);
			} else
			{
				spPlayerExpBar.transform.localScale = Vector3.one;
			}

			if(lbPlayerRanking != null)
			{
				lbPlayerRanking.text = string.Format("{0:0}", GenericSingleton<VisitInfo>.Instance.ranking_point);
			}
			
			int rank_level = 1;
			int rank_group = 1;
			int rank_badge = 1;
			GameManager.Instance.GetRankingLeagueInfo(GenericSingleton<VisitInfo>.Instance.ranking_point, GenericSingleton<VisitInfo>.Instance.rank, out rank_level, out rank_group, out rank_badge);

			if(spPlayerRankingEmblem != null)
			{
				spPlayerRankingEmblem.spriteName = string.Format("offense_{0:00}_s", rank_badge);
				ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spPlayerRankingEmblem);
			}
			
			// The rank badge, energy and star credit are hidden while visiting, and the three
			// resource gauges are packed into slots at x 0, 120 and 240.
			spRankNew.gameObject.SetActive(false);
			playerEnergy.gameObject.SetActive(false);
			spPlayerStarCredit.gameObject.SetActive(false);
			
			playerCrystal.transform.localPosition = new Vector3(0f, 0f, 0f);
			playerGas.transform.localPosition = new Vector3(120f, 0f, 0f);
			playerAntimatter.transform.localPosition = new Vector3(240f, 0f, 0f);

			// Unlike the home exp bar, a zero maximum here gives an empty bar. For example,
			// crystal 500 of 2000 sets the x scale to 0.25.
			if(GenericSingleton<VisitInfo>.Instance.crystal_max > 0)
			{
				gaugeBarCrystal.transform.localScale = new Vector3((float)GenericSingleton<VisitInfo>.Instance.crystal / (float)GenericSingleton<VisitInfo>.Instance.crystal_max, 1f, 1f);
			} else
			{
				gaugeBarCrystal.transform.localScale = new Vector3(0f, 1f, 1f);
			}
			labelCrystal.text = string.Format("{0:#,##0}", GenericSingleton<VisitInfo>.Instance.crystal);
			
			if(GenericSingleton<VisitInfo>.Instance.gas_max > 0)
			{
				gaugeBarGas.transform.localScale = new Vector3((float)GenericSingleton<VisitInfo>.Instance.gas / (float)GenericSingleton<VisitInfo>.Instance.gas_max, 1f, 1f);
			} else
			{
				gaugeBarGas.transform.localScale = new Vector3(0f, 1f, 1f);
			}
			labelGas.text = string.Format("{0:#,##0}", GenericSingleton<VisitInfo>.Instance.gas);
			
			if(GenericSingleton<VisitInfo>.Instance.antimatter_max > 0)
			{
				gaugeBarAntimatter.transform.localScale = new Vector3((float)GenericSingleton<VisitInfo>.Instance.antimatter / (float)GenericSingleton<VisitInfo>.Instance.antimatter_max, 1f, 1f);
			} else
			{
				gaugeBarAntimatter.transform.localScale = new Vector3(0f, 1f, 1f);
			}
			labelAntimatter.text = string.Format("{0:#,##0}", GenericSingleton<VisitInfo>.Instance.antimatter);
		}
	}
	
	/// <summary>
	/// Polls every frame. Only a positive timer is checked, so the cost is one comparison when no
	/// description is pending.
	/// </summary>
	public void Update()
	{
		if(show_emergency_desc_timer > 0f)
		{
			// Once the current time passes the deadline, the timer is reset to zero and the
			// description is hidden. This happens about 4 seconds after OnClickEmergencyInfo.
			if(show_emergency_desc_timer < Time.time)
			{
				show_emergency_desc_timer = 0f;
				spEmergencyDescBg.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows either the countdown for an active emergency training or the button to start one. Init
	/// calls it, and its own name is also handed to the timer.
	/// </summary>
	public void ShowEmergencyTimer()
	{
		int _remain = 0;
		// A zero emergency_time means no training has been recorded, so the remaining time stays 0
		// and the button is shown.
		if(GenericSingleton<UserInfo>.Instance.emergency_time > 0)
		{
			// The remaining whole seconds are the converted end time minus the local clock. An end
			// time already in the past gives a value of 0 or less.
			_remain = (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.emergency_time) - DateTime.Now).TotalSeconds;
		}

		if(_remain > 0)
		{
			btnEmergency.gameObject.SetActive(false);
			emergencyTimer.gameObject.SetActive(true);
			// Passes this GameObject and the name of this same method to the timer together with
			// the end time.
			emergencyTimer.Init(GenericSingleton<UserInfo>.Instance.emergency_time, gameObject, "ShowEmergencyTimer");
		} else
		{
			btnEmergency.gameObject.SetActive(true);
			emergencyTimer.gameObject.SetActive(false);

			// The cost label is colored red when the energy updater reports a nonzero wait before
			// 1 energy is available.
			if(GenericSingleton<UserInfo>.Instance.energy_updater.GetSatisfyTime(1) > 0)
			{
				lbBtnEmergencyEnergy.text = "[ff0000]1[-]";
			} else
			{
				lbBtnEmergencyEnergy.text = "1";
			}
		}
	}
	
	public void OnClickEmergencyInfo()
	{
		// Sets the hide deadline 4 seconds from now. Clicking again before it expires restarts the
		// 4 seconds.
		show_emergency_desc_timer = Time.time + 4f;
		spEmergencyDescBg.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// 우측 뉴 카운트 갱신하기
	/// </summary>
	public void RefreshNewCount()
	{
		// Each block below follows the same pattern: show the badge and write "NEW" or a count
		// when its source is positive, otherwise hide it.
		if(spRankNew != null && lbRankNewLabel != null)
		{
			int ranking_notify_required = GenericSingleton<UserInfo>.Instance.ranking_notify_required;
			if(ranking_notify_required > 0)
			{
				spRankNew.gameObject.SetActive(true);
				lbRankNewLabel.text = "NEW";
			} else
			{
				spRankNew.gameObject.SetActive(false);
			}
		}
	
		if(spEmpireNew != null && lbEmpireNewLabel != null)
		{
			// Either the message notification or the explore notification lights the badge.
			// OnClickEmpire clears both.
			if(GenericSingleton<UserInfo>.Instance.notify_message > 0 || GenericSingleton<UserInfo>.Instance.notify_explore > 0)
			{
				spEmpireNew.gameObject.SetActive(true);
				lbEmpireNewLabel.text = "NEW";
			} else
			{
				spEmpireNew.gameObject.SetActive(false);
			}
		}
		
		if(spFriendNew != null && lbFriendNewLabel != null)
		{
			// Unlike the NEW-only badges, this one displays the pending request count itself.
			int cntNew = GenericSingleton<UserInfo>.Instance.new_friend_request;
			if(cntNew > 0)
			{
				spFriendNew.gameObject.SetActive(true);
				lbFriendNewLabel.text = cntNew.ToString();
			} else
			{
				spFriendNew.gameObject.SetActive(false);
			}
		}
		
		if(spQuestNew != null && lbQuestNewLabel != null)
		{
			int quest_count = GenericSingleton<UserInfo>.Instance.unread_quest_count;
			if(quest_count > 0)
			{
				spQuestNew.gameObject.SetActive(true);
				lbQuestNewLabel.text = quest_count.ToString();
			} else
			{
				spQuestNew.gameObject.SetActive(false);
			}
		}
		
		if(spMailNew != null && lbMailNewLabel != null)
		{
			// The mail badge adds the unread attack, defense and mission reports to the unread
			// messages. For example, 1+0+2+3 shows "6".
			int cntNew = GenericSingleton<UserInfo>.Instance.unread_attack_report_count + GenericSingleton<UserInfo>.Instance.unread_defense_report_count + GenericSingleton<UserInfo>.Instance.unread_mission_report_count + GenericSingleton<UserInfo>.Instance.unread_message_count;
			if(cntNew > 0)
			{
				spMailNew.gameObject.SetActive(true);
				lbMailNewLabel.text = cntNew.ToString();
			} else
			{
				spMailNew.gameObject.SetActive(false);
			}
		}	
		
		if(spSettingNew != null && lbSettingNewLabel != null)
		{
			// A missing key counts as 0. OnClickSetting writes 0 to this key, which turns the
			// badge off.
			string key_app_info = "AppNewNotice";
			int checkVersion = 0;
			if(PlayerPrefs.HasKey(key_app_info))
			{
				checkVersion = PlayerPrefs.GetInt(key_app_info);
			}
			
			if(checkVersion > 0)
			{
				spSettingNew.gameObject.SetActive(true);
				lbSettingNewLabel.text = "NEW";
			} else
			{
				spSettingNew.gameObject.SetActive(false);
			}
		}
		
		if(spSkillCardNew != null && lbSkillCardNewLabel != null)
		{
			// Read the same way as AppNewNotice: a missing key counts as 0, so the badge stays
			// hidden.
			string key_new_skill_card = "NewSkillCard";
			int newSkill = 0;
			if(PlayerPrefs.HasKey(key_new_skill_card))
			{
				newSkill = PlayerPrefs.GetInt(key_new_skill_card);
			}
			
			if(newSkill > 0)
			{
				spSkillCardNew.gameObject.SetActive(true);
				lbSkillCardNewLabel.text = "NEW";
			} else
			{
				spSkillCardNew.gameObject.SetActive(false);
			}
		}

		if(spShopNew != null && lbShopNewLabel != null)
		{
			// The shop badge shows the number returned by GetAvailableDefenseUnitCount.
			int cntAvailable = GameManager.Instance.GetAvailableDefenseUnitCount();
			if(cntAvailable > 0)
			{
				spShopNew.gameObject.SetActive(true);
				lbShopNewLabel.text = cntAvailable.ToString();
			} else
			{
				spShopNew.gameObject.SetActive(false);
			}
		}
	}

	public void RefreshStarCredit()
	{
		// Uses the same sum and format as Init, for updating the credit after a change without a
		// full refresh.
		lbPlayerStarCreditAmount.text = string.Format("{0:#,##0}", GenericSingleton<UserInfo>.Instance.starcredit + GenericSingleton<UserInfo>.Instance.starcredit_gift);
	}

	public void OnClickConstructUnit()
	{
		// Every focused DefenseSpaceObject under the defense space is validated with -1 before the
		// shop opens. This needs defenseScript, which Init sets.
		DefenseSpaceObject[] objs = defenseScript.space.GetComponentsInChildren<DefenseSpaceObject>();
		for(int i = 0, size = objs.Length; i < size; i++)
		{
			if(objs[i].isFocused())
			{
				objs[i].ValidatePos(-1);
			}
		}

		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", true);
		if(pop != null)
		{
			pop.SetActive(true);
			pop.GetComponent<PopupShop>().Init("all", 0);
		}
		// The tutorial event is raised even when the shop popup could not be obtained.
		UIManager.Instance.sceneBase.SetTutorialEvent("clickshop");
	}
	
	public void AddNewMapUnitPopupCallback()
	{
		// Fetches the editor popup that opened with this callback. Its text inputs are parsed, and
		// any unparsable field stays 0.
		GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "AddNewMapUnitPopupForMapEditor", false);
		if(obj != null)
		{
			AddNewMapUnitPopupForMapEditor popup = obj.GetComponent<AddNewMapUnitPopupForMapEditor>();
			
			int unitid = 0;
			int.TryParse(popup.inputUnitIdLabel.mInput.value, out unitid);
			int specialization_id = 0;
			int.TryParse(popup.inputSpecializationIdLabel.mInput.value, out specialization_id);
			int unitlevel = 0;
			int.TryParse(popup.inputLevelLabel.mInput.value, out unitlevel);
			int unitcount = 0;
			int.TryParse(popup.inputCountLabel.mInput.value, out unitcount);
			
			// An unknown unit id ends the method without adding anything or giving feedback.
			if(GameManager.Instance.unitInfos.ContainsKey(unitid))
			{
				// Unit
				UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];
				
				// 부대
				if(unitid >= 100 && unitid < 200)
				{
					// Ids from 100 to 199 keep the entered specialization, and their count is
					// raised to at least 1; for example, an entered 0 becomes 1.
					if(unitcount < 1)
					{
						unitcount = 1;
					}
				} else // 기본함대
				{
					// For every other id, the specialization is forced to 0 and the count to 1,
					// whatever was entered.
					specialization_id = 0;
					unitcount = 1;
				}
				
				
				// A specialization id missing from the unit's table also adds nothing.
				if(unitInfo.unitSpecializationInfos.ContainsKey(specialization_id))
				{
					// Specialization
					UnitSpecializationInfo specInfo = unitInfo.unitSpecializationInfos[specialization_id];
					
					// Level
					if(unitlevel > specInfo.unitLevelInfos.Count)
					{
						// Clamps the level into 1..Count of level entries. With 10 levels, an
						// input of 15 becomes 10 and an input of 0 becomes 1.
						unitlevel = specInfo.unitLevelInfos.Count;
					}
					if(unitlevel < 1)
					{
						unitlevel = 1;
					}

					// 이제 추가해보자!!!!!!
					DefenseScript script = UIManager.Instance.uiRoot.GetComponent<DefenseScript>();
					// Looks up a fresh DefenseScript from the UI root instead of using the cached
					// field.
					if(script != null)
					{
						script.AddNewExploreMapUnit(unitid, specialization_id, unitlevel, unitcount);
					}
				}
			}
		}
	}

	public void OnClickAdjutant()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAdjutant", true);
		if(pop != null)
		{
			pop.SetActive(true);
			pop.GetComponent<PopupAdjutant>().Init();
		}

		UIManager.Instance.sceneBase.SetTutorialEvent("clickadjutant");
	}
	
	public void OnClickAttack()
	{
		// Set only by the two allowed paths below; the attack entry popup opens only when it ends
		// up true.
		bool bGoto = false;

		// After the firstattack tutorial is cleared, attacking requires at least one ship in use.
		// A population use of 0 shows the "attacknoship" advice instead.
		if(UIManager.Instance.sceneBase.GetTutorialCleared("firstattack"))
		{
			if(GenericSingleton<UserInfo>.Instance.starport_population_use == 0)
			{
				UIManager.Instance.sceneBase.ShowAdviceStep("attacknoship", 1);
			} else
			{
				bGoto = true;
			}
		} else
		{
			// Before it is cleared, attacking is allowed only while firstattack is the current
			// tutorial, and the tutorial event is raised first.
			if(UIManager.Instance.sceneBase.GetCurrentTutorial() == "firstattack")
			{
				UIManager.Instance.sceneBase.SetTutorialEvent("clickfirstattack");
				bGoto = true;
			} else
			{
				UIManager.Instance.sceneBase.ShowAdviceStep("cannotattack", 1);
			}
		}

		if(bGoto)
		{
			GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAttackEntry", true);
			if(pop != null)
			{
				pop.SetActive(true);
				pop.GetComponent<PopupAttackEntry>().Init(0, false, 0, 0, 0);
			}
		}
	}

	/// <summary>
	/// 제국통신 팝업
	/// </summary>
	public void OnClickEmpire()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireChat", true);
		pop.SetActive(true);
		pop.GetComponent<PopupEmpireChat>().Init();

		// Both notification counters are cleared before RefreshNewCount, so the Empire badge hides
		// as the popup opens.
		GenericSingleton<UserInfo>.Instance.notify_message = 0;
		GenericSingleton<UserInfo>.Instance.notify_explore = 0;
		RefreshNewCount();
	}
	
	/// <summary>
	/// 친구 팝업
	/// </summary>
	public void OnClickFriend()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "FriendPopup", true);
		pop.SetActive(true);
		pop.GetComponent<FriendPopup>().Init();
	}
	
	/// <summary>
	/// 퀘스트
	/// </summary>
	public void OnClickQuest()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "QuestPopup", true);
		pop.SetActive(true);
		pop.GetComponent<QuestPopup>().Init();

		UIManager.Instance.sceneBase.SetTutorialEvent("clickquest");
	}
	
	/// <summary>
	/// 쪽지함 팝업
	/// </summary>
	public void OnClickMail()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "MessagePopup", true);
		pop.SetActive(true);
		pop.GetComponent<MessagePopup>().Init();

		UIManager.Instance.sceneBase.SetTutorialEvent("clickmessage");
	}
	
	/// <summary>
	/// 설정 팝업
	/// </summary>
	public void OnClickSetting()
	{
		// The notice flag is written and saved before RefreshNewCount reads it back, so the
		// settings badge disappears immediately.
		PlayerPrefs.SetInt("AppNewNotice", 0);
		PlayerPrefs.Save();
		RefreshNewCount();
		
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "SettingPopup", true);
		if(pop != null)
		{
			pop.SetActive(true);
			pop.GetComponent<SettingPopup>().Init();
		}
	}
	
	/// <summary>
	/// 수정 구매
	/// </summary>
	public void OnClickResourceCrystal()
	{
		// Resource purchase prompts open only on the player's own base; in visit mode the click
		// does nothing.
		if(!GameManager.Instance.isVisitMode) // 내 본부방어
		{
			GameObject pop = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
			if(pop != null)
			{
				// The category and item id are stored here because the confirm callback
				// OnClickResourceOk takes no arguments.
				selected_resource_cate = "resource"; // 자원
				selected_item_id = 10022;	// 수정

				// The current amount comes from the live updater, and the maximum from the stored
				// crystal_max.
				int resource = GenericSingleton<UserInfo>.Instance.crystal_updater.GetCurrentValue();
				int resource_max = GenericSingleton<UserInfo>.Instance.crystal_max;
				string desc = string.Format("안드로메다 은하에서 널리 사용되는 자원인 [57ade8]수정[-]입니다.\n보유량: [57ade8]{0:#,##0}[-] / {1:#,##0}\n구매를 위하여 상점으로 이동하시겠습니까?", resource, resource_max);
				pop.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickResourceOk", null, desc);
				pop.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 가스 구매
	/// </summary>
	public void OnClickResourceGas()
	{
		if(!GameManager.Instance.isVisitMode) // 내 본부방어
		{
			GameObject pop = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
			if(pop != null)
			{
				selected_resource_cate = "resource"; // 자원
				selected_item_id = 10032;	// 가스

				int resource = GenericSingleton<UserInfo>.Instance.gas_updater.GetCurrentValue();
				int resource_max = GenericSingleton<UserInfo>.Instance.gas_max;
				string desc = string.Format("수정과 함께 유용하게 사용되는 [2aa85f]가스[-]입니다.\n보유량: [2aa85f]{0:#,##0}[-] / {1:#,##0}\n구매를 위하여 상점으로 이동하시겠습니까?", resource, resource_max);
				pop.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickResourceOk", null, desc);
				pop.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// 반물질 구매
	/// </summary>
	public void OnClickResourceAntimatter()
	{
		if(!GameManager.Instance.isVisitMode) // 내 본부방어
		{
			GameObject pop = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
			if(pop != null)
			{
				selected_resource_cate = "resource"; // 자원
				selected_item_id = 10042;	// 반물질

				int resource = GenericSingleton<UserInfo>.Instance.antimatter_updater.GetCurrentValue();
				int resource_max = GenericSingleton<UserInfo>.Instance.antimatter_max;
				string desc = string.Format("고급의 기술에 사용되는 희귀 자원인 [9859a1]반물질[-]입니다.\n보유량: [9859a1]{0:#,##0}[-] / {1:#,##0}\n구매를 위하여 상점으로 이동하시겠습니까?", resource, resource_max);
				pop.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickResourceOk", null, desc);
				pop.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 에너지 구매
	/// </summary>
	public void OnClickResourceEnergy()
	{
		// Unlike the three resource handlers above, the energy prompt is not restricted to home
		// mode.
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if(pop != null)
		{
			selected_resource_cate = "resource"; // 자원
			selected_item_id = 10012;	// 에너지

			int resource = GenericSingleton<UserInfo>.Instance.energy_updater.GetCurrentValue();
			// The energy maximum comes from userenergymax instead of an energy_max field.
			int resource_max = GenericSingleton<UserInfo>.Instance.userenergymax;
			string desc = string.Format("통치활동에 사용되는 [d0b35a]에너지[-]입니다.\n보유량: [d0b35a]{0:#,##0}[-] / {1:#,##0}\n구매를 위하여 상점으로 이동하시겠습니까?", resource, resource_max);
			pop.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickResourceOk", null, desc);
			pop.SetActive(true);
		}
	}

	/// <summary>
	/// 스타 크레딧 구매
	/// </summary>
	public void OnClickResourceStarcredit()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if(pop != null)
		{
			selected_resource_cate = "starcredit"; // 스타크레딧
			// Star credit and skill card store item id 0, so only the category selects the shop
			// page.
			selected_item_id = 0;

			string desc = "안드로메다의 화폐인 [ff0079]스타크레딧[-]입니다.\n구매를 위하여 상점으로 이동하시겠습니까?";
			pop.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickResourceOk", null, desc);
			pop.SetActive(true);
		}
	}

	/// <summary>
	/// 스킬 카드 구매
	/// </summary>
	public void OnClickResourceSkillcard()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if(pop != null)
		{
			selected_resource_cate = "skillcard"; // 스킬카드
			selected_item_id = 0;
			
			string desc = "부관이 사용하는 보조연산장치인 [00ff00]스킬카드[-]입니다.\n구매를 위하여 상점으로 이동하시겠습니까?";
			pop.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickResourceOk", null, desc);
			pop.SetActive(true);
		}
	}
	
	public void OnClickResourceOk()
	{
		// Passes whichever category and id the last OnClickResource* handler stored.
		GameManager.Instance.GotoShop(selected_resource_cate, selected_item_id);
	}
	
	/// <summary>
	/// 왼쪽상단 부관영역 - 플레이어정보 팝업창 보여주기
	/// </summary>
	public void OnClickPlayer()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "PlayerInfoPopup", true);
		if(pop != null)
		{
			pop.SetActive(true);
			
			// Opens the player info for the base being shown: the player's own account, or the
			// visited one.
			if(!GameManager.Instance.isVisitMode)
			{
				pop.GetComponent<PlayerInfoPopup>().Init(GenericSingleton<UserInfo>.Instance.accountno);
			} else
			{
				pop.GetComponent<PlayerInfoPopup>().Init(GenericSingleton<VisitInfo>.Instance.accountno);
			}
		}
	}
	
	/// <summary>
	/// 왼쪽상단 부관영역 - 플레이어랭킹부분 팝업창 보여주기
	/// </summary>
	public void OnClickRank()
	{
		if(!GameManager.Instance.isVisitMode) // 내 본부방어
		{
			GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "RankPopup", true);
			if(pop != null)
			{
				pop.SetActive(true);
				// The popup is told whether a ranking notification was pending, and only
				// afterwards is the flag cleared and the badge refreshed.
				pop.GetComponent<RankPopup>().Init(GenericSingleton<UserInfo>.Instance.ranking_notify_required > 0 ? true : false);
			}
			
			// 읽음 처리
			GenericSingleton<UserInfo>.Instance.ranking_notify_required = 0;
			RefreshNewCount();

			UIManager.Instance.sceneBase.SetTutorialEvent("clickrank");
		} else // 약탈방문이면
		{
			GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "RankPopup", true);
			if(pop != null)
			{
				pop.SetActive(true);
				// While visiting, the rank popup opens with false, and neither the notification
				// flag nor the tutorial is touched.
				pop.GetComponent<RankPopup>().Init(false);
			}
		}
	}
	
	public void OnClickEmergency()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if(pop != null)
		{
			pop.SetActive(true);
			// The confirm button calls OnClickEmergencyOk on this GameObject. The cancel callback
			// is null.
			pop.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickEmergencyOk", null, "에너지 1을 사용하여 비상 훈련을 실시하시겠습니까?\n비상 훈련을 실시하면 2시간 동안 적의 약탈량이 30% 감소합니다.");
		}
	}
	
	public void OnClickEmergencyOk()
	{
		// Sends the request with GameManager as the packet target; no state in this class changes
		// here.
		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "emergency_training");
	}
	
	/// <summary>
	/// 돌아가기
	/// </summary>
	public void OnClickReturn()
	{
		// The visit flag is cleared before the Defense scene reloads, so the next Init takes the
		// home branch.
		GameManager.Instance.isVisitMode = false;
		GameManager.Instance.ChangeScene("Defense");
	}

	public void OnClickShield()
	{
		// Until the adjutantintro tutorial is cleared, clicking the shield only raises a tutorial
		// event. After that, it opens the shop's etc category at item 40011.
		if(!UIManager.Instance.sceneBase.GetTutorialCleared("adjutantintro"))
		{
			UIManager.Instance.sceneBase.SetTutorialEvent("clickshield");
		} else
		{
			GameManager.Instance.GotoShop("etc", 40011);
		}
	}

	public void OnClickRobot()
	{
		// An information-only popup with null callbacks.
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
		if(pop != null)
		{
			pop.SetActive(true);
			pop.GetComponent<ConfirmPopup>().Init(null, null, "건설로봇은 위성과 본부 시설의 건설에 사용됩니다.\n[로봇관리소]를 업그레이드하여 개수를 늘릴 수 있습니다.");
		}
	}
	
///////////////////////////////////////////////////////////////
// 맵 에디터 전용
	public void OnClickSaveMap()
	{
		// Save and load share SaveMapPopup. They differ only in the callback name, SaveMap or
		// LoadMap, and the boolean flag passed to Init.
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "SaveMapPopup", true);
		if(pop != null)
		{
			pop.SetActive(true);
			pop.GetComponent<SaveMapPopup>().Init(gameObject, "SaveMap", true);
		}
	}
	
	public void OnClickLoadMap()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "SaveMapPopup", true);
		if(pop != null)
		{
			pop.SetActive(true);
			pop.GetComponent<SaveMapPopup>().Init(gameObject, "LoadMap", false);
		}
	}
	
	public void OnClickAddNewMapUnit()
	{
		GameObject pop = UIManager.Instance.GetInstantPanelPopup("UI", "AddNewMapUnitPopupForMapEditor", true);
		if(pop != null)
		{
			pop.SetActive(true);
			// The popup calls AddNewMapUnitPopupCallback on this GameObject by name.
			pop.GetComponent<AddNewMapUnitPopupForMapEditor>().Init(gameObject, "AddNewMapUnitPopupCallback");
		}
	}
	
	/// <summary>
	/// Receives the battle id text from SaveMapPopup and posts every unit in
	/// GameManager.exploreMapUnitsData as parallel comma-separated lists.
	/// </summary>
	public void SaveMap(string _battleid)
	{
		int battleid = 0;
		// The request is sent only when the text parses as an int. Nothing in this method checks
		// the number's range.
		if(int.TryParse(_battleid, out battleid) == true)
		{
			int i = 0;
			string owner_types = string.Empty;
			string unitnos = string.Empty;
			string unitids = string.Empty;
			string unitlevels = string.Empty;
			string unitcounts = string.Empty;
			string specialization_ids = string.Empty;
			string posxs = string.Empty;
			string posys = string.Empty;
			string patrol_posxs = string.Empty;
			string patrol_posys = string.Empty;
			string crystals = string.Empty;
			string gass = string.Empty;
			string antimatters = string.Empty;


			// Entries are appended in dictionary enumeration order. Because every list is extended
			// on each pass, the same position in each list describes the same unit.
			foreach(KeyValuePair<int, ExploreMapUnitData> _pair in GameManager.Instance.exploreMapUnitsData)
			{
				ExploreMapUnitData data = _pair.Value;
				// A comma is added before every entry except the first, so there is no leading or
				// trailing comma. For example, ids 101 and 5 give "101,5".
				if(i > 0)
				{
					owner_types += ",";
					unitnos += ",";
					unitids += ",";
					unitlevels += ",";
					unitcounts += ",";
					specialization_ids += ",";
					posxs += ",";
					posys += ",";
					patrol_posxs += ",";
					patrol_posys += ",";
					crystals += ",";
					gass += ",";
					antimatters += ",";
				}

				owner_types += data.owner_type;
				unitnos += data.unitno;
				unitids += data.unitid;
				unitlevels += data.unitlevel;
				unitcounts += data.unitcount;
				specialization_ids += data.specialization_id;
				posxs += data.posx;
				posys += data.posy;
				patrol_posxs += data.patrol_posx;
				patrol_posys += data.patrol_posy;
				crystals += data.crystal;
				gass += data.gas;
				antimatters += data.antimatter;

				i++;
			}

			// Each list becomes one form field. With an empty dictionary, every list field is an
			// empty string but the form is still sent.
			WWWForm form = new WWWForm();
			form.AddField("battleid", battleid);
			form.AddField("owner_types", owner_types);
			form.AddField("unitnos", unitnos);
			form.AddField("unitids", unitids);
			form.AddField("unitlevels", unitlevels);
			form.AddField("unitcounts", unitcounts);
			form.AddField("specialization_ids", specialization_ids);
			form.AddField("posxs", posxs);
			form.AddField("posys", posys);
			form.AddField("patrol_posxs", patrol_posxs);
			form.AddField("patrol_posys", patrol_posys);
			form.AddField("crystals", crystals);
			form.AddField("gass", gass);
			form.AddField("antimatters", antimatters);

			// Posted to the editor server with defenseScript as the target, which Init must have
			// set.
			NetworkManager.Instance.SendPacketToEditorServer(defenseScript, "set_explore_map_data", form);
		} else
		{
			// Shown only when the text does not parse as an int.
			UIManager.Instance.ShowInstantMessage("0-9999 사이의 정수를 입력하시오.", 2);
		}
	}
	
	/// <summary>
	/// Sends only the battle id to request a map. Parsing and the error message match SaveMap.
	/// </summary>
	public void LoadMap(string _battleid)
	{
		int battleid = 0;
		if(int.TryParse(_battleid, out battleid) == true)
		{
			WWWForm form = new WWWForm();
			form.AddField("battleid", battleid);
			NetworkManager.Instance.SendPacketToEditorServer(defenseScript, "get_explore_map_data", form);
		} else
		{
			UIManager.Instance.ShowInstantMessage("0-9999 사이의 정수를 입력하시오.", 2);
		}
	}
}
