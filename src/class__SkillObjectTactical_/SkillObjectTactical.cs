/*
 * Handles consumable tactical skills chosen by action_skillid 1001 to 1004. Prepare looks up level
 * info by PlayInfo's battle level and spawns one effect, at the aim point or on a hacked target.
 * StartTick then gives repair targets (1002) or target points (1004) to the effect created in
 * Prepare. The effect fields are the only state between phases, so StartTick does work only if
 * Prepare created the matching effect. The 1001 branches in later phases are empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillObjectTactical : SkillObject {
	
	SkillEffectTacticalDetector skillEffectTacticalDetector;
	SkillEffectTacticalRepair skillEffectTacticalRepair;
	SkillEffectTacticalHacking skillEffectTacticalHacking;
	SkillEffectTacticalMultiMissile skillEffectTacticalMultiMissile;
	
	#region SkillObject Functions
	public SkillObjectTactical():base() {
	}
	
	public override void Prepare() {
		base.Prepare();
		
		// An unknown id spawns nothing, and the null effect fields then make StartTick skip ids
		// 1002 and 1004.
		if (GameManager.Instance.consumableSkillInfos.ContainsKey (action_skillid)) {
			ConsumableSkillInfo consumableSkillInfo = GameManager.Instance.consumableSkillInfos [action_skillid];

			// Levels are treated as 1-based: with 3 level entries, levels up to 3 pass and are
			// read at indexes 0 to 2.
			if (consumableSkillInfo.consumableSkillLevelInfos.Count >= GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_level) {
				// 전체 스킬이 아니라, 해당 스킬의 레벨을 가져와야한다.
				ConsumableSkillLevelInfo consumableSkillLevelInfo = consumableSkillInfo.consumableSkillLevelInfos [GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_level - 1];

				if (action_skillid == 1001) {
					// The detector is placed at the aim coordinates with z 0 and lasts
					// skill_duration_sec.
					Vector3 position = new Vector3 (action_aim_posx, action_aim_posy,0.0f);
					
					GameObject obj = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectTacticalDetector", this.transform.parent.Find ("TrailPanel").gameObject, false);
					skillEffectTacticalDetector = obj.GetComponent<SkillEffectTacticalDetector> ();
					skillEffectTacticalDetector.Init (position, consumableSkillLevelInfo.skill_duration_sec);

					// 사운드 처리
					if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay == false) {
						SoundManager.Instance.PlayUISound ("공용멘트24_작전지원을요청합니다");
					}
				}
				else if (action_skillid == 1002) {
					Vector3 position = new Vector3 (action_aim_posx, action_aim_posy,0.0f);
					
					GameObject obj = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectTacticalRepair", this.transform.parent.Find ("TrailPanel").gameObject, false);
					skillEffectTacticalRepair = obj.GetComponent<SkillEffectTacticalRepair> ();
					// The repair effect gets skill_power now; its targets are supplied in
					// StartTick.
					skillEffectTacticalRepair.Init (position, consumableSkillLevelInfo.skill_power);

					// 사운드 처리
					if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay == false) {
						SoundManager.Instance.PlayUISound ("공용멘트24_작전지원을요청합니다");
					}
				}
				else if (action_skillid == 1003) {
					// Hacking needs exactly one target with owner type 2 or 3. Any other shape
					// spawns nothing, but the voice cue below still plays.
					if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 2) {
						if (playScript.defensePlaySpaceObjects.ContainsKey (action_target_unit_nos[0])) {
							PlaySpaceObject targetPso = playScript.defensePlaySpaceObjects [action_target_unit_nos[0]];
							if (targetPso != null) {
								
								SpriteUnit firstSpriteUnit = targetPso.GetFirstSpriteUnit();
								
								if (firstSpriteUnit != null) {
									
									// Unlike the other ids, the effect is placed at the target's
									// posx and posy, not at the aim point.
									Vector3 position = new Vector3 (targetPso.posx, targetPso.posy,0.0f);							
									GameObject obj = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectTacticalHacking", this.transform.parent.Find ("TrailPanel").gameObject, false);
									skillEffectTacticalHacking = obj.GetComponent<SkillEffectTacticalHacking>();
									// Duration is cut by the defender adjutant value, for example
									// 10 - 2 = 8.
									skillEffectTacticalHacking.Init(position, firstSpriteUnit, consumableSkillLevelInfo.skill_duration_sec - GenericSingleton<PlayInfo>.Instance.adjutant_skill_defender_enemy_hacking_time_dec);
								}
							}
						}
					}
					else if (action_target_unit_nos.Count == 1 && action_target_owner_types[0]  == 3) {
						if (playScript.neutralPlaySpaceObjects.ContainsKey (action_target_unit_nos[0])) {
							PlaySpaceObject targetPso = playScript.neutralPlaySpaceObjects [action_target_unit_nos[0]];
							if (targetPso != null) {
								
								SpriteUnit firstSpriteUnit = targetPso.GetFirstSpriteUnit();
								
								if (firstSpriteUnit != null) {
									
									Vector3 position = new Vector3 (targetPso.posx, targetPso.posy,0.0f);
									
									GameObject obj = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectTacticalHacking", this.transform.parent.Find ("TrailPanel").gameObject, false);
									skillEffectTacticalHacking = obj.GetComponent<SkillEffectTacticalHacking>();
									skillEffectTacticalHacking.Init (position, firstSpriteUnit, consumableSkillLevelInfo.skill_duration_sec - GenericSingleton<PlayInfo>.Instance.adjutant_skill_defender_enemy_hacking_time_dec);
								}
							}
						}
					}

					// 사운드 처리
					if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay == false) {
						SoundManager.Instance.PlayUISound ("공용멘트24_작전지원을요청합니다");
					}
				}
				else if (action_skillid == 1004) {
					Vector3 position = new Vector3 (action_aim_posx, action_aim_posy,0.0f);
					
					GameObject obj = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectTacticalMultiMissile", this.transform.parent.Find ("TrailPanel").gameObject, false);
					skillEffectTacticalMultiMissile = obj.GetComponent<SkillEffectTacticalMultiMissile> ();
					// The missile effect gets skill_power now and its target points in StartTick.
					skillEffectTacticalMultiMissile.Init (position, consumableSkillLevelInfo.skill_power);

					// 사운드 처리
					if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay == false) {
						// This id uses a different voice clip from the other three.
						SoundManager.Instance.PlayUISound ("공용멘트22_화력지원을요청합니다");
					}
				}
			}
		}
		
	}
	
	public override void StartTick() {
		base.StartTick();
		
		if (action_skillid == 1001) {
			
		}
		else if (action_skillid == 1002) {
			if (skillEffectTacticalRepair != null) {

				PlaySpaceObject targetPso = null;
				// Despite its name, this list holds the resolved targets handed to the repair
				// effect along with the tick window.
				List<PlaySpaceObject> firingSpaceObjects = new List<PlaySpaceObject>();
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
					
					// Targets not present in their dictionary are skipped, so Fire may receive an
					// empty list.
					if (targetPso != null) {
						firingSpaceObjects.Add(targetPso);
					}
				}
				
				skillEffectTacticalRepair.Fire(firingSpaceObjects, action_start_tick, action_end_tick);

				SoundManager.Instance.PlayEffectSound ("초계함 일반 수리음", 1.0f, 0.5f, 0.3f);
			}
		}
		else if (action_skillid == 1003) {
			// 해킹은 단순 표시용이므로 특별한 조치 없음
		}
		else if (action_skillid == 1004) {
			if (skillEffectTacticalMultiMissile != null) {

				PlaySpaceObject targetPso = null;
				// Only targets that still exist contribute a point; the list may be shorter than
				// the target list.
				List<TargetPoint> targetPoints = new List<TargetPoint>();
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
				
				skillEffectTacticalMultiMissile.Fire(targetPoints);
			}
		}
	}
	
	/// <summary>
	/// The 1001 branch is empty, so this adds nothing to the base EffectTick.
	/// </summary>
	public override void EffectTick() {
		base.EffectTick();
		
		if (action_skillid == 1001) {
			
		}
	}
	
	public override void EndTick() {
		base.EndTick();
		
		if (action_skillid == 1001) {
			
		}
		
	}
	
	public override void Cancel() {
		base.Cancel();
		
		if (action_skillid == 1001) {
			
		}
	}
	#endregion
}
