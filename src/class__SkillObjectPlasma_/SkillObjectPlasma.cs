/*
 * Fires one plasma bullet per target, entirely within Prepare. Bullets are kept in plasmaBullets
 * and reused by index across Prepare calls. New ones are created and appended only when the list
 * is shorter than the target list. StartTick, EndTick and Cancel do nothing beyond the base class.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillObjectPlasma : SkillObject {
	PlaySpaceObject firingSpaceObject;
	List<PlasmaBullet> plasmaBullets = new List<PlasmaBullet>();

	#region SkillObject Functions
	public SkillObjectPlasma():base() {
	}
	
	public override void Prepare() {
		base.Prepare();
		
		// The reset keeps a caster left over from an earlier Prepare from being reused when the
		// lookup fails.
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
		if (firingSpaceObject != null) {
			SpriteUnit firstSpriteUnit = firingSpaceObject.GetFirstSpriteUnit();
			PlasmaBullet plasmaBullet = null;
			PlaySpaceObject targetPso = null;
			
			for(int i=0,i_max=action_target_unit_nos.Count;i<i_max;i++) {

				plasmaBullet = null;
				// Reuse by index: with 2 cached bullets and 3 targets, indexes 0 and 1 reuse
				// bullets and index 2 creates and appends a new one.
				if (i < plasmaBullets.Count) {
					plasmaBullet = plasmaBullets[i];
				}
				else {
					GameObject obj = ResourceManager.Instance.CreateObject ("UnitsEffects", "PlasmaBullet", this.transform.parent.Find ("TrailPanel").gameObject, false);
					plasmaBullet = obj.GetComponent<PlasmaBullet> ();
					plasmaBullets.Add(plasmaBullet);
				}
				if (plasmaBullet != null) {
					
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
					
						// Fire point index follows target index, so the i-th target is shot from
						// fire point i.
						Transform firePoint = firstSpriteUnit.GetFirePoint (i);
						TargetPoint targetPoint = targetPso.GetWeaponTargetPoint();
						// The sprite unit receives the raw unit_attack, while the bullet below
						// gets the jamming- and aiming-adjusted value.
						firstSpriteUnit.Fire(targetPoint, firingSpaceObject.unit_attack);
						
						// If either end is missing, the bullet's Destroy is called instead of
						// Init.
						if (firePoint != null && targetPoint != null) {
							plasmaBullet.Init (firePoint.position, targetPoint, firingSpaceObject.unit_attack * (100 - firingSpaceObject.GetRadarJammed() + firingSpaceObject.GetAimingHelped())/100);
						}
						else {
							plasmaBullet.Destroy();
						}
					}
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
