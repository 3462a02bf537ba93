/*
 * Fills one skill tile in the PopupAttackEntrySkillSet grid and decides how the tile and its buy
 * button look from the skill table and the user's skill data. Init runs on every parent Refresh
 * and resets the tile's state: a skill the user holds above level 0 shows level, purchase count
 * and price, while a skill whose first level needs research gets a greyed, locked look naming that
 * research. Tapping the tile selects the skill in the parent; tapping the button explains why
 * buying is blocked or asks the parent to send the purchase.
 */
using UnityEngine;

public class PopupAttackEntrySkillSetItem : MonoBehaviour
{
    public UISprite spBg;
    public UIButton btnBg;
    public UILabel lbTitle;
    public UISprite spIcon;
    public UILabel lbCount;
    public UIButton btnBuy;
    public UISprite spBtnBuy;

    public UILabel lbBtnBuyRequired;
    public UILabel lbBtnBuyAmount;
    public UISprite spBtnBuyIcon;

    /// <summary>
    /// Owning popup for selection and purchase callbacks; while null, both click handlers do
    /// nothing.
    /// </summary>
    PopupAttackEntrySkillSet popupAttackEntrySkillSet;
    int consumable_skill_id;
    /// <summary>
    /// Set by Init when the shown price exceeds what the user has; OnClickBtn checks it before any
    /// purchase.
    /// </summary>
    bool not_enough_resource;
    /// <summary>
    /// Research id needed first; 0 means none, and any positive value gives the tile its locked
    /// look.
    /// </summary>
    int required_research;

	/// <summary>
	/// Atlases are reassigned and both flags reset on each call because the parent reuses tile
	/// objects across refreshes, and a tile may now show another skill.
	/// </summary>
	public void Init(PopupAttackEntrySkillSet _popupAttackEntrySkillSet, int _consumable_skill_id)
    {
        ResourceManager.Instance.SetSpriteAtlas("AttackEntrySkillUIAtlas", spBg);
        ResourceManager.Instance.SetSpriteAtlas("AttackEntrySkillUIAtlas", spBtnBuy);
        ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spIcon);

        popupAttackEntrySkillSet = _popupAttackEntrySkillSet;
        consumable_skill_id = _consumable_skill_id;
        not_enough_resource = false;
        required_research = 0;

