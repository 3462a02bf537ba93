/*
 * Animates a carrier projectile that flies from an offset start point toward a target point, and
 * on request releases missile rockets from its current position. Init stores the damage and the
 * path relative to the trail panel, then calls Update once. Update has two timed phases, a slow
 * warp over the first quarter of the path and a faster ignition run over the rest, and then
 * destroys the object. There is no separate hit phase. Fire spawns the missiles and then hides the
 * carrier body.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEffectAdjutantMultiMissile : SkillEffect
{
    public Transform trBulletParent;
    public Transform trBullet;
    public Transform trRocket;
    public GameObject objBulletBody;
    public UISprite spBulletBodyBoost;
    public UISprite spBulletBodyBoostFlare;
    public UISprite spRocketBody;
    public UISprite spRocketBodyBoost;
    public UISprite spAimPoint;
    public UISprite spWarpPoint;
    /// <summary>
    /// With the defaults the carrier covers a quarter of the path in 3 s and the remaining three
    /// quarters in 1 s, and is destroyed 4 s after Init.
    /// </summary>
    public float warpTime = 3f;
    public float ignitionTime = 1f;
    public Vector3 localStartPos = Vector3.zero;

    Transform worldOrigin;
    float startTime;
    Vector3 startPos;
    Vector3 targetPos;
    Vector3 ignitionPos;
    Vector3 dist;
    /// <summary>
    /// Stored in Init and passed to each missile that Fire creates.
    /// </summary>
    float damage;
    Xft.XWeaponTrail rocketTrail;
    bool ignition;
    int attack_type = 2;

    public void Init(Vector3 _targetSpaceLocalPos, float _damage)
    {
        if (UIManager.Instance.trTrailPanel == null)
            return;

        worldOrigin = UIManager.Instance.trTrailPanel;
        startTime = Time.time;
        targetPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
        startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;
        // The ignition point sits three quarters of the way to the target. For example, start
        // (0,8,0) and target (0,0,0) give (0,2,0).
        ignitionPos = targetPos * 0.75f + startPos * 0.25f;
        dist = targetPos - startPos;
        transform.position = worldOrigin.position + targetPos;
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
        trBulletParent.position = worldOrigin.position + startPos;

        spWarpPoint.transform.position = worldOrigin.position + startPos;
        spWarpPoint.transform.rotation = Quaternion.identity;
        spAimPoint.transform.rotation = Quaternion.identity;
        damage = _damage;

        objBulletBody.SetActive(true);
        spBulletBodyBoost.gameObject.SetActive(false);
        spBulletBodyBoostFlare.gameObject.SetActive(false);
        spRocketBody.gameObject.SetActive(true);
        spRocketBodyBoost.gameObject.SetActive(true);
        spAimPoint.gameObject.SetActive(true);
        spWarpPoint.gameObject.SetActive(true);

        // These elements take the trail panel's layer so they render with it; the boost sprites
        // keep their own layer.
        objBulletBody.layer = worldOrigin.gameObject.layer;
        spAimPoint.gameObject.layer = worldOrigin.gameObject.layer;
        spRocketBody.gameObject.layer = worldOrigin.gameObject.layer;
        spWarpPoint.gameObject.layer = worldOrigin.gameObject.layer;

        rocketTrail = trRocket.Find("Trail").GetComponent<Xft.XWeaponTrail>();
        rocketTrail.Init(worldOrigin);
        rocketTrail.Activate();
        ignition = false;

        Update();
    }

    /// <summary>
    /// Spawns one MultiMissileRocket under the parent for each non-null target point. Each starts
    /// at the carrier body's current world position and carries the stored damage. The body is then
    /// hidden, even if the list is empty.
    /// </summary>
    public void Fire(List<TargetPoint> _targetPoints)
    {
        GameObject newObject;
        for (int i = 0, count = _targetPoints.Count; i < count; i++)
        {
            if (_targetPoints[i] != null)
            {
                newObject = ResourceManager.Instance.CreateObject("UnitsEffects", "MultiMissileRocket", transform.parent.gameObject, false);
                newObject.GetComponent<MissileRocket>().Init(objBulletBody.transform.position, _targetPoints[i], damage, false);
            }
        }

        objBulletBody.SetActive(false);
    }

    void Update()
    {   
        if (startTime + warpTime > Time.time)
        {
            dist = ignitionPos - startPos;
            trBulletParent.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;
            transform.position = worldOrigin.position + targetPos;
        }
        else if (startTime + warpTime + ignitionTime > Time.time)
        {
            // First ignition frame: hide the aim and warp markers, switch to the boost sprites,
            // fade the rocket trail, and restart the group-1 rocket tweens.
            if (!ignition)
            {
                ignition = true;
                SoundManager.Instance.PlayEffectSound("로켓 분리음", 1f);
                spAimPoint.gameObject.SetActive(false);
                spWarpPoint.gameObject.SetActive(false);
                spBulletBodyBoost.gameObject.SetActive(true);
                spBulletBodyBoostFlare.gameObject.SetActive(true);
                spRocketBodyBoost.gameObject.SetActive(false);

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
            // Time elapsed past the warp, divided by ignitionTime, brings the carrier to targetPos
            // just as ignitionTime runs out.
            trBulletParent.position = worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / ignitionTime;
            transform.position = worldOrigin.position + targetPos;
        }
        else
        {
            // There is no hit phase: the object is destroyed as soon as the ignition run ends,
            // whether or not Fire was called.
            rocketTrail.Deactivate();
            Destroy(gameObject);
        }
    }

    public void Cancel()
    {

    }
}
