/*
 * Temporarily boosts the acting unit's cannons. Prepare finds the firing object, gives every
 * WeaponController under it an attack bonus and dummy-attack mode, and records when the boost
 * should end. Once that time has passed, UpdateCallback resets the bonus to 0 and turns dummy
 * attack off. cannon_power_up makes sure the reset runs only once.
 */
using UnityEngine;


public class SkillObjectCannon : SkillObject 
{
	private bool cannon_power_up = false;
	private float power_up_endtime = 0;
	
	private PlaySpaceObject firingSpaceObject = null;

	public SkillObjectCannon()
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
			cannon_power_up = true;
			// Each remaining tick counts as half a second of real time. For example, end tick 120
			// with server time 100 leaves 20 ticks, so the boost ends 10 s from now.
			power_up_endtime = Time.time + (action_end_tick - GenericSingleton<PlayInfo>.Instance.server_timeid) * 0.5f;
			
			int tempAttackUp = 0;
			if(GameManager.Instance.skillInfos.ContainsKey(action_skillid))
			{
				SkillInfo skillInfo = GameManager.Instance.skillInfos[action_skillid];
				if(action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
				{
					// The bonus is skill_power plus the rounded adjutant bonus, but only for our
					// units. If the skill is missing, the bonus stays 0 while dummy attack is
					// still switched on.
					tempAttackUp = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10211_up);
				}
				else
				{
					tempAttackUp = skillInfo.skill_power;
				}
			}
			
			WeaponController[] weaponControllers = firingSpaceObject.GetComponentsInChildren<WeaponController>();
			for(int i = 0, count = weaponControllers.Length; i < count; ++i)
			{
				weaponControllers[i].SetTempAttackUp(tempAttackUp);
				weaponControllers[i].SetDummyAttack(true);
			}
		}
		if (false == GenericSingleton<PlayInfo>.Instance.is_tutorial_replay && action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
			SoundManager.Instance.PlayUISound ("02.전투기10_캐논발사");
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
		
		if(cannon_power_up && power_up_endtime < Time.time)
		{
			cannon_power_up = false;
			if(firingSpaceObject != null)
			{
				// The components are looked up again here, so the controllers under the object at
				// reset time are the ones that get cleared.
				WeaponController[] weaponControllers = firingSpaceObject.GetComponentsInChildren<WeaponController>();
				for(int i = 0, count = weaponControllers.Length; i < count; ++i)
				{
					weaponControllers[i].SetTempAttackUp(0);
					weaponControllers[i].SetDummyAttack(false);
				}
			}
		}
	}
}
