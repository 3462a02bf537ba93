/*
 * Runs a two-phase antimatter shot that destroys itself instead of returning to a pool. Init shows
 * a charge animation at the firing transform. The shot stays in that phase until Fire supplies a
 * target, or until PlayInfo's server_timeid passes end_tick, which destroys it. Fire restarts the
 * clock and shows the beam, a cannon sprite travelling along it and a hit sprite. After hitTime,
 * damage is applied once, split 25% and 75% across two Damage arguments, and the hit animation
 * plays on until boomTime, when the object is destroyed. GetFiringSpriteUnit returns the unit
 * passed to Init. Cancel clears the target, so no damage is applied if it runs first.
 */
using UnityEngine;

public class LaserBeamAntimatter : MonoBehaviour
{
	public UISprite			spReady;

	public UISprite			spFire;
	public GameObject		objBeam10;
	public GameObject		objBeam100;
	public UISprite			spHit;
	public UISprite			spCannon;

	private Transform 		worldOrigin;
	private float			startTime;

	private SpriteUnit		firingSpriteUnit;

	private Transform		start;
	private Vector3			startPos;
	private Transform		target;
	private Vector3			targetPos;
	private Vector3			dist;

	private float			rotationTimer;

	private TargetPoint		targetPoint;
	private float			damage;
	/// <summary>
	/// Compared with server_timeid only while the shot is still charging.
	/// </summary>
	private int				end_tick;

	/// <summary>
	/// False while charging; Fire sets it to true, and Update switches to the beam phase on that
	/// flag, not on a timer.
	/// </summary>
	private bool			prepared;
	private bool			hit;
	/// <summary>
	/// Ensures that the damage and the hiding of the beam happen only once.
	/// </summary>
	private bool			boom;

	/// <summary>
	/// The charge phase has no time limit of its own. prepareTime sets the speed of the charge
	/// animation and the aim duration passed to AddTemporalAim in Fire.
	/// </summary>
	public float			prepareTime = 1.0f;
	public float			hitTime = 0.3f;
	/// <summary>
	/// Both times are measured from Fire: the beam shows until hitTime (0.3 s), then the hit
	/// animation alone runs until boomTime (0.6 s).
	/// </summary>
	public float			boomTime = 0.6f;

	private int				attack_type = 1;

	public void Init(SpriteUnit _firingSpriteUnit, Transform _start, float _damage, int _end_tick)
	{
		if(UIManager.Instance.trTrailPanel == null)
			return;

		worldOrigin = UIManager.Instance.trTrailPanel;
		
		firingSpriteUnit = _firingSpriteUnit;
		startTime = Time.time;
		
		start = _start;
		startPos = start.position - worldOrigin.position;
		startPos.z = 0.0f;

		damage = _damage;
		end_tick = _end_tick;
		prepared = false;

		hit = false;
		boom = false;

		spReady.gameObject.layer = worldOrigin.gameObject.layer;
		spFire.gameObject.layer = worldOrigin.gameObject.layer;
		objBeam10.layer = worldOrigin.gameObject.layer;
		objBeam100.layer = worldOrigin.gameObject.layer;
		spHit.gameObject.layer = worldOrigin.gameObject.layer;
		spCannon.gameObject.layer = worldOrigin.gameObject.layer;
		
		// Only the charge sprite is visible until Fire is called.
		spReady.gameObject.SetActive(true);
		spFire.gameObject.SetActive(false);
		objBeam10.SetActive(false);
		objBeam100.SetActive(false);
		spHit.gameObject.SetActive(false);
		spCannon.gameObject.SetActive(false);
		
		spReady.spriteName = "laser_antimatter_ready_01";

		transform.position = worldOrigin.position + startPos;
	}
	
	public void Fire(TargetPoint _targetPoint)
	{
		targetPoint = _targetPoint;
		if(_targetPoint != null && _targetPoint.transform.parent != null)
		{
			target = _targetPoint.transform;
			targetPos = target.position - worldOrigin.position;
		}
		else
		{
			target = null;
			targetPos = startPos;

			// Unity defers Destroy to the end of the frame, so the rest of Fire still runs on this
			// object.
			GameObject.Destroy(this.gameObject);
		}
		
		startTime = Time.time;
		prepared = true;
		hit = false;
		boom = false;
		
		spReady.gameObject.SetActive(false);
		spFire.gameObject.SetActive(true);
		objBeam10.SetActive(true);
		objBeam100.SetActive(true);
		spHit.gameObject.SetActive(true);
		spCannon.gameObject.SetActive(true);
		// The cannon sprite starts at the muzzle with the beam's current rotation; Update then
		// moves it toward the target.
		spCannon.transform.position = transform.position;
		spCannon.transform.localRotation = objBeam10.transform.localRotation;

		if(targetPoint != null)
		{
			targetPoint.AddTemporalAim(prepareTime);
		}
	}

