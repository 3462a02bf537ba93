/*
 * Runs a satellite whose barrel turns toward its current basic-weapon target while aiming and
 * wanders randomly when idle. aim_mode 1 tracks basicWeaponTarget, aim_mode 2 holds the sprite's
 * current angle, and 0 picks a new random heading every one to three seconds. Aiming lapses back
 * to 0 once aim_timer passes. DoDestroy kills child sprites and switches off every weapon
 * controller.
 */
using UnityEngine;

public class PlaySpaceObjectSatellite : PlaySpaceObject
{
	private SpriteUnitSatellite spriteUnitSatellite;
	PlaySpaceObject targetObject = null;
	
	/// <summary>
	/// Time after which idle mode may choose a new heading; aiming pushes it 0.1 seconds ahead, so
	/// idling waits.
	/// </summary>
	float nextChangeAngleTime = 0;
	/// <summary>
	/// Heading in radians that idle mode aims at; aiming copies the last aimed angle here so idle
	/// motion starts from it.
	/// </summary>
	float idleTargetBarrelAngle = 0;
	
	public override void Init(int _owner_type, int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, bool _isAttacker, int _crystal, int _gas, int _antimatter)
	{
		if (this.unitid != _unitid || this.unitcount != _unitcount || this.spriteUnitSatellite == null)
		{		
			
			if (this.spriteUnitSatellite != null) Object.Destroy(this.spriteUnitSatellite.gameObject);
			
			GameObject res = ResourceManager.Instance.CreateObject("Units","SpriteUnitSatellite"+_unitid,this.gameObject,false);
			res.transform.Find("Scaler").localScale = new Vector3(this.scale,this.scale,this.scale);
			this.spriteUnitSatellite = res.GetComponent<SpriteUnitSatellite>();
			this.spriteUnitSatellite.Init(_unitlevel, false, false);
		}
		else
		{
			this.spriteUnitSatellite.Init(_unitlevel, false, false);
		}
		
		base.Init(_owner_type, _unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _isAttacker, _crystal,  _gas,  _antimatter);
	}

	public override void UpdateCallback()
	{
		if (this.spriteUnitSatellite != null)
		{
			if (base.unit_hp > 0)
			{
				this.spriteUnitSatellite.SetHp(one_unit_hp/base.unit_hp, base.isFriend);
			}
			else
			{
				this.spriteUnitSatellite.SetHp(0, base.isFriend);

            }
			
			if (this.aim_mode > 0)
			{
				if (this.aim_mode == 1 && this.basicWeaponTarget != null)
				{
					Vector3 targetangle = this.basicWeaponTarget.transform.position - transform.position;
					// Atan2 gives the angle in radians between -π and π, measured from the x axis.
					float newTargetBarrelAngle = Mathf.Atan2(targetangle.y, targetangle.x);

					this.spriteUnitSatellite.SetAimAngle(newTargetBarrelAngle);					

					nextChangeAngleTime = Time.time + 0.1f;
					idleTargetBarrelAngle = newTargetBarrelAngle;
				}
				else if (this.aim_mode == 2)
				{
					nextChangeAngleTime = Time.time + 0.1f;
					idleTargetBarrelAngle = this.spriteUnitSatellite.GetAimAngle();
				}
			}
			else
			{
				if (nextChangeAngleTime < Time.time)
				{
					nextChangeAngleTime = Time.time + Random.Range(1f, 3f);
					// Turns by up to a quarter turn either way, then wraps into [-π, π]. Example:
					// 2.8 plus 1.0 gives 3.8, which becomes 3.8 − 2π ≈ −2.48.
					idleTargetBarrelAngle += Random.Range(-Mathf.PI/2, Mathf.PI/2);
					if(idleTargetBarrelAngle > Mathf.PI) idleTargetBarrelAngle -= 2 * Mathf.PI;
					if(idleTargetBarrelAngle < -Mathf.PI) idleTargetBarrelAngle += 2 * Mathf.PI;
				}
				
				this.spriteUnitSatellite.SetAimAngle(idleTargetBarrelAngle);
			}			

            // Runs after the aiming step, so the last aimed frame still tracks the target before
            // the barrel reverts to idle.
            if (this.aim_mode > 0 && this.aim_timer < Time.time)
			{
				this.aim_mode = 0;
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
		
		WeaponController[] weaponControllers = GetComponentsInChildren<WeaponController>();
		for (int i = 0, n = weaponControllers.Length; i<n; i++)
		{
			weaponControllers[i].SetActiveWeapon(false);
		}
		
        this.force_no_click = true;
        RefreshCollider();
	}
}
