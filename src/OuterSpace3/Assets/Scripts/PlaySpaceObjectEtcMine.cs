/*
 * Handles a mine. Init builds or reuses its SpriteUnitEtcMine at the given level and position.
 * UpdateCallback shows its health and, once the sprite reports that it has gone off, destroys the
 * object. FireMines launches the mines at a target with this object's attack value and leaves the
 * object waiting for self-destruction.
 */
using UnityEngine;

public class PlaySpaceObjectEtcMine : PlaySpaceObject
{
	private SpriteUnitEtcMine spriteUnitEtcMine;
	
	public override void Init(int _owner_type, int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, bool _isAttacker, int _crystal, int _gas, int _antimatter)
	{
		if (this.unitid != _unitid || this.unitcount != _unitcount || this.spriteUnitEtcMine == null)
		{		
			if (this.spriteUnitEtcMine != null) Object.Destroy(this.spriteUnitEtcMine.gameObject);
			
			GameObject etcMineResource = ResourceManager.Instance.CreateObject("Units","SpriteUnitEtcMine",this.gameObject,false);
			etcMineResource.transform.Find("Scaler").localScale = new Vector3(this.scale,this.scale,this.scale);
			this.spriteUnitEtcMine = etcMineResource.GetComponent<SpriteUnitEtcMine>();
			this.spriteUnitEtcMine.Init(_unitlevel, _x, _y, false);
		}
		else
		{
			this.spriteUnitEtcMine.Init(_unitlevel, _x, _y, false);
		}
		
		base.Init(_owner_type, _unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _isAttacker, _crystal,  _gas,  _antimatter);
	}
	
	public override void UpdateCallback()
	{
		if (this.spriteUnitEtcMine != null)
		{
			if (base.unit_hp > 0)
			{
				this.spriteUnitEtcMine.SetHp(one_unit_hp/base.unit_hp, base.isFriend);
			}
			else
			{
				this.spriteUnitEtcMine.SetHp(0, base.isFriend);
			}
			
			// Checked on every update after the health bar, so a mine that has gone off is removed
			// through DoDestroy with the silent flag set.
			if (this.spriteUnitEtcMine.isMineBoomed)
			{
				DoDestroy (true);
			}
		}
	}

	public void FireMines(PlaySpaceObject _targetPlaySpaceObject)
	{
		if (this.spriteUnitEtcMine != null)
		{
			this.spriteUnitEtcMine.FireMines(_targetPlaySpaceObject, base.unit_attack);
			this.spriteUnitEtcMine.ShowHp(false, false);
			this.wait_for_self_destroy		= true;
			// Returns the mine from stealth to normal visibility as it fires.
			SetStealthAlphaState(StealthAlphaState.Normal,true,false);
		}
		// The sound plays even when no sprite exists.
		SoundManager.Instance.PlayEffectSound("기뢰 폭발_take", 1.0f, 0.5f, 0.3f);
	}
}
