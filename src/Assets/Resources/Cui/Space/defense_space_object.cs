/*
 * Base behaviour for a defense unit placed in the space view: it holds the unit's server data,
 * shows its range and size rings, and lets the player select and drag it. Init copies the data,
 * derives ranges and HP from GameManager's unit tables, attaches skill effects and clears the
 * selection. Focus selects one unit among its siblings, validating and saving the previously
 * selected one. OnDragByFloatingController snaps drags to a 10-unit grid and checks placement
 * through DefenseScript. ValidatePos and SavePos then revert invalid moves or send the final
 * position to the game server, while SetState and SetNotifyingStatus turn the flags into visible
 * sprites.
 */
using UnityEngine;

public class DefenseSpaceObject : SpaceObject
{
	public int unitid = 0;
	/// <summary>
	/// Focus and GetUnitNo identify units by this number; it stays -1 until Init.
	/// </summary>
	public int unitno = -1;
	public int unitcount = 1;
	public int unitlevel = 1;
	public int specializationId = 0;
	public int x = 0;
	public int y = 0;
	public int patrol_x = 0;
	public int patrol_y = 0;
	public int unit_hp = 0;
	public int unit_attack_range = 0;
	public int unit_sight_range = 0;
	public int unit_detect_type = 0;
	public int placement_size = 0;
	/// <summary>
	/// Last depth pushed to the SpriteDepthMod children by UpdateDepth.
	/// </summary>
	public int depth = -1;
	public int active_skill_id = 0;
	public bool requireSatelliteController = false;
	public int crystal = 0;
	public int gas = 0;
	public int antimatter = 0;
	/// <summary>
	/// Uniform scale that subclasses apply to their sprite's Scaler child.
	/// </summary>
	public float scale = 0.5f;
	public bool destroyed = false;
	public bool under_construction = false;
	public bool isSelected = false;
	public bool isShowSize = false;
	public bool useController = true;
	public bool movable = true;
	public bool isCollided = false;
	public bool under_control = true;
	
	public GameObject objArrow = null;
	public UISprite spAttackRange = null;
	public UISprite spSizeRange = null;
	public UISprite spControlRange = null;
	public UISprite spUnderControlAlert = null;
	public UISprite spUnderControlAlertTextBg = null;
	public UILabel lbUnderControlAlertText = null;
	/// <summary>
	/// Set when a drag moves the unit to a new grid cell and cleared by Init; ValidatePos saves the
	/// position only while it is set.
	/// </summary>
	protected bool isModified = false;
	public bool isValidPos = true;
	public bool isValidPosPatrol = true;
	/// <summary>
	/// Set when a drag of unit id 1001 is rejected, so that ValidatePos can show the message and
	/// clear it.
	/// </summary>
	protected bool isAtemptCoreMove = false;
	/// <summary>
	/// Last position that passed the placement check; ValidatePos snaps back here, and SavePos
	/// sends it.
	/// </summary>
	protected Vector3 lastValidPos;
	protected Vector3 lastValidPosPatrol;
	public UISprite spInnerCircle = null;
	public UISprite spInnerCircle1 = null;
	public UISprite spInnerCircle2 = null;
	public UISprite spInnerCircle3 = null;
	public UISprite spInnerCircle4 = null;
	public UISprite spOuterCircle = null;
	public UIDragObject dragObject = null;
	public UIDragScrollView dragScrollView = null;
	/// <summary>
	/// Time.time when a repair began, or 0 when none is running; repairTimeTotal is its length in
	/// seconds, used by the subclasses' Update.
	/// </summary>
	protected float repairTime = 0f;
	protected float repairTimeTotal = 3f;
	
	public bool stealth = false;
	public int skill_ability_stealth_field_range = 0;

	/// <summary>
	/// Fetched from the UI root at the end of Init when not yet set.
	/// </summary>
	protected DefenseScript defenseScript = null;

