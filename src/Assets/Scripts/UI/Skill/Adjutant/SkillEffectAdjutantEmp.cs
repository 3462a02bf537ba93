/*
 * Animates an EMP projectile in four timed phases driven by Update. It travels from an offset
 * start point to a target point, and on request it spreads an EMP effect to units. Init must run
 * first: it records the start time, stores both ends as positions relative to the trail panel,
 * resets sprites and trails, and calls Update once. Update then picks the phase from elapsed time:
 * warp to the midpoint, approach from the midpoint to the target, a hit animation, then
 * self-destruction. Boom does not depend on the phase timing; it spawns one per-unit EMP effect
 * for each non-null unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEffectAdjutantEmp : SkillEffect
{
    public Transform trBulletParent;
    public Transform trBullet;
    public Transform trRocket;
    public UISprite spBulletBody;
    public UISprite spBulletBodyBoost;
    public UISprite spBulletBodyBoostFlare;
    public UISprite spRocketBody;
    public UISprite spRocketBodyBoost;
    public UISprite spHit;
    public UISprite spAimPoint;
    public UISprite spWarpPoint;
    /// <summary>
    /// Phase durations in seconds. With the defaults the warp ends 1 s after Init, the approach at
    /// 4 s and the hit animation at 5.5 s, after which the object destroys itself.
    /// </summary>
    public float warpTime = 1f;
    public float approachTime = 3f;
    public float hitTime = 1.5f;
    public Vector3 localStartPos = Vector3.zero;

    /// <summary>
    /// Positions below are stored relative to this transform and its current position is added back
    /// every frame, so the effect follows the trail panel if the panel moves.
    /// </summary>
    Transform worldOrigin;
    float startTime;
    Vector3 startPos;
    Vector3 targetPos;
    Vector3 ignitionPos;
    Vector3 dist;
    Xft.XWeaponTrail weaponTrail;
    Xft.XWeaponTrail rocketTrail;
    /// <summary>
    /// One-shot latches, so the ignition and hit switches (sounds, sprites, trails) run once per
    /// phase rather than every frame.
    /// </summary>
    bool ignition;
    bool hit;

    public void Init(Vector3 _targetSpaceLocalPos)
    {
        if (UIManager.Instance.trTrailPanel == null)
            return;

        worldOrigin = UIManager.Instance.trTrailPanel;
        startTime = Time.time;
        // The target point and the start point (target plus localStartPos, both in the parent's
        // local space) go through the parent's matrix into world space, then are made relative to
        // worldOrigin.
        targetPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
        startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;
        // Ignition point is the midpoint of the path. For example, start (0,4,0) and target
        // (0,0,0) give (0,2,0), which is where the warp phase ends.
        ignitionPos = (targetPos + startPos) * 0.5f;
        dist = targetPos - startPos;
        transform.position = worldOrigin.position + targetPos;
        // Points the root's up axis along the flight direction; the marker sprites reset to
        // identity rotation below stay upright regardless.
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
        trBulletParent.position = worldOrigin.position + startPos;

        spWarpPoint.transform.position = worldOrigin.position + startPos;
        spWarpPoint.transform.rotation = Quaternion.identity;
        spAimPoint.transform.rotation = Quaternion.identity;
        spHit.transform.rotation = Quaternion.identity;

        spBulletBody.gameObject.SetActive(true);
        spBulletBodyBoost.gameObject.SetActive(false);
        spBulletBodyBoostFlare.gameObject.SetActive(false);
        spRocketBody.gameObject.SetActive(true);
        spRocketBodyBoost.gameObject.SetActive(true);
        spHit.gameObject.SetActive(false);
        spAimPoint.gameObject.SetActive(true);
        spWarpPoint.gameObject.SetActive(true);
        // Sprites take the trail panel's layer so they render together with it.
        spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
        spHit.gameObject.layer = worldOrigin.gameObject.layer;
        spAimPoint.gameObject.layer = worldOrigin.gameObject.layer;
        spRocketBody.gameObject.layer = worldOrigin.gameObject.layer;
        spWarpPoint.gameObject.layer = worldOrigin.gameObject.layer;

        // Both trails are bound to worldOrigin. The bullet trail stays off until ignition, while
        // the rocket trail runs from the start.
        weaponTrail = trBullet.Find("Trail").GetComponent<Xft.XWeaponTrail>();
        weaponTrail.Init(worldOrigin);
        weaponTrail.Deactivate();
        rocketTrail = trRocket.Find("Trail").GetComponent<Xft.XWeaponTrail>();
        rocketTrail.Init(worldOrigin);
        rocketTrail.Activate();

        ignition = false;
        hit = false;

        // Calling Update here places the bullet at the start point in the same frame as Init,
        // rather than on the next frame.
        Update();
    }

    /// <summary>
    /// Creates a per-unit EMP effect under this object's parent for each non-null unit, passing the
    /// same duration to each. It then plays an explosion sound and a looping sound lasting
    /// _empTime. An empty list still plays both sounds.
    /// </summary>
    public void Boom(List<SpriteUnit> _targetSpriteUnits, float _empTime)
    {
        SkillEffectEmpSelf skillEffectEmpSelf;
        for (int i = 0, count = _targetSpriteUnits.Count; i < count; i++)
        {
            if (_targetSpriteUnits[i] != null)
            {
                GameObject newObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillEffectEmpSelf", transform.parent.gameObject, false);
                skillEffectEmpSelf = newObject.GetComponent<SkillEffectEmpSelf>();
                skillEffectEmpSelf.Init(_targetSpriteUnits[i], _empTime);
            }
        }
        SoundManager.Instance.PlayEffectSound("EMP탄 폭발음", 1f);
        SoundManager.Instance.PlayLoopEffectSound("EMP탄 지속음", 0.5f, _empTime);
    }

    void Update()
    {
        // Warp phase: a straight line from startPos to ignitionPos over warpTime.
        if (startTime + warpTime > Time.time)
        {
            dist = ignitionPos - startPos;
            trBulletParent.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;
            transform.position = worldOrigin.position + targetPos;
        }
        else if (startTime + warpTime + approachTime > Time.time)
        {
            // First approach frame: switch to the boost sprites, start the bullet trail, fade the
            // rocket trail over 0.3 s, and restart every group-1 tween on the rocket, inactive
            // children included.
            if (!ignition)
            {
                ignition = true;
                SoundManager.Instance.PlayEffectSound("로켓 분리음", 1f);
                SoundManager.Instance.PlayEffectSound("EMP탄 발사음", 1f);
                spBulletBodyBoost.gameObject.SetActive(true);
                spBulletBodyBoostFlare.gameObject.SetActive(true);
                spRocketBodyBoost.gameObject.SetActive(false);

                weaponTrail.Activate();
                rocketTrail.StopSmoothly(0.3f);

                UITweener[] tweens = trRocket.GetComponentsInChildren<UITweener>(true);
                for (int i = 0, count = tweens.Length; i < count; i++)
                {
                    if (tweens[i].tweenGroup == 1)
                    {
                        tweens[i].ResetToBeginning();
                        tweens[i].enabled = true;
                    }
                }
            }
            dist = targetPos - ignitionPos;
            // Progress is measured from the end of the warp, so it runs from 0 to 1 over
            // approachTime and ends on targetPos.
            trBulletParent.position = worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / approachTime;
            transform.position = worldOrigin.position + targetPos;
        }
        else if (startTime + warpTime + approachTime + hitTime > Time.time)
        {
            if (!hit)
            {
                hit = true;
                spBulletBody.gameObject.SetActive(false);
                spRocketBody.gameObject.SetActive(false);
                spHit.gameObject.SetActive(true);
                spAimPoint.gameObject.SetActive(false);
                spWarpPoint.gameObject.SetActive(false);

                weaponTrail.StopSmoothly(0.3f);
                rocketTrail.Deactivate();
            }
            transform.position = worldOrigin.position + targetPos;
            // Hit progress runs from 0 to 1 across hitTime and maps to sprite frames 1 to 10,
            // clamped. For example, 0.75 s into a 1.5 s hit gives a value of 0.5, which is frame 6
            // and sprite suffix 06.
            float value = 1f - (startTime + warpTime + approachTime + hitTime - Time.time) / hitTime;
            int frame = (int)(value * (10) + 1);
            if (frame < 1) frame = 1;
            if (frame > (10)) frame = (10);
            spHit.spriteName = "missle_emp_hit_" + string.Format("{0:00}", frame);
        }
        else
        {
            // After all phases the bullet trail is switched off and the whole effect object is
            // destroyed.
            weaponTrail.Deactivate();
            Destroy(gameObject);
        }
    }

    public void Cancel()
    {

    }
}
