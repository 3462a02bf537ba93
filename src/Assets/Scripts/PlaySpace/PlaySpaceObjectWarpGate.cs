/*
 * Wraps a warp gate's sprite as an object in the play space. Init creates or reuses the
 * SpriteUnitWarpGate child and then hands the shared fields to the base class. UpdateCallback
 * pushes the gate's health value into that sprite. DoDestroy plays the explosion sound unless
 * silent and makes every child sprite die and hide its bars. A unit level of zero blocks clicks,
 * hides the bars and sets wait_for_self_destroy.
 */
using UnityEngine;

public class PlaySpaceObjectWarpGate : PlaySpaceObject {

    private SpriteUnitWarpGate spriteUnitWarpGate = null;

    public PlaySpaceObjectWarpGate() : base() {
    }

    public override void Init(int _owner_type, int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, bool _isAttacker, int _crystal, int _gas, int _antimatter) {
        // UnityEngine.Object.Destroy使った後にいきなり処理するとたまに例外が発生するのでのでシーケンス変更
        //	配置直後のスキル等で無駄に一回破壊して作り直すことを避ける
        if (unitid != _unitid || unitcount != _unitcount || spriteUnitWarpGate == null) {
            if (spriteUnitWarpGate != null) {
                UnityEngine.Object.Destroy(spriteUnitWarpGate.gameObject);
            }

            // The new sprite is parented under this object, and its Scaler child is scaled
            // uniformly by the inherited scale value.
            GameObject objSpriteUnit = ResourceManager.Instance.CreateObject("Units", "SpriteUnitWarpGate", gameObject, false);
            objSpriteUnit.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);
            spriteUnitWarpGate = objSpriteUnit.GetComponent<SpriteUnitWarpGate>();
            
            spriteUnitWarpGate.Init(_unitlevel, false, false);
        } else {
            spriteUnitWarpGate.Init(_unitlevel, false, false);
        }
        base.Init(_owner_type, _unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _isAttacker, _crystal, _gas, _antimatter);

        if (_unitlevel == 0) {
            force_no_click = true;
            RefreshCollider();
            wait_for_self_destroy = true;

            SpriteUnit[] list = GetComponentsInChildren<SpriteUnit>();
            for (int i = 0, imax = list.Length; i < imax; i++) {
                list[i].ShowHp(false, false);
            }
        }
    }

    public override void UpdateCallback() {
        if (spriteUnitWarpGate != null) {
            // one_unit_hp / unit_hp is sent as the sprite's health value. When unit_hp is zero or
            // below, the division is skipped and 0 is sent instead.
            if (unit_hp > 0) {
                spriteUnitWarpGate.SetHp(one_unit_hp / unit_hp, isFriend);
            } else {
                spriteUnitWarpGate.SetHp(0, isFriend);
            }
        }
    }

    public override void DoDestroy(bool _silent) {
        if (!_silent) {
            SoundManager.Instance.PlayEffectSound("대형 폭발음_take", 1.0f, 0.5f, 0.3f);
        }

        // Each child sprite plays its death, which spawns an explosion unless silent, and hides
        // its bars. Clicks are blocked afterwards.
        SpriteUnit[] list = GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, imax = list.Length; i < imax; i++) {
            list[i].Die(_silent);
            list[i].ShowHp(false, false);
        }

        force_no_click = true;
        RefreshCollider();
    }
}
