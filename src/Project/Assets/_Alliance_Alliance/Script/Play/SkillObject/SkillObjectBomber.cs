/*
 * Drives the bomber skill as timed volleys of bullets. Prepare finds the firing object, gives each
 * target a firing sprite unit (padding with random repeats), resolves every target, works out the
 * damage per bullet and starts the volley clock. UpdateCallback then fires one volley per
 * qualifying frame until fireRepeatCount volleys have gone out. firingSpriteUnits and
 * targetPlaySpaceObjects are parallel lists that are read with the same index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillObjectBomber : SkillObject 
{
	/// <summary>
	/// This is the number of bullets each firing unit fires per volley, one from each fire point
	/// from 0 to firePointCount - 1. It also divides the damage.
	/// </summary>
	private int firePointCount = 2;
	private int fireRepeatCount = 3;
	/// <summary>
	/// This is the number of seconds between volleys, counted from the Time.time recorded in
	/// Prepare.
	/// </summary>
	private float fireRepeatPeriod = 0.2f;

	private PlaySpaceObject firingSpaceObject = null;
	private List<SpriteUnit> firingSpriteUnits;
	private List<PlaySpaceObject> targetPlaySpaceObjects;
	
	private bool fireRepeating = false;
	private int fireRepeatingCount = 0;
	private float fireRepeatingTimer = 0f;
	private float damage = 0;
	
	public SkillObjectBomber()
	{
	}

	public override void Prepare()
	{
		base.Prepare();

		if(action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
		{
			if(playScript.attackerPlaySpaceObjects.ContainsKey(action_unit_no))
			{
				firingSpaceObject = playScript.attackerPlaySpaceObjects[action_unit_no];
			}
		}
		else if(action_owner_type == (int)SkillInfo.Unit_onwer_types.ENEMY_UNIT)
		{
			if(playScript.defensePlaySpaceObjects.ContainsKey(action_unit_no))
			{
				firingSpaceObject = playScript.defensePlaySpaceObjects[action_unit_no];
			}
		}
		else if(action_owner_type == (int)SkillInfo.Unit_onwer_types.NEUTRAL_UNIT)
		{
			if(playScript.neutralPlaySpaceObjects.ContainsKey(action_unit_no))
			{
				firingSpaceObject = playScript.neutralPlaySpaceObjects[action_unit_no];
			}
		}
		
		if(firingSpaceObject != null)
		{
			firingSpriteUnits = firingSpaceObject.GetFiringSpriteUnits(action_target_unit_nos.Count);
			
			int firingSpriteUnitsCount = firingSpriteUnits.Count;
			if (firingSpriteUnitsCount > 0)
			{
				// Pads the list up to the target count with random picks from the original units
				// only. For example, 2 units and 5 targets add 3 picks of index 0 or 1, so one
				// unit may fire at several targets. With no units the list stays empty and no
				// volley fires.
				while(firingSpriteUnits.Count < action_target_unit_nos.Count)
				{
					firingSpriteUnits.Add(firingSpriteUnits[UnityEngine.Random.Range(0, firingSpriteUnitsCount)]);
				}
			}

			targetPlaySpaceObjects = new List<PlaySpaceObject>();
			PlaySpaceObject targetPlaySpaceObject = null;
			for(int i=0, count = firingSpriteUnits.Count; i < count ; ++i) 
			{
				targetPlaySpaceObject = null;
				if(action_target_owner_types[i] == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
				{
					if(playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
					{
						targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
					}
				}
				else if(action_target_owner_types[i] == (int)SkillInfo.Unit_onwer_types.ENEMY_UNIT)
				{
					if(playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
					{
						targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
					}
				}
				else if(action_target_owner_types[i] == (int)SkillInfo.Unit_onwer_types.NEUTRAL_UNIT)
				{
					if(playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
					{
						targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
					}
				}
				
				// A null target is still added so that index i keeps matching target i, and
				// UpdateCallback skips null entries.
				targetPlaySpaceObjects.Add(targetPlaySpaceObject);
			}	
			
			fireRepeating = true;
			fireRepeatingCount = 0;
			fireRepeatingTimer = Time.time;
			
			if(GameManager.Instance.skillInfos.ContainsKey(action_skillid))
			{
				SkillInfo skillInfo = GameManager.Instance.skillInfos[action_skillid];
				if(action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
				{
					// Spreads the skill power over every bullet a unit fires. For example,
					// skill_power 600 with a bonus that rounds to 0 gives 600 / 2 / 3 = 100 per
					// bullet, and six bullets per target add up to 600.
					damage = (float)(skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10311_up)) / (float)firePointCount / fireRepeatCount;
				}
				else
				{
					damage = (float)skillInfo.skill_power / (float)firePointCount / fireRepeatCount;
				}
			}
		}
		if (false == GenericSingleton<PlayInfo>.Instance.is_tutorial_replay && action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
			SoundManager.Instance.PlayUISound ("03.전략폭격기10_폭격탄발사");
	}

	public override void StartTick()
	{
		base.StartTick();
	}
		
	public override void EndTick()
	{
		base.EndTick();
	}

	public override void Cancel()
	{
		base.Cancel();
	}
	
	public override void UpdateCallback()
	{
		base.UpdateCallback();
		
		// Volley k fires on the first frame after fireRepeatingTimer + 0.2 * k, so volleys go out
		// at about 0, 0.2 and 0.4 s. At most one volley fires per frame, even if several are due.
		if(fireRepeating && fireRepeatingCount < fireRepeatCount && fireRepeatingTimer + fireRepeatPeriod * fireRepeatingCount < Time.time)
		{
			for(int i = 0, itemCount = firingSpriteUnits.Count; i < itemCount; ++i) 
			{
				if(firingSpriteUnits[i] != null && targetPlaySpaceObjects[i] != null)
				{
					for(int j = 0; j < firePointCount; ++j)
					{
						Transform firePoint = firingSpriteUnits[i].GetFirePoint(j);
						
						TargetPoint targetPoint = targetPlaySpaceObjects [i].GetWeaponTargetPoint();
						
						GameObject newObject = ResourceManager.Instance.CreateObject ("UnitsEffects", "CannonBulletBomberSpecial", transform.parent.Find("TrailPanel").gameObject, true);
						
						CannonBullet cannonBullet = newObject.GetComponent<CannonBullet>();
						// Each bullet starts at the world position of fire point j and carries the
						// damage per bullet toward the target's weapon target point.
						cannonBullet.Init(firePoint.position, targetPoint, damage, 0, 0);
					}
				}
			}
			fireRepeatingCount += 1;
			// After the last volley, fireRepeating switches off so later frames do nothing.
			if(fireRepeatingCount >= fireRepeatCount)
			{
				fireRepeating = false;
			}
		}
	}
}
