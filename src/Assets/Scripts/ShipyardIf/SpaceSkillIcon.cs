/*
 * Shows one skill button. Init stores the skill's state, reads its cooldown from GameManager's
 * skill table, spawns the icon set once and names both sprites after the skill id.
 * SetSkillAvailable then recolours the background and icon and fills the icon by the time left
 * before the prepare time. Update does nothing, so the fill moves only when SetSkillAvailable is
 * called again.
 */
using UnityEngine;

public class SpaceSkillIcon : MonoBehaviour {

    public int skillid = 0;
    public bool is_active = false;
    public bool is_available = true;
    public int cooltime = 0;
    public int prepare_timeid = 0;

    public UISprite spBg = null;
    private UISprite spIconBg = null;
    private UISprite spIcon = null;

    private SpriteHolder spriteHolder = null;

    public void Init(int _skillid, bool _is_active, int _prepare_timeid, bool _is_available) {
        skillid = _skillid;
        is_active = _is_active;
        prepare_timeid = _prepare_timeid;
        is_available = _is_available;

        // An unknown skill id keeps the previous cooltime, which is 0 on a fresh icon and yields a
        // full icon.
        if (GameManager.Instance.skillInfos.ContainsKey(skillid)) {
            SkillInfo skillInfo = GameManager.Instance.skillInfos[skillid];
            cooltime = skillInfo.skill_cooltime;
        }

        // The set is created only on the first Init, and its SpriteHolder must list the icon
        // background first and the icon second.
        if (spriteHolder == null) {
            GameObject obj = ResourceManager.Instance.CreateObject("ShipyardSkill", "SpaceSkillIconSet", gameObject, false);
            if (obj != null) {
                spriteHolder = obj.GetComponent<SpriteHolder>();
                spIconBg = spriteHolder.sprites[0];
                spIcon = spriteHolder.sprites[1];
            }
        }

        if (spIcon != null) {
            spIcon.spriteName = skillid + "_1";
        }

        if (spIconBg != null) {
            spIconBg.spriteName = skillid + "_1";
        }

        SetSkillAvailable(prepare_timeid, is_available);
    }

    void Update() {
    }

    public void SetSkillAvailable(int _prepare_timeid, bool _is_available) {
        prepare_timeid = _prepare_timeid;
        is_available = _is_available;

        if (spBg != null) {
            // An inactive skill always gets the second background, whatever its availability.
            if (is_active) {
                if (is_available) {
                    spBg.spriteName = "attack_s_skill1";
                } else {
                    spBg.spriteName = "attack_s_skill2";
                }
            } else {
                spBg.spriteName = "attack_s_skill2";
            }
        }

        if (spIcon != null) {
            // For example, with cooltime 20, 10 ids left and simtime equal to Time.time, endTime
            // is now + 5, so 5 s remain and fill = (20 - 10) / 20 = 0.5. The result is clamped to
            // 0..1.
            int realPrepareTimeId = prepare_timeid - GenericSingleton<PlayInfo>.Instance.server_timeid;
            if (cooltime > 0) {
                float endTime = GenericSingleton<PlayInfo>.Instance.simtime + (realPrepareTimeId / 2f);
                float currentCoolTimeSecond = (endTime - Time.time);
                float fill = (cooltime - (currentCoolTimeSecond) * 2) / cooltime;
                if (fill < 0) {
                    fill = 0;
                }
                if (fill > 1.0f) {
                    fill = 1.0f;
                }
                if (spIcon != null) {
                    spIcon.fillAmount = fill;
                }
            } else {
                if (spIcon != null) {
                    spIcon.fillAmount = 1f;
                }
            }

            // Unavailable skills are dimmed to 40% grey.
            if (is_available) {
                spIcon.color = new Color(1f, 1f, 1f);
            } else {
                spIcon.color = new Color(0.4f, 0.4f, 0.4f);
            }
        }

    }
}
