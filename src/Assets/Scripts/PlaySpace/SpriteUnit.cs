/*
 * Base for a unit's visual. It keeps pooled target points for incoming fire, finds fire and trail
 * points under its Scaler child, and drives the HP and RP gauges. SetHp and SetRp scale the gauge
 * sprites and stamp the change time. Update then calls the subclass hook and fades the bars in for
 * 2.5 s after a change and slowly out afterwards. Subclasses override the empty virtual hooks,
 * while Die, Camouflage and the other effect methods spawn prefabs through ResourceManager.
 */
using UnityEngine;

public class SpriteUnit : MonoBehaviour {
    
    public int unitid = 101;
    public int unitlevel = 1;
    protected float lastHpChangeTime = 0;
    protected float hpAlpha = 0f;
    protected bool hpBarAnimation = false;
    /// <summary>
    /// Holds at most ten TargetPoint objects per sprite. They are parented under Scaler and are not
    /// removed here.
    /// </summary>
    private System.Collections.Generic.List<TargetPoint> weaponTargetPool =
        new System.Collections.Generic.List<TargetPoint>();

    protected bool showHp = true;
    protected bool showRp = true;

    protected float hp = 1f;
    protected float rp = 1f;

    public string destroyBoomType = "Boom";
    public float destroyBoomScale = 1f;

    public float empScale = 0.15f;
    public float camouflageScale = 0.15f;

    UISprite spHpGauge = null;
    UISprite spHpGaugeBg = null;
    UISprite spRpGauge = null;
    UISprite spRpGaugeBg = null;

    protected float camouflage_z_shift = 0f;

    private bool isWillLockDowned = false;
    private bool isLockDowned = false;

    protected WeaponController weaponController = null;

    public virtual TargetPoint GetWeaponTargetPoint() {
        // Once ten exist, a random existing point is reused instead of creating another, so many
        // shooters share the same points.
        if (weaponTargetPool.Count >= 10) {
            return weaponTargetPool[Random.Range(0, weaponTargetPool.Count)];
        }

        GameObject targetPointObj = new GameObject();
        targetPointObj.name = "TargetPoint";
        // Requires a child named Scaler. The point starts at its origin with identity rotation and
        // unit scale.
        targetPointObj.transform.parent = gameObject.transform.Find("Scaler");
        targetPointObj.transform.localPosition = Vector3.zero;
        targetPointObj.transform.localRotation = Quaternion.identity;
        targetPointObj.transform.localScale = Vector3.one;

        // Layer 보정
        targetPointObj.layer = gameObject.layer;

        // When both bound markers exist, the point gets a random x and y between them; otherwise
        // it stays at the Scaler origin.
        Transform tr1 = transform.Find("Scaler").Find("TargetPointMin");
        Transform tr2 = transform.Find("Scaler").Find("TargetPointMax");
        if (tr1 != null && tr2 != null) {
            Vector3 localPos = targetPointObj.transform.localPosition;
            localPos.x = Random.Range(tr1.localPosition.x, tr2.localPosition.x);
            localPos.y = Random.Range(tr1.localPosition.y, tr2.localPosition.y);
            targetPointObj.transform.localPosition = localPos;
        }

        TargetPoint targetPoint = targetPointObj.AddComponent<TargetPoint>();
        // The owning PlaySpaceObject is looked up on this sprite's parent.
        targetPoint.Init(this.transform.parent.GetComponent<PlaySpaceObject>());
        weaponTargetPool.Add(targetPoint);
        return targetPoint;
    }

    public virtual Transform GetFirePoint(int _firePointId = 0) {
        // Pivots are numbered by the id, as FirePointPivot0, FirePointPivot1 and so on. With no
        // matching pivot, the sprite's own transform serves as the fire point.
        Transform pivot = transform.Find("Scaler").Find("FirePointPivot" + _firePointId);
        if (pivot != null) {
            return pivot.Find("Point");
        } else {
            return transform;
        }
    }

