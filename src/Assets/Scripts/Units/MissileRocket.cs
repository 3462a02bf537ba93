/*
 * Flies a pooled rocket to a TargetPoint, damages it on arrival, plays a frame-by-frame explosion
 * and returns itself to the pool. Init marks the target as aimed for the flight time and starts
 * the trail. With no usable target, Init pools the rocket at once. Update follows the target's
 * live position along a straight line or, with fireUpDir, an upward-bulging curve. It then holds
 * the impact point, applies damage once and steps through boom_image_count sprites. The object is
 * hidden and disabled for reuse rather than destroyed.
 */
using UnityEngine;

public class MissileRocket : MonoBehaviour {

	//이동시간 + 명중시간

	public Transform	trBullet;
	public UISprite 	spBulletBody;
	public UISprite		spHit;
	
	private Transform	worldOrigin;
	private float 		startTime;
	private Vector3 	startPos;
	private Transform 	target;
	private Vector3 	targetPos;
	private Vector3 	dist;
	private Vector3 	upDist;
	
	private TargetPoint targetPoint;
	private float		damage;
	
	private bool		fireUpDir;
	
	private float		rotationTimer = 0f;
	
	private Xft.XWeaponTrail weaponTrail;

	public float movingTime = 1.2f;
	public float hitTime = 0.8f;
	public string boom_prefix = "boom_small_";
	public int boom_image_count = 10;

	private bool hit;
	private Vector3 hitPos;

    private int attack_type = 2;
	public string prefabName = "MissileRocket";

	public void Init(Vector3 _startPos, TargetPoint _targetPoint, float _damage, bool _fireUpDir = false) {
		if(UIManager.Instance.trTrailPanel == null) return;
		worldOrigin = UIManager.Instance.trTrailPanel;
		
		targetPoint = _targetPoint;
		damage = _damage;
		fireUpDir = _fireUpDir;
		startTime = Time.time;
		startPos = _startPos - worldOrigin.position;
		startPos.z = 0;
		// A null target, or one whose transform has no parent, is treated as gone: the rocket
		// pools itself with no damage and no trail.
		if (_targetPoint != null && _targetPoint.transform.parent != null) {
			target = _targetPoint.transform;
			targetPos = target.position - worldOrigin.position;
			Show();
		} else {
			target = null;
			targetPos = startPos;
			HideForCaching();
			return;
		}

		spBulletBody.alpha = 1f;
		spHit.alpha = 0f;

		spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
		spHit.gameObject.layer = worldOrigin.gameObject.layer;
		
		dist = targetPos - startPos;
		// upDist is the upward bulge of the curved path, set to 0.8 of the straight-line distance
		// at launch.
		upDist = Vector3.up * dist.magnitude * 0.8f;

		transform.position = worldOrigin.position + startPos;
		transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);

		weaponTrail = trBullet.Find("Trail").GetComponent<Xft.XWeaponTrail>();
		weaponTrail.Init(worldOrigin);
		weaponTrail.Activate();
		hit = false;

		// Lets TargetPoint.IsAimed report this target for the length of the flight.
		if(targetPoint != null) targetPoint.AddTemporalAim(movingTime);
	}
	void Update () {
		// Tracking continues in the hit phase, but hitPos is captured once, so the explosion stays
		// where the target was at impact.
		if(target != null) targetPos = target.position - worldOrigin.position;
		if(startTime + movingTime > Time.time) {
			if(!fireUpDir) {
				dist = targetPos - startPos;
				transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / movingTime;
				
				if(rotationTimer < Time.time) {
					transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
					rotationTimer = Time.time + 0.05f;
				}
			} else {
				float temp = (Time.time-startTime) / movingTime;
				dist = targetPos - startPos;
				// For t in 0..1 the position is start + dist·t² + upDist·(t³−2t²+t). The bulge
				// term is zero at t = 0 and t = 1; at t = 0.5 the offset is dist/4 + upDist/8.
				transform.position = worldOrigin.position + startPos + dist * temp * temp + upDist * (temp*temp*temp - 2*temp*temp + temp);

				if(rotationTimer < Time.time) {
					// This is the curve's derivative, so the rocket faces along its path; at t = 0
					// it points along upDist, straight up.
					transform.localRotation = Quaternion.FromToRotation(Vector3.up, 2 * dist * temp + upDist * (3*temp*temp - 4*temp + 1));
					rotationTimer = Time.time + 0.05f;
				}
			}
		} else if(startTime + movingTime + hitTime > Time.time) {
			if(!hit) {
				hit = true;
				spBulletBody.alpha = 0f;
				spHit.alpha = 1f;
				spHit.transform.rotation = Quaternion.identity;
				weaponTrail.StopSmoothly(0.3f);
				hitPos = targetPos;

				// Applied on the first hit-phase frame only, with attack_type 2.
				if(targetPoint != null) targetPoint.Damage(damage, 0f, 0f, attack_type);
				SoundManager.Instance.PlayEffectSound("미사일 적중음", 0.5f, 0f, 0.2f);
			}
			transform.position = worldOrigin.position + hitPos;
			
			float temp = 1 - (startTime + movingTime + hitTime - Time.time) / hitTime;
			// With 10 images, 0.4 s into a 0.8 s hit gives int(0.5*10+1) = 6, which selects
			// boom_small_06. The frame is clamped to 1..boom_image_count.
			int temp2 = (int)(temp * boom_image_count + 1f);
			if(temp2 < 1) temp2 = 1;
			if(temp2 > boom_image_count) temp2 = boom_image_count;

			spHit.spriteName = boom_prefix + string.Format("{0:00}", temp2);
		} else {
			weaponTrail.Deactivate();
			HideForCaching();
		}
	}
	public void Show() {
		enabled = true;
		spHit.alpha = 1f;
		spBulletBody.alpha = 1f;
	}
	public void Hide() {
		enabled = false;
		spHit.alpha = 0f;
		spBulletBody.alpha = 0f;
	}
	/// <summary>
	/// Hands the object to the pool under prefabName, then disables Update and hides the sprites;
	/// Show turns them back on when Init reuses it.
	/// </summary>
	public void HideForCaching() {
		ResourceManager.Instance.AddPoolingObject(gameObject, prefabName);
		Hide();
	}
}
