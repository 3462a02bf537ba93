/*
 * Full-screen adjutant screen with two pages, a manage list and a conversation view, chosen by
 * showingConversation. Init draws the list from cached user data at once; NetworkInit then asks
 * the game server for fresh adjutant data, and ProcessNetworkMessage stores the reply and redraws.
 * An item's conversation click calls ShowConversation, which picks a header line, and
 * OnClickNextConversation follows the next-id chain from there. UpdateCallback plays a short light
 * animation on the add-adjutant button every few seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupAdjutant : PopupFullscreen
{
	/// <summary>
	/// Selects which page Refresh shows; ShowConversation sets it and OnClickBackButton clears it.
	/// </summary>
	public bool					showingConversation;
	public UIButton				btnBack;
	public GameObject			objContextManagePage;
	public GameObject			objContextConversationPage;
	
	public UILabel				lbTitle;
	public UILabel				lbTitleAdjutantCount;
	public UILabel				lbDesc;
	public UISprite				spAddAdjutantBtnLight;
	/// <summary>
	/// Seconds since the add-adjutant light last restarted; UpdateCallback drives it and Refresh
	/// resets it to 0.
	/// </summary>
	private float				addAdjutantLightTimer = 0f;
	
	public UISprite				spConversationAdjutantImage;
	public UILabel				lbConversationAdjutantTitle;
	public UISprite				spPicture;
	public UILabel				lbPictureLabel;
	
	public UISprite				spSkillCardNew;
	public UILabel				lbSkillCardNewLabel;
	
	/// <summary>
	/// Adjutant whose conversation is shown; zero means none, which makes the next-line and appoint
	/// buttons do nothing.
	/// </summary>
	private int					conversation_adjutant_id = 0;
	private int					header_conversation_id = 0;
	/// <summary>
	/// Key of the next line in the adjutant's textConversations; 0 ends the chain.
	/// </summary>
	private int					next_conversation_id = 0;
	
	public void Init()
	{
		InitPopup();
		
		showingConversation = false;
		btnBack.gameObject.SetActive(false);
		objContextManagePage.SetActive(true);
		objContextConversationPage.SetActive(false);
		
		// The first draw uses cached user data, so the page is filled before the server reply
		// arrives.
		Refresh();
		
		if(!IsShow())
			Show();
		
		StartCoroutine(NetworkInit());
	}
	
	/// <summary>
	/// Waits 0.2 s before requesting adjutant data, flags the popup as waiting, then loads the
	/// adjutantskillcard bundle; the server reply is handled in ProcessNetworkMessage.
	/// </summary>
	IEnumerator NetworkInit()
	{
		yield return new WaitForSeconds(0.2f);
		NetworkManager.Instance.SendPacketToGameServer(this, "get_adjutant_data");
		network_waiting = true;
		yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile(
			"adjutantskillcard", false));
	}
	
	/// <summary>
	/// Redraws the current page, the adjutant count, the list items and the new-skill-card badge;
	/// nothing below the resource bar is touched while trContext is null.
	/// </summary>
	public void Refresh(bool showEmpty=true)
	{
		if( topResourceBar != null )
			topResourceBar.Init();
		
		if(trContext != null)
		{
			if(showingConversation)
			{
				btnBack.gameObject.SetActive(true);
				objContextManagePage.SetActive(false);
				objContextConversationPage.SetActive(true);
				
				UIManager.Instance.sceneBase.SetTutorialCondition("adjutantmanageshow", "false");
			}
			else
			{
				btnBack.gameObject.SetActive(false);
				objContextManagePage.SetActive(true);
				objContextConversationPage.SetActive(false);
				
				UIManager.Instance.sceneBase.SetTutorialCondition("adjutantmanageshow", "true");
			}
			
			lbTitle.text			= "부관 (";
			lbTitleAdjutantCount.text = GenericSingleton<UserInfo>.Instance.adjutantsData.Count.ToString();
			lbDesc.text = "[a4b2b4]스킬 관리를 통하여 스킬 카드를 업그레이드할 수 있습니다. [-]";
			
			addAdjutantLightTimer = 0f;
			spAddAdjutantBtnLight.gameObject.SetActive(true);
						
			// update adjutant list
			Transform trList = trContext.Find("ManagePage").Find("ScrollView");
			if(trList != null)
			{
				// Existing items, inactive ones included, are reused in order and only the
				// overflow is created, so calling Refresh again does not duplicate items for
				// adjutants already shown.
				PopupAdjutantItem[] DataTrs = (PopupAdjutantItem[])trList.GetComponentsInChildren<PopupAdjutantItem>(true);
				int i = 0;
				foreach(KeyValuePair<int, UserAdjutantData> kvp in GenericSingleton<UserInfo>.Instance.adjutantsData)
				{					
					if(i < DataTrs.Length)
					{
						// The slot index follows the dictionary's enumeration order, which also
						// decides each item's position.
						DataTrs[i].Init(this, this, i, kvp.Value.adjutantid);
					}
					else
					{
						GameObject itemObj = ResourceManager.Instance.CreateObject("UI", "PopupAdjutantItem", trList.gameObject, false);
						PopupAdjutantItem itemData = itemObj.GetComponent<PopupAdjutantItem>();
						itemData.Init(this, this, i, kvp.Value.adjutantid);
					}
					i++;
				}
				trList.gameObject.SetActive(false);
				trList.gameObject.SetActive(true);
				trList.GetComponent<UIScrollView>().ResetPosition();
			}
			
			// The badge reads a local counter saved under this key; OnClickManageSkill resets it
			// to 0, which hides the badge on the next Refresh.
			string skillCardNewKey = "NewSkillCard";
			int newCnt = 0;
			if(PlayerPrefs.HasKey(skillCardNewKey))
				newCnt = PlayerPrefs.GetInt(skillCardNewKey);
			
			if(newCnt > 0){
				spSkillCardNew.gameObject.SetActive(true);	
				lbSkillCardNewLabel.text = "NEW";
			} else 
				spSkillCardNew.gameObject.SetActive(false);
			
		}
	}
	
	public override void ProcessNetworkMessage(string order, SimpleJSON.JSONNode data)
	{
		switch(order)
		{
		case "get_adjutant_data":
			// A positive ret means success; otherwise the value is passed to ShowError as an error
			// code. The waiting flag is cleared on both paths.
			if(data["ret"].AsInt > 0)
			{
				network_waiting = false;

				// Server time and user data are stored before the adjutant data, and both before
				// the redraw, so Refresh and the scene refresh see the new values.
				GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
				GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);

				GenericSingleton<UserInfo>.Instance.UpdateAdjutantInfo(data["adjutantdata"]);
				
				Refresh(false);
				
				UIManager.Instance.sceneBase.Refresh(false);
			}
			else
			{
				network_waiting = false;
				UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
			}
			break;
		default:
			// Orders other than get_adjutant_data go to the base receiver.
			base.ProcessNetworkMessage(order, data);
			break;
		}
	}
	
	public void OnClickManageSkill(){
		// Clearing the counter first means the scene refresh below no longer counts the cards as
		// new.
		PlayerPrefs.SetInt("NewSkillCard", 0);
		PlayerPrefs.Save();
		
		UIManager.Instance.sceneBase.Refresh(false);
		spSkillCardNew.gameObject.SetActive(false);
		
		GameObject objAdjutantSkillCardListPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", true);
		if(objAdjutantSkillCardListPopup != null) 
		{
			objAdjutantSkillCardListPopup.SetActive(true);
			objAdjutantSkillCardListPopup.GetComponent<AdjutantSkillcardListPopup>().Init("showall");
		}	
		
		UIManager.Instance.sceneBase.SetTutorialEvent("clickskillcard");
	}
	
	/// <summary>
	/// Opens the shop on its adjutant tab.
	/// </summary>
	public void OnClickAddAdjutant()
	{
		GameObject objPopupShop = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", true);
		if(objPopupShop != null) 
		{
			objPopupShop.SetActive(true);
			objPopupShop.GetComponent<PopupShop>().Init("adjutant");
		}
	}
	
	/// <summary>
	/// Returns to the manage page the same way Refresh does when showingConversation is false, and
	/// plays the cancel sound.
	/// </summary>
	public void OnClickBackButton()
	{
		showingConversation = false;
		btnBack.gameObject.SetActive(false);
		objContextManagePage.SetActive(true);
		objContextConversationPage.SetActive(false);
		
		UIManager.Instance.sceneBase.SetTutorialCondition("adjutantmanageshow", "true");
		SoundManager.Instance.PlayUISound("일반 취소 효과음");
	}
	
	/// <summary>
	/// Example: with the timer at 0.25 s, count is 0.25/0.1 + 1 = 3, so frame 3 shows; from 0.4 s
	/// on count exceeds 4 and the light hides until the timer passes 3 s, wraps to 0 and shows it
	/// again. That gives four 0.1 s frames about every 3 s.
	/// </summary>
	public override void UpdateCallback()
	{
		if(spAddAdjutantBtnLight != null)
		{
			addAdjutantLightTimer += Time.deltaTime;
			if(addAdjutantLightTimer > 3f)
			{
				spAddAdjutantBtnLight.gameObject.SetActive(true);
				addAdjutantLightTimer = 0f;
			}
			
			int totalCount = 4;
			float frameInv = 0.1f;
			int count = (int)(addAdjutantLightTimer/frameInv)+1;
			if(count > totalCount)
				spAddAdjutantBtnLight.gameObject.SetActive(false);
			else
				spAddAdjutantBtnLight.spriteName = "adjutant_pluls_effect"+count;
		}
	}
	
	public override void NetworkFailCallback()
	{
		base.NetworkFailCallback();
		Refresh(false);
	}
	
	/// <summary>
	/// A header id of 0 or one that is unknown for this adjutant picks a random header;
	/// Random.Range with ints excludes the upper bound, so idx runs from 0 to Count-1. With no
	/// headers the range is (0, 0), no key is taken, and the method returns with the conversation
	/// page shown but its contents unchanged.
	/// </summary>
	public void ShowConversation(int _adjutantid, int _header_conversation_id)
	{	
		showingConversation = true;
		btnBack.gameObject.SetActive(true);
		objContextManagePage.SetActive(false);
		objContextConversationPage.SetActive(true);
		
		UIManager.Instance.sceneBase.SetTutorialCondition("adjutantmanageshow", "false");
		UIManager.Instance.sceneBase.SetTutorialEvent("clickadjutantconversation");
		
		// The id is stored even when the adjutant is not in the table, so OnClickNextConversation
		// can still run for it.
		conversation_adjutant_id = _adjutantid;
		if(GameManager.Instance.adjutantInfos.ContainsKey(conversation_adjutant_id))
		{
			AdjutantInfo	adjutantInfo		= GameManager.Instance.adjutantInfos[conversation_adjutant_id];
			
			if(_header_conversation_id == 0 || adjutantInfo.headerConversations.ContainsKey(_header_conversation_id) == false)
			{
				header_conversation_id = 0;
				int idx = Random.Range(0, adjutantInfo.headerConversations.Count);
				List<int> keyList = new List<int>(adjutantInfo.headerConversations.Keys);
				if(idx < keyList.Count)
					header_conversation_id = keyList[idx];
			}
			else
			{
				header_conversation_id = _header_conversation_id;
			}
			
			if(header_conversation_id == 0)
				return;
			
			AdjutantConversationInfo adjutantConversationInfo = adjutantInfo.headerConversations[header_conversation_id];
			// The header's next link starts the chain that OnClickNextConversation follows.
			next_conversation_id = adjutantConversationInfo.next;
			
			ShowConversationContents(adjutantConversationInfo);
			// The id is zero-padded to three digits, so adjutant 5 uses adjutantsay_ch005.
			spConversationAdjutantImage.spriteName = "adjutantsay_ch"+string.Format("{0:000}", adjutantInfo.id);
			
			lbConversationAdjutantTitle.text		= string.Format("부관과의 대화 : [00ff00]{0}[-]", adjutantInfo.name);
			
			ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spConversationAdjutantImage, false, 1f);
		}
	}
	
	public void ShowConversationContents(AdjutantConversationInfo adjutantConversationInfo)
	{
		lbPictureLabel.text = "[bccfcd]" + adjutantConversationInfo.conversation + "[-]";
		
		// Without a picture a random talk_normal sprite from 01 to 04 is used, because the int
		// Random.Range excludes 5.
		if(adjutantConversationInfo.picture != string.Empty)
			spPicture.spriteName	= adjutantConversationInfo.picture;
		else
			spPicture.spriteName	= "talk_normal_"+string.Format("{0:00}", Random.Range(1, 5));
		ResourceManager.Instance.SetSpriteAtlas("AdjutantConversationTipAtlas", spPicture, false, 1f);
	}
	
	/// <summary>
	/// Follows the chain one line per click; when next is 0 or missing from textConversations it
	/// starts over with a new random header. ShowConversation must have set an adjutant that exists
	/// in adjutantInfos, since the lookup here has no check.
	/// </summary>
	public void OnClickNextConversation()
	{
		if(conversation_adjutant_id > 0)
		{
			if(next_conversation_id == 0 || GameManager.Instance.adjutantInfos[conversation_adjutant_id].textConversations.ContainsKey(next_conversation_id) == false)
			{
				ShowConversation(conversation_adjutant_id, 0);
			}
			else
			{
				AdjutantInfo		adjutantInfo		= GameManager.Instance.adjutantInfos[conversation_adjutant_id];
				
				AdjutantConversationInfo adjutantConversationInfo = adjutantInfo.textConversations[next_conversation_id];
				next_conversation_id = adjutantConversationInfo.next;
				ShowConversationContents(adjutantConversationInfo);
	
			}
		}
	}
	
	public void OnClickAppointMainAdjutant()
	{
		if(conversation_adjutant_id > 0)
		{
			// The reply to set_main_adjutant goes to GameManager, not to this popup. The tutorial
			// event below fires even when no adjutant is selected.
			WWWForm form = new WWWForm();
			form.AddField("adjutantid", conversation_adjutant_id);
			NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "set_main_adjutant", form);
		}
		
		UIManager.Instance.sceneBase.SetTutorialEvent("clickadjutantassign");
	}
	
	/// <summary>
	/// Only active items are returned here, unlike Refresh, which also counts inactive ones; a slot
	/// beyond the active count gives null.
	/// </summary>
	public Transform GetAdjutantItem(int slot)
	{
		PopupAdjutantItem[] itemTrs = trContext.Find(
			"ManagePage/ScrollView").GetComponentsInChildren<PopupAdjutantItem>();
		if(itemTrs.Length > slot)
			return itemTrs[slot].transform;
		else
			return null;
	}
}
