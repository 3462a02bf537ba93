/*
 * Triggers a mine launch. Prepare finds the acting object by owner type and unit number, resolves
 * the first target the same way, and asks the acting object's PlaySpaceObjectEtcMine component to
 * fire mines at it. If any of these lookups fails, nothing happens. The tick hooks only call the
 * base.
 */
using UnityEngine;


public class SkillObjectMine : SkillObject 
{
	private PlaySpaceObject firingSpaceObject = null;

	public SkillObjectMine()
	{
	}

	public override void Prepare()
	{
		base.Prepare();
		
		// Clearing first means a failed lookup leaves this null instead of keeping the object from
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
		
		// Only target 0 is used, and any further targets in the lists are ignored.
		if(firingSpaceObject != null && action_target_unit_nos.Count > 0)
		{
			PlaySpaceObject targetPlaySpaceObject = null;
			if(action_target_owner_types[0] == (int)SkillInfo.Unit_onwer_types.OUR_UNIT)
			{
				if(playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[0]];
				}
			}
			else if(action_target_owner_types[0] == (int)SkillInfo.Unit_onwer_types.ENEMY_UNIT)
			{
				if(playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[0]];
				}
			}
			else if(action_target_owner_types[0] == (int)SkillInfo.Unit_onwer_types.NEUTRAL_UNIT)
			{
				if(playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
				}
			}
			
			if(targetPlaySpaceObject != null)
			{
				// The mine firing is done by a component on the firing object, so an object
				// without that component fires nothing.
				PlaySpaceObjectEtcMine playSpaceObjectEtcMine = ((PlaySpaceObject)firingSpaceObject).GetComponent<PlaySpaceObjectEtcMine>();
				if(playSpaceObjectEtcMine != null)
				{
					playSpaceObjectEtcMine.FireMines(targetPlaySpaceObject);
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
