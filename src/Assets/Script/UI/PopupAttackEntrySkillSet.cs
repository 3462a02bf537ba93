/*
 * Shows the tactical-support skill picker: a grid of every entry in
 * GameManager.Instance.consumableSkillInfos beside a detail panel for the selected skill. Init
 * stores the starting id, fills panel and grid through Refresh, shows the popup and assigns sprite
 * atlases a moment later. Grid tiles call SelectSkillId when tapped and BuySkillItem to buy; the
 * purchase reply reaches ProcessNetworkMessage, which reloads user data and calls Refresh again.
 * OnClickConfirmSelect saves the chosen id to PlayerPrefs and refreshes an open PopupAttackEntry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class PopupAttackEntrySkillSet : PopupFullscreen
{
    public UISprite spTitleBg;
    public UILabel lbTitle;
    public UILabel lbTitleDesc;
    public UISprite spSkillBg;
    public UILabel lbSkillName;
    public UILabel lbSkillDesc;
    public UISprite spSkillIcon;
    public UILabel lbSkillCount;
    public UIScrollView scrollView;
    public Transform trScrollViewDummyPadding;
    public UILabel lbBtnLabel;

    /// <summary>
    /// Selected skill id, set by Init and SelectSkillId; OnClickConfirmSelect saves this value
    /// whether or not it exists in the skill table.
    /// </summary>
    int consumable_skill_id;

    public void Init(int _consumable_skill_id)
    {
        InitPopup();
        consumable_skill_id = _consumable_skill_id;

        // Runs before Show so the popup appears already filled; resetPosition true starts the list
        // at its top.
        Refresh(true, true);

        if (!IsShow())
            Show();

        StartCoroutine(NetworkInit());
    }

    /// <summary>
    /// Waits 0.2 seconds, then assigns atlases to the title, panel background and icon sprites.
    /// </summary>
    IEnumerator NetworkInit()
    {
        yield return new WaitForSeconds(0.2f);

        ResourceManager.Instance.SetSpriteAtlas("AttackEntrySkillUIAtlas", spTitleBg);
        ResourceManager.Instance.SetSpriteAtlas("AttackEntrySkillUIAtlas", spSkillBg);
        ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spSkillIcon);
    }

    /// <summary>
    /// Rebuilds the detail panel and the skill grid from current data; resetPosition true jumps the
    /// scroll view back to its start, false keeps the user's scroll position, as after a purchase.
    /// </summary>
    public void Refresh(bool showEmpty, bool resetPosition)
    {
        // top resource bar update
        if (topResourceBar != null)
            topResourceBar.Init();

        lbTitle.text = "전술 지원";
        lbTitleDesc.text = "- 전술 로켓에 탑재되어 원거리 지원을 할 수 있는 1회용 스킬 장비입니다.";

        SelectSkillId(consumable_skill_id);

        // 스크롤 뷰 업데이트
        if (scrollView != null)
        {
            // Passing true includes inactive children, so tiles from earlier refreshes are reused
            // in order before new ones are created.
            PopupAttackEntrySkillSetItem[] items = scrollView.transform.GetComponentsInChildren<PopupAttackEntrySkillSetItem>(true);
            int i = 0;
            int scrollViewItemsHeight = 0;
            foreach (KeyValuePair<int, ConsumableSkillInfo> pair in GameManager.Instance.consumableSkillInfos)
            {
                PopupAttackEntrySkillSetItem item;
                if (i < items.Length)
                {
                    item = items[i];
                    item.gameObject.SetActive(true);
                    // Four columns 172 units apart and 250 units per row; for example i = 5 lands
                    // in column 1, row 1 at (-85, -185).
                    item.transform.localPosition = new Vector3(-257 +  172 * (i % 4),  65 - 250 * (i / 4), 0);
                }
                else
                {
                    GameObject go = ResourceManager.Instance.CreateObject("UI", "PopupAttackEntrySkillSetItem", scrollView.gameObject);
                    go.transform.localPosition = new Vector3(-257 + 172 * (i % 4), 65 - 250 * (i / 4), 0);
                    item = go.GetComponent<PopupAttackEntrySkillSetItem>();
                }

                // Ends holding the y of the last row, e.g. 9 skills give rows 0 to 2 and 65 - 500
                // = -435.
                scrollViewItemsHeight = 65 - 250 * (i / 4);

                item.Init(this, pair.Value.consumable_skill_id);

                i++;
            }

            // Dummy padding transfrom을 이용해 scrollView 전체 길이 변경
            if (trScrollViewDummyPadding != null)
                trScrollViewDummyPadding.localPosition = new Vector3(0, scrollViewItemsHeight, 0);

            if (resetPosition)
                scrollView.ResetPosition();
            else
                scrollView.UpdatePosition();
        }
    }

    public void SelectSkillId(int _consumable_skill_id)
    {
        consumable_skill_id = _consumable_skill_id;

        // An id missing from the table, such as 0, takes the else branch: no-selection text, icon
        // "0_3" and a hidden count.
        if (GameManager.Instance.consumableSkillInfos.ContainsKey(consumable_skill_id))
        {
            ConsumableSkillInfo info = GameManager.Instance.consumableSkillInfos[consumable_skill_id];
            // Defaults to level 1 when the user has no data for the skill, so the description
            // shows first-level numbers.
            int level = 1;
            int count = 0;
            if (GenericSingleton<UserInfo>.Instance.consumableskillsData.ContainsKey(consumable_skill_id))
            {
                UserConsumableSkillData data = GenericSingleton<UserInfo>.Instance.consumableskillsData[consumable_skill_id];
                level = data.skill_level;
                count = data.purchase_count;

                lbSkillName.text = string.Format("{0} [60e5f5]Lv.{1}[-]", info.consumable_skill_name, level);
            }
            else
            {
                lbSkillName.text = string.Format("{0}", info.consumable_skill_name);
            }

            // Levels are 1-based, so the entry is at index level - 1; the description is only
            // rewritten when the table has that many levels.
            if (level > 0 && info.consumableSkillLevelInfos.Count >= level)
            {
                ConsumableSkillLevelInfo levelInfo = info.consumableSkillLevelInfos[level - 1];

                // info.desc is the format string, so its {0} to {3} placeholders take power,
                // range, duration in seconds and max count in that order.
                lbSkillDesc.text = string.Format("[969696]" + info.desc + "[-]", levelInfo.skill_power, levelInfo.skill_range, levelInfo.skill_duration_sec, levelInfo.skill_max_count);
            }

            spSkillIcon.spriteName = consumable_skill_id + "_3";

            lbSkillCount.gameObject.SetActive(true);
            lbSkillCount.text = count.ToString();
        }
        else
        {
            lbSkillName.text = "[888888]선택된 전술 지원 장비가 없음[-]";
            lbSkillDesc.text = "[969696]선택된 전술 지원 장비가 없습니다. 좌측의 전술 아이템을 터치하여 선택해주세요.[-]";
            
            spSkillIcon.spriteName = "0_3";

            lbSkillCount.gameObject.SetActive(false);
        }
    }

    public void BuySkillItem(int _consumable_skill_id)
    {
        // network_waiting blocks a second request until the reply is processed; ids of 0 or less
        // are ignored.
        if (!network_waiting && _consumable_skill_id > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("consumable_skill_id", _consumable_skill_id);
            NetworkManager.Instance.SendPacketToGameServer(this, "buy_consumable_skill", form);
            network_waiting = true;
        }
    }

    public void OnClickConfirmSelect()
    {
        OnClose();

        PlayerPrefs.SetInt("ConsumableSkillId", consumable_skill_id);
        PlayerPrefs.Save();

        GameObject attackEntryPopup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAttackEntry");
        if (attackEntryPopup != null && attackEntryPopup.activeInHierarchy)
            attackEntryPopup.GetComponent<PopupAttackEntry>().Refresh(false);
    }

    public override void ProcessNetworkMessage(string order, JSONNode data)
    {
        switch (order)
        {
            case "buy_consumable_skill":
                // Positive ret is success: server time, user data and skill data are applied
                // before Refresh(false, false) so the scroll position is kept.
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;

                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
                    GenericSingleton<UserInfo>.Instance.UpdateConsumableSkillInfo(data["consumableskilldata"]);

                    Refresh(false, false);
                    UIManager.Instance.sceneBase.Refresh(false);

                    UIManager.Instance.ShowInstantMessage("전술 지원 장비를 구매하였습니다.", 2);
                }
                else
                {
                    int ret = data["ret"].AsInt;
                    // Only -9 and -10 get a message (cannot buy more, not enough resources); any
                    // other failure just clears network_waiting.
                    if (ret == -9)
                    {
                        UIManager.Instance.ShowInstantMessage("더이상 구매할 수 없습니다.", 2);
                    }
                    else if (ret == -10)
                    {
                        UIManager.Instance.ShowInstantMessage("자원이 부족합니다.", 2);
                    }

                    network_waiting = false;
                }
                break;
            default:
                base.ProcessNetworkMessage(order, data);
                break;
        }
    }
}
