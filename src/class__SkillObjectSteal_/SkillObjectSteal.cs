/*
 * Temporarily raises the steal value of every WeaponController under the caster. StartTick finds
 * the caster, computes the steal amount and applies it together with the dummy steal flag. It then
 * records an end time in Time.time seconds. UpdateCallback polls that time and, once it has
 * passed, sets the controllers back to 0 and turns dummy steal off. cannon_power_up links the two
 * phases.
 */
using UnityEngine;

public class SkillObjectSteal : SkillObject {
	
	bool cannon_power_up;
	float power_up_endtime;
	PlaySpaceObject firingSpaceObject;

	#region SkillObject Functions
	public SkillObjectSteal():base() {
	}
	
	public override void Prepare() {
		base.Prepare();

		// 없음
		
	}

	public override void StartTick() {
		base.StartTick();
		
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
		if (firingSpaceObject != null) {
			
			cannon_power_up = true;
			// Remaining ticks are scaled by 0.5 and added to Time.time: end tick 120 with server
			// tick 100 gives 10 more.
			power_up_endtime = Time.time + ((action_end_tick - GenericSingleton<PlayInfo>.Instance.server_timeid) * 0.5f);

			// Stays 0 when the skill id is unknown; the controllers then get 0 but dummy steal is
			// still switched on.
			int steal = 0;
			if (GameManager.Instance.skillInfos.ContainsKey (action_skillid)) {
				SkillInfo skillInfo = GameManager.Instance.skillInfos [action_skillid];
				if (action_owner_type == 1) {
					steal = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10531_up);
				}
				else {
					steal = skillInfo.skill_power;
				}
			}

			// Applies to every WeaponController found under the caster, not just one weapon.
			WeaponController[] weaponControllers = firingSpaceObject.GetComponentsInChildren<WeaponController>();
			for(int i=0,i_max=weaponControllers.Length;i<i_max;i++) {
				weaponControllers[i].SetTempStealUp(steal);
				weaponControllers[i].SetDummySteal(true);
			}

			SoundManager.Instance.PlayEffectSound("약탈드론가속기",1.0f,0.0f,0.0f);

			if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay == false && action_owner_type == 1) {
				SoundManager.Instance.PlayUISound("05.강습함11_약탈시작_1");
			}

		}
				
	}
	
	public override void EndTick() {
		base.EndTick();
		
	}
	
	public override void Cancel() {
		base.Cancel();
	}
	
	public override void UpdateCallback() {
		base.UpdateCallback();
		if (cannon_power_up) {
			// Strict comparison, so the restore happens on the first update after the end time;
			// the flag is cleared first so it runs once.
			if (power_up_endtime < Time.time) {
				cannon_power_up = false;

				// 일정 시간이 지나면 원래로 돌아오게한다.
				if (firingSpaceObject != null) {
					// Controllers are looked up again here rather than cached from StartTick.
					WeaponController[] weaponControllers = firingSpaceObject.GetComponentsInChildren<WeaponController>();
					for(int i=0,i_max=weaponControllers.Length;i<i_max;i++) {
						weaponControllers[i].SetTempStealUp(0);
						weaponControllers[i].SetDummySteal(false);
					}
				}
			}
		}
	}
	#endregion
}
