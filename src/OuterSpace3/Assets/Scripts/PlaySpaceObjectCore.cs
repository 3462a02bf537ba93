/*
 * Drives a resource-holding core that can be robbed during play. Init derives a per-resource cap
 * from the shared PlayInfo totals, creates or reuses a SpriteUnitCore and gives it the current
 * amounts and caps, then runs base.Init and clears the unalived flag. UpdateCallback mirrors
 * health and current resources onto the sprite, and Steal forwards to it. Unalive plays the
 * destruction effects early, so a later DoDestroy skips the sound and the sprite deaths but still
 * hides health bars, zeroes the shown resources and disables clicking.
 */
using UnityEngine;

public class PlaySpaceObjectCore : PlaySpaceObject
{
	private SpriteUnitCore spriteUnitCore;
	/// <summary>
	/// Set by Unalive and cleared by Init; tells DoDestroy that the death effects have already run.
	/// </summary>
	private bool unalived;
	
	public override void Init(int _owner_type, int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, bool _isAttacker, int _crystal, int _gas, int _antimatter)
	{
		// Each cap stays 1 when the defender holds none of that resource, which also keeps the
		// divisions below away from zero.
		float steal_max_ratio = 0.05f;
		int max_crystal = 1;
		int max_gas = 1;
		int max_antimatter = 1;

		if (GenericSingleton<PlayInfo>.Instance.defender_crystal > 0)
		{
			if (GenericSingleton<PlayInfo>.Instance.attacker_crystalmax > 0)
			{
				// This core's share of 5% of the attacker's capacity, proportional to its slice of
				// the defender's total; the scaled capacity is truncated first. Example: capacity
				// 10000 gives 500, and 200 of the defender's 1000 crystal gives 500*200/1000 =
				// 100.
				max_crystal = (int)(GenericSingleton<PlayInfo>.Instance.attacker_crystalmax * steal_max_ratio) * _crystal / GenericSingleton<PlayInfo>.Instance.defender_crystal;
			}
			else
			{
				// Without an attacker capacity, the defender's own maximum is split by the same
				// share using integer division.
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
		if (GenericSingleton<PlayInfo>.Instance.defender_antimatter > 0)
		{
			if (GenericSingleton<PlayInfo>.Instance.attacker_antimattermax > 0)
			{
				max_antimatter = (int)(GenericSingleton<PlayInfo>.Instance.attacker_antimattermax * steal_max_ratio) * _antimatter / GenericSingleton<PlayInfo>.Instance.defender_antimatter;
			}
			else
			{
				max_antimatter = GenericSingleton<PlayInfo>.Instance.defender_antimattermax * _antimatter / GenericSingleton<PlayInfo>.Instance.defender_antimatter;
			}
		}

		// Unlike the other play-space objects, this sprite is created once and is not rebuilt when
		// the unit id or count changes.
		if (this.spriteUnitCore == null)		
		{
			GameObject res = ResourceManager.Instance.CreateObject("Units","SpriteUnitCore",this.gameObject,false);		
			res.transform.Find("Scaler").localScale = new Vector3(this.scale,this.scale,this.scale);
			this.spriteUnitCore = res.GetComponent<SpriteUnitCore>();
			this.spriteUnitCore.Init(_unitlevel, false, false);
			this.spriteUnitCore.InitResource(_crystal, max_crystal, _gas, max_gas, _antimatter, max_antimatter);
		}
		else
		{
			this.spriteUnitCore.Init(_unitlevel, false, false);
			this.spriteUnitCore.InitResource(_crystal, max_crystal, _gas, max_gas, _antimatter, max_antimatter);
		}
		
		base.Init(_owner_type, _unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _isAttacker, _crystal,  _gas,  _antimatter);
		
		this.unalived = false;
	}
	
	public override void UpdateCallback()
	{
		if (this.spriteUnitCore != null)
		{
			if (base.unit_hp > 0)
			{
				this.spriteUnitCore.SetHp(one_unit_hp/base.unit_hp, base.isFriend);
            }
			else
			{
				this.spriteUnitCore.SetHp(0, base.isFriend);
			}
			this.spriteUnitCore.UpdateResources(current_crystal,current_gas,current_antimatter);
		}
	}

	public override void Unalive()
	{
		this.unalived = true;
		this.spriteUnitCore.ShowHp(false, true);
		this.spriteUnitCore.SetLight(false);
		
		SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
		for(int i = 0, n=spriteUnits.Length; i<n; i++)
		{
			spriteUnits[i].Die(false);
		}
		
		SoundManager.Instance.PlayEffectSound("대형 폭발음_take", 1.0f, 0.5f, 0.3f);
		
		WeaponController[] weaponControllers = GetComponentsInChildren<WeaponController>();
		for (int i = 0, n = weaponControllers.Length; i<n; i++)
		{
			weaponControllers[i].SetActiveWeapon(false);
		}
	}
	
	public override void DoDestroy(bool _silent)
	{
		if(this.unalived == false && !_silent) {
			SoundManager.Instance.PlayEffectSound("대형 폭발음_take", 1.0f, 0.5f, 0.3f);
		}
		SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
		for(int i = 0, n=spriteUnits.Length; i<n; i++)
		{
			if(this.unalived == false)
				spriteUnits[i].Die(_silent);
			spriteUnits[i].ShowHp(false, false);
		}
		this.spriteUnitCore.UpdateResources(0,0,0);
		this.force_no_click = true;
		RefreshCollider();
	}
	
	public override void Steal(float _steal)
	{
		if (this.spriteUnitCore != null)
		{
			this.spriteUnitCore.Stolen(_steal);
		}
	}
}
