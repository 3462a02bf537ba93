/*
 * Animates an EMP missile that flies from a start transform to a target SpriteUnit, flashes hit
 * sprites on that target for a period, then disables itself. Init derives the flight and hit
 * durations from server ticks, stores positions as offsets from the trail panel and flags the
 * target as pending lockdown. Update relies on those fields and picks one of three time windows
 * counted from startTime: flight, hit, or shutdown. The target's lockdown flags change at each
 * window boundary.
 */
using UnityEngine;

public class SkillEffectEmp : SkillEffect {
    public Transform trBullet;
    public UISprite spBulletBody;
    public UISprite spHit;
    public UISprite spHit2;
    public UISprite spHitBoom;

    /// <summary>
    /// Trail panel transform; every stored position is an offset from it, so the effect moves with
    /// the panel.
    /// </summary>
    private Transform worldOrigin = null;
    private float movingTime = 1.0f;
    private float hitTime = 3.0f;
    private float startTime = 0.0f;
    private Vector3 startPos;
    private Transform target = null;
    private Vector3 targetPos;
    private Vector3 dist;
    /// <summary>
    /// Next Time.time at which the heading may be recomputed, which limits rotation updates to one
    /// per 0.05 s.
    /// </summary>
    private float rotationTimer = 0.0f;
    /// <summary>
    /// Arc bulge for the upward shot, 0.8 times the start-to-target distance, fixed once in Init.
    /// </summary>
    private Vector3 upDist;

    private Transform startPoint = null;
    private SpriteUnit targetSpriteUnit = null;

    private int skill_start_tick = 0;
    private int skill_end_tick = 0;

    private bool fireUpDir = false;

    private Xft.XWeaponTrail weaponTrail = null;

    private bool hit = false;
    private int hitRandomSeed = 0;
    /// <summary>
    /// Last flash frame index; spHit2 picks a new random sprite only when this changes.
    /// </summary>
    private int last_n = 0;

    public void Init(Transform _startPoint, SpriteUnit _targetSpriteUnit, int _skill_start_tick, int _skill_end_tick, bool _fireUpDir) {
        // Without the trail panel no field is set and this call does not activate the object.
        if (UIManager.Instance.trTrailPanel == null) {
            return;
        }
        worldOrigin = UIManager.Instance.trTrailPanel;
        startPoint = _startPoint;
        targetSpriteUnit = _targetSpriteUnit;
        skill_start_tick = _skill_start_tick;
        skill_end_tick = _skill_end_tick;
        fireUpDir = _fireUpDir;

        // Each tick counts as 0.5 s: start tick 10 with server tick 8 gives 1.0 s of flight. If
        // the start tick is not ahead of the server, the flight window is empty and the first
        // Update goes straight to the hit phase.
        movingTime = (_skill_start_tick - PlayInfo.Instance.server_timeid) * 0.5f;
        // Hit phase length; for example, ticks 10 to 16 give 3.0 s.
        hitTime = (_skill_end_tick - _skill_start_tick) * 0.5f;
        startTime = Time.time;
        startPos = startPoint.position - worldOrigin.position;
        target = targetSpriteUnit.transform;
        targetPos = target.position - worldOrigin.position;
        spBulletBody.gameObject.SetActive(true);
        spHit.gameObject.SetActive(false);
        spHit2.gameObject.SetActive(false);
        spHitBoom.gameObject.SetActive(false);

        spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
        spHit.gameObject.layer = worldOrigin.gameObject.layer;
        spHit2.gameObject.layer = worldOrigin.gameObject.layer;
        spHitBoom.gameObject.layer = worldOrigin.gameObject.layer;

        spHit.transform.localScale = new Vector3(targetSpriteUnit.empScale, targetSpriteUnit.empScale, targetSpriteUnit.empScale);
        spHit2.transform.localScale = new Vector3(targetSpriteUnit.empScale, targetSpriteUnit.empScale, targetSpriteUnit.empScale);
        
        dist = targetPos - startPos;
        upDist = Vector3.up * dist.magnitude * 0.8f;
        transform.position = worldOrigin.position + startPos;
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
        weaponTrail = trBullet.Find("Trail").GetComponent<Xft.XWeaponTrail>();
        weaponTrail.Init(worldOrigin);
        weaponTrail.Activate();
        
        hit = false;
        // The target stays flagged as pending lockdown until the missile lands.
        targetSpriteUnit.SetWillLockdowned(true);
        gameObject.SetActive(true);
    }