        if (GameManager.Instance.consumableSkillInfos.ContainsKey(consumable_skill_id))
        {
            ConsumableSkillInfo info = GameManager.Instance.consumableSkillInfos[consumable_skill_id];
            int level = 0, count = 0;
            if (GenericSingleton<UserInfo>.Instance.consumableskillsData.ContainsKey(consumable_skill_id))
            {
                UserConsumableSkillData data = GenericSingleton<UserInfo>.Instance.consumableskillsData[consumable_skill_id];
                level = data.skill_level;
                count = data.purchase_count;

                if (level > 0)
                {
                    lbTitle.text = string.Format("{0} [60e5f5]Lv.{1}[-]", info.consumable_skill_name, level);

                    spIcon.spriteName = consumable_skill_id + "_3";

                    lbBtnBuyAmount.gameObject.SetActive(true);
                    lbBtnBuyRequired.gameObject.SetActive(false);

                    // The price comes from the entry at index level - 1; if the table has fewer
                    // levels, the price label keeps its previous text.
                    if (info.consumableSkillLevelInfos.Count >= level)
                    {
                        ConsumableSkillLevelInfo levelInfo = info.consumableSkillLevelInfos[level - 1];
                        // Only one price shows: crystal if above 0, else gas, else antimatter, so
                        // a level costing both crystal and gas shows just crystal.
                        if (levelInfo.cost_crystal > 0)
                        {
                            spBtnBuyIcon.spriteName = "icon_resoure2";

                            // A positive satisfy time from the resource updater counts as not
                            // enough: the amount turns red and the flag is set. "#,##0" formats
                            // 12500 as 12,500.
                            if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetSatisfyTime(levelInfo.cost_crystal) > 0)
                            {
                                not_enough_resource = true;
                                lbBtnBuyAmount.text = string.Format("[ff0000]{0:#,##0}[-]", levelInfo.cost_crystal);
                            }
                            else
                            {
                                lbBtnBuyAmount.text = string.Format("{0:#,##0}", levelInfo.cost_crystal);
                            }
                        }
                        else if (levelInfo.cost_gas > 0)
                        {
                            spBtnBuyIcon.spriteName = "icon_resoure3";

                            if (GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(levelInfo.cost_gas) > 0)
                            {
                                not_enough_resource = true;
                                lbBtnBuyAmount.text = string.Format("[ff0000]{0:#,##0}[-]", levelInfo.cost_gas);
                            }
                            else
                            {
                                lbBtnBuyAmount.text = string.Format("{0:#,##0}", levelInfo.cost_gas);
                            }
                        }
                        else if (levelInfo.cost_antimatter > 0)
                        {
                            spBtnBuyIcon.spriteName = "icon_resoure4";

                            if (GenericSingleton<UserInfo>.Instance.antimatter_updater.GetSatisfyTime(levelInfo.cost_antimatter) > 0)
                            {
                                not_enough_resource = true;
                                lbBtnBuyAmount.text = string.Format("[ff0000]{0:#,##0}[-]", levelInfo.cost_antimatter);
                            }
                            else
                            {
                                lbBtnBuyAmount.text = string.Format("{0:#,##0}", levelInfo.cost_antimatter);
                            }
                        }
                    }

                    lbCount.gameObject.SetActive(true);
                    lbCount.text = count.ToString();

                    spBg.spriteName = "attacksupport_pan1";

                    btnBg.normalSprite = "attacksupport_pan1";
                    btnBg.hoverSprite = "attacksupport_pan2";
                    btnBg.pressedSprite = "attacksupport_pan2";

                    spBtnBuy.spriteName = "attacksupport_panbnt1";

                    btnBuy.normalSprite = "attacksupport_panbnt1";
                    btnBuy.hoverSprite = "attacksupport_panbnt2";
                    btnBuy.pressedSprite = "attacksupport_panbnt2";
                }
                else if (info.consumableSkillLevelInfos.Count > 0)
                    required_research = info.consumableSkillLevelInfos[0].required_research;
            }
            else if (info.consumableSkillLevelInfos.Count > 0)
                required_research = info.consumableSkillLevelInfos[0].required_research;

            if (required_research > 0)
            {
                lbTitle.text = string.Format("[8f8f8f]{0}[-]", info.consumable_skill_name);

                spIcon.spriteName = consumable_skill_id + "_3";

                lbBtnBuyAmount.gameObject.SetActive(false);
                lbBtnBuyRequired.gameObject.SetActive(true);
                // Cleared first so no old requirement text remains when the research lookup below
                // fails.
                lbBtnBuyRequired.text = string.Empty;

                lbCount.gameObject.SetActive(false);

                spBg.spriteName = "attacksupport_pan3";

                btnBg.normalSprite = "attacksupport_pan3";
                btnBg.hoverSprite = "attacksupport_pan4";
                btnBg.pressedSprite = "attacksupport_pan4";

                spBtnBuy.spriteName = "attacksupport_panbnt3";

                btnBuy.normalSprite = "attacksupport_panbnt3";
                btnBuy.hoverSprite = "attacksupport_panbnt3";
                btnBuy.pressedSprite = "attacksupport_panbnt3";

                if (GameManager.Instance.researchInfos.ContainsKey(required_research))
                    lbBtnBuyRequired.text = string.Format("[ff0000]{0} 연구 필요[-]", GameManager.Instance.researchInfos[required_research].name);
            }
        }
    }

    public void OnClickBg()
    {
        if (popupAttackEntrySkillSet != null)
            popupAttackEntrySkillSet.SelectSkillId(consumable_skill_id);
    }

    /// <summary>
    /// Checks run in order: a research requirement wins over a resource shortage, and only when
    /// both pass is the purchase handed to the parent.
    /// </summary>
    public void OnClickBtn()
    {
        if (required_research > 0)
        {
            if (GameManager.Instance.researchInfos.ContainsKey(required_research))
                UIManager.Instance.ShowInstantMessage(string.Format("{0} 연구가 필요합니다.[-]", GameManager.Instance.researchInfos[required_research].name), 2);
        }
        else if (not_enough_resource)
        {
            UIManager.Instance.ShowInstantMessage("자원이 부족합니다.", 2);
        }
        else if (popupAttackEntrySkillSet != null)
        {
            popupAttackEntrySkillSet.BuySkillItem(consumable_skill_id);
        }
    }
}