	public SpriteUnit GetFiringSpriteUnit()
	{
		return firingSpriteUnit;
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

		if(!prepared)
		{
			transform.position = worldOrigin.position + startPos;
			
			float ratio = 1.0f - (startTime + prepareTime - Time.time) / prepareTime;
			
			// Thirteen frames over prepareTime: at 0.5 s of 1.0, ratio is 0.5 and (int)7.5 gives
			// 7, so "laser_antimatter_ready_07" is shown. After prepareTime the animation holds
			// frame 13 until Fire.
			int sprite_id = (int)(ratio * 13 + 1);
			if(sprite_id < 1) sprite_id = 1;
			if(sprite_id > 13) sprite_id = 13;
			spReady.spriteName = "laser_antimatter_ready_" + string.Format("{0:00}", sprite_id);

			// If the server time passes end_tick before Fire is called, the shot is destroyed
			// without ever firing.
			if(end_tick < GenericSingleton<PlayInfo>.Instance.server_timeid)
			{
				GameObject.Destroy(this.gameObject);
			}
		}
		else if(startTime + boomTime > Time.time)
		{
			if(hit == false)
			{
				hit = true;
			}
			transform.position = worldOrigin.position + startPos;
			spHit.transform.position = worldOrigin.position + targetPos;
			// Resets the world rotation to identity so the hit sprite stays upright whatever this
			// object's rotation is.
			spHit.transform.rotation = Quaternion.identity;

			if(startTime + hitTime > Time.time)
			{
				dist = transform.worldToLocalMatrix.MultiplyPoint3x4(worldOrigin.position + targetPos) - transform.worldToLocalMatrix.MultiplyPoint3x4(worldOrigin.position + startPos);
				if(dist.magnitude > 1.0f && rotationTimer < Time.time)
				{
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
					
					rotationTimer = Time.time + 0.05f;
				}
				
				float ratio2 = 1.0f - (startTime + hitTime - Time.time) / hitTime;
				// The cannon moves linearly from start to target over hitTime: at 0.15 s ratio2 is
				// 0.5, so it sits at the midpoint.
				spCannon.transform.position = worldOrigin.position + startPos + (targetPos - startPos) * ratio2;
				spCannon.transform.localRotation = objBeam10.transform.localRotation;
				
				float timer = (Time.time - startTime - prepareTime) / 0.05f;
				int spriteIndex = (int)timer + 1;
				spriteIndex = spriteIndex % 2;
				spFire.spriteName = "laser_antimatter_fire_0" + (5 + spriteIndex);
				
				// The hit frames run over boomTime across both sub-phases: at 0.3 s of 0.6, ratio4
				// is 0.5 and the frame is 6.
				float ratio4 = 1.0f - (startTime + boomTime - Time.time) / boomTime;
				int sprite_id2 = (int)(ratio4 * 10 + 1);
				if(sprite_id2 < 1) sprite_id2 = 1;
				if(sprite_id2 > 10) sprite_id2 = 10;
				spHit.spriteName = "laser_antimatter_hit_" + string.Format("{0:00}", sprite_id2);
			}
			else
			{
				if(boom == false)
				{
					boom = true;

					if(targetPoint != null)
					{
						// With damage 100, the first argument gets 25 and the third gets 75.
						// Clearing targetPoint afterwards keeps the damage from being applied
						// again.
						targetPoint.Damage(damage * 0.25f, 0, damage * 0.75f, attack_type);
						targetPoint = null;
					}
					spReady.gameObject.SetActive(false);
					spFire.gameObject.SetActive(false);
					objBeam10.SetActive(false);
					objBeam100.SetActive(false);
					// For the rest of the shot's life, only the hit sprite stays visible.
					spHit.gameObject.SetActive(true);
					spCannon.gameObject.SetActive(false);
				}

				float ratio4 = 1.0f - (startTime + boomTime - Time.time) / boomTime;
				int sprite_id2 = (int)(ratio4 * 10 + 1);
				if(sprite_id2 < 1) sprite_id2 = 1;
				if(sprite_id2 > 10) sprite_id2 = 10;
				spHit.spriteName = "laser_antimatter_hit_" + string.Format("{0:00}", sprite_id2);
			}
		}
		else
		{
			if(targetPoint != null)
			{
				targetPoint = null;
			}

			// After boomTime the shot destroys itself.
			GameObject.Destroy(this.gameObject);
		}
	}
	
	/// <summary>
	/// Calling this before the damage step means no damage is applied; the visuals keep playing
	/// until the object is destroyed.
	/// </summary>
	public void Cancel()
	{
		if(targetPoint != null)
		{
			targetPoint = null;
		}
	}
}
