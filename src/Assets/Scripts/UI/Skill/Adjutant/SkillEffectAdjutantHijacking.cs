/*
 * Animates a projectile that launches from an offset start point, homes onto a moving target
 * transform, and then sticks to it for a while. Init needs a non-null target and records the
 * target's position relative to the trail panel. Update then runs a warp to the midpoint of the
 * initial path, an approach phase that re-reads the target every frame, and a hit phase that keeps
 * the bullet on the target. The effect tears itself down when hitTime ends, or earlier if the
 * target disappears during the hit phase.
 */
using UnityEngine;

public class SkillEffectAdjutantHijacking : SkillEffect
{
    public Transform trBulletParent;
    public Transform trBullet;
    public Transform trRocket;
    public UISprite spBulletBody;
    public UISprite spBulletBodyBoost;
    public UISprite spBulletBodyBoostFlare;
    public UISprite spRocketBody;
    public UISprite spRocketBodyBoost;
    public UISprite spWarpPoint;
    public float warpTime = 1f;
    public float approachTime = 3f;
    public float hitTime = 1.5f;
    public Vector3 localStartPos = Vector3.zero;

    Transform worldOrigin;
    float startTime;
    /// <summary>
    /// The followed transform. Once it is destroyed, Unity's null comparison returns true and the
    /// approach keeps the last known targetPos.
    /// </summary>
    Transform target;
    Vector3 startPos;
    Vector3 targetPos;
    Vector3 ignitionPos;
    Vector3 dist;
    /// <summary>
    /// Time after which the root rotation may be refreshed. It starts at 0, so the first approach
    /// frame rotates immediately; after that it refreshes at most once every 0.05 s.
    /// </summary>
    float rotationTimer;
    Xft.XWeaponTrail weaponTrail;
    Xft.XWeaponTrail rocketTrail;
    bool ignition;
    bool hit;

    public void Init(Vector3 _targetSpaceLocalPos, Transform _target)
    {
        if (UIManager.Instance.trTrailPanel == null)
            return;

        worldOrigin = UIManager.Instance.trTrailPanel;
        startTime = Time.time;
        target = _target;
        // The target point comes from the target transform's world position; _targetSpaceLocalPos
        // only sets the start point.
        targetPos = target.position - worldOrigin.position;
        startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;
        // ignitionPos is fixed here from the initial target position and is not updated when the
        // target moves, so the approach always begins at this midpoint.
        ignitionPos = (targetPos + startPos) * 0.5f;
        dist = targetPos - startPos;
        transform.position = worldOrigin.position + targetPos;
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
        trBulletParent.position = worldOrigin.position + startPos;

        spWarpPoint.transform.position = worldOrigin.position + startPos;
        spWarpPoint.transform.rotation = Quaternion.identity;

        spBulletBody.gameObject.SetActive(true);
        spBulletBodyBoost.gameObject.SetActive(false);
        spBulletBodyBoostFlare.gameObject.SetActive(false);
        spRocketBody.gameObject.SetActive(true);
        spRocketBodyBoost.gameObject.SetActive(true);
        spWarpPoint.gameObject.SetActive(true);
        spBulletBody.gameObject.layer = worldOrigin.gameObject.layer;
        spRocketBody.gameObject.layer = worldOrigin.gameObject.layer;
        spWarpPoint.gameObject.layer = worldOrigin.gameObject.layer;

        weaponTrail = trBullet.Find("Trail").GetComponent<Xft.XWeaponTrail>();
        weaponTrail.Init(worldOrigin);
        weaponTrail.Deactivate();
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
            // Warp phase: a straight line from startPos to ignitionPos over warpTime.
            trBulletParent.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;
            transform.position = worldOrigin.position + targetPos;
        }
        else if (startTime + warpTime + approachTime > Time.time)
        {
            // One-time ignition: show the boost sprites, turn the bullet trail on, fade the rocket
            // trail over 0.3 s, and restart the group-1 rocket tweens.
            if (!ignition)
            {
                ignition = true;
                SoundManager.Instance.PlayEffectSound("로켓 분리음", 1f);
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
            // Homing: the target is re-sampled every frame, so the end point of the interpolation
            // moves and the bullet lands on the target's current position as progress reaches 1.
            if (target != null)
            {
                targetPos = target.position - worldOrigin.position;
            }
            dist = targetPos - ignitionPos;
            trBulletParent.position = worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / approachTime;
            transform.position = worldOrigin.position + targetPos;

            if(rotationTimer < Time.time)
            {
                // Reorients the root along the current segment from ignitionPos to the target.
                transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
                rotationTimer = Time.time + 0.05f;
            }
        }
        else if (startTime + warpTime + approachTime + hitTime > Time.time)
        {
            // Entering the hit phase: play the hit sound, hide the rocket and the warp marker, and
            // fade the bullet trail.
            if (!hit)
            {
                hit = true;
                SoundManager.Instance.PlayEffectSound("함선 탈취 (발사체)", 1f);
                spRocketBody.gameObject.SetActive(false);
                spWarpPoint.gameObject.SetActive(false);

                weaponTrail.StopSmoothly(0.3f);
                rocketTrail.Deactivate();
            }
            // While the target lives, the bullet and root sit on it with identity rotation. If the
            // target is gone, the effect ends at once instead of waiting out hitTime.
            if (target != null)
            {
                targetPos = target.position - worldOrigin.position;
                trBulletParent.position = worldOrigin.position + targetPos;
                transform.position = worldOrigin.position + targetPos;
                transform.localRotation = Quaternion.identity;
                spBulletBody.transform.rotation = Quaternion.identity;
            }
            else
            {
                spBulletBody.gameObject.SetActive(false);
                weaponTrail.Deactivate();
                Destroy(gameObject);
            }
        }
        else
        {
            // Once hitTime has passed, the bullet is hidden, its trail switched off and the object
            // destroyed.
            spBulletBody.gameObject.SetActive(false);
            weaponTrail.Deactivate();
            Destroy(gameObject);
        }
    }

    public void Cancel()
    {

    }
}
