/*
 * Launches EMP effects from the acting unit at each target. Prepare plays the launch sounds, finds
 * the firing object and gives each target a firing sprite unit. For each pair it reuses or creates
 * a SkillEffectEmp from the base skillEffects list and initialises it with a fire point, the
 * target's lockdown sprite unit and the tick window. StartTick plays the burst sound and a loop
 * that lasts as long as the action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillObjectEmp : SkillObject 
{
	/// <summary>
	/// This fire point index is passed to GetFirePoint for every firing unit.
	/// </summary>
	public int firePointNumber = 0;
	public bool fireUpDir = true;
	
	private PlaySpaceObject firingSpaceObject = null;
	private List<SpriteUnit> firingSpriteUnits;
	

	public SkillObjectEmp()
	{
	}

	public override void Prepare()
	{
		base.Prepare();
		// These sounds play before the firing object is looked up, so they play even when it is
		// not found.
		SoundManager.Instance.PlayEffectSound("EMP탄 발사음", 1f, 0f, 0f);
		if (false == GenericSingleton<PlayInfo>.Instance.is_tutorial_replay && action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
			SoundManager.Instance.PlayUISound ("07.순양함10_emp발사");
		
		firingSpaceObject = null;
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
				// Pads the list to one firing unit per target with random repeats of the original
				// units. For example, 1 unit and 3 targets makes that unit fire at all three.
				while(firingSpriteUnits.Count < action_target_unit_nos.Count)
				{
					firingSpriteUnits.Add(firingSpriteUnits[UnityEngine.Random.Range(0, firingSpriteUnitsCount)]);
				}
			}
			
			SkillEffectEmp skillEffectEmp = null;
			PlaySpaceObject targetPlaySpaceObject = null;
			
			for(int i=0, count = firingSpriteUnits.Count; i < count ; ++i) 
			{
				skillEffectEmp = null;
				// Effects already in skillEffects are reused by index. Only the missing ones are
				// created, inactive and under TrailPanel, and they are added to the list for later
				// reuse.
				if(i < skillEffects.Count)
				{
					skillEffectEmp = skillEffects[i].GetComponent<SkillEffectEmp>();
				}
				else
				{
					GameObject newObject = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectEmp", transform.parent.Find("TrailPanel").gameObject, false);
					skillEffectEmp = newObject.GetComponent<SkillEffectEmp>();
					skillEffects.Add(skillEffectEmp);
				}
				
				if(skillEffectEmp != null)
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
					
					if(targetPlaySpaceObject != null)
					{
						SpriteUnit targetSpriteUnit = targetPlaySpaceObject.GetLockdownTargetSpriteUnit();
						if(targetSpriteUnit != null)
						{
							Transform firePoint = firingSpriteUnits[i].GetFirePoint(firePointNumber);
							skillEffectEmp.Init(firePoint, targetSpriteUnit, action_start_tick, action_end_tick, fireUpDir);
						}
						else
						{
							// If the target has no lockdown sprite unit, the effect is hidden
							// instead of initialised. If the target itself is unresolved, the
							// effect is left as it was.
							skillEffectEmp.gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}

	public override void StartTick()
	{
		base.StartTick();
		SoundManager.Instance.PlayEffectSound("EMP탄 폭발음", 1f, 0f, 0f);
		// The loop lasts half a second per tick of the action; for example, ticks 100 to 130 give
		// 15 s at volume 0.5.
		SoundManager.Instance.PlayLoopEffectSound("EMP탄 지속음", 0.5f, (action_end_tick - action_start_tick) * 0.5f);
	}
		
	public override void EndTick()
	{
		base.EndTick();
	}

	public override void Cancel()
	{
		base.Cancel();
	}
}
