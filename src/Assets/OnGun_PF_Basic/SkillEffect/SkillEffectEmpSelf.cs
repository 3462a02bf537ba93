/*
 * Plays the EMP hit flashes directly on a SpriteUnit for a duration given in seconds, with no
 * flight phase. Init places the effect on the target relative to the trail panel. Update locks the
 * target down on its first frame, cycles the flash sprites while following the target, then
 * releases lockdown and deactivates once hitTime has passed.
 */
using UnityEngine;

public class SkillEffectEmpSelf : SkillEffect {
    public UISprite spHit;
    public UISprite spHit2;

    private Transform worldOrigin = null;
    private float hitTime = 3.0f;
    private float startTime = 0.0f;
    private Vector3 startPos;
    private Transform target = null;
    private Vector3 targetPos;
    private Vector3 dist;
    private Vector3 upDist;

    private SpriteUnit targetSpriteUnit = null;
    
    private bool hit = false;
    private int hitRandomSeed = 0;
    private int last_n = 0;

    public void Init(SpriteUnit _targetSpriteUnit, float _hitTime) {
        // Without the trail panel nothing is set and the object stays as it was.
        if (UIManager.Instance.trTrailPanel == null) {
            return;
        }
        worldOrigin = UIManager.Instance.trTrailPanel;
        targetSpriteUnit = _targetSpriteUnit;
        hitTime = _hitTime;
        startTime = Time.time;
        target = targetSpriteUnit.transform;
        targetPos = target.position - worldOrigin.position;
        
        spHit.gameObject.SetActive(false);
        spHit2.gameObject.SetActive(false);
        
        spHit.gameObject.layer = worldOrigin.gameObject.layer;
        spHit2.gameObject.layer = worldOrigin.gameObject.layer;

        spHit.transform.localScale = new Vector3(targetSpriteUnit.empScale, targetSpriteUnit.empScale, targetSpriteUnit.empScale);
        spHit2.transform.localScale = new Vector3(targetSpriteUnit.empScale, targetSpriteUnit.empScale, targetSpriteUnit.empScale);
        transform.position = worldOrigin.position + targetPos;
        hit = false;
        gameObject.SetActive(true);
    }

    void Update() {
        if (target != null) {
            targetPos = target.position - worldOrigin.position;
        }
        // The hit phase starts at once; a hitTime of zero or less skips it, and the first Update
        // goes straight to release.
        if (startTime + hitTime > Time.time) {
            if (!hit) {
                hit = true;
                hitRandomSeed = UnityEngine.Random.Range(0, 20);
                spHit.gameObject.SetActive(true);
                spHit2.gameObject.SetActive(true);
                if (targetSpriteUnit != null) {
                    targetSpriteUnit.SetLockdowned(true);
                }
            }
            transform.position = worldOrigin.position + targetPos;

            float flash_time = 1.0f;
            float t = (Time.time - startTime) / flash_time;
            int tmp_max = 19;
            // Same flash cycle as the missile effect: 19 frames per second, shifted by
            // hitRandomSeed and wrapped into 1..19.
            int n = (int)(t * tmp_max + 1);
            if (n < 1) {
                n = 1;
            }
            
            n = (n + hitRandomSeed) % tmp_max + 1;

            spHit.spriteName = "emp_" + string.Format("{0:00}", n);
            if (last_n != n) {
                last_n = n;
                // Int Random.Range excludes its upper bound, giving the "emp2_" prefix and a frame
                // from 01 to 18.
                spHit2.spriteName = "emp" + UnityEngine.Random.Range(2, 3) + "_" + string.Format("{0:00}", UnityEngine.Random.Range(1, 19));
            }
            
            // A vanished target ends the effect without calling SetLockdowned(false).
            if (targetSpriteUnit == null) {
                gameObject.SetActive(false);
            }
        } else {
            if (targetSpriteUnit != null) {
                targetSpriteUnit.SetLockdowned(false);
            }
            gameObject.SetActive(false);
        }
    }
}
