/*
 * Plays adjutant support skills on the client, chosen by action_skillid, through the lifecycle
 * that SkillObject exposes: Prepare, StartTick, EffectTick, EndTick and Cancel. Each override
 * calls the base step first and then runs the branch for the current skill. Prepare spawns effect
 * components, applies fleet-wide buffs or spawns support ships. It stores each spawned effect in a
 * field so later phases can fire it, feed it targets or stop it. Targets arrive as the parallel
 * lists action_target_unit_nos and action_target_owner_types and are resolved against playScript's
 * attacker, defense and neutral dictionaries, while card strength is read from PlayInfo at index
 * action_id-1.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The action_* values, playScript and the lifecycle hooks are not declared here; they come from
/// SkillObject, and every override below calls the base version before its own branch.
/// </summary>
public class SkillObjectAdjutant : SkillObject
{
	/// <summary>
	/// Each effect field is set only by its skill's branch in Prepare and stays null otherwise. The
	/// later phases test these fields for null before use, so if Prepare skipped the skill (no
	/// skillInfos entry), the tick work tied to that effect is skipped too.
	/// </summary>
	private SkillEffectAdjutantRadarJam skillEffectAdjutantRadarJam = null;
	/// <summary>
	/// Read in StartTick, where the drone is fired once with the resolved targets.
	/// </summary>
	private SkillEffectAdjutantAttackDrone skillEffectAdjutantAttackDrone = null;
	/// <summary>
	/// Checked in EffectTick; while it is set, every resolved target is stamped on each effect
	/// tick.
	/// </summary>
	private SkillEffectAdjutantForceField skillEffectAdjutantForceField = null;
	/// <summary>
	/// Detonated once in StartTick with the weapon target points of the resolved targets.
	/// </summary>
	private SkillEffectAdjutantNuclear skillEffectAdjutantNuclear = null;
	/// <summary>
	/// Detonated once in StartTick, the same way as the nuclear effect.
	/// </summary>
	private SkillEffectAdjutantAntimatterMissile skillEffectAdjutantAntimatterMissile = null;
	/// <summary>
	/// Fired once in StartTick with the resolved target points.
	/// </summary>
	private SkillEffectAdjutantMultiMissile skillEffectAdjutantMultiMissile = null;
	/// <summary>
	/// Triggered in StartTick with the sprite units of every resolved target and a duration taken
	/// from the action's tick span.
	/// </summary>
	private SkillEffectAdjutantEmp skillEffectAdjutantEmp = null;
	/// <summary>
	/// Set by the hijack branches of Prepare; the ownership change itself happens in StartTick
	/// through Hijack on the target.
	/// </summary>
	private SkillEffectAdjutantHijacking skillEffectAdjutantHijacking = null;
	/// <summary>
	/// Fired on every EffectTick with freshly resolved targets and stopped in EndTick.
	/// </summary>
	private SkillEffectAdjutantSecretWeapon skillEffectAdjutantSecretWeapon = null;

	/// <summary>
	/// Applies the immediate part of each skill: spawning effects, switching on buffs for role_type
	/// 1 attackers, moving units into warp, or spawning a support ship. The result is a changed
	/// scene; the method returns nothing.
	/// </summary>
	public override void Prepare()
	{
		// The base step runs even when the skill lookup below fails.
		base.Prepare();

		// Only Prepare guards on skillInfos. StartTick, EffectTick and EndTick have no such guard,
		// so their branches that do not depend on an effect field still run for an unknown id.
		if (GameManager.Instance.skillInfos.ContainsKey(action_skillid))
		{
			// skill_power from this table drives the shield and enhance branches. Most other
			// branches use the card effect from PlayInfo instead.
			SkillInfo skillInfo = GameManager.Instance.skillInfos[action_skillid];
			if (action_skillid == 301) // 공작지원스킬_홀로그램
			{
				// Only live attackers with role_type 1 start the hallucination. EndTick stops it
				// on every live attacker, whatever its role_type.
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1)
					{
						playSpaceObject.Value.HallucinationStart();
					}
				}
				
				// This effect sound is not gated on tutorial replay, unlike the voice lines in
				// other branches.
				SoundManager.Instance.PlayEffectSound("홀로그램_분사기", 1);
			}
			else if (action_skillid == 302) // 공작지원스킬_레이더교란
			{
				// Despite its name, this vector is the aim position, so Init receives the point
				// the skill was aimed at.
				Vector3 velocity = new Vector3(action_aim_posx, action_aim_posy, 0);
				// The effect is parented to the TrailPanel child of this object's parent.
				// Transform.Find returns null when no such child exists, and reading gameObject
				// from it would then throw.
				GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantRadarJam", transform.parent.Find("TrailPanel").gameObject);
				skillEffectAdjutantRadarJam = effectObject.GetComponent<SkillEffectAdjutantRadarJam>();
				// Init only places the effect. The jamming itself is applied to targets on every
				// EffectTick while this field is set.
				skillEffectAdjutantRadarJam.Init(velocity);
				
				// Voice lines are suppressed during tutorial replays, while the effect sound below
				// plays either way.
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("공용멘트24_작전지원을요청합니다");
				}
				SoundManager.Instance.PlayEffectSound("레이더 교란드론 - 명중음", 1);
			}
			else if (action_skillid == 303) // 공작지원스킬_요새화
			{
				
			}
			else if (action_skillid == 304) // 공작지원스킬_긴급쉴드
			{
				// The shield strength is the table's skill_power, not the card effect. EndTick
				// sets the shield back to 0 on every live attacker.
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1)
					{
						// A value of 0 is what EndTick passes to clear the shield, so skill_power
						// is expected to be non-zero here.
						playSpaceObject.Value.SetEmergencyShield(skillInfo.skill_power);
					}
				}
				
				SoundManager.Instance.PlayEffectSound("긴급쉴드 전개", 1);
			}
			else if (action_skillid == 305) // 공작지원스킬_공격용드론
			{
				// Only the effect is created here. The drone fires in StartTick, with half the
				// card effect as its value.
				Vector3 velocity = new Vector3(action_aim_posx, action_aim_posy, 0);
				GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantAttackDrone", transform.parent.Find("TrailPanel").gameObject);
				skillEffectAdjutantAttackDrone = effectObject.GetComponent<SkillEffectAdjutantAttackDrone>();
				skillEffectAdjutantAttackDrone.Init(velocity);
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("공용멘트22_화력지원을요청합니다");
				}
			}
			else if (action_skillid == 308) // 공작지원스킬_도발
			{
				// Aggravation is turned on only for live role_type 1 attackers. EndTick turns it
				// off for every live attacker.
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1)
					{
						playSpaceObject.Value.Aggravation(true);
					}
				}
				
				SoundManager.Instance.PlayEffectSound("함선 도발", 1);
			}
			else if (action_skillid == 309) // 공작지원스킬_텔레포트
			{
				// Needs exactly one target with owner type 1 that is still registered as an
				// attacker. Count is checked first, so an empty target list never reaches index 0.
				if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 1 && playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					PlaySpaceObject targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[0]];
					if (targetPlaySpaceObject != null)
					{
						// The warp destination is offset by (500,500) in local space; for example,
						// a unit at (100,-50) is sent toward (600,450). StartTick completes the
						// move with WarpIn.
						targetPlaySpaceObject.PrepareWarp(targetPlaySpaceObject.transform.localPosition + new Vector3(500, 500, 0), false);
					}
				}
			}
			else if (action_skillid == 312) // 공작지원스킬_포스필드
			{
				Vector3 velocity = new Vector3(action_aim_posx, action_aim_posy, 0);
				GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantForceField", transform.parent.Find("TrailPanel").gameObject);
				skillEffectAdjutantForceField = effectObject.GetComponent<SkillEffectAdjutantForceField>();
				// The card effect for this action reaches the force field effect as a float. The
				// per-target marking happens in EffectTick.
				skillEffectAdjutantForceField.Init(velocity, GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]);
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("공용멘트24_작전지원을요청합니다");
				}
			}
			else if (action_skillid == 313) // 공작지원스킬_예비대출격
			{
				
				SoundManager.Instance.PlayEffectSound("함대 재편성", 1);
			}
			else if (action_skillid == 314) // 공작지원스킬_집게발
			{
				// destPosition is the aim point, in the same space as the units' posx/posy.
				Vector3 destPosition = new Vector3(action_aim_posx, action_aim_posy, 0);
				// If no anchor is found below, basePosition stays at zero, and the later shift
				// equals the aim point itself.
				Vector3 basePosition = Vector3.zero;
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					// The member in slot 1 of the chosen sub formation is the anchor. If several
					// live units match, the last one the dictionary yields wins.
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.attacker_sub_formation_id == action_sub_formation_no && playSpaceObject.Value.attacker_sub_formation_slotid == 1)
					{
						basePosition = new Vector3(playSpaceObject.Value.posx, playSpaceObject.Value.posy, 0);

						if (playSpaceObject.Value.playSpaceFormationController != null)
						{
							// The aim point is treated as local to the anchor's parent and
							// converted to world space with localToWorldMatrix.MultiplyPoint3x4,
							// because SetTargetPos receives that converted point.
							playSpaceObject.Value.playSpaceFormationController.SetTargetPos(playSpaceObject.Value.transform.parent.localToWorldMatrix.MultiplyPoint3x4(destPosition));
						}
					}
				}
					
				// Example: anchor at (100,200) and aim at (400,300) give a delta of (300,100).
				Vector3 positionDelta = destPosition - basePosition;
				
				// The second pass moves every live member, including the anchor, by the same
				// delta, so the formation keeps its shape. A member at (120,180) goes to
				// (420,280). StartTick then runs WarpInAndOut on the same set.
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.attacker_sub_formation_id == action_sub_formation_no)
					{
						// Positions come from posx/posy, not from the transform, matching how the
						// anchor position was read.
						playSpaceObject.Value.PrepareWarp(new Vector3(playSpaceObject.Value.posx, playSpaceObject.Value.posy, 0) + positionDelta, false);
					}
				}
			}
			else if (action_skillid == 315) // 공작지원스킬_핵
			{
				Vector3 velocity = new Vector3(action_aim_posx, action_aim_posy, 0);
				GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantNuclear", transform.parent.Find("TrailPanel").gameObject);
				skillEffectAdjutantNuclear = effectObject.GetComponent<SkillEffectAdjutantNuclear>();
				// The reduction is flat: a card effect of 500 against a reduction of 120 gives the
				// effect 380.
				skillEffectAdjutantNuclear.Init(velocity, GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1] - GenericSingleton<PlayInfo>.Instance.adjutant_skill_defender_enemy_nuclear_damage_dec);
				
				SoundManager.Instance.PlayEffectSound("경고음", 1);
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("공용멘트15_핵공격이감지되었습니다");
				}
			}
			else if (action_skillid == 316) // 공작지원스킬_반물질미사일
			{
				Vector3 velocity = new Vector3(action_aim_posx, action_aim_posy, 0);
				GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantAntimatterMissile", transform.parent.Find("TrailPanel").gameObject);
				skillEffectAdjutantAntimatterMissile = effectObject.GetComponent<SkillEffectAdjutantAntimatterMissile>();
				// The reduction is a percentage: a card effect of 1000 with a reduction of 25
				// gives 1000 * 75 * 0.01 = 750.
				skillEffectAdjutantAntimatterMissile.Init(velocity, GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1] * (100 - GenericSingleton<PlayInfo>.Instance.adjutant_skill_defender_enemy_antimatter_damage_dec) * 0.01f);
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("공용멘트22_화력지원을요청합니다");
				}
			}
			else if (action_skillid == 317) // 공작지원스킬_다탄두미사일
			{
				Vector3 velocity = new Vector3(action_aim_posx, action_aim_posy, 0);
				GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantMultiMissile", transform.parent.Find("TrailPanel").gameObject);
				skillEffectAdjutantMultiMissile = effectObject.GetComponent<SkillEffectAdjutantMultiMissile>();
				// Init receives the full card effect. The missiles are launched in StartTick at
				// the resolved targets.
				skillEffectAdjutantMultiMissile.Init(velocity, GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]);
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("공용멘트22_화력지원을요청합니다");
				}
			}
			else if (action_skillid == 318) // 공작지원스킬_EMP미사일
			{
				Vector3 velocity = new Vector3(action_aim_posx, action_aim_posy, 0);
				GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantEmp", transform.parent.Find("TrailPanel").gameObject);
				skillEffectAdjutantEmp = effectObject.GetComponent<SkillEffectAdjutantEmp>();
				// Only the aim point is given here. The EMP's duration is computed in StartTick
				// from the action's tick span.
				skillEffectAdjutantEmp.Init(velocity);
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("공용멘트24_작전지원을요청합니다");
				}
			}
			else if (action_skillid == 319 || action_skillid == 320 || action_skillid == 321 
			         || action_skillid == 322 || action_skillid == 323 || action_skillid == 334 || action_skillid == 335 || action_skillid == 336) // 공작지원스킬_아군기체지원
			{
				// Spawns a ship only for a single owner type 3 target whose unit number is not yet
				// registered as neutral. This check also keeps the Add below from hitting a
				// duplicate key, which Dictionary.Add rejects with an exception.
				if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3 && !playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					// The ship starts up and to the left of the aim point. Aim (300,400) puts it
					// at (100,550), and it then warps to the aim point itself.
					Vector3 fromPoint = new Vector3(action_aim_posx - 200, action_aim_posy + 150, 0);
					Vector3 toPoint = new Vector3(action_aim_posx, action_aim_posy, 0);
					// The ship is created under playScript.space. If the object or its
					// PlaySpaceObject component is missing, the skill silently does nothing.
					GameObject gameObject = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectShips", playScript.space);
					if (gameObject != null)
					{
						PlaySpaceObject ship_playSpaceObject = gameObject.GetComponent<PlaySpaceObject>();
						if (ship_playSpaceObject != null)
						{
							// The is_hired flag is set before Init runs.
							ship_playSpaceObject.is_hired = true;
							
							// The self-destroy flag changes across the phases: true here, false at
							// StartTick after WarpOut, and true again at EndTick before WarpIn.
							ship_playSpaceObject.wait_for_self_destroy = true;
							// Each skill id passes its own unit type code as the third argument,
							// with the target unit number and the rounded card effect. 334 also
							// differs in the sixth argument, 31 instead of 21.
							if (action_skillid == 319) // 아군지원기체_강습순양함
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 102, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							else if (action_skillid == 320) // 아군지원기체_강습구축함
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 103, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							else if (action_skillid == 321) // 아군지원기체_강습포축함
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 104, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							else if (action_skillid == 322) // 아군지원기체_공간왜곡함
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 106, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							else if (action_skillid == 323) // 아군지원기체_레이저방어함
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 107, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							else if (action_skillid == 334) // 아군지원기체_강습순양함Mk-Ⅱ
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 101, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 31, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							else if (action_skillid == 335) // 아군지원기체_SW-611
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 108, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							else if (action_skillid == 336) // 아군지원기체_채집시굴파괴함
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 109, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							
							// The warp toward the aim point is only prepared here; StartTick calls
							// WarpOut on the registered ship.
							ship_playSpaceObject.PrepareWarp(toPoint, true);
							
							// Registering the ship under the target unit number is what lets
							// StartTick, EffectTick and EndTick find it again through
							// neutralPlaySpaceObjects.
							playScript.neutralPlaySpaceObjects.Add(action_target_unit_nos[0], ship_playSpaceObject);
						}
					}
				}
			}
			else if (action_skillid == 324) // 공작지원스킬_용병
			{
			}
			else if (action_skillid == 325) // 공작지원스킬_탈취
			{
				// A defense target (owner type 2) or a neutral target (owner type 3) gets the same
				// visual. The takeover is applied in StartTick by Hijack.
				if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 2)
				{
					if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
					{
						PlaySpaceObject targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[0]];
						if (targetPlaySpaceObject != null)
						{
							// The effect is placed at the target's posx/posy and also receives the
							// target's transform.
							Vector3 targetPosition = new Vector3(targetPlaySpaceObject.posx, targetPlaySpaceObject.posy, 0);
							
							GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantHijacking", transform.parent.Find("TrailPanel").gameObject);
							skillEffectAdjutantHijacking = effectObject.GetComponent<SkillEffectAdjutantHijacking>();
							skillEffectAdjutantHijacking.Init(targetPosition, targetPlaySpaceObject.transform);
						}
					}
				}
				else if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3)
				{
					if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
					{
						PlaySpaceObject targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
						if (targetPlaySpaceObject != null)
						{
							Vector3 targetPosition = new Vector3(targetPlaySpaceObject.posx, targetPlaySpaceObject.posy, 0);

							GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantHijacking", transform.parent.Find("TrailPanel").gameObject);
							skillEffectAdjutantHijacking = effectObject.GetComponent<SkillEffectAdjutantHijacking>();
							skillEffectAdjutantHijacking.Init(targetPosition, targetPlaySpaceObject.transform);
						}
					}
				}
				// The voice line plays even when no target was found and no effect was created.
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("03.오윈01스킬_전부탈취해라2");
				}
			}
			else if (action_skillid == 326) // 공작지원스킬_불호령
			{
				// The fire order starts only for live role_type 1 attackers. EndTick ends it on
				// every live attacker.
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1)
					{
						playSpaceObject.Value.StartFireOrder();
					}
				}
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("07.발레로스02스킬_끝까지버텨라");
				}
				SoundManager.Instance.PlayEffectSound("불호령", 1);
			}
			else if (action_skillid == 327) // 공작지원스킬_최대출력
			{
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					// Unit ids 101 to 103 are enhanced here. The same range is ended in EndTick
					// without the role_type filter.
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1 && playSpaceObject.Value.unitid >= 101 && playSpaceObject.Value.unitid <= 103)
					{
						playSpaceObject.Value.StartEnhance(skillInfo.skill_power);
					}
				}
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("06.클로이02스킬_최대출력");
				}
			}
			else if (action_skillid == 328) // 공작지원스킬_전부탈취해라
			{
				// Prepare shows the visual only for a defense target. StartTick also hijacks a
				// single neutral target, which then gets no visual.
				if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 2)
				{
					if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
					{
						PlaySpaceObject targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[0]];
						if (targetPlaySpaceObject != null)
						{
							Vector3 targetPosition = new Vector3(targetPlaySpaceObject.posx, targetPlaySpaceObject.posy, 0);
							
							GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantHijacking", transform.parent.Find("TrailPanel").gameObject);
							skillEffectAdjutantHijacking = effectObject.GetComponent<SkillEffectAdjutantHijacking>();
							skillEffectAdjutantHijacking.Init(targetPosition, targetPlaySpaceObject.transform);
						}
					}
				}
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("09.타이시02스킬_우리것이될겁니다");
				}
			}
			else if (action_skillid == 329) // 공작지원스킬_비밀병기
			{
				Vector3 velocity = new Vector3(action_aim_posx, action_aim_posy, 0);
				GameObject effectObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAdjutantSecretWeapon", transform.parent.Find("TrailPanel").gameObject);
				skillEffectAdjutantSecretWeapon = effectObject.GetComponent<SkillEffectAdjutantSecretWeapon>();
				// The card effect goes to Init. The weapon fires on every EffectTick and is
				// stopped in EndTick.
				skillEffectAdjutantSecretWeapon.Init(velocity, GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]);
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("02.카오릭02스킬_보여줄때가 됬군");
				}
			}
			else if (action_skillid == 330) // 공작지원스킬_숨겨진힘
			{
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1)
					{
						// Turns the buff on for live role_type 1 attackers. EffectTick applies
						// NatsDamage to the resolved targets, and EndTick turns the buff off for
						// every live attacker.
						playSpaceObject.Value.SetNatsBuff(true);
					}
				}
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("01.나츠01스킬_히야앗");
				}
				SoundManager.Instance.PlayEffectSound("숨겨진 힘", 1);
			}
			else if (action_skillid == 331) // 공작지원스킬_추력강화
			{
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					// Unit ids 104 to 106; EndTick ends the enhancement for the same range.
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1 && playSpaceObject.Value.unitid >= 104 && playSpaceObject.Value.unitid <= 106)
					{
						playSpaceObject.Value.StartEnhance(skillInfo.skill_power);
					}
				}
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("04.리즈01_부스터가동");
				}
			}
			else if (action_skillid == 332) // 공작지원스킬_이온화강화
			{
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					// Unit ids 107 to 110; EndTick ends the enhancement for the same range.
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1 && playSpaceObject.Value.unitid >= 107 && playSpaceObject.Value.unitid <= 110)
					{
						playSpaceObject.Value.StartEnhance(skillInfo.skill_power);
					}
				}
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("08.슈헤이02스킬_부스터를가동해라");
				}
			}
			else if (action_skillid == 333) // 공작지원스킬_로라2년차
			{
				// Uses the same guard and spawn sequence as the support ship branch. The unit type
				// here comes from the card's class, not from the skill id.
				if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3 && !playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					Vector3 fromPoint = new Vector3(action_aim_posx - 200, action_aim_posy + 150, 0);
					Vector3 toPoint = new Vector3(action_aim_posx, action_aim_posy, 0);
					GameObject gameObject = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectShips", playScript.space);
					if (gameObject != null)
					{
						PlaySpaceObject ship_playSpaceObject = gameObject.GetComponent<PlaySpaceObject>();
						if (ship_playSpaceObject != null)
						{
							// The is_lora flag is set where the support ship branch sets is_hired.
							ship_playSpaceObject.is_lora = true;
							
							ship_playSpaceObject.wait_for_self_destroy = true;
							// Classes 1 or 2 map to unit type 102, 3 or 4 to 106, and 5 to 107.
							// Any other class skips Init, yet the warp and registration below
							// still run.
							if (GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_classes[action_id-1] == 1 || GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_classes[action_id-1] == 2)
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 102, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							else if (GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_classes[action_id-1] == 3 || GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_classes[action_id-1] == 4)
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 106, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							else if (GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_classes[action_id-1] == 5)
							{
								ship_playSpaceObject.Init(3, action_target_unit_nos[0], 107, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]), 1, 21, (int)fromPoint.x, (int)fromPoint.y, true, 0, 0, 0);
							}
							
							ship_playSpaceObject.PrepareWarp(toPoint, true);
							
							playScript.neutralPlaySpaceObjects.Add(action_target_unit_nos[0], ship_playSpaceObject);
						}
					}
				}
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayUISound("11.로라01스킬_도와줘");
				}
			}
			else if (action_skillid == 337) // 공작지원스킬_구급수리
			{
				// Every listed target is resolved by owner type. Each live one gets its own
				// SkillEffectRepairSelf; there is no stored field for it.
				PlaySpaceObject repairing_playSpaceObject = null;
				int target_count = action_target_unit_nos.Count;
				for (int i=0; i<target_count; i++)
				{
					// This is reset on every pass, so a failed lookup cannot reuse the previous
					// iteration's target.
					repairing_playSpaceObject = null;
					if (action_target_owner_types[i] == 1)
					{
						if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							repairing_playSpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 2)
					{
						if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							repairing_playSpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 3)
					{
						if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							repairing_playSpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					// Targets that are missing or already marked will_be_destroyed get no repair.
					if (repairing_playSpaceObject != null && !repairing_playSpaceObject.will_be_destroyed)
					{
						GameObject gameObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectRepairSelf", transform.parent.Find("TrailPanel").gameObject);
						SkillEffectRepairSelf skillEffectRepairSelf = gameObject.GetComponent<SkillEffectRepairSelf>();
						// The card effect is rounded with Mathf.RoundToInt, which rounds halves to
						// even: 12.5 becomes 12.
						skillEffectRepairSelf.Init(repairing_playSpaceObject, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]));
					}
				}
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					// Here even the effect sound is skipped during tutorial replay. It is played
					// with two extra arguments beyond the volume-style 1 used elsewhere.
					SoundManager.Instance.PlayEffectSound("초계함 일반 수리음", 1, 0.5f, 0.3f);
				}
			}
			else if (action_skillid == 338) // 공작지원스킬_포탄 강화장갑
			{
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					// Armor is raised for live role_type 1 attackers with unit ids 101 to 110, by
					// the rounded card effect. EndTick reverts the same id range.
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1 && playSpaceObject.Value.unitid >= 101 && playSpaceObject.Value.unitid <= 110)
					{
						playSpaceObject.Value.StartCannonDefenseUp(Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]));
					}
				}
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayEffectSound("긴급쉴드 전개", 1);
				}
			}
			else if (action_skillid == 339) // 공작지원스킬_미사일 강화장갑
			{
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					// Same filter and rounding as the cannon armor branch; only the defense type
					// changes.
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1 && playSpaceObject.Value.unitid >= 101 && playSpaceObject.Value.unitid <= 110)
					{
						playSpaceObject.Value.StartMissileDefenseUp(Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]));
					}
				}
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayEffectSound("긴급쉴드 전개", 1);
				}
			}
			else if (action_skillid == 340) // 공작지원스킬_레이저 강화장갑
			{
				foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
				{
					// Same filter and rounding as the cannon armor branch; only the defense type
					// changes.
					if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.role_type == 1 && playSpaceObject.Value.unitid >= 101 && playSpaceObject.Value.unitid <= 110)
					{
						playSpaceObject.Value.StartLaserDefenseUp(Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]));
					}
				}
				
				if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
				{
					SoundManager.Instance.PlayEffectSound("긴급쉴드 전개", 1);
				}
			}
		}
	}

	// start_tick
	public override void StartTick()
	{
		// The start step fires one-shot effects, completes warps begun in Prepare and applies
		// hijacks. Most skills have nothing to do here.
		base.StartTick();

		if (action_skillid == 301) // 공작지원스킬_홀로그램
		{
			
		}
		else if (action_skillid == 302) // 공작지원스킬_레이더교란
		{
			
		}
		else if (action_skillid == 303) // 공작지원스킬_요새화
		{
			
		}
		else if (action_skillid == 304) // 공작지원스킬_긴급쉴드
		{
			
		}
		else if (action_skillid == 305) // 공작지원스킬_공격용드론
		{
			// The drone fires only if Prepare created it.
			if (skillEffectAdjutantAttackDrone != null)
			{
				PlaySpaceObject targetPlaySpaceObject = null;
				// The target list is built fresh each time, from the action's current target
				// lists.
				List<PlaySpaceObject> targetPlaySpaceObjects = new List<PlaySpaceObject>();
				
				int target_count = action_target_unit_nos.Count;
				// Target resolution: owner type 1 is looked up among attackers, 2 among defenders
				// and 3 among neutrals. Unknown types and unregistered unit numbers are skipped.
				for (int i=0; i<target_count; i++)
				{
					// This is reset on every pass, so a failed lookup does not add the previous
					// target again.
					targetPlaySpaceObject = null;
					if (action_target_owner_types[i] == 1)
					{
						if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 2)
					{
						if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 3)
					{
						if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					
					if (targetPlaySpaceObject != null)
					{
						targetPlaySpaceObjects.Add(targetPlaySpaceObject);
					}
				}
				
				// The drone gets the start and end ticks, and half the card effect rounded: an
				// effect of 90 gives 45.
				skillEffectAdjutantAttackDrone.Fire(targetPlaySpaceObjects, action_start_tick, action_end_tick, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]*0.5f));
				
				SoundManager.Instance.PlayEffectSound("공격용 드론", 1);
			}
		}
		else if (action_skillid == 308) // 공작지원스킬_도발
		{
			
		}
		else if (action_skillid == 309) // 공작지원스킬_텔레포트
		{
			// This finishes the teleport started in Prepare, under the same single-attacker
			// precondition.
			if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 1 && playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
			{
				PlaySpaceObject targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[0]];
				if (targetPlaySpaceObject != null)
				{
					// The self-destroy flag is set before WarpIn, the same order used when support
					// ships return in EndTick.
					targetPlaySpaceObject.wait_for_self_destroy = true;
					targetPlaySpaceObject.WarpIn();
				}
			}
		}
		else if (action_skillid == 312) // 공작지원스킬_포스필드
		{
			
		}
		else if (action_skillid == 313) // 공작지원스킬_예비대출격
		{
			
		}
		else if (action_skillid == 314) // 공작지원스킬_집게발
		{
			// Every live member of the chosen sub formation runs WarpInAndOut, matching the set
			// that got PrepareWarp in Prepare.
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.attacker_sub_formation_id == action_sub_formation_no)
				{
					playSpaceObject.Value.WarpInAndOut();
				}
			}
		}
		else if (action_skillid == 315) // 공작지원스킬_핵
		{
			// The explosion needs the effect created in Prepare; without it, no target points are
			// gathered.
			if (skillEffectAdjutantNuclear != null)
			{
				PlaySpaceObject targetPlaySpaceObject = null;
				List<TargetPoint> targetPoints = new List<TargetPoint>();
				
				int target_count = action_target_unit_nos.Count;
				for (int i=0; i<target_count; i++)
				{
					targetPlaySpaceObject = null;
					if (action_target_owner_types[i] == 1)
					{
						if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 2)
					{
						if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 3)
					{
						if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					
					if (targetPlaySpaceObject != null)
					{
						// Each resolved target contributes the point returned by its
						// GetWeaponTargetPoint.
						TargetPoint targetPoint = targetPlaySpaceObject.GetWeaponTargetPoint();
						targetPoints.Add(targetPoint);
					}
				}
				
				// The nuclear effect is detonated once, at the start tick, with all gathered
				// points.
				skillEffectAdjutantNuclear.Boom(targetPoints);
			}
		}
		else if (action_skillid == 316) // 공작지원스킬_반물질미사일
		{
			// Same resolution as the nuclear branch; the damage value was already fixed at Init.
			if (skillEffectAdjutantAntimatterMissile != null)
			{
				PlaySpaceObject targetPlaySpaceObject = null;
				List<TargetPoint> targetPoints = new List<TargetPoint>();
				
				int target_count = action_target_unit_nos.Count;
				for (int i=0; i<target_count; i++)
				{
					targetPlaySpaceObject = null;
					if (action_target_owner_types[i] == 1)
					{
						if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 2)
					{
						if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 3)
					{
						if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					
					if (targetPlaySpaceObject != null)
					{
						TargetPoint targetPoint = targetPlaySpaceObject.GetWeaponTargetPoint();
						targetPoints.Add(targetPoint);
					}
				}
				
				// Detonated once with all gathered points.
				skillEffectAdjutantAntimatterMissile.Boom(targetPoints);
			}
		}
		else if (action_skillid == 317) // 공작지원스킬_다탄두미사일
		{
			// Gathers points the same way as the nuclear branch, then launches the missiles once.
			if (skillEffectAdjutantMultiMissile != null)
			{
				PlaySpaceObject targetPlaySpaceObject = null;
				List<TargetPoint> targetPoints = new List<TargetPoint>();
				
				int target_count = action_target_unit_nos.Count;
				for (int i=0; i<target_count; i++)
				{
					targetPlaySpaceObject = null;
					if (action_target_owner_types[i] == 1)
					{
						if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 2)
					{
						if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 3)
					{
						if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					
					if (targetPlaySpaceObject != null)
					{
						TargetPoint targetPoint = targetPlaySpaceObject.GetWeaponTargetPoint();
						targetPoints.Add(targetPoint);
					}
    			}
				
				skillEffectAdjutantMultiMissile.Fire(targetPoints);
			}
		}
		else if (action_skillid == 318) // 공작지원스킬_EMP미사일
		{
			if (skillEffectAdjutantEmp != null)
			{
				PlaySpaceObject targetPlaySpaceObject = null;
				// The EMP acts on sprite units, not on PlaySpaceObjects, so each target is
				// expanded into its SpriteUnit components.
				List<SpriteUnit> targetUnits = new List<SpriteUnit>();
				
				int target_count = action_target_unit_nos.Count;
				for (int i=0; i<target_count; i++)
				{
					targetPlaySpaceObject = null;
					if (action_target_owner_types[i] == 1)
					{
						if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 2)
					{
						if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 3)
					{
						if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					
					if (targetPlaySpaceObject != null)
					{
						// GetComponentsInChildren includes the object itself and, by default, only
						// active children.
						SpriteUnit[] spriteUnits = targetPlaySpaceObject.GetComponentsInChildren<SpriteUnit>();
						int spriteUnitCount = spriteUnits.Length;
						for (int j=0; j<spriteUnitCount; j++)
						{
							targetUnits.Add(spriteUnits[j]);
						}
					}
				}
				
				// The EMP lasts half the action's tick span: start 100 and end 120 give 10.
				skillEffectAdjutantEmp.Boom(targetUnits, (action_end_tick-action_start_tick)*0.5f);

				SoundManager.Instance.PlayEffectSound("EMP탄 폭발음", 1);
				// The loop sound uses the same half-span duration, so it matches the EMP effect.
				SoundManager.Instance.PlayLoopEffectSound("광역 EMP미사일 지속음", 1, (action_end_tick-action_start_tick)*0.5f);
			}
		}
		else if (action_skillid == 319 || action_skillid == 320 || action_skillid == 321 
		         || action_skillid == 322 || action_skillid == 323 || action_skillid == 334 || action_skillid == 335 || action_skillid == 336) // 공작지원스킬_아군기체지원
		{
			// At the start tick, the ship registered in Prepare runs the warp prepared there.
			if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3)
			{
				PlaySpaceObject ship_playSpaceObject = null;
				if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					ship_playSpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
					// This lookup has no null check on the dictionary value, unlike the other
					// phases.
					ship_playSpaceObject.WarpOut();
					ship_playSpaceObject.wait_for_self_destroy = false; // 귀환은 하지 않고 퇴각
				}
			}
			
			// The arrival line plays even when no ship was found.
			if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
			{
				SoundManager.Instance.PlayUISound("공용멘트21_지원군이도착하였습니다");
			}
		}
		else if (action_skillid == 324) // 공작지원스킬_용병
		{
		}
		else if (action_skillid == 325) // 공작지원스킬_탈취
		{
			// A single defense or neutral target is taken over with Hijack. The first argument is
			// fixed at 1 and the second is the rounded card effect.
			if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 2)
			{
				if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					PlaySpaceObject targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[0]];
					if (targetPlaySpaceObject != null)
					{
						targetPlaySpaceObject.Hijack(1, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]));
					}
				}
			}
			else if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3)
			{
				if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					PlaySpaceObject targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
					if (targetPlaySpaceObject != null)
					{
						targetPlaySpaceObject.Hijack(1, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]));
					}
				}
			}
		}
		else if (action_skillid == 326) // 공작지원스킬_불호령
		{
		}
		else if (action_skillid == 327) // 공작지원스킬_최대출력
		{
		}
		else if (action_skillid == 328) // 공작지원스킬_전부탈취해라
		{
			// Same takeover as the 325 branch. Neutral targets are handled here even though
			// Prepare showed no visual for them.
			if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 2)
			{
				if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					PlaySpaceObject targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[0]];
					if (targetPlaySpaceObject != null)
					{
						targetPlaySpaceObject.Hijack(1, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]));
					}
				}
			}
			else if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3)
			{
				if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					PlaySpaceObject targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
					if (targetPlaySpaceObject != null)
					{
						targetPlaySpaceObject.Hijack(1, Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]));
					}
				}
			}
		}
		else if (action_skillid == 329) // 공작지원스킬_비밀병기
		{
		}
		else if (action_skillid == 330) // 공작지원스킬_숨겨진힘
		{
		}
		else if (action_skillid == 331) // 공작지원스킬_추력강화
		{
			
		}
		else if (action_skillid == 332) // 공작지원스킬_이온화강화
		{
			
		}
		else if (action_skillid == 333) // 공작지원스킬_로라2년차
		{
			// Mirrors the support ship start: the registered ship warps out and its self-destroy
			// flag is cleared.
			if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3)
			{
				PlaySpaceObject ship_playSpaceObject = null;
				if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					ship_playSpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
					ship_playSpaceObject.WarpOut();
					ship_playSpaceObject.wait_for_self_destroy = false; // 귀환은 하지 않고 퇴각
				}
			}
			
			// The arrival line plays whether or not the ship was found.
			if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
			{
				SoundManager.Instance.PlayUISound("공용멘트21_지원군이도착하였습니다");
			}
		}
		else if (action_skillid == 337) // 공작지원스킬_구급수리
		{
		}
		else if (action_skillid == 338) // 공작지원스킬_포탄 강화장갑
		{
			
		}
		else if (action_skillid == 339) // 공작지원스킬_미사일 강화장갑
		{
			
		}
		else if (action_skillid == 340) // 공작지원스킬_레이저 강화장갑
		{
			
		}
	}

	// after_start_tick / effect_tick
	public override void EffectTick()
	{
		// Runs on the ticks after the start. Branches here act each time it is called, unless they
		// test server_timeid.
		base.EffectTick();

		if (action_skillid == 301) // 공작지원스킬_홀로그램
		{
			
		}
		else if (action_skillid == 302) // 공작지원스킬_레이더교란
		{
			// Jamming is applied only if Prepare created the effect, using the rounded card effect
			// on every resolved target.
			if (skillEffectAdjutantRadarJam != null)
			{
				PlaySpaceObject targetPlaySpaceObject = null;
				
				int target_count = action_target_unit_nos.Count;
				for (int i=0; i<target_count; i++)
				{
					// This is reset on every pass, so a failed lookup skips this entry instead of
					// jamming the previous target again.
					targetPlaySpaceObject = null;
					if (action_target_owner_types[i] == 1)
					{
						if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 2)
					{
						if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 3)
					{
						if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					
					if (targetPlaySpaceObject != null)
					{
						targetPlaySpaceObject.SetRadarJammed(Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]));
					}
				}
			}
		}
		else if (action_skillid == 303) // 공작지원스킬_요새화
		{
			
		}
		else if (action_skillid == 304) // 공작지원스킬_긴급쉴드
		{
			
		}
		else if (action_skillid == 305) // 공작지원스킬_공격용드론
		{
			
		}
		else if (action_skillid == 308) // 공작지원스킬_도발
		{
			
		}
		else if (action_skillid == 309) // 공작지원스킬_텔레포트
		{
			
		}
		else if (action_skillid == 312) // 공작지원스킬_포스필드
		{
			// Targets are marked only while the force field effect exists.
			if (skillEffectAdjutantForceField != null)
			{
				PlaySpaceObject targetPlaySpaceObject = null;

				int target_count = action_target_unit_nos.Count;
				for (int i=0; i<target_count; i++)
				{
					targetPlaySpaceObject = null;
					if (action_target_owner_types[i] == 1)
					{
						if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 2)
					{
						if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 3)
					{
						if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					
					if (targetPlaySpaceObject != null)
					{
						// Each call stamps the target with the next server tick, so the mark is
						// renewed one tick ahead every time this runs.
						targetPlaySpaceObject.skill_temporal_moving_forcefield_tick = GenericSingleton<PlayInfo>.Instance.server_timeid+1;
					}
				}
			}
		}
		else if (action_skillid == 313) // 공작지원스킬_예비대출격
		{
			
		}
		else if (action_skillid == 314) // 공작지원스킬_집게발
		{
			
		}
		else if (action_skillid == 315) // 공작지원스킬_핵
		{
			
		}
		else if (action_skillid == 316) // 공작지원스킬_반물질미사일
		{
			
		}
		else if (action_skillid == 317) // 공작지원스킬_다탄두미사일
		{
			
		}
		else if (action_skillid == 318) // 공작지원스킬_EMP미사일
		{
			
		}
		else if (action_skillid == 319 || action_skillid == 320 || action_skillid == 321 
		         || action_skillid == 322 || action_skillid == 323 || action_skillid == 334 || action_skillid == 335 || action_skillid == 336) // 공작지원스킬_아군기체지원
		{
			// Acts on exactly one tick: with action_end_tick 200, the ship prepares its exit warp
			// at server tick 196. If that tick is never processed here, the exit warp is not
			// prepared by this branch.
			if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3 && GenericSingleton<PlayInfo>.Instance.server_timeid == action_end_tick-4)
			{
				if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					PlaySpaceObject targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
					if (targetPlaySpaceObject != null)
					{
						// The exit uses the same (500,500) local offset as the teleport, and
						// EndTick then calls WarpIn.
						targetPlaySpaceObject.PrepareWarp(targetPlaySpaceObject.transform.localPosition + new Vector3(500, 500, 0), false);
					}
				}
			}
		}
		else if (action_skillid == 324) // 공작지원스킬_용병
		{
		}
		else if (action_skillid == 325) // 공작지원스킬_탈취
		{
		}
		else if (action_skillid == 326) // 공작지원스킬_불호령
		{
		}
		else if (action_skillid == 327) // 공작지원스킬_최대출력
		{
		}
		else if (action_skillid == 328) // 공작지원스킬_전부탈취해라
		{
		}
		else if (action_skillid == 329) // 공작지원스킬_비밀병기
		{
			// Targets are resolved again on every tick, so a unit that leaves its dictionary drops
			// out of the next volley.
			if (skillEffectAdjutantSecretWeapon != null)
			{
				PlaySpaceObject targetPlaySpaceObject = null;
				List<TargetPoint> targetPoints = new List<TargetPoint>();
				
				int target_count = action_target_unit_nos.Count;
				for (int i=0; i<target_count; i++)
				{
					targetPlaySpaceObject = null;
					if (action_target_owner_types[i] == 1)
					{
						if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 2)
					{
						if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					else if (action_target_owner_types[i] == 3)
					{
						if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
						{
							targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
						}
					}
					
					if (targetPlaySpaceObject != null)
					{
						TargetPoint targetPoint = targetPlaySpaceObject.GetWeaponTargetPoint();
						targetPoints.Add(targetPoint);
					}
				}
				
				// The weapon fires on every effect tick until EndTick calls Stop.
				skillEffectAdjutantSecretWeapon.Fire(targetPoints);
			}
		}
		else if (action_skillid == 330) // 공작지원스킬_숨겨진힘
		{
			// No effect field is involved, so this runs on every effect tick whenever the skill id
			// matches.
			PlaySpaceObject targetPlaySpaceObject = null;
			
			int target_count = action_target_unit_nos.Count;
			for (int i=0; i<target_count; i++)
			{
				targetPlaySpaceObject = null;
				if (action_target_owner_types[i] == 1)
				{
					if (playScript.attackerPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
					{
						targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[action_target_unit_nos[i]];
					}
				}
				else if (action_target_owner_types[i] == 2)
				{
					if (playScript.defensePlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
					{
						targetPlaySpaceObject = playScript.defensePlaySpaceObjects[action_target_unit_nos[i]];
					}
				}
				else if (action_target_owner_types[i] == 3)
				{
					if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[i]))
					{
						targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[i]];
					}
				}
				
				if (targetPlaySpaceObject != null)
				{
					// The card effect is passed as the raw float, not rounded as in the other
					// branches.
					targetPlaySpaceObject.NatsDamage(GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[action_id-1]);
				}
			}
		}
		else if (action_skillid == 331) // 공작지원스킬_추력강화
		{
			
		}
		else if (action_skillid == 332) // 공작지원스킬_이온화강화
		{
			
		}
		else if (action_skillid == 333) // 공작지원스킬_로라2년차
		{
			// Same single-tick exit timing as the support ship branch, four ticks before
			// action_end_tick.
			if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3 && GenericSingleton<PlayInfo>.Instance.server_timeid == action_end_tick-4)
			{
				if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					PlaySpaceObject targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
					if (targetPlaySpaceObject != null)
					{
						targetPlaySpaceObject.PrepareWarp(targetPlaySpaceObject.transform.localPosition + new Vector3(500, 500, 0), false);
					}
				}
			}
		}
		else if (action_skillid == 337) // 공작지원스킬_구급수리
		{
		}
		else if (action_skillid == 338) // 공작지원스킬_포탄 강화장갑
		{
			
		}
		else if (action_skillid == 339) // 공작지원스킬_미사일 강화장갑
		{
			
		}
		else if (action_skillid == 340) // 공작지원스킬_레이저 강화장갑
		{
			
		}
	}

	// end_tick
	public override void EndTick()
	{
		// The end step reverts buffs switched on in Prepare and brings support ships back through
		// WarpIn.
		base.EndTick();

		if (action_skillid == 301) // 공작지원스킬_홀로그램
		{
			// The hallucination is stopped on every live attacker, not only the role_type 1 units
			// that started it.
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				if (!playSpaceObject.Value.will_be_destroyed)
				{
					playSpaceObject.Value.HallucinationStop();
				}
			}
		}
		else if (action_skillid == 302) // 공작지원스킬_레이더교란
		{
			
		}
		else if (action_skillid == 303) // 공작지원스킬_요새화
		{
			
		}
		else if (action_skillid == 304) // 공작지원스킬_긴급쉴드
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				if (!playSpaceObject.Value.will_be_destroyed)
				{
					// A value of 0 clears the shield set from skill_power.
					playSpaceObject.Value.SetEmergencyShield(0);
				}
			}
		}
		else if (action_skillid == 305) // 공작지원스킬_공격용드론
		{
			
		}
		else if (action_skillid == 308) // 공작지원스킬_도발
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				if (!playSpaceObject.Value.will_be_destroyed)
				{
					// Aggravation is switched off on every live attacker.
					playSpaceObject.Value.Aggravation(false);
				}
			}
		}
		else if (action_skillid == 309) // 공작지원스킬_텔레포트
		{
			
		}
		else if (action_skillid == 312) // 공작지원스킬_포스필드
		{
			
		}
		else if (action_skillid == 313) // 공작지원스킬_예비대출격
		{
			
		}
		else if (action_skillid == 314) // 공작지원스킬_집게발
		{
			
		}
		else if (action_skillid == 315) // 공작지원스킬_핵
		{
			
		}
		else if (action_skillid == 316) // 공작지원스킬_반물질미사일
		{
			
		}
		else if (action_skillid == 317) // 공작지원스킬_다탄두미사일
		{
			
		}
		else if (action_skillid == 318) // 공작지원스킬_EMP미사일
		{
		}
		else if (action_skillid == 319 || action_skillid == 320 || action_skillid == 321 
		         || action_skillid == 322 || action_skillid == 323 || action_skillid == 334 || action_skillid == 335 || action_skillid == 336) // 공작지원스킬_아군기체지원
		{
			// The ship stays registered in neutralPlaySpaceObjects here. The self-destroy flag is
			// set again before WarpIn.
			if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3)
			{
				if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					PlaySpaceObject ship_playSpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
					if (ship_playSpaceObject != null)
					{
						ship_playSpaceObject.wait_for_self_destroy = true;
						ship_playSpaceObject.WarpIn();
					}
				}
			}
		}
		else if (action_skillid == 324) // 공작지원스킬_용병
		{
			
		}
		else if (action_skillid == 325) // 공작지원스킬_탈취
		{
			
		}
		else if (action_skillid == 326) // 공작지원스킬_불호령
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				if (!playSpaceObject.Value.will_be_destroyed)
				{
					// The fire order is ended on every live attacker, whatever its role_type.
					playSpaceObject.Value.EndFireOrder();
				}
			}
		}
		else if (action_skillid == 327) // 공작지원스킬_최대출력
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				// Uses the same id range as the enhancement in Prepare, but without the role_type
				// filter.
				if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.unitid >= 101 && playSpaceObject.Value.unitid <= 103)
				{
					playSpaceObject.Value.EndEnhance();
				}
			}
		}
		else if (action_skillid == 328) // 공작지원스킬_전부탈취해라
		{
		}
		else if (action_skillid == 329) // 공작지원스킬_비밀병기
		{
			if (skillEffectAdjutantSecretWeapon != null)
			{
				// Stops the weapon that EffectTick has been firing; nothing happens if Prepare
				// never created it.
				skillEffectAdjutantSecretWeapon.Stop();
			}
		}
		else if (action_skillid == 330) // 공작지원스킬_숨겨진힘
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				if (!playSpaceObject.Value.will_be_destroyed)
				{
					// The buff is cleared on every live attacker.
					playSpaceObject.Value.SetNatsBuff(false);
				}
			}
		}
		else if (action_skillid == 331) // 공작지원스킬_추력강화
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				// Ends the enhancement for unit ids 104 to 106.
				if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.unitid >= 104 && playSpaceObject.Value.unitid <= 106)
				{
					playSpaceObject.Value.EndEnhance();
				}
			}
		}
		else if (action_skillid == 332) // 공작지원스킬_이온화강화
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				// Ends the enhancement for unit ids 107 to 110.
				if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.unitid >= 107 && playSpaceObject.Value.unitid <= 110)
				{
					playSpaceObject.Value.EndEnhance();
				}
			}
		}
		else if (action_skillid == 333) // 공작지원스킬_로라2년차
		{
			// Same return sequence as the support ship branch, for the ship spawned with is_lora.
			if (action_target_unit_nos.Count == 1 && action_target_owner_types[0] == 3)
			{
				if (playScript.neutralPlaySpaceObjects.ContainsKey(action_target_unit_nos[0]))
				{
					PlaySpaceObject ship_playSpaceObject = playScript.neutralPlaySpaceObjects[action_target_unit_nos[0]];
					if (ship_playSpaceObject != null)
					{
						ship_playSpaceObject.wait_for_self_destroy = true;
						ship_playSpaceObject.WarpIn();
					}
				}
			}
		}
		else if (action_skillid == 337) // 공작지원스킬_구급수리
		{
		}
		else if (action_skillid == 338) // 공작지원스킬_포탄 강화장갑
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				// Reverts the cannon armor for the same 101 to 110 range, with no role_type
				// filter.
				if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.unitid >= 101 && playSpaceObject.Value.unitid <= 110)
				{
					playSpaceObject.Value.EndCannonDefenseUp();
				}
			}
		}
		else if (action_skillid == 339) // 공작지원스킬_미사일 강화장갑
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				// Reverts the missile armor for the same range.
				if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.unitid >= 101 && playSpaceObject.Value.unitid <= 110)
				{
					playSpaceObject.Value.EndMissileDefenseUp();
				}
			}
		}
		else if (action_skillid == 340) // 공작지원스킬_레이저 강화장갑
		{
			foreach (KeyValuePair<int, PlaySpaceObject> playSpaceObject in playScript.attackerPlaySpaceObjects)
			{
				// Reverts the laser armor for the same range.
				if (!playSpaceObject.Value.will_be_destroyed && playSpaceObject.Value.unitid >= 101 && playSpaceObject.Value.unitid <= 110)
				{
					playSpaceObject.Value.EndLaserDefenseUp();
				}
			}
		}
	}
	
	/// <summary>
	/// Only base.Cancel has an effect, because every skill branch below is empty. No buff, spawned
	/// ship or effect from Prepare is undone by this class when an action is cancelled.
	/// </summary>
	public override void Cancel()
	{
		base.Cancel();

		if (action_skillid == 301) // 공작지원스킬_홀로그램
		{
		}
		else if (action_skillid == 302) // 공작지원스킬_레이더교란
		{
			
		}
		else if (action_skillid == 303) // 공작지원스킬_요새화
		{
			
		}
		else if (action_skillid == 304) // 공작지원스킬_긴급쉴드
		{
			
		}
		else if (action_skillid == 305) // 공작지원스킬_공격용드론
		{
			
		}
		else if (action_skillid == 308) // 공작지원스킬_도발
		{
			
		}
		else if (action_skillid == 309) // 공작지원스킬_텔레포트
		{
			
		}
		else if (action_skillid == 312) // 공작지원스킬_포스필드
		{
			
		}
		else if (action_skillid == 313) // 공작지원스킬_예비대출격
		{
			
		}
		else if (action_skillid == 314) // 공작지원스킬_집게발
		{
			
		}
		else if (action_skillid == 315) // 공작지원스킬_핵
		{
			
		}
		else if (action_skillid == 316) // 공작지원스킬_반물질미사일
		{
			
		}
		else if (action_skillid == 317) // 공작지원스킬_다탄두미사일
		{
			
		}
		else if (action_skillid == 318) // 공작지원스킬_EMP미사일
		{
		}
		else if (action_skillid == 319 || action_skillid == 320 || action_skillid == 321 
		         || action_skillid == 322 || action_skillid == 323 || action_skillid == 334 || action_skillid == 335 || action_skillid == 336) // 공작지원스킬_아군기체지원
		{
		}
		else if (action_skillid == 324) // 공작지원스킬_용병
		{
		}
		else if (action_skillid == 325) // 공작지원스킬_탈취
		{
		}
		else if (action_skillid == 326) // 공작지원스킬_불호령
		{
		}
		else if (action_skillid == 327) // 공작지원스킬_최대출력
		{
		}
		else if (action_skillid == 328) // 공작지원스킬_전부탈취해라
		{
		}
		else if (action_skillid == 329) // 공작지원스킬_비밀병기
		{
		}
		else if (action_skillid == 330) // 공작지원스킬_숨겨진힘
		{
		}
		else if (action_skillid == 331) // 공작지원스킬_추력강화
		{
			
		}
		else if (action_skillid == 332) // 공작지원스킬_이온화강화
		{
			
		}
		else if (action_skillid == 333) // 공작지원스킬_로라2년차
		{
		}
		else if (action_skillid == 337) // 공작지원스킬_구급수리
		{
		}
		else if (action_skillid == 338) // 공작지원스킬_포탄 강화장갑
		{
			
		}
		else if (action_skillid == 339) // 공작지원스킬_미사일 강화장갑
		{
			
		}
		else if (action_skillid == 340) // 공작지원스킬_레이저 강화장갑
		{
		}
	}
}
