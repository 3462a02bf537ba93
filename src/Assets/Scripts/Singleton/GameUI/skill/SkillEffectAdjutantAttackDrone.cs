/*
 * Plays a drone rocket effect. Init works out start and target positions relative to the trail
 * panel and sets up the sprites and the rocket trail. Update moves the rocket from start to target
 * over warpTime. It then hides the markers, restarts the group-1 tweens and drifts a little past
 * the target during hitTime, and finally destroys the object. Fire, separately, spawns one
 * SkillEffectAttackDroneObject for each non-null target.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEffectAdjutantAttackDrone : SkillEffect {
	public Transform	trRocket;
	public UISprite		spRocketBody;
	public UISprite		spAimPoint;
	public UISprite		spWarpPoint;
	/// <summary>
	/// Holds the objects spawned by the last Fire. Clear drops the references to earlier ones but
	/// leaves them in the scene.
	/// </summary>
	protected List<SkillEffectAttackDroneObject> skillEffectAttackDroneObjects = new List<SkillEffectAttackDroneObject>();
	
	private Transform	worldOrigin;
	private float		startTime;
	private Vector3		startPos;
	private Vector3		targetPos;
	private Vector3		dist;
	private Xft.XWeaponTrail	rocketTrail;
	private bool		hit;
	
	public float		warpTime		= 4f;
	public float		hitTime			= 1f;
	public Vector3		localStartPos	= Vector3.zero;

	public void Init(Vector3 _targetSpaceLocalPos) {
		// Returns before setting any state when the panel is missing.
		if (UIManager.Instance.trTrailPanel == null) {
			return;
		}
		worldOrigin = UIManager.Instance.trTrailPanel;
		
		startTime			= Time.time;
		// Stored as offsets from worldOrigin, as in the missile effect; startPos is the target
		// shifted by localStartPos in the parent's local space.
		targetPos			= transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
		startPos			= transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;
		dist				= targetPos - startPos;

		transform.position	= worldOrigin.position + targetPos;
		
		transform.localRotation	= Quaternion.FromToRotation(Vector3.up, dist);
		
		trRocket.position			= worldOrigin.position + startPos;
		
		spWarpPoint.transform.position	= worldOrigin.position + startPos;
		spWarpPoint.transform.rotation	= Quaternion.identity;
		spAimPoint.transform.rotation	= Quaternion.identity;
		
		spRocketBody.gameObject.SetActive(true);
		spAimPoint.gameObject.SetActive(true);
		spWarpPoint.gameObject.SetActive(true);
		spRocketBody.gameObject.layer	= worldOrigin.gameObject.layer;
		spAimPoint.gameObject.layer	= worldOrigin.gameObject.layer;
		spWarpPoint.gameObject.layer	= worldOrigin.gameObject.layer;
		
		rocketTrail	= trRocket.Find("Trail").GetComponent<Xft.XWeaponTrail>();
		rocketTrail.Init(worldOrigin);
		rocketTrail.Activate();

		hit			= false;
		
		// Runs the placement logic at once, so the rocket starts at startPos in this frame.
		Update();
	}

	public void Fire(List<PlaySpaceObject> _targetSpaceObjects, int _skill_start_tick, int _skill_end_tick, int _attack) {
		skillEffectAttackDroneObjects.Clear();
		for (int i = 0, imax = _targetSpaceObjects.Count; i < imax; ++i) {
			if (_targetSpaceObjects[i] != null) {
				// Each drone is created under this effect's parent and starts from
				// transform.position, which Init and Update keep pinned at the target.
				GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectAttackDroneObject", transform.parent.gameObject, false);
				SkillEffectAttackDroneObject skillEffectAttackDroneObject = obj.GetComponent<SkillEffectAttackDroneObject>();
				skillEffectAttackDroneObject.Init(transform.position, _targetSpaceObjects[i], _skill_start_tick, _skill_end_tick, _attack);
                skillEffectAttackDroneObjects.Add(skillEffectAttackDroneObject);
            }
		}
	}

	void Update() {
		if (startTime + warpTime > Time.time) {
			dist				= targetPos - startPos;
			
			// Linear flight: with the default warpTime 4, two seconds in, the rocket is halfway
			// from start to target.
			trRocket.position			= worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;
			
			transform.position	= worldOrigin.position + targetPos;
		} else if (startTime + warpTime + hitTime > Time.time) {
			if (hit == false) {
				hit = true;
				
				spAimPoint.gameObject.SetActive(false);
				spWarpPoint.gameObject.SetActive(false);
				rocketTrail.StopSmoothly(0.3f);
				UITweener[]	tweens = trRocket.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, imax = tweens.Length; i < imax; ++i) {
					if (tweens[i].tweenGroup == 1) {
						tweens[i].ResetToBeginning();
						tweens[i].enabled	= true;
					}
				}
			}
			
			// Overshoot of 10% of the start-to-target vector over hitTime: a 10-unit flight ends 1
			// unit past the target.
			dist				= (targetPos - startPos) * 0.1f;

			trRocket.position			= worldOrigin.position + targetPos + dist * (Time.time - startTime - warpTime) / hitTime;
			
			transform.position	= worldOrigin.position + targetPos;
		} else {
			// Reached after warpTime + hitTime, which is 5 seconds with the defaults.
			rocketTrail.Deactivate();
			Destroy(gameObject);
		}
	}

	public void Cancel() {
	}
}
