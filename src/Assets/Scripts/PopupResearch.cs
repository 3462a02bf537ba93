/*
 * Full-screen research screen. Init picks a category (0 is the category list), may open one item's
 * research modal, redraws and shows, then a coroutine requests get_research_data after 0.2 seconds
 * and loads the researchicon bundle. Refresh switches the direct child panels by name and
 * reinitializes categories, items, relations and project slots. ProcessNetworkMessage applies
 * server responses to UserInfo and redraws both this screen and the scene. The back button returns
 * to the category list, and GetCategory and GetItem find transforms by id.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class PopupResearch : PopupFullscreen
{
	public int currentCategory;
	public UISprite spBgImage;
	public UIButton btnBack;

	public void Init(int selected_cate, int selected_research_id)
	{
		InitPopup();

		if (selected_cate > 0)
		{
			currentCategory = selected_cate;

			// The item modal is opened only when a category is also given; a research id with
			// category 0 is ignored.
			if (selected_research_id > 0)
			{
				GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PopupResearchItemResearchModal", true);
				if (go != null)
				{
					go.SetActive(true);
					go.GetComponent<PopupResearchItemResearchModal>().Init(this, selected_research_id);
				}
			}
		}
		else
			currentCategory = 0;
		
		Refresh(true);

		if (!IsShow())
			Show();

		StartCoroutine(NetworkInit());
	}

	private IEnumerator NetworkInit()
	{
		// The delay runs before the request, and network_waiting is raised after sending and
		// cleared by either response branch.
		yield return new WaitForSeconds(0.2f);
		NetworkManager.Instance.SendPacketToGameServer(this, "get_research_data", null, true);
		network_waiting = true;

		yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("researchicon", false));
	}
	
	public void Refresh(bool showEmpty)
	{
		ResourceManager.Instance.SetSpriteAtlas("FullBgAtlas", spBgImage, false, 1.0f);

		if (topResourceBar != null)
			topResourceBar.Init();

		if (trContext != null)
		{
			ResearchCategory[] cates = trContext.GetComponentsInChildren<ResearchCategory>(true);
			for (int i = 0, cnt = cates.Length; i < cnt; i++)
				cates[i].Init(this);

			UIPanel[] uipanels = trContext.GetComponentsInChildren<UIPanel>(true);
			for (int i = 0, cnt = uipanels.Length; i < cnt; i++)
			{
				if (uipanels[i].transform.parent == trContext)
				{
					// Only direct children of trContext are switched. Category 0 shows
					// CatagoryScrollView, and category 3 shows the panel named
					// "ResearchScrollViewCate3".
					if (currentCategory == 0)
					{
						if (uipanels[i].name != "CatagoryScrollView")
							uipanels[i].gameObject.SetActive(false);
						else
							uipanels[i].gameObject.SetActive(true);
					}
					else
					{
						if (uipanels[i].name != "ResearchScrollViewCate" + currentCategory)
							uipanels[i].gameObject.SetActive(false);
						else
							uipanels[i].gameObject.SetActive(true);
					}
				}
			}

			if (currentCategory == 0)
				btnBack.gameObject.SetActive(false);
			else
				btnBack.gameObject.SetActive(true);
			
			Item[] items = trContext.GetComponentsInChildren<Item>(true);
			for (int i = 0, cnt = items.Length; i < cnt; i++)
				items[i].Init(this);

			ItemRelation[] itemRelationss = trContext.GetComponentsInChildren<ItemRelation>(true);
			for (int i = 0, cnt = itemRelationss.Length; i < cnt; i++)
				itemRelationss[i].Init();

			// Collects researches with a positive complete_time, in dictionary order. They fill
			// the project slots in turn, leftover slots get zeros, and researches beyond the slot
			// count are not shown.
			List<UserResearchData> researches = new List<UserResearchData>();
			foreach (KeyValuePair<int, UserResearchData> item in GenericSingleton<UserInfo>.Instance.researchsData)
			{
				if (item.Value.complete_time > 0)
					researches.Add(item.Value);
			}

			ResearchProject[] researchprojects = trContext.GetComponentsInChildren<ResearchProject>(true);
			for (int i = 0, cnt = researchprojects.Length; i < cnt; i++)
			{
				if (i < researches.Count)
					researchprojects[i].Init(this, researches[i].research_id, researches[i].research_level, researches[i].complete_time);
				else
					researchprojects[i].Init(this, 0, 0, 0);
			}
		}

		GameObject okcancelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", false);
		if (okcancelPopup != null)
			okcancelPopup.SetActive(false);
	}

	public override void ProcessNetworkMessage(string order, JSONNode data)
	{
		switch (order)
		{
		case "get_research_data":
			if (data["ret"].AsInt > 0)
			{
				network_waiting = false;

				// The server time difference is set before any user data is applied.
				GameManager.Instance.SetServerTimeDiff(data["time"].AsInt); //이게 맨 처음

				GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
				GenericSingleton<UserInfo>.Instance.UpdateResearchInfo(data["researchdata"]);

				GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);
				GenericSingleton<UserInfo>.Instance.UpdateUnitSpecializationInfo(data["unitspecializationdata"]);

				Refresh(false);
				UIManager.Instance.sceneBase.Refresh(false);
			}
			else
			{
				//load failed
				network_waiting = false;
				UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
			}
			break;

		case "research":
		case "research_now":
		case "research_cancel":
			if (data["ret"].AsInt > 0)
			{
				GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

				GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
				GenericSingleton<UserInfo>.Instance.UpdateResearchInfo(data["researchdata"]);

				if (order == "research_now")
				{
					GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateUnitSpecializationInfo(data["unitspecializationdata"]);
					
					int research_id = data["researchid"].AsInt;
					// Runs after all updates, so it reads the new level. Research 12 at level 3
					// looks up key 1203 in researchInfos for the completion message.
					if (GenericSingleton<UserInfo>.Instance.researchsData.ContainsKey(research_id))
					{
						//일괄로 업뎃된 후에 한다.
						int research_level = GenericSingleton<UserInfo>.Instance.researchsData[research_id].research_level;
						int research_fulllevel = research_id*100 + research_level;
						if (GameManager.Instance.researchInfos.ContainsKey(research_fulllevel))
							UIManager.Instance.ShowInstantMessage(string.Format("[00ff79]{0} 레벨{1}[-] 연구 완료", GameManager.Instance.researchInfos[research_fulllevel].name, research_level), 2);
					}
				}

				Refresh(false);
				UIManager.Instance.sceneBase.Refresh(false);
			}
			else
			{
				int ret = data["ret"].AsInt;
				// Codes -4, -2, -5, -6 and -7 each map to their own instant message; any other
				// negative code shows nothing.
				if (ret == -4)
					UIManager.Instance.ShowInstantMessage("연구소를 업그레이드해야 합니다.", 2);
				else if (ret == -2)
					UIManager.Instance.ShowInstantMessage("스타크레딧이 부족합니다.", 2);
				else if (ret == -5)
					UIManager.Instance.ShowInstantMessage("선행되는 연구가 완료되지 않았습니다.", 2);
				else if (ret == -6)
					UIManager.Instance.ShowInstantMessage("자원이 부족합니다.", 2);
				else if (ret == -7)
					UIManager.Instance.ShowInstantMessage("에너지가 부족합니다.", 2);
			}
			break;

		default:
			base.ProcessNetworkMessage(order, data);
			break;
		}
	}

	public void OnClickBackButton()
	{
		if (trContext != null)
		{
			UIPanel[] uipanels = trContext.GetComponentsInChildren<UIPanel>(true);
			for (int i = 0, cnt = uipanels.Length; i < cnt; i++)
			{
				if (uipanels[i].transform.parent == trContext)
				{
					if (uipanels[i].name != "CatagoryScrollView")
						uipanels[i].gameObject.SetActive(false);
					else
						uipanels[i].gameObject.SetActive(true);
				}
			}
		}
		currentCategory = 0;

		btnBack.gameObject.SetActive(false);

		UIManager.Instance.sceneBase.SetTutorialEvent("clicklabback", null, 0);
		SoundManager.Instance.PlayUISound("일반 취소 효과음");
	}

	public Transform GetCategory(int cate)
	{
		// Searches only under CatagoryScrollView and returns null when no category matches.
		ResearchCategory[] cates = trContext.Find("CatagoryScrollView").GetComponentsInChildren<ResearchCategory>(true);
		for (int i = 0, cnt = cates.Length; i < cnt; i++)
		{
			if (cates[i].category == cate)
				return cates[i].transform;
		}
		return null;
	}

	public Transform GetItem(int itemid)
	{
		Item[] items = trContext.GetComponentsInChildren<Item>(true);
		for (int i = 0, cnt = items.Length; i < cnt; i++)
		{
			if (items[i].researchId == itemid)
				return items[i].transform;
		}
		return null;
	}

	public override void OnClose()
	{
		base.OnClose();

		if (trContext != null)
		{
			// Without the includeInactive argument, only active panels are found; those that are
			// direct children are deactivated after the base close.
			UIPanel[] tbpanels = trContext.GetComponentsInChildren<UIPanel>();
			for (int i = 0, cnt = tbpanels.Length; i < cnt; i++)
			{
				if (tbpanels[i].transform.parent == trContext)
				{
					tbpanels[i].gameObject.SetActive(false);
				}
			}
		}

		UIManager.Instance.sceneBase.SetTutorialEvent("clicklabexit", null, 0);
	}
}
