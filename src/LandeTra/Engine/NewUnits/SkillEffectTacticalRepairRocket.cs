/*
 * Animates one repair drone that flies to a target object and repairs it while the skill lasts.
 * Init stores the target, the tick range and the repair amount, makes positions relative to the
 * trail panel and enters Approach. In Approach, Update follows the moving target and reaches it in
 * a straight line over approachTime, then switches to Repair through SetState. In Repair the drone
 * takes turns gliding to a random sprite unit's offset over repairingMove and showing a spark for
 * repairingTime. It calls Repair on the target at most once per server tick and hides itself when
 * the end tick has passed or the target dies.
 */
using UnityEngine;

// 2015.07.20 - [2차] 수리기 - 드론 스킬 연출 추가
public class SkillEffectTacticalRepairDroneObject : SkillEffect
{
	/// <summary>
	/// Approach is the flight toward the target; Repair is the loop of moving and sparking on it.
	/// </summary>
	public enum RepairState
	{
		Approach,
		Repair,
	}
	public RepairState repairState = RepairState.Approach;

	float approachTime = 0.8f;	// 발사된 상태에서 타겟을 향해 접근하는데 걸리는 시간
	float repairingMove = 0.3f;	// 수리 상태시 이동하는 시간
	float repairingTime = 0.5f;	// 수리 상태시 수리하는 시간

	public UISprite spRobot;
	public Transform trSparkPivot;
	public UISprite spSpark;

	Transform worldOrigin = null;
	float startTime;
	Vector3 startPos;
	Transform target;
	Vector3 targetPos;
	Vector3 dist;
	Vector3 upDist;

	PlaySpaceObject targetSpaceObject;
	int skill_start_tick;
	int skill_end_tick;

	int repair;

	/// <summary>
	/// Server tick of the last Repair call; 0 means no call has been made yet.
	/// </summary>
	int last_repair_tick;

	/// <summary>
	/// True during the spark phase, false while gliding to the next offset.
	/// </summary>
	bool repairing;
	float repairingTimer;				// 수리 동작을 갱신하는 타이머
	/// <summary>
	/// Offset from the target's position, not from worldOrigin.
	/// </summary>
	Vector3 repairingPos;				// 수리 동작을 실제 표현할 위치
	Vector3 repairingStartPos;			// 수리 동작으로 이동할 위치의 시작위치
	Vector3 repairingEndPos;			// 수리 동작으로 이동할 위치의 마지막위치

	public void Init(Vector3 _startPos, PlaySpaceObject _targetSpaceObject, int _skill_start_tick, int _skill_end_tick, int _repair)
	{
		if (UIManager.Instance.trTrailPanel == null)
		{
			return;
		}
		
		worldOrigin = UIManager.Instance.trTrailPanel;
		
		targetSpaceObject = _targetSpaceObject;
		skill_start_tick = _skill_start_tick;
		skill_end_tick = _skill_end_tick;

		
		repair = _repair;
		last_repair_tick = 0;

		startTime = Time.time;
		// Positions are stored relative to the trail panel so the drone moves with the panel.
		startPos = _startPos - worldOrigin.position;
		
		// The target's transform is read directly here, so a target must be given.
		target = targetSpaceObject.transform;
		targetPos = target.position - worldOrigin.position;
		repairing = false;
		repairingTimer = 0;
		repairingPos = Vector3.zero;
		repairingStartPos = Vector3.zero;
		repairingEndPos = Vector3.zero;
		
		spRobot.gameObject.layer = worldOrigin.gameObject.layer;
		spSpark.gameObject.layer = worldOrigin.gameObject.layer;

		// Reactivates the object, which Update deactivates when repairing ends.
		gameObject.SetActive(true);
		
		SetState(RepairState.Approach);
	}

	public RepairState GetState()
	{
		return repairState;
	}

