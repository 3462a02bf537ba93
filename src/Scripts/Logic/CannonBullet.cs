/*
 * Animates one pooled cannon shot from a launch point to a TargetPoint, applies its damage once on
 * arrival, then returns itself to the pool. Init stores positions relative to the trail panel's
 * transform, so the flight follows that panel if it moves. Update then runs three timed phases:
 * flight for movingTime, hit display for hitTime, then HideForCaching. Subclasses change the look
 * through InitHit, Hit, UpdateMove and UpdateHit. Show and Hide toggle enabled, so Update only
 * runs while a shot is live.
 */
using UnityEngine;

public class CannonBullet : MonoBehaviour {
	public Transform trBullet;
	public UISprite spBulletBody;
	public UISprite spHit;
	public Xft.XWeaponTrail weaponTrail;

	protected Transform worldOrigin;
	protected float startTime;				// 발사시작시간
	protected Vector3 startPos;				// 현재는 시작위치를 로컬위치로 하여서 움직이는 오브젝트를 쫓아가게 한다
	protected Transform target;
	protected Vector3 targetPos;
	protected Vector3 dist;

	TargetPoint targetPoint;
	float damage;
	float uranium_cannon_damage;
	float antimatter_cannon_damage;

	public float movingTime = 0.2f;			// 포탄발사시간
	public float hitTime = 0.8f;				// 총알 보여지고 터지는 시간

	bool hit = false;

	protected int attack_type = 1;		// 캐논=1(beam), 미사일=2(missile)

	public string prefabName = "CannonBullet";

	public void Init(Vector3 _startPos, TargetPoint _targetPoint, float _damage, float _uranium_cannon_damage, float _antimatter_cannon_damage) {
		if(UIManager.Instance.trTrailPanel == null) {
			return;
		}

		worldOrigin = UIManager.Instance.trTrailPanel;			// 씬에서 World 위치가 옮겨질 경우가 있어서

		targetPoint = _targetPoint;
		damage = _damage;
		uranium_cannon_damage = _uranium_cannon_damage;
		antimatter_cannon_damage = _antimatter_cannon_damage;

		startTime = Time.time;
		// Z is dropped so the shot travels in the panel's plane.
		startPos = _startPos - worldOrigin.position;
		startPos.z = 0.0f;

		// A target with no parent is treated as gone: the shot is pooled at once and no damage is
		// dealt.
		if(_targetPoint != null && _targetPoint.transform.parent != null) {
			target = _targetPoint.transform;
			targetPos = target.position - worldOrigin.position;
			Show();
		}
		else {
			target = null;
			targetPos = startPos;
			HideForCaching();
			return;
		}

		spBulletBody.alpha = 1.0f;
		spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
		if (uranium_cannon_damage > 0.0f) {
			spBulletBody.spriteName = "cannon_advanced";
		}
		else if (antimatter_cannon_damage > 0.0f) {
			spBulletBody.spriteName = "cannon_antimatter";
		}
		else {
			spBulletBody.spriteName = "cannon_basic";
		}

		dist = targetPos - startPos;

		transform.position = worldOrigin.position + startPos;
		transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);

		// This runs after Show, which made the hit sprite visible, so the hit sprite starts
		// hidden. It also runs after dist is computed, which subclasses read.
		InitHit();

		if(weaponTrail != null) {
			weaponTrail.Init(worldOrigin);
			weaponTrail.Activate();
		}

		hit = false;

		if(targetPoint != null) {
			targetPoint.AddTemporalAim(movingTime);
		}
	}

	public virtual void InitHit() {
			spHit.alpha = 0.0f;
			spHit.gameObject.layer = worldOrigin.gameObject.layer;
			if (uranium_cannon_damage > 0.0f) {
				spHit.spriteName = "cannon_advanced_hit";
			}
			else if (antimatter_cannon_damage > 0.0f) {
				spHit.spriteName = "cannon_antimatter_hit";
			}
			else {
				spHit.spriteName = "cannon_basic_hit";
			}
	}

	void Update() {
		if(target != null) {
			targetPos = target.position - worldOrigin.position;
		}

		// Example with the defaults 0.2 and 0.8: 0.1 s after launch the shot is halfway to the
		// target's current position. The hit phase runs from 0.2 s to 1.0 s, and after 1.0 s the
		// shot is pooled.
		if(startTime + movingTime > Time.time) {
			dist = targetPos - startPos;

			transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / movingTime;

			UpdateMove();
		}
		else if(startTime + movingTime + hitTime > Time.time) {
			// The flag makes Hit and the damage call happen once per shot, on the first frame of
			// the hit phase.
			if(hit == false) {
				hit = true;
				Hit();

				if(weaponTrail != null) {
					weaponTrail.StopSmoothly(0.3f);
				}

				if (targetPoint != null) {
					targetPoint.Damage(damage, uranium_cannon_damage, antimatter_cannon_damage, attack_type);
				}
			}

			UpdateHit();
		}
		else {
			if(weaponTrail != null) {
				weaponTrail.Deactivate();
			}

			HideForCaching();
		}
	}

	public virtual void Show() {
		enabled = true;

		spHit.alpha = 1.0f;
		spBulletBody.alpha = 1.0f;
	}

	public virtual void Hide() {
		enabled = false;

		spHit.alpha = 0.0f;
		spBulletBody.alpha = 0.0f;
	}

	public virtual void Hit() {
		spBulletBody.alpha = 0.0f;
		spHit.alpha = 1.0f;
	}

	public void HideForCaching() {
		ResourceManager.Instance.AddPoolingObject(this.gameObject, prefabName);
		Hide();
	}

	public virtual void UpdateMove() {
	}

	public virtual void UpdateHit() {
	}
}
