/*
 * A drone flies from a start point to a target space object, then keeps hopping around it,
 * sparking at the target's sprite units and dealing damage once per server tick until the skill's
 * end tick passes or the target dies. Init stores the target, tick range and attack, then calls
 * SetState(Approach). Update follows the target's current position for approachTime, switches to
 * Attack, and repeats a move-then-spark cycle. Positions are kept relative to the trail panel. The
 * object is deactivated rather than destroyed, and Init reactivates and resets it.
 */
using UnityEngine;
using System;

/// <summary>
/// 공격 드론 이펙트
/// </summary>
public class SkillEffectAttackDroneObject : SkillEffect
{
	public enum AttackState
	{
		Approach,						// 접근
		Attack,							// 공격 단계
	}

	public AttackState			attackState;

	public UISprite				spRobot;			// 로봇
	public Transform			trSparkPivot;
	public UISprite				spSpark;			// 스파크 이펙트

	private Transform			worldOrigin;

	/// <summary>
	/// 0.8 s approach; after that each attack cycle is 0.3 s moving to a new offset plus 0.5 s of
	/// spark.
	/// </summary>
	private float				approachTime = 0.8f;//날아가는 시간.
	private float				attackingMove = 0.3f;
	private float				attackingTime = 0.5f;//공격이펙트가 지속되는 시간.

	private float				startTime;
	private Vector3				startPos;

	//타겟 스페이스
	private Transform			target;
	private Vector3				targetPos;

	private Vector3				dist;
	private Vector3				upDist;

	//타겟 스페이스오브젝트
	private PlaySpaceObject trgtSpaceObj;

	//스킬사용기간동안 데미지
	private Int32				skill_start_tick;
	private Int32				skill_end_tick;
	private Int32				attack;
	/// <summary>
	/// 0 means no damage yet; otherwise it holds the server_timeid of the last hit, so damage lands
	/// once per tick.
	/// </summary>
	private Int32				last_attack_tick= 0;//마지막데미지 준 시간.

	private Boolean				attacking;
	private float				attackingTimer;
	/// <summary>
	/// Offset from the target's position, interpolated from attackingStartPos to attackingEndPos,
	/// where the end is the chosen sprite unit's offset from the target object.
	/// </summary>
	private Vector3				attackingPos;
	private Vector3				attackingStartPos;
	private Vector3				attackingEndPos;
	
	/// <summary>
	/// 스킬 효과 초기화
	/// </summary>
	public void Init(Vector3 _startPos, PlaySpaceObject _targetSpaceObject, Int32 _skill_start_tick, Int32 _skill_end_tick, Int32 _attack)
	{
		if (UIManager.Instance.trTrailPanel == null)	return;//인게임 화면이 아님

		worldOrigin = UIManager.Instance.trTrailPanel;

		trgtSpaceObj	= _targetSpaceObject;//타겟!

		skill_start_tick= _skill_start_tick;
		skill_end_tick	= _skill_end_tick;
		attack			= _attack;
		last_attack_tick= 0;

		startTime = Time.time;
		// Start and target are both stored relative to the trail panel.
		startPos = _startPos - worldOrigin.position;

		target = trgtSpaceObj.transform;
		targetPos = target.position - worldOrigin.position;
		
		attacking = false;
		attackingTimer = 0;
		attackingPos = Vector3.zero;
		attackingStartPos = Vector3.zero;
		attackingEndPos = Vector3.zero;

		spRobot.gameObject.layer = worldOrigin.gameObject.layer;
		spSpark.gameObject.layer = worldOrigin.gameObject.layer;

		gameObject.SetActive(true);

		SetState(AttackState.Approach);
	}

	/// <summary>
	/// 상태 읽어오기
	/// </summary>
	public AttackState GetState()
	{
		return attackState;
	}

