/*
 * Runs a fullscreen pre-battle screen where the player places ships into formation slots, picks a
 * consumable skill and launches a battle against a random enemy, an exploration stage, a revenge
 * target or a friend. Init stores the target fields, draws the screen from cached data, then asks
 * the server for fresh data; the reply updates the shared UserInfo singleton and redraws through
 * Refresh. SetFormation rebuilds slot and link widgets from GameManager.formationInfos, while
 * PlayerPrefs holds the selected formation, the per-slot unit ids and counts, and three saved
 * sets. Ships move between a free-ship pool and the selected slot through AddShip and RemoveShip,
 * and each move is saved by SaveFormation. Launching runs CheckFormation, then an adjutant
 * selection popup, then SearchEnemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class PopupAttackEntry : PopupFullscreen
{
	public UISprite spBgImage = null;
	public UIPanel mUI;
	public UILabel lbEnergyPoint = null;
	public UILabel lbEnergyCost = null;
	public UILabel lbFleetFormationName = null;
	public UISprite spNew = null;
	public UILabel lbNewLabel = null;
	
	public UILabel lbSkillName = null;
	public UISprite spSkillIcon = null;
	public UILabel lbSkillCount = null;
	
	public UIButton btnSet1 = null;
	public UIButton btnSet2 = null;
	public UIButton btnSet3 = null;
	
	public UILabel lbBtnSet1 = null;
	public UILabel lbBtnSet2 = null;
	public UILabel lbBtnSet3 = null;
	
	/// <summary>
	/// 0 means no saved set is chosen; 1 to 3 select the PlayerPrefs keys prefixed "Set1" to
	/// "Set3".
	/// </summary>
	public int selected_set = 0;
	/// <summary>
	/// Key into both GameManager.formationInfos and UserInfo.formationsData, mirrored in
	/// PlayerPrefs under "SelectedFormationId".
	/// </summary>
	public int selected_formation_id = 0;
	/// <summary>
	/// Loaded from PlayerPrefs in Refresh; if the key is absent it keeps its current value, 0 at
	/// first.
	/// </summary>
	public int consumable_skill_id = 0;

	/// <summary>
	/// Parent object for every slot and link widget that SetFormation creates.
	/// </summary>
	public GameObject space = null;
	
	/// <summary>
	/// Created lazily by Refresh under mUI; while it is null, AddShip returns false and the ship
	/// count helpers do nothing or return 0.
	/// </summary>
	private AttackEntryFreeShips attackEntryFreeShips = null;
	/// <summary>
	/// Slot widgets of the current formation, destroyed and rebuilt by SetFormation and searched
	/// linearly by sub-formation and slot id.
	/// </summary>
	public List<AttackEntryFormationEmptySlot> attackEntryFormationEmptySlots = new List<AttackEntryFormationEmptySlot>();
	public List<AttackEntrySpaceFormationLink> attackEntrySpaceFormationLinks = new List<AttackEntrySpaceFormationLink>();
	/// <summary>
	/// The slot AddShip fills, set from outside through SetSelectedFormationSlot.
	/// </summary>
	private AttackEntryFormationEmptySlot selectedFormationSlot = null;

	/// <summary>
	/// Target fields read by SearchEnemy: exploreid and stageid both above 0 win, then enemyno 0
	/// means a random search, then isRevenge with reportwarsimno above 0 means revenge, otherwise a
	/// friend exercise.
	/// </summary>
	private long enemyno = 0;
	private bool isRevenge = false;
	private long reportwarsimno = 0;
	private int exploreid = 0;
	private int stageid = 0;
	
	private Vector3 attacker_base_pos = new Vector3(0, 0,0);
	/// <summary>
	/// With a second sub-formation, first sub-formation slots move by +(200,100) and second ones by
	/// -(200,100).
	/// </summary>
	private Vector2 attacker_subformation_shift = new Vector2(200, 100);
	
	public void Init(
		long _enemyno,
		bool _isRevenge,
		long _reportwarsimno,
		int _exploreid,
		int _stageid)
	{
		InitPopup();

		enemyno = _enemyno;
		isRevenge = _isRevenge;
		reportwarsimno = _reportwarsimno;
		exploreid = _exploreid;
		stageid = _stageid;
		selected_set = 0;
		ShowSetBtn();
		// showEmpty true keeps a stored formation id even if formationsData does not hold it yet;
		// validation waits for the server reply, which calls Refresh(false).
		Refresh(true);

		if (IsShow() == false)
		{
			Show();
		}

		// The request is sent from a coroutine, so Init returns before any network traffic starts.
		StartCoroutine(NetworkInit());
	}
	
	IEnumerator NetworkInit()
	{
		// Waits 0.2 seconds, then sends; network_waiting is set after the send and cleared in
		// ProcessNetworkMessage on success and on error.
		yield return new WaitForSeconds(0.2f);
		NetworkManager.Instance.SendPacketToGameServer(this, "get_attack_entry_data", null);
        network_waiting = true;
	}

	public void Refresh(bool showEmpty)
	{
		ResourceManager.Instance.SetSpriteAtlas("FullBgAtlas", spBgImage, false, 1f);
		ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spSkillIcon, false, 1f);
		
		// Everything below the atlas setup runs only when trContext is set.
		if (trContext != null)
		{
			if (lbEnergyPoint != null)
			{
				lbEnergyPoint.text = GenericSingleton<UserInfo>.Instance.energy_updater.GetCurrentValue().ToString();
			}
			
			if (lbEnergyCost != null)
			{
				// The cost shown is always 1; the label turns red when current energy is below 1.
				if (GenericSingleton<UserInfo>.Instance.energy_updater.GetCurrentValue() >= 1)
				{
					lbEnergyCost.text = "1";
				}
				else
				{
					lbEnergyCost.text = "[ff0000]1[-]";
				}
			}
			
			// The pool is created once, then re-initialised on every Refresh, so each redraw
			// resets the free-ship counts.
			if (attackEntryFreeShips == null)
			{
                GameObject obj = ResourceManager.Instance.CreateObject("UI", "AttackEntryFreeShips", mUI.gameObject, false);
				attackEntryFreeShips = obj.GetComponent<AttackEntryFreeShips>();
				attackEntryFreeShips.Init();
			}
			else
			{
				attackEntryFreeShips.Init();
			}
			
			{
				// Absent key: fall back to 1602 and store it. Present key with showEmpty false:
				// fall back the same way if the id is missing from formationsData or not usable.
				// Present key with showEmpty true: use the stored id unchecked.
				string key = string.Format("SelectedFormationId");
				if (PlayerPrefs.HasKey(key) == true)
				{
					selected_formation_id = PlayerPrefs.GetInt(key);
					
					if (showEmpty == false)
					{
						if (GenericSingleton<UserInfo>.Instance.formationsData.ContainsKey(selected_formation_id) == true)
						{
							if (GenericSingleton<UserInfo>.Instance.formationsData[selected_formation_id].usable == false)
							{
								selected_formation_id = 1602;
								PlayerPrefs.SetInt(key, selected_formation_id);
								PlayerPrefs.Save();
							}
						}
						else
						{
							selected_formation_id = 1602;
							PlayerPrefs.SetInt(key, selected_formation_id);
							PlayerPrefs.Save();
						}
					}
				}
				else
				{
					selected_formation_id = 1602;
					PlayerPrefs.SetInt(key, selected_formation_id);
					PlayerPrefs.Save();
				}
				
				// Rebuilds the slot widgets for the resolved id, then updates the NEW badge.
				SetFormation(selected_formation_id);
				
				RefreshFormationNewMark();
			}
			
			{
				string key = string.Format("ConsumableSkillId");
				if (PlayerPrefs.HasKey(key) == true)
				{
					consumable_skill_id = PlayerPrefs.GetInt(key);
				}
				
				// The name, level and count show only when the id is in both the skill catalog and
				// the user's skill data with purchase_count above 0; every other case shows the
				// same placeholder, icon "0_3" and a hidden count.
				if (GameManager.Instance.consumableSkillInfos.ContainsKey(consumable_skill_id) == true)
				{
					ConsumableSkillInfo consumableSkillInfo = GameManager.Instance.consumableSkillInfos[consumable_skill_id];
					if (GenericSingleton<UserInfo>.Instance.consumableskillsData.ContainsKey(consumable_skill_id) == true)
					{
						UserConsumableSkillData userConsumableSkillData = GenericSingleton<UserInfo>.Instance.consumableskillsData[consumable_skill_id];

						if (userConsumableSkillData.purchase_count > 0)
						{
							lbSkillName.text = string.Format("{0} [60e5f5]Lv.{1}[-]", consumableSkillInfo.consumable_skill_name, userConsumableSkillData.skill_level);
							// The icon name is the skill id plus "_3", so skill 5 gives "5_3".
							spSkillIcon.spriteName = consumable_skill_id + "_3";
							lbSkillCount.gameObject.SetActive(true);
							lbSkillCount.text = userConsumableSkillData.purchase_count.ToString();
						}
						else
						{
							lbSkillName.text = "[888888]선택된 전술 지원 장비가 없습니다.[-]";
							spSkillIcon.spriteName = "0_3";
							lbSkillCount.gameObject.SetActive(false);
						}
					}
					else
					{
						lbSkillName.text = "[888888]선택된 전술 지원 장비가 없습니다.[-]";
						spSkillIcon.spriteName = "0_3";
						lbSkillCount.gameObject.SetActive(false);
					}
				}
				else
				{
					lbSkillName.text = "[888888]선택된 전술 지원 장비가 없습니다.[-]";
					spSkillIcon.spriteName = "0_3";
					lbSkillCount.gameObject.SetActive(false);
				}
			}
		}
		
	}
	
	public override void ProcessNetworkMessage(string order, SimpleJSON.JSONNode data)
	{
		switch (order)
		{
		case "get_attack_entry_data":
			{
				// A ret above 0 is success: server time and five user data sections are applied
				// before the popup redraws with showEmpty false, so the stored formation is
				// validated against fresh data.
				if (data["ret"].AsInt > 0)
				{
					network_waiting = false;
					
					GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateFormationInfo(data["formationdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateAdjutantInfo(data["adjutantdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateConsumableSkillInfo(data["consumableskilldata"]);
					
					Refresh(false);
					UIManager.Instance.sceneBase.Refresh(false);
				}
				else
				{
					network_waiting = false;
					// Failure passes the ret code to the scene's error display.
					UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
				}
			}
			break;
		
		default:
			// Orders not handled here go to the base popup.
			base.ProcessNetworkMessage(order, data);
			break;
		}
	}

	public void OnClickFleetOrganization()
	{
		GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "FormationRegistryPopup", true);
		popup.SetActive(true);
		// The registry popup receives this screen so it can call back into it.
		popup.GetComponent<FormationRegistryPopup>().Init(this);
	}

	public void OnClickSearchEnemy()
	{
		// 1 means ready, -1 means the first sub-formation is empty, -2 means the second is empty.
		int checkResult = CheckFormation();
		if (checkResult == 1)
		{
			// Exploration stages skip the shield and tutorial checks and go straight to adjutant
			// selection.
			if (exploreid > 0 && stageid > 0)
			{
				OnClickSearchEnemyOk();
			}
			else if (UIManager.Instance.sceneBase.GetTutorialCleared("firstattack") == true)
			{
				if (GenericSingleton<UserInfo>.Instance.shieldtime > 0)
				{
					// With an active shield, a random search or a revenge first shows a
					// confirmation whose OK calls OnClickSearchEnemyOk; a friend exercise goes
					// straight through.
					if (enemyno == 0 || isRevenge == true)
					{
						GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
						if (popup != null)
						{
							popup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickSearchEnemyOk", null, "현재 방어쉴드가 존재합니다.\n방어쉴드는 공격을 하면 사라지고 공격을 받으면 다시 생성됩니다.");
							popup.SetActive(true);
						}
					}
					else
					{
						OnClickSearchEnemyOk();
						SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
					}
				}
				else
				{
					OnClickSearchEnemyOk();
					SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
				}
			}
			else
			{
				// Before the "firstattack" tutorial is cleared, the main adjutant id is stored and
				// "search_first_enemy" is sent directly, skipping the adjutant popup and
				// SearchEnemy.
				string key = string.Format("AttackEntry_AdjutantId");
				PlayerPrefs.SetInt(key, GenericSingleton<UserInfo>.Instance.main_adjutant_id);
				PlayerPrefs.Save();

				NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "search_first_enemy", null);
				SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
			}
		}
		else if (checkResult == -1)
		{
			GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
			if (popup != null)
			{
				popup.GetComponent<ConfirmPopup>().Init(null, null, "워프할 함대를 편성하지 않았습니다.\n함선을 투입하여 함대를 편성해주세요");
				popup.SetActive(true);
			}
		}
		else if (checkResult == -2)
		{
			GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
			if (popup != null)
			{
				popup.GetComponent<ConfirmPopup>().Init(null, null, "이중 진형의 두번째 함대를 편성하지 않았습니다.\n함선을 투입하여 함대를 편성해주세요");
				popup.SetActive(true);
			}
		}
	}

	public void OnClickSearchEnemyOk()
	{
		// The adjutant popup receives this screen; its continuation is expected to call
		// SearchEnemy.
		GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "AttackEntryAdjutantSelectPopup", true);
		popup.SetActive(true);
		popup.GetComponent<AttackEntryAdjutantSelectPopup>().Init(this);
	}
	
	public void SearchEnemy()
	{
		// The layout is written to PlayerPrefs before the request, so the stored slots match what
		// is sent into battle.
		SaveFormation();
		
		if (exploreid > 0 && stageid > 0)
		{
			WWWForm postForm = new WWWForm();
			postForm.AddField("exploreid", exploreid);
			postForm.AddField("stageid", stageid);
			// All four requests send their replies to GameManager, not to this popup.
			NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "explore_stage_start", postForm);
		}
		else if (enemyno == 0)
		{
			NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "search_enemy", null);
		}
		else
		{
			// A nonzero enemyno with isRevenge set but reportwarsimno 0 falls through to the
			// friend exercise, using enemyno as friendno.
			if (isRevenge == true && reportwarsimno > 0)
			{
				WWWForm postForm = new WWWForm();
				postForm.AddField("reportwarsimno", reportwarsimno.ToString());
				NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "revenge_enemy", postForm);
			}
			else
			{
				WWWForm postForm = new WWWForm();
				postForm.AddField("friendno", enemyno.ToString());
				NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "excersice_friend", postForm);
			}
		}
	}

	public AttackEntryFormationEmptySlot GetAttackEntryFormationEmptySlotByFormationSlotId(int sub_formation_id, int slotid)
	{
		// Returns the first widget that matches both sub-formation id and slot id, or null.
		AttackEntryFormationEmptySlot ret = null;
		for (int i = 0, count = attackEntryFormationEmptySlots.Count; i < count; ++i)
		{
			ret = attackEntryFormationEmptySlots[i];
			if (ret.GetSubFormationId() == sub_formation_id && ret.GetSubFormationSlotId() == slotid)
			{
				return ret;
			}
		}
		return null;
	}
	
	public int CheckFormation()
	{
		// A sub-formation counts as filled when at least one of its slot widgets has unitid above
		// 0 and unitcount above 0.
		bool check_subformation1 = false;
		bool check_subformation2 = false;
		
		AttackEntryFormationEmptySlot attackEntryFormationEmptySlot = null;
		
		// If the selected id is not in formationInfos, both flags stay false and the result is -1.
		if (GameManager.Instance.formationInfos.ContainsKey(selected_formation_id) == true)
		{
			FormationInfo formationInfo = GameManager.Instance.formationInfos[selected_formation_id];

			for (int c = 0, d = formationInfo.subFormation1Slots.Count; c < d; ++c)
			{
				FormationInfo.Slot slot = formationInfo.subFormation1Slots[c];
				attackEntryFormationEmptySlot = GetAttackEntryFormationEmptySlotByFormationSlotId(1, slot.slotid);
				if (attackEntryFormationEmptySlot != null && attackEntryFormationEmptySlot.unitid > 0 && attackEntryFormationEmptySlot.unitcount > 0 && attackEntryFormationEmptySlot.unitcount > 0)
				{
					check_subformation1 = true;
					break;
				}
			}

			if (formationInfo.subFormation2Slots.Count > 0)
			{
				for (int c = 0, d = formationInfo.subFormation2Slots.Count; c < d; ++c)
				{
					FormationInfo.Slot slot = formationInfo.subFormation2Slots[c];
					attackEntryFormationEmptySlot = GetAttackEntryFormationEmptySlotByFormationSlotId(2, slot.slotid);
					if (attackEntryFormationEmptySlot != null && attackEntryFormationEmptySlot.unitid > 0 && attackEntryFormationEmptySlot.unitcount > 0 && attackEntryFormationEmptySlot.unitcount > 0)
					{
						check_subformation2 = true;
						break;
					}
				}
			}
			else
			{
				// Formations without second sub-formation slots treat the second as filled.
				check_subformation2 = true;
			}
		}

		if (check_subformation1 == false)
		{
			return -1;
		}

		if (check_subformation2 == false)
		{
			return -2;
		}
		
		return 1;
	}
	
	public void SaveFormation()
	{
		{
			// First zeroes ids and counts for sub-formations 1 and 2, slots 1 to 6 (24 keys), so
			// slots from a previously chosen formation do not keep stale values.
			string key = string.Format("");
			for (int i = 1; i <= 2; ++i)
			{
				for (int j = 1; j <= 6; ++j)
				{
					key = string.Format("SubFormation{0}_Slot{1}_UnitId", i, j);
					PlayerPrefs.SetInt(key, 0);
					
					key = string.Format("SubFormation{0}_Slot{1}_UnitCount", i, j);
					PlayerPrefs.SetInt(key, 0);
				}
			}
		}
		
		// Then writes the unitid and unitcount of each widget of the selected formation under the
		// same key pattern, for example "SubFormation2_Slot3_UnitId".
		AttackEntryFormationEmptySlot attackEntryFormationEmptySlot = null;
		
		if (GameManager.Instance.formationInfos.ContainsKey(selected_formation_id) == true)
		{
			FormationInfo formationInfo = GameManager.Instance.formationInfos[selected_formation_id];

			{
				for (int a = 0, b = formationInfo.subFormation1Slots.Count; a < b; ++a)
				{
					FormationInfo.Slot slot = formationInfo.subFormation1Slots[a];
					attackEntryFormationEmptySlot = GetAttackEntryFormationEmptySlotByFormationSlotId(1, slot.slotid);
					if (attackEntryFormationEmptySlot != null)
					{
						string key = string.Format("SubFormation{0}_Slot{1}_UnitId", 1, slot.slotid);
						PlayerPrefs.SetInt(key, attackEntryFormationEmptySlot.unitid);
						
						key = string.Format("SubFormation{0}_Slot{1}_UnitCount", 1, slot.slotid);
						PlayerPrefs.SetInt(key, attackEntryFormationEmptySlot.unitcount);
					}
				}
				
				for (int a = 0, b = formationInfo.subFormation2Slots.Count; a < b; ++a)
				{
					FormationInfo.Slot slot = formationInfo.subFormation2Slots[a];
					attackEntryFormationEmptySlot = GetAttackEntryFormationEmptySlotByFormationSlotId(2, slot.slotid);
					if (attackEntryFormationEmptySlot != null)
					{
						string key = string.Format("SubFormation{0}_Slot{1}_UnitId", 2, slot.slotid);
						PlayerPrefs.SetInt(key, attackEntryFormationEmptySlot.unitid);
						
						key = string.Format("SubFormation{0}_Slot{1}_UnitCount", 2, slot.slotid);
						PlayerPrefs.SetInt(key, attackEntryFormationEmptySlot.unitcount);
					}
				}
			}
		}
		
		PlayerPrefs.Save();
	}
	
	public void OnClickResetFormation()
	{
		if (attackEntryFreeShips != null)
		{
			// The pool is reset first, so every ship is free again before the slots are cleared.
			attackEntryFreeShips.Init();
		}
		
		{
			// Zeroes the same 24 working keys as SaveFormation, then rebuilds the widgets for the
			// current formation.
			string key = string.Format("");
			for (int i = 1; i <= 2; ++i)
			{
				for (int j = 1; j <= 6; ++j)
				{
					key = string.Format("SubFormation{0}_Slot{1}_UnitId", i, j);
					PlayerPrefs.SetInt(key, 0);
					
					key = string.Format("SubFormation{0}_Slot{1}_UnitCount", i, j);
					PlayerPrefs.SetInt(key, 0);
				}
			}
		}
		PlayerPrefs.Save();
		
		SetFormation(selected_formation_id);
	}
	
	public void OnClickSaveSet()
	{
		if (selected_set == 0)
		{
			// Saving needs a chosen set; the message stays for 2 units of display time.
			UIManager.Instance.ShowInstantMessage("저장할 세트를 선택해주세요.", 2);
		}
		else
		{
			SaveSet();
			UIManager.Instance.ShowInstantMessage("세트를 저장하였습니다.", 2);
		}
	}
	
	public void OnClickSet1()
	{
		// The three set buttons differ only in the value stored before ShowSetBtn and LoadSet run.
		selected_set = 1;
		ShowSetBtn();
		LoadSet();
	}

	public void OnClickSet2()
	{
		selected_set = 2;
		ShowSetBtn();
		LoadSet();
	}
	
	public void OnClickSet3()
	{
		selected_set = 3;
		ShowSetBtn();
		LoadSet();
	}
	
	public void ShowSetBtn()
	{
		// The chosen set's button is disabled and its label white; the others stay enabled with
		// the grey-blue label; 0 enables all three.
		if (selected_set == 0)
		{
			btnSet1.isEnabled = true;
			btnSet2.isEnabled = true;
			btnSet3.isEnabled = true;
			
			lbBtnSet1.text = "[809ea8]SET 1[-]";
			lbBtnSet2.text = "[809ea8]SET 2[-]";
			lbBtnSet3.text = "[809ea8]SET 3[-]";
		}
		else if (selected_set == 1)
		{
			btnSet1.isEnabled = false;
			btnSet2.isEnabled = true;
			btnSet3.isEnabled = true;
			
			lbBtnSet1.text = "[ffffff]SET 1[-]";
			lbBtnSet2.text = "[809ea8]SET 2[-]";
			lbBtnSet3.text = "[809ea8]SET 3[-]";
		}
		else if (selected_set == 2)
		{
			btnSet1.isEnabled = true;
			btnSet2.isEnabled = false;
			btnSet3.isEnabled = true;
			
			lbBtnSet1.text = "[809ea8]SET 1[-]";
			lbBtnSet2.text = "[ffffff]SET 2[-]";
			lbBtnSet3.text = "[809ea8]SET 3[-]";
		}
		else if (selected_set == 3)
		{
			btnSet1.isEnabled = true;
			btnSet2.isEnabled = true;
			btnSet3.isEnabled = false;
			
			lbBtnSet1.text = "[809ea8]SET 1[-]";
			lbBtnSet2.text = "[809ea8]SET 2[-]";
			lbBtnSet3.text = "[ffffff]SET 3[-]";
		}
	}
	
	public void SaveSet()
	{
		if (selected_set > 0)
		{
			// Keys gain the prefix, so set 2 stores its formation under "Set2FormationId".
			string valueSetName = "Set" + selected_set;
			
			if (selected_formation_id == 0)
			{
				// A formation id of 0 is stored as 1602.
				selected_formation_id = 1602;
			}
			PlayerPrefs.SetInt(valueSetName + "FormationId", selected_formation_id);
			
			{
				// Only unit ids are stored per set, not unit counts; the 12 id keys are zeroed
				// first.
				string key = string.Format("");
				// 초기화
				for (int i = 1; i <= 2; ++i)
				{
					for (int j = 1; j <= 6; ++j)
					{
						key = string.Format(valueSetName + "SubFormation{0}_Slot{1}_UnitId", i, j);
						PlayerPrefs.SetInt(key, 0);
					}
				}
				
				AttackEntryFormationEmptySlot attackEntryFormationEmptySlot = null;
				
				if (GameManager.Instance.formationInfos.ContainsKey(selected_formation_id) == true)
				{
					FormationInfo formationInfo = GameManager.Instance.formationInfos[selected_formation_id];

					{
						for (int a = 0, b = formationInfo.subFormation1Slots.Count; a < b; ++a)
						{
							FormationInfo.Slot slot = formationInfo.subFormation1Slots[a];
							attackEntryFormationEmptySlot = GetAttackEntryFormationEmptySlotByFormationSlotId(1, slot.slotid);
							if (attackEntryFormationEmptySlot != null)
							{
								key = string.Format(valueSetName + "SubFormation{0}_Slot{1}_UnitId", 1, slot.slotid);
								PlayerPrefs.SetInt(key, attackEntryFormationEmptySlot.unitid);
							}
						}
						
						for (int a = 0, b = formationInfo.subFormation2Slots.Count; a < b; ++a)
						{
							FormationInfo.Slot slot = formationInfo.subFormation2Slots[a];
							attackEntryFormationEmptySlot = GetAttackEntryFormationEmptySlotByFormationSlotId(2, slot.slotid);
							if (attackEntryFormationEmptySlot != null)
							{
								key = string.Format(valueSetName + "SubFormation{0}_Slot{1}_UnitId", 2, slot.slotid);
								PlayerPrefs.SetInt(key, attackEntryFormationEmptySlot.unitid);
							}
						}
					}
				}
			}
			
			PlayerPrefs.Save();
		}
	}
	
	public void LoadSet()
	{
		if (selected_set > 0)
		{
			string valueSetName = "Set" + selected_set;

			{
				// The set's formation is validated like Refresh with showEmpty false: if it is
				// absent, unknown or not usable, it falls back to 1602, which is written back to
				// the set.
				string key = string.Format(valueSetName + "FormationId");
				if (PlayerPrefs.HasKey(key) == true)
				{
					selected_formation_id = PlayerPrefs.GetInt(key);
					
					if (GenericSingleton<UserInfo>.Instance.formationsData.ContainsKey(selected_formation_id) == true)
					{
						if (GenericSingleton<UserInfo>.Instance.formationsData[selected_formation_id].usable == false)
						{
							selected_formation_id = 1602;
							PlayerPrefs.SetInt(key, selected_formation_id);
						}
					}
					else
					{
						selected_formation_id = 1602;
						PlayerPrefs.SetInt(key, selected_formation_id);
					}
				}
				else
				{
					selected_formation_id = 1602;
					PlayerPrefs.SetInt(key, selected_formation_id);
				}
				
				// The loaded id also becomes the working selected formation.
				PlayerPrefs.SetInt("SelectedFormationId", selected_formation_id);
			}
			
			{
				if (GameManager.Instance.formationInfos.ContainsKey(selected_formation_id) == true)
				{
					FormationInfo formationInfo = GameManager.Instance.formationInfos[selected_formation_id];

					// Each slot of the loaded formation copies its saved unit id into the working
					// key, or 0 if none was saved, with the working count set to 99; working keys
					// for slots outside this formation are left unchanged.
					string key = string.Format("");
					int shipid = 0;
					
					for (int a = 0, b = formationInfo.subFormation1Slots.Count; a < b; ++a)
					{
						FormationInfo.Slot slot = formationInfo.subFormation1Slots[a];
						shipid = 0;
						key = string.Format(valueSetName + "SubFormation{0}_Slot{1}_UnitId", 1, slot.slotid);
						if (PlayerPrefs.HasKey(key))
						{
							shipid = PlayerPrefs.GetInt(key);
						}
						
						PlayerPrefs.SetInt(string.Format("SubFormation{0}_Slot{1}_UnitId", 1, slot.slotid), shipid);
						PlayerPrefs.SetInt(string.Format("SubFormation{0}_Slot{1}_UnitCount", 1, slot.slotid), 99);
					}
					
					for (int a = 0, b = formationInfo.subFormation2Slots.Count; a < b; ++a)
					{
						FormationInfo.Slot slot = formationInfo.subFormation2Slots[a];
						shipid = 0;
						key = string.Format(valueSetName + "SubFormation{0}_Slot{1}_UnitId", 2, slot.slotid);
						if (PlayerPrefs.HasKey(key))
						{
							shipid = PlayerPrefs.GetInt(key);
						}
						
						PlayerPrefs.SetInt(string.Format("SubFormation{0}_Slot{1}_UnitId", 2, slot.slotid), shipid);
						PlayerPrefs.SetInt(string.Format("SubFormation{0}_Slot{1}_UnitCount", 2, slot.slotid), 99);
					}
				}
			}

			PlayerPrefs.Save();
			
			// The pool is reset and the widgets rebuilt after the keys are saved.
			if (attackEntryFreeShips != null)
			{
				attackEntryFreeShips.Init();
			}
			
			SetFormation(selected_formation_id);
		}
	}
	
	public void SetFormation(int _formationid)
	{
		// Old slot and link widgets are destroyed and the lists cleared before building, so
		// lookups never see the previous formation.
		for (int i = 0, count = attackEntryFormationEmptySlots.Count; i < count; ++i)
		{
			DestroyObject(attackEntryFormationEmptySlots[i].gameObject);
		}
		attackEntryFormationEmptySlots.Clear();
		
		for (int i = 0, count = attackEntrySpaceFormationLinks.Count; i < count; ++i)
		{
			DestroyObject(attackEntrySpaceFormationLinks[i].gameObject);
		}
		attackEntrySpaceFormationLinks.Clear();
		
		if (GameManager.Instance.formationInfos.ContainsKey(_formationid) == true)
		{
			FormationInfo formationInfo = GameManager.Instance.formationInfos[_formationid];

			if (lbFleetFormationName != null)
			{
				lbFleetFormationName.text = formationInfo.formationname;
			}

			// The offset applies only when the formation has a second sub-formation.
			int shift_x = 0;
			int shift_y = 0;
			if (formationInfo.subFormation2Slots.Count > 0)
			{
				shift_x = (int)attacker_subformation_shift.x;
				shift_y = (int)attacker_subformation_shift.y;
			}
			
			for (int i = 0, count = formationInfo.subFormation1Slots.Count; i < count; ++i)
			{
				FormationInfo.Slot slot = formationInfo.subFormation1Slots[i];
				
				// a is (0.707,-0.707) and b is (-0.707,-0.707), so grid x runs down-left and grid
				// y runs down-right at 50 units per step, with y squashed by 0.571.
				Vector3 a = new Vector3(1, -1, 0);
				a.Normalize();
				Vector3 b = new Vector3(a.y, -a.x, 0);
				
				Vector3 c = b * slot.x * 50f + a * slot.y * 50f;
				// Example: slot x=1, y=0 gives c=(-35.4,-35.4), then y becomes -20.2; after
				// rounding that is (-35,-20), or (165,80) with the +(200,100) offset.
				c.y *= 0.571f;
				
				Vector3 slot_pos3 = attacker_base_pos + c;
				int slot_pos_x = Mathf.RoundToInt(slot_pos3.x) + shift_x;
				int slot_pos_y = Mathf.RoundToInt(slot_pos3.y)  + shift_y;
				
				GameObject obj = ResourceManager.Instance.CreateObject("UI", "AttackEntryFormationEmptySlot", space, false);
				if (obj != null)
				{
					AttackEntryFormationEmptySlot attackEntryFormationEmptySlot = obj.GetComponent<AttackEntryFormationEmptySlot>();
					if (attackEntryFormationEmptySlot != null)
					{
						// Only slot id 1 of the first sub-formation passes true as the last
						// argument; second sub-formation slots always pass false.
						attackEntryFormationEmptySlot.Init(this, 1, slot.slotid, slot_pos_x, slot_pos_y, slot.slotid == 1 ? true : false);
						attackEntryFormationEmptySlots.Add(attackEntryFormationEmptySlot);
					}
				}
			}
			
			for (int i = 0, count = formationInfo.subFormation2Slots.Count; i < count; ++i)
			{
				FormationInfo.Slot slot = formationInfo.subFormation2Slots[i];
				
				Vector3 a = new Vector3(1, -1, 0);
				a.Normalize();
				Vector3 b = new Vector3(a.y, -a.x, 0);
				
				Vector3 c = b * slot.x * 50f + a * slot.y * 50f;
				c.y *= 0.571f;
				
				Vector3 slot_pos3 = attacker_base_pos + c;
				// Second sub-formation slots use the same projection but subtract the offset.
				int slot_pos_x = Mathf.RoundToInt(slot_pos3.x) - shift_x;
				int slot_pos_y = Mathf.RoundToInt(slot_pos3.y) - shift_y;
				
				GameObject obj = ResourceManager.Instance.CreateObject("UI", "AttackEntryFormationEmptySlot", space, false);
				if (obj != null)
				{
					AttackEntryFormationEmptySlot attackEntryFormationEmptySlot = obj.GetComponent<AttackEntryFormationEmptySlot>();
					if (attackEntryFormationEmptySlot != null)
					{
						attackEntryFormationEmptySlot.Init(this, 2, slot.slotid, slot_pos_x, slot_pos_y, false);
						attackEntryFormationEmptySlots.Add(attackEntryFormationEmptySlot);
					}
				}
			}
			
			// Links are created after all slots, and each gets this screen, its sub-formation
			// index and the two slot ids it joins.
			for (int i = 0, count = formationInfo.subFormation1SlotLinks.Count; i < count; ++i)
			{
				FormationInfo.SlotLink slotLink = formationInfo.subFormation1SlotLinks[i];
				GameObject obj = ResourceManager.Instance.CreateObject("UI", "AttackEntrySpaceFormationLink", space, false);
				if (obj != null)
				{
					AttackEntrySpaceFormationLink attackEntrySpaceFormationLink = obj.GetComponent<AttackEntrySpaceFormationLink>();
					if (attackEntrySpaceFormationLink != null)
					{
						attackEntrySpaceFormationLink.Init(this, 1, slotLink.slot1, slotLink.slot2);
						attackEntrySpaceFormationLinks.Add(attackEntrySpaceFormationLink);
					}
				}
			}
			
			for (int i = 0, count = formationInfo.subFormation2SlotLinks.Count; i < count; ++i)
			{
				FormationInfo.SlotLink slotLink = formationInfo.subFormation2SlotLinks[i];
				GameObject obj = ResourceManager.Instance.CreateObject("UI", "AttackEntrySpaceFormationLink", space, false);
				if (obj != null)
				{
					AttackEntrySpaceFormationLink attackEntrySpaceFormationLink = obj.GetComponent<AttackEntrySpaceFormationLink>();
					if (attackEntrySpaceFormationLink != null)
					{
						attackEntrySpaceFormationLink.Init(this, 2, slotLink.slot1, slotLink.slot2);
						attackEntrySpaceFormationLinks.Add(attackEntrySpaceFormationLink);
					}
				}
			}
		}
	}
	
	public void ChangeNextFormation()
	{
		ChangeNearbyFormation(1);
	}
	
	public void ChangePrevFormation()
	{
		ChangeNearbyFormation(-1);
	}
	
	public void ChangeNearbyFormation(int step)
	{
		// Usable formation ids are collected in the dictionary's enumeration order.
		List<int> formationid_list = new List<int>();
		foreach (KeyValuePair<int, UserFormationData> kvpair in GenericSingleton<UserInfo>.Instance.formationsData)
		{
			if (kvpair.Value.usable == true)
			{
				formationid_list.Add(kvpair.Key);
			}
		}
		
		if (formationid_list.Count > 0)
		{
			for (int i = 0, count = formationid_list.Count; i < count; ++i)
			{
				if (formationid_list[i] == selected_formation_id)
				{
					// Steps with wraparound: at i=0 with step -1 and count 3, (0-1+3)%3 = 2 picks
					// the last entry. If the current id is not in the list, it stays unchanged.
					selected_formation_id = formationid_list[(i + step + count) % count];
					break;
				}
			}
		}
		
		string key = string.Format("SelectedFormationId");
		PlayerPrefs.SetInt(key, selected_formation_id);
		PlayerPrefs.Save();
		
		// Refresh(false) re-validates the id, resets the free-ship pool and rebuilds the slots.
		Refresh(false);
	}
	
	public void SetSelectedFormationSlot(AttackEntryFormationEmptySlot _selectedFormationSlot)
	{
		selectedFormationSlot = _selectedFormationSlot;
	}
	
	public bool AddShip(int shipid)
	{
		if (attackEntryFreeShips == null)
		{
			return false;
		}
		
		// Needs both a selected slot and a catalog entry for the ship; otherwise the result is
		// false.
		if (selectedFormationSlot != null && GameManager.Instance.unitInfos.ContainsKey(shipid) == true)
		{
			// With no free copy left, the tutorial event fires and nothing changes.
			if (attackEntryFreeShips.GetShipCount(shipid) <= 0)
			{
				UIManager.Instance.sceneBase.SetTutorialEvent("firstattackshipmax", null, shipid);
				return false;
			}

			int current_shipid = selectedFormationSlot.unitid;
			int current_shipcount = selectedFormationSlot.unitcount;

			UserUnitData userUnitData = GenericSingleton<UserInfo>.Instance.unitsData[shipid];
			// 튜토리얼이 끝나기 전에는 특화를 강제로 정해준다.
			int specialization_id = userUnitData.free_unit_specialization_id;
			// Until the "firstattack" tutorial is cleared, ships 102, 103 and 106 get a fixed
			// specialization instead of the user's own.
			if (UIManager.Instance.sceneBase.GetTutorialCleared("firstattack") == false)
			{
				if (shipid == 102)
				{
					specialization_id = 11;
				}
				else if (shipid == 103)
				{
					specialization_id = 11;
				}
				else if (shipid == 106)
				{
					specialization_id = 32;
				}
			}

			int add_count = 0;
			// A different ship type replaces the slot content with 1 ship; the same type adds one
			// to the current count.
			if (shipid != current_shipid)
			{
				add_count = 1;
			}
			else
			{
				add_count = current_shipcount + 1;
			}

			// Looks one ship ahead: with population 3 and a max of 10, going to 3 ships gives 9,
			// which passes, but 3×4=12 exceeds the max and fires the tutorial event.
			if (GameManager.Instance.unitInfos[shipid].population * (add_count + 1) > GenericSingleton<UserInfo>.Instance.formation_slot_population_max)
			{
				UIManager.Instance.sceneBase.SetTutorialEvent("firstattackshipmax", null, shipid);
			}

			// The real limit: population times the new count must not exceed
			// formation_slot_population_max, else a 4-unit message shows and false is returned.
			if (GameManager.Instance.unitInfos[shipid].population * add_count > GenericSingleton<UserInfo>.Instance.formation_slot_population_max)
			{
				UIManager.Instance.ShowInstantMessage("부대 인구수를 초과합니다.\n인구수를 증가시키려면 [함대관제센터]를 업그레이드하세요.", 4);
				return false;
			}
			
			// Ships of the replaced type go back to the pool before the slot is overwritten.
			if (shipid != current_shipid && current_shipid > 0 && current_shipcount > 0)
			{
				attackEntryFreeShips.SetShipCount(current_shipid, attackEntryFreeShips.GetShipCount(current_shipid) + current_shipcount);
			}

			selectedFormationSlot.SetUnit(shipid, add_count, specialization_id);
			selectedFormationSlot.SetSelected(true);

			// Every successful add is saved at once to the working PlayerPrefs keys.
			SaveFormation();

			return true;
		}
		return false;
	}
	
	public void RemoveShip(int shipid)
	{
		if (attackEntryFreeShips != null)
		{
			// Returns exactly one copy to the pool and saves the layout.
			attackEntryFreeShips.SetShipCount(shipid, attackEntryFreeShips.GetShipCount(shipid) + 1);
			SaveFormation();
		}
	}
	
	public int GetShipCount(int shipid)
	{
		if (attackEntryFreeShips != null)
		{
			return attackEntryFreeShips.GetShipCount(shipid);
		}
		return 0;
	}
	
	public void SetShipCount(int shipid, int shipcount)
	{
		if (attackEntryFreeShips != null)
		{
			attackEntryFreeShips.SetShipCount(shipid, shipcount);
		}
	}
	
	public override void NetworkFailCallback()
	{
		base.NetworkFailCallback();
		
		// After the base failure handling, the adjutant selection popup is hidden if it is found,
		// so a failed launch request does not leave it open.
		GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "AttackEntryAdjutantSelectPopup", false);
		if (go != null)
		{
			go.SetActive(false);
		}
	}
	
	public bool IsKnownFormation(int formationid)
	{
		// Key example: formation 7 uses "IsKnownFormation7"; a missing key or a stored value of 0
		// or below means unknown.
		string key = "IsKnownFormation" + formationid.ToString();
		int known = 0;
		if (PlayerPrefs.HasKey(key))
		{
			known = PlayerPrefs.GetInt(key);
		}
		
		if (known > 0)
		{
			return true;
		}
		return false;
	}
	
	public void RefreshFormationNewMark()
	{
		// Hidden first, then shown if any usable formation is still unknown.
		spNew.gameObject.SetActive(false);
		
		foreach (KeyValuePair<int, UserFormationData> kvpair in GenericSingleton<UserInfo>.Instance.formationsData)
		{
			if (kvpair.Value.usable == true && IsKnownFormation(kvpair.Value.formationid) == false)
			{
				spNew.gameObject.SetActive(true);
				lbNewLabel.text = "NEW";
				break;
			}
		}
	}
	
	public Transform GetFleetSlot(int slotid)
	{
		AttackEntryFormationEmptySlot attackEntryFormationEmptySlot = null;
		for (int i = 0, count = attackEntryFormationEmptySlots.Count; i < count; ++i)
		{
			attackEntryFormationEmptySlot = attackEntryFormationEmptySlots[i];
			// Matches the slot id only, so the first widget in list order wins; first
			// sub-formation widgets come before second ones.
			if (attackEntryFormationEmptySlot.attacker_sub_formation_slotid == slotid)
			{
				return attackEntryFormationEmptySlot.transform;
			}
		}
		return null;
	}

	public void OnClickSkillSet()
	{
		GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAttackEntrySkillSet", true);
		if (obj != null)
		{
			obj.SetActive(true);
			// The skill popup opens with the currently selected skill id.
			obj.GetComponent<PopupAttackEntrySkillSet>().Init(consumable_skill_id);
		}
	}
}
