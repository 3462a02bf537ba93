/*
 * Performs a standard repair in Prepare. It computes repair power with an owner-1 bonus and finds
 * the caster. It then spawns one repair effect per target it can find, each from a randomly chosen
 * sprite unit of the caster. The effects made by the latest qualifying Prepare are recorded in
 * skillEffectRepairs, which is protected so subclasses can reach them. The other phases only call
 * the base class.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillObjectRepair : SkillObject {
	PlaySpaceObject firingSpaceObject;

	/// <summary>
	/// Left unchanged when the skill id is missing from skillInfos.
	/// </summary>
	int repair_power;

	protected List<SkillEffectRepair> skillEffectRepairs = new List<SkillEffectRepair> ();

	#region SkillObject Functions
	public SkillObjectRepair():base() {
	}
	
	public override void Prepare() {
		base.Prepare();

		if (GameManager.Instance.skillInfos.ContainsKey (action_skillid)) {
			SkillInfo skillInfo = GameManager.Instance.skillInfos [action_skillid];
			// 보조함 특성에 의해서, 수리 능력만 어드밴티지가 붙는다.
			if (action_owner_type == 1) {
				// Owner type 1 adds a rounded PlayInfo bonus, for example 20 + round(2.4) = 22.
				repair_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10411_up);
			}
			else {
				repair_power = skillInfo.skill_power;
			}
		}

		firingSpaceObject = null;
		if (action_owner_type == 1) {
			if (playScript.attackerPlaySpaceObjects.ContainsKey (action_unit_no)) {
				firingSpaceObject = playScript.attackerPlaySpaceObjects [action_unit_no];
			}
		}
		else if (action_owner_type == 2) {
			if (playScript.defensePlaySpaceObjects.ContainsKey (action_unit_no)) {
				firingSpaceObject = playScript.defensePlaySpaceObjects [action_unit_no];
			}
		}
		else if (action_owner_type == 3) {
			if (playScript.neutralPlaySpaceObjects.ContainsKey (action_unit_no)) {
				firingSpaceObject = playScript.neutralPlaySpaceObjects [action_unit_no];
			}
		}
		if (firingSpaceObject != null && action_firecount > 0) {

			// Clear only drops references from the list; effects spawned by an earlier Prepare are
			// not destroyed here.
			skillEffectRepairs.Clear();

			// Played once before the loop, so it sounds even if no target is found.
			SoundManager.Instance.PlayEffectSound ("초계함 일반 수리음", 1.0f, 0.5f, 0.3f);

			for(int i=0,i_max=action_target_unit_nos.Count;i<i_max;i++) {
				
				PlaySpaceObject targetPso = null;
				if (action_target_owner_types [i] == 1) {
					if (playScript.attackerPlaySpaceObjects.ContainsKey (action_target_unit_nos [i])) {
						targetPso = playScript.attackerPlaySpaceObjects [action_target_unit_nos [i]];
					}
				}
				else if (action_target_owner_types [i] == 2) {
					if (playScript.defensePlaySpaceObjects.ContainsKey (action_target_unit_nos [i])) {
						targetPso = playScript.defensePlaySpaceObjects [action_target_unit_nos [i]];
					}
				}
				else if (action_target_owner_types [i] == 3) {
					if (playScript.neutralPlaySpaceObjects.ContainsKey (action_target_unit_nos [i])) {
						targetPso = playScript.neutralPlaySpaceObjects [action_target_unit_nos [i]];
					}
				}
				
				if (targetPso != null) {
					
					// A new random unit is picked per target, so several targets may be repaired
					// from the same unit.
					SpriteUnit firingSpriteUnit = firingSpaceObject.GetRandomSpriteUnit();
					
					GameObject obj = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectRepair", this.transform.parent.Find ("TrailPanel").gameObject, false);
					SkillEffectRepair skillEffectRepair = obj.GetComponent<SkillEffectRepair>();

					// Repair amount is power times fire count: 22 * 2 = 44.
					skillEffectRepair.Init(firingSpriteUnit,
					                       targetPso,
					                       action_owner_type,
					                       action_unit_no,
					                       action_target_owner_types[i],
					                       action_target_unit_nos[i],
					                    	action_start_tick,
					                       action_end_tick,
					                       repair_power * action_firecount);

					skillEffectRepairs.Add(skillEffectRepair);

				}
			}

		}

	}

	public override void StartTick() {
		base.StartTick();
	}
	
	public override void EndTick() {
		base.EndTick();
	}
	
	public override void Cancel() {
		base.Cancel();
	}
	#endregion

}
