/*
 * Plays the detector skill. A rocket carrying a bullet appears at a point offset from a target
 * location and travels to the midpoint during warpTime. It then separates, and the bullet
 * continues to the target during approachTime. A field shows for hitTime, after which an explosion
 * is spawned and the object is destroyed. The phase is chosen only by time elapsed since
 * startTime, and the ignition and hit flags make each phase's one-time setup run once. Init calls
 * Update right away so the positions are set before the first rendered frame.
 */
using UnityEngine;

public class SkillEffectTacticalDetector : SkillEffect {
    private Transform worldOrigin;
    private float startTime;
    private Vector3 startPos;
    private Vector3 targetPos;
    private Vector3 ignitionPos;
    /// <summary>
    /// Phase lengths in seconds. Init overwrites hitTime. localStartPos is the launch point's
    /// offset from the target in the parent's local space.
    /// </summary>
    public float warpTime = 1;
    public float approachTime = 3;
    public float hitTime = 2;
    public Vector3 localStartPos = Vector3.zero;
    private Vector3 dist;
    private Xft.XWeaponTrail rocketTrail;
    private bool ignition;
    private bool hit;
    public Transform trBulletParent;
    public Transform trBullet;
    public Transform trRocket;
    public Transform trFieldParent;
    public GameObject objFieldParent;
    public UISprite spBulletBody;
    public UISprite spRocketBody;
    public UISprite spRocketBodyBoost;
    public UISprite spAimPoint;
    public UISprite spWarpPoint;

    public void Init(Vector3 _targetSpaceLocalPos, float _hitTime) {
        if (UIManager.Instance.trTrailPanel == null) return;
        worldOrigin = UIManager.Instance.trTrailPanel;
        this.hitTime = _hitTime;
        startTime = Time.time;
        // The target's local point in the parent is converted to world space and then stored as an
        // offset from worldOrigin.
        targetPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos) - worldOrigin.position;
        startPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(_targetSpaceLocalPos + localStartPos) - worldOrigin.position;
        // The separation point is the midpoint. For example, a start of (0,100) and a target of
        // (0,0) give (0,50).
        ignitionPos = (targetPos + startPos) * 0.5f;
        dist = targetPos - startPos;
        transform.position = worldOrigin.position + targetPos;
        // The whole effect is turned so that its up axis points from the launch point to the
        // target, while the bullet, field and markers keep world identity rotation.
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, dist);
        trBulletParent.position = worldOrigin.position + startPos;
        trBullet.rotation = Quaternion.identity;
        trFieldParent.rotation = Quaternion.identity;
        spWarpPoint.transform.position = worldOrigin.position + startPos;
        spWarpPoint.transform.rotation = Quaternion.identity;
        spAimPoint.transform.rotation = Quaternion.identity;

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

        // Expects a child named Trail under trRocket. The rocket trail runs from the start.
        rocketTrail = trRocket.Find("Trail").GetComponent<Xft.XWeaponTrail>();
        rocketTrail.Init(worldOrigin);
        rocketTrail.Activate();
        ignition = false;
        hit = false;

		Update();
    }

    void Update () {
        // Warp phase: the bullet parent moves linearly from startPos to ignitionPos. The target
        // point is fixed and is not refreshed.
        if (startTime + warpTime > Time.time) {
            dist = ignitionPos - startPos;
            trBulletParent.position = worldOrigin.position + startPos + dist * (Time.time - startTime) / warpTime;
            transform.position = worldOrigin.position + targetPos;
        } else if (startTime + warpTime + approachTime > Time.time) {
            // One-time separation: plays a sound, shows the bullet, swaps the rocket sprite and
            // hides its boost, fades the trail over 0.3 s, and restarts the tweens in group 1
            // under the rocket, including inactive ones.
            if(!ignition) {
                ignition = true;
                SoundManager.Instance.PlayEffectSound("로켓 분리음", 1.0f);
                spBulletBody.gameObject.SetActive(true);
                spRocketBody.spriteName = "drone_radarjam_launcher";
                spRocketBody.MakePixelPerfect();
                spRocketBodyBoost.gameObject.SetActive(false);
                rocketTrail.StopSmoothly(0.3f);
                UITweener[] twList = trRocket.GetComponentsInChildren<UITweener>(true);
                for(int i = 0, size = twList.Length; i < size; i++) {
                    if (twList[i].tweenGroup == 1) {
                        twList[i].ResetToBeginning();
                        twList[i].enabled = true;
                    }
                }
            }
            dist = targetPos - ignitionPos;
            // Example: with warp 1 and approach 3, at 2.5 s the fraction is 1.5/3, so the bullet
            // is halfway from ignitionPos to targetPos.
            trBulletParent.position = worldOrigin.position + ignitionPos + dist * (Time.time - startTime - warpTime) / approachTime;
            transform.position = worldOrigin.position + targetPos;
        } else if (startTime + warpTime + approachTime + hitTime > Time.time) {
            // On arrival, the field is shown and the rocket, aim point, warp point and trail are
            // turned off, once.
            if(!hit) {
                hit = true;
                spBulletBody.gameObject.SetActive(true);
                spRocketBody.gameObject.SetActive(false);
                objFieldParent.SetActive(true);
                spAimPoint.gameObject.SetActive(false);
                spWarpPoint.gameObject.SetActive(false);
                rocketTrail.Deactivate();
            }
            transform.position = worldOrigin.position + targetPos;
        } else {
            // After warp + approach + hit time, a Boom effect is created under the parent at this
            // position, the effect is destroyed, and the explosion sound plays.
            GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "Boom", transform.parent.gameObject, true);
            obj.GetComponent<ExplosionBoom>().Init(transform.position, 1);
            Destroy(gameObject);
            SoundManager.Instance.PlayEffectSound("비밀병기 폭발음", 1.0f);
        }
    }

    public void Cancel() {
    }
}
