/*
 * Draws a piercing laser beam that stays anchored to a start transform, aims at a target and
 * damages every target point when fired. Init places it relative to the trail panel and plays
 * pointer tween group 1. Fix freezes the aim direction and plays group 2. Fire swaps the pointer
 * for the beam sprites and damages each non-null point. Update re-anchors the beam every frame and
 * rotates it toward the target. It destroys the object hitTime seconds after Fire, or, if Fire
 * never came, once the server time id passes end_tick.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserBeamPierce : MonoBehaviour {

	public GameObject objBeam10;
	public GameObject objBeam100;
	public GameObject objBeamPointer;
	
	private Transform worldOrigin;
	private float startTime;
	private Transform start;
	private Vector3 startPos;
	private Transform target;
	private Vector3 targetPos;
	private Vector3 dist;
	private float rotationTimer = 0f;
	private float damage;
    private int end_tick;

	private bool fix_dir;
	private bool hit;

    public float hitTime = 0.6f;

    private int attack_type = 3;

	/// <summary>
	/// Positions are stored as offsets from the trail panel, so the beam moves with the panel. The
	/// start offset has its z zeroed; the target offset keeps its z.
	/// </summary>
	public void Init(Transform _start, Transform _target, float _damage, int _end_tick) {
		if(UIManager.Instance.trTrailPanel == null) return;
		worldOrigin = UIManager.Instance.trTrailPanel;
		startTime = Time.time;
		
		start = _start;
		startPos = start.position - worldOrigin.position;
		startPos.z = 0;
		target = _target;
		targetPos = target.position - worldOrigin.position;

		damage = _damage;
        end_tick = _end_tick;
		objBeam10.SetActive(false);
		objBeam100.SetActive(false);
		objBeamPointer.SetActive(true);
		
		objBeam10.layer = worldOrigin.gameObject.layer;
		objBeam100.layer = worldOrigin.gameObject.layer;
		objBeamPointer.layer = worldOrigin.gameObject.layer;

		transform.position = worldOrigin.position + startPos;

		fix_dir = false;
		hit = false;

	
		// Only tweens tagged group 1 restart; every other tween on the pointer is disabled, so
		// only this phase's animation runs.
		UITweener[] tweens = objBeamPointer.GetComponentsInChildren<UITweener>();
		for(int i=0, imax=tweens.Length; i<imax; i++) {
			if(tweens[i].tweenGroup == 1) {
				tweens[i].ResetToBeginning();
				tweens[i].Play(true);
			} else {
				tweens[i].enabled = false;
			}
		}
	}
	/// <summary>
	/// Setting fix_dir stops Update from re-reading the target, so targetPos keeps its last value.
	/// startTime is reset here, but only Fire's reset is ever read.
	/// </summary>
	public void Fix() {
		fix_dir = true;
		startTime = Time.time;					
		
		UITweener[] tweens = objBeamPointer.GetComponentsInChildren<UITweener>();
		for(int i=0, imax=tweens.Length; i<imax; i++) {
			if(tweens[i].tweenGroup == 2) {
				tweens[i].ResetToBeginning();
				tweens[i].Play(true);
			} else {
				tweens[i].enabled = false;
			}
		}
	}
	/// <summary>
	/// Each non-null point takes damage at once with attack_type 3. Hit effects are parented to
	/// this beam's parent, so destroying the beam does not destroy them.
	/// </summary>
	public void Fire(List<TargetPoint> _targetPoints) {
		hit = true;
		startTime = Time.time;
		objBeam10.SetActive(true);
        objBeam100.SetActive(true);
		objBeamPointer.SetActive(false);

		for(int i=0, max=_targetPoints.Count; i<max; i++) {
			if(_targetPoints[i] != null) {
                _targetPoints[i].Damage(damage, 0f, 0f, attack_type);
				GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomLaserPierceHit", transform.parent.gameObject, false);
				obj.GetComponent<BuffEffectBoom>().Init(_targetPoints[i].transform, _targetPoints[i].transform.position, 1f);
				obj.layer = worldOrigin.gameObject.layer;
			}
		}
	}

	void Update () {
        if (start != null) {
			startPos = start.position - worldOrigin.position;
			startPos.z = 0;
		}
		transform.position = worldOrigin.position + startPos;
		if(!fix_dir){
			if(target != null) targetPos = target.position - worldOrigin.position;
		}
		// Both endpoints go through the beam's own world-to-local matrix, so dist is a local-space
		// direction matching the children's localRotation. Vector3.up is used as the sprites'
		// pointing axis.
		dist = transform.worldToLocalMatrix.MultiplyPoint3x4(worldOrigin.position + targetPos) - 
			transform.worldToLocalMatrix.MultiplyPoint3x4(worldOrigin.position + startPos);

		// Rotation is skipped when the endpoints are 1 unit apart or less, and it is throttled to
		// once every 0.05 s.
		if(dist.magnitude > 1f && rotationTimer < Time.time) {
			Quaternion rot = Quaternion.FromToRotation(Vector3.up, dist);
			objBeam10.transform.localRotation = rot;
			objBeam100.transform.localRotation = rot;
			objBeamPointer.transform.localRotation = rot;
			rotationTimer = Time.time + 0.05f;
		}

		// After Fire, the lifetime is hitTime (0.6 s by default) counted from the Fire call;
		// before Fire, end_tick alone decides.
		if(hit) {
			if(startTime + hitTime < Time.time) {
				Destroy(gameObject);
			}
		} else {
            if(end_tick < GenericSingleton<PlayInfo>.Instance.server_timeid) {
				Destroy(gameObject);
			}
		}
	}

	public void Cancel() {
	}
}
