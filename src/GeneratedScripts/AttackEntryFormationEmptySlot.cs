/*
 * Shows one slot of an attack sub-formation as a ring of sprites with a small fleet of ship
 * sprites inside it. Init restores the slot's unit and count from PlayerPrefs and clamps the count
 * to the slot's population limit and to the ships left in the popup's pool. It then takes those
 * ships out of the pool and builds the fleet through SetUnit. Clicking selects this slot,
 * deselects its siblings and registers it with the popup; holding the slot returns its ships to
 * the popup one at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackEntryFormationEmptySlot : MonoBehaviour {
	
	private PopupAttackEntry popupAttackEntry = null;
	
	public UISprite spInnerCircle = null;
	public UISprite spInnerCircleS3 = null;
	public UISprite spInnerCircleS4 = null;
	public UISprite spInnerCircleS5 = null;
	public UISprite spInnerCircleS6 = null;
	public UISprite spMidCircle = null;
	public UISprite spOuterCircle = null;
	public UISprite spCircleDir = null;
	public UISprite spCircleDirArrow = null;
	
	public UILabel lbPopulation = null;
	public GameObject objMinusBtn = null;
	public UISprite spSkillIconBg = null;
	public UISprite spSkillIcon = null;
	
	public int unitid = 0;
	public int unitcount = 0;
	public int specializationId = 0;
	public int attacker_sub_formation_id = 0;
	public int attacker_sub_formation_slotid = 0;
	private bool selected = false;
	
	/// <summary>
	/// Ship sprites currently shown, in formation order; SetUnit reuses them while the unit type
	/// stays the same and trims or extends the list to the count.
	/// </summary>
	private List<SpriteUnitShip> ships = new List<SpriteUnitShip>();
	private FleetShipMatrix fleetShipMatrix = new FleetShipMatrix();
	
	public void Init(PopupAttackEntry _popupAttackEntry, int _attacker_sub_formation_id, int _attacker_sub_formation_slotid, int _x, int _y , bool _selected)
	{
		popupAttackEntry = _popupAttackEntry;
		attacker_sub_formation_id = _attacker_sub_formation_id;
		attacker_sub_formation_slotid = _attacker_sub_formation_slotid;
		transform.localPosition = new Vector3(_x, _y, 0.0f);
		
		// Keys join both ids, so sub-formation 1 slot 3 reads "SubFormation1_Slot3_UnitId" and
		// "SubFormation1_Slot3_UnitCount"; if either key is missing the slot starts empty.
		string unitKeyStr = string.Format("SubFormation{0}_Slot{1}_UnitId", attacker_sub_formation_id, attacker_sub_formation_slotid);
		string countKeyStr = string.Format("SubFormation{0}_Slot{1}_UnitCount", attacker_sub_formation_id, attacker_sub_formation_slotid);
		if (PlayerPrefs.HasKey(unitKeyStr) && PlayerPrefs.HasKey(countKeyStr)) {
			int _unitid = PlayerPrefs.GetInt(unitKeyStr);
			int _unitcount = PlayerPrefs.GetInt(countKeyStr);
			
			// A saved unit the player no longer has, or a saved count of zero or less, leaves the
			// slot empty.
			if (GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey(_unitid) && _unitcount > 0) {
				int maxCountInSlot = 0;
				int population = GameManager.Instance.unitInfos[_unitid].population;
				if (population > 0) {
					// Integer division: a limit of 100 with a unit population of 3 allows 33
					// ships; a population of zero or less keeps the limit at 0, so the count is
					// clamped to nothing.
					maxCountInSlot = GenericSingleton<UserInfo>.Instance.formation_slot_population_max / population;
				}
				if (_unitcount > maxCountInSlot) {
					_unitcount = maxCountInSlot;
				}
				if (popupAttackEntry != null) {
					// Example: a saved count of 40 becomes 33 above and then 20 if the pool holds
					// 20, which leaves the pool at 0. Taking the ships out here keeps them from
					// being counted both in the pool and in the slot.
					int shipCount = popupAttackEntry.GetShipCount(_unitid);
					if (_unitcount > shipCount) {
						_unitcount = shipCount;
					}
					if (_unitcount > 0) {
						popupAttackEntry.SetShipCount(_unitid, shipCount - _unitcount);
					}
				}
				
				UserUnitData unitData = GenericSingleton<UserInfo>.Instance.unitsData[_unitid];
				int _specializationId = unitData.free_unit_specialization_id;
				// Until this tutorial is cleared, these units get fixed specializations, the same
				// ones AttackEntryFreeShip.Init forces.
				if (!UIManager.Instance.sceneBase.GetTutorialCleared("firstattack")) {
					if (_unitid == 102) {
						_specializationId = 11;
					} else if (_unitid == 103) {
						_specializationId = 11;
					} else if (_unitid == 106) {
						_specializationId = 32;
					}
				}
				
				SetUnit(_unitid, _unitcount, _specializationId);
			} else {
				SetUnit(0, 0, 0);
			}
		} else {
			SetUnit(0, 0, 0);
		}
		
		SetSelected(_selected);
	}
	
	public int GetSubFormationId()
	{
		return attacker_sub_formation_id;
	}
	
	public int GetSubFormationSlotId()
	{
		return attacker_sub_formation_slotid;
	}
		
	public void OnClick()
	{
		SetSelected(true);
		
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
		
		AttackEntryFormationEmptySlot[] emptySlots = transform.parent.GetComponentsInChildren<AttackEntryFormationEmptySlot>();
		for (int i = 0, n = emptySlots.Length; i < n; i++) {
			if (emptySlots[i] != this) {
				emptySlots[i].SetSelected(false);
			}
		}
		
		UIManager.Instance.sceneBase.SetTutorialEvent("firstattackselectslot", null, attacker_sub_formation_slotid);
	}
	
	public void SetSelected(bool _selected)
	{
		selected = _selected;
		// Only selecting calls SetSelectedFormationSlot; deselecting just restyles the slot.
		if (selected) {
			if (popupAttackEntry != null) {
				popupAttackEntry.SetSelectedFormationSlot(this);
			}
			spInnerCircle.spriteName = "attack_s2";
			spInnerCircle.alpha = 1.0f;
			spInnerCircleS3.spriteName = "attack_s3";
			spInnerCircleS4.spriteName = "attack_s4";
			spInnerCircleS5.spriteName = "attack_s5";
			spInnerCircleS6.spriteName = "attack_s6";
			spMidCircle.spriteName = "attack_s7";
			spMidCircle.alpha = 1.0f;
			spOuterCircle.spriteName = "attack_s8";
			spOuterCircle.alpha = 1.0f;
			spCircleDir.spriteName = "attack_s1";
			spCircleDir.alpha = 1.0f;
			spCircleDirArrow.spriteName = "attack_s9";
			lbPopulation.gradientTop = new Color32(34, 145, 180, 255);
			lbPopulation.gradientBottom = new Color32(34, 145, 180, 255);
			objMinusBtn.SetActive(true);
		} else {
			spInnerCircle.spriteName = "attack3_s2";
			spInnerCircle.alpha = 0.5f;
			spInnerCircleS3.spriteName = "attack3_s3";
			spInnerCircleS4.spriteName = "attack3_s4";
			spInnerCircleS5.spriteName = "attack3_s5";
			spInnerCircleS6.spriteName = "attack3_s6";
			spMidCircle.spriteName = "attack3_s7";
			spMidCircle.alpha = 0.5f;
			spOuterCircle.spriteName = "attack3_s8";
			spOuterCircle.alpha = 0.5f;
			spCircleDir.spriteName = "attack3_s1";
			spCircleDir.alpha = 0.5f;
			spCircleDirArrow.spriteName = "attack3_s9";
			lbPopulation.gradientTop = new Color32(255, 255, 255, 128);
			lbPopulation.gradientBottom = new Color32(255, 255, 255, 128);
			objMinusBtn.SetActive(false);
		}
	}
	
	public void SetUnit(int _unitid, int _unitcount, int _specializationId)
	{
		// Ship prefabs are loaded per unit type, so a change of unit destroys every existing
		// sprite first; with the same unit the sprites are kept and reinitialized.
		if (unitid != _unitid) {
			for (int i = 0, n = ships.Count; i < n; i++) {
				Destroy(ships[i].gameObject);
			}
			ships.Clear();
		}
		unitid = _unitid;
		unitcount = _unitcount;
		specializationId = _specializationId;
		
		float shipScale = 0.5f;
		
		// All three ids must be positive to draw ships; otherwise only the label and skill icon
		// are reset, and with a count of 0 the trim loop below removes every ship.
		if (_unitid > 0 && _unitcount > 0 && _specializationId > 0) {
			UnitInfo unitInfo = GameManager.Instance.unitInfos[_unitid];
			UnitSpecializationInfo unitSpecializationInfo = unitInfo.unitSpecializationInfos[_specializationId];
			
			// The second argument grows with the square root of the unit's population, halved by
			// shipScale: population 4 gives 2 × 15 × 0.5 = 15.
			fleetShipMatrix.Init(_unitcount, Mathf.Sqrt(unitInfo.population) * 15.0f * shipScale, 0);
			Vector3 shipPos;
			for (int i = 0; i < _unitcount; i++) {
				fleetShipMatrix.GetShipPos(i, out shipPos);
				// Existing sprites are reinitialized in place; only indices past the current list
				// get new prefab instances, placed at the matrix position and shrunk through their
				// Scaler child.
				if (i < ships.Count) {
					ships[i].Init(_specializationId, ships[i].GetPos());
					ships[i].ShowTrail(false);
				} else {
					GameObject objShip = ResourceManager.Instance.CreateObject("Units", "SpriteUnitShip" + _unitid, gameObject, false);
					objShip.transform.Find("Scaler").localScale = new Vector3(shipScale, shipScale, shipScale);
					SpriteUnitShip ship = objShip.GetComponent<SpriteUnitShip>();
					ship.Init(_specializationId, shipPos);
					ship.ShowTrail(false);
					ships.Add(ship);
				}
			}
			
			// Shows population times count over the limit, e.g. population 3 with 20 ships gives
			// "60/100".
			lbPopulation.text = (unitInfo.population * _unitcount) + "/" + GenericSingleton<UserInfo>.Instance.formation_slot_population_max;
			
			spSkillIconBg.gameObject.SetActive(false);
			ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spSkillIcon, false);
			// The icon shows the first listed skill that has an entry in skillInfos and is marked
			// active; if there is none, the background stays hidden.
			for (int i = 0, n = unitSpecializationInfo.unitSkills.Count; i < n; i++) {
				int _skillid = unitSpecializationInfo.unitSkills[i];
				if (_skillid > 0) {
					if (GameManager.Instance.skillInfos.ContainsKey(_skillid)) {
						SkillInfo skillInfo = GameManager.Instance.skillInfos[_skillid];
						if (skillInfo.is_active_skill == 1) {
							spSkillIconBg.gameObject.SetActive(true);
							spSkillIcon.spriteName = _skillid + "_1";
							break;
						}
					}
				}
			}
		} else {
			lbPopulation.text = "0/" + GenericSingleton<UserInfo>.Instance.formation_slot_population_max;
			spSkillIconBg.gameObject.SetActive(false);
		}
		
		// Removes surplus sprites from the end, which also handles a lowered count for the same
		// unit.
		while (ships.Count > _unitcount) {
			Destroy(ships[ships.Count-1].gameObject);
			ships.RemoveAt(ships.Count-1);
		}
		
		// Every remaining ship gets the same fleet position and a -45 degree heading, with booster
		// and HP display hidden, so the slot shows a still preview.
		for (int i = 0, n = ships.Count; i < n; i++) {
			ships[i].SetFleetPos(Vector3.zero, -45.0f*Mathf.Deg2Rad);
			ships[i].ShowBooster(false);
			ships[i].ShowHp(false, false);
		}
	}
	
	public void OnRepeatClick()
	{
		GameManager.Instance.Log("AttackEntryFormationEmptySlot::OnRepeatClick()....unitid:"+unitid);
		
		SoundManager.Instance.PlayUISound("조선소 - 함선 생산취소");
		
		// Each repeat tick takes one ship out of the slot and hands it back through RemoveShip;
		// with no popup attached nothing changes.
		if (unitid > 0 && unitcount > 0) {
			if (popupAttackEntry != null) {
				unitcount--;
				SetUnit(unitid, unitcount, specializationId);
				popupAttackEntry.RemoveShip(unitid);
			}
		}
	}
	
	public void OnEndOfRepeatClick()
	{
		GameManager.Instance.Log("AttackEntryFormationEmptySlot::OnEndOfRepeatClick()....unitid:"+unitid);
	}
}
