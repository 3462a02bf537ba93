/*
 * Wraps a SpriteUnitController visual inside a play-space object. Init builds or reuses the sprite
 * child before handing the parameters to the base class. UpdateCallback pushes the health ratio to
 * it on each update. DoDestroy plays the death effects on every child sprite unit and makes the
 * object unclickable.
 */
using UnityEngine;

public class PlaySpaceObjectController : PlaySpaceObject
{
	private SpriteUnitController spriteUnitController;
	
	public override void Init(int _owner_type, int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, bool _isAttacker, int _crystal, int _gas, int _antimatter)
	{
		// The sprite is rebuilt when the unit id or count differs from the values stored by the
		// previous base.Init, or when none exists yet; otherwise it is reinitialised in place for
		// the new level.
		if (this.unitid != _unitid || this.unitcount != _unitcount || this.spriteUnitController == null)
		{		
			if (this.spriteUnitController != null) Object.Destroy(this.spriteUnitController.gameObject);
			
			GameObject controllerResource = ResourceManager.Instance.CreateObject("Units","SpriteUnitController",this.gameObject,false);		
			controllerResource.transform.Find("Scaler").localScale = new Vector3(this.scale,this.scale,this.scale);
			this.spriteUnitController = controllerResource.GetComponent<SpriteUnitController>();
			this.spriteUnitController.Init(_unitlevel, false, false);
		}
		else
		{
			this.spriteUnitController.Init(_unitlevel, false, false);
		}
		
		base.Init(_owner_type, _unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _isAttacker, _crystal,  _gas,  _antimatter);
	}
	
	public override void UpdateCallback()
	{
		if (this.spriteUnitController != null)
		{
			// Guards the division against a zero unit_hp; a dead object shows an empty bar.
			if (base.unit_hp > 0)
			{
				this.spriteUnitController.SetHp(one_unit_hp/base.unit_hp, base.isFriend);
			}
			else
			{
				this.spriteUnitController.SetHp(0, base.isFriend);
			}
		}
	}
	
	public override void DoDestroy(bool _silent)
	{
		if(!_silent) {
			SoundManager.Instance.PlayEffectSound("대형 폭발음_take", 1.0f, 0.5f, 0.3f);
		}
		SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
		for(int i = 0, n=spriteUnits.Length; i<n; i++)
		{
			spriteUnits[i].Die(_silent);
			spriteUnits[i].ShowHp(false, false);
		}
		
		this.force_no_click = true;
		RefreshCollider();
	}
}
