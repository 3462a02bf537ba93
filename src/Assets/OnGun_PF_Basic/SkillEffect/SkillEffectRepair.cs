/*
 * Drives a repair drone through three states. For another unit, it flies from the firing
 * SpriteUnit to the target PlaySpaceObject (Approach), hovers over the target hopping between its
 * sprite units and applying repair once per server tick (Repair), then flies back (Return) and
 * destroys itself. When caster and target are the same unit, it starts in Repair and is destroyed
 * when repair ends. Repair lasts while the server tick has not passed skill_end_tick, which
 * SetTimer can move on a live effect. SetState prepares sprites and positions on entry, and Update
 * advances the states.
 */
using UnityEngine;

public class SkillEffectRepair : SkillEffect {
    public enum RepairState {
        Approach = 0,
        Repair,
        Return,
    }
    public RepairState repairState = RepairState.Approach;
    public UISprite spRobot;
    public Transform trSparkPivot;
    public UISprite spSpark;

    private Transform worldOrigin = null;
    private float approachTime = 0.8f;
    private float returnTime = 0.8f;
    /// <summary>
    /// Seconds spent moving between repair spots; repairingTime is the seconds spent sparking at
    /// each spot.
    /// </summary>
    private float repairingMove = 0.3f;
    private float repairingTime = 0.5f;
    private float startTime = 0.0f;
    private Vector3 startPos;
    private Transform target = null;
    private Vector3 targetPos;
    private Vector3 dist;
    private Vector3 upDist;

    private SpriteUnit firingSpriteUnit = null;
    private PlaySpaceObject targetSpaceObject = null;

    private int skill_owner_type = 0;
    private int skill_unit_no = 0;
    private int skill_target_owner_type = 0;
    private int skill_target_unit_no = 0;
    private int skill_start_tick = 0;
    private int skill_end_tick = 0;
    /// <summary>
    /// Amount passed to Repair on each server tick.
    /// </summary>
    private int repair = 0;
    /// <summary>
    /// Server tick of the last Repair call; 0 means none has happened yet.
    /// </summary>
    private int last_repair_tick = 0;

    /// <summary>
    /// True while sparking at a spot, false while moving to the next one.
    /// </summary>
    private bool repairing = false;
    private float repairingTimer = 0.0f;
    /// <summary>
    /// Drone offset from the target object's position; repairingStartPos and repairingEndPos hold
    /// the current hop.
    /// </summary>
    private Vector3 repairingPos;
    private Vector3 repairingStartPos;
    private Vector3 repairingEndPos;

    public void Init(SpriteUnit _firingSpriteUnit, PlaySpaceObject _targetSpaceObject, int _skill_owner_type, int _skill_unit_no, int _skill_target_owner_type, int _skill_target_unit_no, int _skill_start_tick, int _skill_end_tick, int _repair) {
        if (UIManager.Instance.trTrailPanel == null) {
            return;
        }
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
        last_repair_tick = 0;

        startTime = Time.time;
        startPos = _firingSpriteUnit.transform.position - worldOrigin.position;
        target = targetSpaceObject.transform;
        targetPos = target.position - worldOrigin.position;

        repairing = false;
        repairingTimer = 0.0f;
        repairingPos = Vector3.zero;
        repairingStartPos = Vector3.zero;
        repairingEndPos = Vector3.zero;

        spRobot.gameObject.layer = worldOrigin.gameObject.layer;
        spSpark.gameObject.layer = worldOrigin.gameObject.layer;

        gameObject.SetActive(true);

        // Caster and target count as the same unit only when both owner type and unit number
        // match; then there is no flight.
        if (skill_owner_type != skill_target_owner_type || skill_unit_no != skill_target_unit_no) {
            SetState(RepairState.Approach);
        } else {
            SetState(RepairState.Repair);
        }
    }

    public int GetSkillTargetOwnerType() {
        return skill_target_owner_type;
    }

    public int GetSkillTargetUnitNo() {
        return skill_target_unit_no;
    }

    /// <summary>
    /// Update reads skill_end_tick every frame, so a later end tick passed here extends the Repair
    /// state.
    /// </summary>
    public void SetTimer(int _skill_start_tick, int _skill_end_tick, int _repair) {
        skill_start_tick = _skill_start_tick;
        skill_end_tick = _skill_end_tick;
        repair = _repair;
    }

    public RepairState GetState() {
        return repairState;
    }

    public void SetState(RepairState _repairState) {
        repairState = _repairState;
        if (repairState == RepairState.Approach) {
            spRobot.gameObject.SetActive(true);
            spSpark.gameObject.SetActive(false);
            dist = targetPos - startPos;
            transform.position = worldOrigin.position + startPos;
            transform.localRotation = Quaternion.identity;
        } else if (repairState == RepairState.Repair) {
            spRobot.gameObject.SetActive(true);
            spSpark.gameObject.SetActive(false);
            repairing = false;
            // repairingTimer marks the start of the first hop; startTime stays as set in Init.
            repairingTimer = Time.time;
            repairingPos = Vector3.zero;
            SpriteUnit su = null;
            if (targetSpaceObject != null) {
                su = targetSpaceObject.GetRandomSpriteUnit();
            }
            if (su != null) {
                repairingStartPos = Vector3.zero;
                // The hop destination is a random sprite unit's offset from the target object; if
                // there is none, the drone stays at the object's centre.
                repairingEndPos = su.transform.position - targetSpaceObject.transform.position;
            } else {
                repairingStartPos = Vector3.zero;
                repairingEndPos = Vector3.zero;
            }
            transform.position = worldOrigin.position + targetPos + repairingPos;
            transform.localRotation = Quaternion.identity;
        } else if (repairState == RepairState.Return) {
            spRobot.gameObject.SetActive(true);
            spSpark.gameObject.SetActive(false);
            // Return starts from the current repairingPos and restarts startTime for the return
            // timer.
            dist = startPos - targetPos;
            transform.position = worldOrigin.position + targetPos + repairingPos;
            transform.localRotation = Quaternion.identity;
            startTime = Time.time;
        }
    }

