/*
 * Runs a fullscreen mission list popup. Init shows the popup with a zero mission count, then after
 * a short delay asks the game server for the mission list and loads an asset bundle. Replies for
 * five mission orders arrive in ProcessNetworkMessage, which updates the shared UserInfo, stores
 * the mission array in missionlistdata and calls Refresh to rebuild the rows. Refresh counts free
 * adjutants and free queue slots and passes both numbers to every PopupMissionPanel row, reusing
 * existing child rows before it creates new ones. Rows send their own requests with this popup as
 * the receiver, so those replies come back through the same handler.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class PopupMission : PopupFullscreen
{
    public UILabel lbTitle;
    public UILabel lbMission;
    public UILabel lbMissionCount;
    public UILabel lbAdjutant;
    public UILabel lbAdjutantCount;
    public UIScrollView scrollView;

    /// <summary>
    /// Last mission array received from the server; it is null until the first successful reply,
    /// and Refresh then shows only the zero count.
    /// </summary>
    private JSONNode missionlistdata;

    /// <summary>
    /// Computed by Refresh and handed to each row; it stays 0 when showEmpty is set or the list is
    /// missing or empty.
    /// </summary>
    private int free_mission_queue;
    private int free_adjutant;

    public void Init()
    {
        InitPopup();
        // Refresh(true, ...) draws the labels with a zero mission count before any server data
        // exists; that branch leaves the row list untouched.
        Refresh(true, true);

        if (!IsShow())
            Show();

        StartCoroutine(NetworkInit());
    }

    IEnumerator NetworkInit()
    {
        // network_waiting is set after the request goes out, and ProcessNetworkMessage clears it
        // on both success and error replies.
        yield return new WaitForSeconds(0.2f);
        NetworkManager.Instance.SendPacketToGameServer(this, "get_mission_list_data", null, true);
        network_waiting = true;

        yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("adjutantskillcard"));
    }

    public void Refresh(bool showEmpty, bool resetPosition)
    {
        if (topResourceBar != null)
            topResourceBar.Init();

        // Labels are written only when trContext exists; otherwise only the resource bar is
        // initialized.
        if (trContext != null)
        {
            lbTitle.text = "임무는 2시간마다 갱신됩니다.";

            lbMission.text = "임무";
            lbAdjutant.text = "부관";

            free_adjutant = 0;
            free_mission_queue = 0;
            // An adjutant counts as free when action_state is 0, so 3 idle adjutants out of 5 give
            // "3 / 5".
            foreach (KeyValuePair<int, UserAdjutantData> item in GenericSingleton<UserInfo>.Instance.adjutantsData)
            {
                if (item.Value.action_state == 0)
                    ++free_adjutant;
            }
            lbAdjutantCount.text = free_adjutant + " / " + GenericSingleton<UserInfo>.Instance.adjutantsData.Count;

            // When showEmpty is set or the list is missing or empty, the label reads "0 / max" and
            // existing rows stay as they were, including active ones.
            if (showEmpty || missionlistdata == null || missionlistdata.AsArray == null || missionlistdata.AsArray.Count == 0)
            {
                lbMissionCount.text = "0 / " + GenericSingleton<UserInfo>.Instance.mission_queue_max;
            }
            else
            {
                int Playing = 0;
                JSONArray list = missionlistdata.AsArray;

                int state;
                PopupMissionPanel[] items = scrollView.GetComponentsInChildren<PopupMissionPanel>(true);
                // Every row is hidden first, so rows past the current list length stay hidden
                // after the list shrinks.
                for (int i = 0, max = items.Length; i < max; ++i) items[i].gameObject.SetActive(false);
                for (int i = 0; i < list.Count; i++)
                {
                    JSONNode node = list[i];
                    state = node["state"].AsInt;
                    // A mission in state 2 takes a queue slot: with mission_queue_max 3 and one
                    // such mission, free_mission_queue is 2 and the label reads "2 / 3".
                    if (state == 2)
                        ++Playing;
                }
                free_mission_queue = GenericSingleton<UserInfo>.Instance.mission_queue_max - Playing;
                lbMissionCount.text = free_mission_queue + " / " + GenericSingleton<UserInfo>.Instance.mission_queue_max;
                for (int i = 0; i < list.Count; i++)
                {
                    JSONNode node = list[i];
                    // Existing rows are reused by index, and a new row is created only when the
                    // list is longer than the rows found; the next Refresh finds created rows
                    // through GetComponentsInChildren.
                    if (i < items.Length)
                    {
                        items[i].gameObject.SetActive(true);
                        items[i].Init(this, node, i, free_mission_queue, free_adjutant);
                    }
                    else
                    {
                        GameObject go = ResourceManager.Instance.CreateObject("UI", "PopupMissionPanel", scrollView.gameObject, false);
                        go.GetComponent<PopupMissionPanel>().Init(this, node, i, free_mission_queue, free_adjutant);
                    }
                }

                // Only the initial get_mission_list_data load resets the scroll position; later
                // updates keep the current scroll place.
                if (resetPosition)
                    scrollView.ResetPosition();
                else
                    scrollView.UpdatePositionForce();
            }
        }
    }

    public override void ProcessNetworkMessage(string order, JSONNode data)
    {		
		switch(order)
		{
            case "get_mission_list_data":
            case "refresh_mission_list_data":
            case "play_mission":
            case "play_mission_now":
            case "get_mission_data":
                // A positive ret means success; user, adjutant and list data are all stored before
                // Refresh, so its free counts use the new adjutant states.
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
                    GenericSingleton<UserInfo>.Instance.UpdateAdjutantInfo(data["adjutantdata"]);

                    missionlistdata = data["missionlistdata"];

                    if (order == "get_mission_list_data")
                        Refresh(false, true);
                    else
                        Refresh(false, false);

                    // Unit data is updated after Refresh, so ship slots built during that Refresh
                    // read the unitsData held before this reply; refresh_mission_list_data and
                    // play_mission_now leave unit data unchanged.
                    if(order == "get_mission_list_data")
                    {
                        GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);
                    }
                    else if(order == "get_mission_data")
                    {
                        GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);
                        // get_mission_data opens the play modal through InitForAccident with the
                        // returned mission data.
                        GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PopupMissionPlayModal");
                        if (go != null)
                        {
                            go.SetActive(true);
                            go.GetComponent<PopupMissionPlayModal>().InitForAccident(data["missiondata"]);
                        }
                    }
                    else if (order == "play_mission")
                    {
                        GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);

                        // Once a mission starts, the adjutant selection popup is hidden and the
                        // play modal is closed; each lookup is null-checked, so a popup that is
                        // not found is skipped.
                        GameObject go2 = UIManager.Instance.GetInstantPanelPopup("UI", "MissionAdjutantSelectPopup", false);
                        if (go2 != null)
                            go2.SetActive(false);

                        GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PopupMissionPlayModal", false);
                        if (go != null)
                            go.GetComponent<PopupMissionPlayModal>().OnClose();

                        UIManager.Instance.ShowInstantMessage("부관과 함대가 임무를 시작했습니다.", 3);
                    }
                    else if (order == "play_mission_now")
                    {
                        UIManager.Instance.ShowInstantMessage("임무를 즉시 완료하였습니다.\n보고는 메세지에서 확인할 수 있습니다.", 3);
                    }
                    // update sceneBase
                    UIManager.Instance.sceneBase.Refresh(false);
                }
                else
                {
                    // A ret of zero or less clears the waiting flag and passes the code to the
                    // scene's error display; the stored list data is kept.
                    network_waiting = false;
                    UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
                }
                break;

            // Other orders go to the PopupFullscreen handling.
            default:
                base.ProcessNetworkMessage(order, data);
                break;
		}
	}
}
