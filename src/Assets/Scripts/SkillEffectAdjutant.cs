/*
 * Three adjutant-skill effects share one flight routine. Each Init maps a target point from the
 * parent's local space into positions stored relative to the trail panel. Update, which Init also
 * calls once immediately, moves the bullet pivot from the start point to the midpoint during
 * warpTime, then from the midpoint to the target during approachTime. Entering approach runs a
 * one-time ignition step that swaps sprites, stops the rocket trail and replays the rocket's
 * group-1 tweens. The nuclear and radar-jam effects then hold at the target for hitTime and
 * destroy themselves; the secret weapon stays at the target until its Fire volley has finished and
 * Stop has been called.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 부관 스킬 - 핵 미사일
/// </summary>
public class SkillEffectAdjutantNuclear : SkillEffect
{
	/// <summary>
	/// Pivot moved along the start-to-target path each frame, while the component's own transform
	/// is kept on the target and rotated by Init so its local up points along the path.
	/// </summary>
	public Transform		trBulletParent;
	public Transform		trBullet;
	public Transform		trRocket;
	public UISprite			spBulletBody;
	public UISprite 		spBulletBodyBoost;
	public UISprite 		spBulletBodyBoostFlare;
	public UISprite			spRocketBody;
	public UISprite 		spRocketBodyBoost;
	public UISprite			spHit;
	public UISprite 		spAimPoint;
	public UISprite 		spWarpPoint;

	/// <summary>
	/// Trail panel from UIManager; every stored position is an offset from its world position, and
	/// the panel position is added back whenever a transform is placed.
	/// </summary>
	private Transform		worldOrigin;

	/// <summary>
	/// Phase lengths in seconds, summed in Update: with these defaults warp runs 0–1 s after Init,
	/// approach 1–4 s and hit 4–6 s, and the object is destroyed on the first frame after 6 s.
	/// </summary>
	public float			warpTime	= 1.0f;
	public float			approachTime = 3.0f;
	public float			hitTime = 2.0f;

	private float			startTime;
	private Vector3			startPos;
	private Vector3			targetPos;
	/// <summary>
	/// Midpoint of start and target, where warp ends and approach begins; start (0,200) and target
	/// (0,0) give (0,100).
	/// </summary>
	private Vector3			ignitionPos;
	
	/// <summary>
	/// Scratch vector that each phase overwrites with the segment it is interpolating.
	/// </summary>
	private Vector3			dist;
	private float			damage;

	private Xft.XWeaponTrail	weaponTrail;
	private Xft.XWeaponTrail	rocketTrail;

	/// <summary>
	/// Added to the target's local position before the parent matrix is applied, so it is in the
	/// parent's local units.
	/// </summary>
	public Vector3			localStartPos	= Vector3.zero;// object기준 startPos 오프셋

	/// <summary>
	/// Latches that make the ignition and hit blocks in Update run only on the first frame of their
	/// phase; Init clears both.
	/// </summary>
	private bool			ignition;
	private bool			hit;

	private int				attack_type	= 4;//핵 공격

	/// <summary>
	/// 스킬 효과 초기화
	/// </summary>
	public void Init(Vector3 _targetSpaceLocalPos, float _damage)
	{
		// Outside the in-game screen Init returns before any field is set.
		if (UIManager.Instance.trTrailPanel == null)	return;//인게임 화면이 아님

		worldOrigin = UIManager.Instance.trTrailPanel;

		startTime = Time.time;
		// Both points go through the parent's local-to-world matrix and are then stored relative
		// to worldOrigin; startPos is the target shifted by localStartPos in parent space.
		targetPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
		startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;

		ignitionPos = (targetPos + startPos) * 0.5f;

		dist = targetPos - startPos;

		transform.position = worldOrigin.position + targetPos;
		// Turns local up toward the start-to-target direction so child sprites face along the
		// flight path; the marker sprites below are reset to identity rotation so they stay
		// upright.
		transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);

		trBulletParent.position = worldOrigin.position + startPos;

		spWarpPoint.transform.position = worldOrigin.position + startPos;
		spWarpPoint.transform.rotation = Quaternion.identity;

		spAimPoint.transform.rotation = Quaternion.identity;

		spHit.transform.rotation = Quaternion.identity;

		damage = _damage;
		// A negative damage is replaced with 1; zero is kept as it is.
		if (damage < 0)	damage = 1f;

		spBulletBody.gameObject.SetActive(true);
		spBulletBodyBoost.gameObject.SetActive(false);
		spBulletBodyBoostFlare.gameObject.SetActive(false);

		spRocketBody.gameObject.SetActive(true);
		spRocketBodyBoost.gameObject.SetActive(true);

		spHit.gameObject.SetActive(false);

		spAimPoint.gameObject.SetActive(true);
		spWarpPoint.gameObject.SetActive(true);

		// Each sprite is given the panel's layer so it is on the same layer as the panel it is
		// positioned against.
		spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
		spHit.gameObject.layer = worldOrigin.gameObject.layer;
		spAimPoint.gameObject.layer = worldOrigin.gameObject.layer;
		spRocketBody.gameObject.layer = worldOrigin.gameObject.layer;
		spWarpPoint.gameObject.layer = worldOrigin.gameObject.layer;

		// Find looks up a direct child named Trail; the bullet trail starts off and is turned on
		// at ignition, while the rocket trail runs from launch.
		weaponTrail = trBullet.Find("Trail").GetComponent<Xft.XWeaponTrail>();
		weaponTrail.Init(worldOrigin);
		weaponTrail.Deactivate();

		rocketTrail = trRocket.Find("Trail").GetComponent<Xft.XWeaponTrail>();
		rocketTrail.Init(worldOrigin);
		rocketTrail.Activate();

		ignition = false;
		hit = false;

		// Calling Update directly places everything for the current time before the first rendered
		// frame.
		Update();
	}

	/// <summary>
	/// 폭발
	/// </summary>
	public void Boom(List<TargetPoint> _targetPoints)
	{
		// Damages every non-null entry with the stored damage and attack_type; nothing here ties
		// the call to the hit phase, so timing is up to the caller.
		for (int i = 0, cnt = _targetPoints.Count; i < cnt; i++)
		{
			if (_targetPoints[i] != null)
				_targetPoints[i].Damage(damage, 0f, 0f, attack_type);
		}
	}

	/// <summary>
	/// 갱신 - warp ==> approach ==> hit ==> destroy
	/// </summary>
	private void Update()
	{
		// Phases are chosen by comparing Time.time with cumulative end times, so a frame long
		// enough to jump a whole phase skips that phase's one-time block.
		if (startTime + warpTime > Time.time)
		{
			//warp - 점과 점 사이		
			dist = ignitionPos - startPos;

			// Linear move: at 0.5 s into a 1 s warp the pivot is halfway between the start and the
			// midpoint.
			trBulletParent.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;

			// Re-applied in every phase so the effect stays on the target point, which is stored
			// relative to the panel.
			transform.position = worldOrigin.position + targetPos;
		}
		else if (startTime + warpTime + approachTime > Time.time)
		{
			//approach - 점과 타겟 사이
			if (!ignition)
			{
				//on ignition!

				ignition = true;

				//bullet boost & rocket remove
				SoundManager.Instance.PlayEffectSound("로켓 분리음");

				spBulletBodyBoost.gameObject.SetActive(true);
				spBulletBodyBoostFlare.gameObject.SetActive(true);

				spRocketBodyBoost.gameObject.SetActive(false);

				weaponTrail.Activate();

				rocketTrail.StopSmoothly(0.3f);

				// Includes inactive children; only tweens with tweenGroup 1 are reset and started,
				// others are left untouched.
				UITweener[] tweens = trRocket.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, imax = tweens.Length; i < imax; ++i)
				{
					if (tweens[i].tweenGroup == 1)
					{
						tweens[i].ResetToBeginning();
						tweens[i].enabled = true;
					}
				}
			}

			dist = targetPos - ignitionPos;

			// Time is counted from the end of warp, so the pivot goes from the midpoint at 0 to
			// the target at approachTime.
			trBulletParent.position = worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / approachTime;
	
			transform.position = worldOrigin.position + targetPos;
		}
		else if (startTime + warpTime + approachTime + hitTime > Time.time)
		{
			//hit - 타겟에서 미사일 머무름

			if (!hit)
			{
				//on Hit!

				hit = true;

				//play boom

				SoundManager.Instance.PlayEffectSound("핵 미사일 명중음");

				// Bullet and rocket are hidden and the explosion sprite shown; the bullet trail
				// fades over 0.3 s while the rocket trail is cut off.
				spBulletBody.gameObject.SetActive(false);
				spRocketBody.gameObject.SetActive(false);

				spHit.gameObject.SetActive(true);

				spAimPoint.gameObject.SetActive(false);
				spWarpPoint.gameObject.SetActive(false);

				weaponTrail.StopSmoothly(0.3f);
				rocketTrail.Deactivate();
			}

			transform.position = worldOrigin.position + targetPos;

			//boom frame 설정!

			float ratio = 1 - (startTime + warpTime + approachTime + hitTime - Time.time) / hitTime;
			// ratio runs from 0 at the start of the hit phase to 1 at its end and picks frames
			// 1–38; with hitTime 2, 1 s in gives ratio 0.5 and idx 20, written as boom_nuke_20,
			// while idx 5 becomes boom_nuke_05.
			int idx = (int)(ratio * 38 + 1);
			if (idx < 1)	idx = 1;
			if (idx > 38)	idx = 38;
			spHit.spriteName = "boom_nuke_" + string.Format("{0:00}", idx);
		}
		else
		{
			// Once hitTime has passed the effect removes its own GameObject.
			weaponTrail.Deactivate();

			Destroy(gameObject);
		}
	}

	public void Cancel()
	{ }
}

/// <summary>
/// 부관 스킬 - 제3차 세계대전 레이더 방해
/// </summary>
public class SkillEffectAdjutantRadarJam : SkillEffect
{
	public Transform		trBulletParent;
	public Transform		trBullet;
	public Transform		trRocket;
	/// <summary>
	/// Kept at world identity rotation by Init, unlike the parent that is turned along the path.
	/// </summary>
	public Transform		trFieldParent;		// 필드 이펙트 pivot
	public GameObject		objFieldParent;		// 필드 이펙트 오브젝트
	public UISprite			spBulletBody;		// 총알 본체
	public UISprite			spRocketBody;		// 로켓 본체
	public UISprite 		spRocketBodyBoost;	// 로켓 불꽃

	public UISprite			spAimPoint;			// 에임 포인트
	public UISprite 		spWarpPoint;		// 워프 포인트

	private Transform		worldOrigin;

	public Vector3			localStartPos	= Vector3.zero;// object기준 startPos 오프셋
	public float			warpTime		= 1f;
	public float			approachTime	= 3f;
	public float			hitTime			= 2f;

	private float			startTime;
	private Vector3			startPos;
	private Vector3			targetPos;
	private Vector3			ignitionPos;
	
	private Vector3			dist;

	private Xft.XWeaponTrail	rocketTrail;

	private bool			ignition;
	private bool			hit;

	/// <summary>
	/// 스킬 효과 초기화
	/// </summary>
	public void Init(Vector3 _targetSpaceLocalPos)
	{
		if (UIManager.Instance.trTrailPanel == null)	return;//인게임 화면이 아님

		worldOrigin = UIManager.Instance.trTrailPanel;

		startTime = Time.time;
		targetPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
		startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;

		ignitionPos = (targetPos + startPos) * 0.5f;

		dist = targetPos - startPos;

		transform.position = worldOrigin.position + targetPos;
		transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);

		trBulletParent.position = worldOrigin.position + startPos;
		trBullet.rotation = Quaternion.identity;

		trFieldParent.rotation = Quaternion.identity;

		spWarpPoint.transform.position = worldOrigin.position + startPos;
		spWarpPoint.transform.rotation = Quaternion.identity;

		spAimPoint.transform.rotation = Quaternion.identity;

		spBulletBody.gameObject.SetActive(false);

		spRocketBody.gameObject.SetActive(true);
		spRocketBodyBoost.gameObject.SetActive(true);

		// The field stays hidden until the first frame of the hit phase.
		objFieldParent.SetActive(false);

		spAimPoint.gameObject.SetActive(true);
		spWarpPoint.gameObject.SetActive(true);

		spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
		objFieldParent.layer = worldOrigin.gameObject.layer;
		spAimPoint.gameObject.layer = worldOrigin.gameObject.layer;
		spRocketBody.gameObject.layer = worldOrigin.gameObject.layer;
		spWarpPoint.gameObject.layer = worldOrigin.gameObject.layer;

		rocketTrail = trRocket.Find("Trail").GetComponent<Xft.XWeaponTrail>();
		rocketTrail.Init(worldOrigin);
		rocketTrail.Activate();

		ignition = false;
		hit = false;

		Update();
	}

	/// <summary>
	/// 갱신 - warp ==> approach ==> hit ==> destroy
	/// </summary>
	private void Update()
	{
		if (startTime + warpTime > Time.time)
		{
			//warp - 점과 점 사이
			dist = ignitionPos - startPos;

			trBulletParent.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;

			transform.position = worldOrigin.position + targetPos;
		}
		else if (startTime + warpTime + approachTime > Time.time)
		{
			//approach - 점과 타겟 사이
			if (!ignition)
			{
				//on ignition!

				ignition = true;

				//bullet boost & rocket remove
				SoundManager.Instance.PlayEffectSound("로켓 분리음");

				spBulletBody.gameObject.SetActive(true);

				// At ignition the rocket sprite becomes the launcher image, resized by
				// MakePixelPerfect, and the bullet body appears.
				spRocketBody.spriteName = "drone_radarjam_launcher";
				spRocketBody.MakePixelPerfect();
				spRocketBodyBoost.gameObject.SetActive(false);

				rocketTrail.StopSmoothly(0.3f);

				UITweener[] tweens = trRocket.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, imax = tweens.Length; i < imax; ++i)
				{
					if (tweens[i].tweenGroup == 1)
					{
						tweens[i].ResetToBeginning();
						tweens[i].enabled = true;
					}
				}
			}

			dist = targetPos - ignitionPos;

			trBulletParent.position = worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / approachTime;
	
			transform.position = worldOrigin.position + targetPos;
		}
		else if (startTime + warpTime + approachTime + hitTime > Time.time)
		{
			//hit - 타겟에서 미사일 머무름

			if (!hit)
			{
				//on Hit!

				hit = true;

				// bullet, rocket 본체 방출 on/off
				spBulletBody.gameObject.SetActive(true);
				// The bullet body stays visible through the hit phase while the rocket body is
				// hidden and the field is shown.
				spRocketBody.gameObject.SetActive(false);

				// field on
				objFieldParent.SetActive(true);

				spAimPoint.gameObject.SetActive(false);
				spWarpPoint.gameObject.SetActive(false);

				rocketTrail.Deactivate();
			}

			transform.position = worldOrigin.position + targetPos;
		}
		else
		{
			//boomEffect
			GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "Boom",
				transform.parent.gameObject, true);
			// When hitTime ends, a Boom object is created under the same parent and initialised at
			// this effect's current world position with 1f before this object is destroyed.
			ExplosionBoom effBoom = obj.GetComponent<ExplosionBoom>();
			effBoom.Init(transform.position, 1f);

			Destroy(gameObject);
		}
	}

	public void Cancel()
	{ }
}

/// <summary>
/// 부관 스킬 - 카오니스 박사의 비밀병기
/// </summary>
public class SkillEffectAdjutantSecretWeapon : SkillEffect
{
	public Transform		trBulletParent;
	public Transform		trBullet;
	public Transform		trRocket;
	public UISprite			spBulletBody;		// 총알 본체
	public UISprite			spRocketBody;		// 로켓 본체
	public UISprite 		spRocketBodyBoost;	// 로켓 불꽃

	public UISprite			spAimPoint;			// 에임 포인트
	public UISprite 		spWarpPoint;		// 워프 포인트

	private Transform		worldOrigin;

	public Vector3			localStartPos	= Vector3.zero;// object기준 startPos 오프셋
	public float			warpTime		= 1f;
	public float			approachTime	= 3f;

	/// <summary>
	/// Defaults overwritten by Fire: the count becomes the target count and the period 0.5 / count,
	/// so one volley spans less than 0.5 s.
	/// </summary>
	private int				fireRepeatCount	= 3;
	private float			fireRepeatPeriod = 0.2f;

	private float			startTime;
	private Vector3			startPos;
	private Vector3			targetPos;
	private Vector3			ignitionPos;
	
	private Vector3			dist;
	private Xft.XWeaponTrail	rocketTrail;

	private bool			ignition;
	private bool			hit;
	/// <summary>
	/// Set by Stop; the object is destroyed on the first Update in which this is set and no volley
	/// is pending.
	/// </summary>
	private bool			stop;

	/// <summary>
	/// Volley state: the timer is the time of Fire and the count is how many shots have been
	/// handled so far.
	/// </summary>
	private bool			fireRepeating;
	private int				fireRepeatingCount;
	private float			fireRepeatingTimer;
	private float			damage;
	/// <summary>
	/// Reference to the caller's list, not a copy, read as each shot is due.
	/// </summary>
	private List<TargetPoint>	targetPoints;

	/// <summary>
	/// 스킬 효과 초기화
	/// </summary>
	public void Init(Vector3 _targetSpaceLocalPos, float _damage)
	{
		if (UIManager.Instance.trTrailPanel == null)	return;//인게임 화면이 아님

		worldOrigin = UIManager.Instance.trTrailPanel;

		startTime = Time.time;
		damage = _damage;

		targetPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
		startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;

		ignitionPos = (targetPos + startPos) * 0.5f;

		dist = targetPos - startPos;

		transform.position = worldOrigin.position + targetPos;
		transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);

		trBulletParent.position = worldOrigin.position + startPos;
		trBullet.rotation = Quaternion.identity;

		spWarpPoint.transform.position = worldOrigin.position + startPos;
		spWarpPoint.transform.rotation = Quaternion.identity;

		spAimPoint.transform.rotation = Quaternion.identity;

		spBulletBody.gameObject.SetActive(false);

		spRocketBody.gameObject.SetActive(true);
		spRocketBodyBoost.gameObject.SetActive(true);

		spAimPoint.gameObject.SetActive(true);
		spWarpPoint.gameObject.SetActive(true);

		spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
		spAimPoint.gameObject.layer = worldOrigin.gameObject.layer;
		spRocketBody.gameObject.layer = worldOrigin.gameObject.layer;
		spWarpPoint.gameObject.layer = worldOrigin.gameObject.layer;

		rocketTrail = trRocket.Find("Trail").GetComponent<Xft.XWeaponTrail>();
		rocketTrail.Init(worldOrigin);
		rocketTrail.Activate();

		ignition = false;
		hit = false;
		stop = false;

		Update();
	}

	/// <summary>
	/// 수차례 발사! 3 : 0.5/fireRepeatCount
	/// </summary>
	/// <param name="_targetPoints"></param>
	public void Fire(List<TargetPoint> _targetPoints)
	{
		// With 4 targets the period is 0.125 s and shots are due after 0, 0.125, 0.25 and 0.375 s;
		// an empty list leaves fireRepeating false and keeps the previous period.
		fireRepeatCount = _targetPoints.Count;
		if (fireRepeatCount > 0)	fireRepeatPeriod = 0.5f / fireRepeatCount;

		fireRepeating = fireRepeatCount > 0;
		fireRepeatingCount = 0;
		// A second Fire during a volley restarts counting from 0 on the new list.
		fireRepeatingTimer = Time.time;
		targetPoints = _targetPoints;
		SoundManager.Instance.PlayEffectSound("카오니스박사의 비밀병기 (발사음)");
	}

	/// <summary>
	/// 스킬 발동 중단
	/// </summary>
	public void Stop()
	{
		stop = true;
	}

	/// <summary>
	/// 갱신
	/// </summary>
	private void Update()
	{
		// Unlike the other two effects there is no hit-time limit here; after approach the hit
		// branch repeats every frame until Stop ends it.
		if (startTime + warpTime > Time.time)
		{
			//warp - 점과 점 사이
			dist = ignitionPos - startPos;

			trBulletParent.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;

			transform.position = worldOrigin.position + targetPos;
		}
		else if (startTime + warpTime + approachTime > Time.time)
		{
			//approach - 점과 타겟 사이
			if (!ignition)
			{
				//on ignition!

				ignition = true;

				//bullet boost & rocket remove
				SoundManager.Instance.PlayEffectSound("로켓 분리음");

				spBulletBody.gameObject.SetActive(true);
				
				spRocketBodyBoost.gameObject.SetActive(false);

				rocketTrail.StopSmoothly(0.3f);

				UITweener[] tweens = trRocket.GetComponentsInChildren<UITweener>(true);
				for (int i = 0, imax = tweens.Length; i < imax; ++i)
				{
					if (tweens[i].tweenGroup == 1)
					{
						tweens[i].ResetToBeginning();
						tweens[i].enabled = true;
					}
				}
			}

			dist = targetPos - ignitionPos;

			trBulletParent.position = worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / approachTime;
	
			transform.position = worldOrigin.position + targetPos;
		}
		else
		{
			//hit - 타겟에서 미사일 머무름

			if (!hit)
			{
				//on Hit!

				hit = true;

				// bullet, rocket 본체 방출 on/off
				spBulletBody.gameObject.SetActive(true);
				spRocketBody.gameObject.SetActive(false);

				spAimPoint.gameObject.SetActive(false);
				spWarpPoint.gameObject.SetActive(false);

				rocketTrail.Deactivate();
			}

			transform.position = worldOrigin.position + targetPos;
		}

		// Checked every frame after the flight phases, so Fire may come during any phase and
		// bullets leave from wherever the pivot is.
		if (fireRepeating)
		{
			// 수차례 발사! fireRepeatCount에 따라 간격이 차등이므로 미리 계산해둔다. 3 : 0.5/fireRepeatCount
			if (fireRepeatingCount < fireRepeatCount && fireRepeatingTimer + fireRepeatPeriod * fireRepeatingCount < Time.time)
			{
				// Re-checks the count because targetPoints is the caller's list, which may shrink
				// after Fire.
				if (fireRepeatingCount < targetPoints.Count)
				{
					GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "CannonBulletBomberSpecial",
						transform.parent.gameObject, true);
					CannonBullet effBullet = obj.GetComponent<CannonBullet>();
					effBullet.Init(trBulletParent.position, targetPoints[fireRepeatingCount], damage, 0f, 0f);
				}
				// At most one shot per frame, so a slow frame delays later shots instead of firing
				// several together.
				fireRepeatingCount++;
				if (fireRepeatingCount >= fireRepeatCount)
				{
					fireRepeating = false;
				}
			}
		}
		else if(stop)
		{
			//boomEffect
			GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomBig",
				transform.parent.gameObject, true);
			// Reached only when no volley is pending, so a Stop during a volley waits for the last
			// shot; a BoomBig effect and sound play at the target before destruction.
			ExplosionBoom effBoom = obj.GetComponent<ExplosionBoom>();
			effBoom.Init(transform.position, 1f);
			SoundManager.Instance.PlayEffectSound("비밀병기 폭발음");

			Destroy(gameObject);
		}
	}

	public void Cancel()
	{ }
}
