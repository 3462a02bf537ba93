/*
 * Keeps a core building's sprite and overlays in step with its data. Init ignores calls that
 * change nothing unless the object is selected. It rebuilds the child sprite when the unit id or
 * count changes, and otherwise re-initialises the existing one. Update advances depth, stealth
 * alpha and any repair fill. SetState records the selection and placement flags, recolours the
 * footprint and the object, then calls SetNotifyingStatus, which reads the shared UserInfo queue
 * counters to drive the operating icon, the queue notice and the new-ship alert.
 */
using UnityEngine;

public class DefenseSpaceObjectCoreBuilding : DefenseSpaceObject
{
	/// <summary>
	/// Notice panel shown only while the building is built, selected and its queue is in use;
	/// lbNoticeLabel and lbNoticeCountLabel fill it.
	/// </summary>
	public UISprite spNotice;
	public UILabel lbNoticeLabel;
	public UILabel lbNoticeCountLabel;
	/// <summary>
	/// Alert badge that only unitid 1007 can show, and only while unselected.
	/// </summary>
	public UISprite spNewAlert;
	
	private SpriteUnitCoreBuilding spriteUnitCoreBuilding;
	
	public override void Init(int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, int _patrol_x, int _patrol_y, int _placement_size, int _crystal, int _gas, int _antimatter, bool _destroyed, bool _under_construction)
	{
		// A repeat call with identical data is skipped, but a selected object is always
		// re-initialised so its visuals stay current.
		if (isSelected || unitno != _unitno || unitid != _unitid || unitcount != _unitcount || unitlevel != _unitlevel || specializationId != _specializationId || x != _x || y != _y || 
            patrol_x != _patrol_x || patrol_y != _patrol_y || placement_size != _placement_size || crystal != _crystal || gas != _gas || antimatter != _antimatter || destroyed != _destroyed || under_construction != _under_construction)
		{
            bool create = false;

            // Compared against the values kept from the previous call, so this runs before
            // base.Init receives the new ones. A new unit id or count, or no sprite yet, means a
            // fresh prefab.
            if (unitid != _unitid || unitcount != _unitcount || spriteUnitCoreBuilding == null)
            {
                create = true;
            }

			base.Init(_unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _patrol_x, _patrol_y, _placement_size, _crystal, _gas, _antimatter, _destroyed, _under_construction);

            if (create)
            {
                if (spriteUnitCoreBuilding != null)
                {
                    // The old sprite is removed first so only one child sprite exists.
                    GameObject.Destroy(spriteUnitCoreBuilding.gameObject);
                }

                // The prefab name carries the unit id, e.g. unitid 1005 loads
                // SpriteUnitCoreBuilding1005; the prefab needs a Scaler child for the next line.
                GameObject objSpriteUnit = ResourceManager.Instance.CreateObject("Units", "SpriteUnitCoreBuilding" + _unitid, gameObject, false);
                objSpriteUnit.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);
                spriteUnitCoreBuilding = objSpriteUnit.GetComponent<SpriteUnitCoreBuilding>();
                spriteUnitCoreBuilding.Init(_unitlevel, _destroyed, _under_construction);
            }
            else 
            {
                spriteUnitCoreBuilding.Init(_unitlevel, _destroyed, _under_construction);
            }

            SpriteUnit[] spriteUnit = GetComponentsInChildren<SpriteUnit>();
            // Reads the destroyed field after base.Init. Outside visit mode a destroyed building
            // shows every child SpriteUnit's bar at zero; otherwise the bars are hidden.
            if (destroyed && GameManager.Instance.isVisitMode == false)
            {
                for (int i = 0, max = spriteUnit.Length; i < max; i++)
                {
                    spriteUnit[i].ShowHp(true);
                    spriteUnit[i].SetHp(0f, true);
                }
            }
            else
            {
                for (int i = 0, max = spriteUnit.Length; i < max; i++)
                {
                    spriteUnit[i].ShowHp(false);
                }
            }
		}	
	}

	void Update()
	{
        UpdateDepth();
        UpdateStealthAlpha();
		// A positive repairTime marks a repair in progress, and hp is the elapsed fraction, e.g.
		// repairTime 10, repairTimeTotal 4 and Time.time 12 give 0.5.
		if (repairTime > 0f)
		{
			if (Time.time < repairTime + repairTimeTotal)
			{
				float hp = (Time.time - repairTime) / repairTimeTotal;
				if (hp > 1f)
					hp = 1f;
				spriteUnitCoreBuilding.SetHp(hp, true);
			}
			else
			{
				// Once the span has passed the repair ends: the timer clears, destroyed resets and
				// the sprite is re-initialised as intact.
				repairTime = 0f;
				destroyed = false;
				
				if (spriteUnitCoreBuilding != null)
				{
					spriteUnitCoreBuilding.Init(unitlevel, false, under_construction);
				}
			}
		}
	}
	
	public override void SetState(bool _isSelected, bool _isShowSize, bool _isValidPos, bool _isValidPosPatrol)
	{
		isSelected = _isSelected;
		isShowSize = _isShowSize;
		isValidPos = _isValidPos;
		isValidPosPatrol = _isValidPosPatrol;
		
		if (objArrow != null)
			objArrow.SetActive(isSelected);

		if (spSizeRange != null)
		{
			spSizeRange.gameObject.SetActive(_isShowSize);
			
			if (_isShowSize)
			{
				// A valid position that overlaps nothing gets attack_s7; anything else gets
				// attack2_s7.
				if (_isValidPos && isCollided == false)
				{
					spSizeRange.spriteName = "attack_s7";
				}
				else
				{
					spSizeRange.spriteName = "attack2_s7";
				}
			}
		}

		// Looked up once and cached; the scroll view is found under ScrollSpace on the
		// grandparent, so the object must sit two levels below that container.
		if (dragScrollView == null)
		{
			dragScrollView = GetComponent<UIDragScrollView>();
			dragScrollView.scrollView = transform.parent.parent.Find("ScrollSpace").GetComponent<UIScrollView>();
		}

		// Selected at a valid spot blinks, selected at an invalid spot shows alert, and unselected
		// returns to normal.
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

    public override void SetNotifyingStatus()
    {
        base.SetNotifyingStatus();

        // Objects not under control stop after the base update and leave the notice widgets as
        // they were.
        if (under_control == false)
            return;

        //해당 업무 중판단
		bool operating = false;
		// operating is true when the matching queue's use count is above zero; unit ids other than
		// 1005 to 1008 stay false, so they never show the notice.
		if (unitid == 1005)
		{
			operating = GenericSingleton<UserInfo>.Instance.research_queue_use > 0 ? true : false;
		}
		else if (unitid == 1006)
		{
			operating = GenericSingleton<UserInfo>.Instance.building_queue_use > 0 ? true : false;
		}
		else if (unitid == 1007)
		{
			operating = GenericSingleton<UserInfo>.Instance.produce_queue_use > 0 ? true : false;
		}
        else if (unitid == 1008)
        {
            operating = GenericSingleton<UserInfo>.Instance.mission_queue_use > 0 ? true : false;
        }

		SpriteUnit[] spriteUnit = GetComponentsInChildren<SpriteUnit>();
		for (int i = 0, max = spriteUnit.Length; i < max; i++)
		{
			//*************
			//이 아이콘은 UI역할을 하는것이므로
			//다른 연출들과는 독립적으로 출력
			//*************
			spriteUnit[i].SetOperating(operating);
		}

        // The notice and the alert are both hidden in visit mode and while under construction.
        if (!GameManager.Instance.isVisitMode)
        {
            if (under_construction == false)
            {
                if (isSelected)
                {
                    if (operating)
                    {
                        spNotice.gameObject.SetActive(true);

                        if (unitid == 1005)
                        {
                            lbNoticeLabel.text = "연구:";
                            // Shows use over max, e.g. 2 of 5 research slots in use reads 2/5.
                            lbNoticeCountLabel.text = GenericSingleton<UserInfo>.Instance.research_queue_use + "/" + GenericSingleton<UserInfo>.Instance.research_queue_max;

                        }
                        else if (unitid == 1006)
                        {
                            lbNoticeLabel.text = "건설:";
                            lbNoticeCountLabel.text = GenericSingleton<UserInfo>.Instance.building_queue_use + "/" + GenericSingleton<UserInfo>.Instance.building_queue_max;
                        }
                        else if (unitid == 1007)
                        {
                            lbNoticeLabel.text = "생산:";
                            lbNoticeCountLabel.text = GenericSingleton<UserInfo>.Instance.produce_queue_use + "/" + GenericSingleton<UserInfo>.Instance.produce_queue_max;
                        }
						else if (unitid == 1008)
                        {
                            lbNoticeLabel.text = "임무:";
                            lbNoticeCountLabel.text = GenericSingleton<UserInfo>.Instance.mission_queue_use + "/" + GenericSingleton<UserInfo>.Instance.mission_queue_max;
                        }
                    }
                    else
                    {
                        spNotice.gameObject.SetActive(false);
                    }

                    spNewAlert.gameObject.SetActive(false);
                }
                else
                {
                    spNotice.gameObject.SetActive(false);
                    if (unitid == 1007)
                    {
                        // Follows GameManager.IsNewShipAvailable each time the status is
                        // refreshed.
                        spNewAlert.gameObject.SetActive(GameManager.Instance.IsNewShipAvailable());  
                    }
                    else
                    {
                        spNewAlert.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                spNotice.gameObject.SetActive(false);
                spNewAlert.gameObject.SetActive(false);
            }
        }
        else
        {
            spNotice.gameObject.SetActive(false);
            spNewAlert.gameObject.SetActive(false);
        }
    }
}
