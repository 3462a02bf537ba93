/*
 * Performs an emergency repair entirely in Prepare. It computes a per-shot repair power from skill
 * info and finds the caster. It then pairs each target with one of the caster's sprite units and
 * spawns one repair effect per target it can find. Each effect receives both units' identities,
 * the tick window and the total repair amount. Sounds play at the end. The other phases only call
 * the base class.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillObjectRepairEmergency : SkillObject {
	PlaySpaceObject firingSpaceObject;
	
	/// <summary>
	/// Keeps its previous value when action_skillid is not in skillInfos.
	/// </summary>
	int repair_power;

	#region SkillObject Functions
	public SkillObjectRepairEmergency():base() {
	}
	
	public override void Prepare() {
		base.Prepare();

		if (GameManager.Instance.skillInfos.ContainsKey (action_skillid)) {
			SkillInfo skillInfo = GameManager.Instance.skillInfos [action_skillid];
			// 보조함 특성에 의해서, 수리 능력만 어드밴티지가 붙는다.
			if (action_owner_type == 1) {
				// For owner type 1 a PlayInfo bonus is rounded and added; skill_power 30 with
				// bonus 4.6 gives 35.
				repair_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10421_up);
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
		// No effect is spawned when the caster is missing or action_firecount is 0 or less.
		if (firingSpaceObject != null && action_firecount > 0) {
			
			// 발사중인 놈을 우선적으로 뽑도록 하자
			List<SpriteUnit> firingSpriteUnits = firingSpaceObject.GetFiringSpriteUnits(action_target_unit_nos.Count);
			
			// count holds the number of units returned before padding, so random picks below come
			// only from those.
			int count = firingSpriteUnits.Count;
			if (count > 0) {
				// Padding makes every target index have a sprite unit: 2 units and 5 targets gives
				// 3 random repeats. Integer Random.Range excludes count. With zero units returned,
				// no effect is made.
				while(firingSpriteUnits.Count < action_target_unit_nos.Count) {
					firingSpriteUnits.Add(firingSpriteUnits[Random.Range(0,count)]);
				}
				// 후보 리스트
				PlaySpaceObject targetPso = null;
				for(int i=0,i_max=action_target_unit_nos.Count;i<i_max;i++) {
					
					targetPso = null;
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
						
						GameObject obj = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectRepairEmergency", this.transform.parent.Find ("TrailPanel").gameObject, false);
						SkillEffectRepairEmergency skillEffectRepairEmergency = obj.GetComponent<SkillEffectRepairEmergency>();
						
						skillEffectRepairEmergency.Init(firingSpriteUnits[i],
						                                targetPso,
						                                action_owner_type,
						                                action_unit_no,
						                                action_target_owner_types[i],
						                                action_target_unit_nos[i],
						                                action_start_tick,
						                                action_end_tick,
						                                repair_power * action_firecount);
						
					}
				}
			}

		}

		// The voice line is for owner type 1 outside tutorial replays. The two effect sounds below
		// play in every case, even when no effect was spawned.
		if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay == false && action_owner_type == 1) {
			SoundManager.Instance.PlayUISound("04.초계함10_수리시작");
		}
		SoundManager.Instance.PlayEffectSound ("긴급수리_발사음take3", 1.0f, 0.0f, 0.0f);

		SoundManager.Instance.PlayEffectSound ("초계함 일반 수리음", 1.0f, 0.5f, 0.3f);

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