	public void SetState(RepairState _repairState)
	{
		repairState = _repairState;

		if (repairState == RepairState.Approach)
		{
			spRobot.gameObject.SetActive(true);
			spSpark.gameObject.SetActive(false);

			// Approach restarts from the start point; Update works out dist again each frame as
			// the target moves.
			dist = targetPos - startPos;
			
			transform.position = worldOrigin.position + startPos;
			transform.localRotation = Quaternion.identity;
		}
		else if (repairState == RepairState.Repair)
		{
			spRobot.gameObject.SetActive(true);
			spSpark.gameObject.SetActive(false);

			// Repair begins with a glide, timed from now, from the target's centre toward a random
			// sprite unit, or stays at the centre when there is none.
			repairing = false;
			repairingTimer = Time.time;
			repairingPos = Vector3.zero;

			SpriteUnit spriteUnit = null;
			if (targetSpaceObject != null)
			{
				spriteUnit = targetSpaceObject.GetRandomSpriteUnit();
			}

			if (spriteUnit != null)
			{
				repairingStartPos = Vector3.zero;
				// The offset is the sprite unit's world position minus the target's, so it moves
				// with the target.
				repairingEndPos = spriteUnit.transform.position - targetSpaceObject.transform.position;
			}
			else
			{
				repairingStartPos = Vector3.zero;
				repairingEndPos = Vector3.zero;
			}

			transform.position = worldOrigin.position + targetPos + repairingPos;
			transform.localRotation = Quaternion.identity;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (repairState == RepairState.Approach)
		{
			// 도착위치로 이동.
			if (startTime + approachTime > Time.time)
			{
				if (target != null)
				{
					// The target is read again each frame so the drone follows it; the blend still
					// starts from the fixed startPos.
					targetPos = target.position - worldOrigin.position;
				}

				dist = targetPos - startPos;
				transform.position = worldOrigin.position + startPos + dist*(Time.time - startTime)/approachTime;
				transform.localRotation = Quaternion.identity;
			}
			else
			{
				SetState(RepairState.Repair);
			}
		}
		else if (repairState == RepairState.Repair)
		{
			// Repairing goes on up to and including skill_end_tick on the server clock.
			if (skill_end_tick >= PlayInfo.Instance.server_timeid)
			{
				if (target != null)
				{
					targetPos = target.position - worldOrigin.position;
				}

				if (repairing)
				{
					if (repairingTimer + repairingTime > Time.time)
					{
						// spark만 표시된 상태.
					}
					else
					{
						spSpark.gameObject.SetActive(false);

						SpriteUnit spriteUnit = null;
						if (targetSpaceObject != null)
						{
							spriteUnit = targetSpaceObject.GetRandomSpriteUnit();
						}

						if (spriteUnit != null)
						{
							// The next glide starts from the current offset so the motion has no
							// jump; with no sprite unit the drone stays where it is.
							repairingStartPos = repairingPos;
							repairingEndPos = spriteUnit.transform.position - targetSpaceObject.transform.position;
						}
						else
						{
							repairingStartPos = repairingPos;
							repairingEndPos = repairingPos;
						}

						repairingTimer = Time.time;
						repairing = false;
					}
				}
				else
				{
					if (repairingTimer + repairingMove > Time.time)
					{
						// Example: start (0,0,0), end (30,0,0) and repairingMove 0.3 give (15,0,0)
						// after 0.15 seconds.
						repairingPos = repairingStartPos + (repairingEndPos - repairingStartPos)*(Time.time - repairingTimer)/repairingMove;
					}
					else
					{
						spSpark.gameObject.SetActive(true);
						// The spark gets a random x from -10 to 9, because the integer
						// Random.Range excludes its maximum, and a random angle of 120 to 239
						// degrees about z.
						trSparkPivot.transform.localPosition = new Vector3(Random.Range(-10, 10), 8, 0);
						trSparkPivot.transform.localRotation = Quaternion.AngleAxis(Random.Range(120, 240), Vector3.forward);

						repairingTimer = Time.time;
						repairing = true;
					}
				}

				transform.position = worldOrigin.position + targetPos + repairingPos;

				float unitTime = 0.6f;
				float fNum = (Time.time - startTime)/unitTime;
				int numberSpriteCount = 4;
				// The frame number cycles 1 to 4 and moves on every 0.15 seconds: at 0.2 seconds
				// fNum is about 0.333, num = (int)2.333 = 2, and 2 % 4 + 1 = 3.
				int num = (int)(fNum*numberSpriteCount + 1);
				if (num < 1) {
					num = 1;
				}
				num = num%numberSpriteCount + 1;
				
				spSpark.spriteName = "BUILD EFFECT" + string.Format("{0:0}", num);
				
				// Repair runs on the first Repair frame and then only when server_timeid changes,
				// so several frames within one tick repair only once.
				if (last_repair_tick == 0 || last_repair_tick != PlayInfo.Instance.server_timeid)
				{
					last_repair_tick = PlayInfo.Instance.server_timeid;

					// 수리 실시.
					if (targetSpaceObject != null)
					{
						targetSpaceObject.Repair(repair);
					}
				}

				// Hides the drone once the target is gone or its alive value drops below 1.
				if (targetSpaceObject == null || targetSpaceObject.alive < 1)
				{
					gameObject.SetActive(false);
				}
			}
			else
			{
				// After the end tick the drone is hidden but not destroyed.
				gameObject.SetActive(false);
			}
		}
	}
}
