/*
 * Keeps a defense unit's sprite in step with the data passed to Init, and animates its repair.
 * Init does nothing when the object is not selected and every value matches what it already holds.
 * Otherwise the base class stores the values, and this override builds or reinitializes a
 * SpriteUnitController child. Update runs each frame to re-sort depth and refresh stealth alpha.
 * While a repair started by StartRepair is running, it also fills the HP bar.
 */
using UnityEngine;

public class DefenseSpaceObjectController : DefenseSpaceObject
{
	SpriteUnitController spriteUnitController = null;
	
	private float nextChangeAngleTime = 0f;
	private float idleTargetBarrelAngle = 0f;
	
	public override void Init(int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, int _patrol_x, int _patrol_y, int _placement_size, int _crystal, int _gas, int _antimatter, bool _destroyed, bool _under_construction)
	{
		// A selected object always falls through, so calling Init on it rebuilds its state even
		// when the data is identical.
		if (!isSelected && unitno == _unitno && unitid == _unitid && unitcount == _unitcount && unitlevel == _unitlevel && specializationId == _specializationId && x == _x && y == _y && patrol_x == _patrol_x && patrol_y == _patrol_y && placement_size == _placement_size && crystal == _crystal && gas == _gas && antimatter == _antimatter && destroyed == _destroyed && under_construction == _under_construction)
		{
			return;
		}
		
		bool needRecreateSpriteUnit = false;
		// A different unit id or count needs a fresh sprite prefab; a change of level, position or
		// state only reinitializes the existing sprite.
		if (unitid != _unitid || unitcount != _unitcount || spriteUnitController == null)
		{
			needRecreateSpriteUnit = true;
		}
		
		base.Init(_unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _patrol_x, _patrol_y, _placement_size, _crystal, _gas, _antimatter, _destroyed, _under_construction);
		
		if (needRecreateSpriteUnit)
		{
			if (spriteUnitController != null)
			{
				// The old sprite is destroyed first so that it does not remain alongside the new
				// one.
				Destroy(spriteUnitController.gameObject);
			}
			
			GameObject sprite = (GameObject)ResourceManager.Instance.CreateObject("Units", "SpriteUnitController", gameObject, false);
			sprite.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);
			spriteUnitController = sprite.GetComponent<SpriteUnitController>();
			spriteUnitController.Init(_unitlevel, destroyed, under_construction);
		}
		else
		{
			spriteUnitController.Init(_unitlevel, destroyed, under_construction);
		}
		
		// HP Show/Hide
		SpriteUnit[] scripts = GetComponentsInChildren<SpriteUnit>();
		// Destroyed units show an empty HP bar, except in visit mode, where HP bars stay hidden.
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

		// repairTime is 0 when no repair is running; StartRepair sets it to the current time.
		if (repairTime > 0f)
		{
			if (Time.time < repairTime + repairTimeTotal)
			{
				// With the 3-second total, 1.5 s after the start the bar shows 0.5.
				float percent = (Time.time - repairTime) / repairTimeTotal;
				if (percent > 1f)
				{
					percent = 1f;
				}
				spriteUnitController.SetHp(percent, true);
			}
			else
			{
				// Once the time is up, the unit counts as repaired and its sprite is reinitialized
				// as not destroyed.
				repairTime = 0f;
				destroyed = false;
				if (spriteUnitController != null)
				{
					spriteUnitController.Init(unitlevel, false, under_construction);
				}
			}
		}
	}
}
