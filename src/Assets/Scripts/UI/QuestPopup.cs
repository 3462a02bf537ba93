/*
 * Shows the player's quest list in a scroll view, filtered by one of three tabs. Init draws from
 * the quest data already in UserInfo, then after a short delay asks the game server for quests.
 * Replies to get_quest and get_quest_reward update UserInfo and trigger a redraw. The filter is
 * kept in cate and changed by SelectTabButton, and Refresh marks the matching tab as selected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestPopup : PopupFullscreen {
    #region Public Member Variables
    #region Layout
    public UILabel lbTitle;
    public UILabel lbTitleQuestCount;
    public UIScrollView svScrollView;
    #endregion
    #endregion
    
    #region Private Member Variables
    private string cate = "doing"; // "all", "doing", "daily"
    private bool reset_position = true;
    #endregion

    #region Public Method
    public void Init()
    {
        // init popup
        InitPopup();
        // update with current data
        Refresh(true, true);
        // show scene
        if ( !IsShow() )
        {
            Show();
        }
        StartCoroutine(NetworkInit());
    }
    
    private IEnumerator NetworkInit()
    {
        yield return new WaitForSeconds(0.2f);
        
        // send packet
        WWWForm form = new WWWForm();
        NetworkManager.Instance.SendPacketToGameServer(this, "get_quest", form, true);
        network_waiting = true;
    }
    
    /// <summary>
    /// Shows the quests that pass the current filter and sets the title count to shown over total;
    /// 4 shown out of 10 quests gives "4 / 10".
    /// </summary>
    public void Refresh(bool showEmpty, bool resetPosition)
    {
        // title
        lbTitle.text = "퀘스트 (";

        // panel
        QuestPopupQuestPanel[] questPanels = svScrollView.GetComponentsInChildren<QuestPopupQuestPanel>(true);
        for ( int i = 0, max = questPanels.Length; i < max; i++ )
            questPanels[i].gameObject.SetActive(false);
        
        int cnt = 0;
        for ( int i = 0, max = GenericSingleton<UserInfo>.Instance.questsData.Count; i < max; i++ )
        {
            UserQuestData data = GenericSingleton<UserInfo>.Instance.questsData[i];
            // "doing" hides daily quests and quests that are both completed and rewarded; "daily"
            // keeps only daily ones; "all" keeps every quest.
            if ( cate == "doing" )
            {
                if ( (data.condition_completed == 1 && data.rewarded == 1) || data.daily == 1 )
                    continue;
            }
            else if ( cate == "daily" )
            {
                if ( data.daily != 1 )
                    continue;
            }
            
            // Panels are matched by the quest's index i in questsData, and Init gets both i and
            // the visible position cnt.
            if ( i < questPanels.Length ) // use already added ship item
            {
                questPanels[i].gameObject.SetActive(true);
                questPanels[i].Init(i, cnt);
            }
            else
            {
                GameObject objChild = ResourceManager.Instance.CreateObject("UI", "QuestPopupQuestPanel", svScrollView.gameObject);
                QuestPopupQuestPanel questPanel = objChild.GetComponent<QuestPopupQuestPanel>();
                questPanel.Init(i, cnt);
            }
            cnt++;
        }
        lbTitleQuestCount.text = cnt + " / " + GenericSingleton<UserInfo>.Instance.questsData.Count;

        // scroll position update
        if ( resetPosition )
            svScrollView.ResetPosition();
        else
            svScrollView.UpdatePositionForce();
        
        // Tabs with eventid 1, 2 and 3 stand for all, doing and daily; every other tab is
        // deselected.
        TabButton[] tabButtons = GetComponentsInChildren<TabButton>(true);
        for ( int i = 0, max = tabButtons.Length; i < max; i++ )
        {
            tabButtons[i].Init();
            if ( cate == "all" && tabButtons[i].eventid == 1 )
            {
                tabButtons[i].SetSelected(true);
            }
            else if ( cate == "doing" && tabButtons[i].eventid == 2 )
            {
                tabButtons[i].SetSelected(true);
            }
            else if ( cate == "daily" && tabButtons[i].eventid == 3 )
            {
                tabButtons[i].SetSelected(true);
            }
            else
            {
                tabButtons[i].SetSelected(false);
            }
        }
    }
    #endregion
    
    #region Event Override Method
    /// <summary>
    /// Both orders first sync server time, user data and quests and clear the unread quest count. A
    /// reward claim then keeps the scroll position, while a full load resets it.
    /// </summary>
    public override void ProcessNetworkMessage(string order, SimpleJSON.JSONNode data)
    {
        switch ( order )
        {
            case "get_quest_reward":
            case "get_quest":
            {
                if ( data["ret"].AsInt > 0 )
                {
                    network_waiting = false;

                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
                    
                    GenericSingleton<UserInfo>.Instance.UpdateQuestInfo(data["questdata"]);
                    GenericSingleton<UserInfo>.Instance.unread_quest_count = 0;
                    // Updates the new-count display on the DefenseScript under the UI root after
                    // the unread count is cleared.
                    UIManager.Instance.uiRoot.GetComponent<DefenseScript>().RefreshNewCount();
                    if ( order == "get_quest_reward" )
                        Refresh(false, false);
                    else
                        Refresh(false, true);
                }
				else
				{
					// A failed reply only clears the waiting flag and leaves the list as it was.
					network_waiting = false;
				}
			}
            break;
            
            default:
            {
                base.ProcessNetworkMessage(order, data);
            }
            break;
        }
    }

    /// <summary>
    /// An unknown tab id keeps the current filter, but the list is still redrawn with the scroll
    /// reset.
    /// </summary>
    public void SelectTabButton(int _tabId)
    {
        if ( _tabId == 1 )
            cate = "all";
        else if ( _tabId == 2 )
            cate = "doing";
        else if ( _tabId == 3 )
            cate = "daily";

        Refresh(false, true);
    }
    
    #endregion
}
