/*
 * Runs a full-screen message box with four tabs: defense reports, attack reports, messages and
 * mission reports. Init and InitForShareReport set panel depths and share mode, draw any cached
 * data, show the popup, and start NetworkInit. After a short delay, NetworkInit requests
 * get_messages using the highest report numbers seen so far. ProcessNetworkMessage stores the
 * three JSON arrays from the reply and calls Refresh. Refresh builds item panels, picks the tab
 * whose newest item has the latest regdate, updates the unread badges, and zeroes the unread count
 * of the tab it shows. Report panels are appended and their arrays are consumed, while message
 * panels are reused and rebuilt on every Refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using SimpleJSON;
using System;

public class MessagePopup : PopupFullscreen
{
	public UIPanel panel;
	public UILabel lbTitle;
	public UILabel lbWarning;
	public GameObject objTabPage1;
	public GameObject objTabPage2;
	public GameObject objTabPage3;
	public GameObject objTabPage4;
	public UIScrollView svDefenseReportScrollView;
	public UIScrollView svAttackReportScrollView;
	public UIScrollView svMessageScrollView;
	public UIScrollView svMissionScrollView;
	public UILabel lbSubTitle;
	public UILabel lbSubTitleDesc;

	public GameObject objNewTab1;
	public GameObject objNewTab2;
	public GameObject objNewTab3;
	public GameObject objNewTab4;
	public UILabel lbNewTab1;
	public UILabel lbNewTab2;
	public UILabel lbNewTab3;
	public UILabel lbNewTab4;

	/// <summary>
	/// Holds the current tab: "defense", "attack", "message" or "mission". SelectTabButton sets it,
	/// and Refresh may overwrite it with the category of the newest incoming item.
	/// </summary>
	string cate = "defense";
	/// <summary>
	/// Despite their names, these two fields end up holding the highest warsimno and reportno seen.
	/// NetworkInit sends them as minwarsimno and minreportno.
	/// </summary>
	public long min_warsimno = 0;
	public long min_reportno = 0;
	/// <summary>
	/// These counts are running totals across refreshes. They are used as each new panel's index
	/// and for the empty-tab warnings. Only message_count is reset in Refresh.
	/// </summary>
	public int defense_report_count = 0;
	public int attack_report_count = 0;
	public int message_count = 0;
	public int mission_report_count = 0;
	/// <summary>
	/// Server arrays are cached here until Refresh consumes them. The two report arrays are cleared
	/// after use, but messagedata is kept.
	/// </summary>
	JSONNode reportdata = null;
	JSONNode missionreportdata = null;
	JSONNode messagedata = null;

	bool report_share_mode = false;

	/// <summary>
	/// Base depths are 200 for the popup and 202 for the scroll views. Refresh runs before the
	/// request so that any cached state is drawn at once.
	/// </summary>
	public void Init()
	{
		panel.depth = 200;
		svDefenseReportScrollView.GetComponent<UIPanel>().depth = 202;
		svAttackReportScrollView.GetComponent<UIPanel>().depth = 202;
		svMessageScrollView.GetComponent<UIPanel>().depth = 202;
		svMissionScrollView.GetComponent<UIPanel>().depth = 202;
		report_share_mode = false;

		InitPopup();
		lbTitle.text = "메세지";
		Refresh(true, true);
		if (!IsShow())
		{
			Show();
		}
		
		StartCoroutine(NetworkInit());
	}
	
	/// <summary>
	/// Works the same as Init, but uses higher depths, 205 and 206, so that it draws over panels at
	/// depth 200. It also turns on share mode, which is forwarded to every report panel.
	/// </summary>
	public void InitForShareReport()
	{
		panel.depth = 205;
		svDefenseReportScrollView.GetComponent<UIPanel>().depth = 206;
		svAttackReportScrollView.GetComponent<UIPanel>().depth = 206;
		svMessageScrollView.GetComponent<UIPanel>().depth = 206;
		svMissionScrollView.GetComponent<UIPanel>().depth = 206;
		report_share_mode = true;
		
		InitPopup();
		lbTitle.text = "메세지";
		Refresh(true, true);
		if (!IsShow())
		{
			Show();
		}
		
		StartCoroutine(NetworkInit());
	}
	
	IEnumerator NetworkInit()
	{
		//레포트 창에서 호출하는 때가 있어서 딜레이
		yield return new WaitForSeconds(0.2f);
		
		WWWForm form = new WWWForm();
		form.AddField("minwarsimno", min_warsimno.ToString());
		form.AddField("minreportno", min_reportno.ToString());
		NetworkManager.Instance.SendPacketToGameServer(this, "get_messages", form);
		// Set right after sending the request and cleared in ProcessNetworkMessage on both success
		// and failure.
		network_waiting = true;

		yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("adjutantskillcard", false));
	}

	public void Refresh(bool showEmpty, bool resetPosition)
	{
		// Starts at 0, so the first incoming item with a positive regdate chooses the tab. If no
		// new data arrives, cate keeps its previous value.
		int last_regdate = 0;
		if (reportdata != null)
		{
			// regdate desc로 옴
			JSONArray itemArray = reportdata.AsArray;
			// Iterates from the end so that the oldest report is created first. For attack reports
			// sent with regdates 300, 200 and 100, the panels are created in the order 100, 200,
			// 300 with indexes 1, 2 and 3.
			for (int i = itemArray.Count - 1; i >= 0; i--)
			{
				JSONNode info = itemArray[i];

				long warsimno = info["warsimno"].AsLong;
				// Keeps the maximum. Starting from 0 with warsimnos 5, 9 and 7, the field ends at
				// 9.
				if (min_warsimno == 0 || warsimno > min_warsimno)
				{
					min_warsimno = warsimno;
				}

				// 공격보고 방어보고 같이 오고 정렬은 regdate순서대로
				int attackSide = info["i_am_attacker"].AsInt;
				// Only a value of 1 counts as an attack report. Any other value, including a
				// missing field, goes to the defense list.
				if(attackSide == 1){ // attacker
					attack_report_count += 1;
					GameObject newattackreport = ResourceManager.Instance.CreateObject("UI", "MessagePopupReportPanel", svAttackReportScrollView.gameObject);
					newattackreport.GetComponent<MessagePopupReportPanel>().Init(info, attack_report_count, attackSide, report_share_mode);
					// The comparison is strict, so on equal regdates the item processed first
					// keeps the tab. Reports are checked before missions, and missions before
					// messages.
					if(info["regdate"].AsInt > last_regdate){
						last_regdate = info["regdate"].AsInt;
						cate = "attack";
					}
				} else {
					defense_report_count += 1;
					GameObject newdefensereport = ResourceManager.Instance.CreateObject("UI", "MessagePopupReportPanel", svDefenseReportScrollView.gameObject);
					newdefensereport.GetComponent<MessagePopupReportPanel>().Init(info, defense_report_count, attackSide, report_share_mode);
					if(info["regdate"].AsInt > last_regdate){
						last_regdate = info["regdate"].AsInt;
						cate = "defense";
					}
				}
			}
			// Cleared so that a later Refresh, such as one from a tab switch, does not append the
			// same reports again.
			reportdata = null;
		}
		
		if (missionreportdata != null)
		{
			JSONArray itemArray = missionreportdata.AsArray;
			for (int i = itemArray.Count - 1; i >= 0; i--)
			{
				JSONNode info = itemArray[i];
				
				long reportno = info["reportno"].AsLong;
				if (min_reportno == 0 || reportno > min_reportno)
				{
					min_reportno = reportno;
				}
				mission_report_count += 1;
				GameObject newreport = ResourceManager.Instance.CreateObject ("UI", "MessagePopupMissionReportPanel", svMissionScrollView.gameObject);
				newreport.GetComponent<MessagePopupMissionReportPanel>().Init (info, mission_report_count);
				if(info["regdate"].AsInt > last_regdate){
					last_regdate = info["regdate"].AsInt;
					cate = "mission";
				}
			}
			missionreportdata = null;
		}
		
		message_count = 0;
		if (messagedata != null)
		{
			// The true argument includes inactive panels, so panels hidden by an earlier Refresh
			// are found and reused before any new one is created.
			MessagePopupMessagePanel[] messagepanels = svMessageScrollView.GetComponentsInChildren<MessagePopupMessagePanel>(true);
			for (int i = 0, n = messagepanels.Length; i < n; i++)
			{
				messagepanels[i].gameObject.SetActive(false);
			}

			JSONArray itemArray = messagedata.AsArray;
			// With 5 messages and 3 existing panels, panels 0 to 2 are reactivated and
			// reinitialised, and 2 new panels are created.
			for (int i = 0; i < itemArray.Count; i++)
			{
				JSONNode info = itemArray[i];
				
				message_count += 1;
				if (i < messagepanels.Length)
				{
					messagepanels[i].gameObject.SetActive(true);
					messagepanels[i].Init(info, message_count);
				}
				else
				{
					GameObject newreport = ResourceManager.Instance.CreateObject("UI", "MessagePopupMessagePanel", svMessageScrollView.gameObject);
					newreport.GetComponent<MessagePopupMessagePanel>().Init(info, message_count);
					if(info["regdate"].AsInt > last_regdate){
						last_regdate = info["regdate"].AsInt;
						cate = "message";
					}
				}
			}
		}
		
		// Tab eventids 1 to 4 map to defense, attack, message and mission, the same mapping
		// SelectTabButton uses. Every button is re-initialised, and only the one for cate is
		// selected.
		TabButton[] tabbuttons = GetComponentsInChildren<TabButton>(true);
		for (int i = 0, n = tabbuttons.Length; i < n; i++)
		{
			tabbuttons[i].Init();
			if(cate == "defense" && tabbuttons[i].eventid == 1)
			{
				tabbuttons[i].SetSelected(true);
			} else if(cate == "attack" && tabbuttons[i].eventid == 2) {
				tabbuttons[i].SetSelected(true);
			} else if(cate == "message" && tabbuttons[i].eventid == 3) {
				tabbuttons[i].SetSelected(true);
			} else if(cate == "mission" && tabbuttons[i].eventid == 4) {
				tabbuttons[i].SetSelected(true);
			} else {
				tabbuttons[i].SetSelected(false);
			}
		}

		// 하... unread_defense_report_count가 여러 눈에 띄는곳에 표시되는데 로그인 팝업, 정보팝업 등에서는 제대로 관리가 안됨
		// 해결할 시간이 없어서 일단 급하게 여기서는 아예 서버에서 다시 읽은 것을 기준으로 배너 제거.
		if(GenericSingleton<UserInfo>.Instance.unread_defense_report_count > 0)
		{
			objNewTab1.gameObject.SetActive(true);
			lbNewTab1.text = GenericSingleton<UserInfo>.Instance.unread_defense_report_count.ToString();
		} else {
			objNewTab1.gameObject.SetActive(false);
		}
		if(GenericSingleton<UserInfo>.Instance.unread_attack_report_count > 0)
		{
			objNewTab2.gameObject.SetActive(true);
			lbNewTab2.text = GenericSingleton<UserInfo>.Instance.unread_attack_report_count.ToString();
		} else {
			objNewTab2.gameObject.SetActive(false);
		}
		if(GenericSingleton<UserInfo>.Instance.unread_message_count > 0)
		{
			objNewTab3.gameObject.SetActive(true);
			lbNewTab3.text = GenericSingleton<UserInfo>.Instance.unread_message_count.ToString();
		} else {
			objNewTab3.gameObject.SetActive(false);
		}
		if(GenericSingleton<UserInfo>.Instance.unread_mission_report_count > 0)
		{
			objNewTab4.gameObject.SetActive(true);
			lbNewTab4.text = GenericSingleton<UserInfo>.Instance.unread_mission_report_count.ToString();
		} else {
			objNewTab4.gameObject.SetActive(false);
		}

		// For the shown tab, its page is activated and its badge hidden. The warning label appears
		// when its running count is 0. Its unread counter in UserInfo is zeroed and
		// RefreshNewCount is called so that other indicators follow.
		if(cate == "defense")
		{
			objTabPage1.SetActive(true);
			objTabPage2.SetActive(false);
			objTabPage3.SetActive(false);
			objTabPage4.SetActive(false);
			objNewTab1.gameObject.SetActive(false);

			if(defense_report_count == 0)
			{
				lbWarning.gameObject.SetActive(true);
				lbWarning.text = "방어기록이 없습니다.";
			} else {
				lbWarning.gameObject.SetActive(false);
			}
			GenericSingleton<UserInfo>.Instance.unread_defense_report_count = 0;
			UIManager.Instance.uiRoot.GetComponent<DefenseScript>().RefreshNewCount();
		}else if(cate == "attack")
		{
			objTabPage1.SetActive(false);
			objTabPage2.SetActive(true);
			objTabPage3.SetActive(false);
			objTabPage4.SetActive(false);
			objNewTab2.gameObject.SetActive(false);

			if(attack_report_count == 0)
			{
				lbWarning.gameObject.SetActive(true);
				lbWarning.text = "공격기록이 없습니다.";
			} else {
				lbWarning.gameObject.SetActive(false);
			}
			GenericSingleton<UserInfo>.Instance.unread_attack_report_count = 0;
			UIManager.Instance.uiRoot.GetComponent<DefenseScript>().RefreshNewCount();
		}else if(cate == "message")
		{
			objTabPage1.SetActive(false);
			objTabPage2.SetActive(false);
			objTabPage3.SetActive(true);
			objTabPage4.SetActive(false);
			objNewTab3.gameObject.SetActive(false);

			lbSubTitle.text = "메세지";
			// Only the message tab writes the subtitle labels. The other tabs leave them as they
			// were.
			lbSubTitleDesc.text = "- 메세지는 7일간 보관됩니다.";
			if(message_count == 0)
			{
				lbWarning.gameObject.SetActive(true);
				lbWarning.text = "메세지가 없습니다.";
			} else {
				lbWarning.gameObject.SetActive(false);
			}
			GenericSingleton<UserInfo>.Instance.unread_message_count = 0;
			UIManager.Instance.uiRoot.GetComponent<DefenseScript>().RefreshNewCount();
		}else if(cate == "mission")
		{
			objTabPage1.SetActive(false);
			objTabPage2.SetActive(false);
			objTabPage3.SetActive(false);
			objTabPage4.SetActive(true);
			objNewTab4.gameObject.SetActive(false);
			
			if(mission_report_count == 0)
			{
				lbWarning.gameObject.SetActive(true);
				lbWarning.text = "임무 보고가 없습니다.";
			} else {
				lbWarning.gameObject.SetActive(false);
			}
			GenericSingleton<UserInfo>.Instance.unread_mission_report_count = 0;
			UIManager.Instance.uiRoot.GetComponent<DefenseScript>().RefreshNewCount();
		}
		
		if (resetPosition)
		{
			svAttackReportScrollView.gameObject.SetActive(false);
			svDefenseReportScrollView.gameObject.SetActive(false);
			svMessageScrollView.gameObject.SetActive(false);
			svMissionScrollView.gameObject.SetActive(false);
			// 리스트 그리기 즉시 해야하는거같음
			svAttackReportScrollView.gameObject.SetActive(true);
			svDefenseReportScrollView.gameObject.SetActive(true);
			svMessageScrollView.gameObject.SetActive(true);
			svMissionScrollView.gameObject.SetActive(true);
			svAttackReportScrollView.ResetPosition();
			svDefenseReportScrollView.ResetPosition();
			svMessageScrollView.ResetPosition();
			svMissionScrollView.ResetPosition();
		}
		else
		{
			svAttackReportScrollView.UpdatePositionForce();
			svDefenseReportScrollView.UpdatePositionForce();
			svMessageScrollView.UpdatePositionForce();
			svMissionScrollView.UpdatePositionForce();
		}
	}
	
	public override void ProcessNetworkMessage(string order, JSONNode data)
	{
		switch (order)
		{
		// Both replies share one handler. A ret above 0 means success.
		case "get_messages":
		case "get_message_reward":
			if (data["ret"].AsInt > 0)
			{
				network_waiting = false;

				GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

				if(order == "get_messages")
				{
					GenericSingleton<UserInfo>.Instance.UpdateAdjutantInfo(data["adjutantdata"]);
				}else if(order == "get_message_reward"){ // 일단 레벨먼저 갱신 필요 (스킬카드 얻기 전 팝업에 필요)
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo (data["userdata"]);
				}

				// Storing all three arrays before Refresh matters, because Refresh reads these
				// fields and clears the report arrays once it has built their panels.
				reportdata = data["reportdata"];
				missionreportdata = data["missionreportdata"];
				messagedata = data["messagedata"];
				
				if(order == "get_message_reward")
				{
					// A reward claim refreshes without resetting scroll position. The get_messages
					// path below resets it.
					Refresh(false, false);

					string addskillcards = data["skillcards"].Value;
					string addskillcardclass = data["skillcardclass"].Value;
					string addskillcardrole = data["skillcardrole"].Value;
					
					// Maps the server's numeric class code to a grade letter: 15 to FS, 14 to FA,
					// 13 to FB, 5 to S and 4 to A. Every other value, including an empty one,
					// becomes B.
					if(addskillcardclass == "15"){
						addskillcardclass = "FS";
					}else if(addskillcardclass == "14"){
						addskillcardclass = "FA";
					}else if(addskillcardclass == "13"){
						addskillcardclass = "FB";
					}else if(addskillcardclass == "5"){
						addskillcardclass = "S";
					}else if(addskillcardclass == "4"){
						addskillcardclass = "A";
					}else{
						addskillcardclass = "B";
					}
					
					// A role of a single space is replaced with "R".
					if(addskillcardrole == " "){
						addskillcardrole = "R";
					}
					
					// A missing value or the text "null" means no cards were granted, and only a
					// short reward message is shown.
					if(addskillcards != null && addskillcards != "null"){
						GenericSingleton<UserInfo>.Instance.UpdateAdjutantSkillcardInfo(data["adjutantskillcarddata"]);

						List<int> skillcardList = new List<int>();
						// Strips surrounding braces and splits on commas, so "{3,7}" becomes the
						// cards 3 and 7. Each part goes through Int32.Parse, which throws on text
						// that is not numeric.
						string[] temp = addskillcards.TrimStart(new char[] {'{'}).TrimEnd(new char[] {'}'}).Split(',');
						for(int i = 0, n = temp.Length; i < n; i++)
						{
							skillcardList.Add(Int32.Parse(temp[i]));
						}
						GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantAcquireSkillcardPopup");
						if(go != null) {
							go.SetActive(true);
							go.GetComponent<AdjutantAcquireSkillcardPopup>().Init(skillcardList, "buy", addskillcardclass, addskillcardrole);
						}

						//new 카운트 표시
						PlayerPrefs.SetInt("NewSkillCard", temp.Length);
						PlayerPrefs.Save();
					}else{
						UIManager.Instance.ShowInstantMessage("보상을 지급받았습니다.", 2);
					}
				} else {
					Refresh(false, true);
				}
				// Runs after every successful reply so that scene-level counters reflect the new
				// data.
				UIManager.Instance.sceneBase.Refresh(false);
				UIManager.Instance.uiRoot.GetComponent<DefenseScript>().RefreshNewCount();
			}
			else
			{
				network_waiting = false;
				int ret = data["ret"].AsInt;
				// Among failures, only -3 shows a message to the player. Other failure codes just
				// end the wait.
				if (ret == -3)
				{
					UIManager.Instance.ShowInstantMessage("보상을 지급 받을 수 없습니다.\n스킬카드 보관함이 가득찼습니다.", 2);
				}
			}
			break;

		default:
			// Orders not handled here go to the PopupFullscreen base class.
			base.ProcessNetworkMessage(order, data);
			break;
		}
	}
	
	public void SelectTabButton(int _tabId)
	{
		// An id outside 1 to 4 leaves cate unchanged, but the popup still refreshes.
		if(_tabId == 1)
		{
			cate = "defense";
		} else if(_tabId == 2) {
			cate = "attack";
		} else if(_tabId == 3) {
			cate = "message";
		} else if(_tabId == 4) {
			cate = "mission";
		}
		Refresh(false, true);
	}
	
	public override void UpdateCallback()
	{
		// Only the defense and attack scroll views are checked. If either one is still moving, an
		// open NicknameClickPanel is hidden.
		if (svDefenseReportScrollView != null && svAttackReportScrollView != null)
		{
			if (svDefenseReportScrollView.currentMomentum != Vector3.zero || svAttackReportScrollView.currentMomentum != Vector3.zero)
			{
				GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel", false);
				if(go != null && go.activeSelf)
				{
					go.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Returns the transform of the first active message panel with the given type, or null if
	/// there is none. Panels hidden by Refresh are skipped because no includeInactive flag is
	/// passed.
	/// </summary>
	public Transform GetMessageTypeItem(int message_type)
	{
		MessagePopupMessagePanel[] messagepanels = svMessageScrollView.GetComponentsInChildren<MessagePopupMessagePanel>();
		for (int i = 0, n = messagepanels.Length; i < n; i++)
		{
			if(messagepanels[i].message_type == message_type)
			{
				return messagepanels[i].transform;
			}
		}
		return null;
	}

	public override void OnClose()
	{
		// The tutorial event fires after the base close logic has run.
		base.OnClose();
		UIManager.Instance.sceneBase.SetTutorialEvent("clickmessageexit", null, 0);
	}
}
