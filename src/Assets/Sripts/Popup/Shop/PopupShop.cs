/*
 * Runs a fullscreen shop popup with three pages: a category menu, an item strip filtered by
 * category, and a defense-unit strip. Init stores the category and an optional item to focus, then
 * draws once from the cached GameManager and UserInfo data. A coroutine then asks the game server
 * for fresh shop data. Each get_shop_data or buy_item reply updates UserInfo and calls
 * Refresh(false) again, which keeps the scroll position. Refresh reuses item widgets already under
 * the scroll views and clones new ones only when it runs out. SetCategory and the back button
 * switch pages, and MoveFocus springs the item strip to a chosen entry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Relies on base members such as InitPopup, IsShow, Show, topResourceBar, trContext and
/// network_waiting. In this class, network_waiting is set when a shop request or a defense-unit add
/// is in flight, and it is cleared only by the get_shop_data reply.
/// </summary>
public class PopupShop : PopupFullscreen
{
    /// <summary>
    /// Page key. "all" shows the category menu and "defense" shows the defense-unit strip. Any
    /// other value filters shopItemInfos by item_cate.
    /// </summary>
    public      string      cate;
    /// <summary>
    /// Item id to scroll to on the next Refresh, where 0 means none. Refresh sets it back to 0 at
    /// its end, so a focus request is used only once.
    /// </summary>
    public      int         focus_item;
    public UISprite         spBgImage;
    public UIButton         btnBack;
    public GameObject       objContextBg;
    public GameObject       objContextDefenseBg;
    public GameObject       objContextCatePage;
    public GameObject       objContextItemPage;
    public GameObject       objContextItemDefensePage;
    public UIScrollView     svDefenseScrollView;
    public GameObject       objPopGauge;
    public UILabel          lbPopNumber;
    public UILabel          lbPopLabel;
    public UISprite         spNewCount;
    public UILabel          lbNewCountLabel;
    public UIScrollView     svScrollView;
    /// <summary>
    /// Init sets this true and the first SetCategory("starcredit") clears it, so the payment check
    /// goes out at most once per Init.
    /// </summary>
    public bool             billing_check_required;
    
    static Dictionary<string,int>   cashItemMap;
    
    //-------------------------------------------------------------------------------	init.
    public  void    Init(string _cate, int _focus_item = 0)
    {
        // Base setup comes first because Refresh below reads base members such as topResourceBar
        // and trContext.
        InitPopup();

        cate        = _cate;
        focus_item  = _focus_item;
        billing_check_required  = true;
        
        // Draws at once from cached data with the scroll reset. The server data fetched by
        // NetworkInit brings a second Refresh(false) when it arrives.
        Refresh(true);

        if(IsShow() == false)
            Show();

        // Started after Show, so the request goes out while the popup is already visible.
        StartCoroutine(NetworkInit());
    }

    //-------------------------------------------------------------------------------	refresh.
    IEnumerator NetworkInit()
    {
        // Short delay before the request. By then the popup has been shown and drawn from cached
        // data.
        yield return new WaitForSeconds(0.2f);
        NetworkManager.Instance.SendPacketToGameServer(this, "get_shop_data");
        // Marks the request as in flight. AddNewDefenseUnit does nothing while this is true, and
        // the get_shop_data reply clears it.
        network_waiting = true;
        
        // The skill-card bundle loads after the request is sent, so loading overlaps with waiting
        // for the reply.
        yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("adjutantskillcard",false));
    }

    //-------------------------------------------------------------------------------	refresh.
    public  void    Refresh(bool resetPosition)
    {
        // Rebuilds the page chosen by cate on every call. With resetPosition true the item strip
        // snaps back to its start; with false the current scroll is kept, which is what server
        // replies use. The background atlas and resource bar are refreshed first on every call.
        ResourceManager.Instance.SetSpriteAtlas("FullBgAtlas", spBgImage);

        if(topResourceBar != null)
            topResourceBar.Init();
            
        // Reports the current category to the scene's tutorial condition under the key shopcate.
        UIManager.Instance.sceneBase.SetTutorialCondition("shopcate",cate);

        // Pages are switched and filled only when trContext exists. Otherwise only the background,
        // resource bar and tutorial condition are updated, and focus_item is still cleared.
        if(trContext != null)
        {
            // Defense page: shows the defense background and strip, hides the other two pages and
            // keeps the back button visible.
            if(cate == "defense")
            {
                btnBack.gameObject.SetActive(true);
                objContextBg.SetActive(false);
                objContextDefenseBg.SetActive(true);
                objContextCatePage.SetActive(false);
                objContextItemPage.SetActive(false);
                objContextItemDefensePage.SetActive(true);
                
                // Passing true includes inactive children, so widgets hidden by an earlier Refresh
                // are found and reused instead of cloned again.
                ShopDefenseUnitItem[]   arrayShopItem = svDefenseScrollView.transform.GetComponentsInChildren<ShopDefenseUnitItem>(true);

                // displayItemCount counts reused widgets only and marks where hiding of leftovers
                // starts. itemInsertCount is the slot index of every shown item, reused or cloned.
                int     displayItemCount = 0;
                int     itemInsertCount = 0;
                foreach(KeyValuePair<int,DefenseItemInfo> kvp in GameManager.Instance.defenseItemInfos)
                {
                    DefenseItemInfo    item = kvp.Value;

                    // Entries flagged show false get no slot, so slot indexes stay contiguous.
                    if(item.show == false)
                        continue;
                    
                    ShopDefenseUnitItem     shopItem;

                    if(itemInsertCount < arrayShopItem.Length)
                    {
                        shopItem = arrayShopItem[itemInsertCount];
                        shopItem.gameObject.SetActive(true);

                        // Slots are 250 units apart on x at y -35. For example, the fourth shown
                        // item (index 3) sits at x 750.
                        shopItem.transform.localPosition = new Vector3(250 * itemInsertCount, -35, 0);
                        
                        displayItemCount++;
                    }
                    else
                    {
                        // When there are more items than existing widgets, a new
                        // ShopDefenseUnitItem is created under the scroll view. Later Refresh
                        // calls find it and reuse it like the others.
                        GameObject  objCloneItem = ResourceManager.Instance.CreateObject("UI", "ShopDefenseUnitItem", svDefenseScrollView.gameObject, false);
                        objCloneItem.transform.localPosition = new Vector3(250 * itemInsertCount, -35, 0);

                        shopItem = objCloneItem.GetComponent<ShopDefenseUnitItem>();
                    }

                    shopItem.Init(this, item);
                        
                    itemInsertCount++;
                }

                // Hides widgets left over from a longer earlier list. For example, 6 widgets and 4
                // shown items hide indexes 4 and 5.
                for(int i=displayItemCount; i<arrayShopItem.Length; i++)
                    arrayShopItem[i].gameObject.SetActive(false);
                
                // The defense strip always resets to its start, whatever resetPosition is.
                svDefenseScrollView.ResetPosition();

                //  위성인구수...
                int defensepopulation = GenericSingleton<UserInfo>.Instance.defense_population_use;
                int defensepopulationmax = GenericSingleton<UserInfo>.Instance.defense_population_max;
                // The gauge's x scale is use divided by max, capped at 1, and 0 when max is 0 so
                // there is no division by zero. For example, 3 of 12 gives 0.25 (the float cast
                // keeps it from truncating to 0), and 15 of 12 gives 1.
                if(defensepopulationmax > 0)
                {
                    if(defensepopulation < defensepopulationmax)
                        objPopGauge.transform.localScale = new Vector3((float) defensepopulation / defensepopulationmax, 1, 1);
                    else
                        objPopGauge.transform.localScale = new Vector3(1, 1, 1);
                }
                else
                    objPopGauge.transform.localScale = new Vector3(0, 1, 1);

                lbPopLabel.text = "위성 인구수";
                // Shows use and maximum, with the maximum colored by an NGUI [rrggbb]...[-] tag.
                lbPopNumber.text = string.Format("{0:0} / [5bc0d2]{1:0}[-]", defensepopulation, defensepopulationmax);
            }
            else if(cate != "all")
            {
                // Item page for any category other than defense and all. It lists shopItemInfos
                // whose item_cate equals cate and remembers where the focus_item entry lands.
                bool        haveFocusItem = false;
                Vector3     focusItemLocalPosition = Vector3.zero;
                
                btnBack.gameObject.SetActive(true);
                objContextBg.SetActive(true);
                objContextDefenseBg.SetActive(false);
                objContextCatePage.SetActive(false);
                objContextItemPage.SetActive(true);
                objContextItemDefensePage.SetActive(false);

                // Includes inactive children so hidden widgets from earlier calls are reused.
                ShopItem[]      arrayShopItem = svScrollView.transform.GetComponentsInChildren<ShopItem>(true);

                int     displayItemCount = 0;
                int     itemInsertCount = 0;
                foreach(KeyValuePair<int,ShopItemInfo> kvp in GameManager.Instance.shopItemInfos)
                {
                    ShopItemInfo    item = kvp.Value;

                    // Only entries of the current category get a slot.
                    if(cate != item.item_cate)
                        continue;
                        
                    //	부관 종류 중 무료로 지급된 부관은 show false.
                    if(item.item_cate == "adjutant" && int.Parse(item.item_sub_cate) > 100)
                    {
                        // Adjutant entries whose numeric sub category is above 100 ignore the show
                        // flag and follow their own rules. They are hidden while event_002 is 0.
                        // They are also hidden when the user already holds either adjutant key
                        // paired with that id, e.g. 101 with keys 9 or 11.
                        if(GenericSingleton<UserInfo>.Instance.event_002 == 0)
                            continue;
                        
                        int adjutantid = int.Parse(item.item_sub_cate);
                        if(adjutantid == 101 && (GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(9) || GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(11)))
                            continue;
                        else if(adjutantid == 102 && (GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(4) || GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(8)))
                            continue;
                        else if(adjutantid == 103 && (GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(6) || GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(7)))
                            continue;
                    }
                    else
                    {
                        // All other entries follow their show flag.
                        if(item.show == false)
                            continue;
                    }

                    ShopItem        shopItem;

                    if(itemInsertCount < arrayShopItem.Length)
                    {
                        shopItem = arrayShopItem[itemInsertCount];
                        shopItem.gameObject.SetActive(true);

                        // Item slots are 270 apart on x at y -32. For example, index 2 sits at x
                        // 540.
                        shopItem.transform.localPosition = new Vector3(270 * itemInsertCount, -32, 0);
                        
                        displayItemCount++;
                    }
                    else
                    {
                        // Clones a ShopItem when the existing widgets run out; later calls reuse
                        // it.
                        GameObject  objCloneItem = ResourceManager.Instance.CreateObject("UI", "ShopItem", svScrollView.gameObject, false);
                        objCloneItem.transform.localPosition = new Vector3(270 * itemInsertCount, -32, 0);

                        shopItem = objCloneItem.GetComponent<ShopItem>();
                    }

                    shopItem.Init(this, item);

                    // focus_item 0 never matches, so focusing happens only when a positive id was
                    // passed to Init. The position is read after placement, so it is the slot's
                    // final local position.
                    if(focus_item > 0 && focus_item == item.item_id)
                    {
                        haveFocusItem = true;
                        focusItemLocalPosition = shopItem.transform.localPosition;
                    }
                        
                    itemInsertCount++;
                }

                // Hides leftover widgets from a longer earlier list.
                for(int i=displayItemCount; i<arrayShopItem.Length; i++)
                    arrayShopItem[i].gameObject.SetActive(false);
                    
                // true snaps to the start, as Init and SetCategory use it. false recalculates the
                // offset for the new contents, as used after server replies and network failure.
                if(resetPosition)
                    svScrollView.ResetPosition();
                else
                    svScrollView.UpdatePosition();

                // Focus runs after the reset or update, so the spring starts from the settled
                // scroll position.
                if(haveFocusItem)
                    MoveFocus(focusItemLocalPosition);
            }
            else
            {
            	// Category menu ("all") has no back button, since it is the page the back button
            	// returns to.
            	btnBack.gameObject.SetActive(false);
            	
                objContextBg.SetActive(true);
                objContextDefenseBg.SetActive(false);
                objContextCatePage.SetActive(true);
                objContextItemPage.SetActive(false);
                objContextItemDefensePage.SetActive(false);
    
                // Without the true flag, only active ShopCategory children are initialised.
                ShopCategory[]  arrayShopCategory = objContextCatePage.GetComponentsInChildren<ShopCategory>();
                for(int i=0; i<arrayShopCategory.Length; i++)
                    arrayShopCategory[i].Init(this);
                
                // Both badge widgets are optional. The badge shows the
                // GetAvailableDefenseUnitCount value and is hidden when that count is 0 or less.
                if(spNewCount != null && lbNewCountLabel != null)
                {
            	    int newCount = GameManager.Instance.GetAvailableDefenseUnitCount();
            	    if(newCount > 0)
            	    {
    	                spNewCount.gameObject.SetActive(true);
    	                lbNewCountLabel.text = newCount.ToString();
    	            }
    	            else
    	            {
    	            	spNewCount.gameObject.SetActive(false);
    	            }
    	        }
            }
        }

        // Cleared on every call, even when trContext is null, so the focus request from Init
        // applies only to the first Refresh.
        focus_item = 0;
    }


    //-------------------------------------------------------------------------------	network.
    public  override    void    ProcessNetworkMessage(string order, SimpleJSON.JSONNode data)
    {
        // Handles replies to shop requests. A positive ret means success in both cases, and
        // unknown orders go to the base popup.
        switch(order)
        {
            case "get_shop_data":
                // On success, syncs server time, user data and adjutant data, then redraws this
                // popup keeping its scroll and refreshes the scene base.
                if(data["ret"].AsInt > 0)
                {
                    network_waiting = false;
                    
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
                    GenericSingleton<UserInfo>.Instance.UpdateAdjutantInfo(data["adjutantdata"]);
	            
                    Refresh(false);
                    UIManager.Instance.sceneBase.Refresh(false);
                }
                else
                {
                    // network_waiting is cleared on both outcomes, so AddNewDefenseUnit is not
                    // left blocked by this request.
                    network_waiting = false;
                    UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
                }
                break;
            case "buy_item":
                if(data["ret"].AsInt > 0)
                {
                    GameManager.Instance.Log("buy_item...ok.");

                    // Server time and user data are applied before any branch below reads
                    // timestamps or UserInfo.
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
                    
                    // cate, subcate and item describe what was bought and choose the follow-up
                    // handling below.
                    string  buyCate = (string) data["cate"];
                    string  buySubcate = (string) data["subcate"];
                    int     buyItemId = data["item"].AsInt;

                    if(buyCate == "resource")
                    {
                        if(buySubcate == "energy")
                        {
                            // Items 10003, 10004 and 10005 extend unlimited energy by 2, 24 and
                            // 168 hours. Any other energy item only shows a purchase message.
                            if(buyItemId == 10003 || buyItemId == 10004 || buyItemId == 10005)
                            {
                                int     add_hour_count = 0;

                                if(buyItemId == 10003)      add_hour_count = 2;
                                else if(buyItemId == 10004) add_hour_count = 24;
                                else if(buyItemId == 10005) add_hour_count = 168;

                                // If no unlimited time is set, or it has already passed, the
                                // period starts now; otherwise it extends from the current end.
                                // For example, item 10004 adds 24 * 3600 = 86400 seconds to
                                // whichever base applies.
                                if(GenericSingleton<UserInfo>.Instance.energy_unlimited_time <= 0)
                                    GenericSingleton<UserInfo>.Instance.energy_unlimited_time = GameUtils.GetCurrentTimestamp() + add_hour_count * 3600;
                                else
                                {
                                    if((int) (GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.energy_unlimited_time) - DateTime.Now).TotalSeconds <= 0)
                                        GenericSingleton<UserInfo>.Instance.energy_unlimited_time = GameUtils.GetCurrentTimestamp() + add_hour_count * 3600;
                                    else
                                        GenericSingleton<UserInfo>.Instance.energy_unlimited_time = GenericSingleton<UserInfo>.Instance.energy_unlimited_time + add_hour_count * 3600;
                                }
                                
                                UIManager.Instance.ShowInstantMessage(string.Format("에너지 무제한이 시작 되었습니다."), 2);
                            }
                            else
                                UIManager.Instance.ShowInstantMessage(string.Format("[00ff00]에너지를 구매하였습니다.[-]"), 2);
                        }
                        else if(buySubcate == "crystal")
                        {
                            UIManager.Instance.ShowInstantMessage(string.Format("[00ff00]수정을 구매하였습니다.[-]"), 2);
                        }
                        else if(buySubcate == "gas")
                        {
                            UIManager.Instance.ShowInstantMessage(string.Format("[00ff00]가스를 구매하였습니다.[-]"), 2);
                        }
                        else if(buySubcate == "antimatter")
                        {
                            UIManager.Instance.ShowInstantMessage(string.Format("[00ff00]반물질을 구매하였습니다.[-]"), 2);
                        }
                    }
                    else if(buyCate == "adjutant")
                    {
                        UIManager.Instance.ShowInstantMessage(string.Format("[00ff00]부관을 고용하였습니다.[-]"), 2);

                        // The adjutant list is updated from the reply, then an open and active
                        // PopupAdjutant is redrawn with it.
                        GenericSingleton<UserInfo>.Instance.UpdateAdjutantInfo(data["adjutantdata"]);
                        
                        //  부관보관함이 열려있으면 갱신.
                        GameObject  objPopup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAdjutant", false);
                        if(objPopup != null && objPopup.activeSelf == true)
                        {
                            objPopup.GetComponent<PopupAdjutant>().Refresh(false);
                        }
                    }
                    else if(buyCate == "skillcard")
                    {
                        // Skill-card data is updated first, so an active
                        // AdjutantSkillcardListPopup redraws with the new cards.
                        GenericSingleton<UserInfo>.Instance.UpdateAdjutantSkillcardInfo(data["adjutantskillcarddata"]);

                        GameObject  objPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", false);
                        if(objPopup != null && objPopup.activeSelf == true)
                        {
                            objPopup.GetComponent<AdjutantSkillcardListPopup>().Refresh(false, false);
                        }

                        //  0:자원지급, 1:보관함확장, 2:스킬카드 지급.
                        int     ret = data["ret"].AsInt;
                        // For skill cards, ret also gives the outcome: 1 means the storage was
                        // expanded, and 2 means cards were granted and an acquire popup is shown.
                        if(ret == 1)
                        {
                            UIManager.Instance.ShowInstantMessage(string.Format("보관함을 확장하였습니다."), 2);
                        }
                        else if(ret == 2)
                        {
                            string  buySkillcardClass = data["skillcardclass"].Value;   //  13:FB, 14:FA, 15:FS, 3:B, 4:A, 5:S
                            string  buySkillcardRole = data["skillcardrole"].Value;     //  D:딜링, T:탱킹, S:서포터, R:혼합

                            // Maps the numeric class code to the label passed to the acquire
                            // popup. Any code not listed, including 3, becomes B.
                            if(buySkillcardClass == "15")       buySkillcardClass = "FS";
                            else if(buySkillcardClass == "14")  buySkillcardClass = "FA";
                            else if(buySkillcardClass == "13")  buySkillcardClass = "FB";
                            else if(buySkillcardClass == "5")   buySkillcardClass = "S";
                            else if(buySkillcardClass == "4")   buySkillcardClass = "A";
                            else                                buySkillcardClass = "B";

                            // A single-space role is passed on as R.
                            if(buySkillcardRole == " ")         buySkillcardRole = "R";
                        
                            List<int>   buySkillcardIdList = new List<int>();

                            // skillcards arrives as a brace-wrapped comma list. For example,
                            // "{12,40,7}" becomes the id list 12, 40, 7.
                            string[]    strIdArray = data["skillcards"].Value.TrimStart(new char[]{'{'}).TrimEnd(new char[]{'}'}).Split(new char[]{','});
                            for(int i=0; i<strIdArray.Length; i++)
                            {
                                buySkillcardIdList.Add(int.Parse(strIdArray[i]));
                            }
                            
                            // Unlike the lookups above, this one passes true. The popup is then
                            // activated and filled with the ids, the "buy" source, the class and
                            // the role.
                            objPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantAcquireSkillcardPopup", true);
                            if(objPopup != null)
                            {
                                objPopup.SetActive(true);
                                objPopup.GetComponent<AdjutantAcquireSkillcardPopup>().Init(buySkillcardIdList, "buy", buySkillcardClass, buySkillcardRole);
                            }
                        }
                    }
                    else if (buyCate == "etc")
                    {
                        if(buySubcate == "shield")
                        {
                            // Shield items carry their length in days as the id minus 40010. For
                            // example, item 40013 gives 3 * 24 = 72 hours.
                            int     add_hour_count = ((buyItemId - 40010) * 24);
                            // A shield that is set and still in the future is extended from its
                            // end; otherwise the shield starts from now.
                            if(GenericSingleton<UserInfo>.Instance.shieldtime > 0 && (int) (GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.shieldtime) - DateTime.Now).TotalSeconds > 0)
                            {
                                GenericSingleton<UserInfo>.Instance.shieldtime = GenericSingleton<UserInfo>.Instance.shieldtime + add_hour_count * 3600;

                                UIManager.Instance.ShowInstantMessage(string.Format("쉴드 시간이 증가하였습니다."), 2);
                            }
                            else
                            {
                                GenericSingleton<UserInfo>.Instance.shieldtime = GameUtils.GetCurrentTimestamp() + add_hour_count * 3600;
                                
                                UIManager.Instance.ShowInstantMessage(string.Format("쉴드가 시작 되었습니다."), 2);
                            }
                        }
                        else if (buySubcate == "shipyardmax")
                        {
                            // Both max-population purchases redraw an open, active PopupShipyard
                            // so it shows the new limit.
                            UIManager.Instance.ShowInstantMessage(string.Format("조선소 최대 인구수가 증가하였습니다."), 2);

                            GameObject  objPopup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShipyard", false);
                            if(objPopup != null && objPopup.activeSelf == true)
                            {
                                objPopup.GetComponent<PopupShipyard>().Refresh(false);
                            }
                        }
                        else if (buySubcate == "storagemax")
                        {
                            UIManager.Instance.ShowInstantMessage(string.Format("로봇관리소의 위성 격납고 최대 인구수가 증가하였습니다."), 2);
                            
                            GameObject  objPopup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShipyard", false);
                            if(objPopup != null && objPopup.activeSelf == true)
                            {
                                objPopup.GetComponent<PopupShipyard>().Refresh(false);
                            }
                        }
                    }

                    // Extra notice when event_002 is 1 and one of items 30101 to 30103 was bought.
                    // It is shown in addition to any category message above.
                    if(GenericSingleton<UserInfo>.Instance.event_002 == 1)
                    {
                        if(buyItemId == 30101 || buyItemId == 30102 || buyItemId == 30103)
                        {
                            UIManager.Instance.ShowInstantMessage(string.Format("이벤트 상품이 지급되었습니다."), 2);
                        }
                    }

                    // Redraw keeps the scroll position, so the list does not jump after a
                    // purchase.
                    Refresh(false);
                    UIManager.Instance.sceneBase.Refresh(false);
                }
                else if(data["ret"].AsInt == -1)
                {
                    // Failure codes -1 to -5 each show their own message. Any other non-positive
                    // ret, including 0, goes to the scene's generic error display.
                    UIManager.Instance.ShowInstantMessage("[ff0079]스타크레딧[-]이 부족합니다.", 3);
                }
                else if(data["ret"].AsInt == -2)
                {
                    UIManager.Instance.ShowInstantMessage("최대량을 초과합니다.", 3);
                }
                else if(data["ret"].AsInt == -3)
                {
                    UIManager.Instance.ShowInstantMessage(string.Format("[ffffff]더이상 스킬카드를 구매할 수 없습니다. 스킬카드 보관함을 늘려주세요.[-]"), 2);
                }
                else if(data["ret"].AsInt == -4)
                {
                    UIManager.Instance.ShowInstantMessage(string.Format("[ffffff]더이상 보관함을 확장할 수 없습니다.[-]"), 2);
                }
                else if(data["ret"].AsInt == -5)
                {
                    UIManager.Instance.ShowInstantMessage(string.Format("[ffffff]자원이 부족합니다.[-]"), 2);
                }
                else
                {
                    UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
                }
                break;
            default:
                // Orders not handled here are passed to the base popup.
                base.ProcessNetworkMessage(order, data);
                break;
        }
    }

    //-------------------------------------------------------------------------------	callbacks.
    public  void    OnClickBackButton()
    {
        // Back always returns to the category menu with the scroll reset.
        SetCategory("all");
        SoundManager.Instance.PlayUISound("일반 취소 효과음");
    }
    
    public  override    void    UpdateCallback()
    {
    }

    /// <summary>
    /// After the base failure handling, redraws from cached data without moving the scroll.
    /// </summary>
    public  override    void    NetworkFailCallback()
    {
        base.NetworkFailCallback();

        Refresh(false);
    }

    //-------------------------------------------------------------------------------	functions.
    public  void    SetCategory(string _cate)
    {
        // Changing category always redraws with the scroll reset.
        cate = _cate;

        //  스타크레딧 카라고리인 경우 결재내역 확인...
        if(billing_check_required && cate == "starcredit")
        {
            // Cleared before sending, so repeated visits to starcredit send buy_cash_check only
            // once per Init. The reply goes to GameManager, which is passed as the handler, not to
            // this popup.
            billing_check_required = false;
            
            NetworkManager.Instance.SendPacketToLoginServer(GameManager.Instance, "buy_cash_check");
        }
        
        
        Refresh(true);
    }

    public  void    AddNewDefenseUnit(int unitid, bool forceAdd)
    {
        // Ignored while a request is in flight. network_waiting is set only when DefenseScript
        // returns true for the add.
        if(network_waiting == false)
        {
            DefenseScript   defenseScript = UIManager.Instance.uiRoot.GetComponent<DefenseScript>();
            if(defenseScript != null && defenseScript.AddNewDefenseUnit(unitid, forceAdd))
                network_waiting = true;
        }
    }

    public  Transform   GetShopDefenseItem(int shopdefensitem)
    {
        // Searches inactive widgets too and returns the first whose unitid matches, or null when
        // none does.
        ShopDefenseUnitItem[]   arrayShopItem = svDefenseScrollView.transform.GetComponentsInChildren<ShopDefenseUnitItem>(true);

        for(int i=0; i<arrayShopItem.Length; i++)
        {
            if(arrayShopItem[i].unitid == shopdefensitem)
            {
                return arrayShopItem[i].transform;
            }
        }

        return null;
    }

    /// <summary>
    /// Springs the item scroll view so the given slot lands at the panel origin, within the scroll
    /// limits. The slot position goes to world space and back into panel space, then is negated
    /// into the panel offset that brings it to the origin. For example, a slot at x 540 asks for a
    /// panel x of about -540 before clamping.
    /// </summary>
    public  void    MoveFocus(Vector3 _focusLocalPos, float _spring_strength = 6.0f)
    {
        UIPanel         panel = svScrollView.GetComponent<UIPanel>();
        if(panel != null)
        {
            Vector3     relativeWorldPos = panel.transform.localToWorldMatrix.MultiplyPoint3x4(_focusLocalPos);
            Vector3     relativePanelLocalPosition = panel.cachedTransform.InverseTransformPoint(relativeWorldPos);
            Vector3     relativePanelWorldPosition = -relativePanelLocalPosition;

            // The content bounds are shifted by the planned move, and CalculateConstrainOffset
            // pulls the target back so the content does not scroll past its ends, e.g. when
            // focusing near the last item.
            Bounds      targetBound = svScrollView.bounds;
            Vector3     currentOffset = relativePanelWorldPosition - panel.cachedTransform.localPosition;
            Vector3     constrainOffset = panel.CalculateConstrainOffset((Vector2)(targetBound.min + currentOffset), (Vector2)(targetBound.max + currentOffset));
            relativePanelWorldPosition += constrainOffset;


            // Axes the scroll view cannot move keep their current value, so the spring moves only
            // along allowed axes.
            if(svScrollView.canMoveHorizontally == false)       relativePanelWorldPosition.x = panel.cachedTransform.localPosition.x;
            if(svScrollView.canMoveVertically == false)         relativePanelWorldPosition.y = panel.cachedTransform.localPosition.y;

            // SpringPanel animates the panel toward the target with the given strength, 6 by
            // default.
            SpringPanel.Begin(panel.cachedGameObject, relativePanelWorldPosition, _spring_strength);
        }
    }
}