	public virtual void Init(int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, int _patrol_x, int _patrol_y, int _placement_size, int _crystal, int _gas, int _antimatter, bool _destroyed, bool _under_construction)
	{
		unitno = _unitno;
		unitid = _unitid;
		unitcount = _unitcount;
		unitlevel = _unitlevel;
		specializationId = _specializationId;
		x = _x;
		y = _y;
		patrol_x = _patrol_x;
		patrol_y = _patrol_y;
		// The position is applied at once, and lastValidPos is later taken from it, so every Init
		// also becomes the revert point for drags.
		transform.localPosition = new Vector3(x, y, 0);
		if (unitid > 0 && GameManager.Instance.unitInfos.ContainsKey(unitid))
		{
			UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];
			unit_attack_range = unitInfo.attack_range;
			unit_sight_range = unitInfo.sight_range;
			unit_detect_type = unitInfo.detect_type;
			// unitlevel is 1-based: level 3 reads unitLevelInfos[2] and needs at least three
			// entries. Out-of-range levels leave unit_hp unchanged.
			if (unitInfo.unitSpecializationInfos.ContainsKey( specializationId ) && unitlevel > 0 && unitlevel <= unitInfo.unitSpecializationInfos[specializationId].unitLevelInfos.Count)
			{
				UnitLevelInfo unitLevelInfo = unitInfo.unitSpecializationInfos[specializationId].unitLevelInfos[unitlevel - 1];
				unit_hp = unitLevelInfo.hp;
			}
		}
		placement_size = _placement_size;
		
		crystal = _crystal;
		gas = _gas;
		antimatter = _antimatter;
		destroyed = _destroyed;
		under_construction = _under_construction;
		
		// The attack range and placement_size must already be set here, because the ring scales
		// are computed from them.
		SetRangeCircle();
		isModified = false;
		isAtemptCoreMove = false;
		lastValidPos = transform.localPosition;
		lastValidPosPatrol = new Vector3(patrol_x, patrol_y, 0);
		// Every Init deselects the unit and hides its size ring; SetState is virtual, so a
		// subclass override runs here.
		SetState(false, false, true, true);
		
		// Skill-derived values are cleared before the skill list is scanned, so values from skills
		// no longer listed do not carry over.
		repairTime = 0f;
		active_skill_id = 0;
		stealth = false;
		skill_ability_stealth_field_range = 0;
		if (GameManager .Instance.unitInfos .ContainsKey (unitid) == true) {
			UnitInfo unitInfo = GameManager .Instance.unitInfos [unitid];
			if ( unitInfo.unitSpecializationInfos .ContainsKey (_specializationId) == true ) {
				UnitSpecializationInfo unitSpecializationInfo = unitInfo.unitSpecializationInfos [_specializationId];
				for ( int i = 0, cnt = unitSpecializationInfo.unitSkills.Count; i < cnt; i ++ ) {
					int skillId = unitSpecializationInfo.unitSkills [i];
					if ( skillId > 0 && GameManager.Instance.skillInfos.ContainsKey( skillId ) )
					{
						SkillInfo skillInfo = GameManager .Instance.skillInfos[ skillId ];
						// If several active skills are listed, the last one in the list wins.
						if( skillInfo.is_active_skill == 1 )
						{
							active_skill_id = skillId;
						}
						
						if( skillId == 10321 )
						{
							// ECM - Not show IFF Circle
							SpriteUnit[] scripts = GetComponentsInChildren<SpriteUnit>(); 
							for (int i2 = 0, cnt2 = scripts.Length; i2 < cnt2; i2 ++)
							{
								scripts[i2].EquipEcm();	
							}
						}
						else if( skillId == 10521 )
						{
							// Weak Defender Shield
							SkillBuffShield shieldField = gameObject.GetComponentInChildren<SkillBuffShield>();
							// An existing shield child is reused and reinitialized, so repeated
							// Init calls do not add more shields.
							if( shieldField == null )
							{
								GameObject objShieldField = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffShield", gameObject, false);
								objShieldField.GetComponent<SkillBuffShield>().Init( 0.5f );
							}
							else
							{
								shieldField.Init( 0.5f );
							}
						}
						else if( skillId == 10611 )
						{
							// ECM - Not show IFF Circle
							SpriteUnit[] scripts = GetComponentsInChildren<SpriteUnit>(); 
							for (int i2 = 0, cnt2 = scripts.Length; i2 < cnt2; i2 ++)
							{
								scripts[i2].EquipEcm();	
							}
						}
						else if( skillId == 10711 )
						{
							// Defender Shield
							SkillBuffShield shieldField = gameObject.GetComponentInChildren<SkillBuffShield>();
							if( shieldField == null )
							{
								GameObject objShieldField = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffShield", gameObject, false);
								objShieldField.GetComponent<SkillBuffShield>().Init( 0.65f );
							}
							else
							{
								shieldField.Init( 0.65f );
							}
						}
						else if( skillId == 10811 )
						{
							// Jamming
							SkillBuffECM ecmField = gameObject.GetComponentInChildren<SkillBuffECM>();
							if( ecmField == null )
							{
								GameObject objECMField = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffECMField", gameObject, false);
								objECMField.GetComponent<SkillBuffECM>().Init();
							}
							else
							{
								ecmField.Init();
							}
						}
						else if( skillId == 10911 )
						{
							// Starlord Shield
							SkillBuffShield shieldField = gameObject.GetComponentInChildren<SkillBuffShield>();
							if( shieldField == null )
							{
								GameObject objShieldField = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffShield", gameObject, false);
								objShieldField.GetComponent<SkillBuffShield>().Init( 3.3f );
							}
							else
							{
								shieldField.Init( 3.3f );
							}
						}
						else if( skillId == 11011 )
						{
							// Stealth field
							skill_ability_stealth_field_range = skillInfo.skill_range;
						}
					}
				}
			}
		}
			
