/*
 * Fills one row of the empire member or applicant list from a member JSON entry and handles that
 * row's buttons. PopupEmpireManage.Refresh calls Init with the row's 1-based index and the role
 * flags of both the row's player and the viewer. Init copies the JSON fields, places the row, and
 * then picks one of two layouts from is_member. Deny and accept requests are sent with the parent
 * popup as receiver, so their replies update the whole list.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class PopupEmpireManageMemberPanel : MonoBehaviour {
	
	// UI
	public UILabel		lbNickname;
	public UILabel		lbLevel;
	public UISprite		spProfileIcon;
	public UILabel		lbMessage;
	
	public UILabel		lbRankingPoint;
	public UILabel		lbRankingPointLabel;
	public UISprite		spRankingEmblem;
	
	public UILabel		lbConnectTime;
	
	public UILabel		lbPlace;
	
	public UIButton		btnSet;
	
	public UIButton		btnDeny;
	public UIButton		btnAccept;
	
	/// <summary>
	/// The owning popup; it is stored by Init and used as the network receiver and as the context
	/// for MemberClickPanel.
	/// </summary>
	private PopupEmpireManage		parentPopup;
	
	// 제국원 정보
	private long		accountno;
	private int			gameserverid;
	private int			userlevel;
	private int			ranking_point;
	private int			rank;
	private int			defense_power;
	private int			is_member;
	private int			lastlogin;
	
	private bool		is_emperor;
	private bool		is_minister;
	
	private bool		iam_emperor;
	private bool		iam_minister;
	
	private string		nickname = string.Empty;
	
	private string		requestmsg = string.Empty;
	
	public void Init(PopupEmpireManage _parentPopup, JSONNode member, int _idx, bool _is_emperor, bool _is_minister, bool _iam_emperor, bool _iam_minister)
	{
		parentPopup = _parentPopup;
		
		// Rows stack downward 68 units apart from y = 100; idx 1 sits at 100 and idx 3 at -36.
		transform.localPosition = new Vector3(0f, 100f - 68f*(float)(_idx-1), 0);
		
		accountno 		= member["accountno"].AsLong;
		gameserverid 	= member["gameserverid"].AsInt;
		nickname 		= member["nickname"].Value;
		userlevel 		= member["userlevel"].AsInt;
		ranking_point 	= member["ranking_point"].AsInt;
		rank 			= member["rank"].AsInt;
		defense_power 	= member["defense_power"].AsInt;
		is_member 		= member["is_member"].AsInt;
		lastlogin		= member["lastlogin"].AsInt;
		// A lastlogin of 0 is kept as 0; any positive value is converted from server time to
		// client time first.
		if( lastlogin > 0 ) {
			lastlogin 		= GameManager.Instance.ServerTimeToClientTime(lastlogin);
		}
		requestmsg		= member["requestmsg"].Value;
		
		is_emperor		= _is_emperor;
		is_minister		= _is_minister;
		
		iam_emperor		= _iam_emperor;
		iam_minister	= _iam_minister;
		
		lbNickname.text = nickname;
		lbLevel.text = "Lv." + userlevel;
		lbRankingPoint.text = string.Format("{0:#,##0}", ranking_point);
		lbRankingPointLabel.text = "점";
		
		int league_id = 1;
		int league_grade = 1;
		int league_level = 1;
		GameManager.Instance.GetRankingLeagueInfo(ranking_point, rank, out league_id, out league_grade, out league_level);
		// The emblem sprite comes from the league level with two digits; for example, level 3
		// gives "offense_03_s".
		spRankingEmblem.spriteName = string.Format("offense_{0:00}_s", league_level);
		ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas", spRankingEmblem);
		
		// Member layout: the request message and deny/accept buttons are hidden and the rank label
		// is shown.
		if( is_member == 1 ) {
			lbNickname.transform.localPosition = new Vector3(-370f, 0f, 0f);
			lbMessage.gameObject.SetActive(false);
			
			lbPlace.gameObject.SetActive(true);
			
			btnDeny.gameObject.SetActive(false);
			btnAccept.gameObject.SetActive(false);
			
			// 다른 사람이 나의 상태를 보고자 할 때는 정보를 제공한다.
			if( iam_emperor || iam_minister ) {
				// Last-connect age is shown only to the emperor or a minister. It is the seconds
				// between now and lastlogin, clamped to 0 when the clock puts lastlogin in the
				// future.
				DateTime serverTime = GameUtils.ToDateTime(lastlogin);
				int posttime = (int)(DateTime.Now - serverTime).TotalSeconds;
				if( posttime < 0 ) {
					posttime = 0;
				}
				
				lbConnectTime.gameObject.SetActive(true);
				lbConnectTime.text = string.Format("{0}전", GameUtils.SecondsToTimeString(posttime));
			} else {
				lbConnectTime.gameObject.SetActive(false);
			}
			
			// The manage button follows rank. The emperor's row never gets one, a minister's row
			// gets one only for the emperor, and a plain member's row gets one for the emperor or
			// a minister.
			if( is_emperor ) {
				lbPlace.text = "[dacb1e]" + "황제" + "[-]";
				btnSet.gameObject.SetActive(false);
			} else if( is_minister ) {
				lbPlace.text = "[81979f]" + "총리" + "[-]";
				
				if( iam_emperor ) {
					btnSet.gameObject.SetActive(true);
				} else {
					btnSet.gameObject.SetActive(false);
				}
			} else {
				lbPlace.text = "[ffffff]" + "제국원" + "[-]";
				if( iam_emperor || iam_minister ) {
					btnSet.gameObject.SetActive(true);
				} else {
					btnSet.gameObject.SetActive(false);
				}
			}
		} else {
			// Applicant layout: the nickname moves up 11 units to make room for the request
			// message, and a blank message is replaced by a default line.
			lbNickname.transform.localPosition = new Vector3(-370f, 11f, 0f);
			lbMessage.gameObject.SetActive(true);
			if( requestmsg != null && requestmsg != string.Empty ) {
				lbMessage.text = requestmsg;
			} else {
				lbMessage.text = "가입을 요청합니다.";
			}
			
			lbConnectTime.gameObject.SetActive(false);
			
			lbPlace.gameObject.SetActive(false);
			
			btnSet.gameObject.SetActive(false);
			
			// Only the emperor or a minister may accept or deny applicants.
			if( iam_emperor || iam_minister ) {
				btnDeny.gameObject.SetActive(true);
				btnAccept.gameObject.SetActive(true);
			} else {
				btnDeny.gameObject.SetActive(false);
				btnAccept.gameObject.SetActive(false);
			}
		}
	}
	
	public void OnClickProfile()
	{
		GameObject tempObject = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel", true);
		if( tempObject != null ) {
			tempObject.SetActive(true);
			tempObject.GetComponent<NicknameClickPanel>().Init(206, spProfileIcon.transform, accountno);
		}
	}
	
	public void OnClickSet()
	{
		GameObject tempObject = UIManager.Instance.GetInstantPanelPopup("UI", "MemberClickPanel", true);
		if( tempObject != null ) {
			tempObject.SetActive(true);
			tempObject.GetComponent<MemberClickPanel>().Init(parentPopup, 206, btnSet.transform, accountno, is_emperor, is_minister, iam_emperor, iam_minister);
		}
	}
	
	public void OnClickJoinDeny()
	{
		WWWForm form = new WWWForm();
		// The empire number is taken from the viewer's own UserInfo rather than from the popup's
		// viewed empire; the reply goes to the parent popup as empire_join_deny.
		form.AddField("empireno", GenericSingleton<UserInfo>.Instance.empireno.ToString());
		form.AddField("accountno", accountno.ToString());
		NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "empire_join_deny", form);
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
	
	public void OnClickJoinAccept()
	{
		WWWForm form = new WWWForm();
		// Same form as the deny request; a full empire comes back as ret -110 and is reported by
		// the parent popup.
		form.AddField("empireno", GenericSingleton<UserInfo>.Instance.empireno.ToString());
		form.AddField("accountno", accountno.ToString());
		NetworkManager.Instance.SendPacketToLoginServer(parentPopup, "empire_join_accept", form);
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
}
