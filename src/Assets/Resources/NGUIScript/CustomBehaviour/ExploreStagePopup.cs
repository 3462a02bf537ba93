/*
 * Shows one stage of an explore as a popup: Init fills the title, goal text, start-button colour
 * and reward labels from GameManager and UserInfo data, and sets cannot_start and empire_explore.
 * OnClickStart reads those two flags to pick a blocking message, a confirmation, or a direct
 * start. OnClickStartOk opens the attack entry popup with the stored exploreid and stageid. For
 * empire explores, Init also requests a play report from the login server. The reply comes back
 * through ProcessNetworkMessage into RefreshPlayReport, and ShowPlayReport switches between the
 * description and the report view.
 */
using UnityEngine;

public class ExploreStagePopup : NetworkMessageReceiver
{
	public UILabel lbTitle;
	public UILabel lbDesc;

	public UIButton btnInfo;
	public UILabel lbInfo;

	public UILabel lbResource0;
	public UILabel lbResource1;
	public UILabel lbResource2;
	public UISprite spResource0;
	public UISprite spResource1;
	public UISprite spResource2;

	public UILabel lbText1;
	public UILabel lbText2;

	public UIButton btnStart;
	public UILabel lbBtnStart;

	public GameObject objBgCover;
	public UIScrollView svPlayReport;

	/// <summary>
	/// Starts true so a stage whose data is missing or locked cannot be started.
	/// </summary>
	private bool cannot_start = true;

	private int exploreid;
	private int stageid;
	private bool empire_explore;

	/// <summary>
	/// Init does not reset this, so a reopened popup keeps the report or description view it last
	/// showed.
	/// </summary>
	private bool showEmpirePlayReport;

