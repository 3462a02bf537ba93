/*
 * Animates a nuclear missile in three phases, all placed relative to the trail panel: aiming,
 * flight and explosion. Init hides every sprite, turns the missile toward the target and starts
 * its weapon trail. Until Fire is called, Update only moves the aim marker to targetPos, which
 * SetAimPos can change. Fire restarts the clock; the body then moves in a straight line over
 * movingTime and plays a 38-frame explosion over hitTime before destroying itself. Update never
 * applies damage; callers must call Boom for that.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissileNuclear : MonoBehaviour {

	//이동시간 + 명중시간

	public Transform trBullet;
	public UISprite spBulletBody;
	public UISprite spHit;
	public UISprite spAimPoint;
	
	private Transform worldOrigin;
	private float startTime;
	private Transform start;
	private Vector3 startPos;
	private Transform target;
	private Vector3 targetPos;
	private Vector3 dist;
	private float rotationTimer = 0f;
	
	private float damage;
	
	private Xft.XWeaponTrail weaponTrail;

	private bool fix_target_pos;
	private bool hit;

	public float movingTime = 1.2f;
	public float hitTime = 0.8f;

    private int attack_type = 4;

	public void Init(Transform _start, Transform _target, float _damage) {
		if(UIManager.Instance.trTrailPanel == null) return;
		worldOrigin = UIManager.Instance.trTrailPanel;
		startTime = Time.time;
		
		start = _start;
		startPos = start.position - worldOrigin.position;
		startPos.z = 0;
		target = _target;
		targetPos = target.position - worldOrigin.position;

		damage = _damage;

		spBulletBody.gameObject.SetActive(false);
		spHit.gameObject.SetActive(false);
		spAimPoint.gameObject.SetActive(false);

		spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
		spHit.gameObject.layer = worldOrigin.gameObject.layer;
		spAimPoint.gameObject.layer = worldOrigin.gameObject.layer;

		dist = targetPos - startPos;

		transform.position = worldOrigin.position + startPos;
		// Vector3.up is the sprite's nose, so this rotation points the missile at the target.
		transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);

		// The aim marker is kept unrotated so it stays upright whatever the missile's heading.
		spAimPoint.transform.rotation = Quaternion.identity;
		
		weaponTrail = trBullet.Find("Trail").GetComponent<Xft.XWeaponTrail>();
		weaponTrail.Init(worldOrigin);
		weaponTrail.Activate();
		fix_target_pos = false;
		hit = false;
	}
	/// <summary>
	/// Setting fix_target_pos ends the aiming phase in Update. The given world position becomes the
	/// impact point, and startTime restarts so the flight begins now.
	/// </summary>
	public void Fire(Vector3 _aimPos) {
		fix_target_pos = true;
		startTime = Time.time;
		
		spBulletBody.gameObject.SetActive(true);
		spHit.gameObject.SetActive(false);
		spAimPoint.gameObject.SetActive(true);

		targetPos = _aimPos - worldOrigin.position;
	}
	/// <summary>
	/// Changes only the target offset. Before Fire, Update moves the marker there each frame; after
	/// Fire, it also shifts the flight's end point.
	/// </summary>
	public void SetAimPos(Vector3 _aimPos) {
		spAimPoint.gameObject.SetActive(true);
		targetPos = _aimPos - worldOrigin.position;
	}
	/// <summary>
	/// Damages each non-null point once with attack_type 4 and zero extra damages, independent of
	/// the animation timing.
	/// </summary>
	public void Boom(List<TargetPoint> _targetPoints) {
		for(int i=0, max=_targetPoints.Count; i<max; ++i) {
			if(_targetPoints[i] != null) {
				_targetPoints[i].Damage(damage, 0f, 0f, attack_type);
			}
		}
	}

	void Update () {
        if (start != null) {
			startPos = start.position - worldOrigin.position;
			startPos.z = 0;
		}
		// Update never reads target, so the target transform supplies only the initial position.
		if(!fix_target_pos) {
			spAimPoint.transform.position = worldOrigin.position + targetPos;
		} else if(startTime + movingTime > Time.time) {
			dist = targetPos - startPos;
			// This is a linear path: 0.6 s into a 1.2 s flight, the missile sits at startPos +
			// dist/2. startPos still follows the start transform, so the path shifts if the
			// launcher moves.
			transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / movingTime;
			if(rotationTimer < Time.time) {
				transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
				rotationTimer = Time.time + 0.05f;
			}
			
			spAimPoint.transform.position = worldOrigin.position + targetPos;
			spAimPoint.transform.rotation = Quaternion.identity;
		} else if(startTime + movingTime + hitTime > Time.time) {
			// The hit flag makes this switch run only on the first frame after the flight ends.
			if(!hit) {
				hit = true;
				SoundManager.Instance.PlayEffectSound("핵 미사일 명중음", 1f, 0f, 0f);
				spBulletBody.gameObject.SetActive(false);
				spHit.gameObject.SetActive(true);
				spAimPoint.gameObject.SetActive(false);
				weaponTrail.StopSmoothly(0.3f);
				spHit.transform.rotation = Quaternion.identity;
			}
			transform.position = worldOrigin.position + targetPos;
			// temp is the fraction of hitTime that has passed. For example, 0.4 s into 0.8 s gives
			// temp 0.5, and int(0.5*38+1) = 20 selects boom_nuke_20. The frame is clamped to
			// 1..38.
			float temp = 1 - (startTime + movingTime + hitTime - Time.time) / hitTime;
			int temp2 = (int)(temp * 38f + 1f);
			if(temp2 < 1) temp2 = 1;
			if(temp2 > 38) temp2 = 38;
			spHit.spriteName = "boom_nuke_" + string.Format("{0:00}", temp2);
		} else {
			// Reached movingTime + hitTime after Fire (2.0 s by default); the trail is switched
			// off before the object is destroyed.
			weaponTrail.Deactivate();
			Destroy(gameObject);
		}
	}

	public void Cancel() {
	}
}
