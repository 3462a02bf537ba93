/*
 * Full-screen exploration screen with two views: a category list when no explore id is open, and a
 * stage space view when one is open. For empire-type explores, the stage view also shows a raid
 * status panel with its state, countdown, projected rewards and progress. Init draws from cached
 * data at once, then requests explore data from the game server. If the user belongs to an empire,
 * that reply triggers a second request to the login server for raid data. Both replies refresh the
 * view. network_waiting blocks a new raid-start request while one is pending. UpdateCallback
 * re-draws the countdown once a second and hides the reward tooltip after five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PopupExplore : PopupFullscreen
{
    public UISprite spBgImage;
    public UIButton btnBack;
    public UIScrollView svCategory;
    public GameObject objStages;
    public GameObject objEmpireStageUI;
    public UILabel lbRemainTime;
    public UILabel lbRemainTimeTimer;
    public UISprite spRewardToolTip;
    public UILabel lbRewardToolTipDesc;
    public UISprite spCrystal;
    public UILabel lbCrystal;
    public UISprite spGas;
    public UILabel lbGas;
    public UISprite spAntimatter;
    public UILabel lbAntimatter;
    public UISprite spProgressBg;
    public UILabel lbProgressLabel;
    public UILabel lbProgressAttackLabel;
    public UIButton btnExploreStart;

    /// <summary>
    /// 0 means the category list is shown; any other value is the explore whose stages are open.
    /// </summary>
    int opened_exploreid = 0;
    /// <summary>
    /// Time of the last countdown redraw; 0 forces a redraw on the next frame.
    /// </summary>
    float exploreRefreshTimer = 0f;
    /// <summary>
    /// Time the reward tooltip was opened; 0 means no auto-hide is pending.
    /// </summary>
    float showRewardInfoTimer = 0f;

    /// <summary>
    /// Created on the first LoadSpace and reused for every explore opened afterwards.
    /// </summary>
    private PopupExploreSpace popupExploreSpace = null;

    public void Init(int _opened_exploreid)
    {
        InitPopup();

        opened_exploreid = _opened_exploreid;

        // Draws immediately from whatever explore and user data is already cached, before the
        // server replies.
        Refresh(true);

        if (IsShow() == false)
            Show();

        StartCoroutine(NetworkInit());
    }

    IEnumerator NetworkInit()
    {
        // Short delay before the request, so the popup is on screen first.
        yield return new WaitForSeconds(0.2f);

        // 히스토리 정보 요청
        NetworkManager.Instance.SendPacketToGameServer(this, "get_explore_data");

        // Set after sending; the get_explore_data handler clears it on success or failure.
        network_waiting = true;
    }

    IEnumerator LoadSpace()
    {
        // The bundle must be loaded before the ExploreSpace object can be created from it.
        yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("explore"));

        if (popupExploreSpace == null)
        {
            GameObject obj = ResourceManager.Instance.CreateObject("Explore", "ExploreSpace", objStages, false);
            popupExploreSpace = obj.GetComponent<PopupExploreSpace>();
        }

        if (popupExploreSpace != null)
        {
            // Called on every load, so the space view can switch to the newly opened explore id.
            popupExploreSpace.Init(opened_exploreid);
        }
    }

    public void Refresh(bool showEmpty)
    {
        // 배경 이미지 변경.
        ResourceManager.Instance.SetSpriteAtlas("FullBgAtlas", spBgImage, false);

        // Top 바 초기화
        if (topResourceBar != null)
        {
            topResourceBar.Init();
        }

        if (trContext != null)
        {
            // 카테고리 리스트 초기화
            PopupExploreCategory[] categories = trContext.GetComponentsInChildren<PopupExploreCategory>(true);
            for (int i = 0, max = categories.Length; i < max; i++)
            {
                categories[i].Init(this);
            }

            // 스테이지 초기화.
            if (opened_exploreid == 0)
            {
                btnBack.gameObject.SetActive(false);
                svCategory.gameObject.SetActive(true);
                objStages.SetActive(false);
            }
            else
            {
                btnBack.gameObject.SetActive(true);
                svCategory.gameObject.SetActive(false);
                objStages.SetActive(true);

                // The raid panel and the tooltip start hidden, and only the empire branch below
                // shows the panel again.
                objEmpireStageUI.SetActive(false);
                spRewardToolTip.gameObject.SetActive(false);

                // If the id has no cached info, the stage view opens without the raid panel.
                if (GameManager.Instance.exploreInfos.ContainsKey(opened_exploreid))
                {
                    ExploreInfo exploreInfo = GameManager.Instance.exploreInfos[opened_exploreid];
                    if (exploreInfo.exploretype == "empire")
                    {
                        objEmpireStageUI.SetActive(true);

                        // 토벌전 상태 정보
                        lbRemainTime.text = "토벌전 상태";

                        // State 0 means a raid can start, 1 means it is running until the end
                        // time, and 2 means it is resting until the end time.
                        if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 0)
                        {
                            lbRemainTimeTimer.text = "시작 가능";
                            btnExploreStart.gameObject.SetActive(true);
                        }
                        else
                        {
                            string timeStr = string.Empty;

                            // Any other state leaves the format string empty, so the timer label
                            // is blank.
                            if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 1)
                                timeStr = "{0} 후 종료";
                            else if(GenericSingleton<UserInfo>.Instance.empire_explore_state == 2)
                                timeStr = "{0} 후 시작 가능";

                            // Seconds until the stored end time, clamped at 0 so an expired time
                            // shows zero rather than a negative value.
                            int sec = (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.empire_explore_endtime) - DateTime.Now).TotalSeconds;

                            if (sec < 0)
                                sec = 0;

                            lbRemainTimeTimer.text = string.Format(timeStr, GameUtils.SecondsToTimeString(sec));
                            btnExploreStart.gameObject.SetActive(false);
                        }

                        // 보상 정보.
                        lbCrystal.text = string.Format("{0:#,##0}", Mathf.RoundToInt(GenericSingleton<UserInfo>.Instance.empire_explore_rewarded_crystal * 0.1f * GenericSingleton<UserInfo>.Instance.empire_explore_stageclearcount));
                        lbGas.text = string.Format("{0:#,##0}", Mathf.RoundToInt(GenericSingleton<UserInfo>.Instance.empire_explore_rewarded_gas * 0.1f * GenericSingleton<UserInfo>.Instance.empire_explore_stageclearcount));
                        lbAntimatter.text = string.Format("{0:#,##0}", Mathf.RoundToInt(GenericSingleton<UserInfo>.Instance.empire_explore_rewarded_antimatter * 0.1f * GenericSingleton<UserInfo>.Instance.empire_explore_stageclearcount));


                        // 진행 상황
                        lbProgressLabel.text = GenericSingleton<UserInfo>.Instance.empire_explore_stageclearcount + " / " + GenericSingleton<UserInfo>.Instance.empire_explore_stagecount;
                        // The attack count is always shown out of a fixed 2.
                        lbProgressAttackLabel.text = GenericSingleton<UserInfo>.Instance.empire_explore_stage_playcount + " / 2";
                    }
                }

                // Started on every refresh while a stage set is open, so the space view is rebuilt
                // or reused for the current id.
                StartCoroutine(LoadSpace());
            }
        }
    }

    public override void ProcessNetworkMessage(string order, JSONNode data)
    {
        switch (order)
        {

            case "get_explore_data":
                // A ret value of 0 or below counts as failure.
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;
                    
                    // The server time difference is stored before any user or explore data is
                    // applied.
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

                    // 유저 정보 갱신.
                    GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);

                    // 일반 탐색 정보 갱신. 
                    GenericSingleton<UserInfo>.Instance.UpdateExploreInfo(data["exploredata"]);

                    // Empire members need raid data, so waiting stays set until the second reply.
                    // Other users refresh at once.
                    if (GenericSingleton<UserInfo>.Instance.empireno > 0L)
                    {
                        // 토벌전 정보 갱신
                        NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_explore_data");
                        network_waiting = true;
                    }
                    else
                    {
                        Refresh(false);
                    }
                }
                else
                {
                    // On failure only the waiting flag is cleared; the view keeps its cached data.
                    network_waiting = false;
                }
                break;
            // The raid data reply and the raid start reply carry the same fields, so one handler
            // serves both.
            case "get_empire_explore_data":
            case "empire_explore_start":
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;
                    // 토벌전 상태 갱신
                    GenericSingleton<UserInfo>.Instance.empire_explore_state = data["explore_state"].AsInt;

                    // The raw server end time is stored first, then converted to client time when
                    // positive. Zero or negative values become 0.
                    GenericSingleton<UserInfo>.Instance.empire_explore_endtime = data["explore_endtime"].AsInt;
                    if( GenericSingleton<UserInfo>.Instance.empire_explore_endtime > 0)
                        GenericSingleton<UserInfo>.Instance.empire_explore_endtime = GameManager.Instance.ServerTimeToClientTime(data["explore_endtime"].AsInt);
                    else
                        GenericSingleton<UserInfo>.Instance.empire_explore_endtime = 0;
                    
                    GenericSingleton<UserInfo>.Instance.empire_explore_stagecount = data["explore_stagecount"].AsInt;
                    GenericSingleton<UserInfo>.Instance.empire_explore_stageclearcount = data["explore_stageclearcount"].AsInt;
                    GenericSingleton<UserInfo>.Instance.empire_explore_rewarded_crystal = data["explore_rewarded_crystal"].AsInt;
                    GenericSingleton<UserInfo>.Instance.empire_explore_rewarded_gas = data["explore_rewarded_gas"].AsInt;
                    GenericSingleton<UserInfo>.Instance.empire_explore_rewarded_antimatter = data["explore_rewarded_antimatter"].AsInt;
                    GenericSingleton<UserInfo>.Instance.empire_explore_stage_playcount = data["explore_stage_playcount"].AsInt;

                    // 토벌전 정보 갱신
                    GenericSingleton<UserInfo>.Instance.UpdateEmpireExploreInfo(data["empireexploredata"]);

                    // Refreshes before the start message, so the new state is visible when the
                    // toast appears.
                    Refresh(false);

                    if(order == "empire_explore_start")
                        UIManager.Instance.ShowInstantMessage("토벌전을 시작하였습니다", 2);
                }
                else
                {
                    network_waiting = false;
                    // Error codes only get messages for a start request: -1 tells the user they
                    // lack permission, and -2 tells them to wait. Other failures are silent.
                    int ret = data["ret"].AsInt;
                    if (order == "empire_explore_start")
                    {
                        if(ret == -1)
                            UIManager.Instance.ShowInstantMessage("토벌전을 시작할 권한이 없습니다.\n제국의 황제나 총리에게 토벌전 시작을 문의해보세요.", 2);
                        else if (ret == -2)
                            UIManager.Instance.ShowInstantMessage("지금은 시작할 수 없습니다.\n시작 가능할 때까지 기다려 주세요.", 2);
                    }
                }
                break;
            default:
                // Any other order falls through to the shared popup handler.
                base.ProcessNetworkMessage(order, data);
                break;
        }
    }

    public override void UpdateCallback()
    {
        if (opened_exploreid > 0)
        {
            // 토벌전 갱신
            if (exploreRefreshTimer == 0f || (exploreRefreshTimer + 1f) < Time.time)
            {
                exploreRefreshTimer = Time.time;

                if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 0)
                {
                    lbRemainTimeTimer.text = "시작 가능";
                    btnExploreStart.gameObject.SetActive(true);
                }
                else
                {
                    string timeStr = string.Empty;

                    if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 1)
                        timeStr = "{0} 후 종료";
                    else if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 2)
                        timeStr = "{0} 후 시작 가능";

                    int sec = (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.empire_explore_endtime) - DateTime.Now).TotalSeconds;

                    if (sec < 0)
                        sec = 0;

                    lbRemainTimeTimer.text = string.Format(timeStr, GameUtils.SecondsToTimeString(sec));
                    btnExploreStart.gameObject.SetActive(false);

                }
            }
        }


        // 보상 설명 표시 제거.
        if (showRewardInfoTimer > 0 && (showRewardInfoTimer + 5f) < Time.time)
        {
            showRewardInfoTimer = 0f;
            spRewardToolTip.gameObject.SetActive(false);
        }
    }

    public void OnClickBackButton()
    {
        // Returns to the category list without a full Refresh. The space view stays alive for
        // reuse.
        opened_exploreid = 0;
        btnBack.gameObject.SetActive(false);
        svCategory.gameObject.SetActive(true);
        objStages.SetActive(false);
        // Closes a stage detail popup only when one exists and is active.
        GameObject stagePopup = UIManager.Instance.GetInstantPanelPopup("UI", "ExploreStagePopup", false);
        if (stagePopup != null && stagePopup.activeInHierarchy)
        {
            GameObject.Destroy(stagePopup);
        }

        SoundManager.Instance.PlayUISound("일반 취소 효과음");
    }

    public override void OnClose()
    {
        // The base close hides the popup and removes it from the scene before any open stage popup
        // is destroyed.
        base.OnClose();

        GameObject stagePopup = UIManager.Instance.GetInstantPanelPopup("UI", "ExploreStagePopup", false);
        if (stagePopup != null && stagePopup.activeInHierarchy)
        {
            GameObject.Destroy(stagePopup);
        }
    }

    /// <summary>
    /// Entry point used by a category button to open that explore's stages.
    /// </summary>
    public void ShowStages(int exploreid)
    {
        opened_exploreid = exploreid;
        Refresh(false);
    }

    public void OnClickRewardInfo()
    {
        // Stores the open time so UpdateCallback can hide the tooltip 5 seconds later.
        showRewardInfoTimer = Time.time;
        spRewardToolTip.gameObject.SetActive(true);

        lbRewardToolTipDesc.text = "[999999]최종 보상은 참여한 스테이지 보상의 10%이며, 여기에 제국원들이 승리한 스테이지 수가 곱해집니다.[-]";
    }

    public void OnClickExploreStart()
    {
        if (opened_exploreid > 0)
        {
            // 토벌전 시작.
            GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
            if (obj != null)
            {
                string msg = "제국 토벌전을 시작합니다. 토벌전은 24시간 동안 진행되고 24시간의 휴식이 주어집니다. 제국원들과 협동하여 최대한 많은 스테이지를 완료하세요.";

                // The confirm popup calls OnClickExploreStartOk on this object by name when
                // accepted.
                obj.GetComponent<OkCancelPopup>().Init(this.gameObject, "OnClickExploreStartOk", null, msg);
                obj.SetActive(true);
            }
        }
    }

    public void OnClickExploreStartOk()
    {
        // Ignored while any request is pending, so repeated taps send a single start request.
        if (!network_waiting)
        {
            WWWForm form = new WWWForm();
            form.AddField("exploreid", opened_exploreid);
            NetworkManager.Instance.SendPacketToLoginServer(this, "empire_explore_start", form);
            network_waiting = true;
        }
    }

    public void OnClickProgressInfo()
    {
        // Opens the raid progress detail popup.
        GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "EmpireExploreInfoPopup", true);
        obj.SetActive(true);
        obj.GetComponent<EmpireExploreInfoPopup>().Init();
    }
}
