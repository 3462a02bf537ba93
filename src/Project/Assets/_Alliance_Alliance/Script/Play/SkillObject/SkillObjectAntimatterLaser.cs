/*
 * Runs the antimatter laser skill for one acting unit. Prepare finds the firing object by owner
 * type and unit number, works out the damage, and creates one LaserBeamAntimatter for each firing
 * sprite unit, storing them in laserBeamAntimatters. StartTick hands the targets out to those
 * beams in order, so it only has beams to fire if Prepare found the firing object first. Cancel
 * stops, hides and destroys every beam it still holds, then empties the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillObjectAntimatterLaser : SkillObject 
{
	private PlaySpaceObject firingSpaceObject = null;
	private float damage = 0;
	/// <summary>
	/// Holds the beams in firing-unit order, and StartTick pairs them with targets by that order.
	/// </summary>
	private List<LaserBeamAntimatter> laserBeamAntimatters = new List<LaserBeamAntimatter>();

	public SkillObjectAntimatterLaser()
	{
	}

	public override void Prepare()
	{
		base.Prepare();
		
		// The owner type picks the dictionary: our units are in attackerPlaySpaceObjects, enemy
		// units in defensePlaySpaceObjects and neutral units in neutralPlaySpaceObjects. If the
		// unit number is not found, nothing is assigned.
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
			if(GameManager.Instance.skillInfos.ContainsKey(action_skillid))
			{
				SkillInfo skillInfo = GameManager.Instance.skillInfos[action_skillid];
				// Only our units add the rounded adjutant bonus; for example, skill_power 300 with
				// a bonus of 24.6 gives 325. If the skill id is missing, damage keeps its old
				// value, which is 0 on a fresh object.
				if(action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
				{
					damage = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10931_up);
				}
				else
				{
					damage = skillInfo.skill_power;
				}
			}
			
			List<SpriteUnit> firingSpriteUnits = firingSpaceObject.GetFiringSpriteUnits(0);
			
			// Clearing the list stops a repeated Prepare from keeping beams left over from an
			// earlier call.
			laserBeamAntimatters.Clear();
			LaserBeamAntimatter laserBeamAntimatter = null;
			Transform firePoint = null;
			GameObject newObject = null;
			for(int i = 0, count = firingSpriteUnits.Count; i < count; ++i)
			{
				firePoint = firingSpriteUnits[i].GetFirePoint(0);
				
				newObject = ResourceManager.Instance.CreateObject("UnitsEffects", "LaserBeamAntimatter", transform.parent.Find("TrailPanel").gameObject, false);
				
				laserBeamAntimatter = newObject.GetComponent<LaserBeamAntimatter>();
				// Each beam gets its sprite unit, that unit's fire point 0, the damage and the
				// action's end tick.
				laserBeamAntimatter.Init(firingSpriteUnits[i], firePoint, damage, action_end_tick);
				laserBeamAntimatters.Add(laserBeamAntimatter);
			}
			SoundManager.Instance.PlayEffectSound("반물질 입자포 - 에너지 집중", 1f, 0f, 0f);
			// The voice line is skipped during tutorial replays and for owners other than our
			// units, while the effect sound above plays for every owner.
			if (false == GenericSingleton<PlayInfo>.Instance.is_tutorial_replay && action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
				SoundManager.Instance.PlayUISound ("09.전함11_입자포_발사");
		}
	}

	public override void StartTick()
	{
		base.StartTick();
		if(firingSpaceObject != null && 0 < action_target_unit_nos.Count)
		{
			SoundManager.Instance.PlayEffectSound("반물질 입자포 - 발사음_2take3", 1f, 0f, 0f);
			
			SpriteUnit firingSpriteUnit = null;
			PlaySpaceObject targetPlaySpaceObject = null;
			// j indexes the target lists and only advances when a beam takes its turn, so skipped
			// beams do not use up targets.
			int j = 0;
			for(int i = 0, count = laserBeamAntimatters.Count; i < count; ++i)
			{
				firingSpriteUnit = null;
				if(laserBeamAntimatters[i] != null)
				{
					firingSpriteUnit = laserBeamAntimatters[i].GetFiringSpriteUnit();
				}
				
				// Beams whose sprite unit is missing or lockdowned are skipped. For example, with
				// three beams, the second one lockdowned and two targets, beam 0 gets target 0 and
				// beam 2 gets target 1.
				if(firingSpriteUnit != null && false == firingSpriteUnit.GetLockdowned())
				{
					targetPlaySpaceObject = null;
					if(action_target_owner_types[j] == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
					{
						if(playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[j]))
						{
							targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[j]];
						}
					}
					else if(action_target_owner_types[j] == (int)SkillInfo.Unit_onwer_types.ENEMY_UNIT)
					{
						if(playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[j]))
						{
							targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[j]];
						}
					}
					else if(action_target_owner_types[j] == (int)SkillInfo.Unit_onwer_types.NEUTRAL_UNIT)
					{
						if(playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[j]))
						{
							targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[j]];
						}
					}
					
					// If the target cannot be resolved, this beam does not fire but still uses up
					// target j.
					if(targetPlaySpaceObject != null)
					{
						TargetPoint targetPoint = targetPlaySpaceObject.GetWeaponTargetPoint();
						laserBeamAntimatters[i].Fire(targetPoint);
					}
					
					j += 1;
					// The loop stops once every target has been handed out, and any remaining
					// beams stay unfired.
					if(j >= action_target_unit_nos.Count) break;
				}
			}
		}
	}
		
	public override void EndTick()
	{
		base.EndTick();
	}

	public override void Cancel()
	{
		base.Cancel();
		
		for(int i = 0, count = laserBeamAntimatters.Count; i < count; ++i)
		{
			// Each beam is cancelled and hidden before Destroy, so it disappears at once even
			// though Destroy only completes at the end of the frame.
			if(laserBeamAntimatters[i] != null && laserBeamAntimatters[i].gameObject != null)
			{
				laserBeamAntimatters[i].Cancel();
				laserBeamAntimatters[i].gameObject.SetActive(false);
				UnityEngine.Object.Destroy(laserBeamAntimatters[i].gameObject);
			}
		}
		laserBeamAntimatters.Clear();
	}
}
