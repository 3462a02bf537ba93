/*
 * Plays a three-phase missile effect in the trail panel's space. Init turns the target point,
 * given in the parent's local space, and an offset start point into positions relative to
 * worldOrigin. It puts the ignition point halfway between them, sets up the sprites and both
 * trails, then calls Update once. Update is driven by time: during warpTime the bullet moves from
 * start to ignition; during approachTime it runs the ignition visuals once and moves to the
 * target; during hitTime it plays the hit animation; after that the object destroys itself. Boom
 * applies damage on its own, apart from the animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEffectAdjutantAntimatterMissile : SkillEffect {
	public Transform	trBulletParent;
	public Transform	trBullet;
	public Transform	trRocket;
	public UISprite		spBulletBody;
	public UISprite		spBulletBodyBoost;
	public UISprite		spBulletBodyBoostFlare;
	public UISprite		spRocketBody;
	public UISprite		spRocketBodyBoost;
	public UISprite		spHit;
	public UISprite		spAimPoint;
	public UISprite		spWarpPoint;
	
	private Transform	worldOrigin;
	private float		startTime;
	private Vector3		startPos;
	private Vector3		targetPos;
	private Vector3		ignitionPos;
	private Vector3		dist;
	private float		damage;
	private Xft.XWeaponTrail	weaponTrail;
	private Xft.XWeaponTrail	rocketTrail;
	private bool		ignition;
	private bool		hit;

	public float		warpTime		= 1f;
	public float		approachTime	= 3f;
	public float		hitTime			= 2f;
	public Vector3		localStartPos	= Vector3.zero;
	/// <summary>
	/// Passed unchanged as the last argument of each Damage call in Boom.
	/// </summary>
	int attack_type = 5;	//공격유형

	public void Init(Vector3 _targetSpaceLocalPos, float _damage) {
		// Returns before setting any state when the panel is missing.
		if (UIManager.Instance.trTrailPanel == null) {
			return;
		}
		worldOrigin = UIManager.Instance.trTrailPanel;
		
		startTime			= Time.time;
		// Positions are stored as offsets from worldOrigin; adding worldOrigin.position back each
		// frame keeps them fixed relative to the panel. startPos is the target moved by
		// localStartPos in the parent's local space.
		targetPos			= transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
		startPos			= transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;
		// Midpoint of the flight path: startPos (0,10,0) and targetPos (0,0,0) give ignitionPos
		// (0,5,0).
		ignitionPos			= (targetPos + startPos) * 0.5f;
		dist				= targetPos - startPos;
		
		
		transform.position	= worldOrigin.position + targetPos;
		
		// Points the object's up axis along the flight direction. The marker sprites below get
		// identity rotation so they stay upright.
		transform.localRotation	= Quaternion.FromToRotation(Vector3.up, dist);
		
		trBulletParent.position			= worldOrigin.position + startPos;
		
		spWarpPoint.transform.position	= worldOrigin.position + startPos;
		spWarpPoint.transform.rotation	= Quaternion.identity;
		spAimPoint.transform.rotation	= Quaternion.identity;
		spHit.transform.rotation		= Quaternion.identity;
		
		damage							= _damage;
		
		spBulletBody.gameObject.SetActive(true);
		spBulletBodyBoost.gameObject.SetActive(false);
		spBulletBodyBoostFlare.gameObject.SetActive(false);
		spRocketBody.gameObject.SetActive(true);
		spRocketBodyBoost.gameObject.SetActive(true);
		spHit.gameObject.SetActive(false);
		spAimPoint.gameObject.SetActive(true);
		spWarpPoint.gameObject.SetActive(true);
		// Puts the sprites on the same layer as the panel.
		spBulletBody.gameObject.layer	= worldOrigin.gameObject.layer;
		spHit.gameObject.layer	= worldOrigin.gameObject.layer;
		spAimPoint.gameObject.layer	= worldOrigin.gameObject.layer;
		spRocketBody.gameObject.layer	= worldOrigin.gameObject.layer;
		spWarpPoint.gameObject.layer	= worldOrigin.gameObject.layer;
		
		// Both trBullet and trRocket need a child named "Trail" holding an XWeaponTrail.
		weaponTrail	= trBullet.Find("Trail").GetComponent<Xft.XWeaponTrail>();
		weaponTrail.Init(worldOrigin);
		weaponTrail.Deactivate();
		rocketTrail	= trRocket.Find("Trail").GetComponent<Xft.XWeaponTrail>();
		rocketTrail.Init(worldOrigin);
		rocketTrail.Activate();
		
		ignition			= false;
		hit					= false;
		
		// Runs the placement logic at once, so the bullet is positioned before the first regular
		// Update.
		Update();
	}

	/// <summary>
	/// Deals the stored damage to each non-null TargetPoint and skips null entries; an empty list
	/// does nothing.
	/// </summary>
	public void Boom(List<TargetPoint> _targetPoints) {
		for (int i = 0, imax = _targetPoints.Count; i < imax; ++i) {
			if (_targetPoints[i] != null) {
				_targetPoints[i].Damage(damage, 0f, 0f, attack_type);
			}
		}
	}

	void Update() {
		// First phase, linear from startPos to ignitionPos: with warpTime 1, half a second in, the
		// bullet is halfway there.
		if (startTime + warpTime > Time.time) {
			dist				= ignitionPos - startPos;
			
			trBulletParent.position			= worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;
			
			transform.position	= worldOrigin.position + targetPos;
		} else if (startTime + warpTime + approachTime > Time.time) {
			// The ignition flag makes the stage switch, sound and tween restart run only once.
			if (ignition == false) {
				ignition = true;
				
				SoundManager.Instance.PlayEffectSound("로켓 분리음", 1f, 0f, 0f);
				
				spBulletBodyBoost.gameObject.SetActive(true);
				spBulletBodyBoostFlare.gameObject.SetActive(true);
				spRocketBodyBoost.gameObject.SetActive(false);
				
				weaponTrail.Activate();
				rocketTrail.StopSmoothly(0.3f);
				UITweener[]	tweens = trRocket.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, imax = tweens.Length; i < imax; ++i) {
					if (tweens[i].tweenGroup == 1) {
						tweens[i].ResetToBeginning();
						tweens[i].enabled	= true;
					}
				}
			}
			
			dist				= targetPos - ignitionPos;
			
			// With the defaults warpTime 1 and approachTime 3, at 2.5 seconds the factor is 0.5,
			// so the bullet is halfway from ignition to target.
			trBulletParent.position			= worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / approachTime;
			
			transform.position	= worldOrigin.position + targetPos;
		} else if (startTime + warpTime + approachTime + hitTime > Time.time) {
			if (hit == false) {
				hit = true;

				SoundManager.Instance.PlayEffectSound("반물질 전략핵 미사일 명중음", 1f, 0f, 0f);
				
				spBulletBody.gameObject.SetActive(false);
				spRocketBody.gameObject.SetActive(false);
				spHit.gameObject.SetActive(true);
				spAimPoint.gameObject.SetActive(false);
				spWarpPoint.gameObject.SetActive(false);
				
				weaponTrail.StopSmoothly(0.3f);
				rocketTrail.Deactivate();
			}
			
			transform.position	= worldOrigin.position + targetPos;

			// delta goes from 0 to 1 over hitTime, and the index is truncated and clamped to
			// 1..18; delta 0.5 gives 10, so boom_anti_10.
			float	delta = 1f - (startTime + warpTime + approachTime + hitTime - Time.time) / hitTime;
			int		index = (int)(delta * 18 + 1);
			if (index < 1)				index = 1;
			if (index > 18)				index = 18;
			spHit.spriteName = "boom_anti_" + string.Format("{0:00}", index);
		} else {
			// Reached after warpTime + approachTime + hitTime, which is 6 seconds with the
			// defaults.
			weaponTrail.Deactivate();
			Destroy(gameObject);
		}
	}

	public void Cancel() {
	}
}
