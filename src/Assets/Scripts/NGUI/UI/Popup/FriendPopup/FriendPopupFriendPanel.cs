/*
 * Fills one row of the friend popup from a friend JSON record and connects its buttons to server
 * requests. FriendPopup calls Init once per row, passing the record, its 1-based position and a
 * category string. Init stores the record's fields, positions the row, fills the labels and the
 * league emblem, and then shows a different set of dividers, counts and buttons for the "list"
 * category, the "request" category and every other category. The click handlers then use the
 * stored account number and parent popup. The profile click asks the parent to show details, and
 * each friend action posts the account number to the login server with the parent as the first
 * argument.
 */
using UnityEngine;
using SimpleJSON;

public class FriendPopupFriendPanel : MonoBehaviour
{
    public UILabel lbNickname;
    public UILabel lbLevel;

    public UISprite spProfileIcon;
    public UILabel lbRankingPoint;
    public UILabel lbRankingPointLabel;

	public UISprite spRankingEmblem;

    public UILabel lbGiveCount;
    public UILabel lbGiveCountLabel;
    public UILabel lbTakeCount;
    public UILabel lbTakeCountLabel;

    public UISprite spSplit1;
    public UISprite spSplit2;
    public UISprite spSplit3;
    public UISprite spSplit4;

    public UIButton btnDelete;
    public UIButton btnAccept;
    public UIButton btnDeny;
    public UIButton btnRequest;

    /// <summary>
    /// Set by Init and dereferenced by every click handler, so no handler may run before Init.
    /// </summary>
    FriendPopup parentPopup;
    string nickname = string.Empty;
    string cate;
    long accountno;
    int gameserverid;
    int userlevel;
    int ranking_point;
    int rank;
    int defense_power;
    int regdate;
	int give_support_count;
	int take_support_count;

	public void Init(FriendPopup _parentPopup, JSONNode friend, int _friend_idx, string _cate)
	{
		parentPopup = _parentPopup;
	    cate = _cate;

	    // Rows stack 70 units apart starting at y = -30, so index 1 sits at -30 and index 3 at -30
	    // - 140 = -170; an index of 0 would place the row above the first one, at +40.
	    gameObject.transform.localPosition = new Vector3(0, -30 - 70 * (_friend_idx - 1), 0);
		
	    accountno = friend["accountno"].AsLong;
	    gameserverid = friend["gameserverid"].AsInt;
	    nickname = friend["nickname"].Value;
	    userlevel = friend["userlevel"].AsInt;
	    ranking_point = friend["ranking_point"].AsInt;
	    rank = friend["rank"].AsInt;
	    defense_power = friend["defense_power"].AsInt;
	    give_support_count = friend["give_support_count"].AsInt;
		take_support_count = friend["take_support_count"].AsInt;

        // A regdate of zero or below is kept as 0 instead of being passed through the
        // server-to-client time conversion.
        if (friend["regdate"].AsInt > 0)
        {
            regdate = GameManager.Instance.ServerTimeToClientTime(friend["regdate"].AsInt);
        }
        else
        {
            regdate = 0;
        }

        lbNickname.text = nickname;
        lbLevel.text = "Lv." + userlevel;

        lbRankingPoint.text = string.Format("{0:#,##0}", ranking_point);
        lbRankingPointLabel.text = "점";

        lbGiveCount.text = give_support_count.ToString();
        lbGiveCountLabel.text = "회";
        lbTakeCount.text = take_support_count.ToString();
        lbTakeCountLabel.text = "회";

        int league_no = 1;
		int league_class = 1;
		int league_grade = 1;
		// The out parameters overwrite the initial values of 1. Only the grade feeds the emblem,
		// padded to two digits, so grade 5 gives the sprite "offense_05_s".
		GameManager.Instance.GetRankingLeagueInfo(ranking_point, rank, out league_no, out league_class, out league_grade);
		spRankingEmblem.spriteName = string.Format("offense_{0:00}_s", league_grade);
		ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spRankingEmblem);

        // Each branch explicitly sets every element it toggles, so a reused row does not keep the
        // state of its previous category. The friend list shows give/take counts and Delete; the
        // other two categories show ranking points instead.
        if (cate == "list")
        {
            spSplit2.gameObject.SetActive(true);
            spSplit3.gameObject.SetActive(false);
            spSplit4.gameObject.SetActive(true);

            lbRankingPoint.gameObject.SetActive(false);

            lbGiveCount.gameObject.SetActive(true);
            lbTakeCount.gameObject.SetActive(true);

            btnDelete.gameObject.SetActive(true);
            btnAccept.gameObject.SetActive(false);
            btnDeny.gameObject.SetActive(false);
            btnRequest.gameObject.SetActive(false);
        }
        else if (cate == "request")
        {
            // Accept appears only when is_sender is exactly 1; any other value leaves only Deny.
            int is_sender = friend["is_sender"].AsInt;

            spSplit2.gameObject.SetActive(false);
            spSplit3.gameObject.SetActive(true);
            spSplit4.gameObject.SetActive(false);

            lbRankingPoint.gameObject.SetActive(true);

            lbGiveCount.gameObject.SetActive(false);
            lbTakeCount.gameObject.SetActive(false);

            btnDelete.gameObject.SetActive(false);

            if (is_sender == 1) btnAccept.gameObject.SetActive(true);
            else btnAccept.gameObject.SetActive(false);

            btnDeny.gameObject.SetActive(true);
            btnRequest.gameObject.SetActive(false);
        }
        else
        {
            spSplit2.gameObject.SetActive(false);
            spSplit3.gameObject.SetActive(true);
            spSplit4.gameObject.SetActive(false);

            lbRankingPoint.gameObject.SetActive(true);

            lbGiveCount.gameObject.SetActive(false);
            lbTakeCount.gameObject.SetActive(false);

            btnDelete.gameObject.SetActive(false);
            btnAccept.gameObject.SetActive(false);
            btnDeny.gameObject.SetActive(false);
            btnRequest.gameObject.SetActive(true);
        }
    }

    public void OnClickProfile()
    {
		parentPopup.ShowProfileDetail(spProfileIcon.transform, accountno);
    }

    public void OnClickDeleteBtn()
    {
        // The confirmation popup is given this GameObject and the method name as a string, so
        // renaming OnClickDeleteBtnConfirmOk or moving it off this GameObject would break the
        // confirm step. If no popup is returned, the click does nothing.
        GameObject objPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
        if (objPopup != null)
        {
            objPopup.SetActive(true);
            objPopup.GetComponent<OkCancelPopup>().Init(
                gameObject,
                "OnClickDeleteBtnConfirmOk",
                null,
                "정말로 친구를 삭제하시겠습니까?");
        }
    }

    public void OnClickDeleteBtnConfirmOk()
    {
		WWWForm form = new WWWForm();
        form.AddField("friendno", accountno.ToString());

        // Unlike the accept, deny and request handlers, this one plays no UI sound.
        NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "delete_friend", form, true);
    }

    public void OnClickAcceptBtn()
    {
		WWWForm form = new WWWForm();
		form.AddField("friendno", accountno.ToString());

		// Accept, deny and request differ only in the request name, and each sends the same single
		// friendno field.
		NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "accept_friend_request", form, true);
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }

    public void OnClickDenyBtn()
    {
		WWWForm form = new WWWForm();
		form.AddField("friendno", accountno.ToString());

		NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "cancel_friend_request", form, true);
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }

    public void OnClickRequestBtn()
    {
		WWWForm form = new WWWForm();
		form.AddField("friendno", accountno.ToString());

		NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "add_friend_request", form, true);
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }
}