		if (defenseScript == null)
		{
			defenseScript = UIManager.Instance.uiRoot.GetComponent<DefenseScript>();
		}
	}
	
	public int GetUnitNo()
	{
		return unitno;
	}
	
	public void OnClick()
	{
		// Units with useController off still play the click sound but are not focused.
		if (useController)
		{
			Focus();
		}
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
	
	public void UpdateDepth()
	{
		// 10만큼의 변화가 나면 Depth Sorting을 다시 한다.
		int newDepth = (int)(transform.localPosition.y * -0.1f);
		// Depth falls as y rises: y = 250 and y = 259 both give -25 after truncation. Children are
		// therefore re-sorted only when y crosses a multiple of 10 or depthDirty is set.
		if (newDepth != depth || depthDirty)
		{
			depth = newDepth;
			SpriteDepthMod[] scripts = GetComponentsInChildren<SpriteDepthMod>(true);
			for (int i = 0, cnt = scripts.Length; i < cnt; i ++)
			{
				scripts[i].SetDepth(depth);
			}
			depthDirty = false;
		}
		
		// While either position is invalid, the size display is forced on every frame.
		if (!isValidPos || !isValidPosPatrol)
		{
			if (defenseScript != null)
			{
				defenseScript.SizeShow(true);
			}
		}
	}
	
	public virtual void MoveByDrag(Vector3 pos)
	{
		// The stored x and y are rounded, but the transform keeps the exact position passed in.
		x = Mathf.RoundToInt(pos.x);
		y = Mathf.RoundToInt(pos.y);
		transform.localPosition = pos;
	}
	
	/// <summary>
	/// Does nothing here; ValidatePos still calls it to restore the patrol point.
	/// </summary>
	public virtual void MoveByDragForPatrolPoint(Vector3 pos)
	{
	}
	
	public virtual void SetState(bool _isSelected, bool _isShowSize, bool _isValidPos, bool _isValidPosPatrol)
	{
		isSelected = _isSelected;
		isShowSize = _isShowSize;
		isValidPos = _isValidPos;
		isValidPosPatrol = _isValidPosPatrol;
		
		// With useController off, the arrow and every ring are hidden whatever the flags say.
		if (useController)
		{
			if (objArrow != null)
			{
				objArrow.SetActive(isSelected);
			}
			
			if (spAttackRange != null)
			{
				// Units without an attack range never show the attack ring.
				if (unit_attack_range > 0)
				{
					spAttackRange.gameObject.SetActive(isSelected);
				}
				else
				{
					spAttackRange.gameObject.SetActive(false);
				}
			}
			if (spControlRange != null)
			{
				spControlRange.gameObject.SetActive(_isShowSize);
			}
			if (spSizeRange != null)
			{
				spSizeRange.gameObject.SetActive(_isShowSize);
				if (_isShowSize)
				{
					// Valid spots use the attack_ sprite set, and invalid or colliding ones the
					// attack2_ set. The inner and outer circles show only on the selected unit.
					if (_isValidPos && !isCollided)
					{
						spSizeRange.spriteName = "attack_s7";
						if (_isSelected)
						{
							spInnerCircle.gameObject.SetActive(true);
							spInnerCircle.spriteName = "attack_s2";
							spInnerCircle1.spriteName = "attack_s3";
							spInnerCircle2.spriteName = "attack_s4";
							spInnerCircle3.spriteName = "attack_s5";
							spInnerCircle4.spriteName = "attack_s6";
							spOuterCircle.gameObject.SetActive(true);
							spOuterCircle.spriteName = "attack_s8";
						}
						else
						{
							spInnerCircle.gameObject.SetActive(false);
							spOuterCircle.gameObject.SetActive(false);
						}
					}
					else
					{
						spSizeRange.spriteName = "attack2_s7";
						if (_isSelected)
						{
							spInnerCircle.gameObject.SetActive(true);
							spInnerCircle.spriteName = "attack2_s2";
							spInnerCircle1.spriteName = "attack2_s3";
							spInnerCircle2.spriteName = "attack2_s4";
							spInnerCircle3.spriteName = "attack2_s5";
							spInnerCircle4.spriteName = "attack2_s6";
							spOuterCircle.gameObject.SetActive(true);
							spOuterCircle.spriteName = "attack2_s8";
						}
						else
						{
							spInnerCircle.gameObject.SetActive(false);
							spOuterCircle.gameObject.SetActive(false);
						}
					}
				}
			}
		}
		else
		{
			if (objArrow != null)
			{
				objArrow.SetActive(false);
			}
			if (spAttackRange != null)
			{
				spAttackRange.gameObject.SetActive(false);
			}
			if (spSizeRange != null)
			{
				spSizeRange.gameObject.SetActive(false);
			}
			if (spControlRange != null)
			{
				spControlRange.gameObject.SetActive(false);
			}
		}
		
		
		if (useController)
		{
			if (dragObject == null)
			{
				dragObject = GetComponent<UIDragObject>();
			}
			if (dragScrollView == null)
			{
				dragScrollView = GetComponent<UIDragScrollView>();
			}
			// A selected unit outside visit mode drags the FloatingDragController instead of
			// scrolling. Otherwise drags go back to the ScrollSpace scroll view.
			if (isSelected && !GameManager.Instance.isVisitMode)
			{
				if (dragObject != null)
				{
					dragObject.target = transform.parent.Find("FloatingDragController");
				}
				if (dragScrollView != null)
				{
					dragScrollView.scrollView = null;
				}
			}
			else
			{
				if (dragObject != null)
				{
					dragObject.target = null;
				}
				if (dragScrollView != null)
				{
					dragScrollView.scrollView = transform.parent.parent.Find("ScrollSpace").GetComponent<UIScrollView>();
				}
			}
		}
		
		// Selected units blink when placed validly and show the alert colour otherwise.
		if (isSelected)
		{
			if (isValidPos)
			{
				SetColorState(ColorState.Blink);
			}
			else
			{
				SetColorState(ColorState.Alert);
			}
		}
		else
		{
			SetColorState(ColorState.Normal);
		}
		SetNotifyingStatus();
	}
	
	public void RefreshState()
	{
		SetState(isSelected, isShowSize, isValidPos, isValidPosPatrol);
	}
	
	public virtual void Focus()
	{
		Transform dragController = transform.parent.Find("FloatingDragController");
		Transform dragControllerForPatrolPoint = transform.parent.Find("FloatingDragControllerForPatrolPoint");
		// Immovable units hide the drag controller but are still selected below.
		if(movable)
		{
			dragController.gameObject.SetActive(true);
			dragController.GetComponent<DefenseFloatingDragController>().Init(this);
			dragControllerForPatrolPoint.gameObject.SetActive(false);
			defenseScript.ShowDefenseArea(true);
		}
		else
		{
			dragController.gameObject.SetActive(false);
		}
		
		// Saved before the loop, because the loop sets this unit's isSelected to true. The arrow
		// animation must replay only when the unit was not already selected.
		bool isSelectedSaved = isSelected;
		DefenseSpaceObject[] scripts = transform.parent.GetComponentsInChildren<DefenseSpaceObject>();
		for (int i = 0, cnt = scripts.Length; i < cnt; i++)
		{
			if (scripts[i].GetUnitNo() == unitno)
			{
				scripts[i].SetState(true, true, true, true);
			}
			else
			{
				// A previously focused unit is validated before it is deselected, so its pending
				// drag is reverted or saved with this unit as the new focus.
				if (scripts[i].isFocused())
				{
					scripts[i].ValidatePos(unitno);
				}
				// Every sibling, selected or not, has its size ring shown.
				scripts[i].SetState(false, true, true, true);
			}
		}
		
		defenseScript.SetSelectedUnitNo(unitno, unitid);
		
		if (objArrow != null && ! isSelectedSaved)
		{
			UITweener[] tweeners = objArrow.GetComponentsInChildren<UITweener>();
			for (int i = 0, cnt = tweeners.Length; i < cnt; i++)
			{
				if (tweeners[i].tweenGroup == 1)
				{
					tweeners[i].ResetToBeginning();
					tweeners[i].Play(true);
				}
			}
		}
	}
	
	public bool isFocused()
	{
		return isSelected;
	}
	
	public void ValidatePos(int newFocusUnit)
	{
		// An invalid drag is undone by moving back to the last valid position.
		if (!isValidPos)
		{
			MoveByDrag(lastValidPos);
			isValidPos = true;
			if (isAtemptCoreMove)
			{
				UIManager.Instance.ShowInstantMessage("[ffffff]본부는 이동할 수 없습니다.[-]", 2);
				isAtemptCoreMove = false;
			}
		}
		if (!isValidPosPatrol)
		{
			MoveByDragForPatrolPoint(lastValidPosPatrol);
			isValidPosPatrol = true;
		}
		
		// isModified stays set after saving; only Init clears it.
		if (isModified && movable)
		{
			SavePos(newFocusUnit);
		}
	}
	
	public void OnDragByFloatingController(Vector3 pos)
	{
		bool tempTrue = true;
		if (!isSelected)
		{
			return;
		}
		
		// Snaps to a 10-unit grid: x = 137 gives RoundToInt(13.7) = 14, so 140.
		int newX = Mathf.RoundToInt(pos.x * 0.1f) * 10;
		int newY = Mathf.RoundToInt(pos.y * 0.1f) * 10;
		
		int oldX = x;
		int oldY = y;
		
		// Nothing happens until the snapped cell changes, so movement within one cell triggers no
		// checks.
		if (newX != oldX || newY != oldY)
		{
			isModified = true;
			pos.x = newX;
			pos.y = newY;
			pos.z = 0f;
			MoveByDrag(pos);
			if (defenseScript != null)
			{
				defenseScript.SizeShow(true);
				bool isValid = false;
				bool isPatrolControllerExist = false;
				defenseScript.IsAvailableDefenseUnitPos(out isValid, out isPatrolControllerExist, placement_size, newX, newY, unitno, true, requireSatelliteController);
				// Unit id 1001 is always rejected and marked as an attempted move, which
				// ValidatePos reports when focus changes.
				if (unitid == 1001)
				{
					isValid = false;
					isAtemptCoreMove = true;
				}
				if (isValid)
				{
					// A spot that passes placement is still marked invalid when the unit requires
					// a satellite controller and none is found there.
					SetState(isSelected, isShowSize, (!requireSatelliteController || isPatrolControllerExist == tempTrue), isValidPosPatrol);
					lastValidPos = pos;
				}
				else
				{
					SetState(isSelected, isShowSize, false, isValidPosPatrol);
				}
				// 순찰컨트롤러가 있는지 점검해서 Set
				if (requireSatelliteController && !isPatrolControllerExist)
				{
					// Losing control status dims the unit's sprites through SetNotifyingStatus.
					SetUnderControlled(false);
				}
				else
				{
					SetUnderControlled(true);
				}
			}
		}
	}
	
	public void SavePos(int newFocusUnit)
	{
		// The coordinates are snapped to the 10-unit grid again; focus_unitno carries the unit
		// that is taking focus.
		int _x = Mathf.RoundToInt(lastValidPos.x * 0.1f) * 10;
		int _y = Mathf.RoundToInt(lastValidPos.y * 0.1f) * 10;
		int _patrol_x = Mathf.RoundToInt(lastValidPosPatrol.x * 0.1f) * 10;
		int _patrol_y = Mathf.RoundToInt(lastValidPosPatrol.y * 0.1f) * 10;
		
		WWWForm form = new WWWForm();
		form.AddField ("unitno", unitno);
		form.AddField ("focus_unitno", newFocusUnit);
		form.AddField ("x", _x);
		form.AddField ("y", _y);
		form.AddField ("patrol_x", _patrol_x);
		form.AddField ("patrol_y", _patrol_y);
		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "move_defense_unit", form, false);
	}
	
	public virtual void SetRangeCircle()
	{
		if (unit_attack_range > 0)
		{
			// A range of 25 gives 25 × 10 / 250 = 1.0; the control ring uses the same scale.
			float rangeScale = unit_attack_range * 10.0f / 250.0f;
			if (spAttackRange != null)
			{
				spAttackRange.transform.localScale = new Vector3(rangeScale, rangeScale, 1);
			}
			if (spControlRange != null)
			{
				spControlRange.transform.localScale = new Vector3(rangeScale, rangeScale, 1);
			}
		}
		if (spSizeRange != null)
		{
			// A placement_size of 45 gives 45 × 10 / 225 = 2.0, and a size of 0 shrinks the ring
			// to zero.
			float sizeScale = placement_size * 10.0f / 225.0f;
			spSizeRange.transform.localScale = new Vector3(sizeScale, sizeScale, 1);
		}
	}
	
	public void StartRepair()
	{
		// Only destroyed units start a repair; the subclasses' Update then runs it for
		// repairTimeTotal seconds.
		if (destroyed)
		{
			repairTime = Time.time;
		}
	}
	
	public virtual void HideTrail(bool _hide)
	{
	}
	
	public void SetUnderControlled(bool _under_control)
	{
		// Units that do not require a satellite controller are always treated as under control.
		if (requireSatelliteController && !_under_control)
		{
			under_control = false;
		}
		else
		{
			under_control = true;
		}
		SetNotifyingStatus();
	}
	
	public virtual void SetNotifyingStatus()
	{
		// 통신 오류가 최우선이다.
		if (under_control)
		{
			// Under control, the alert is hidden and every SpriteUnit child is lit.
			if (spUnderControlAlert != null)
			{
				spUnderControlAlert.gameObject.SetActive(false);
			}
			
			SpriteUnit[] scripts = GetComponentsInChildren<SpriteUnit>();
			for (int i = 0, cnt = scripts.Length; i < cnt; i ++)
			{
				scripts[i].SetLight(true);
			}
		}
		else
		{
			if (spUnderControlAlert != null)
			{
				// Visit mode hides the alert; otherwise the text background appears only on the
				// selected unit.
				if (!GameManager.Instance.isVisitMode)
				{
					spUnderControlAlert.gameObject.SetActive(true);
					if (isSelected)
					{
						if (spUnderControlAlertTextBg != null)
						{
							spUnderControlAlertTextBg.gameObject.SetActive(true);
							if (lbUnderControlAlertText != null)
							{
								lbUnderControlAlertText.text = "제어범위 밖";
							}
						}
					}
					else
					{
						if (spUnderControlAlertTextBg != null)
						{
							spUnderControlAlertTextBg.gameObject.SetActive(false);
						}
					}
				}
				else
				{
					spUnderControlAlert.gameObject.SetActive(false);
				}
			}
			
			// Out of control, the sprites are dimmed even in visit mode.
			SpriteUnit[] scripts = GetComponentsInChildren<SpriteUnit>();
			for (int i = 0, cnt = scripts.Length; i < cnt; i ++)
			{
				scripts[i].SetLight(false);
			}
		}
	}
}
