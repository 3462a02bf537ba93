/*
 * Sends a hacking drone from a start transform to a SpriteUnit over a fixed 1 s. On arrival it
 * hides the drone, plays sounds and starts the target's hacking effect for the skill's duration.
 * Update picks the phase by time elapsed since Init: approach, hit, then deactivation once both
 * windows are over.
 */
using UnityEngine;

public class SkillEffectHacking : SkillEffect {
    public Transform trBullet;
    public UISprite spBulletBody;

    private Transform worldOrigin = null;
    private float approachTime = 1.0f;
    private float hitTime = 5.0f;
    private float startTime = 0.0f;
    private Vector3 startPos;
    private Transform target = null;
    private Vector3 targetPos;
    private Vector3 dist;
    private Transform startPoint = null;

    private SpriteUnit targetSpriteUnit = null;
    
    private bool hit = false;
    private int last_n = 0;

    public void Init(Transform _startPoint, SpriteUnit _targetSpriteUnit, int _skill_start_tick, int _skill_end_tick) {
        if (UIManager.Instance.trTrailPanel == null) {
            return;
        }
        worldOrigin = UIManager.Instance.trTrailPanel;
        // Each tick counts as 0.5 s, so ticks 10 to 20 give a 5 s hack; the approach time is not
        // derived from ticks.
        hitTime = (_skill_end_tick - _skill_start_tick) * 0.5f;
        startPoint = _startPoint;
        targetSpriteUnit = _targetSpriteUnit;
        startTime = Time.time;
        startPos = startPoint.position - worldOrigin.position;
        target = targetSpriteUnit.transform;
        targetPos = target.position - worldOrigin.position;
        spBulletBody.gameObject.SetActive(true);
        spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;

        dist = targetPos - startPos;
        transform.position = worldOrigin.position + startPos;
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
        
        hit = false;
        gameObject.SetActive(true);
    }

    void Update() {
        if (target != null) {
            targetPos = target.position - worldOrigin.position;
        }
        if (startTime + approachTime > Time.time) {
            if (target != null) {
                targetPos = target.position - worldOrigin.position;
            }
            dist = targetPos - startPos;
            // Linear move that tracks the moving target: at 0.5 s the drone is halfway from the
            // start offset to the target's current offset.
            transform.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / approachTime;
            // For the whole approach, the identity rotation replaces the heading set in Init.
            transform.localRotation = Quaternion.identity;
        } else if (startTime + approachTime + hitTime > Time.time) {
            // First hit frame only: the loop sound and HackingEffect both receive hitTime, so they
            // share the phase length.
            if (!hit) {
                hit = true;
                SoundManager.Instance.PlayEffectSound("위성 해킹 드론 - 폭발음");
                SoundManager.Instance.PlayLoopEffectSound("위성 해킹 드론 - 지속음", 1.0f, hitTime);
                spBulletBody.gameObject.SetActive(false);
                if (targetSpriteUnit != null) {
                    targetSpriteUnit.HackingEffect(hitTime);
                }
            }
        } else {
            // The object stays active but invisible until the hit window closes, then deactivates.
            gameObject.SetActive(false);
        }
    }
}
