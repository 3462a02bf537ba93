/*
 * Animates a projectile that flies from an offset start point to a target point, holds a field
 * there, and then explodes. Init must run first: it sets hitTime from its argument, stores
 * positions relative to the trail panel, resets sprites and the rocket trail, and calls Update
 * once. Update chooses the phase from elapsed time: warp to the midpoint, approach to the target,
 * a hold with the field shown for hitTime, then a big explosion effect and destruction of this
 * object.
 */
using UnityEngine;

public class SkillEffectAdjutantForceField : SkillEffect
{
    public Transform trBulletParent;
    public Transform trBullet;
    public Transform trRocket;
    public Transform trFieldParent;
    public GameObject objFieldParent;
    public UISprite spFieldFlow;
    public UISprite spBulletBody;
    public UISprite spRocketBody;
    public UISprite spRocketBodyBoost;
    public UISprite spAimPoint;
    public UISprite spWarpPoint;
    public float warpTime = 1f;
    public float approachTime = 3f;
    /// <summary>
    /// Init overwrites this with its _hitTime argument, which sets how long the field stays up
    /// before the explosion.
    /// </summary>
    public float hitTime = 2f;
    public Vector3 localStartPos = Vector3.zero;

    Transform worldOrigin;
    float startTime;
    Vector3 startPos;
    Vector3 targetPos;
    Vector3 ignitionPos;
    Vector3 dist;
    Xft.XWeaponTrail rocketTrail;
    bool ignition;
    bool hit;

    public void Init(Vector3 _targetSpaceLocalPos, float _hitTime)
    {
        if (UIManager.Instance.trTrailPanel == null)
            return;

        worldOrigin = UIManager.Instance.trTrailPanel;
        hitTime = _hitTime;
        startTime = Time.time;
        targetPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
        startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;
        // Midpoint of the path: the warp phase moves to it, and the approach phase moves from it
        // to the target.
        ignitionPos = (targetPos + startPos) * 0.5f;
        dist = targetPos - startPos;
        transform.position = worldOrigin.position + targetPos;
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
        trBulletParent.position = worldOrigin.position + startPos;
        // These resets run after the root rotation above, so the bullet and field stay upright
        // while the root points along the path.
        trBullet.rotation = Quaternion.identity;
        trFieldParent.rotation = Quaternion.identity;

        
        spWarpPoint.transform.position = worldOrigin.position + startPos;
        spWarpPoint.transform.rotation = Quaternion.identity;
        spAimPoint.transform.rotation = Quaternion.identity;

        // The bullet body starts hidden and appears only at ignition; the field stays hidden until
        // the hit phase.
        spBulletBody.gameObject.SetActive(false);
        spRocketBody.gameObject.SetActive(true);
        spRocketBodyBoost.gameObject.SetActive(true);
        objFieldParent.SetActive(false);
        spAimPoint.gameObject.SetActive(true);
        spWarpPoint.gameObject.SetActive(true);
        spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
        objFieldParent.layer = worldOrigin.gameObject.layer;
        spAimPoint.gameObject.layer = worldOrigin.gameObject.layer;
        spRocketBody.gameObject.layer = worldOrigin.gameObject.layer;
        spWarpPoint.gameObject.layer = worldOrigin.gameObject.layer;

        // This effect has only a rocket trail; it is bound to worldOrigin and runs until ignition.
        rocketTrail = trRocket.Find("Trail").GetComponent<Xft.XWeaponTrail>();
        rocketTrail.Init(worldOrigin);
        rocketTrail.Activate();

        ignition = false;
        hit = false;

        Update();
    }

    void Update()
    {
        if (startTime + warpTime > Time.time)
        {
            dist = ignitionPos - startPos;
            trBulletParent.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;
            transform.position = worldOrigin.position + targetPos;
        }
        else if(startTime + warpTime + approachTime > Time.time)
        {
            // First approach frame: show the bullet, drop the rocket boost, fade the rocket trail
            // over 0.3 s, and restart the group-1 tweens on the rocket.
            if (!ignition)
            {
                ignition = true;
                SoundManager.Instance.PlayEffectSound("로켓 분리음", 1f);
                spBulletBody.gameObject.SetActive(true);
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
            // Time elapsed past the warp, divided by approachTime, gives 0 to 1. For example, 1.5
            // s into a 3 s approach puts the bullet halfway from ignitionPos to targetPos.
            trBulletParent.position = worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / approachTime;
            transform.position = worldOrigin.position + targetPos;
        }
        else if (startTime + warpTime + approachTime + hitTime > Time.time)
        {
            if (!hit)
            {
                hit = true;
                spBulletBody.gameObject.SetActive(true);
                spRocketBody.gameObject.SetActive(false);
                // The field is shown once, at the start of the hold. The object stays pinned to
                // targetPos until hitTime has elapsed.
                objFieldParent.SetActive(true);
                spAimPoint.gameObject.SetActive(false);
                spWarpPoint.gameObject.SetActive(false);

                rocketTrail.Deactivate();
            }
            transform.position = worldOrigin.position + targetPos;
        }
        else
        {
            // A BoomBig effect is spawned under the parent and initialised with this object's
            // position. Unity's Destroy takes effect at the end of the frame, so the sound call
            // after it still runs.
            GameObject newObj = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomBig", transform.parent.gameObject, true);
            newObj.GetComponent<ExplosionBoom>().Init(transform.position, 1f);
            Destroy(gameObject);
            SoundManager.Instance.PlayEffectSound("비밀병기 폭발음", 1f);
        }
    }

    public void Cancel()
    {

    }
}