    void Update() {
        // If the target transform is gone, the last known target offset is kept.
        if (target != null) {
            targetPos = target.position - worldOrigin.position;
        }
        if (startTime + movingTime > Time.time) {
            if (!fireUpDir) {
                dist = targetPos - startPos;
                // Straight flight is a linear interpolation, so halfway through movingTime the
                // bullet is halfway along dist.
                transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / movingTime;
                if (rotationTimer < Time.time) {
                    transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
                    rotationTimer = Time.time + 0.05f;
                }
            } else {
                float t = (Time.time - startTime) / movingTime;
                dist = targetPos - startPos;
                // Curve start+dist·t²+upDist·(t³−2t²+t): t=0 gives start, and t=1 gives start+dist
                // because the upDist factor is 0 there; at t=0.5 it is
                // start+0.25·dist+0.125·upDist.
                transform.position = worldOrigin.position + startPos + dist * t * t + upDist * (t * t * t - 2.0f * t * t + t);
                if (rotationTimer < Time.time) {
                    // The heading is the curve's derivative: at t=0 it equals upDist, so the
                    // missile leaves pointing up, and at t=1 it is 2·dist.
                    transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist * 2.0f * t + upDist * (3.0f * t * t - 4.0f * t + 1.0f));
                    rotationTimer = Time.time + 0.05f;
                }
            }
        } else if (startTime + movingTime + hitTime > Time.time) {
            // Runs once on landing: it shows the hit sprites, fades the trail over 0.3 s and turns
            // the pending flag into an actual lockdown.
            if (!hit) {
                hit = true;
                hitRandomSeed = UnityEngine.Random.Range(0, 20);
                spBulletBody.gameObject.SetActive(false);
                spHit.gameObject.SetActive(true);
                spHit2.gameObject.SetActive(true);
                spHitBoom.gameObject.SetActive(true);
                
                weaponTrail.StopSmoothly(0.3f);
                if (targetSpriteUnit != null) {
                    targetSpriteUnit.SetWillLockdowned(false);
                    targetSpriteUnit.SetLockdowned(true);
                }
            }
            transform.position = worldOrigin.position + targetPos;
            
            float flash_time = 1.0f;
            float t = (Time.time - startTime - movingTime) / flash_time;
            int tmp_max = 19;
            // Flash frame example: t=0.5 gives n=10, and with seed 12, (10+12)%19+1=4, so the
            // sprite is "emp_04". Results stay in 1..19, and the sequence wraps every second.
            int n = (int)(t * tmp_max + 1);
            if (n < 1) {
                n = 1;
            }

            n = (n + hitRandomSeed) % tmp_max + 1;

            spHit.spriteName = "emp_" + string.Format("{0:00}", n);
            if (last_n != n) {
                last_n = n;
                // Int Random.Range excludes its upper bound, so this picks the "emp2_" prefix with
                // a frame from 01 to 18.
                spHit2.spriteName = "emp" + UnityEngine.Random.Range(2, 3) + "_" + string.Format("{0:00}", UnityEngine.Random.Range(1, 19));
            }
            
            float boom_time = 1.5f;
            float tb = (Time.time - startTime - movingTime) / boom_time;
            int tmp_maxb = 10;
            // The explosion runs 10 frames over 1.5 s; for example, tb=0.75 gives frame 8. Past
            // frame 10 the sprite is hidden.
            int nb1 = (int)(tb * tmp_maxb + 1);
            if (nb1 < 1) {
                nb1 = 1;
            }
            if (nb1 <= tmp_maxb) {
                spHitBoom.spriteName = "missle_emp_hit_" + string.Format("{0:00}", nb1);
            } else {
                spHitBoom.gameObject.SetActive(false);
            }

            // If the target is gone, the effect ends early without clearing lockdown.
            if (targetSpriteUnit == null) {
                weaponTrail.Deactivate();
                gameObject.SetActive(false);
            }
        } else {
            // After movingTime+hitTime, lockdown is cleared and the object is only deactivated;
            // Init resets hit, startTime and the sprite states for another run.
            if (targetSpriteUnit != null) {
                targetSpriteUnit.SetLockdowned(false);
            }
            weaponTrail.Deactivate();
            gameObject.SetActive(false);
        }
    }
}
