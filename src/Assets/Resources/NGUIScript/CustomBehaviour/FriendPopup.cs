/*
 * Full-screen friend manager with four tabs: the friend list, requests, recommendations and
 * nickname search. Each tab draws a cached JSON array from the server into a pool of
 * FriendPopupFriendPanel rows. Init shows the popup at once with whatever is cached, then requests
 * "get_friend" after a short delay. ProcessNetworkMessage stores each reply in the matching cache
 * field and calls Refresh again. network_waiting is set on every request and cleared on every
 * handled reply, whether it succeeds or fails.
 */
using UnityEngine;
using System.Collections;

public class FriendPopup : PopupFullscreen
{
	/// <summary>
	/// Badge count for the request tab, copied from UserInfo when get_friend succeeds and cleared
	/// on opening that tab.
	/// </summary>
	private int new_friend_request = 0;
	private SimpleJSON.JSONNode frienddata;
	private SimpleJSON.JSONNode friendrequestdata;
	private SimpleJSON.JSONNode friendrecommenddata;
	private SimpleJSON.JSONNode friendsearchdata;

	public UILabel lbTitle;
	public UILabel lbSubTitle;
	public UILabel lbSubTitleCount;
	public UILabel lbSubTitleCountBracket;
	public UILabel lbSubTitleDesc;
	public UIScrollView svScrollView;

	public FriendPopupSortOrderBox sortOrderBox;

	public UIButton btnRefreshRecommend;

	public UISprite spSearchBg;
	public UIButton btnSearch;
	public UILabel lbSearch;
	public UILabel lbSearchNickname;

	public UISprite spNewFriendRequest;
	public UILabel lbNewFriendRequestLabel;

	/// <summary>
	/// Selected tab: "list", "request", "recommend" or "search", set by SelectTabButton.
	/// </summary>
	private string cate = "list";
	private bool reset_position = true;
	private string sorting = "bytime";

	public void Init()
	{
		InitPopup();

		new_friend_request = 0;

		Refresh(true, true);

		if (IsShow())
		{

		}
		else
		{
			Show();
		}
		StartCoroutine(NetworkInit());
	}
	IEnumerator NetworkInit()
	{
		// The request is delayed 0.2 seconds after the popup is shown.
		yield return new WaitForSeconds(0.2f);
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_friend");
		network_waiting = true;
	}

