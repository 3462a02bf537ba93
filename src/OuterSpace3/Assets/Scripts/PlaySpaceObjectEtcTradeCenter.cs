/*
 * Drives a trade center that holds one stealable resource. Init derives caps for crystal and gas
 * from the shared PlayInfo totals, builds or reuses a per-type sprite, and gives it either the
 * crystal or the gas amount, depending on the sprite's resourceType. UpdateCallback mirrors health
 * and resources, and Steal forwards to the sprite. Unalive shows a half-destroyed state first, and
 * DoDestroy then finishes without a second explosion.
 */
using UnityEngine;

public class PlaySpaceObjectEtcTradeCenter : PlaySpaceObject
{
	private SpriteUnitEtcTradeCenter spriteUnitEtcTradeCenter;
	/// <summary>
	/// Set by Unalive and cleared at the end of Init; makes DoDestroy skip the sound and kill child
	/// sprites silently.
	/// </summary>
	private bool unalived;
	
	public override void Init(int _owner_type, int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, bool _isAttacker, int _crystal, int _gas, int _antimatter)
	{
		float steal_max_ratio = 0.05f;
		int max_crystal = 1;
		int max_gas = 1;
		// A cap stays 1 when the defender holds none of that resource, which keeps the divisor
		// nonzero; antimatter gets no cap here.
		if (GenericSingleton<PlayInfo>.Instance.defender_crystal > 0)
		{
			if (GenericSingleton<PlayInfo>.Instance.attacker_crystalmax > 0)
			{
				// Five percent of the attacker's capacity, truncated, then scaled by this center's
				// share of the defender's total. Example: capacity 4000 gives 200, and 50 of the
				// defender's 500 crystal gives 200*50/500 = 20.
				max_crystal = (int)(GenericSingleton<PlayInfo>.Instance.attacker_crystalmax * steal_max_ratio) * _crystal / GenericSingleton<PlayInfo>.Instance.defender_crystal;
			}
			else
			{
				max_crystal = GenericSingleton<PlayInfo>.Instance.defender_crystalmax * _crystal / GenericSingleton<PlayInfo>.Instance.defender_crystal;
			}
		}
		if (GenericSingleton<PlayInfo>.Instance.defender_gas > 0)
		{
			if (GenericSingleton<PlayInfo>.Instance.attacker_gasmax > 0)
			{
				max_gas = (int)(GenericSingleton<PlayInfo>.Instance.attacker_gasmax * steal_max_ratio) * _gas / GenericSingleton<PlayInfo>.Instance.defender_gas;
			}
			else
			{
				max_gas = GenericSingleton<PlayInfo>.Instance.defender_gasmax * _gas / GenericSingleton<PlayInfo>.Instance.defender_gas;
			}
		}

		// Rebuilt when the unit id or count has changed since the last base.Init, or when no
		// sprite exists; the old sprite object is destroyed first.
		if (this.unitid != _unitid || this.unitcount != _unitcount || this.spriteUnitEtcTradeCenter == null)
		{		
			if (this.spriteUnitEtcTradeCenter != null) Object.Destroy(this.spriteUnitEtcTradeCenter.gameObject);
			
			GameObject tradeCenterResource = ResourceManager.Instance.CreateObject("Units","SpriteUnitEtcTradeCenter"+_unitid,this.gameObject,false);		
			tradeCenterResource.transform.Find("Scaler").localScale = new Vector3(this.scale,this.scale,this.scale);
			this.spriteUnitEtcTradeCenter = tradeCenterResource.GetComponent<SpriteUnitEtcTradeCenter>();
			this.spriteUnitEtcTradeCenter.Init(_unitlevel, false, false);
			// Any resourceType other than "crystal" is treated as gas.
			if(this.spriteUnitEtcTradeCenter.resourceType == "crystal") {
				this.spriteUnitEtcTradeCenter.InitResource(_crystal, max_crystal);
			} else {
				this.spriteUnitEtcTradeCenter.InitResource(_gas, max_gas);
			}
		}
		else
		{
			this.spriteUnitEtcTradeCenter.Init(_unitlevel, false, false);
			if(this.spriteUnitEtcTradeCenter.resourceType == "crystal") {
				this.spriteUnitEtcTradeCenter.InitResource(_crystal, max_crystal);
			} else {
				this.spriteUnitEtcTradeCenter.InitResource(_gas, max_gas);
			}
		}
		
		base.Init(_owner_type, _unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _isAttacker, _crystal,  _gas,  _antimatter);
		
		this.unalived = false;
	}
	
	public override void UpdateCallback()
	{
		if (this.spriteUnitEtcTradeCenter != null)
		{
			if (base.unit_hp > 0)
			{
				this.spriteUnitEtcTradeCenter.SetHp(one_unit_hp/base.unit_hp, base.isFriend);
			}
			else
			{
				this.spriteUnitEtcTradeCenter.SetHp(0, base.isFriend);
			}
			this.spriteUnitEtcTradeCenter.UpdateResources(current_crystal,current_gas,current_antimatter);
		}
	}
	
	public override void Unalive()
	{
		this.unalived = true;
		this.spriteUnitEtcTradeCenter.ShowHp(false, true);
		this.spriteUnitEtcTradeCenter.SetLight(false);
		// Shows the half-destroyed state; the final death comes later in DoDestroy, which then
		// runs silently.
		this.spriteUnitEtcTradeCenter.SetHalfDie();
		SoundManager.Instance.PlayEffectSound("대형 폭발음_take", 1.0f, 0.5f, 0.3f);
	}
	
	public override void DoDestroy(bool _silent)
	{
		if(this.unalived == false && !_silent) {
			SoundManager.Instance.PlayEffectSound("대형 폭발음_take", 1.0f, 0.5f, 0.3f);
		}
		SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
		for(int i = 0, n=spriteUnits.Length; i<n; i++)
		{
			// After Unalive the sprites die silently even when _silent is false, since the
			// explosion sound already played.
			if(this.unalived == false)
				spriteUnits[i].Die(_silent);
			else
				spriteUnits[i].Die(true);
			spriteUnits[i].ShowHp(false, false);
		}
		// Clears the shown resources so a destroyed center displays nothing left to steal.
		this.spriteUnitEtcTradeCenter.UpdateResources(0,0,0);
		this.force_no_click = true;
		RefreshCollider();
	}
	
	public override void Steal(float _steal)
	{
		if (this.spriteUnitEtcTradeCenter != null)
		{
			this.spriteUnitEtcTradeCenter.Stolen(_steal);
		}
	}
}
