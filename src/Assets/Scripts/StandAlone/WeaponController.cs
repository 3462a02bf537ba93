/*
 * Init has to run first: it counts fire points and resets every weapon state field, and each
 * attack is divided by that count. SetAttack turns the server's tick numbers into local Time.time
 * moments, and each Update fires every shot whose moment has passed, so one slow frame can fire
 * several. The status setters change fields read by Update and Fire, and the two that disable the
 * weapon also drop the current attack; steals wait in pendingSteals until their shot arrives.
 */
using System.Collections.Generic;
using UnityEngine;

// 전투 유닛 스프라이트(SpriteUnit)의 기본 무기.
// PlaySpaceObject.SetWeaponTarget → SetAttack 으로 받은 목표를, 서버 틱(0.5초) 구간 [fire_start_tick, fire_end_tick] 동안
// 발사점마다 한 발씩 나누어 쏜다. 무기는 유닛의 공격 타입(unit_attack_type)으로 정한다: 2 미사일, 3 레이저, 그 밖에는 캐논.
// 피해는 탄이 맞을 때 TargetPoint.Damage 로, 약탈은 탄이 도착하는 시각에 TargetPoint.Steal 로 넘긴다.
public class WeaponController : MonoBehaviour
{
	const float TICK_TIME = 0.5f;				// 서버 틱 간격(초)
	const float DUMMY_FIRE_PERIOD = 0.3f;		// 스킬 중 연사 간격(초)

	/// <summary>
	/// One steal waiting for its shot: Update hands amount to targetPoint once Time.time reaches
	/// time.
	/// </summary>
	class PendingSteal
	{
		public float time;
		public TargetPoint targetPoint;
		public float amount;
	}

	private SpriteUnit spriteUnit;
	private PlaySpaceObject ownerObject;
	/// <summary>
	/// Never below 1 after Init, since each attack is divided by it.
	/// </summary>
	private int firePointCount = 1;

	// 현재 공격
	private bool attacking = false;
	private PlaySpaceObject target;
	private float fireStartTime;
	/// <summary>
	/// Local times of the first and last shot of the current attack.
	/// </summary>
	private float fireEndTime;
	/// <summary>
	/// The attack ends once this reaches firePointCount.
	/// </summary>
	private int firedCount;
	private int attack;
	private int uranium_cannon_damage;
	private int antimatter_cannon_damage;
	private int steal;

	// 무기 상태
	private bool activeWeapon = true;			// 파괴되면 false
	private bool lockdownWeapon = false;		// EMP 로 무기 정지
	private int radarJammed = 0;				// 레이다 방해: 빗나갈 확률(%)
	private int aimingHelped = 0;				// 명중 보정(%) (방해를 상쇄)
	private int tempAttackUp = 0;				// 캐논 스킬 공격력 증가(%)
	private int tempAttackUp2 = 0;				// 부관 강화 스킬 공격력 증가(%)
	private int tempStealUp = 0;				// 약탈 스킬 약탈량 증가(%)
	private bool dummyAttack = false;			// 캐논 스킬 중: 공격 사이에도 연사 (보이기만, 피해 없음)
	private bool dummySteal = false;			// 약탈 스킬 중: 같은 방식으로 약탈 연출
	private float nextDummyFireTime = 0f;

	private List<PendingSteal> pendingSteals = new List<PendingSteal>();

	public void Init()
	{
		spriteUnit = GetComponent<SpriteUnit>();
		ownerObject = (transform.parent != null) ? transform.parent.GetComponent<PlaySpaceObject>() : null;

		// 발사점 수 (Scaler/FirePointPivot0, 1, ...)
		firePointCount = 0;
		Transform scaler = transform.Find("Scaler");
		// Counts consecutive pivots from 0 and stops at the first gap, so pivots 0, 1 and 3 give
		// 2.
		while (scaler != null && scaler.Find("FirePointPivot" + firePointCount) != null)
		{
			firePointCount++;
		}
		// A unit without pivots still fires one shot per attack.
		if (firePointCount == 0)
		{
			firePointCount = 1;
		}

		attacking = false;
		target = null;
		activeWeapon = true;
		lockdownWeapon = false;
		radarJammed = 0;
		aimingHelped = 0;
		tempAttackUp = 0;
		tempAttackUp2 = 0;
		tempStealUp = 0;
		dummyAttack = false;
		dummySteal = false;
		pendingSteals.Clear();
	}

