/*
 * Drives a piercing laser skill across three phases that share firingSpaceObject and
 * laserBeamPierce. Prepare finds the caster by owner type (1 attacker, 2 defense, 3 neutral) and
 * spawns one beam at the first target it can find. It also makes the caster aim at that target.
 * StartTick fixes the beam and releases the aim. EndTick collects a weapon target point for every
 * target it can still find and fires the beam through all of them. Cancel destroys the beam, so
 * the later phases then skip their work.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillObjectPierceLaser : SkillObject {
	PlaySpaceObject firingSpaceObject;
	LaserBeamPierce laserBeamPierce;

	#region SkillObject Functions
	public SkillObjectPierceLaser():base() {
	}
	
	public override void Prepare() {
		base.Prepare();

		// Owner types other than 1, 2 or 3 leave firingSpaceObject unassigned, and then nothing
		// below runs.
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
			if (firstSpriteUnit != null) {
				// The beam always starts at fire point 0 of the caster's first sprite unit.
				Transform firePoint = firstSpriteUnit.GetFirePoint (0);
				
				{
					PlaySpaceObject targetPso = null;
					
					// The loop breaks at the first target found in its dictionary, so at most one
					// beam is created; the remaining targets are only used in EndTick.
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
					
							// The effect is created under the TrailPanel child of this object's
							// parent.
							GameObject obj = ResourceManager.Instance.CreateObject ("UnitsEffects", "LaserBeamPierce", this.transform.parent.Find ("TrailPanel").gameObject, false);
							laserBeamPierce = obj.GetComponent<LaserBeamPierce> ();
							laserBeamPierce.Init (firePoint,
						                targetPso.transform,
						                firingSpaceObject.unit_attack * (100 - firingSpaceObject.GetRadarJammed() + firingSpaceObject.GetAimingHelped())/100,
						                action_end_tick);
							
							// The aim lasts half the action's tick span, for example start 10 and
							// end 16 give 3.0.
							firingSpaceObject.SetAimTarget (targetPso, 1, (action_end_tick - action_start_tick) * 0.5f);
							break;
						}
					}
				}
			}
		}
	}
	
	public override void StartTick() {
		base.StartTick();
		
		// Both references come from Prepare; if no target was found there, this phase and EndTick
		// do nothing.
		if (firingSpaceObject != null && laserBeamPierce != null) {
			laserBeamPierce.Fix ();
			// Passing null releases the aim target that Prepare set.
			firingSpaceObject.SetAimTarget (null, 2, 4.0f);
			
			SoundManager.Instance.PlayEffectSound ("레이저 위성 중간음", 1.0f, 0.5f, 0.3f);
			
		}

	}
	
	public override void EndTick() {
		base.EndTick();
		
		if (firingSpaceObject != null && laserBeamPierce != null) {
			
			PlaySpaceObject targetPso = null;

			// Targets no longer present in their dictionary are skipped, so this list can be
			// shorter than the target list or empty.
			List<TargetPoint> targetPoints = new List<TargetPoint> ();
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
					TargetPoint targetPoint = targetPso.GetWeaponTargetPoint();
					
					targetPoints.Add(targetPoint);
				}
			}
			
			laserBeamPierce.Fire(targetPoints);
			
			SoundManager.Instance.PlayEffectSound ("레이저 위성 발사음", 1.0f, 0.5f, 0.3f);
			
		}

	}
	
	public override void Cancel() {
		base.Cancel();
		
		// Clearing the reference afterwards makes StartTick and EndTick skip the beam if they run
		// after a cancel.
		if (laserBeamPierce != null) {
			
			if (laserBeamPierce.gameObject != null) {
				laserBeamPierce.Cancel();
				// Deactivating hides the beam at once, because Unity's Destroy only takes effect
				// at the end of the current frame.
				laserBeamPierce.gameObject.SetActive(false);
				GameObject.Destroy(laserBeamPierce.gameObject);
			}
			
			laserBeamPierce = null;
		}
		
	}
	#endregion

}