    public virtual void Fire(TargetPoint _targetPoint, float _damage) {
    }

    public virtual Transform GetWarpTrailPoint() {
        Transform pivot = transform.Find("Scaler").Find("TrailPointPivot");
        if (pivot != null) {
            return pivot.Find("WarpTrailPoint");
        } else {
            return transform;
        }
    }

    public void SetWillLockdowned(bool _isWillLockDowned) {
        isWillLockDowned = _isWillLockDowned;
    }

    public bool GetWillLockdowned() {
        return isWillLockDowned;
    }

    public void SetLockdowned(bool _isLockDowned) {
        isLockDowned = _isLockDowned;

        // The WeaponController is looked up lazily and is told the lockdown state on every call.
        if (weaponController == null) {
            weaponController = GetComponent<WeaponController>();
        }

        if (weaponController != null) {
            weaponController.SetLockdownWeapon(isLockDowned);
        }
    }

    public bool GetLockdowned() {
        return isLockDowned;
    }

    public void ShowHp(bool _showHp, bool _showRp = false) {
        // These flags also gate SetHp, SetRp and the fade in UpdateHpAlpha, so hidden bars stop
        // taking updates.
        showHp = _showHp;
        showRp = _showRp;

        if (transform.Find("HP") != null) {
            transform.Find("HP").gameObject.SetActive(_showHp);
        }

        if (transform.Find("RP") != null) {
            transform.Find("RP").gameObject.SetActive(_showRp);
        }
    }

    public void SetHp(float _hp, bool _friend) {
        if (showHp) {
            // The change time is stamped only when the value differs, so sending the same value
            // repeatedly lets the bar fade out.
            if (hp != _hp) {
                lastHpChangeTime = Time.time;
            }

            hp = _hp;

            // The lookups are cached on first use and need HP/Gauge children. The background is
            // the HP object itself, and its alpha is what UpdateHpAlpha fades.
            if (spHpGauge == null) {
                spHpGauge = transform.Find("HP").Find("Gauge").GetComponent<UISprite>();
                spHpGaugeBg = transform.Find("HP").GetComponent<UISprite>();
            }

            if (spHpGauge != null) {
                // The value is used directly as the x scale, so it acts as a fraction from 0 to 1.
                // Friendly and hostile bars use different sprites.
                spHpGauge.transform.localScale = new Vector3(_hp, 1, 1);

                if (_friend) {
                    spHpGauge.spriteName = "atkbar2";
                } else {
                    spHpGauge.spriteName = "atkbar3";
                }
            }
        }
    }

    public void SetRp(float _rp) {
        if (showRp) {
            // RP changes share lastHpChangeTime with HP, so a change in either one fades both bars
            // in.
            if (rp != _rp) {
                lastHpChangeTime = Time.time;
            }
            rp = _rp;

            if (spRpGauge == null) {
                spRpGauge = transform.Find("RP").Find("Gauge").GetComponent<UISprite>();
                spRpGaugeBg = transform.Find("RP").GetComponent<UISprite>();
            }

            if (spRpGauge != null) {
                spRpGauge.transform.localScale = new Vector3(_rp, 1, 1);
            }
        }
    }

    public void ShowHpBarMoment() {
        lastHpChangeTime = Time.time;
    }

    /// <summary>
    /// Zero clears the animation flag; any other value keeps the bars fully opaque. On both
    /// backgrounds, tweens whose tweenGroup equals the value restart and all others are disabled.
    /// Nothing happens until SetHp or SetRp has cached the backgrounds.
    /// </summary>
    public void ShowHpBarAnimation(int _aniType) {
        if (_aniType == 0) {
            hpBarAnimation = false;
        } else {
            hpBarAnimation = true;
        }

        if (spHpGaugeBg != null) {
            UITweener[] list = spHpGaugeBg.GetComponentsInChildren<UITweener>(true);
            for (int i = 0, imax = list.Length; i < imax; i++) {
                if (list[i].tweenGroup == _aniType) {
                    list[i].ResetToBeginning();
                    list[i].enabled = true;
                } else {
                    list[i].enabled = false;
                }
            }
        }

        if (spRpGaugeBg != null) {
            UITweener[] list = spRpGaugeBg.GetComponentsInChildren<UITweener>(true);
            for (int i = 0, imax = list.Length; i < imax; i++) {
                if (list[i].tweenGroup == _aniType) {
                    list[i].ResetToBeginning();
                    list[i].enabled = true;
                } else {
                    list[i].enabled = false;
                }
            }
        }
    }