	/// <summary>
	/// showEmpty only re-initialises the tab buttons. resetPosition chooses between scrolling back
	/// to the top and keeping the current scroll offset.
	/// </summary>
	public void Refresh(bool showEmpty, bool resetPosition)
	{
		// The stored sort method wins over the field and defaults to "bytime" when none is saved.
		string textSorting = string.Format("FriendSortingMethod");
		if (PlayerPrefs.HasKey(textSorting))
		{
			sorting = PlayerPrefs.GetString(textSorting);
		}
		else
		{
			sorting = "bytime";
		}
		sortOrderBox.Init(this, sorting);

		if (showEmpty)
		{
			TabButton[] tabbuttons = GetComponentsInChildren<TabButton>(true);
			for (int i = 0, count = tabbuttons.Length; i < count; i++)
			{
				tabbuttons[i].Init();
			}
		}

		lbTitle.text = "친구";

		if (new_friend_request > 0)
		{
			spNewFriendRequest.gameObject.SetActive(true);
			lbNewFriendRequestLabel.text = new_friend_request.ToString();
		}
		else
		{
			spNewFriendRequest.gameObject.SetActive(false);
		}

		// Every row is hidden first. Each tab branch then reuses rows by index, creating extra
		// ones when needed, and passes a 1-based position to the row.
		FriendPopupFriendPanel[] popups = svScrollView.GetComponentsInChildren<FriendPopupFriendPanel>(true);
		for (int i = 0, count = popups.Length; i < count; i++)
		{
			popups[i].gameObject.SetActive(false);
		}

		if (cate == "list")
		{
			int showFriends = 0;

			if (frienddata != null)
			{
				SimpleJSON.JSONArray arr = frienddata.AsArray;
				for (int i = 0; i < arr.Count; i++)
				{
					SimpleJSON.JSONNode data = arr[i];
					showFriends++;

					if (i < popups.Length)
					{
						popups[i].gameObject.SetActive(true);
						popups[i].Init(this, data, showFriends, cate);
					}
					else
					{
						GameObject obj = ResourceManager.Instance.CreateObject("UI", "FriendPopupFriendPanel", svScrollView.gameObject);
						obj.GetComponent<FriendPopupFriendPanel>().Init(this, data, showFriends, cate);
					}
				}
			}

			// The list tab shows the count against a fixed cap of 50, for example "12 / 50".
			sortOrderBox.gameObject.SetActive(false);
			btnRefreshRecommend.gameObject.SetActive(false);
			spSearchBg.gameObject.SetActive(false);
			lbSubTitle.text = "친구 목록 (";
			lbSubTitleCount.text = showFriends + " / 50";
			lbSubTitleCountBracket.text = ")";
			lbSubTitleDesc.text = string.Empty;
		}
		else if (cate == "request")
		{
			int showFriends = 0;

			if (friendrequestdata != null)
			{
				SimpleJSON.JSONArray arr = friendrequestdata.AsArray;
				for (int i = 0; i < arr.Count; i++)
				{
					SimpleJSON.JSONNode data = arr[i];
					showFriends++;

					if (i < popups.Length)
					{
						popups[i].gameObject.SetActive(true);
						popups[i].Init(this, data, showFriends, cate);
					}
					else
					{
						GameObject obj = ResourceManager.Instance.CreateObject("UI", "FriendPopupFriendPanel", svScrollView.gameObject);
						obj.GetComponent<FriendPopupFriendPanel>().Init(this, data, showFriends, cate);
					}
				}
			}

			sortOrderBox.gameObject.SetActive(false);
			btnRefreshRecommend.gameObject.SetActive(false);
			spSearchBg.gameObject.SetActive(false);
			lbSubTitle.text = "친구 요청 목록 (";
			lbSubTitleCount.text = showFriends.ToString();
			lbSubTitleCountBracket.text = ")";
			lbSubTitleDesc.text = "- 친구를 요청하거나 요청 받은 목록입니다.";
		}
		else if (cate == "recommend")
		{
			int showFriends = 0;

			if (friendrecommenddata != null)
			{
				SimpleJSON.JSONArray arr = friendrecommenddata.AsArray;
				for (int i = 0; i < arr.Count; i++)
				{
					SimpleJSON.JSONNode data = arr[i];
					showFriends++;

					if (i < popups.Length)
					{
						popups[i].gameObject.SetActive(true);
						popups[i].Init(this, data, showFriends, cate);
					}
					else
					{
						GameObject obj = ResourceManager.Instance.CreateObject("UI", "FriendPopupFriendPanel", svScrollView.gameObject);
						obj.GetComponent<FriendPopupFriendPanel>().Init(this, data, showFriends, cate);
					}
				}
			}

			sortOrderBox.gameObject.SetActive(false);
			btnRefreshRecommend.gameObject.SetActive(true);
			spSearchBg.gameObject.SetActive(false);
			lbSubTitle.text = "친구 추천 목록 (";
			lbSubTitleCount.text = showFriends.ToString();
			lbSubTitleCountBracket.text = ")";
			lbSubTitleDesc.text = "- 랜덤하게 추천 받은 친구 목록입니다.";
		}
		else if (cate == "search")
		{
			int showFriends = 0;

			if (friendsearchdata != null)
			{
				SimpleJSON.JSONArray arr = friendsearchdata.AsArray;
				for (int i = 0; i < arr.Count; i++)
				{
					SimpleJSON.JSONNode data = arr[i];
					showFriends++;

					if (i < popups.Length)
					{
						popups[i].gameObject.SetActive(true);
						popups[i].Init(this, data, showFriends, cate);
					}
					else
					{
						GameObject obj = ResourceManager.Instance.CreateObject("UI", "FriendPopupFriendPanel", svScrollView.gameObject);
						obj.GetComponent<FriendPopupFriendPanel>().Init(this, data, showFriends, cate);
					}
				}
			}

			sortOrderBox.gameObject.SetActive(false);
			btnRefreshRecommend.gameObject.SetActive(false);
			spSearchBg.gameObject.SetActive(true);
			lbSearch.text = "검색";
			lbSubTitle.text = "친구 찾기 목록 (";
			lbSubTitleCount.text = showFriends.ToString();
			lbSubTitleCountBracket.text = ")";
			lbSubTitleDesc.text = "- 닉네임으로 검색된 친구 목록입니다.";
		}

		if (resetPosition)
		{
			// Toggling the scroll view off and on before ResetPosition makes it recompute its
			// bounds after rows were shown or hidden.
			svScrollView.gameObject.SetActive(false);
			svScrollView.gameObject.SetActive(true);
			svScrollView.ResetPosition();
		}
		else
		{
			svScrollView.UpdatePositionForce();
		}
	}

