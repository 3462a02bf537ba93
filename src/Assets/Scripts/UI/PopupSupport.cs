/*
 * Shows a full-screen popup for fleet support: the ships other players sent to this player, this
 * player's own pending request, and a list of other players' requests that this player can answer.
 * Init draws an empty state, then after a short delay asks the login server for support data. Each
 * reply goes to ProcessNetworkMessage, which stores the JSON array in supportdata and redraws
 * through Refresh. Element 0 of that array describes this player's own support, and each later
 * element is one incoming request, drawn by a reused or newly created PopupSupportRequested row.
 * UpdateCallback runs a once-a-second expiry countdown, closes the info tooltip after a timeout
 * and hides the nickname panel while the list scrolls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupSupport : PopupFullscreen {
    #region Public Member Variables
    #region Layout
    public UISprite spBgImage;
    public UILabel lbSupportTitle;
    public UILabel lbSupportTitleSub;
    public GameObject objInfoToolTip;
    public UILabel lbInfoToolTipLabel;
    public GameObject objSpace;
    public UISprite spAlert;
    public UISprite spAlertTextBg;
    public UILabel lbAlertText;
        
    public UIButton btnRequest;
    public UILabel lbBtnRequestLabel;
        
    public GameObject objSupported;
    public UILabel lbSupportedNickname;
    public UISprite spSupportedNicknameProfile;
    public UILabel lbSupportedTime;
    public UILabel lbSupportedTimeLeft;
    public UILabel lbSupportedDesc;
    public UISprite spShipIcon;
    public UISprite spShipLevel;
    public UILabel lbSupportedShipCount;
    public UIButton btnSupportedReturn;
    public UILabel lbBtnSupportedReturnLabel;
    public UIButton btnSupportedCancel;
    public UILabel lbBtnSupportedCancelLabel;
    public UILabel lbScrollViewList;
    public UILabel lbScrollViewListCount;
    public UILabel lbScrollViewListCountBraket;
    public Transform trFleetPanel;
    public UIScrollView scrollView;
    #endregion
        
    #endregion
    
    #region Private Member Variables
    // from server
    private SimpleJSON.JSONNode supportdata = null;
    #region Layout
    /// <summary>
    /// Ship model shown in objSpace for received support. It is created on the first Refresh and
    /// reused afterwards, and it stays hidden unless ships were received.
    /// </summary>
    private DefenseSpaceObjectShips spaceObjectShips = null;
        
    /// <summary>
    /// Client-time moment when the received ships expire, set in Refresh and read by the countdown
    /// in UpdateCallback.
    /// </summary>
    private System.DateTime expiredate = new System.DateTime();
    /// <summary>
    /// Time.time at which the countdown label next updates; 0 means no countdown is running.
    /// </summary>
    private float expireTimer = 0;

    /// <summary>
    /// Taken from element 0 of the server data and used by OnClickMySupportedFriend, which opens no
    /// profile while this is 0.
    /// </summary>
    private long support_friendno = 0;
    #endregion
        
    /// <summary>
    /// Time.time at which the info tooltip is hidden again; 0 means no hide is pending.
    /// </summary>
    private float showToolTipTimer = 0;
    #endregion

    #region Public Method
    /// <summary>
    /// Draws the zero state first (showEmpty true) so no stale rows show while waiting, shows the
    /// popup if it is hidden, then starts the delayed data request.
    /// </summary>
    public void Init ()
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
    
    /// <summary>
    /// Waits 0.2 seconds before sending get_support_data; ProcessNetworkMessage clears
    /// network_waiting when the reply arrives.
    /// </summary>
    private IEnumerator NetworkInit()
    {
        yield return new WaitForSeconds(0.2f);
        
        // send packet
        NetworkManager.Instance.SendPacketToLoginServer(this, "get_support_data", null, true);
        network_waiting = true;
    }
    
    /// <summary>
    /// Redraws the whole popup from supportdata. showEmpty forces the zero state even when data
    /// exists, and resetPosition chooses between ResetPosition and UpdatePosition on the scroll
    /// view. The fleet panel at the end is drawn from UserInfo.unitsData whatever showEmpty is.
    /// </summary>
    public void Refresh(bool showEmpty, bool resetPosition)
    {
        // background image
        ResourceManager.Instance.SetSpriteAtlas("FullBgAtlas", spBgImage);
        
        // resource bar
        if (topResourceBar != null)
            topResourceBar.Init();
        
        // ship object
        if (spaceObjectShips == null)
        {
            // Created only once; the null check on spaceObjectShips keeps later refreshes from
            // spawning duplicates.
            GameObject prefabSpaceObjectShips = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectShips", objSpace, false);
            spaceObjectShips = prefabSpaceObjectShips.GetComponent<DefenseSpaceObjectShips>();
            spaceObjectShips.useController = false;
        }

        // title
        lbSupportTitle.text = "지원 받은 함대";
        // The tooltip starts hidden on every refresh and only OnClickInfoToolTip shows it.
        objInfoToolTip.gameObject.SetActive(false);
        lbInfoToolTipLabel.text = "[6b979d]지원 받은 함대[-]\n[999999]지원 받은 함대는 다른 플레이어가 공격을 왔을 때 아군을 도와줍니다. 약간의 시간차를 두고 워프게이트를 통하여 나옵니다.[-]";
        ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spShipIcon);
        
        // if with empty data required or data is empty
        if ( showEmpty || supportdata == null || supportdata.AsArray == null || supportdata.AsArray.Count == 0 )
        {
            // Zero state, used on the first draw from Init and whenever the server sent no array
            // or an empty one: every support widget and the ship model are hidden, and the request
            // count reads 0.
            lbSupportTitleSub.text = "0 / 0";
            spAlert.gameObject.SetActive(false);
            spAlertTextBg.gameObject.SetActive(false);
            btnRequest.gameObject.SetActive(false);
            objSupported.SetActive(false);
            lbScrollViewList.text = "받은 요청 (";
            lbScrollViewListCount.text = "0";
            lbScrollViewListCountBraket.text = ")";
            spaceObjectShips.gameObject.SetActive(false);
        }
        else
        {
            // data from server
            SimpleJSON.JSONArray supports = supportdata.AsArray;
            // Element 0 is this player's own entry, so a 3-element array means 2 incoming
            // requests.
            int requested_cnt = supports.Count - 1;
            SimpleJSON.JSONNode support = supports[0];
            // my data
            int gameserverid = support["gameserverid"].AsInt;
            string nickname = support["nickname"].Value;
            int userlevel = support["userlevel"].AsInt;
            int defense_power = support["defense_power"].AsInt;
            int support_max_pop = support["support_max_pop"].AsInt;
            support_friendno = support["support_friendno"].AsLong;
            int support_ship_id = support["support_ship_id"].AsInt;
            int support_ship_count = support["support_ship_count"].AsInt;
            int support_expire_date = support["support_expire_date"].AsInt;
            // A non-positive expiry is set to 0 instead of being converted from server time.
            if ( support_expire_date > 0 )
                support_expire_date = GameManager.Instance.ServerTimeToClientTime(support_expire_date);
            else
                support_expire_date = 0;
            int support_ship_specialization_id = support["support_ship_specialization_id"].AsInt;
            int support_ship_level = support["support_ship_level"].AsInt;
            
            // my support
            if ( support_ship_id > 0 && support_ship_count > 0 && GameManager.Instance.unitInfos.ContainsKey(support_ship_id) )
            {
                // Ships received: this needs a ship id, a count and a locally known unit. The
                // sub-title shows used population over the cap, so 4 ships of population 5 with a
                // cap of 30 give "20 / 30". If the unit is unknown but the id is positive, the
                // pending-request branch is drawn instead.
                int shipPop = GameManager.Instance.unitInfos[support_ship_id].population;
                lbSupportTitleSub.text = (shipPop * support_ship_count).ToString() + " / " + support_max_pop;
                spAlert.gameObject.SetActive(false);
                spAlertTextBg.gameObject.SetActive(false);
                btnRequest.gameObject.SetActive(false);
                objSupported.SetActive(true);
                btnSupportedReturn.gameObject.SetActive(true);
                btnSupportedCancel.gameObject.SetActive(false);
                lbSupportedDesc.gameObject.SetActive(false);
                lbSupportedNickname.gameObject.SetActive(true);
                lbSupportedNickname.text = nickname + " [60e5f5]Lv." + userlevel + "[-]";
                // Remaining seconds are clamped at 0 for the first draw. Setting expireTimer to
                // the current Time.time makes the next UpdateCallback tick at once and then once
                // per second.
                expiredate = GameUtils.ToDateTime(support_expire_date);
                int expiredSeconds = (int) (expiredate - System.DateTime.Now).TotalSeconds;
                if ( expiredSeconds < 0 )
                    expiredSeconds = 0;
                expireTimer = Time.time;
                lbSupportedTime.gameObject.SetActive(true);
                lbSupportedTime.text = GameUtils.SecondsToTimeFormat(expiredSeconds);
                lbSupportedTimeLeft.text = "남음";
                lbBtnSupportedReturnLabel.text = "회군";
                spShipLevel.gameObject.SetActive(true);
                lbSupportedShipCount.gameObject.SetActive(true);
                // The icon name combines id and specialization: ship id 3 with specialization 12
                // gives "mss_312".
                spShipIcon.spriteName = ("mss_" + (support_ship_id * 100 + support_ship_specialization_id));
                spShipLevel.spriteName = "levelship" + support_ship_level;
                lbSupportedShipCount.text = support_ship_count.ToString();

                spaceObjectShips.gameObject.SetActive(true);
                spaceObjectShips.Init(0, support_ship_id, support_ship_count, support_ship_level, support_ship_specialization_id, 0, 0, 0, 0, 0, 0, 0, 0, false, false);
            }
            // requested support
            else if ( support_ship_id > 0 )
            {
                // Request pending: a ship id is set, but either no received ships are counted or
                // the unit is unknown. The alert and the Cancel button are shown instead of
                // Return.
                lbSupportTitleSub.text = "0 / " + support_max_pop;
                spAlert.gameObject.SetActive(true);
                spAlertTextBg.gameObject.SetActive(true);
                lbAlertText.text = "지원 요청 중";
                spShipLevel.gameObject.SetActive(false);
                lbSupportedShipCount.gameObject.SetActive(true);
                
                // calc ship count
                if ( GameManager.Instance.unitInfos.ContainsKey(support_ship_id) )
                {
                    // The requested count is the cap divided by one ship's population, rounded
                    // down: cap 30 and population 4 give 7. With an unknown unit or a population
                    // of 0 the label keeps its previous text.
                    int shipPop = GameManager.Instance.unitInfos[support_ship_id].population;
                    if ( shipPop > 0 )
                        lbSupportedShipCount.text = (support_max_pop / shipPop).ToString();
                }
                // With no specialization in this case, the icon uses the fixed suffix 11, as the
                // request rows and the ship picker also do.
                spShipIcon.spriteName = ("mss_" + (support_ship_id * 100 + 11));
                btnRequest.gameObject.SetActive(false);
                objSupported.SetActive(true);
                btnSupportedReturn.gameObject.SetActive(false);
                btnSupportedCancel.gameObject.SetActive(true);
                lbSupportedNickname.gameObject.SetActive(false);
                lbSupportedTime.gameObject.SetActive(false);
                lbSupportedDesc.gameObject.SetActive(true);
                lbSupportedDesc.text = "함선 지원을 요청하였습니다.";
                lbBtnSupportedCancelLabel.text = "취소";
                spaceObjectShips.gameObject.SetActive(false);
            }
            // none
            else
            {
                // No support at all: the cap comes from UserInfo rather than from the server
                // entry, and only the Request button is offered.
                lbSupportTitleSub.text = "0 / " + GenericSingleton<UserInfo>.Instance.support_population_max;
                spAlert.gameObject.SetActive(true);
                spAlertTextBg.gameObject.SetActive(true);
                lbAlertText.text = "지원 받은 함선이 없습니다.";
                btnRequest.gameObject.SetActive(true);
                objSupported.SetActive(false);
                lbSupportedDesc.gameObject.SetActive(false);
                lbBtnRequestLabel.text = "지원 요청";
                spaceObjectShips.gameObject.SetActive(false);
            }
            
            // requested
            lbScrollViewList.text = "받은 요청 (";
            lbScrollViewListCount.text = requested_cnt.ToString();
            lbScrollViewListCountBraket.text = ")";
            // Existing rows are found including inactive ones, and all are hidden first, so rows
            // beyond the current request count stay hidden after the list shrinks.
            PopupSupportRequested[] supportRequesteds = scrollView.GetComponentsInChildren<PopupSupportRequested>(true);
            for ( int i = 0, max = supportRequesteds.Length; i < max; i++ )
                supportRequesteds[i].gameObject.SetActive(false);
            for ( int i = 1; i < supports.Count; i++ )
            {
                SimpleJSON.JSONNode requested = supports[i];
                // Row i-1 is reused when it exists. Each row gets its 1-based index i, which it
                // turns into its own vertical position.
                if ( i - 1 < supportRequesteds.Length ) // use already added ship item
                {
                    supportRequesteds[i - 1].gameObject.SetActive(true);
                    supportRequesteds[i - 1].Init(this, requested, i);
                }
                else // need to add new ship item
                {
                    // New rows are parented under the scroll view, so the next Refresh finds and
                    // reuses them.
                    GameObject objChild = ResourceManager.Instance.CreateObject("UI", "PopupSupportRequested", scrollView.gameObject);
                    PopupSupportRequested supportRequested = objChild.GetComponent<PopupSupportRequested>();
                    supportRequested.Init(this, requested, i);
                }
            }
        }
        
        // scroll position update
        if ( scrollView != null )
        {
            // resetPosition true scrolls back to the start; false keeps the current offset, as
            // after answering another player's request.
            if ( resetPosition )
                scrollView.ResetPosition();
            else
                scrollView.UpdatePosition();
        }
        
        // fleet panel
        if ( trFleetPanel != null )
        {
            // Shows the player's free ships: all icons are hidden, then one icon is reused or
            // created for each unit type whose free_unit_count is above 0.
            ShipyardCurrentShipIcon[] shipIcons = trFleetPanel.GetComponentsInChildren<ShipyardCurrentShipIcon>(true);
            for ( int i = 0, max = shipIcons.Length; i < max; i++ )
                shipIcons[i].gameObject.SetActive(false);

            // get total kind
            int total_kind = 0;
            // Two passes: the first counts how many unit types have free ships, because each
            // icon's Init needs that total as well as its own position current_kind.
            if ( GenericSingleton<UserInfo>.Instance.unitsData.Count > 0 )
            {
                foreach ( KeyValuePair<int, UserUnitData> p in GenericSingleton<UserInfo>.Instance.unitsData )
                {
                    if ( p.Value.free_unit_count > 0 )
                        total_kind += 1;
                }

                int current_kind = 0;
                foreach ( KeyValuePair<int, UserUnitData> p in GenericSingleton<UserInfo>.Instance.unitsData )
                {
                    if ( p.Value.free_unit_count > 0 )
                    {
                        if ( current_kind < shipIcons.Length ) // use already added ship item
                        {
                            shipIcons[current_kind].gameObject.SetActive(true);
                            shipIcons[current_kind].Init(p.Value.unitid, p.Value.free_unit_specialization_id, p.Value.free_unit_count, current_kind, total_kind);
                        }
                        else // need to add new ship item
                        {
                            GameObject objChild = ResourceManager.Instance.CreateObject("UI", "ShipyardCurrentShipIcon", trFleetPanel.gameObject);
                            ShipyardCurrentShipIcon icon = objChild.GetComponent<ShipyardCurrentShipIcon>();
                            icon.Init(p.Value.unitid, p.Value.free_unit_specialization_id, p.Value.free_unit_count, current_kind, total_kind);
                        }
                        // Incremented only for shown types, so icons stay contiguous: with free
                        // ships in types A and C but not B, they get positions 0 and 1 of 2.
                        current_kind++;
                    }
                }
            }
        }
    }
    #endregion
    
    #region Event Override Method
    /// <summary>
    /// Handles server replies for this popup; any order not listed here goes to the base class.
    /// </summary>
    public override void ProcessNetworkMessage(string order, SimpleJSON.JSONNode data)
    {
        switch ( order )
        {
            // All four support orders return updated supportdata and are handled the same way. On
            // success or failure the popup is redrawn with the scroll reset, and the scene base is
            // refreshed.
            case "get_support_data":
            case "support_request":
            case "support_request_cancel":
            case "support_request_return":
            {
                if ( data["ret"].AsInt > 0 )
                {
                    network_waiting = false;

                    supportdata = data["supportdata"];
                    // Only a successful reply clears the new-request counter in UserInfo.
                    GenericSingleton<UserInfo>.Instance.new_support_request = 0;

                    Refresh(false, true);

                    UIManager.Instance.sceneBase.Refresh(false);

                    // Only a new request gets a confirmation message; cancel and return redraw
                    // without one.
                    if ( order == "support_request" )
                        UIManager.Instance.ShowInstantMessage("함선 지원을 요청하였습니다.", 2);
                }
                else
                {
                    network_waiting = false;

                    // On failure the reply's supportdata is still applied, so the view follows the
                    // server even when the action was rejected.
                    supportdata = data["supportdata"];
                    Refresh(false, true);

                    UIManager.Instance.sceneBase.Refresh(false);

                    // Only -21 shows a message; any other code just redraws.
                    int error_code = data["ret"].AsInt;
                    switch ( error_code )
                    {
                    case 0:
                        break;
                    case -21: // User error: support return
                        UIManager.Instance.ShowInstantMessage("취소에 실패하였습니다. 지원 온 함선이 있습니다.", 2);
                        break;
                    default:
                        break;
                    }
                }
            }
            break;
            
            // Reply to OnClickSupportOk from a PopupSupportRequested row, which names this popup
            // as the receiver. Refresh keeps the scroll position here, so the list does not jump
            // after answering.
            case "support_friend":
            {
                if ( data["ret"].AsInt > 0 )
                {
                    network_waiting = false;

                    supportdata = data["supportdata"];

                    Refresh(false, false);

                    UIManager.Instance.sceneBase.Refresh(false);

                    UIManager.Instance.ShowInstantMessage("함선을 지원하였습니다.\n플레이어 경험치를 획득하였습니다.", 2);

                    // 지원 후 아군 정보 갱신
                    WWWForm wwwForm = new WWWForm();
                    // After ships are sent, defense data is requested again from the game server
                    // with GameManager as the receiver and changescene set to 0.
                    wwwForm.AddField("changescene", 0);
                    NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "get_defense_data", wwwForm, true);
                }
                else
                {
                    network_waiting = false;

                    supportdata = data["supportdata"];
                    Refresh(false, false);
                    
                    UIManager.Instance.sceneBase.Refresh(false);

                    // -11 and -12 each show a message; the row list has already been redrawn from
                    // the returned data above.
                    int error_code = data["ret"].AsInt;
                    switch ( error_code )
                    {
                    case 0:
                        break;
                    case -11: // User error
                        UIManager.Instance.ShowInstantMessage("지원에 실패하였습니다. 상대방이 지원 요청을 취소하였습니다.", 2);
                        break;
                    case -12: // User error
                        UIManager.Instance.ShowInstantMessage("지원에 실패하였습니다. 다른 플레이어가 먼저 지원하였습니다.", 2);
                        break;
                    default:
                        break;
                    }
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
    /// Runs the expiry countdown, the tooltip timeout and the hiding of the nickname panel while
    /// the list scrolls.
    /// </summary>
    public override void UpdateCallback()
    {
        if ( expireTimer > 0 && expireTimer < Time.time )
        {
            // The next tick is scheduled one second ahead. Once the remaining time reaches 0, the
            // label shows zero and expireTimer becomes 0, which stops further ticks.
            expireTimer = Time.time + 1.0f;
            int expiredSeconds = (int) (expiredate - System.DateTime.Now).TotalSeconds;
            if ( expiredSeconds < 0 )
            {
                expiredSeconds = 0;
                expireTimer = 0;
            }
            lbSupportedTime.text = GameUtils.SecondsToTimeFormat(expiredSeconds);
        }
        
        // Hides the tooltip once the four-second window set by OnClickInfoToolTip has passed.
        if ( showToolTipTimer > 0 && showToolTipTimer < Time.time )
        {
            showToolTipTimer = 0;
            objInfoToolTip.SetActive(false);
        }
        
        // hide nickname panel on scroll
        if ( scrollView.currentMomentum != Vector3.zero )
        {
            GameObject nicknameClickPanelObj = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel");
            if ( nicknameClickPanelObj != null && nicknameClickPanelObj.activeSelf )
                nicknameClickPanelObj.SetActive(false);
        }
    }
    #endregion
    
    #region User Action Event
    /// <summary>
    /// Opens the profile of the player whose ships were received, anchored to the nickname sprite.
    /// It does nothing while support_friendno is 0.
    /// </summary>
    public void OnClickMySupportedFriend()
    {
        if ( support_friendno > 0 )
            ShowProfileDetail(spSupportedNicknameProfile.transform, support_friendno);
    }
    
    /// <summary>
    /// Also called by PopupSupportRequested rows. It gets the nickname panel with the create flag
    /// set and passes it the anchor transform and the player number.
    /// </summary>
    public void ShowProfileDetail ( Transform trPos, long friendno )
    {
        GameObject objNicknameClickPanelPopup = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel", true);
        if ( objNicknameClickPanelPopup != null )
        {
            objNicknameClickPanelPopup.SetActive(true);
            NicknameClickPanel nicknameClickPanel = objNicknameClickPanelPopup.GetComponent<NicknameClickPanel>();
            nicknameClickPanel.Init(205, trPos, friendno);
        }
    }
    
    /// <summary>
    /// Opens the ship picker; the chosen ship comes back through RequestShip.
    /// </summary>
    public void OnClickRequest()
    {
        GameObject objSupportSelectShipModal = UIManager.Instance.GetInstantPanelPopup("UI", "PopupSupportSelectShipModal", true);
        if ( objSupportSelectShipModal != null )
        {
            objSupportSelectShipModal.SetActive(true);
            PopupSupportSelectShipModal supportSelectShipModal = objSupportSelectShipModal.GetComponent<PopupSupportSelectShipModal>();
            supportSelectShipModal.Init(this);
        }
    }
    
    /// <summary>
    /// Called by PopupSupportSelectShipModal after it closes; the reply is handled under
    /// support_request.
    /// </summary>
    public void RequestShip(int _ship_id)
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("ship_id", _ship_id);
        NetworkManager.Instance.SendPacketToLoginServer(this, "support_request", wwwForm, true);
        network_waiting = true;
    }
    
    /// <summary>
    /// Cancels the pending request. The reply is handled under support_request_cancel, where code
    /// -21 shows a message.
    /// </summary>
    public void OnClickCancel()
    {
        NetworkManager.Instance.SendPacketToLoginServer(this, "support_request_cancel", null, true);
        network_waiting = true;
        
        SoundManager.Instance.PlayUISound("일반 취소 효과음");
    }
    
    public void OnClickReturn()
    {
        // Asks for confirmation first. The popup is given this GameObject and the method name
        // OnClickReturnOk, so that method's name must keep matching the string.
        GameObject objOkCancelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
        if ( objOkCancelPopup != null )
        {
            objOkCancelPopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickReturnOk", null, "지원 온 함선을 회군시키시겠습니까?\n회군시킨 함선은 사라집니다.");
            objOkCancelPopup.SetActive(true);
        }
    }
    
    /// <summary>
    /// Confirmed return; the reply redraws the popup like the other support orders.
    /// </summary>
    public void OnClickReturnOk()
    {
        NetworkManager.Instance.SendPacketToLoginServer(this, "support_request_return", null, true);
        network_waiting = true;
    }
    
    /// <summary>
    /// Shows the tooltip and schedules its hide four seconds later in UpdateCallback; a second
    /// click restarts the four seconds.
    /// </summary>
    public void OnClickInfoToolTip()
    {
        objInfoToolTip.SetActive(true);
        showToolTipTimer = Time.time + 4.0f;
    }
    
    #endregion
}
