/*
 * Launches hacking effects from the acting unit at each target. Prepare finds the firing object,
 * gives each target a firing sprite unit and plays the launch sounds. For each pair it reuses or
 * creates a SkillEffectHacking from the base skillEffects list, pointing it from the chosen fire
 * point at the target's first sprite unit for the action's start and end ticks. The tick hooks
 * only call the base.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillObjectHacking : SkillObject 
{
	/// <summary>
	/// This fire point index is used for every firing sprite unit. It has no initialiser, so it is
	/// 0 unless it is set from outside.
	/// </summary>
	public int firePointNumber;
	public bool fireUpDir = true;

	private PlaySpaceObject firingSpaceObject = null;
	private List<SpriteUnit> firingSpriteUnits;

	public SkillObjectHacking()
	{
	}

	public override void Prepare()
	{
		base.Prepare();
		
		// Resetting first means a failed lookup leaves this null instead of keeping the unit from
		// an earlier Prepare.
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
				// Adds random repeats of the original units until there is one per target; for
				// example, 3 units and 4 targets add one repeat. With no units nothing is padded
				// and the loop below does nothing.
				while(firingSpriteUnits.Count < action_target_unit_nos.Count)
				{
					firingSpriteUnits.Add(firingSpriteUnits[UnityEngine.Random.Range(0, firingSpriteUnitsCount)]);
				}
			}
			// These sounds only play once the firing object has been found.
			SoundManager.Instance.PlayEffectSound("위성 해킹 드론 - 발사음", 1f, 0f, 0f);
			if (false == GenericSingleton<PlayInfo>.Instance.is_tutorial_replay && action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
				SoundManager.Instance.PlayUISound ("08.지원함10_해킹시작");
			SkillEffectHacking skillEffectHacking = null;
			PlaySpaceObject targetPlaySpaceObject = null;
			for(int i=0, count = firingSpriteUnits.Count; i < count ; ++i) 
			{
				skillEffectHacking = null;
				// Effects are reused by position in skillEffects. Missing ones are created
				// inactive under TrailPanel and stored for reuse.
				if(i < skillEffects.Count)
				{
					skillEffectHacking = skillEffects[i].GetComponent<SkillEffectHacking>();
				}
				else
				{
					GameObject newObject = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectHacking", transform.parent.Find("TrailPanel").gameObject, false);
					skillEffectHacking = newObject.GetComponent<SkillEffectHacking>();
					skillEffects.Add(skillEffectHacking);
				}
				
				if(skillEffectHacking != null)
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
						// The effect aims at the target's first sprite unit. If there is none, the
						// effect is hidden; if the target itself is unresolved, the effect is left
						// untouched.
						SpriteUnit targetSpriteUnit = targetPlaySpaceObject.GetFirstSpriteUnit();
						if(targetSpriteUnit != null)
						{
							Transform firePoint = firingSpriteUnits[i].GetFirePoint(firePointNumber);
							skillEffectHacking.Init(firePoint, targetSpriteUnit, action_start_tick, action_end_tick);
						}
						else
						{
							skillEffectHacking.gameObject.SetActive(false);
						}
					}
				}
			}
		}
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
}
