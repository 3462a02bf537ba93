/*
 * Plays a repair skill effect. A projectile flies from the firing unit to a target object, then a
 * repair robot hops between random sprite units on that target while sparks flash, and the
 * target's Repair is called once. Init stores positions as offsets from the trail panel and picks
 * the Launch phase, or goes straight to Repair when the owner and unit pair of the skill equals
 * that of the target. SetState sets up the sprites and trail for a phase. Update runs each phase
 * by time elapsed since startTime: Launch lasts launchTime and then switches to Repair, and Repair
 * lasts repairTime and then deactivates the GameObject.
 */
using UnityEngine;

public class SkillEffectRepairEmergency : SkillEffect {
    /// <summary>
    /// Trail panel transform. Every stored position is an offset from its position, and each sprite
    /// takes its layer.
    /// </summary>
    private Transform worldOrigin;
    /// <summary>
    /// Launch is the projectile flight toward the target. Repair is the robot and sparks over the
    /// target.
    /// </summary>
    public enum RepairState {
        Launch,
        Repair
    }
    public RepairState repairState;
    private float startTime;
    private Vector3 startPos;
    private Transform target;
    private Vector3 targetPos;
    private Vector3 dist;
    private float rotationTimer;
    private Vector3 upDist;
    private SpriteUnit firingSpriteUnit;
    private PlaySpaceObject targetSpaceObject;
    /// <summary>
    /// Init compares the owner and unit pairs to choose between flying to the target and repairing
    /// in place.
    /// </summary>
    private int skill_owner_type;
    private int skill_unit_no;
    private int skill_target_owner_type;
    private int skill_target_unit_no;
    private int skill_start_tick;
    private int skill_end_tick;
    private int repair;
    /// <summary>
    /// Makes Repair(repair) run once per Init, on the first Update frame of the Repair phase.
    /// </summary>
    private bool repaired;
    /// <summary>
    /// Durations in seconds: the flight, the whole repair phase, one robot move between spots, and
    /// the spark dwell at each spot.
    /// </summary>
    private float launchTime = 0.4f;
    private float repairTime = 1.2f;
    private float repairingMove = 0.15f;
    private float repairingTime = 0.25f;
    /// <summary>
    /// True while sparks show at a spot and false while the robot moves. repairingTimer holds the
    /// Time.time at which the current move or dwell began.
    /// </summary>
    private bool repairing;
    private float repairingTimer;
    /// <summary>
    /// Robot offset from the target's position, interpolated from repairingStartPos to
    /// repairingEndPos during a move.
    /// </summary>
    private Vector3 repairingPos;
    private Vector3 repairingStartPos;
    private Vector3 repairingEndPos;
    public UISprite spRobot;
    public Transform trBullet;
    public UISprite spBulletBodyBefore;
    public UISprite spBulletBodyAfter;
    public Transform trSparkPivot;
    public UISprite spSpark;
    private Xft.XWeaponTrail weaponTrail;

    public void Init(SpriteUnit _firingSpriteUnit, PlaySpaceObject _targetSpaceObject, int _skill_owner_type, int _skill_unit_no, int _skill_target_owner_type, int _skill_target_unit_no, int _skill_start_tick, int _skill_end_tick, int _repair) {
        // If there is no trail panel, nothing is set up and the GameObject is not activated.
        if (UIManager.Instance.trTrailPanel == null) return;
        worldOrigin = UIManager.Instance.trTrailPanel;
        firingSpriteUnit = _firingSpriteUnit;
        targetSpaceObject = _targetSpaceObject;
        skill_owner_type = _skill_owner_type;
        skill_unit_no = _skill_unit_no;
        skill_target_owner_type = _skill_target_owner_type;
        skill_target_unit_no = _skill_target_unit_no;
        skill_start_tick = _skill_start_tick;
        skill_end_tick = _skill_end_tick;
        repair = _repair;
        repaired = false;
        startTime = Time.time;
        // Offsets from worldOrigin, so each frame the world position is rebuilt as
        // worldOrigin.position plus the offset.
        startPos = _firingSpriteUnit.transform.position - worldOrigin.position;
        target = targetSpaceObject.transform;
        targetPos = target.position - worldOrigin.position;
        repairing = false;
        repairingTimer = 0f;
        repairingPos = Vector3.zero;
        repairingStartPos = Vector3.zero;
        repairingEndPos = Vector3.zero;

        spRobot.gameObject.layer = worldOrigin.gameObject.layer;
        spBulletBodyBefore.gameObject.layer = worldOrigin.gameObject.layer;
        spBulletBodyAfter.gameObject.layer = worldOrigin.gameObject.layer;
        spSpark.gameObject.layer = worldOrigin.gameObject.layer;

        // Expects a child named Trail under trBullet that carries the trail component.
        weaponTrail = trBullet.Find("Trail").GetComponent<Xft.XWeaponTrail>();
        gameObject.SetActive(true);

        // A different owner type or unit number means another object is repaired, so the
        // projectile flies first. The same pair means a self-repair, which starts in Repair.
        if (skill_owner_type != skill_target_owner_type || skill_unit_no != skill_target_unit_no) {
            SetState(RepairState.Launch);
        } else {
            SetState(RepairState.Repair);
        }
    }