	public void Init(int _exploreid, int _stageid)
	{
		exploreid = _exploreid;
		stageid = _stageid;

		cannot_start = true;
		empire_explore = false;

		if (GameManager.Instance.exploreInfos.ContainsKey(exploreid))
		{
			ExploreInfo exploreInfo = GameManager.Instance.exploreInfos[exploreid];

			// stageid is 1-based: stage 1 reads exploreStageInfos[0], and stage 0 or anything past
			// Count leaves every label unchanged.
			if (stageid > 0 && stageid <= exploreInfo.exploreStageInfos.Count)
			{
				ExploreStageInfo exploreStageInfo = exploreInfo.exploreStageInfos[stageid - 1];

				lbTitle.text = exploreStageInfo.stagename;

				string desc = string.Empty;
				desc = "목표:\n";
				desc += "[aeaeae]" + exploreStageInfo.stagedesc + "[-]";

				int reward_crystal = 0;
				int reward_gas = 0;
				int reward_antimatter = 0;

				if (exploreInfo.exploretype == "empire")
				{
					lbBtnStart.text = "[ffffff]시작[-]";

					// Empire data and battle info are keyed by the sum of the two ids; for
					// example, exploreid 100 and stageid 3 look up key 103.
					if (GenericSingleton<UserInfo>.Instance.empireExploresData.ContainsKey(exploreid + stageid))
					{
						UserEmpireExploreData uueData = GenericSingleton<UserInfo>.Instance.empireExploresData[exploreid + stageid];

						if (GameManager.Instance.exploreBattleInfos.ContainsKey(uueData.battleid))
						{
							ExploreBattleInfo exploreBattleinfo = GameManager.Instance.exploreBattleInfos[uueData.battleid];
							desc += "\n\n정보:\n";
							desc += "[aeaeae]" + exploreBattleinfo.battledesc + "[-]";
						}
					}

					// Empire stages can always be started from here and always show rewards; the
					// state and play-count checks are made later in OnClickStart.
					cannot_start = false;
					empire_explore = true;
					reward_crystal = exploreStageInfo.reward_crystal;
					reward_gas = exploreStageInfo.reward_gas;
					reward_antimatter = exploreStageInfo.reward_antimatter;

					WWWForm wwwForm = new WWWForm();
					wwwForm.AddField("exploreid", exploreid);
					wwwForm.AddField("stageid", stageid);

					// The reply arrives asynchronously in ProcessNetworkMessage and fills the
					// report scroll view.
					NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_explore_play_report", wwwForm);
				}
				else
				{
					int exploreBattleinfoId = exploreid + stageid;
					if (GameManager.Instance.exploreBattleInfos.ContainsKey(exploreBattleinfoId))
					{
						ExploreBattleInfo exploreBattleinfo = GameManager.Instance.exploreBattleInfos[exploreBattleinfoId];
						desc += "\n\n정보:\n";
						desc += "[aeaeae]" + exploreBattleinfo.battledesc + "[-]";
					}

					if (GenericSingleton<UserInfo>.Instance.exploresData.ContainsKey(exploreid))
					{
						// For example, with cleared_stageid 2, stage 3 gets a white label and can
						// start, while stage 4 stays red and blocked.
						if (stageid > (GenericSingleton<UserInfo>.Instance.exploresData[exploreid].cleared_stageid + 1))
						{
							lbBtnStart.text = "[ff0000]시작[-]";
						}
						else
						{
							lbBtnStart.text = "[ffffff]시작[-]";
							cannot_start = false;
						}

						// Rewards show only for stages not yet cleared: with cleared_stageid 2,
						// stage 2 shows 0 and stage 3 shows its rewards.
						if (stageid > GenericSingleton<UserInfo>.Instance.exploresData[exploreid].cleared_stageid)
						{
							reward_crystal = exploreStageInfo.reward_crystal;
							reward_gas = exploreStageInfo.reward_gas;
							reward_antimatter = exploreStageInfo.reward_antimatter;
						}
					}
				}

				lbDesc.text = desc;

				lbResource0.gameObject.SetActive(true);
				lbResource1.gameObject.SetActive(true);
				lbResource2.gameObject.SetActive(true);
				// Thousands separators, so 12345 shows as "12,345".
				lbResource0.text = string.Format("{0:#,##0}", reward_crystal);
				lbResource1.text = string.Format("{0:#,##0}", reward_gas);
				lbResource2.text = string.Format("{0:#,##0}", reward_antimatter);
				spResource0.spriteName = "icon_resoure2";
				spResource1.spriteName = "icon_resoure3";
				spResource2.spriteName = "icon_resoure4";
			}
		}

		// Reapplies the current view flag, so the info button and description visibility match
		// empire_explore.
		ShowPlayReport(showEmpirePlayReport);
	}

