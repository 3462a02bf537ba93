/*
 * Plays a self-repair effect. A repair robot hovers over the target object, hopping between random
 * sprite units while sparks flash, for totalRepairTime, and the target's Repair is called once.
 * Init places the robot at the target and picks the first spot. Update runs the move-and-spark
 * cycle with the target's position refreshed each frame, applies the repair on its first frame,
 * and destroys the GameObject when time runs out.
 */
using UnityEngine;

public class SkillEffectRepairSelf : SkillEffect {
    private Transform worldOrigin;
    private float startTime;
    private Vector3 startPos;
    private Transform target;
    private Vector3 targetPos;
    private Vector3 dist;
    private Vector3 upDist;
    private PlaySpaceObject targetSpaceObject;
    private int repair;
    private bool hit;
    /// <summary>
    /// Durations in seconds: the whole effect, one robot move, and the spark dwell at each spot.
    /// </summary>
    private float totalRepairTime = 1.2f;
    private float repairingMove = 0.1f;
    private float repairingTime = 0.3f;
    private bool repairing;
    private float repairingTimer;
    private Vector3 repairingPos;
    private Vector3 repairingStartPos;
    private Vector3 repairingEndPos;
    public UISprite spRobot;
    public Transform trSparkPivot;
    public UISprite spSpark;

    public void Init(PlaySpaceObject _targetSpaceObject, int _repair) {
        // If there is no trail panel, the effect is not set up or shown.
        if (UIManager.Instance.trTrailPanel == null) return;
        worldOrigin = UIManager.Instance.trTrailPanel;
        targetSpaceObject = _targetSpaceObject;
        repair = _repair;
        startTime = Time.time;
        startPos = targetSpaceObject.transform.position - worldOrigin.position;
        target = targetSpaceObject.transform;
        targetPos = target.position - worldOrigin.position;
        spRobot.gameObject.layer = worldOrigin.gameObject.layer;
        spSpark.gameObject.layer = worldOrigin.gameObject.layer;

        gameObject.SetActive(true);
        spRobot.gameObject.SetActive(true);
        spSpark.gameObject.SetActive(false);
        hit = false;
        repairing = false;
        // The sub-step timer starts at Init with repairing false, so the first frames move the
        // robot from the target centre toward the first chosen spot.
        repairingTimer = Time.time;
        repairingPos = Vector3.zero;
        SpriteUnit spriteUnit = null;
        if (targetSpaceObject != null) {
            spriteUnit = targetSpaceObject.GetRandomSpriteUnit();
        }
        if (spriteUnit != null) {
            repairingStartPos = Vector3.zero;
            // The spot is the sprite unit's position relative to the target. With no unit, the
            // robot stays at the centre.
            repairingEndPos = spriteUnit.transform.position - targetSpaceObject.transform.position;
        } else {
            repairingStartPos = Vector3.zero;
            repairingEndPos = Vector3.zero;
        }
        transform.position = worldOrigin.position + targetPos + repairingPos;
        transform.localRotation = Quaternion.identity;
    }

	void Update () {
        if (startTime + totalRepairTime > Time.time) {
            if (target != null) {
                targetPos = target.position - worldOrigin.position;
            }
            // Cycle: move for 0.1 s, spark for 0.3 s, then choose the next spot starting from the
            // current offset. With no sprite unit, the robot stays put.
            if (repairing) {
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
                // Example: 0.05 s into a 0.1 s move, the robot is halfway to repairingEndPos.
                repairingPos = repairingStartPos + (repairingEndPos - repairingStartPos) * (Time.time - repairingTimer) / (repairingMove);
            } else {
                spSpark.gameObject.SetActive(true);
                // Random spark placement: x from -10 to 9, y 8, rotation from 120 to 239 degrees
                // about z.
                trSparkPivot.transform.localPosition = new Vector3(Random.Range(-10, 10), 8, 0);
                trSparkPivot.transform.localRotation = Quaternion.AngleAxis(Random.Range(120, 240), Vector3.forward);
                repairingTimer = Time.time;
                repairing = true;
            }
            transform.position = worldOrigin.position + targetPos + repairingPos;

            float sparkIntervalTime = 0.6f;
            float sparkTime = (Time.time - startTime) / sparkIntervalTime;
            int sparkTimeMax = 4;
            // Cycles the spark sprite through frames 1..4, one step every 0.15 s. For example, 0.4
            // s elapsed gives frame 4.
            int sparkTimeCount = (int)((sparkTime) * sparkTimeMax + 1);
            if (sparkTimeCount < 1) sparkTimeCount = 1;
            sparkTimeCount = (sparkTimeCount % sparkTimeMax) + 1;
            spSpark.spriteName = "BUILD EFFECT" + string.Format("{0:0}", sparkTimeCount);

            // Repair is applied once, on the first Update frame.
            if (!hit) {
                hit = true;
                if (targetSpaceObject != null) {
                    targetSpaceObject.Repair(repair);
                }
            }
        } else {
            // Unlike the emergency repair effect, this one destroys its GameObject at the end.
            Destroy(gameObject);
        }
    }
}
