/*
 * Plays a missile carrier that flies from an offset start point toward a target and then splits
 * into separate rockets. Init maps the target point into positions relative to the trail panel,
 * places the sprites, starts the trail and calls Update once. Update moves the body in two
 * straight legs: to a point three quarters of the way over warpTime, then on to the target over
 * ignitionTime, swapping sprites and restarting tweens once when the second leg begins. Fire
 * spawns one MissileRocket per non-null target point, and the effect destroys itself when both
 * legs are over.
 */
using UnityEngine;
using System.Collections.Generic;
using Xft;

public class SkillEffectTacticalMultiMissile : SkillEffect
{
	/// <summary>
	/// Seconds for the first leg, from startPos to ignitionPos.
	/// </summary>
	public float warpTime = 3.0f;
	/// <summary>
	/// Seconds for the second leg, from ignitionPos to targetPos; the effect is destroyed after
	/// warpTime + ignitionTime.
	/// </summary>
	public float ignitionTime = 1.0f;
	public Transform trBulletParent;
	public Transform trBullet;
	public Transform trRocket;
	/// <summary>
	/// Offset in the parent's local space, added to the target point to get the start point.
	/// </summary>
	public Vector3 localStartPos = Vector3.zero;

	public GameObject objBulletBody;
	public UISprite spBulletBodyBoost;
	public UISprite spBulletBodyBoostFlare;
	public UISprite spRocketBody;
	public UISprite spRocketBodyBoost;
	public UISprite spAimPoint;
	public UISprite spWarpPoint;

	int attack_type = 2;
	/// <summary>
	/// Trail panel transform; stored positions are relative to its world position, so the effect
	/// follows the panel when it moves.
	/// </summary>
	Transform worldOrigin = null;
	float startTime;
	Vector3 startPos;
	Vector3 targetPos;
	/// <summary>
	/// Point three quarters of the way from startPos to targetPos, where the second leg begins.
	/// </summary>
	Vector3 ignitionPos;
	Vector3 dist;

	float damage;

	XWeaponTrail rocketTrail;
	bool ignition;

	public void Init(Vector3 _targetSpaceLocalPos, float _damage)
	{
		if (UIManager.Instance.trTrailPanel == null)
		{
			return;
		}

		worldOrigin = UIManager.Instance.trTrailPanel;

		startTime = Time.time;

		// Both points go through the parent's local-to-world matrix and are then stored relative
		// to worldOrigin.
		targetPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
		startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;
		// Example: startPos (0,0,0) and targetPos (100,0,0) give ignitionPos (75,0,0).
		ignitionPos = targetPos*0.75f + startPos*0.25f;
		dist = targetPos - startPos;

		transform.position = worldOrigin.position + targetPos;
		// Turns the whole effect so its local up axis points from the start point toward the
		// target.
		transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);

		trBulletParent.position = worldOrigin.position + startPos;

		spWarpPoint.transform.position = worldOrigin.position + startPos;
		spWarpPoint.transform.rotation = Quaternion.identity;
		spAimPoint.transform.rotation = Quaternion.identity;

		damage = _damage;

		objBulletBody.SetActive(true);
		spBulletBodyBoost.gameObject.SetActive(false);
		spBulletBodyBoostFlare.gameObject.SetActive (false);
		spRocketBody.gameObject.SetActive(true);
		spRocketBodyBoost.gameObject.SetActive(true);
		spAimPoint.gameObject.SetActive(true);
		spWarpPoint.gameObject.SetActive(true);

		// Puts the visible parts on the trail panel's layer so they render with it.
		objBulletBody.layer = worldOrigin.gameObject.layer;
		spAimPoint.gameObject.layer = worldOrigin.gameObject.layer;
		spRocketBody.gameObject.layer = worldOrigin.gameObject.layer;
		spWarpPoint.gameObject.layer = worldOrigin.gameObject.layer;

		//2015.07.20 - [2차] 전술무기 - 퀀텀 미사일 연출 추가
		rocketTrail = trRocket.Find("Trail").GetComponent<XWeaponTrail>();
		rocketTrail.Init(worldOrigin);
		rocketTrail.Activate();

		ignition = false;
		// An immediate Update places the body at its first-leg position before the first frame is
		// drawn.
		Update();
	}

	/// <summary>
	/// Each rocket starts at the body's current world position and carries the damage stored by
	/// Init. Null entries are skipped, and the body is then hidden so only the rockets stay
	/// visible.
	/// </summary>
	public void Fire(List<TargetPoint> _targetPoints)
	{
		int targetcount = _targetPoints.Count;

		GameObject objRocket;

		for (int i = 0; i < targetcount; ++i) {
			if (_targetPoints[i] != null)
			{
				objRocket = ResourceManager.Instance.CreateObject ("UnitsEffects", "MultiMissileRocket", transform.parent.gameObject);

				objRocket.GetComponent<MissileRocket>().Init(objBulletBody.transform.position, _targetPoints[i], damage);
			}
		}

		objBulletBody.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		// 도착위치로 이동.
		if (startTime + warpTime > Time.time)
		{
			dist = ignitionPos - startPos;
			// Straight-line blend: halfway through warpTime in the example above, the body is at
			// (37.5,0,0).
			trBulletParent.position = worldOrigin.position + startPos + dist*(Time.time - startTime)/warpTime;
			// Set again every frame so the root stays on the target while the panel moves.
			transform.position = worldOrigin.position + targetPos;
		}
		//발사!!
		else if (startTime + warpTime + ignitionTime > Time.time)
		{
			// The ignition flag makes the sound, sprite swap and tween restart run only on the
			// first frame of the second leg.
			if (!ignition)
			{
				ignition = true;

				SoundManager.Instance.PlayEffectSound("로켓 분리음", 1f, 0f, 0f);

				spAimPoint.gameObject.SetActive(false);
				spWarpPoint.gameObject.SetActive(false);
				spBulletBodyBoost.gameObject.SetActive(true);
				spBulletBodyBoostFlare.gameObject.SetActive (true);
				spRocketBodyBoost.gameObject.SetActive(false);

				// 2015.07.20 - [2차] 전술무기 - 퀀텀 미사일 연출 추가
				rocketTrail.StopSmoothly(0.3f);

				// Searches inactive children too; only tweens in group 1 are reset and restarted.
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

			dist = targetPos - ignitionPos;
			// Time is counted from the end of the first leg, so the body leaves ignitionPos and
			// reaches targetPos at warpTime + ignitionTime.
			trBulletParent.position = worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / ignitionTime;
			transform.position = worldOrigin.position + targetPos;
		}
		else
		{
			// 2015.07.20 - [2차] 전술무기 - 퀀텀 미사일 연출 추가
			rocketTrail.Deactivate();

			// Rockets from Fire are created under transform.parent, so they are not destroyed with
			// this object.
			Destroy(gameObject);
		}
	}

	public void Cancel()
	{

	}
}
