/*
 * Drives a defense unit built around a SpriteUnitCore child, which also displays the player's
 * crystal, gas and antimatter totals. Init returns early on unchanged data for an unselected
 * object. Otherwise it stores the values through the base class, then creates the sprite once or
 * reinitializes it. SetState and SetNotifyingStatus override the base versions: the range sprites
 * and colour state are handled with fewer parts, and an extra notice shows the
 * planet_construct_use count while the object is selected. Update fills the HP bar during a repair
 * by the fraction of repairTimeTotal elapsed.
 */
using UnityEngine;

public class DefenseSpaceObjectCore : DefenseSpaceObject
{
	public UISprite spNotice = null;
	public UILabel lbNoticeLabel = null;
	public UILabel lbNoticeCountLabel = null;
	SpriteUnitCore spriteUnitCore = null;
	
	public override void Init(int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, int _patrol_x, int _patrol_y, int _placement_size, int _crystal, int _gas, int _antimatter, bool _destroyed, bool _under_construction)
	{
		if (!isSelected && unitno == _unitno && unitid == _unitid && unitcount == _unitcount && unitlevel == _unitlevel && specializationId == _specializationId && x == _x && y == _y && patrol_x == _patrol_x && patrol_y == _patrol_y && placement_size == _placement_size && crystal == _crystal && gas == _gas && antimatter == _antimatter && destroyed == _destroyed && under_construction == _under_construction)
		{
			return;
		}
		
		base.Init(_unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _patrol_x, _patrol_y, _placement_size, _crystal, _gas, _antimatter, _destroyed, _under_construction);
		
		// The sprite is created only once and is not rebuilt when the unit id or count changes.
		if (spriteUnitCore == null)
		{
			GameObject sprite = (GameObject)ResourceManager.Instance.CreateObject("Units", "SpriteUnitCore", gameObject, false);
			sprite.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);
			spriteUnitCore = sprite.GetComponent<SpriteUnitCore>();
			spriteUnitCore.Init(_unitlevel, destroyed, under_construction);
			// Resource amounts come from the player's UserInfo, not from the crystal, gas and
			// antimatter values passed to Init.
			spriteUnitCore.InitResource(GenericSingleton<UserInfo>.Instance.crystal, GenericSingleton<UserInfo>.Instance.crystal_max, GenericSingleton<UserInfo>.Instance.gas, GenericSingleton<UserInfo>.Instance.gas_max, GenericSingleton<UserInfo>.Instance.antimatter, GenericSingleton<UserInfo>.Instance.antimatter_max);
		}
		else
		{
			spriteUnitCore.Init(_unitlevel, destroyed, under_construction);
			spriteUnitCore.InitResource(GenericSingleton<UserInfo>.Instance.crystal, GenericSingleton<UserInfo>.Instance.crystal_max, GenericSingleton<UserInfo>.Instance.gas, GenericSingleton<UserInfo>.Instance.gas_max, GenericSingleton<UserInfo>.Instance.antimatter, GenericSingleton<UserInfo>.Instance.antimatter_max);
		}
		
		// HP Show/Hide
		SpriteUnit[] scripts = GetComponentsInChildren<SpriteUnit>();
		if (destroyed && !GameManager.Instance.isVisitMode)
		{
			for (int i = 0, cnt = scripts.Length; i < cnt; i++)
			{
				scripts[i].ShowHp(true, false);
				scripts[i].SetHp(0f, true);
			}
		}
		else
		{
			for (int i = 0, cnt = scripts.Length; i < cnt; i++)
			{
				scripts[i].ShowHp(false, false);
			}
		}
	}
	
	void Update()
	{
		UpdateDepth();
		
		UpdateStealthAlpha(false);
		
		if (repairTime > 0f)
		{
			if (Time.time < repairTime + repairTimeTotal)
			{
				// At 0.6 s of the 3 s total, the bar is set to 0.2.
				float percent = (Time.time - repairTime) / repairTimeTotal;
				if (percent > 1f)
				{
					percent = 1f;
				}
				spriteUnitCore.SetHp(percent, true);
			}
			else
			{
				repairTime = 0f;
				destroyed = false;
				if (spriteUnitCore != null)
				{
					spriteUnitCore.Init(unitlevel, false, under_construction);
				}
			}
		}
	}
	
	/// <summary>
	/// base.Init calls this, as do Focus and RefreshState, so it runs on every Init that does not
	/// return early. Unlike the base version, it ignores useController, leaves the attack range and
	/// the inner and outer circles alone, and does not set a drag target.
	/// </summary>
	public override void SetState (bool _isSelected, bool _isShowSize, bool _isValidPos, bool _isValidPosPatrol)
	{
		isSelected = _isSelected;
		isShowSize = _isShowSize;
		isValidPos = _isValidPos;
		isValidPosPatrol = _isValidPosPatrol;
		
		if (objArrow != null)
		{
			objArrow.SetActive(isSelected);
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
				// The size ring switches to the alert sprite when the spot is invalid or the
				// object overlaps another.
				if (_isValidPos && !isCollided)
				{
					spSizeRange.spriteName = "attack_s7";
				}
				else
				{
					spSizeRange.spriteName = "attack2_s7";
				}
			}
		}
		
		// The scroll view is looked up only on the first call and points at the parent's
		// ScrollSpace sibling, so drags on this object go to the space scroll view.
		if (dragScrollView == null)
		{
			dragScrollView = GetComponent<UIDragScrollView>();
			dragScrollView.scrollView = transform.parent.parent.Find("ScrollSpace").GetComponent<UIScrollView>();
		}
		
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
		
		// When the unit is out of control range, the base alert stands, and neither the operating
		// state nor the notice is touched.
		if (!under_control)
		{
			return;
		}
		
		// Any positive planet_construct_use count marks the sprites as operating.
		bool construct_use = GenericSingleton<UserInfo>.Instance.planet_construct_use > 0 ? true: false;
		
		SpriteUnit[] scripts_s = GetComponentsInChildren<SpriteUnit>();
		for (int i = 0, cnt = scripts_s.Length; i < cnt; i ++)
		{
			scripts_s[i].SetOperating(construct_use);
		}
		
		// The notice appears only outside visit mode, while the unit is selected and the count is
		// nonzero; every other case hides it.
		if (!GameManager.Instance.isVisitMode)
		{
			if (isSelected)
			{
				if(construct_use)
				{
					spNotice.gameObject.SetActive(true);
					lbNoticeLabel.text = "행성건설:";
					lbNoticeCountLabel.text = GenericSingleton<UserInfo>.Instance.planet_construct_use.ToString();
				}
				else
				{
					spNotice.gameObject.SetActive(false);
				}
			}
			else
			{
				spNotice.gameObject.SetActive(false);
			}
		}
		else
		{
			spNotice.gameObject.SetActive(false);
		}
	}
}