	public override void ProcessNetworkMessage(string order, SimpleJSON.JSONNode data)
	{
		switch (order)
		{
			case "get_friend":
			case "delete_friend":
			case "accept_friend_request":
			case "cancel_friend_request":
			case "add_friend_request":
				{
					// A positive ret means success. Each order replaces only the caches it
					// returns: delete refreshes only friends, cancel and add refresh only
					// requests, while get and accept refresh both.
					if (data["ret"].AsInt > 0)
					{
						network_waiting = false;

						if (order == "get_friend" || order == "delete_friend" || order == "accept_friend_request")
						{
							frienddata = data["frienddata"];
						}
						if (order == "get_friend" || order == "accept_friend_request" ||
							order == "cancel_friend_request" || order == "add_friend_request")
						{
							friendrequestdata = data["friendrequestdata"];
						}

						if (order == "get_friend")
						{
							// Moves the global new-request count into this popup, clears it in
							// UserInfo and updates the main UI's counters.
							if (GenericSingleton<UserInfo>.Instance.new_friend_request > 0)
							{
								new_friend_request = GenericSingleton<UserInfo>.Instance.new_friend_request;
								GenericSingleton<UserInfo>.Instance.new_friend_request = 0;
								UIManager.Instance.uiRoot.GetComponent<DefenseScript>().RefreshNewCount();
							}
							// Only get_friend jumps back to the top; the other actions keep the
							// scroll position so the row just acted on stays in view.
							Refresh(false, true);
						}
						else
						{
							Refresh(false, false);
						}

						if (order == "accept_friend_request")
						{
							UIManager.Instance.ShowInstantMessage("친구 관계를 맺었습니다.", Constant.ShowInstantMessageType.BelowCenter);
						}
						else if (order == "delete_friend")
						{
							UIManager.Instance.ShowInstantMessage("친구 관계가 취소되었습니다.", Constant.ShowInstantMessageType.BelowCenter);
						}
						else if (order == "add_friend_request")
						{
							UIManager.Instance.ShowInstantMessage("친구를 요청하였습니다.", Constant.ShowInstantMessageType.BelowCenter);
						}
					}
					else
					{
						network_waiting = false;

						// Each known failure code shows its own message. Other non-positive codes
						// clear the wait flag silently.
						int retCode = data["ret"].AsInt;
						if (retCode == -1)
						{
							UIManager.Instance.ShowInstantMessage("친구 추가에 실패하였습니다.\n상대방의 친구 수가 너무 많습니다.",
								Constant.ShowInstantMessageType.BelowCenter);
						}
						else if (retCode == -2)
						{
							UIManager.Instance.ShowInstantMessage("친구를 더이상 추가할 수 없습니다.",
								Constant.ShowInstantMessageType.BelowCenter);
						}
						else if (retCode == -3)
						{
							UIManager.Instance.ShowInstantMessage("이미 친구 관계입니다.",
								Constant.ShowInstantMessageType.BelowCenter);
						}
						else if (retCode == -11)
						{
							UIManager.Instance.ShowInstantMessage("한번에 너무 많은 친구 요청을 진행중입니다.",
								Constant.ShowInstantMessageType.BelowCenter);
						}
						else if (retCode == -12)
						{
							UIManager.Instance.ShowInstantMessage("상대방의 친구 요청이 너무 많습니다.",
								Constant.ShowInstantMessageType.BelowCenter);
						}
						else if (retCode == -13)
						{
							UIManager.Instance.ShowInstantMessage("이미 친구 관계입니다.",
								Constant.ShowInstantMessageType.BelowCenter);
						}
						else if (retCode == -14)
						{
							UIManager.Instance.ShowInstantMessage("이미 요청중입니다.",
								Constant.ShowInstantMessageType.BelowCenter);
						}
						else if (retCode == -100)
						{
							UIManager.Instance.ShowInstantMessage("친구 등록 중에 오류가 발생하였습니다.\n잠시 후 다시 시도해 주세요.",
								Constant.ShowInstantMessageType.BelowCenter);
						}
					}
				}
				break;
			case "get_friend_recommend":
				{
					if (data["ret"].AsInt > 0)
					{
						network_waiting = false;
						friendrecommenddata = data["friendrecommenddata"];
						Refresh(false, true);
					}
					else
					{
						network_waiting = false;
					}
				}
				break;
			case "get_friend_search":
				{
					if (data["ret"].AsInt > 0)
					{
						network_waiting = false;
						friendsearchdata = data["friendsearchdata"];
						Refresh(false, true);
					}
					else
					{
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

	public void SelectTabButton(int _tabId)
	{
		if (_tabId == 1)
		{
			cate = "list";
		}
		else if (_tabId == 2)
		{
			cate = "request";

			new_friend_request = 0;
		}
		else if (_tabId == 3)
		{
			cate = "recommend";
			// Recommendations are fetched only while nothing is cached; after that, only
			// OnClickRefreshRecommend asks for new ones.
			if (friendrecommenddata == null)
			{
				NetworkManager.Instance.SendPacketToLoginServer(this, "get_friend_recommend");
				network_waiting = true;
			}
		}
		else if (_tabId == 4)
		{
			cate = "search";
		}
		// Redraws at once from the cache, so a freshly requested tab stays empty until its reply
		// arrives.
		Refresh(false, true);
	}

	public void SetSortOrder(string _sorting)
	{
		// An unchanged choice causes no redraw.
		if (sorting != _sorting)
		{
			sorting = _sorting;
			Refresh(false, false);
		}
	}

	public void ShowProfileDetail(Transform trPos, long friendno)
	{
		GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel");
		if (obj != null)
		{
			obj.SetActive(true);
			obj.GetComponent<NicknameClickPanel>().Init(204, trPos, friendno);
		}
	}

	public override void UpdateCallback()
	{
		// While the list is still moving, any open nickname panel is hidden so it does not stay
		// beside a row that has scrolled away.
		if (svScrollView.currentMomentum != Vector3.zero)
		{
			GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel", false);
			if (obj != null && obj.activeSelf)
				obj.SetActive(false);
		}
	}

	public void OnClickRefreshRecommend()
	{
		NetworkManager.Instance.SendPacketToLoginServer(this, "get_friend_recommend");
		network_waiting = true;
	}

	public void OnClickSearch()
	{
		SearchFriend(lbSearchNickname.text);
	}

	/// <summary>
	/// Sends the nickname as a form field; the results come back as "get_friend_search" and open
	/// the search tab at the top.
	/// </summary>
	public void SearchFriend(string nickname)
	{
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("nickname", nickname);

		NetworkManager.Instance.SendPacketToLoginServer(this, "get_friend_search", wwwForm);
		network_waiting = true;
	}
}
