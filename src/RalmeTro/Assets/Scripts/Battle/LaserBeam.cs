/*
 * Fires a pooled one-shot laser. It plays a charge-up muzzle animation for prepareTime, then shows
 * a beam stretched from the firing transform to a TargetPoint, with a hit sprite, for hitTime.
 * Damage is applied once when the beam appears, and the object then returns to the pool. Init
 * stores both endpoints as offsets from the trail panel and marks the target with AddTemporalAim
 * for the charge time. Update tracks both endpoints every frame.
 */
using UnityEngine;

public class LaserBeam : MonoBehaviour
{
	public UISprite			spFire;
	public GameObject		objBeam10;
	public GameObject		objBeam100;
	public UISprite			spHit;

	private Transform 		worldOrigin;
	private float			startTime;

	private Transform		start;
	private Vector3			startPos;
	private Transform		target;
	private Vector3			targetPos;
	private Vector3			dist;

	private float			rotationTimer;

	private TargetPoint		targetPoint;
	private float			damage;

	private bool			hit;

	public float			prepareTime = 0.3f;
	public float			hitTime = 0.6f;

	/// <summary>
	/// Passed as the last argument to TargetPoint.Damage.
	/// </summary>
	private int				attack_type = 3;

	public string			prefabName = "LaserBeam";
	
	public void Init(Transform _start, TargetPoint _targetPoint, float _damage)
	{
		if(UIManager.Instance.trTrailPanel == null)
			return;

		worldOrigin = UIManager.Instance.trTrailPanel;

		targetPoint = _targetPoint;
		damage = _damage;

		startTime = Time.time;

		start = _start;
		startPos = start.position - worldOrigin.position;
		// Only the start offset has its z set to zero; the target offset keeps its z.
		startPos.z = 0.0f;

		// A TargetPoint without a parent is treated like a missing target, and the beam goes
		// straight back to the pool.
		if(_targetPoint != null && _targetPoint.transform.parent != null)
		{
			target = _targetPoint.transform;
			targetPos = target.position - worldOrigin.position;

			Show();
		}
		else
		{
			target = null;
			targetPos = startPos;
			
			HideForCaching();
			return;
		}



		spFire.alpha = 1.0f;
		// Show switched the beam objects on, so they are switched off again for the charge phase.
		objBeam10.SetActive(false);
		objBeam100.SetActive(false);
		spHit.alpha = 0.0f;
		
		spFire.gameObject.layer = worldOrigin.gameObject.layer;
		objBeam10.layer = worldOrigin.gameObject.layer;
		objBeam100.layer = worldOrigin.gameObject.layer;
		spHit.gameObject.layer = worldOrigin.gameObject.layer;
		
		transform.position = worldOrigin.position + startPos;

		spFire.spriteName = "laser_basic_fire_01";

		hit = false;

		if(targetPoint != null)
		{
			targetPoint.AddTemporalAim(prepareTime);
		}
	}
	
	void Update()
	{
		if(start != null)
		{
			startPos = start.position - worldOrigin.position;
			startPos.z = 0.0f;
		}
		
		if(target != null)
		{
			targetPos = target.position - worldOrigin.position;
		}

		if(startTime + prepareTime > Time.time)
		{
			transform.position = worldOrigin.position + startPos;

			float ratio = 1.0f - (startTime + prepareTime - Time.time) / prepareTime;

			// Six frames over prepareTime: at 0.15 s of 0.3, ratio is 0.5 and the index is
			// (int)4.0 = 4.
			int sprite_id = (int)(ratio * 6 + 1);
			if(sprite_id < 1) sprite_id = 1;
			if(sprite_id > 6) sprite_id = 6;
			spFire.spriteName = "laser_basic_fire_0" + sprite_id;
		}
		else if(startTime + prepareTime + hitTime > Time.time)
		{
			if(hit == false)
			{
				hit = true;
				spFire.alpha = 1.0f;
				objBeam10.SetActive(true);
				objBeam100.SetActive(true);
				spHit.alpha = 1.0f;
				
				if(targetPoint != null)
				{
					// Damage is applied exactly once, on the first frame after the charge phase.
					targetPoint.Damage(damage, 0, 0, attack_type);
				}
			}
			transform.position = worldOrigin.position + startPos;

			spHit.transform.position = worldOrigin.position + targetPos;

			// dist is measured in this object's local space, the same space as the localRotation
			// and localScale set on the beam objects below.
			dist = transform.worldToLocalMatrix.MultiplyPoint3x4(worldOrigin.position + targetPos) - transform.worldToLocalMatrix.MultiplyPoint3x4(worldOrigin.position + startPos);
			if(dist.magnitude > 1.0f && rotationTimer < Time.time)
			{
				// The beams' up axis is turned toward the target. Example: a distance of 250 gives
				// objBeam10 a y-scale of 25 while objBeam100 is capped at 1; a distance of 40
				// gives 4 and 0.4.
				Quaternion rotation = Quaternion.FromToRotation(Vector3.up, dist);
				objBeam10.transform.localRotation = rotation;
				objBeam100.transform.localRotation = rotation;
				
				objBeam10.transform.localScale = new Vector3(1.0f, dist.magnitude / 10.0f, 1.0f);
				if(dist.magnitude < 100.0f)
				{
					objBeam100.transform.localScale = new Vector3(1.0f, dist.magnitude / 100.0f, 1.0f);
				}
				else
				{
					objBeam100.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}

				// Limits the beam's rotation and length updates to at most once every 0.05 s.
				rotationTimer = Time.time + 0.05f;
			}

			// timer counts 0.05 s steps since the beam appeared. The fire sprite alternates: step
			// 0 gives fire_06, step 1 gives fire_05. The hit sprite cycles hit_02, hit_03, hit_01.
			float timer = (Time.time - startTime - prepareTime) / 0.05f;
			int spriteIndex = (int)timer + 1;
			spriteIndex = spriteIndex % 2;
			spFire.spriteName = "laser_basic_fire_0" + (5 + spriteIndex);

			int spriteIndex2 = (int)timer + 1;
			if(spriteIndex2 < 1) spriteIndex2 = 1;
			spriteIndex2 = (spriteIndex2 % 3) + 1;
			spHit.spriteName = "laser_hit_0" + spriteIndex2;
		}
		else
		{
			// Total lifetime is prepareTime + hitTime, 0.9 s with the defaults.
			HideForCaching();
		}
	}
	
	public void Show()
	{
		enabled = true;
		spFire.alpha = 1.0f;
		spHit.alpha = 1.0f;
		objBeam10.SetActive(true);
		objBeam100.SetActive(true);
	}
	
	public void Hide()
	{
		enabled = false;
		spFire.alpha = 0.0f;
		spHit.alpha = 0.0f;
		objBeam10.SetActive(false);
		objBeam100.SetActive(false);
	}
	
	public void HideForCaching()
	{
		ResourceManager.Instance.AddPoolingObject(gameObject, prefabName);
		Hide();
	}
}