	/// <summary>
	/// 상태 전환
	/// 접근(Approach) ==> 공격(Attack)
	/// </summary>
	public void SetState(AttackState _attackState)
	{
		attackState = _attackState;

		if (attackState == AttackState.Approach)
		{
			spRobot.gameObject.SetActive(true);
			spSpark.gameObject.SetActive(false);

			dist = targetPos - startPos;

			transform.position = worldOrigin.position + startPos;
			transform.localRotation = Quaternion.identity;
		}
		else if (attackState == AttackState.Attack)
		{
			spRobot.gameObject.SetActive(true);
			spSpark.gameObject.SetActive(false);
			attacking = false;
			attackingTimer = Time.time;
			attackingPos = Vector3.zero;

			SpriteUnit _spriteUnit = null;
			if (trgtSpaceObj != null) _spriteUnit = trgtSpaceObj.GetRandomSpriteUnit();//공격대상지정
			// With no target or no sprite unit, both ends are zero and the drone sits on the
			// target centre.
			if (_spriteUnit != null) {
				attackingStartPos = Vector3.zero;
				attackingEndPos = _spriteUnit.transform.position - trgtSpaceObj.transform.position;
			} else {
				attackingStartPos = Vector3.zero;
				attackingEndPos = Vector3.zero;
			}
			transform.position = worldOrigin.position + targetPos + attackingPos;
			transform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// 갱신 - approach ==> attack
	/// </summary>
	private void Update()
	{
		if (attackState == AttackState.Approach)
		{
			if (startTime + approachTime > Time.time)
			{
				if (target != null)
				{
					// Re-read every frame so the drone follows a moving target.
					targetPos = target.position - worldOrigin.position;
				}

				dist = targetPos - startPos;

				transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / approachTime;
				transform.localRotation = Quaternion.identity;
			}
			else
			{
				SetState(AttackState.Attack);
			}
		}
		else if (attackState == AttackState.Attack)
		{
			// Attack continues while the server tick is at or before skill_end_tick; once past it
			// the drone is hidden.
			if (skill_end_tick >= GenericSingleton<PlayInfo>.Instance.server_timeid)
			{
				if (target != null)
				{
					targetPos = target.position - worldOrigin.position;
				}

				if (attacking)
				{
					//공격이펙트 유지시간동안 setActive.
					if (attackingTimer + attackingTime > Time.time) {
					} else {
						spSpark.gameObject.SetActive(false);
						//공격대상지정
						SpriteUnit _spriteUnit = null;
						if (trgtSpaceObj != null) _spriteUnit = trgtSpaceObj.GetRandomSpriteUnit();
						if (_spriteUnit != null) {
							// The next move starts from the current offset; when no unit is found
							// the drone stays where it is.
							attackingStartPos = attackingPos;
							attackingEndPos = _spriteUnit.transform.position - trgtSpaceObj.transform.position;
						} else {
							attackingStartPos = attackingPos;
							attackingEndPos = attackingPos;
						}
						attackingTimer = Time.time;
						attacking = false;
					}
				}
				else
				{
					//공격위치로 움직이는 시간.
					if (attackingTimer + attackingMove > Time.time) {
						attackingPos = attackingStartPos + (attackingEndPos - attackingStartPos) * (Time.time - attackingTimer) / attackingMove;
					} else {
						//드론위치에서 공격.
						spSpark.gameObject.SetActive(true);
						// Integer Random.Range excludes its max, so x is -10..9 and the spark
						// rotation is 120..239 degrees about z.
						trSparkPivot.transform.localPosition = new Vector3(UnityEngine.Random.Range(-10, 10), 8, 0);
						trSparkPivot.transform.localRotation = UnityEngine.Quaternion.AngleAxis(UnityEngine.Random.Range(120, 240), Vector3.forward);
						attackingTimer = Time.time;
						attacking = true;
					}
				}

				transform.position = worldOrigin.position + targetPos + attackingPos;

				float ratio = 0.6f;//0.6초동안 연출.
				float progressRatio = (Time.time - startTime) / ratio;
				Int32 sprite_length = 4;//spark 갯수.
				// Frames cycle 1..4 every 0.6 s counted from Init; 1.0 s gives progress 1.667,
				// index 7, then 7 % 4 + 1 = 4.
				Int32 sprite_index = (Int32)(progressRatio * sprite_length + 1);
				if (sprite_index < 1) sprite_index = 1;
				sprite_index = sprite_index % sprite_length + 1;
				spSpark.spriteName = "drone_attack_hit_" + string.Format("{0:00}", sprite_index);

				//데미지잔잔하게.
				if (last_attack_tick == 0 || last_attack_tick != GenericSingleton<PlayInfo>.Instance.server_timeid)
				{
					// Damage is applied at most once per server tick, at the drone's current world
					// position.
					last_attack_tick = GenericSingleton<PlayInfo>.Instance.server_timeid;
					if (trgtSpaceObj != null) {
						trgtSpaceObj.Damage(attack, 0f, 0f, 0, transform.position);
					}
				}

				// Hidden as soon as the target is missing or its alive value is below 1.
				if (trgtSpaceObj == null || trgtSpaceObj.alive < 1) {
					gameObject.SetActive(false);
				}
			} else {
				gameObject.SetActive(false);
			}
		}
	}
}
