/*
 * Runs a full-screen empire popup that switches between intro, create, join and chat pages by a
 * mode string. Refresh shows the page for the current mode and fills it from cached fields. Init
 * picks the starting mode from the user's empire number, and after a short delay NetworkInit asks
 * the login server for either empire info or empire status. ProcessNetworkMessage stores each
 * reply in fields and in the shared UserInfo singleton, sets the mode, then calls Refresh. The
 * reply data includes the empire number, mark, notice, ministers, explore progress and new
 * messages. While the chat page is shown, UpdateCallback polls status every five seconds and
 * updates the explore countdown each second; network_waiting stops a poll from starting while a
 * request is outstanding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

//제국 채팅
public class PopupEmpireChat : PopupFullscreen
{
    public UILabel lbTitle;

    public UIButton btnBack;
    public EmpireMark empireMark;
    public UILabel lbEmpireName;
    public UILabel lbEmpireMemberCount;
    public UISprite spEmpireNew;
    public UILabel lbEmpireNewLabel;

    public GameObject objIntroPage;
    public GameObject objCreatePage;
    public GameObject objJoinPage;
    public GameObject objChatPage;

    public UILabel lbIntroPageBtnCreateTitle;
    public UILabel lbIntroPageBtnCreateSubTitle;
    public UILabel lbIntroPageBtnJoinTitle;
    public UILabel lbIntroPageBtnJoinSubTitle;
    public UILabel lbIntroPageDesc;

    public InputLabel inputLabelCreatePageEmpireName;
    public InputLabel inputLabelCreatePageEmpireIntroduce;
    public EmpireMark empireMarkCreatePage;

    public UIScrollView scrollViewEmpireList;
    public UIScrollView scrollViewMessage;
    public InputLabel inputLabelJoinPageEmpireSearch;

    public InputLabel inputEmpireNotice;
    public InputLabel inputLabelChat;
    public UIButton btnChangeNotice;

    public UILabel lbExploreTime;
    public UILabel lbExploreProgress;

    /// <summary>
    /// Toggled by OnClickChangeNotice: when false, the next click opens the notice input for
    /// editing; when true, the next click submits it. SetEmpireNotice sets it back to false, but
    /// only when the user has an empire.
    /// </summary>
    bool editEmpireNotice = false;

    /// <summary>
    /// Account numbers parsed from the last info reply. They are used to tag chat messages sent by
    /// ministers and to set iam_minister.
    /// </summary>
    List<long> ministers = new List<long>();
    /// <summary>
    /// Role flags for the local account, recomputed on each info reply. Refresh reads them to show
    /// the notice button and to choose which notify counters light the NEW badge.
    /// </summary>
    bool iam_emperor = false;
    bool iam_minister = false;
    /// <summary>
    /// Emperor's account number from the last info reply, compared with each chat message's
    /// accountno.
    /// </summary>
    long emperor;
    /// <summary>
    /// Mark values. They drive the header mark in chat and also hold the mark chosen on the create
    /// page through SetEmpireMark, which OnClickEmpireCreateNow validates and sends. A zero shape
    /// or pattern counts as no mark chosen.
    /// </summary>
    public int mark_shape = 0;
    public int mark_shape_color = 0;
    public int mark_pattern = 0;
    public int mark_pattern_color = 0;

    /// <summary>
    /// Raw reply arrays: the empire list for the join page; the batch of new chat messages not yet
    /// turned into panels; and the war reports handed to each message panel.
    /// </summary>
    JSONNode empirelistdata;
    JSONNode messages;
    JSONNode warreports;

    /// <summary>
    /// Chat layout: panels stack downward from y 165. last_message_y_add holds the running offset,
    /// which is zero or negative and equals minus the sum of the panel heights placed so far.
    /// </summary>
    int last_message_y_start = 165;
    /// <summary>
    /// Highest message number already shown. It is sent with info, message and report requests so
    /// the server can return only newer messages.
    /// </summary>
    long last_messageno = 0;
    int last_message_y_add = 0;
    /// <summary>
    /// Message panels in display order, oldest first. Once there are more than 100, the oldest is
    /// recycled instead of a new one being created.
    /// </summary>
    List<EmpireChatMessagePanel> empireChatMessagePanels = new List<EmpireChatMessagePanel>();
    /// <summary>
    /// Time.time of the last status poll; 0 makes the next update poll at once.
    /// </summary>
    float chatRefreshTimer = 0f;
    /// <summary>
    /// When true, the next chat Refresh springs the view to the newest message even if the user had
    /// scrolled back. It is set by Init and by sending a message or report, and cleared once the
    /// spring starts.
    /// </summary>
    bool forceScroll = true;

    /// <summary>
    /// Time.time of the last explore countdown update; 0 makes the next update run at once.
    /// </summary>
    float exploreRefreshTimer= 0;
    /// <summary>
    /// Current page. Refresh handles none, intro, create, join and chat; any other value hides
    /// every page.
    /// </summary>
    public string mode = "none";

    /// <summary>
    /// With an empire, mode starts as none, so nothing shows until a reply switches to chat.
    /// Without one, the intro page shows at once. Refresh runs before Show so the page state is
    /// already set when the popup appears.
    /// </summary>
    public void Init()
    {
        InitPopup();

        if(GenericSingleton<UserInfo>.Instance.empireno > 0)
        {
            mode = "none";
        } else
        {
            mode = "intro";
        }

        forceScroll = true;
        Refresh(true);
        if (!IsShow())
            Show();

        StartCoroutine(NetworkInit());

    }

    /// <summary>
    /// Waits 0.2 seconds, then sends one request. If the user belongs to an empire it sends
    /// get_empire_info with empireno and last_messageno; otherwise it sends get_empire_status with
    /// no form. Both replies are handled in ProcessNetworkMessage.
    /// </summary>
    IEnumerator NetworkInit()
    {
        yield return new WaitForSeconds(0.2f);

        if (GenericSingleton<UserInfo>.Instance.empireno > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("empireno", GenericSingleton<UserInfo>.Instance.empireno.ToString());
            form.AddField("last_messageno", last_messageno.ToString());
            NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_info", form);
            // Holds off the periodic status poll in UpdateCallback until a reply clears the flag.
            network_waiting = true;
        } else
        {
            NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_status", null);
            network_waiting = true;
        }
    }

    /// <summary>
    /// Shows only the widgets for the current mode and fills them from fields. resetPosition
    /// chooses between snapping scroll views back to their start and keeping the current scroll.
    /// Does nothing while trContext is null.
    /// </summary>
    public void Refresh(bool resetPosition)
    {
        if (trContext != null)
        {

            // Hides the header and every page. This is the state while a user who already has an
            // empire waits for the first reply.
            if (mode == "none")
            {
                lbTitle.gameObject.SetActive(false);
                btnBack.gameObject.SetActive(false);
                empireMark.gameObject.SetActive(false);
                lbEmpireName.gameObject.SetActive(false);
                objIntroPage.SetActive(false);
                objCreatePage.SetActive(false);
                objJoinPage.SetActive(false);
                objChatPage.SetActive(false);
            }

            else if (mode == "intro")
            {
                lbTitle.gameObject.SetActive(true);
                lbTitle.text = "제국";
                btnBack.gameObject.SetActive(false);
                empireMark.gameObject.SetActive(false);
                lbEmpireName.gameObject.SetActive(false);
                objIntroPage.SetActive(true);
                objCreatePage.SetActive(false);
                objJoinPage.SetActive(false);
                objChatPage.SetActive(false);
            }

            else if (mode == "create")
            {
                lbTitle.gameObject.SetActive(true);
                lbTitle.text = "제국 생성";
                btnBack.gameObject.SetActive(true);
                empireMark.gameObject.SetActive(false);
                lbEmpireName.gameObject.SetActive(false);
                objIntroPage.SetActive(false);
                objCreatePage.SetActive(true);
                objJoinPage.SetActive(false);
                objChatPage.SetActive(false);
            }

            else if (mode == "join")
            {
                lbTitle.gameObject.SetActive(true);
                lbTitle.text = "제국 가입";
                btnBack.gameObject.SetActive(true);
                empireMark.gameObject.SetActive(false);
                lbEmpireName.gameObject.SetActive(false);
                objIntroPage.SetActive(false);
                objCreatePage.SetActive(false);
                objJoinPage.SetActive(true);
                objChatPage.SetActive(false);

                // Existing list panels are reused. All are hidden first; panel i is then reused
                // for entry i, and new panels are created only for entries beyond those already
                // present. Example: with 3 existing panels and 5 entries, 3 are reused and 2 are
                // created; with 2 entries, the third panel stays hidden.
                var arr = scrollViewEmpireList.GetComponentsInChildren<PopupEmpireChatEmpirePanel>(true);
                for (int i = 0, max = arr.Length; i < max; i++)
                {
                    arr[i].gameObject.SetActive(false);
                }

                // 1-based position passed to each panel, which uses it to set its vertical slot.
                int idx = 0;

                if (empirelistdata != null)
                {
                    var arr2 = empirelistdata.AsArray;
                    for (int i = 0; i < arr2.Count; i++)
                    {
                        var node = arr2[i];

                        idx++;
                        if (i < arr.Length)
                        {
                            arr[i].gameObject.SetActive(true);
                            arr[i].Init(this, node, idx);
                        }
                        else
                        {
                            var copy = ResourceManager.Instance.CreateObject("UI", "PopupEmpireChatEmpirePanel", scrollViewEmpireList.gameObject, false);
                            var controller = copy.GetComponent<PopupEmpireChatEmpirePanel>();
                            controller.Init(this, node, idx);
                        }
                    }
                }

                // ResetPosition returns the list to its start when resetPosition is true;
                // otherwise UpdatePositionForce keeps the current scroll.
                if (resetPosition)
                {
                    scrollViewEmpireList.ResetPosition();
                }
                else
                {
                    scrollViewEmpireList.UpdatePositionForce();
                }
            }

            else if (mode == "chat")
            {
                lbTitle.gameObject.SetActive(false);
                btnBack.gameObject.SetActive(false);
                empireMark.gameObject.SetActive(true);
                lbEmpireName.gameObject.SetActive(true);
                objIntroPage.SetActive(false);
                objCreatePage.SetActive(false);
                objJoinPage.SetActive(false);
                objChatPage.SetActive(true);


                // The emperor and ministers get the notice button, and their NEW badge also lights
                // for notify_applyer. Other members see the badge only for notify_newbie.
                if (iam_emperor || iam_minister)
                {
                    btnChangeNotice.gameObject.SetActive(true);
                    if (GenericSingleton<UserInfo>.Instance.notify_newbie > 0 || GenericSingleton<UserInfo>.Instance.notify_applyer > 0)
                    {
                        spEmpireNew.gameObject.SetActive(true);
                        lbEmpireNewLabel.text = "NEW";
                    } else
                    {
                        spEmpireNew.gameObject.SetActive(false);
                    }
                }
                else
                {
                    btnChangeNotice.gameObject.SetActive(false);
                    if (GenericSingleton<UserInfo>.Instance.notify_newbie > 0)
                    {
                        spEmpireNew.gameObject.SetActive(true);
                        lbEmpireNewLabel.text = "NEW";

                    }
                    else
                    {
                        spEmpireNew.gameObject.SetActive(false);
                    }
                }
                // Redraws the header mark from the current mark fields.
                empireMark.Init(mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);

                // explore_state 0 shows a ready text. States 1 and 2 pick a countdown format, one
                // for time until the end and one for time until the next start. Any other state
                // leaves the format empty, so the label comes out blank.
                if(GenericSingleton<UserInfo>.Instance.empire_explore_state == 0)
                {
                    lbExploreTime.text = "시작 가능";
                }
                else
                {
                    String messageFormat = String.Empty;
                    if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 1) messageFormat = "{0} 후 종료";
                    else if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 2) messageFormat = "{0} 후 시작 가능";

                    // Remaining seconds equal the stored end time, turned into a DateTime by
                    // GameUtils.ToDateTime, minus the local now. The value is clamped at 0, so an
                    // end time that has passed shows zero rather than a negative count.
                    int restSecond = (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.empire_explore_endtime) - System.DateTime.Now).TotalSeconds;
                    if (restSecond < 0) restSecond = 0;
                    lbExploreTime.text = String.Format(messageFormat, GameUtils.SecondsToTimeString(restSecond, true));
                }
                // Shows cleared stages over total stages, for example 3 / 10.
                lbExploreProgress.text = GenericSingleton<UserInfo>.Instance.empire_explore_stageclearcount + " / " + GenericSingleton<UserInfo>.Instance.empire_explore_stagecount;

                {
                    // messages is non-null only after a status-type reply, so refreshes without
                    // new data skip all panel work.
                    if (messages != null)
                    {
                        bool isEmperor = false;
                        bool isMinister = false;

                        var arr = messages.AsArray;
                        for (int i = 0; i < arr.Count; i++)
                        {
                            var node = arr[i];

                            isEmperor = false;
                            isMinister = false;

                            // Accepts a message only if its number is above last_messageno, then
                            // raises last_messageno to it. Messages already shown are therefore
                            // not added again. Within one batch, a message numbered below one
                            // already accepted is also skipped.
                            if (node["messageno"].AsLong > last_messageno)
                            {
                                last_messageno = node["messageno"].AsLong;

                                // The emperor check comes first; ministers are scanned only for
                                // senders who are not the emperor.
                                if (node["accountno"].AsLong == emperor)
                                {
                                    isEmperor = true;
                                }
                                else
                                {
                                    for (int k = 0; k < ministers.Count; k++)
                                    {
                                        if (node["accountno"].AsLong == ministers[k])
                                        {
                                            isMinister = true;
                                            break;
                                        }
                                    }
                                }

                                // With more than 100 panels, the oldest panel is reinitialised for
                                // the new message and moved to the end. The count stays at 101,
                                // while the y offset keeps decreasing.
                                if (empireChatMessagePanels.Count > 100)
                                {
                                    var controller = empireChatMessagePanels[0];
                                    // Each panel goes at 165 plus the running offset, then the
                                    // offset drops by the panel's height. Example: heights 40 then
                                    // 60 place panels at y 165 and y 125 and leave the offset at
                                    // -100.
                                    controller.Init(node, isEmperor, isMinister, last_message_y_start + last_message_y_add, warreports);

                                    last_message_y_add -= controller.GetHeight();
                                    empireChatMessagePanels.RemoveAt(0);
                                    empireChatMessagePanels.Add(controller);
                                }
                                else
                                {
                                    var copy = ResourceManager.Instance.CreateObject("UI", "EmpireChatMessagePanel", scrollViewMessage.gameObject, false);
                                    var controller = copy.GetComponent<EmpireChatMessagePanel>();
                                    controller.Init(node, isEmperor, isMinister, last_message_y_start + last_message_y_add, warreports);

                                    last_message_y_add -= controller.GetHeight();
                                    empireChatMessagePanels.Add(controller);
                                }
                            }
                        }

                        // Clears the batch so a later Refresh without new data does not process it
                        // again.
                        messages = null;
                        // Every panel updates its time display, not only the newly added ones.
                        for (int i = 0, max = empireChatMessagePanels.Count; i < max; i++)
                        {
                            empireChatMessagePanels[i].RefreshTime();
                        }


                        if (resetPosition)
                        {
                            scrollViewMessage.ResetPosition();
                        }
                        else
                        {
                            // Target scroll: the content height is -last_message_y_add, and the
                            // limit is the clip height minus 20. Example: a clip height of 400
                            // gives a limit of 380. Content of 500 gives y 120, showing the
                            // bottom; content of 300 fits, so y is 0.
                            Vector3 p = scrollViewMessage.transform.localPosition;
                            float limitHeight = scrollViewMessage.GetComponent<UIPanel>().baseClipRegion.w - 20f;
                            if ((-last_message_y_add) > limitHeight)
                            {
                                p.y = (-last_message_y_add) - limitHeight;
                            }
                            else
                            {
                                p.y = 0;
                            }


                            // Springs to the target only when forced or when the target is below
                            // the current y plus 20. A user who has scrolled back more than 20
                            // units toward older messages is left where they are.
                            if (forceScroll || p.y < (scrollViewMessage.transform.localPosition.y + 20))
                            {
                                forceScroll = false;
                                SpringPanel.Begin(scrollViewMessage.gameObject, p, 13f);
                            }
                        }
                    }
                }
            }

            else
            {
                lbTitle.gameObject.SetActive(false);
                btnBack.gameObject.SetActive(false);
                empireMark.gameObject.SetActive(false);
                lbEmpireName.gameObject.SetActive(false);
                objIntroPage.SetActive(false);
                objCreatePage.SetActive(false);
                objJoinPage.SetActive(false);
                objChatPage.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs two independent timers, both only in chat mode.
    /// </summary>
    public override void UpdateCallback()
    {
        // Polls status at most every 5 seconds, only while the popup is shown and no request is
        // outstanding; a zero timer polls at once.
        if (IsShow() && mode == "chat" && network_waiting == false)
        {
            if (chatRefreshTimer == 0 || chatRefreshTimer + 5 < Time.time)
            {
                chatRefreshTimer = Time.time;
                NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_status", null, false);
                network_waiting = true;
            }
        }

        // Updates only the explore countdown, once per second, with the same logic as Refresh, so
        // the countdown keeps moving between server replies. This part does not check IsShow.
        if (mode == "chat")
        {
            if (exploreRefreshTimer == 0 || exploreRefreshTimer + 1 < Time.time)
            {
                exploreRefreshTimer = Time.time;

                if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 0)
                {
                    lbExploreTime.text = "시작 가능";
                }
                else
                {
                    String messageFormat = String.Empty;
                    if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 1) messageFormat = "{0} 후 종료";
                    else if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 2) messageFormat = "{0} 후 시작 가능";

                    int restSecond = (int)(GameUtils.ToDateTime(GenericSingleton<UserInfo>.Instance.empire_explore_endtime) - System.DateTime.Now).TotalSeconds;
                    if (restSecond < 0) restSecond = 0;
                    lbExploreTime.text = String.Format(messageFormat, GameUtils.SecondsToTimeString(restSecond, true));
                }
            }
        }
    }

    /// <summary>
    /// Dispatches replies by order name. Each handled branch clears network_waiting, and unhandled
    /// orders go to the base class.
    /// </summary>
    public override void ProcessNetworkMessage(string order, JSONNode data)
    {
        switch (order)
        {
            // Info, create and set-notice replies carry full empire data and share this handling.
            case "get_empire_info":
            case "create_empire":
            case "set_empire_notice":
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;
                    // The server's empire number replaces the cached one. A value of 0 means no
                    // empire: mode returns to intro and chat panels are cleared, while any nonzero
                    // value selects chat.
                    GenericSingleton<UserInfo>.Instance.empireno = data["empireno"].AsLong;

                    if (GenericSingleton<UserInfo>.Instance.empireno == 0)
                    {
                        mode = "intro";
                        ResetMessages();
                    }

                    if (order == "set_empire_notice")
                    {
                        UIManager.Instance.ShowInstantMessage("공지를 변경하였습니다.");
                    }

                    if (GenericSingleton<UserInfo>.Instance.empireno != 0)
                    {
                        mode = "chat";
                    }


                    lbEmpireName.text = data["empirename"].Value + " ( ";
                    // The member count is shown against a fixed capacity of 20.
                    lbEmpireMemberCount.text = data["membercount"].AsInt + " / 20 ";
                    mark_shape = data["mark_shape"].AsInt;
                    mark_shape_color = data["mark_shape_color"].AsInt;
                    mark_pattern = data["mark_pattern"].AsInt;
                    mark_pattern_color = data["mark_pattern_color"].AsInt;

                    // Treats a null value, an empty string and the literal text null all as no
                    // notice.
                    if (data["empirenotice"].Value != null && data["empirenotice"].Value != String.Empty && data["empirenotice"].Value != "null")
                    {
                        inputEmpireNotice.mInput.value = data["empirenotice"].Value;
                    }
                    else
                    {
                        inputEmpireNotice.mInput.value = String.Empty;
                    }

                    GenericSingleton<UserInfo>.Instance.empire_explore_state = data["explore_state"].AsInt;
                    // A positive explore end time is converted from server time to client time; 0
                    // stays 0, meaning no end time.
                    GenericSingleton<UserInfo>.Instance.empire_explore_endtime = data["explore_endtime"].AsInt;
                    if (GenericSingleton<UserInfo>.Instance.empire_explore_endtime > 0)
                    {
                        GenericSingleton<UserInfo>.Instance.empire_explore_endtime = GameManager.Instance.ServerTimeToClientTime(data["explore_endtime"].AsInt);
                    }
                    else
                    {
                        GenericSingleton<UserInfo>.Instance.empire_explore_endtime = 0;
                    }
                    GenericSingleton<UserInfo>.Instance.empire_explore_stagecount = data["explore_stagecount"].AsInt;
                    GenericSingleton<UserInfo>.Instance.empire_explore_stageclearcount = data["explore_stageclearcount"].AsInt;

                    ministers.Clear();
                    // ministers arrives as a brace-wrapped, comma-separated list such as {12,34}.
                    // The braces are trimmed, the text is split on commas, and empty or null parts
                    // are skipped, so {} yields no ministers. long.Parse throws on any part that
                    // is not numeric.
                    if (data["ministers"] != null && data["ministers"] != "null")
                    {
                        string[] tempArr = data["ministers"].Value.TrimStart('{').TrimEnd('}').Split(',');
                        for (int i = 0; i < tempArr.Length; i++)
                        {
                            if (tempArr[i] != null && tempArr[i] != String.Empty && tempArr[i] != "null")
                            {
                                ministers.Add(long.Parse(tempArr[i]));
                            }
                        }
                    }

                    // Both role flags are reset before being recomputed, so losing a role takes
                    // effect on the next reply.
                    iam_emperor = false;
                    iam_minister = false;
                    emperor = data["emperor"].AsLong;
                    if (GenericSingleton<UserInfo>.Instance.accountno == emperor)
                    {
                        iam_emperor = true;
                    }
                    else
                    {
                        for (int i = 0; i < ministers.Count; i++)
                        {
                            if (ministers[i] == GenericSingleton<UserInfo>.Instance.accountno)
                            {
                                iam_minister = true;
                                break;
                            }
                        }
                    }

                    // false keeps the current scroll positions instead of resetting them.
                    Refresh(false);
                }
                else
                {
                    // ret -2 and -3 each show their own instant message. ret 0 is treated as
                    // having no empire and returns to intro. Any other non-positive value changes
                    // nothing beyond clearing the wait.
                    network_waiting = false;

                    int ret = data["ret"].AsInt;
                    if (ret == -2)
                    {
                        UIManager.Instance.ShowInstantMessage("제국명과 소개글에는 금지어를 사용할 수 없습니다.");
                    }
                    else if (ret == -3)
                    {
                        UIManager.Instance.ShowInstantMessage("이미 사용중인 제국명입니다.");
                    } else if (ret == 0)
                    {
                        GenericSingleton<UserInfo>.Instance.empireno = 0;
                        mode = "intro";
                        ResetMessages();
                        Refresh(false);
                    }
                }
                break;

            // Status, send-message and send-report replies share this handling: they update
            // membership and collect new messages and war reports.
            case "get_empire_status":
            case "send_empire_message":
            case "send_empire_report":
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;

                    // Both branches store the reply's empire number. The else branch also detects
                    // a user who has just gained an empire; for a status reply only, it requests
                    // full info so the header, mark and roles get filled.
                    if (GenericSingleton<UserInfo>.Instance.empireno > 0)
                    {
                        GenericSingleton<UserInfo>.Instance.empireno = data["empireno"].AsLong;
                    }
                    else
                    {
                        GenericSingleton<UserInfo>.Instance.empireno = data["empireno"].AsLong;
                        if (GenericSingleton<UserInfo>.Instance.empireno > 0 && order == "get_empire_status")
                        {
                            WWWForm form = new WWWForm();
                            form.AddField("empireno", GenericSingleton<UserInfo>.Instance.empireno.ToString());
                            form.AddField("last_messageno", last_messageno.ToString());
                            NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_info", form);
                            network_waiting = true;
                        }
                    }

                    if (GenericSingleton<UserInfo>.Instance.empireno == 0)
                    {
                        mode = "intro";
                        ResetMessages();
                    }
                    else
                    {
                        mode = "chat";

                        // Clears the chat input only after the server accepted the message, so a
                        // failed send keeps the typed text.
                        if (order == "send_empire_message")
                        {
                            inputLabelChat.mInput.value = String.Empty;
                        }

                        // Stored for Refresh to turn into panels. warreports replaces the previous
                        // set on each reply.
                        messages = data["messages"];
                        warreports = data["warreports"];
                    }

                    Refresh(false);
                }
                else
                {
                    network_waiting = false;
                    int ret = data["ret"].AsInt;
                    if (ret == 0)
                    {
                        GenericSingleton<UserInfo>.Instance.empireno = 0;
                        mode = "intro";
                        ResetMessages();
                        Refresh(false);
                    }
                }
                break;

            // Serves both the initial join list and search results. A failed reply only clears the
            // wait and keeps the old list.
            case "get_empire_list_info":
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;
                    empirelistdata = data["empirelistdata"];
                    Refresh(false);
                }
                else
                {
                    network_waiting = false;
                }
                break;
            // Sent by list panels, with this popup as the reply receiver. -101 and -102 get their
            // own messages; any other failure goes to the scene's generic error display.
            case "empire_join_request":
                if (data["ret"].AsInt > 0)
                {
                    network_waiting = false;
                    UIManager.Instance.ShowInstantMessage("가입을 요청하였습니다. 제국장이 수락할 때까지 기다려 주세요.");
                }
                else
                {
                    network_waiting = false;
                    int ret = data["ret"].AsInt;
                    if (ret == -101)
                    {
                        UIManager.Instance.ShowInstantMessage("이미 가입을 요청한 제국입니다.");
                    }
                    else if (ret == -102)
                    {
                        UIManager.Instance.ShowInstantMessage("가입을 요청할 수 없습니다.\n해당 제국에 가입을 요청한 통치자의 수가 너무 많습니다.");
                    }
                    else
                    {
                        UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
                    }
                }
                break;

            default:
                base.ProcessNetworkMessage(order, data);
                break;
        }
    }

    public void OnClickEmpireCreate()
    {
        // Switches to the create page and focuses the name input. Refresh(true) then resets the
        // page layout.
        mode = "create";
        inputLabelCreatePageEmpireName.mInput.isSelected = true;
        Refresh(true);
        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }

    /// <summary>
    /// Shows the join page at once, filled from any cached list, then requests the full list
    /// without a search filter.
    /// </summary>
    public void OnClickEmpireJoin()
    {
        mode = "join";
        Refresh(true);
        NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_list_info", null);
        network_waiting = true;
        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
    }

    /// <summary>
    /// Opens the manage popup for the user's own empire, activating it first if it is hidden.
    /// </summary>
    public void OnClickEmpireInfo()
    {
        var popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireManage", true);
        if (popup.activeInHierarchy == false)
        {
            popup.SetActive(true);
        }

        popup.GetComponent<PopupEmpireManage>().Init(GenericSingleton<UserInfo>.Instance.empireno);
    }

    public void OnClickBackButton()
    {
        // Back returns from create or join to intro; in other modes it only refreshes.
        if (mode == "create" || mode == "join")
        {
            mode = "intro";
        }
        Refresh(true);
        SoundManager.Instance.PlayUISound("일반 취소 효과음");
    }

    /// <summary>
    /// Opens the mark setup modal and passes it this object. SetEmpireMark later reads the modal's
    /// chosen values.
    /// </summary>
    public void OnClickChangeMark()
    {
        var popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireMarkSetupModal", true);
        if (popup != null)
        {
            // These locals hide the same-named fields, so the modal starts from these preset
            // values rather than the current mark. The hex parse gives 16777215.
            int mark_shape = 1;
            int mark_shape_color = 0;
            int mark_pattern = 1;
            int mark_pattern_color = int.Parse("ffffff", System.Globalization.NumberStyles.HexNumber);

            popup.SetActive(true);
            popup.GetComponent<PopupEmpireMarkSetupModal>().Init(this.gameObject, mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);
        }
    }

    /// <summary>
    /// The first click enters edit mode by focusing the notice input; the second click submits and
    /// removes focus.
    /// </summary>
    public void OnClickChangeNotice()
    {
        if (editEmpireNotice == false)
        {
            inputEmpireNotice.mInput.isSelected = true;
            editEmpireNotice = true;
        }
        else
        {
            SetEmpireNotice();
            inputEmpireNotice.mInput.isSelected = false;
        }
    }

    /// <summary>
    /// Checks the notice length against the input's maxLength; if it is too long, a message is
    /// shown and nothing is sent. In both cases edit mode ends. Unlike the other requests, this one
    /// does not set network_waiting.
    /// </summary>
    public void SetEmpireNotice()
    {
        if (GenericSingleton<UserInfo>.Instance.empireno > 0)
        {
            if (inputEmpireNotice.mInput.value.Length > inputEmpireNotice.maxLength)
            {
                UIManager.Instance.ShowInstantMessage(String.Format("제국 공지는 최대 {0}글자 이내여야 합니다.", inputEmpireNotice.maxLength));
            }
            else
            {
                WWWForm form = new WWWForm();
                form.AddField("empirenotice", inputEmpireNotice.mInput.value);
                NetworkManager.Instance.SendPacketToLoginServer(this, "set_empire_notice", form);
            }

            editEmpireNotice = false;
        }
    }

    /// <summary>
    /// Runs checks in order, and the first failure shows its message and stops: name length min and
    /// max, intro max, player level of at least 10, a chosen mark with nonzero shape and pattern,
    /// and differing shape and pattern colors. create_empire is sent only when every check passes.
    /// Its reply goes through the info branch of ProcessNetworkMessage, which switches to chat on
    /// success.
    /// </summary>
    public void OnClickEmpireCreateNow()
    {
        if (inputLabelCreatePageEmpireName.mInput.value.Length < inputLabelCreatePageEmpireName.minLength)
        {
            UIManager.Instance.ShowInstantMessage(String.Format("제국명은 최소 {0}글자 이상이어야 합니다.", inputLabelCreatePageEmpireName.minLength));
        }
        else if (inputLabelCreatePageEmpireName.mInput.value.Length > inputLabelCreatePageEmpireName.maxLength)
        {
            UIManager.Instance.ShowInstantMessage(String.Format("제국명은 최대 {0}글자 이내여야 합니다.", inputLabelCreatePageEmpireName.maxLength));
        }
        else if (inputLabelCreatePageEmpireIntroduce.mInput.value.Length > inputLabelCreatePageEmpireIntroduce.maxLength)
        {
            UIManager.Instance.ShowInstantMessage(String.Format("제국 소개는 최대 {0}글자 이내여야 합니다.", inputLabelCreatePageEmpireIntroduce.maxLength));
        }
        else if (GenericSingleton<UserInfo>.Instance.userlevel < 10)
        {
            UIManager.Instance.ShowInstantMessage(String.Format("플레이어 레벨 {0} 이상에서 제국을 생성할 수 있습니다.", 10));
        }
        else if (mark_shape == 0 || mark_pattern == 0)
        {
            UIManager.Instance.ShowInstantMessage(String.Format("제국 마크를 선택해주세요"));
        }
        else if (mark_shape_color == mark_pattern_color)
        {
            UIManager.Instance.ShowInstantMessage(String.Format("제국 마크의 배경색과 문양색이 같습니다."));
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("empirename", inputLabelCreatePageEmpireName.mInput.value);
            form.AddField("empireintro", inputLabelCreatePageEmpireIntroduce.mInput.value);
            form.AddField("mark_shape", mark_shape);
            form.AddField("mark_shape_color", mark_shape_color);
            form.AddField("mark_pattern", mark_pattern);
            form.AddField("mark_pattern_color", mark_pattern_color);
            NetworkManager.Instance.SendPacketToLoginServer(this, "create_empire", form);
            network_waiting = true;
        }
    }

    /// <summary>
    /// Sends the search text as empirename. The reply replaces empirelistdata and the join list is
    /// redrawn.
    /// </summary>
    public void OnClickSearchEmpire()
    {
        WWWForm form = new WWWForm();
        form.AddField("empirename", inputLabelJoinPageEmpireSearch.mInput.value);
        NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_list_info", form);
        network_waiting = true;
    }

    /// <summary>
    /// Closes this popup before opening the explore popup.
    /// </summary>
    public void OnClickGotoExplore()
    {
        OnClose();
        GameManager.Instance.StartOpenPopupExplore(9000);
    }

    /// <summary>
    /// Opens the shared MessagePopup, activating it if hidden, and sets it up for sharing a report.
    /// </summary>
    public void OnClickShareReport()
    {
        var popup = UIManager.Instance.GetInstantPanelPopup("UI", "MessagePopup", true);
        if (popup.activeInHierarchy == false)
        {
            popup.SetActive(true);
        }

        popup.GetComponent<MessagePopup>().InitForShareReport();
    }

    /// <summary>
    /// Closes the message popup if it is open, then sends the report with last_messageno so the
    /// reply returns only newer messages. Resetting chatRefreshTimer postpones the next poll by 5
    /// seconds, and forceScroll makes the reply scroll to the bottom.
    /// </summary>
    public void SendReportMessage(long warsimno)
    {
        var warReportPopup = UIManager.Instance.GetInstantPanelPopup("UI", "MessagePopup", false);
        if (warReportPopup != null)
        {
            if (warReportPopup.activeInHierarchy == true)
            {
                warReportPopup.GetComponent<MessagePopup>().OnClose();
            }
        }

        WWWForm form = new WWWForm();
        form.AddField("last_messageno", last_messageno.ToString());
        form.AddField("warsimno", warsimno.ToString());
        NetworkManager.Instance.SendPacketToLoginServer(this, "send_empire_report", form);
        network_waiting = true;
        chatRefreshTimer = Time.time;
        forceScroll = true;
    }

    /// <summary>
    /// The message length must lie within the input's min and max. The input is cleared only when
    /// the send reply succeeds, and the timer and forceScroll work as in SendReportMessage.
    /// </summary>
    public void OnClickSendMessage()
    {
        if (inputLabelChat.mInput.value.Length < inputLabelChat.minLength)
        {
            UIManager.Instance.ShowInstantMessage(String.Format("메세지는 최소 {0}글자 이상이어야 합니다.", inputLabelChat.minLength));
        }
        else if (inputLabelChat.mInput.value.Length > inputLabelChat.maxLength)
        {
            UIManager.Instance.ShowInstantMessage(String.Format("메세지는 최대 {0}글자 이내여야 합니다.", inputLabelChat.maxLength));
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("last_messageno", last_messageno.ToString());
            form.AddField("message", inputLabelChat.mInput.value);
            NetworkManager.Instance.SendPacketToLoginServer(this, "send_empire_message", form);
            network_waiting = true;
            chatRefreshTimer = Time.time;
            forceScroll = true;
        }
    }

    /// <summary>
    /// Copies the mark chosen in the setup modal into the fields and previews it on the create
    /// page. OnClickEmpireCreateNow validates and sends these same fields. Does nothing if the
    /// modal is not found.
    /// </summary>
    public void SetEmpireMark()
    {
        var popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireMarkSetupModal", false);
        if (popup != null)
        {
            PopupEmpireMarkSetupModal empireMarkPopup = popup.GetComponent<PopupEmpireMarkSetupModal>();
            mark_shape = empireMarkPopup.mark_shape;
            mark_shape_color = empireMarkPopup.mark_shape_color;
            mark_pattern = empireMarkPopup.mark_pattern;
            mark_pattern_color = empireMarkPopup.mark_pattern_color;
            empireMarkCreatePage.Init(mark_shape, mark_shape_color, mark_pattern, mark_pattern_color);
        }
    }

    /// <summary>
    /// Clears chat state so the next empire starts fresh. Message numbering returns to 0 so all
    /// messages are accepted again, panels are destroyed, and the layout offset returns to the top.
    /// </summary>
    public void ResetMessages()
    {
        last_messageno = 0;
        last_message_y_add = 0;

        for (int i = 0, max = empireChatMessagePanels.Count; i < max; i++)
        {
            Destroy(empireChatMessagePanels[i].gameObject);
        }
        empireChatMessagePanels.Clear();

        // The empire list scroll view is switched off and back on.
        scrollViewEmpireList.gameObject.SetActive(false);
        scrollViewEmpireList.gameObject.SetActive(true);
    }
}