	public void OnClickStart()
	{
		// Blocked stages get a confirm popup instead of starting.
		if (cannot_start)
		{
			GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup");
			if (obj != null)
			{
				obj.SetActive(true);
				obj.GetComponent<ConfirmPopup>().Init(null, null, "스테이지를 시작할 수 없습니다.\n이전 스테이지를 완료하지 않았습니다.");
			}
		}
		else if (empire_explore)
		{
			// Empire starts are refused when empire_explore_state is 0 or 2, or when no plays
			// remain; each case gets its own message.
			if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 0)
			{
				GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup");
				if (obj != null)
				{
					obj.SetActive(true);
					obj.GetComponent<ConfirmPopup>().Init(null, null, "제국 토벌전이 시작되지 않았습니다.\n제국의 황제나 총리가 토벌전을 시작해야합니다.");
				}
			}
			else if (GenericSingleton<UserInfo>.Instance.empire_explore_state == 2)
			{
				GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup");
				if (obj != null)
				{
					obj.SetActive(true);
					obj.GetComponent<ConfirmPopup>().Init(null, null, "제국 토벌전의 참여 가능 시간이 아닙니다.\n휴식 기간이 종료된 후 토벌전을 개시해야 합니다.");
				}
			}
			else if (GenericSingleton<UserInfo>.Instance.empire_explore_stage_playcount == 0)
			{
				GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup");
				if (obj != null)
				{
					obj.SetActive(true);
					obj.GetComponent<ConfirmPopup>().Init(null, null, "제국 토벌전 참여 가능 횟수를 모두 사용하였습니다.");
				}
			}
			else
			{
				GameObject obj = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup");
				if (obj != null)
				{
					string title = string.Format("제국 토벌전을 진행합니다. 총 2회의 참여 기회가 있으며 전투 시작전에 퇴각시 참여 횟수는 사용되지 않습니다. (참여 가능 횟수 {0}번 남음)",
						GenericSingleton<UserInfo>.Instance.empire_explore_stage_playcount);
					// The OK button calls OnClickStartOk on this gameObject by method name, so
					// renaming that method breaks the confirmation.
					obj.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickStartOk", null, title);
					obj.SetActive(true);
				}
			}
		}
		else
		{
			OnClickStartOk();
		}
	}
	public void OnClickStartOk()
	{
		GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAttackEntry");
		if (obj != null)
		{
			obj.SetActive(true);
			obj.GetComponent<PopupAttackEntry>().Init(0, false, 0, exploreid, stageid);
		}
	}

	public void OnClickInfo()
	{
		ShowPlayReport(!showEmpirePlayReport);
	}

	/// <summary>
	/// Only empire stages offer the toggle button; other stages always show the description and
	/// hide the report cover.
	/// </summary>
	public void ShowPlayReport(bool _showEmpirePlayReport)
	{
		showEmpirePlayReport = _showEmpirePlayReport;

		if (empire_explore)
		{
			btnInfo.gameObject.SetActive(true);
			if (showEmpirePlayReport)
			{
				lbInfo.text = "정보";
				lbDesc.gameObject.SetActive(false);
				objBgCover.gameObject.SetActive(true);
			}
			else
			{
				lbInfo.text = "도전기록";
				lbDesc.gameObject.SetActive(true);
				objBgCover.gameObject.SetActive(false);
			}
		}
		else
		{
			btnInfo.gameObject.SetActive(false);
			lbDesc.gameObject.SetActive(true);
			objBgCover.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Does nothing on a null node. Otherwise it hides every existing report panel, then reuses
	/// them by index and creates new panels when the array has more entries.
	/// </summary>
	public void RefreshPlayReport(SimpleJSON.JSONNode reportdata = null)
	{
		if (reportdata != null)
		{
			EmpireExploreStagePlayReportPanel[] aivs = svPlayReport.GetComponentsInChildren<EmpireExploreStagePlayReportPanel>(true);
			for (int i = 0, count = aivs.Length; i < count; i++)
			{
				aivs[i].gameObject.SetActive(false);
			}

			// A JSON null, or a value of "null", leaves every panel hidden.
			if (reportdata.Value != null && reportdata.Value != "null")
			{
				SimpleJSON.JSONArray arr = reportdata.AsArray;
				for (int i = 0; i < arr.Count; i++)
				{
					SimpleJSON.JSONNode data = arr[i];

					if (i < aivs.Length)
					{
						aivs[i].gameObject.SetActive(true);
						aivs[i].Init(data, i, exploreid + stageid);
					}
					else
					{
						GameObject obj = ResourceManager.Instance.CreateObject("UI", "EmpireExploreStagePlayReportPanel", svPlayReport.gameObject);
						obj.GetComponent<EmpireExploreStagePlayReportPanel>().Init(data, i, exploreid + stageid);
					}
				}
			}
		}
	}

	public override void ProcessNetworkMessage(string order, SimpleJSON.JSONNode data)
	{
		switch (order)
		{
			case "get_empire_explore_play_report":
				{
					RefreshPlayReport(data["reportdata"]);
				}
				break;
			default:
				{
					base.ProcessNetworkMessage(order, data);
				}
				break;
		}
	}
}
