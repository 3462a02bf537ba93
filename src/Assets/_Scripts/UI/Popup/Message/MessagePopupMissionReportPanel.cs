/*
 * Turns one JSON report into a row: places it by its index, shows the time since the report's
 * regdate, looks up the mission and result text in GameManager.missionInfos, and formats the three
 * reward counts.
 */
using UnityEngine;
using System;
using SimpleJSON;

// 메세지 팝업의 임무 보고 한 줄. 임무 이름과 결과는 mission 테이블(MissionInfo/MissionResultInfo)에서 찾는다.
public class MessagePopupMissionReportPanel : MonoBehaviour
{
	public UILabel lbTitle;
	public UILabel lbResult;
	public UILabel lbResultMsg;
	public UILabel lbRegTime;
	public UILabel lbCrystalNum;
	public UILabel lbGasNum;
	public UILabel lbAntimatterNum;

	private long reportno = 0;
	private int regdate = 0;

	public void Init(JSONNode report, int _report_idx)
	{
		// Rows are 160 units apart, starting at y = -30 for index 1, so index 3 sits at y = 290.
		transform.localPosition = new Vector3(0.0f, -30.0f + 160.0f * (_report_idx - 1), 0.0f);

		reportno = report["reportno"].AsLong;

		if (report["regdate"].AsInt > 0)
		{
			regdate = GameManager.Instance.ServerTimeToClientTime(report["regdate"].AsInt);
		}
		else
		{
			regdate = 0;
		}

		int gap = (int)(DateTime.Now - GameUtils.ToDateTime(regdate)).TotalSeconds;
		// The gap is clamped so a regdate ahead of the local clock shows as zero, not negative.
		if (gap < 0) gap = 0;

		int mission_type = report["mission_type"].AsInt;
		int resultno = report["resultno"].AsInt;

		// The labels are cleared first, so a mission_type or resultno missing from the tables
		// leaves them blank.
		lbTitle.text = string.Empty;
		lbResult.text = string.Empty;
		lbResultMsg.text = string.Empty;
		if (GameManager.Instance.missionInfos.ContainsKey(mission_type))
		{
			MissionInfo missionInfo = GameManager.Instance.missionInfos[mission_type];
			lbTitle.text = missionInfo.mission_name;
			if (missionInfo.missionResultInfos.ContainsKey(resultno))
			{
				MissionResultInfo resultInfo = missionInfo.missionResultInfos[resultno];
				lbResult.text = resultInfo.result_name;
				// Literal "\n" sequences in the message become line breaks, wrapped in an NGUI
				// color tag.
				lbResultMsg.text = "[9ca4a7]" + resultInfo.result_msg.Replace("\\n", Environment.NewLine) + "[-]";
			}
		}

		lbRegTime.text = string.Format("[a0b7bf]{0} 전[-]", GameUtils.SecondsToTimeString(gap, true));

		lbCrystalNum.text = string.Format("{0:#,##0}", report["reward_crystal"].AsInt);
		lbGasNum.text = string.Format("{0:#,##0}", report["reward_gas"].AsInt);
		int reward_antimatter = report["reward_antimatter"].AsInt;
		// The antimatter label is hidden when that reward is not positive, though its text is
		// still set.
		lbAntimatterNum.gameObject.SetActive(reward_antimatter > 0);
		lbAntimatterNum.text = string.Format("{0:#,##0}", reward_antimatter);
	}
}
