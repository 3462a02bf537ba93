/*
 * Draws one row of another player's support request inside PopupSupport's list and lets this
 * player answer it. PopupSupport.Refresh calls Init with the request's JSON node and its 1-based
 * position. The row stores the values it needs, places itself and works out how many ships the
 * request needs. Answering checks the player's free ships, asks for confirmation and sends
 * support_friend with PopupSupport as the receiver, so the reply is handled and redrawn there.
 */
using UnityEngine;

public class PopupSupportRequested : MonoBehaviour {
    public UILabel lbNickname;
    public UISprite spNicknameProfile;
    public UILabel lbDefense;
    public UISprite spShipIcon;
    public UILabel lbShipCount;
    public UILabel lbBtnSupport;
    
    private PopupSupport popupSupport;
    private long accountno;
    private int gameserverid;
    private string nickname;
    private int userlevel;
    private int defense_power;
    private int support_max_pop;
    private int support_ship_id;
    private int need_count;
    
    public void Init ( PopupSupport _popupSupport, SimpleJSON.JSONNode requested, int _idx )
    {
        popupSupport = _popupSupport;
        // Rows are spaced 85 units apart downward from y=105: index 1 sits at 105 and index 3 at
        // -65.
        transform.localPosition = new Vector3(54, 105 - 85 * (_idx - 1), 0);

        accountno = requested["accountno"].AsLong;
        gameserverid = requested["gameserverid"].AsInt;
        nickname = requested["nickname"].Value;
        userlevel = requested["userlevel"].AsInt;
        defense_power = requested["defense_power"].AsInt;
        support_max_pop = requested["support_max_pop"].AsInt;
        support_ship_id = requested["support_ship_id"].AsInt;

        lbNickname.text = nickname + " [60e5f5]Lv." + userlevel + "[-]";
        lbDefense.text = defense_power.ToString();
        
        // calc ship count
        if ( GameManager.Instance.unitInfos.ContainsKey(support_ship_id) )
        {
            int shipPop = GameManager.Instance.unitInfos[support_ship_id].population;
            if ( shipPop > 0 )
            {
                // For example, cap 30 and population 4 give 7.
                need_count = support_max_pop / shipPop; // remove remainder, support_max_pop % shipPop
                lbShipCount.text = need_count.ToString();
            }
        }
        spShipIcon.spriteName = ("mss_" + (support_ship_id * 100 + 11));
        ResourceManager.Instance.SetSpriteAtlas("ShipyardIconAtlas", spShipIcon);
        lbBtnSupport.text = "지원";
    }
    
    /// <summary>
    /// Opens the requester's profile through PopupSupport, anchored to this row's nickname sprite.
    /// </summary>
    public void OnClickNickname ()
    {
        if ( accountno > 0 ) popupSupport.ShowProfileDetail(spNicknameProfile.transform, accountno);
    }

    public void OnClickSupport()
    {
        // Nothing happens unless the account, the ship id and the player's matching unit entry
        // exist and the row needs at least one ship. If the player has too few free ships, a
        // notice is shown instead of the confirmation.
        if ( accountno > 0 && support_ship_id > 0 && need_count > 0 && GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey(support_ship_id) )
        {
            if ( need_count <= GenericSingleton<UserInfo>.Instance.unitsData[support_ship_id].free_unit_count )
            {
                GameObject objOkCancelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
                if ( objOkCancelPopup != null )
                {
                    string message = string.Format("{0} {1}대를 지원 보내시겠습니까?\n지원 보낸 함선은 24시간 동안 활동합니다.", GameManager.Instance.unitInfos[support_ship_id].unitname, need_count);
                    objOkCancelPopup.SetActive(true);
                    // The confirmation calls back OnClickSupportOk on this row by name.
                    objOkCancelPopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickSupportOk", null, message);
                }
            }
            else
            {
                GameObject objConfirmPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
                if ( objConfirmPopup != null )
                {
                    objConfirmPopup.SetActive(true);
                    objConfirmPopup.GetComponent<ConfirmPopup>().Init(null, null, string.Format("지원할 함선이 부족합니다."));
                }
            }
        }
    }

    public void OnClickSupportOk()
    {
        WWWForm wwwForm = new WWWForm();
        // Sends the requester's account number as friendno.
        wwwForm.AddField("friendno", accountno.ToString());
        NetworkManager.Instance.SendPacketToLoginServer(popupSupport, "support_friend", wwwForm, true);
    }
}
