/*
 * Drives the full-screen empire popup with three tabs: empire info, member list and join
 * applicants. Init lays out the tabs, draws an empty view, shows the popup and, after a short
 * delay, asks the login server for the empire's details. ProcessNetworkMessage caches the returned
 * empireinfo and empiremembers JSON and the four mark values, then calls Refresh, which rebuilds
 * whichever tab the cate string selects. The button handlers send requests whose replies come back
 * through ProcessNetworkMessage. Member rows are PopupEmpireManageMemberPanel objects, reused or
 * created on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class PopupEmpireManage : PopupFullscreen {
	
	/// <summary>
	/// The three tab roots are toggled together by Refresh so that exactly one is active for the
	/// current cate.
	/// </summary>
	public GameObject		objTabPage1;				// 제국 정보
	public GameObject		objTabPage2;				// 제국원 목록
	public GameObject		objTabPage3;				// 가입 신청 목록
	
	/// <summary>
	/// The "NEW" badges for new members and new applicants; Refresh hides them on an empty refresh
	/// and shows each one at most once per pending notification.
	/// </summary>
	public UISprite			spEmpireNewMember;
	public UILabel			lbEmpireNewMemberLabel;

	public UISprite			spEmpireNewApply;
	public UILabel			lbEmpireNewApplyLabel;
	
	public EmpireMark		empireMark;
	
	public UILabel			lbEmpireName;
	public InputLabel		inputEmpireIntro;
	public UIButton			btnEditEmpireMark;
	public UILabel			lbBtnEditEmpireIntro;
	public UIButton     	btnEmpireJoin;
	public UILabel			lbBtnEmpireJoin;
	public UILabel			lbEmpireRank;
	public UILabel			lbEmpireScore;
	public UILabel			lbEmpireMemberCount;
	
	public PlayerInfo		playerInfoEmperor;
	public PlayerInfo		playerInfoMinister01;
	public PlayerInfo		playerInfoMinister02;
	
	public UILabel			lbPage2EmpireMember;
	public UILabel			lbPage2EmpireMemberCount;
	public UIScrollView		scrollViewMemberList;
	
	public UIScrollView		scrollViewApplyList;
	
	////////////////////////////////////////////////////////
	
	private long			empireno;

	/// <summary>
	/// Local copy of the mark, filled from the detail response and changed by SetEmpireMark or a
	/// set_empire_mark reply; Refresh draws empireMark from these and not from empireinfo.
	/// </summary>
	private int				mark_shape;
	private int				mark_shape_color;
	private int				mark_pattern;
	private int				mark_pattern_color;
	
	private string			cate = "info";				// info, member, join
	
	/// <summary>
	/// Last server snapshot; both stay null until the first get_empire_info_detail reply, and
	/// Refresh falls back to blank labels while empireinfo is null.
	/// </summary>
	private JSONNode		empireinfo;
	private JSONNode 		empiremembers;
	
	/// <summary>
	/// Set by the first click on the intro edit button and cleared only when SetEmpireIntro
	/// actually sends, so the next click submits instead of reselecting.
	/// </summary>
	private bool			editEmpireIntro;
	
	/*********************************************************
	 Popup 관련 함수들
	**********************************************************/
	public void Init(long _empireno)
	{
		// The tab strip depends on membership. For the player's own empire all three tabs are
		// shown at x = -245, 0 and 245. For any other empire the applicant tab (eventid 3) is
		// hidden, and the other two are shifted to -123 and 122 to stay centred. Tab 1 always
		// starts selected.
		InitPopup();
		
		cate = "info";
		
		empireno = _empireno;
		
		TabButton[] tabButtons = GetComponentsInChildren<TabButton>(true);
		if( empireno == GenericSingleton<UserInfo>.Instance.empireno ) {
			for( int i=0,count=tabButtons.Length;i<count;i++ ) {
				tabButtons[i].gameObject.SetActive(true);
				tabButtons[i].transform.localPosition = new Vector3(-245 + (tabButtons[i].eventid-1)*245, 0f, 0f);
				tabButtons[i].Init();
				if( tabButtons[i].eventid == 1 ) {
					tabButtons[i].SetSelected(true);
				} else {
					tabButtons[i].SetSelected(false);
				}
			}
		} else {
			for( int i=0,count=tabButtons.Length;i<count;i++ ) {
				if( tabButtons[i].eventid != 3 ) {
					tabButtons[i].gameObject.SetActive(true);
					tabButtons[i].transform.localPosition = new Vector3(-123 + (tabButtons[i].eventid-1)*245, 0f, 0f);
					tabButtons[i].Init();
					if( tabButtons[i].eventid == 1 ) {
						tabButtons[i].SetSelected(true);
					} else {
						tabButtons[i].SetSelected(false);
					}
				} else {
					tabButtons[i].gameObject.SetActive(false);
				}
			}
		}
		// The first pass uses showEmpty and resetPosition so that badges stay hidden and lists
		// scroll to the top before any data arrives.
		Refresh(true, true);
		
		if( IsShow() == false ) {
			Show();
		}
		
		StartCoroutine(NetworkInit());
	}

	private IEnumerator NetworkInit()
	{
		// The detail request goes out 0.2 s after Init; network_waiting is then raised and stays
		// up until ProcessNetworkMessage clears it on either outcome.
		yield return new WaitForSeconds(0.2f);
		
		// 로그인 서버에 제국 정보 요청.
		WWWForm form = new WWWForm();
		form.AddField("empireno", empireno.ToString());
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_info_detail", form);
		
		network_waiting = true;
	}
	
	public void Refresh(bool showEmpty, bool resetPosition)
	{
		// Rebuilds the active tab from the cached JSON. The role flags, minister list and badges
		// are recomputed on every call, so it can be called again after any change to cate or to
		// the data.
		if( topResourceBar != null ) {
			topResourceBar.Init();
		}
		
		if( trContext != null )
		{
			List<long> minister_list = new List<long>();
			
			// ministers arrives as a brace-wrapped, comma-separated string. For example, "{12,34}"
			// becomes [12, 34]. Empty or "null" entries are dropped, so "{null,34}" gives [34],
			// and 34 then takes the first minister slot.
			if( empireinfo != null && empireinfo["ministers"] != null && empireinfo["ministers"] != "null" ) {
				string[] ranks = empireinfo["ministers"].Value.TrimStart( new char[] { '{' } ).TrimEnd( new char[] { '}' } ).Split( new char[] { ',' } );
				for( int i=0;i<ranks.Length;i++ ) {
					if( ranks[i] != null && ranks[i] != string.Empty && ranks[i] != "null" ) {
						minister_list.Add(long.Parse(ranks[i]));
					}
				}
			}
			
			// 지금 나에게 권한이 있는지.
			bool iam_emperor = false;
			// The viewer's authority decides the applicant badge, the edit buttons and the actions
			// offered on each member row. Both flags stay false while empireinfo is null.
			bool iam_minister = false;
			if( empireinfo != null ) {
				if( GenericSingleton<UserInfo>.Instance.accountno == empireinfo["emperor"].AsLong ) {
					iam_emperor = true;
				} else {
					for( int i=0;i<minister_list.Count;i++ ) {
						if( minister_list[i] == GenericSingleton<UserInfo>.Instance.accountno ) {
							iam_minister = true;
							break;
						}
					}
				}
			}

			// Reading notify_newbie or notify_applyer resets it to 0, so each badge shows on one
			// refresh only. The applicant badge is shown only to the emperor or a minister.
			if( showEmpty ) {
				spEmpireNewMember.gameObject.SetActive(false);
				spEmpireNewApply.gameObject.SetActive(false);
			} else {
				if( GenericSingleton<UserInfo>.Instance.notify_newbie > 0 ) {
					GenericSingleton<UserInfo>.Instance.notify_newbie = 0;
					
					spEmpireNewMember.gameObject.SetActive(true);
					lbEmpireNewMemberLabel.text = "NEW";
				} else {
					spEmpireNewMember.gameObject.SetActive(false);
				}
				if( iam_emperor || iam_minister ) {
					if( GenericSingleton<UserInfo>.Instance.notify_applyer > 0 ) {
						GenericSingleton<UserInfo>.Instance.notify_applyer = 0;
						               
						spEmpireNewApply.gameObject.SetActive(true);
						lbEmpireNewApplyLabel.text = "NEW";
					} else {
						spEmpireNewApply.gameObject.SetActive(false);
					}
				} else {
					spEmpireNewApply.gameObject.SetActive(false);
				}
			}
			
			lbBtnEditEmpireIntro.text = "마크 변경";
			
			if( cate == "info" ) {
				
				objTabPage1.SetActive(true);
				objTabPage2.SetActive(false);
				objTabPage3.SetActive(false);
				
				if( empireinfo != null ) {
					lbEmpireName.text = empireinfo["empirename"].Value;
					inputEmpireIntro.mInput.value = empireinfo["empireintro"].Value;
					
					// empireMark is drawn from the cached mark fields, so a mark change that has
					// not yet been confirmed still appears here.
					empireMark.Init(mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);
					
					// The join button doubles as a leave button when the viewed empire is the
					// player's own; the edit controls appear only when the viewer is the emperor
					// or a minister there.
					if( GenericSingleton<UserInfo>.Instance.empireno > 0 && empireno == GenericSingleton<UserInfo>.Instance.empireno )
					{
						if( iam_emperor || iam_minister ) {
							lbBtnEditEmpireIntro.gameObject.SetActive(true);
							btnEditEmpireMark.gameObject.SetActive(true);
						} else {
							lbBtnEditEmpireIntro.gameObject.SetActive(false);
							btnEditEmpireMark.gameObject.SetActive(false);
						}
						
						btnEmpireJoin.gameObject.SetActive(true);
						lbBtnEmpireJoin.text = "탈퇴하기";
					} else {
						lbBtnEditEmpireIntro.gameObject.SetActive(false);
						btnEditEmpireMark.gameObject.SetActive(false);
						
						btnEmpireJoin.gameObject.SetActive(true);
						lbBtnEmpireJoin.text = "가입하기";
					}
					lbEmpireRank.text = empireinfo["rank"].AsInt.ToString();
					lbEmpireScore.text = string.Format ("{0:#,##0}", empireinfo["score"].AsInt);
					// The member count is shown against a fixed capacity of 20.
					lbEmpireMemberCount.text = ( empireinfo["membercount"].AsInt + " / 20" );
					
					// The three portrait slots are hidden first and then re-enabled only for
					// members found in empiremembers. The emperor goes to the first slot, and each
					// minister goes to the slot matching their position in minister_list (index 0
					// or 1); a third or later minister gets no slot.
					playerInfoEmperor.gameObject.SetActive(false);
					
					playerInfoMinister01.gameObject.SetActive(false);
					playerInfoMinister02.gameObject.SetActive(false);
					
					if( empiremembers != null )
					{
						JSONArray members = empiremembers.AsArray;
						for( int i=0;i<members.Count;i++ ) {
							JSONNode member = members[i];
							if( member["accountno"].AsLong == empireinfo["emperor"].AsLong ) {
								playerInfoEmperor.gameObject.SetActive(true);
								playerInfoEmperor.Init(member["accountno"].AsLong
														, member["nickname"].Value
														, member["userlevel"].AsInt
														, member["ranking_point"].AsInt
														, member["rank"].AsInt
														, 206);
							} else {
								for( int j=0;j<minister_list.Count;j++ ) {
									if( member["accountno"].AsLong == minister_list[j] ) {
										
										if( j == 0 ) {
											playerInfoMinister01.gameObject.SetActive(true);
											playerInfoMinister01.Init(member["accountno"].AsLong
																	, member["nickname"].Value
																	, member["userlevel"].AsInt
																	, member["ranking_point"].AsInt
																	, member["rank"].AsInt
																	, 206);
										} else if ( j == 1 ) {
											playerInfoMinister02.gameObject.SetActive(true);
											playerInfoMinister02.Init(member["accountno"].AsLong
																	, member["nickname"].Value
																	, member["userlevel"].AsInt
																	, member["ranking_point"].AsInt
																	, member["rank"].AsInt
																	, 206);
										}
									}
								}
							}
						}
					}
				} else {
					lbEmpireName.text = string.Empty;
					inputEmpireIntro.mInput.value = string.Empty;
					
					lbBtnEditEmpireIntro.gameObject.SetActive(false);
					btnEditEmpireMark.gameObject.SetActive(false);
					
					btnEmpireJoin.gameObject.SetActive(false);
					
					lbEmpireRank.text = string.Empty;
					lbEmpireScore.text = string.Empty;
					lbEmpireMemberCount.text = string.Empty;
					
					playerInfoEmperor.gameObject.SetActive(false);
					
					playerInfoMinister01.gameObject.SetActive(false);
					playerInfoMinister02.gameObject.SetActive(false);
				}
			}
			else if( cate == "member" || cate == "join" )
			{
				// The member and applicant tabs share this path. They differ only in the scroll
				// view used and the is_member filter: 1 for members, 0 for applicants.
				UIScrollView scrollView = null;
				if( cate == "member" ) {
					objTabPage1.SetActive(false);
					objTabPage2.SetActive(true);
					objTabPage3.SetActive(false);

					lbPage2EmpireMember.text = "제국원 ( ";
					lbPage2EmpireMemberCount.text = ( empireinfo != null ? empireinfo["membercount"].AsInt + " / 20 " : string.Empty );
					
					scrollView = scrollViewMemberList;
				} else {
					objTabPage1.SetActive(false);
					objTabPage2.SetActive(false);
					objTabPage3.SetActive(true);
					
					scrollView = scrollViewApplyList;
				}
				
				// All existing rows are hidden first, so rows left over from a longer previous
				// list disappear when the new list is shorter.
				PopupEmpireManageMemberPanel[] panels = scrollView.GetComponentsInChildren<PopupEmpireManageMemberPanel>(true);
				for( int i=0,count=panels.Length;i<count;i++ ) {
					panels[i].gameObject.SetActive(false);
				}
				
				int idx = 0;
				if( empiremembers != null )
				{
					JSONArray members = empiremembers.AsArray;
					for( int i=0;i<members.Count;i++ ) {
						JSONNode member = members[i];
						
						if( ( cate == "member" && member["is_member"].AsInt == 1 )
						   || ( cate == "join" && member["is_member"].AsInt == 0 ) ) {
							
							// idx counts only the rows that pass the filter and fixes each row's
							// vertical position. For example, with 3 pooled panels and 5 matching
							// entries, panels 0 to 2 are reused and 2 new ones are created under
							// the scroll view.
							idx++;
							
							bool is_emperor = false;
							bool is_minister = false;
							// Role badges are worked out only on the member tab; applicants are
							// always passed with both role flags false.
							if( cate == "member" ) {
								if( member["accountno"].AsLong == empireinfo["emperor"].AsLong ) {
									is_emperor = true;
								} else {
									for( int j=0;j<minister_list.Count;j++ ) {
										if( minister_list[j] == member["accountno"].AsLong ) {
											is_minister = true;
											break;
										}
									}
								}
							}
							
							if( idx-1 < panels.Length ) {
								panels[idx-1].gameObject.SetActive(true);
								panels[idx-1].Init(this, member, idx, is_emperor, is_minister, iam_emperor, iam_minister);
							} else {
								GameObject memberPanelObject = ResourceManager.Instance.CreateObject("UI", "PopupEmpireManageMemberPanel", scrollView.gameObject, false);
								memberPanelObject.GetComponent<PopupEmpireManageMemberPanel>().Init(this, member, idx, is_emperor, is_minister, iam_emperor, iam_minister);
							}
						}
					}
				}
				
				// resetPosition is true on a tab switch, so the list scrolls to the top.
				// Data-driven refreshes keep the current scroll position and only force a layout
				// update.
				if( resetPosition ) {
					scrollView.ResetPosition();
				} else {
					scrollView.UpdatePositionForce();
				}
			}
		}
	}
	
	public void SelectTabButton(int _tabId)
	{
		// Tab ids 1, 2 and 3 map to info, member and join; any other id leaves cate unchanged but
		// still triggers a refresh.
		if( _tabId == 1 ) {
			cate = "info";
		} else if ( _tabId == 2 ) {
			cate = "member";
		} else if ( _tabId == 3 ) {
			cate = "join";
		}
		Refresh(false, true);
	}
	
	public override void ProcessNetworkMessage(string order, JSONNode data)
	{
		// 데이터 처리.
		switch( order )
		{
		case "get_empire_info_detail":
			// Every non-positive ret clears network_waiting but keeps the previous data and does
			// not refresh.
			if( data["ret"].AsInt > 0 ) {
				network_waiting = false;
				
				empireinfo = data["empireinfo"];
				empiremembers = data["empiremembers"];
				
				mark_shape 			= empireinfo["mark_shape"].AsInt;
				mark_shape_color 	= empireinfo["mark_shape_color"].AsInt;
				mark_pattern 		= empireinfo["mark_pattern"].AsInt;
				mark_pattern_color 	= empireinfo["mark_pattern_color"].AsInt;
				
				Refresh(false, false);
				
			} else {
				network_waiting = false;
			}
			break;
		case "set_empire_intro":
		    {
				// On success the intro text is replaced with the server's copy. ret -2 gets its
				// own message, 0 is silent, and any other failure goes to the scene's generic
				// error display.
				if( data["ret"].AsInt > 0 ) {
					inputEmpireIntro.mInput.value = data["empireintro"].Value;
					UIManager.Instance.ShowInstantMessage("제국 소개글을 변경하였습니다.");
					
				} else {
					switch( data["ret"].AsInt ) 
					{
					case -2:
						UIManager.Instance.ShowInstantMessage("소개글에는 금지어를 사용할 수 없습니다.");
						break;
					case 0:
						break;
					default:
						UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
						break;
					}
				}
			}
			break;
		case "set_empire_mark":
			{
				// A confirmed mark is also pushed into an open empire chat popup so it redraws
				// with the new mark; a failed reply changes nothing and shows nothing.
				if( data["ret"].AsInt > 0 ) {
					
					mark_shape 			= data["mark_shape"].AsInt;
					mark_shape_color	= data["mark_shape_color"].AsInt;
					mark_pattern 		= data["mark_pattern"].AsInt;
					mark_pattern_color 	= data["mark_pattern_color"].AsInt;
					
					// 마크 변경시 전체 채팅에 변경된 마크로 반영.
					GameObject empireChatObject = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireChat", false);
					if( empireChatObject != null && empireChatObject.activeInHierarchy ) {
						PopupEmpireChat popup = empireChatObject.GetComponent<PopupEmpireChat>();
						popup.mark_shape = mark_shape;
						popup.mark_shape_color	= mark_shape_color;
						popup.mark_pattern = mark_pattern;
						popup.mark_pattern_color = mark_pattern_color;
						
						popup.Refresh(false);
					}
					
					Refresh (false, false);
					UIManager.Instance.ShowInstantMessage("제국 마크를 변경하였습니다.");
				}
			}
			break;
		case "empire_withdraw":
			{
				if( data["ret"].AsInt > 0 ) {
					
					// After leaving, the player's empire number is cleared, any open empire chat
					// is emptied and closed, and this popup closes too.
					GenericSingleton<UserInfo>.Instance.empireno = 0;
					
					GameObject empireChatObject = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireChat", false);
					if( empireChatObject != null && empireChatObject.activeInHierarchy ) {
						empireChatObject.GetComponent<PopupEmpireChat>().ResetMessages();
						empireChatObject.GetComponent<PopupEmpireChat>().OnClose();
					}
					
					OnClose();
				}
			}
			break;
		case "empire_join_request":
		case "empire_join_deny":
		case "empire_join_accept":
		case "empire_emperor_yield":
		case "empire_minister_appoint":
		case "empire_minister_fire":
		case "empire_member_fire":
			{
				if( data["ret"].AsInt > 0 ) {
					// A join request only shows a confirmation, because the viewer is not a member
					// and the data is unchanged. Every other action replaces empireinfo and
					// empiremembers from the reply and refreshes. The cached mark fields are not
					// re-read here.
					if( order == "empire_join_request" ) {
						UIManager.Instance.ShowInstantMessage("가입을 요청하였습니다. 제국장이 수락할 때까지 기다려 주세요.");
					} else {
						if( order == "empire_join_deny" ) {
							UIManager.Instance.ShowInstantMessage("가입을 거부하였습니다.");
						} else if( order == "empire_join_accept" ) {
							UIManager.Instance.ShowInstantMessage("가입을 수락하였습니다.");
						} else if( order == "empire_emperor_yield" ) {
							UIManager.Instance.ShowInstantMessage("황제직을 양도하였습니다.");
						} else if( order == "empire_minister_appoint" ) {
							UIManager.Instance.ShowInstantMessage("총리를 임명하였습니다.");
						} else if( order == "empire_minister_fire" ) {
							UIManager.Instance.ShowInstantMessage("총리를 해임하였습니다.");
						} else if( order == "empire_member_fire" ) {
							UIManager.Instance.ShowInstantMessage("제국원을 추방하였습니다.");
						}
						
						empireinfo = data["empireinfo"];
						empiremembers = data["empiremembers"];
						
						Refresh(false, false);
					}
				} else {
					// The negative codes from -101 to -112 each get a specific message; every
					// other failure, 0 included, goes to ShowError.
					switch( data["ret"].AsInt ) {
					case -101:
						UIManager.Instance.ShowInstantMessage("이미 가입을 요청한 제국입니다.");
						break;
					case -102:
						UIManager.Instance.ShowInstantMessage("가입을 요청할 수 없습니다.\n해당 제국에 가입을 요청한 통치자의 수가 너무 많습니다.");
						break;
					case -110:
						UIManager.Instance.ShowInstantMessage("가입을 수락할 수 없습니다.\n제국원이 정원을 초과합니다.");
						break;
					case -111:
						UIManager.Instance.ShowInstantMessage("총리를 임명할 수 없습니다.\n총리는 최대 2명까지만 임명할 수 있습니다.");
						break;
					case -112:
						UIManager.Instance.ShowInstantMessage("해당 제국원을 추방할 권한이 없습니다.");
						break;
					default:
						UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
						break;
					}
				}
			}
			break;
		default:
			base.ProcessNetworkMessage(order, data);
			break;
		}
	}
	
	public void OnClickEditEmpireMark()
	{
		// The mark setup modal is given this popup's GameObject and the current mark values.
		GameObject setupModalObject = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireMarkSetupModal", true);
		if( setupModalObject != null ) {
			setupModalObject.SetActive(true);
			setupModalObject.GetComponent<PopupEmpireMarkSetupModal>().Init (gameObject, mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);
		}
	}
	
	public void OnClickEditEmpireIntro()
	{
		// The edit button toggles: the first press focuses the intro input, and the second submits
		// it and drops focus.
		if( editEmpireIntro == false )
		{
			inputEmpireIntro.mInput.isSelected = true;
			editEmpireIntro = true;
		}
		else
		{
			SetEmpireIntro();
			
			inputEmpireIntro.mInput.isSelected = false;
		}
	}
	
	public void SetEmpireIntro()
	{
		// Nothing is sent, and the edit flag stays set, while the player has no empire.
		if( GenericSingleton<UserInfo>.Instance.empireno > 0 )
		{
			WWWForm form = new WWWForm();
			form.AddField("empireintro", inputEmpireIntro.mInput.value);
			NetworkManager.Instance.SendPacketToLoginServer(this, "set_empire_intro", form);
			
			editEmpireIntro = false;
		}
	}

	public void SetEmpireMark()
	{
		// Copies the modal's chosen mark into the local fields before sending, so the fields keep
		// the chosen values even when no request is sent.
		GameObject tempObject = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireMarkSetupModal", false);
		if( tempObject != null ) {
			PopupEmpireMarkSetupModal MarkAddPopup = tempObject.GetComponent<PopupEmpireMarkSetupModal>();
			
			// 마크 정보를 가지고 왔기 때문에 모델별로 적용해 주자.
			mark_shape 			= MarkAddPopup.mark_shape;
			mark_shape_color 	= MarkAddPopup.mark_shape_color;
			mark_pattern 		= MarkAddPopup.mark_pattern;
			mark_pattern_color 	= MarkAddPopup.mark_pattern_color;
			
			if( GenericSingleton<UserInfo>.Instance.empireno > 0 ) {
				
				WWWForm form = new WWWForm();
				form.AddField("mark_shape", mark_shape);
				form.AddField("mark_shape_color", mark_shape_color);
				form.AddField("mark_pattern", mark_pattern);
				form.AddField("mark_pattern_color", mark_pattern_color);
				NetworkManager.Instance.SendPacketToLoginServer(this, "set_empire_mark", form);
			}
		}
	}
	
	public void OnClickEmpireJoin()
	{
		// There are three cases. In the viewed empire, the player is asked to confirm leaving,
		// which calls OnClickEmpireWithdrawOk. With no empire, the player is asked for a request
		// message, which goes to OnClickRequestBtnOk. In a different empire, a notice refuses the
		// request.
		if( GenericSingleton<UserInfo>.Instance.empireno > 0 && empireno == GenericSingleton<UserInfo>.Instance.empireno )
		{
			GameObject tempObject = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
			if( tempObject != null ) {
				tempObject.SetActive(true);
				tempObject.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickEmpireWithdrawOk", null, "제국을 탈퇴하시겠습니까?");
			}
		} else if( GenericSingleton<UserInfo>.Instance.empireno == 0 ) {
			GameObject tempObject = UIManager.Instance.GetInstantPanelPopup("UI", "CustomInputPopup", true);
			if( tempObject != null ) {
				tempObject.SetActive(true);
				tempObject.GetComponent<CustomInputPopup>().Init("제국 가입 신청", "가입 요청 메세지를 입력하세요.", gameObject, "OnClickRequestBtnOk");
			}
			SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
		} else {
			GameObject tempObject = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
			if( tempObject != null ) {
				tempObject.SetActive(true);
				tempObject.GetComponent<ConfirmPopup>().Init(null, null, "가입 신청을 할 수 없습니다.\n다른 제국에 가입중입니다.");
			}
		}
	}

	public void OnClickRequestBtnOk(string _msg)
	{
		// Sends the viewed empire's number with the player's text; the reply is handled under
		// empire_join_request.
		WWWForm form = new WWWForm();
		form.AddField("empireno", empireno.ToString());
		form.AddField("message", _msg);
		NetworkManager.Instance.SendPacketToLoginServer(this, "empire_join_request", form);
	}

	public void OnClickEmpireWithdrawOk()
	{
		WWWForm form3 = new WWWForm();
		form3.AddField("empireno", empireno.ToString());
		NetworkManager.Instance.SendPacketToLoginServer(this, "empire_withdraw", form3);
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}
}
