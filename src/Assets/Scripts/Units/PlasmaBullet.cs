/*
 * Moves a plasma shot in a straight line to a TargetPoint over movingTime, cycling six body
 * sprites on the way. It then damages the target once and plays an 11-frame hit animation. The
 * object is deactivated rather than destroyed, so Init can reactivate it for reuse, and Destroy
 * deactivates it early.
 */
using UnityEngine;

public class PlasmaBullet : MonoBehaviour {

	public UISprite		spBulletBody;
	public UISprite		spHit;
	
	protected Transform		worldOrigin;
	protected float 		startTime;
	protected Vector3 		startPos;
	protected Transform 	target;
	protected Vector3 		targetPos;
	protected Vector3 		dist;
	
	private TargetPoint targetPoint;
	private float		damage;

	public float movingTime = 0.5f;
	public float hitTime = 0.8f;

	private bool hit;

	public void Init(Vector3 _startPos, TargetPoint _targetPoint, float _damage) {
		if(UIManager.Instance.trTrailPanel == null) return;
		worldOrigin = UIManager.Instance.trTrailPanel;
		
		targetPoint = _targetPoint;
		damage = _damage;
		startTime = Time.time;
		startPos = _startPos - worldOrigin.position;
		startPos.z = 0;
		// A null or parentless target leaves target null and targetPos at the start point, so
		// Update moves the shot nowhere.
		if (_targetPoint != null && _targetPoint.transform.parent != null) {
			target = _targetPoint.transform;
			targetPos = target.position - worldOrigin.position;
		} else {
			target = null;
			targetPos = startPos;
			gameObject.SetActive(false);
		}

		spBulletBody.gameObject.SetActive(true);
		spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
		spBulletBody.spriteName = "cannon_plasma_01";
		spHit.gameObject.SetActive(false);
		spHit.gameObject.layer = worldOrigin.gameObject.layer;
		spHit.spriteName = "cannon_plasma_hit_01";

		dist = targetPos - startPos;
		
		transform.position = worldOrigin.position + startPos;
		transform.localRotation = Quaternion.identity;
		hit = false;

		// Lets TargetPoint.IsAimed report this target while the shot is in flight.
		if(targetPoint != null) targetPoint.AddTemporalAim(movingTime);

		gameObject.SetActive(true);
		SoundManager.Instance.PlayEffectSound("플라즈마 위성 발사음", 1f, 0f, 0.3f);
	}

	void Update () {
		if(target != null) targetPos = target.position - worldOrigin.position;
		if(startTime + movingTime > Time.time) {
			dist = targetPos - startPos;
			transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / movingTime;
			
			// 총알 이미지 교체
			float temp = 0.2f;
			// Body frames cycle every 0.2 s. At 0.1 s, temp2 = 0.5 and temp3 = int(0.5*6+1) = 4,
			// and the wrap 4%6+1 gives frame 05. Frame 01 appears only when temp3 reaches 6.
			float temp2 = (Time.time-startTime) / temp;
			int temp3 = (int)(temp2 * 6 + 1f);
			if(temp3 < 1) temp3 = 1;
			temp3 = temp3 % 6 + 1;
			spBulletBody.spriteName = "cannon_plasma_" + string.Format("{0:00}", temp3);
		} else if(startTime + movingTime + hitTime > Time.time) {
			if(!hit) {
				hit = true;
				spBulletBody.gameObject.SetActive(false);
				spHit.gameObject.SetActive(true);

				// Damage uses attack_type 0, and the reference is then cleared, so one shot
				// damages its target at most once.
				if(targetPoint != null) {
					targetPoint.Damage(damage, 0f, 0f, 0);
					targetPoint = null;
				}
			}
			float temp = 0.8f;
			// The hit animation runs over a fixed 0.8 s, whatever hitTime is. 0.4 s after arrival
			// gives int(0.5*11+1) = 6. Past frame 11, the hit sprite hides while the object stays
			// active until hitTime ends.
			float temp2 = (Time.time-startTime-movingTime) / temp;
			int temp3 = (int)(temp2 * 11 + 1f);
			if(temp3 < 1) temp3 = 1;
			if(temp3 <= 11) {
				spHit.spriteName = "cannon_plasma_hit_" + string.Format("{0:00}", temp3);
			} else {
				spHit.gameObject.SetActive(false);
			}
		} else {
			if(targetPoint != null) targetPoint = null;
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Ends the shot early, the same way the end of Update does; no damage is applied.
	/// </summary>
	public void Destroy() {
		if(targetPoint != null) targetPoint = null;
		gameObject.SetActive(false);
	}
}
