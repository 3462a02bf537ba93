/*
 * Shows one row of the mission list. Init copies a mission entry from the server and the parent's
 * free counts, then draws either the in-progress look, with a countdown and an instant-complete
 * button, or the idle look with a run button. It fills the RequiredShips container with one slot
 * per required ship type and, when an adjutant is assigned, one more slot for that adjutant. For
 * in-progress rows, Update ticks the countdown about once a second and, once the completion time
 * passes, asks the server through the parent popup to refresh the list. Button handlers open the
 * play modal or a confirmation dialog whose confirm target sends play_mission_now.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class PopupMissionPanel : MonoBehaviour
{
    public UISprite spBg;
    public UILabel lbTitle;
    public UILabel lbRequiredTime;
    public UISprite spMissionImage;
    public UISprite spMissionPlaying;
    public UILabel lbMissionPlayingTime;
    public UILabel lbMissionPlayingState;
    public UIButton btnPlay;
    public UILabel lbBtnPlay;
    public UIButton btnPlayNow;
    public UILabel lbBtnPlayNow;
    public UILabel lbBtnPlayNowStarCredit;

    /// <summary>
    /// Receiver for requests sent from this row, so their replies reach the parent popup's
    /// ProcessNetworkMessage.
    /// </summary>
    PopupFullscreen parentFullPopup;
    int mission_type;
    DateTime completedate;
    int state;
    int adjutantid;
    int free_mission_queue;
    int free_adjutant;
    /// <summary>
    /// Time.time of the last countdown update; a value of 0 turns the countdown off in Update, and
    /// only the state-2 branch with known mission info sets it.
    /// </summary>
    float timer_update_time;
    /// <summary>
    /// Keeps the refresh request from being sent more than once after the countdown ends; every
    /// Init resets it.
    /// </summary>
    bool refresh_called;

    public void Init(PopupFullscreen _parentFullPopup, JSONNode missionlist, int _idx, int _free_mission_queue, int _free_adjutant)
    {
        // Rows stack 138 units apart below a 30-unit top offset, so index 2 sits at y = -306.
        transform.localPosition = new Vector3(0, -30 - 138 * _idx, 0);
        parentFullPopup = _parentFullPopup;
        mission_type = missionlist["mission_type"].AsInt;
        state = missionlist["state"].AsInt;
        adjutantid = missionlist["adjutantid"].AsInt;
        free_mission_queue = _free_mission_queue;
        free_adjutant = _free_adjutant;
        timer_update_time = 0;
        refresh_called = false;

        // Only an in-progress mission with a positive mission_time gets a real completion date;
        // otherwise the date is now, which makes the remaining seconds 0.
        if (state == 2 && missionlist["mission_time"].AsInt > 0)
        {
            completedate = GameUtils.ToDateTime(GameManager.Instance.ServerTimeToClientTime(missionlist["mission_time"].AsInt));
        }
        else
        {
            completedate = DateTime.Now;
        }
        int diffsecs = (int)(completedate - DateTime.Now).TotalSeconds;
        if (diffsecs < 0) diffsecs = 0;

        if (state == 2)
            spBg.spriteName = "mission_pan2";
        else
            spBg.spriteName = "mission_pan1";

		// For an unknown mission type, only the background sprite changes, and the row keeps its
		// labels, buttons and slots from its previous use.
		if(GameManager.Instance.missionInfos.ContainsKey(mission_type) )
		{
			MissionInfo info = GameManager.Instance.missionInfos[mission_type];

			lbTitle.text = info.mission_name;
			spMissionImage.spriteName = info.small_image;
			ResourceManager.Instance.SetSpriteAtlas("MissionPictureAtlas", spMissionImage);

            if (state == 2)
            {
                // required_time is multiplied by 60 before formatting, so it is read as minutes;
                // the color tag differs between in-progress and idle rows.
                lbRequiredTime.text = "[8f8f8f]" + GameUtils.SecondsToTimeString(info.required_time * 60, true) + "[-]";
                spMissionPlaying.gameObject.SetActive(true);
                lbMissionPlayingTime.text = GameUtils.SecondsToTimeFormat(diffsecs);
                lbMissionPlayingState.text = "수행중";
                timer_update_time = Time.time;

                btnPlay.gameObject.SetActive(false);
                btnPlayNow.gameObject.SetActive(true);
                lbBtnPlayNow.text = "즉시완료";
                // The cost is whole minutes left plus one: 125 seconds gives 2 + 1 = 3, and 0
                // seconds still costs 1. OnClickPlayNow uses the same formula with the time taken
                // at the click.
                lbBtnPlayNowStarCredit.text = ((diffsecs / 60) + 1).ToString();
            }
            else
            {
                lbRequiredTime.text = "[69c7d5]" + GameUtils.SecondsToTimeString(info.required_time * 60, true) + "[-]";
                spMissionPlaying.gameObject.SetActive(false);
                btnPlay.gameObject.SetActive(true);
                lbBtnPlay.text = "실행";
                btnPlayNow.gameObject.SetActive(false);
            }  



			UnityEngine.Transform shipTrans = transform.Find("RequiredShips");
				
			// Ten ship types are checked, pairing ids 101 to 110 with info.required_ships entries
			// 0 to 9, so that array needs at least ten entries.
			int[] required_units = new int[10];
			int[] required_count = new int[10];
			int totalrequired = 0;

			for(int j=0; j<10; j++)
			{
				required_units[j] = 101+j;
				required_count[j] = info.required_ships[j];
				if(required_count[j] > 0)
					++totalrequired;
			}

            PopupMissionPanelShip[] items = shipTrans.GetComponentsInChildren<PopupMissionPanelShip>(true);
            // Every slot is hidden first, so slots left over from a longer earlier requirement
            // list stay hidden.
            for (int i = 0, max = items.Length; i < max; ++i) items[i].gameObject.SetActive(false);

			int slotid = 0;
			for(int i=0; i<10; i++)
			{
				if(required_count[i] > 0)
				{
                    // Only required types take a slot, so slots are packed: if only entries 0 and
                    // 3 are nonzero, ids 101 and 104 land in slots 0 and 1.
                    if (slotid < items.Length)
                    {
                        items[slotid].gameObject.SetActive(true);
                        items[slotid].Init(slotid, required_units[i], required_count[i], state == 2);
                    }
                    else
                    {
                        GameObject go = ResourceManager.Instance.CreateObject("UI", "PopupMissionPanelShip", shipTrans.gameObject, false);
                        go.GetComponent<PopupMissionPanelShip>().Init(slotid, required_units[i], required_count[i], state == 2);
                    }
                    ++slotid;
				}
            }

            // The adjutant takes the slot after the last ship slot.
            if (adjutantid > 0)
            {
                if (slotid < items.Length)
                {
                    items[slotid].gameObject.SetActive(true);
                    items[slotid].InitByAdjutant(slotid, adjutantid);
                } 
                else
                {
                    GameObject go = ResourceManager.Instance.CreateObject("UI", "PopupMissionPanelShip", shipTrans.gameObject, false);
                    go.GetComponent<PopupMissionPanelShip>().InitByAdjutant(slotid, adjutantid);
                }
                ++slotid;
            }
		}
    }

    public void Update()
    {
        // Runs at most once per elapsed second, and only while timer_update_time is set.
        if (timer_update_time > 0 && timer_update_time + 1 < Time.time)
        {
            timer_update_time = Time.time;

            int diffsecs = (int)(completedate - DateTime.Now).TotalSeconds;
            if (diffsecs < 0)
            {
                diffsecs = 0;

                // The request is sent once; the reply rebuilds the rows through Refresh and Init,
                // which resets refresh_called.
                if (!refresh_called)
                {
                    refresh_called = true;
                    NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "refresh_mission_list_data", null, true);
                }
            }
            lbMissionPlayingTime.text = GameUtils.SecondsToTimeFormat(diffsecs);
        }
    }

    /// <summary>
    /// Opens the play modal with the same arguments as OnClickPlay, except that the final flag is
    /// true here.
    /// </summary>
    public void OnClick()
    {
        GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PopupMissionPlayModal");
        if (go != null)
        {
            go.SetActive(true);
            go.GetComponent<PopupMissionPlayModal>().Init(parentFullPopup, mission_type, free_mission_queue, free_adjutant, true);
        }
    }

    public void OnClickPlay()
    {
        GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PopupMissionPlayModal");
        if (go != null)
        {
            go.SetActive(true);
            go.GetComponent<PopupMissionPlayModal>().Init(parentFullPopup, mission_type, free_mission_queue, free_adjutant, false);
        }
    }

    public void OnClickPlayNow()
    {
        // The remaining time is recomputed at click time, so the dialog shows the current cost.
        int diffsecs = (int)(completedate - DateTime.Now).TotalSeconds;
        if (diffsecs < 0) diffsecs = 0;

        GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup");
        if (go != null)
        {
            go.SetActive(true);
            // This row's GameObject and the method name OnClickPlayNowOk are handed to the dialog
            // as the confirm target.
            go.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickPlayNowOk", null, string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 임무를 즉시 완료합니다.", (diffsecs / 60) + 1));
        }
    }

    public void OnClickPlayNowOk()
    {
        // Only the mission type is sent; the cost shown in the dialog is not part of the request.
        WWWForm sendform = new WWWForm();
        sendform.AddField("mission_type", mission_type);
        NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "play_mission_now", sendform, true);
    }
}
