/*
 * Shows a warp gate on the defense map through one SpriteUnitWarpGate child, which Init creates,
 * replaces or refreshes. While the gate is destroyed outside visit mode, its HP bar shows at zero.
 * Update animates a repair as an HP fill from repairTime over repairTimeTotal; when that time has
 * passed it clears destroyed and redraws the gate. SetNotifyingStatus adds the support countdown
 * and the new-request alert from UserInfo on top of the base status.
 */
using UnityEngine;
using System;

public class DefenseSpaceObjectWarpGate : DefenseSpaceObject
{
    public UISprite spNewSupportAlert;
    public UISprite spNotice;
    public UILabel lbNoticeLabel;

    SpriteUnitWarpGate spriteUnitWarpGate;

    public override void Init(int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, int _patrol_x, int _patrol_y, int _placement_size, int _crystal, int _gas, int _antimatter, bool _destroyed, bool _under_construction)
    {
        // Unchanged and unselected: skip the rebuild.
        if (isSelected == false && unitno == _unitno && unitid == _unitid && unitcount == _unitcount && unitlevel == _unitlevel && specializationId == _specializationId &&
            x == _x && y == _y && patrol_x == _patrol_x && patrol_y == _patrol_y && placement_size == _placement_size && crystal == _crystal && gas == _gas && antimatter == _antimatter &&
            destroyed == _destroyed && under_construction == _under_construction)
            return;

        bool isCreate = false;

        // Compared before base.Init receives the new values. A new id, a new count or a missing
        // sprite means the sprite is rebuilt.
        if (unitid != _unitid || unitcount != _unitcount || spriteUnitWarpGate == null)
        {
            isCreate = true;
        }
        
        base.Init(_unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _patrol_x, _patrol_y, _placement_size, _crystal, _gas, _antimatter, _destroyed, _under_construction);

        if (isCreate == true)
        {
            // The old sprite is destroyed first, so only one gate sprite exists.
            if (spriteUnitWarpGate != null)
            {
                Destroy(spriteUnitWarpGate.gameObject);
            }

            GameObject obj = ResourceManager.Instance.CreateObject("Units", "SpriteUnitWarpGate", gameObject, false);

            obj.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);
            spriteUnitWarpGate = obj.GetComponent<SpriteUnitWarpGate>();

            spriteUnitWarpGate.Init (_unitlevel, _destroyed, _under_construction);
        }
        else
        {
            spriteUnitWarpGate.Init(_unitlevel, _destroyed, _under_construction);
        }

        // 불필요한 hp 이미지를  hide함

        SpriteUnit[] sprites = GetComponentsInChildren<SpriteUnit>();

        // A destroyed gate shows an empty HP bar except in visit mode; otherwise the bars are
        // hidden.
        if (destroyed == true && !GameManager.Instance.isVisitMode)
        {
            for (int i = 0, imax = sprites.Length; i < imax; ++i)
            {
                sprites[i].ShowHp(true);
                sprites[i].SetHp(0.0f, true);
            }
        }
        else
        {
            for (int i = 0, imax = sprites.Length; i < imax; ++i)
            {
                sprites[i].ShowHp(false);                
            }
        }
    }

    void Update()
    {
        //우선순위
        UpdateDepth();

        UpdateStealthAlpha();       


        // A positive repairTime marks a repair in progress. With a total of 10 and 4 seconds
        // elapsed, the bar shows 0.4.
        if (repairTime > 0)
        {
            if (Time.time < repairTime + repairTimeTotal)
            {
                float v = (Time.time - repairTime) / repairTimeTotal;

                if (v > 1.0f)
                {
                    v = 1.0f;
                }

                spriteUnitWarpGate.SetHp(v, true);
            }
            else
            {
                // Reset so the completion branch runs only once.
                repairTime = 0;
                destroyed = false;

                if (spriteUnitWarpGate != null)
                {
                    spriteUnitWarpGate.Init(unitlevel, false, under_construction);
                }
            }
        }
    }

    public override void SetNotifyingStatus()
    {        
        base.SetNotifyingStatus();
        
        // When not under control, both notices are hidden.
        if (!under_control)
        {
            spNewSupportAlert.gameObject.SetActive(false);
            spNotice.gameObject.SetActive(false);                      
        }
        else
        {                
            int remain_sec = 0;      
            // A stored time of 0 or less leaves remain_sec at 0. A time already past gives a
            // negative value, which also hides the countdown.
            if (GenericSingleton<UserInfo>.Instance.support_remain_time > 0)
            {
                remain_sec = (int)(GameUtils.ToDateTime (GenericSingleton<UserInfo>.Instance.support_remain_time) - DateTime.Now).TotalSeconds;                    
            }

            if (!GameManager.Instance.isVisitMode)
            {
                if (isSelected)
                {
                    if (remain_sec > 0)
                    {
                        spNotice.gameObject.SetActive(true);
                        // The remaining time, formatted by GameUtils, shows only while the gate is
                        // selected.
                        lbNoticeLabel.text = System.String.Format("{0} 남음", GameUtils.SecondsToTimeString(remain_sec, true));
                    }
                    else
                    {
                        spNotice.gameObject.SetActive(false);
                    }                
                }
                else
                {
                    spNotice.gameObject.SetActive(false);
                }
                
                // Shown whenever there is at least one new support request, whether or not the
                // gate is selected.
                if (GenericSingleton<UserInfo>.Instance.new_support_request > 0)
                {
                    spNewSupportAlert.gameObject.SetActive(true);
                }
                else
                {
                    spNewSupportAlert.gameObject.SetActive(false);
                }

                
            }
            else
            {
                spNotice.gameObject.SetActive(false);
                spNewSupportAlert.gameObject.SetActive(false);
            }            
        }
    }
}