    void Update() {
        UpdateCallback();

        UpdateHpAlpha();
    }

    public virtual void UpdateCallback() {
    }

    /// <summary>
    /// Fading in runs at 2 per second, 0.5 s to full; fading out runs at 0.5 per second, 2 s to
    /// empty. For example, 3 s after a change, hpAlpha has dropped by 0.25 from the half second
    /// spent past the 2.5 s window.
    /// </summary>
    public void UpdateHpAlpha() {
        if (showHp || showRp) {
            if (hpBarAnimation) {
                hpAlpha = 1;
            } else if (lastHpChangeTime > 0 && lastHpChangeTime + 2.5f > Time.time) {
                hpAlpha += Time.deltaTime * 2;
            } else {
                hpAlpha -= Time.deltaTime * 0.5f;
            }
            if (hpAlpha > 1) hpAlpha = 1;
            if (hpAlpha < 0) hpAlpha = 0;
            if (spHpGaugeBg != null) spHpGaugeBg.alpha = hpAlpha;
            if (spRpGaugeBg != null) spRpGaugeBg.alpha = hpAlpha;
        }
    }

    public virtual void Die(bool _silent) {
        if (!_silent) {
            // The prefab is picked by destroyBoomType and placed in the TrailPanel child of this
            // sprite's grandparent, so the sprite must sit two levels below that panel's owner.
            GameObject obj = ResourceManager.Instance.CreateObject(
                "UnitsEffects", "" + destroyBoomType, transform.parent.parent.Find("TrailPanel").gameObject, true);
            obj.GetComponent<ExplosionBoom>().Init(transform.position, destroyBoomScale);
        }
    }

    public virtual void Camouflage() {
        GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "CamouflageEffect", gameObject, false);
        obj.GetComponent<CamouflageEffect>().Init(camouflageScale);
    }

    public virtual void HackingEffect(float boomTime) {
        GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "HackingEffect", gameObject, false);
        // The hacking prefab is driven through its CamouflageEffect component, with a timer.
        obj.GetComponent<CamouflageEffect>().InitTimer(camouflageScale, boomTime);
    }

    public virtual void HologramEffect() {
        GameObject obj = ResourceManager.Instance.CreateObject("UnitsEffects", "HologramEffect", gameObject, false);
        obj.GetComponent<CamouflageEffect>().Init(camouflageScale);
    }

    public void SetCamouflagePosZ(float _camouflage_z_shift) {
        camouflage_z_shift = _camouflage_z_shift;
        // Only z changes; x and y are kept.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, camouflage_z_shift);
    }

    public void EquipEcm() {
        // An ECM effect already below this sprite is re-initialised instead of adding another, so
        // repeated calls don't stack effects.
        SkillBuffECM skillBuffECM = GetComponentInChildren<SkillBuffECM>();
        if (skillBuffECM == null) {
            GameObject effectEcm = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffECM", gameObject, false);
            effectEcm.GetComponent<SkillBuffECM>().Init();
        } else {
            skillBuffECM.Init();
        }
    }

    public virtual void Stolen(float _stolenAmount) {

    }

    public virtual void UpdateResources(int _crystal, int _gas, int _antimatter) {
    }

    public virtual void SetLight(bool lightOn) {
    }

    public virtual void SetOperating(bool operating) {
    }

    public virtual void HitShield(Vector3 _hitWorldPos) {
    }

    public virtual void Fire() {
    }

    public virtual void ShowPowerUp(bool _power_up) {
    }

}