    public void SetState(RepairState _repairState) {
        repairState = _repairState;
        if (repairState == RepairState.Launch) {
            spRobot.gameObject.SetActive(false);
            spBulletBodyBefore.gameObject.SetActive(true);
            spBulletBodyAfter.gameObject.SetActive(false);
            spSpark.gameObject.SetActive(false);
            // The bullet is rotated so its local up points along the flight vector. The trail is
            // initialised against worldOrigin and started.
            dist = targetPos - startPos;
            transform.position = worldOrigin.position + startPos;
            transform.localRotation = Quaternion.identity;
            trBullet.position = transform.position;
            trBullet.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
            weaponTrail.Init(worldOrigin);
            weaponTrail.Activate();
        } else if (repairState == RepairState.Repair) {
            spRobot.gameObject.SetActive(true);
            spBulletBodyBefore.gameObject.SetActive(false);
            spBulletBodyAfter.gameObject.SetActive(false);
            spSpark.gameObject.SetActive(false);
            repairing = false;
            // The sub-step timer starts now with repairing false, so the first frames move the
            // robot from the target centre (zero offset) toward a random sprite unit's offset.
            repairingTimer = Time.time;
            repairingPos = Vector3.zero;
            SpriteUnit spriteUnit = null;
            if (targetSpaceObject != null) {
                spriteUnit = targetSpaceObject.GetRandomSpriteUnit();
            }
            if (spriteUnit != null) {
                repairingStartPos = Vector3.zero;
                // The end point is the chosen sprite unit's position relative to the target. With
                // no unit, the robot stays at the centre.
                repairingEndPos = spriteUnit.transform.position - targetSpaceObject.transform.position;
            } else {
                repairingStartPos = Vector3.zero;
                repairingEndPos = Vector3.zero;
            }
            transform.position = worldOrigin.position + targetPos + repairingPos;
            transform.localRotation = Quaternion.identity;
            weaponTrail.Deactivate();
            // Resets startTime so that repairTime counts from entering Repair, not from Init.
            startTime = Time.time;
        }
    }

	void Update () {
        if (repairState == RepairState.Launch) {
            // Linear flight toward a target position that is refreshed each frame. At 0.2 s with
            // launchTime 0.4, the bullet is halfway from startPos to targetPos. If the target is
            // gone, the last known position is kept.
            if (startTime + launchTime > Time.time) {
                if (target != null) {
                    targetPos = target.position - worldOrigin.position;
                }
                dist = targetPos - startPos;
                transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / (launchTime);
                transform.localRotation = Quaternion.identity;
                trBullet.position = transform.position;
                // The bullet's heading is refreshed at most once every 0.05 s.
                if (rotationTimer < Time.time) {
                    trBullet.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
                    rotationTimer = Time.time + 0.05f;
                }
            } else {
                // When launchTime has passed, Repair is entered. This frame moves nothing.
                SetState(RepairState.Repair);
            }
        } else if (repairState == RepairState.Repair) {
            if (startTime + repairTime > Time.time) {
                if (target != null) {
                    targetPos = target.position - worldOrigin.position;
                }
                // Robot cycle: move for repairingMove (0.15 s), spark for repairingTime (0.25 s),
                // pick a new spot, and repeat until repairTime ends.
                if (repairing) {
                    // When the dwell ends, the spark is hidden. The next move starts from the
                    // current offset and ends at a new random sprite unit's offset. With no unit,
                    // the robot stays put.
                    if (repairingTimer + repairingTime <= Time.time) {
                        spSpark.gameObject.SetActive(false);
                        SpriteUnit spriteUnit = null;
                        if (targetSpaceObject != null) {
                            spriteUnit = targetSpaceObject.GetRandomSpriteUnit();
                        }
                        if (spriteUnit != null) {
                            repairingStartPos = repairingPos;
                            repairingEndPos = spriteUnit.transform.position - targetSpaceObject.transform.position;
                        } else {
                            repairingStartPos = repairingPos;
                            repairingEndPos = repairingPos;
                        }
                        repairingTimer = Time.time;
                        repairing = false;
                    }
                } else if (repairingTimer + repairingMove > Time.time) {
                    // Example: 0.075 s into a 0.15 s move, repairingPos is halfway between the
                    // start and end offsets.
                    repairingPos = repairingStartPos + (repairingEndPos - repairingStartPos) * (Time.time - repairingTimer) / (repairingMove);
                } else {
                    // When the move ends, a spark appears at a random x from -10 to 9 (the integer
                    // Random.Range excludes its maximum) and y 8, rotated 120 to 239 degrees about
                    // z.
                    spSpark.gameObject.SetActive(true);
                    trSparkPivot.transform.localPosition = new Vector3(Random.Range(-10, 10), 8, 0);
                    trSparkPivot.transform.localRotation = Quaternion.AngleAxis(Random.Range(120, 240), Vector3.forward);
                    repairingTimer = Time.time;
                    repairing = true;
                }
                transform.position = worldOrigin.position + targetPos + repairingPos;

                // Spark frame index. sparkTime*4 equals elapsed/0.15. Example: at 0.4 s, 0.667*4+1
                // = 3.67 truncates to 3, and 3%4+1 = 4 gives "BUILD EFFECT4". The index stays
                // within 1..4 and advances every 0.15 s.
                float sparkIntervalTime = 0.6f;
                float sparkTime = (Time.time - startTime) / sparkIntervalTime;
                int sparkTimeMax = 4;
                int sparkTimeCount = (int)((sparkTime) * sparkTimeMax + 1);
                if (sparkTimeCount < 1) sparkTimeCount = 1;
                sparkTimeCount = (sparkTimeCount % sparkTimeMax) + 1;
                spSpark.spriteName = "BUILD EFFECT" + string.Format("{0:0}", sparkTimeCount);

                // The repair amount is applied at the start of the phase, not at its end.
                if (!repaired) {
                    repaired = true;
                    if (targetSpaceObject != null) {
                        targetSpaceObject.Repair(repair);
                    }
                }
            } else {
                // The GameObject is deactivated rather than destroyed, and Init activates it
                // again.
                gameObject.SetActive(false);
            }
        }
    }
}
