/*
 * Runs a nuclear missile in three stages. Prepare finds the firing object, takes fire point 0 of
 * its first sprite unit, and creates one MissileNuclear aimed at the first target that resolves,
 * using the firing object's unit_attack. EffectTick steers the aim until ten ticks after the start
 * and fires the missile on that tick. EndTick collects a weapon target point for every resolvable
 * target and detonates the missile over them. Cancel stops and destroys the missile and clears the
 * reference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillObjectNuclear : SkillObject 
{
	private PlaySpaceObject firingSpaceObject = null;
	/// <summary>
	/// This is set in Prepare only when a target resolves. EffectTick and EndTick do nothing while
	/// it is null.
	/// </summary>
	private MissileNuclear missileNuclear;

	public SkillObjectNuclear()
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
			SpriteUnit firingSpriteUnit = firingSpaceObject.GetFirstSpriteUnit();
			if(firingSpriteUnit != null)
			{
				Transform firePoint = firingSpriteUnit.GetFirePoint(0);
				
				PlaySpaceObject targetPlaySpaceObject = null;
				
				// The loop stops at the first target that resolves, so only one missile is created
				// no matter how many targets are listed.
				for(int i=0, count = action_target_unit_nos.Count; i < count ; ++i) 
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
						GameObject newObject = ResourceManager.Instance.CreateObject("UnitsEffects", "MissileNuclear", transform.parent.Find("TrailPanel").gameObject, false);

						missileNuclear = newObject.GetComponent<MissileNuclear>();
						missileNuclear.Init(firePoint, targetPlaySpaceObject.transform, firingSpaceObject.unit_attack);
						break;
					}
				}
			}
		}
	}

	public override void StartTick()
	{
		base.StartTick();
		
	}
	
	public override void EffectTick()
	{
		// This runs only up to tick start + 10. Before that tick the aim position is updated on
		// each call, and exactly on start + 10 the missile fires; for example, start 200 fires at
		// 210. Later ticks do nothing here.
		if(GenericSingleton<PlayInfo>.Instance.server_timeid <= action_start_tick + 10 && firingSpaceObject != null && missileNuclear != null)
		{
			Vector3 aim_pos_local = new Vector3(action_aim_posx, action_aim_posy, 0);
			// The aim position comes in the parent's local space and is converted to world space
			// with the parent's matrix. MultiplyPoint3x4 ignores the projective row.
			Vector3 aim_pos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(aim_pos_local);
			if(GenericSingleton<PlayInfo>.Instance.server_timeid == action_start_tick + 10)
			{
				missileNuclear.Fire(aim_pos);
				// The warning sound plays for every owner, but the voice line only plays outside
				// tutorial replays.
				SoundManager.Instance.PlayEffectSound("경고음", 1f, 0f, 0f);
				if (false == GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
					SoundManager.Instance.PlayUISound ("공용멘트15_핵공격이감지되었습니다");
			}
			else
			{
				missileNuclear.SetAimPos(aim_pos);
			}
		}
	}
		
	public override void EndTick()
	{
		base.EndTick();
		
		if(firingSpaceObject != null && missileNuclear != null)
		{
			PlaySpaceObject targetPlaySpaceObject = null;
			List<TargetPoint> targetPoints = new List<TargetPoint>();
			// Unlike Prepare, this collects every resolvable target so the blast covers all of
			// them, and unresolved targets are left out.
			for(int i=0, count = action_target_unit_nos.Count; i < count ; ++i) 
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
					TargetPoint targetPoint = targetPlaySpaceObject.GetWeaponTargetPoint();
					targetPoints.Add(targetPoint);
				}
			}
			missileNuclear.Boom(targetPoints);
		}
	}

	public override void Cancel()
	{
		base.Cancel();
		
		if(missileNuclear != null)
		{
			if(missileNuclear.gameObject != null)
			{
				// The missile is cancelled and hidden before Destroy, so it disappears at once
				// even though Destroy only completes at the end of the frame.
				missileNuclear.Cancel();
				missileNuclear.gameObject.SetActive(false);
				UnityEngine.Object.Destroy(missileNuclear.gameObject);
			}
			// Clearing the reference makes later EffectTick and EndTick calls skip the missile.
			missileNuclear = null;
		}
	}
}
