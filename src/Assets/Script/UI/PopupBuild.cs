/*
 * Shows the planet building screen: a build-rate percentage, four effect labels for specific
 * building ids and a three-column grid of the user's buildings. Init draws the popup with an empty
 * grid, shows it and after 0.2 seconds requests "get_planet_data"; the reply in
 * ProcessNetworkMessage replaces user and building data and calls Refresh(false), which fills the
 * grid with PopupBuildItem tiles. Replies to upgrade, cancel and instant-finish orders arrive in
 * ProcessNetworkMessage too and refresh the screen the same way. Refresh also sets tutorial
 * conditions while the planet tutorial is not cleared, and OnClose sends a tutorial event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PopupBuild : PopupFullscreen
{
	public UILabel lbPlanetBuildRate;
	public UILabel lbPlanetInfo1;
	public UILabel lbPlanetInfo2;
	public UILabel lbPlanetInfo3;
	public UILabel lbPlanetInfo4;
    public UILabel lbPlanetInfo5;
    public UILabel lbPlanetInfo6;
    public UILabel lbPlanetInfo7;
    public UILabel lbPlanetInfo8;
	public UIScrollView scrollView;
	public Transform trScrollViewDummyPadding;
    /// <summary>
    /// Stays true until the first Refresh with showEmpty false, so the scroll view is reset once
    /// when real data arrives and later refreshes keep the user's position.
    /// </summary>
    bool first_refresh = true;

	public void Init()
	{
        InitPopup();

        // showEmpty true leaves the grid empty and hides every pooled tile until server data is
        // loaded.
        Refresh(true);

        if (!IsShow())
            Show();

        StartCoroutine(NetworkInit());
    }

	IEnumerator NetworkInit()
    {
		yield return new WaitForSeconds(0.2f);
	
		// Either branch of the "get_planet_data" reply clears network_waiting.
		NetworkManager.Instance.SendPacketToGameServer(this, "get_planet_data");
		network_waiting = true;
    }

    public void Refresh(bool showEmpty)
    {
        // top resource bar update
        if (topResourceBar != null)
            topResourceBar.Init();

        // Building ids 101 and 103 count as present once they reach level 1 or have an upgrade
        // time set, so a first build still in progress already reports "ok".
        if (!UIManager.Instance.sceneBase.GetTutorialCleared("planet"))
        {
            bool b101 = false;
            bool b103 = false;
            foreach (KeyValuePair<int, UserBuildingData> pair in GenericSingleton<UserInfo>.Instance.buildingData)
            {
                if (pair.Value.buildingId == 101)
                {
                    if (pair.Value.level >= 1 || pair.Value.upgradeTime > 0)
                    {
                        b101 = true;
                    }
                }
                else if (pair.Value.buildingId == 103)
                {
                    if (pair.Value.level >= 1 || pair.Value.upgradeTime > 0)
                    {
                        b103 = true;
                    }
                }
            }

            if (b101)
                UIManager.Instance.sceneBase.SetTutorialCondition("building101", "ok");
            else
                UIManager.Instance.sceneBase.SetTutorialCondition("building101", "not");
            if (b103)
                UIManager.Instance.sceneBase.SetTutorialCondition("building103", "ok");
            else
                UIManager.Instance.sceneBase.SetTutorialCondition("building103", "not");
        }

		// 행성 건설률 업데이트: 건물 레벨의 합 / 건물 최고레벨 * 건물종류수
		if (lbPlanetBuildRate != null)
		{
		    int sum = 0;
		    foreach (KeyValuePair<int, UserBuildingData> pair in GenericSingleton<UserInfo>.Instance.buildingData)
		        sum += pair.Value.level;

            int max = 0;
            foreach (KeyValuePair<int, BuildingInfo> pair in GameManager.Instance.buildingInfos)
                max += pair.Value.buildingLevels.Count;

			// Share of all levels reached: user levels summed, times 100, divided by the total
			// level count over all building types, truncated; e.g. levels summing to 7 against 40
			// table levels give 700 / 40 = 17.
			int buildrate = sum * 100 / max;

			lbPlanetBuildRate.text = buildrate.ToString();
		}

        // 건설률 바로 아래 정보 추가
        if (lbPlanetInfo5 != null && GenericSingleton<UserInfo>.Instance.buildingData.ContainsKey(107) && GameManager.Instance.buildingInfos.ContainsKey(107))
        {
            int value = 0;
            // Each effect label shows effectvalue1 of the current level's entry at index level -
            // 1, or 0 at level 0 or past the table; it is only written when both user data and
            // table hold the building.
            int level = GenericSingleton<UserInfo>.Instance.buildingData[107].level as int? ?? 0;
            if (level > 0 && level <= GameManager.Instance.buildingInfos[107].buildingLevels.Count)
                value = GameManager.Instance.buildingInfos[107].buildingLevels[level - 1].effectvalue1;
            lbPlanetInfo5.text = string.Format("[677a80]최대 에너지 증가:[-] [797979]{0}[-]", value);
        }
        if (lbPlanetInfo6 != null && GenericSingleton<UserInfo>.Instance.buildingData.ContainsKey(101) && GameManager.Instance.buildingInfos.ContainsKey(101))
        {
            int value = 0;
            int level = GenericSingleton<UserInfo>.Instance.buildingData[101].level as int? ?? 0;
            if (level > 0 && level <= GameManager.Instance.buildingInfos[101].buildingLevels.Count)
                value = GameManager.Instance.buildingInfos[101].buildingLevels[level - 1].effectvalue1;
            lbPlanetInfo6.text = string.Format("[677a80]시간당 수정 채취량:[-] [797979]{0:#,##0}[-]", value);
        }
        if (lbPlanetInfo7 != null && GenericSingleton<UserInfo>.Instance.buildingData.ContainsKey(103) && GameManager.Instance.buildingInfos.ContainsKey(103))
        {
            int value = 0;
            int level = GenericSingleton<UserInfo>.Instance.buildingData[103].level as int? ?? 0;
            if (level > 0 && level <= GameManager.Instance.buildingInfos[103].buildingLevels.Count)
                value = GameManager.Instance.buildingInfos[103].buildingLevels[level - 1].effectvalue1;
            lbPlanetInfo7.text = string.Format("[677a80]시간당 가스 채취량:[-] [797979]{0:#,##0}[-]", value);
        }
        if (lbPlanetInfo8 != null && GenericSingleton<UserInfo>.Instance.buildingData.ContainsKey(105) && GameManager.Instance.buildingInfos.ContainsKey(105))
        {
            int value = 0;
            int level = GenericSingleton<UserInfo>.Instance.buildingData[105].level as int? ?? 0;
            if (level > 0 && level <= GameManager.Instance.buildingInfos[105].buildingLevels.Count)
                value = GameManager.Instance.buildingInfos[105].buildingLevels[level - 1].effectvalue1;
            lbPlanetInfo8.text = string.Format("[677a80]시간당 반물질 생산량:[-] [797979]{0:#,##0}[-]", value);
        }

		// 스크롤 뷰 업데이트
		if (scrollView != null)
		{
			// Passing true includes hidden tiles, so tiles from earlier refreshes are reused in
			// order.
			PopupBuildItem[] items = scrollView.transform.GetComponentsInChildren<PopupBuildItem>(true);
			// Counts only reused tiles; pooled tiles past this count are hidden below, and newly
			// created tiles are not in the pool array.
			int useditems = 0;
			int i = 0;
			int scrollViewItemsHeight = 0;
			// With showEmpty true the loop is skipped, useditems stays 0 and every pooled tile is
			// hidden.
			if (!showEmpty)
			{
	            foreach (KeyValuePair<int, UserBuildingData> pair in GenericSingleton<UserInfo>.Instance.buildingData)
				{
                    UserBuildingData userBuildingData = pair.Value;

					PopupBuildItem item;
					if (i < items.Length)
					{
						item = items[i];
						item.gameObject.SetActive(true);
						// Three columns 180 units apart and 235 units per row; e.g. i = 4 is
						// column 1 of row 1 at (0, -235).
						item.transform.localPosition = new Vector3( -180 +  180 * (i % 3), -235 * (i / 3), 0);
						useditems++;
					}
					else
					{
						GameObject go = ResourceManager.Instance.CreateObject("UI", "PopupBuildItem", scrollView.gameObject);
						go.transform.localPosition = new Vector3( -180 + 180 * (i % 3), -235 * (i / 3), 0);
						item = go.GetComponent<PopupBuildItem>();
					}

					// Keeps the y of the last row, which the dummy padding below uses to set the
					// scrollable length.
					scrollViewItemsHeight = -235 * (i / 3);
					
                    item.Init(this, userBuildingData.buildingId);
					
					i++;
				}
			}
			for (int j = useditems; j < items.Length; j++)
                items[j].gameObject.SetActive(false);

			// Dummy padding transfrom을 이용해 scrollView 전체 길이 변경
            if (trScrollViewDummyPadding != null)
                trScrollViewDummyPadding.localPosition = new Vector3(0, scrollViewItemsHeight, 0);

            if (first_refresh)
                scrollView.ResetPosition();
            else
                scrollView.UpdatePosition();
		}

        if (!showEmpty)
            first_refresh = false;

        // Every refresh, including the one after each server reply, ends by hiding an open
        // OKCancelPopup.
        GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup");
        if (popup != null)
            popup.SetActive(false);
    }

    public override void ProcessNetworkMessage(string order, JSONNode data)
    {
        switch (order)
        {
            case "get_planet_data":
                // Positive ret is success; failure codes go to sceneBase.ShowError.
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
                    
                    GenericSingleton<UserInfo>.Instance.UpdateBuildingInfo(data["buildingdata"]);
                    
                    Refresh(false);
                    UIManager.Instance.sceneBase.Refresh(false);
                }
                else
                {
                    network_waiting = false;

                    UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
                }
                break;
            case "upgrade_building":
                // The upgrade, cancel and instant-finish replies do not touch network_waiting; on
                // success each applies server time, user data and building data before refreshing
                // this popup and the scene.
                if (data["ret"].AsInt > 0)
                {
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
                    GenericSingleton<UserInfo>.Instance.UpdateBuildingInfo(data["buildingdata"]);

                    Refresh(false);
                    UIManager.Instance.sceneBase.Refresh(false);
                }
                else
                {
                    int ret = data["ret"].AsInt;
                    int buildingid = data["buildingid"].AsInt;
                    int level = data["level"].AsInt;
                    // Codes 0 to -2 are only logged, -3 to -6 show a message to the user, and any
                    // other code is ignored.
                    if (ret == 0)
                        GameManager.Instance.Log("UpdateBuilding...fatal error(0).");
                    else if (ret == -1)
                        GameManager.Instance.Log("UpdateBuilding...fatal error(-1).");
                    else if (ret == -2)
                        GameManager.Instance.Log("UpdateBuilding...fatal error(-2).");
                    else if (ret == -3)
                        UIManager.Instance.ShowInstantMessage("이미 업그레이드 중입니다.", 2);
                    else if (ret == -4)
                        UIManager.Instance.ShowInstantMessage("자원이 부족합니다.", 2);
                    else if (ret == -5)
                        UIManager.Instance.ShowInstantMessage("필요 건물의 레벨이 충족되지 않았습니다.", 2);
                    else if (ret == -6)
                        UIManager.Instance.ShowInstantMessage("에너지가 부족합니다.", 2);
                }
                break;

            case "upgrade_building_cancel":
                if (data["ret"].AsInt > 0)
                {
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
                    GenericSingleton<UserInfo>.Instance.UpdateBuildingInfo(data["buildingdata"]);

                    Refresh(false);
                    UIManager.Instance.sceneBase.Refresh(false);
                }
                else
                {
                    int ret = data["ret"].AsInt;
                    int buildingid = data["buildingid"].AsInt;
                    if (ret == 0)
                        GameManager.Instance.Log("UpdateBuildingCancel...fatal error(0).");
                    else if (ret == -1)
                        GameManager.Instance.Log("UpdateBuildingCancel...is not upgrading(-1).");
                }
                break;

            case "upgrade_building_now":
                if (data["ret"].AsInt > 0)
                {
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
                    GenericSingleton<UserInfo>.Instance.UpdateBuildingInfo(data["buildingdata"]);

                    Refresh(false);
                    UIManager.Instance.sceneBase.Refresh(false);

                    // The building id and new level from the reply pick the completion message,
                    // shown only when not null or empty.
                    int buildingid = data["buildingid"].AsInt;
                    int level = data["level"].AsInt;

                    string msg = GameManager.Instance.GetBuildingUpgradeMessage(buildingid, level);
                    if (msg != null && msg != string.Empty)
                        UIManager.Instance.ShowInstantMessage(msg, 3);
                }
                else
                {
                    int ret = data["ret"].AsInt;
                    int buildingid = data["buildingid"].AsInt;
                    if (ret == 0)
                        GameManager.Instance.Log("UpdateBuildingNow...fatal error(0).");
                    else if (ret == -1)
                        GameManager.Instance.Log("UpdateBuildingNow...is not upgrading(-1).");
                    else if (ret == -2)
                    {
                        GameManager.Instance.Log("UpdateBuildingNow...star credit lack(-2).");

                        GameObject confirmpopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
                        if (confirmpopup != null)
                        {
                            confirmpopup.GetComponent<ConfirmPopup>().Init(null, null, "스타크레딧이 부족합니다.");
                            confirmpopup.SetActive(true);
                        }
                    }
                }
                break;
            default:
				base.ProcessNetworkMessage(order, data);
			break;
        }
    }
	
	/// <summary>
	/// Searches every tile including hidden ones and returns the first with a matching buildingId,
	/// or null; scrollView must be assigned.
	/// </summary>
	public Transform GetBuildItem(int buildingid)
	{
		PopupBuildItem[] items = scrollView.transform.GetComponentsInChildren<PopupBuildItem>(true);
		int length = items.Length;
		for (int i = 0; i < length; i++)
		{
			if (items[i].buildingId == buildingid)
				return items[i].transform;
		}
		return null;
	}

    /// <summary>
    /// base.OnClose runs first, then "clickbuildexit" is sent on every close, not only during a
    /// tutorial.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();

        // 튜토리얼 진행중일때 팝업 닫으면 튜토리얼 컨디션 업데이트해준다.
        UIManager.Instance.sceneBase.SetTutorialEvent("clickbuildexit");
    }
}