    void Update() {
        if (repairState == RepairState.Approach) {
            if (startTime + approachTime > Time.time) {
                if (target != null) {
                    targetPos = target.position - worldOrigin.position;
                }
                dist = targetPos - startPos;
                // Linear approach toward the target's current position; for example, 0.4 s into
                // 0.8 s puts the drone halfway.
                transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / approachTime;
                transform.localRotation = Quaternion.identity;
            } else {
                SetState(RepairState.Repair);
            }
        } else if (repairState == RepairState.Repair) {
            // Repair continues while the end tick is not behind the server tick.
            if (skill_end_tick >= PlayInfo.Instance.server_timeid) {
                if (target != null) {
                    targetPos = target.position - worldOrigin.position;
                }
                if (repairing) {
                    // Still sparking; nothing changes until repairingTime has passed.
                    if (repairingTimer + repairingTime > Time.time) {
                    } else {
                        spSpark.gameObject.SetActive(false);
                        SpriteUnit su = null;
                        if (targetSpaceObject != null) {
                            su = targetSpaceObject.GetRandomSpriteUnit();
                        }
                        if (su != null) {
                            // The next hop starts where the drone is; without a sprite unit it
                            // stays put.
                            repairingStartPos = repairingPos;
                            repairingEndPos = su.transform.position - targetSpaceObject.transform.position;
                        } else {
                            repairingStartPos = repairingPos;
                            repairingEndPos = repairingPos;
                        }
                        repairingTimer = Time.time;
                        repairing = false;
                    }
                } else {
                    if (repairingTimer + repairingMove > Time.time) {
                        // Linear hop: 0.15 s into the 0.3 s move puts the drone halfway to
                        // repairingEndPos.
                        repairingPos = repairingStartPos + (repairingEndPos - repairingStartPos) * (Time.time - repairingTimer) / repairingMove;
                    } else {
                        spSpark.gameObject.SetActive(true);
                        // Int Random.Range excludes its upper bound, so the spark appears at an x
                        // from -10 to 9 with an angle from 120 to 239 degrees.
                        trSparkPivot.transform.localPosition = new Vector3(UnityEngine.Random.Range(-10, 10), 8.0f, 0.0f);
                        trSparkPivot.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(120, 240), Vector3.forward);
                        repairingTimer = Time.time;
                        repairing = true;
                    }
                }
                transform.position = worldOrigin.position + targetPos + repairingPos;
                // Spark frames cycle every 0.6 s counted from startTime: t=0.3 gives n=int(3)=3,
                // then 3%4+1=4, so the sprite is "BUILD EFFECT4".
                float t = (Time.time - startTime) / 0.6f;
                int tmp_max = 4;
                int n = (int)(t * tmp_max + 1);
                if (n < 1) {
                    n = 1;
                }
                n = n % tmp_max + 1;
                spSpark.spriteName = "BUILD EFFECT" + string.Format("{0:0}", n);
                // Repair is applied once per change of server tick, however many frames fall
                // within that tick; if the target object is gone, the drone is destroyed instead.
                if (last_repair_tick == 0 || last_repair_tick != PlayInfo.Instance.server_timeid) {
                    last_repair_tick = PlayInfo.Instance.server_timeid;
                    if (targetSpaceObject != null) {
                        targetSpaceObject.Repair(repair);
                    } else {
                        Destroy(this.gameObject);
                    }
                }
            } else {
                // When repair ends, a drone sent to another unit returns if its caster still
                // exists; otherwise it is destroyed at once.
                if (skill_owner_type != skill_target_owner_type || skill_unit_no != skill_target_unit_no) {
                    if (firingSpriteUnit != null) {
                        SetState(RepairState.Return);
                    } else {
                        Destroy(this.gameObject);
                    }
                } else {
                    Destroy(this.gameObject);
                }
            }
        } else if (repairState == RepairState.Return) {
            if (startTime + returnTime > Time.time) {
                if (firingSpriteUnit != null) {
                    // The return destination follows the caster as it moves.
                    startPos = firingSpriteUnit.transform.position - worldOrigin.position;
                }
                // The hover offset shrinks by 1% per frame, so how fast it fades depends on the
                // frame rate.
                repairingPos = repairingPos * 0.99f;
                dist = startPos - targetPos;
                // At t=0 the drone is at the target plus the hover offset; at returnTime it
                // reaches the caster plus whatever remains of that offset.
                transform.position = worldOrigin.position + targetPos + repairingPos + dist * (Time.time - startTime) / returnTime;
                transform.localRotation = Quaternion.identity;
            } else {
                Destroy(this.gameObject);
            }
        }
    }
}