	// 전투 시작 전에 발사점 수만큼 탄 오브젝트를 미리 만들어 풀에 넣어둔다
	public void PrepareWeaponCache()
	{
		// Skips when there is no owner, no attack type above 0, or no trail panel to put the shots
		// under.
		if (ownerObject == null || ownerObject.unit_attack_type <= 0 || UIManager.Instance.trTrailPanel == null)
			return;

		string prefabName = GetWeaponPrefabName();
		List<GameObject> objs = new List<GameObject>();
		for (int i = 0; i < firePointCount; ++i)
		{
			GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", prefabName, UIManager.Instance.trTrailPanel.gameObject, true);
			if (obj != null)
			{
				objs.Add(obj);
			}
		}
		// Hides each created shot through the component that matches the prefab, the same choice
		// Fire makes.
		for (int i = 0, count = objs.Count; i < count; ++i)
		{
			if (prefabName == "MissileRocket")
				objs[i].GetComponent<MissileRocket>().HideForCaching();
			else if (prefabName == "LaserBeam")
				objs[i].GetComponent<LaserBeam>().HideForCaching();
			else
				objs[i].GetComponent<CannonBullet>().HideForCaching();
		}
	}

	public void SetAttack(PlaySpaceObject _target, int _attack_status, int _target_owner_type, int _target_unitno, int _fire_start_tick, int _fire_end_tick, int _attack, int _uranium_cannon_damage, int _antimatter_cannon_damage, int _steal)
	{
		// Cancels any attack in progress but keeps the old target and values, which skill fire can
		// still use.
		if (_attack_status <= 0 || _target == null)
		{
			attacking = false;
			return;
		}

		target = _target;
		attack = _attack;
		uranium_cannon_damage = _uranium_cannon_damage;
		antimatter_cannon_damage = _antimatter_cannon_damage;
		steal = _steal;

		int server_timeid = GenericSingleton<PlayInfo>.Instance.server_timeid;
		// Ticks already passed clamp to now; with server_timeid 100, start tick 102 and end tick
		// 106, shots span from 1 s to 3 s after now.
		fireStartTime = Time.time + System.Math.Max(0, _fire_start_tick - server_timeid) * TICK_TIME;
		fireEndTime = Time.time + System.Math.Max(0, _fire_end_tick - server_timeid) * TICK_TIME;
		// An end before the start makes every shot fire at the start time.
		if (fireEndTime < fireStartTime)
		{
			fireEndTime = fireStartTime;
		}

		// Restarting the count replaces any attack not yet fully fired.
		firedCount = 0;
		attacking = true;
	}

	public void SetActiveWeapon(bool _active)
	{
		activeWeapon = _active;
		if (!_active)
		{
			attacking = false;
		}
	}

	public void SetLockdownWeapon(bool _lockdown)
	{
		lockdownWeapon = _lockdown;
		if (_lockdown)
		{
			attacking = false;
		}
	}

	public void SetRadarJammed(int _radarJammed)
	{
		radarJammed = _radarJammed;
	}

	public void SetAimingHelped(int _aimingHelped)
	{
		aimingHelped = _aimingHelped;
	}

	public void SetTempAttackUp(int _tempAttackUp)
	{
		tempAttackUp = _tempAttackUp;
	}

	public void SetTempAttackUp2(int _tempAttackUp2)
	{
		tempAttackUp2 = _tempAttackUp2;
	}

	public void SetTempStealUp(int _tempStealUp)
	{
		tempStealUp = _tempStealUp;
	}

	public void SetDummyAttack(bool _dummyAttack)
	{
		dummyAttack = _dummyAttack;
	}

	public void SetDummySteal(bool _dummySteal)
	{
		dummySteal = _dummySteal;
	}

