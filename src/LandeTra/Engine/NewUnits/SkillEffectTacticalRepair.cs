/*
 * Plays a repair rocket that flies from an offset start point onto a target point and then sends
 * out repair drones. Init maps the target point into positions relative to the trail panel, places
 * the rocket and markers, starts its trail and runs Update once. Update moves the rocket in a
 * straight line to targetPos over warpTime. During hitTime it drifts a further tenth of the flight
 * vector while group-1 tweens restart once, and then it stops the trail and destroys itself. Fire
 * creates one drone per non-null target, starting at this effect's position with the stored repair
 * amount.
 */
using UnityEngine;
using System.Collections.Generic;
using Xft;

public class SkillEffectTacticalRepair : SkillEffect
{
	/// <summary>
	/// Seconds the rocket takes to travel from startPos to targetPos.
	/// </summary>
	public float warpTime = 4f;
	/// <summary>
	/// Seconds of the drift after arrival; the effect is destroyed once warpTime + hitTime have
	/// passed.
	/// </summary>
	public float hitTime = 1f;
	public Transform trRocket;
	public Vector3 localStartPos = Vector3.zero;

	public UISprite spRocketBody;
	public UISprite spAimPoint;
	public UISprite spWarpPoint;

	Transform worldOrigin = null;
	float startTime;
	Vector3 startPos;
	Vector3 targetPos;
	Vector3 dist;

	XWeaponTrail rocketTrail;

	/// <summary>
	/// Set on the first frame after warpTime so the arrival changes run only once.
	/// </summary>
	bool hit;
	/// <summary>
	/// Repair amount given to every drone that Fire creates.
	/// </summary>
	int repair;

	/// <summary>
	/// Drones from the latest Fire call; the list is cleared at the start of each call.
	/// </summary>
	protected List<SkillEffectTacticalRepairDroneObject> skillEffectTacticalRepairDroneObjects = new List<SkillEffectTacticalRepairDroneObject>();

	public void Init(Vector3 _targetSpaceLocalPos, int _repair)
	{
		if (UIManager.Instance.trTrailPanel == null)
		{
			return;
		}

		worldOrigin = UIManager.Instance.trTrailPanel;

		startTime = Time.time;

		// Both points go through the parent's local-to-world matrix and are stored relative to
		// worldOrigin, so each frame adds the panel's current position back.
		targetPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
		startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;
		dist = targetPos - startPos;

		transform.position = worldOrigin.position + targetPos;
		// Lines up the effect's up axis with the direction of flight.
		transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);

		trRocket.position = worldOrigin.position + startPos;

		spWarpPoint.transform.position = worldOrigin.position + startPos;
		spWarpPoint.transform.rotation = Quaternion.identity;
		spAimPoint.transform.rotation = Quaternion.identity;

		spRocketBody.gameObject.SetActive(true);
		spAimPoint.gameObject.SetActive(true);
		spWarpPoint.gameObject.SetActive(true);

		spRocketBody.gameObject.layer = worldOrigin.gameObject.layer;
		spAimPoint.gameObject.layer = worldOrigin.gameObject.layer;
		spWarpPoint.gameObject.layer = worldOrigin.gameObject.layer;

		// 2015.07.20 - [2차] 수리기 - 드론 스킬 연출 추가
		rocketTrail = trRocket.Find("Trail").GetComponent<XWeaponTrail>();
		rocketTrail.Init(worldOrigin);
		rocketTrail.Activate();

		hit = false;
		repair = _repair;

		// Places the rocket for the current time before the first frame is drawn.
		Update();
	}

	/// <summary>
	/// Drones are created under transform.parent rather than under this effect, so they keep
	/// running after it is destroyed. Each drone gets the skill's start and end ticks, which bound
	/// how long it repairs.
	/// </summary>
	public void Fire(List<PlaySpaceObject> _targetSpaceObjects, int _skill_start_tick, int _skill_end_tick)
	{
		// 2015.07.20 - [2차] 수리기 - 드론 스킬 연출 추가
		skillEffectTacticalRepairDroneObjects.Clear();

		GameObject objDrone;
		SkillEffectTacticalRepairDroneObject skillEffectTacticalRepairDroneObject;
		
		for (int i = 0, imax = _targetSpaceObjects.Count; i < imax; ++i) {
			if (_targetSpaceObjects[i] != null)
			{
				objDrone = ResourceManager.Instance.CreateObject ("UnitsEffects", "SkillEffectTacticalRepairDroneObject", transform.parent.gameObject);
				
				skillEffectTacticalRepairDroneObject = objDrone.GetComponent<SkillEffectTacticalRepairDroneObject>();
				// transform.position is pinned to the target point, so drones start where the
				// rocket lands.
				skillEffectTacticalRepairDroneObject.Init(transform.position, _targetSpaceObjects[i], _skill_start_tick, _skill_end_tick, repair);

				skillEffectTacticalRepairDroneObjects.Add(skillEffectTacticalRepairDroneObject);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// 도착위치로 이동.
		if (startTime + warpTime > Time.time)
		{
			dist = targetPos - startPos;
			// Example: startPos (0,0,0), targetPos (0,200,0) and warpTime 4 put the rocket at
			// (0,50,0) after 1 second.
			trRocket.position = worldOrigin.position + startPos + dist*(Time.time - startTime)/warpTime;
			transform.position = worldOrigin.position + targetPos;
		}
		else if (startTime + warpTime + hitTime > Time.time)
		{
			if (!hit)
			{
				hit = true;

				spAimPoint.gameObject.SetActive(false);
				spWarpPoint.gameObject.SetActive(false);

				// 2015.07.20 - [2차] 수리기 - 드론 스킬 연출 추가
				rocketTrail.StopSmoothly(0.3f);

				UITweener[] tweens = trRocket.GetComponentsInChildren<UITweener>(true);
				
				for (int i = 0, imax = tweens.Length; i < imax; ++i)
				{
					if(tweens[i].tweenGroup == 1)
					{
						tweens[i].ResetToBeginning();
						tweens[i].enabled = true;
					}
				}
			}

			// A tenth of the flight vector: in the example the rocket drifts from (0,200,0) to
			// (0,220,0) over hitTime.
			dist = (targetPos - startPos)*0.1f;
			trRocket.position = worldOrigin.position + targetPos + dist*(Time.time - startTime - warpTime)/hitTime;
			transform.position = worldOrigin.position + targetPos;
		}
		else
		{
			// 2015.07.20 - [2차] 수리기 - 드론 스킬 연출 추가
			rocketTrail.Deactivate();

			// The drones are not children of this object, so destroying it leaves them running.
			Destroy(gameObject);
		}
	}

	public void Cancel()
	{
		
	}
}
