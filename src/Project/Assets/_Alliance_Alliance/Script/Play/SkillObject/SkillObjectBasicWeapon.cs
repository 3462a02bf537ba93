/*
 * Passes a plain weapon attack to the acting unit's own weapon targeting. When the action names a
 * unit but no skill, Prepare finds the firing object by owner type and gives it the status, the
 * first target and the start and end ticks through SetWeaponTarget. The other hooks only call the
 * base.
 */
using UnityEngine;


public class SkillObjectBasicWeapon : SkillObject 
{
	public SkillObjectBasicWeapon()
	{
	}

	public override void Prepare()
	{
		base.Prepare();
		// A skill id of 0 marks a plain weapon shot. Any other skill id, or a unit id of 0 or
		// less, does nothing here.
		if(action_unitid > 0 && action_skillid == 0)
		{
			if(action_owner_type == (int)SkillInfo.Unit_onwer_types.OUR_UNIT && action_unit_no > 0 && playScript.attackerPlaySpaceObjects.ContainsKey(action_unit_no))
			{
				PlaySpaceObject firingSpaceObject = playScript.attackerPlaySpaceObjects[action_unit_no];
				// Only the first target is used, and an empty target list leaves the unit's weapon
				// target unchanged.
				if(action_target_owner_types.Count >= 1 && action_target_unit_nos.Count >= 1)
				{
					firingSpaceObject.SetWeaponTarget(action_status, action_target_owner_types[0], action_target_unit_nos[0], action_start_tick, action_end_tick);
				}
			}
			else if(action_owner_type == (int)SkillInfo.Unit_onwer_types.ENEMY_UNIT && action_unit_no > 0 && playScript.defensePlaySpaceObjects.ContainsKey(action_unit_no))
			{
				PlaySpaceObject firingSpaceObject = playScript.defensePlaySpaceObjects[action_unit_no];
				if(action_target_owner_types.Count >= 1 && action_target_unit_nos.Count >= 1)
				{
					firingSpaceObject.SetWeaponTarget(action_status, action_target_owner_types[0], action_target_unit_nos[0], action_start_tick, action_end_tick);
				}
			}
			else if(action_owner_type == (int)SkillInfo.Unit_onwer_types.NEUTRAL_UNIT && action_unit_no > 0 && playScript.neutralPlaySpaceObjects.ContainsKey(action_unit_no))
			{
				PlaySpaceObject firingSpaceObject = playScript.neutralPlaySpaceObjects[action_unit_no];
				if(action_target_owner_types.Count >= 1 && action_target_unit_nos.Count >= 1)
				{
					firingSpaceObject.SetWeaponTarget(action_status, action_target_owner_types[0], action_target_unit_nos[0], action_start_tick, action_end_tick);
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