	void Update()
	{
		// 도착한 약탈 반영
		for (int i = pendingSteals.Count - 1; i >= 0; --i)
		{
			if (pendingSteals[i].time <= Time.time)
			{
				if (pendingSteals[i].targetPoint != null)
				{
					pendingSteals[i].targetPoint.Steal(pendingSteals[i].amount);
				}
				pendingSteals.RemoveAt(i);
			}
		}

		// Stops after the steal step, so shots already in flight still deliver their steals.
		if (!activeWeapon || lockdownWeapon)
			return;

		// 공격 구간을 발사점 수로 나누어 한 발씩
		while (attacking && firedCount < firePointCount)
		{
			// Shot k of n fires at start + (end - start) * k / n; 4 points over 2 s fire at 0,
			// 0.5, 1 and 1.5 s, so none fires at the end time.
			float fireTime = fireStartTime + (fireEndTime - fireStartTime) * firedCount / firePointCount;
			if (fireTime > Time.time)
				break;

			Fire(firedCount, true);
			firedCount++;
		}
		if (firedCount >= firePointCount)
		{
			attacking = false;
		}

		// 스킬 중 연사
		if ((dummyAttack || dummySteal) && target != null && target.alive > 0 && nextDummyFireTime <= Time.time)
		{
			nextDummyFireTime = Time.time + DUMMY_FIRE_PERIOD;
			Fire(Random.Range(0, firePointCount), false);
		}
	}

	void Fire(int _firePointId, bool _real)
	{
		if (target == null || UIManager.Instance.trTrailPanel == null)
			return;

		TargetPoint targetPoint = target.GetWeaponTargetPoint();
		if (targetPoint == null)
			return;

		Transform firePoint = (spriteUnit != null) ? spriteUnit.GetFirePoint(_firePointId) : null;
		if (firePoint == null)
		{
			firePoint = transform;
		}

		// 한 번의 공격을 발사점 수로 나눈다. 방해받아 빗나가면 피해 없음.
		float damage = 0f;
		float uranium = 0f;
		float antimatter = 0f;
		float stealAmount = 0f;
		// Random.Range(0, 100) gives 0..99, so radarJammed 30 and aimingHelped 10 hit when the
		// roll is below 80, 80%; aimingHelped at or above radarJammed always hits. A miss still
		// launches a shot with zero damage.
		if (_real && Random.Range(0, 100) < 100 - radarJammed + aimingHelped)
		{
			// Attack 120 with boosts 20 and 10 over 3 fire points gives 120 * 1.3 / 3 = 52 per
			// shot.
			float attackRate = (100 + tempAttackUp + tempAttackUp2) / 100f / firePointCount;
			damage = attack * attackRate;
			uranium = uranium_cannon_damage * attackRate;
			antimatter = antimatter_cannon_damage * attackRate;
			// Steal uses only tempStealUp; steal 90 with 50 over 3 points gives 135 / 3 = 45 per
			// shot.
			stealAmount = steal * (100 + tempStealUp) / 100f / firePointCount;
		}

		string prefabName = GetWeaponPrefabName();
		GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", prefabName, UIManager.Instance.trTrailPanel.gameObject, true);
		if (obj == null)
			return;

		// Time until the shot arrives: missile or bullet travel time, or the laser's prepare time;
		// the steal waits that long.
		float flightTime = 0f;
		if (prefabName == "MissileRocket")
		{
			MissileRocket missileRocket = obj.GetComponent<MissileRocket>();
			missileRocket.Init(firePoint.position, targetPoint, damage);
			flightTime = missileRocket.movingTime;
		}
		else if (prefabName == "LaserBeam")
		{
			LaserBeam laserBeam = obj.GetComponent<LaserBeam>();
			laserBeam.Init(firePoint, targetPoint, damage);
			flightTime = laserBeam.prepareTime;
		}
		else
		{
			CannonBullet cannonBullet = obj.GetComponent<CannonBullet>();
			cannonBullet.Init(firePoint.position, targetPoint, damage, uranium, antimatter);
			flightTime = cannonBullet.movingTime;
		}

		if (spriteUnit != null)
		{
			spriteUnit.Fire();
		}

		// Misses and skill shots leave stealAmount at 0, so only real hits queue a steal.
		if (stealAmount > 0f)
		{
			PendingSteal pendingSteal = new PendingSteal();
			pendingSteal.time = Time.time + flightTime;
			pendingSteal.targetPoint = targetPoint;
			pendingSteal.amount = stealAmount;
			pendingSteals.Add(pendingSteal);
		}
	}

	string GetWeaponPrefabName()
	{
		// Without an owner the weapon uses type 1, which maps to the cannon.
		int attack_type = (ownerObject != null) ? ownerObject.unit_attack_type : 1;
		if (attack_type == 2)
			return "MissileRocket";
		if (attack_type == 3)
			return "LaserBeam";
		return "CannonBullet";
	}
}
