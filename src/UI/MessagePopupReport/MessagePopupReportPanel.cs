/*
 * Fills one row of a battle report list from a JSON report node and wires up its buttons. Init
 * must run first. It copies the report fields into private state, spawns one
 * MessagePopupReportPanelShip for each occupied attacker fleet slot and one more for the
 * attacker's adjutant, then styles the row from the viewer's side and the winner. The click
 * handlers read that stored state later. Replay hands the simulation number and server address to
 * PlayInfo and NetworkManager before switching scenes, revenge posts a request with the opponent's
 * number, and share sends the report number to an open empire chat popup.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class MessagePopupReportPanel : MonoBehaviour 
{
    public UISprite spBg;
	public UILabel lbResult;
	public UILabel lbDestroyLabel;
	public UILabel lbWinPoint;
	public UILabel lbWinPointPlus;
	public UILabel lbWinPointNum;
	public UILabel lbOpponentRankingPoint;
	public UISprite spOpponentEmblem;
	public UISprite spOpponentDefense;
	public UILabel lbRegTime;
	public UILabel lbGaugePercent;
	public UISprite spGauge;
	public UILabel lbNickname;
	public UILabel lbCrystalNum;
	public UILabel lbGasNum;
	public UISprite spAntimatter;
	public UILabel lbAntimatterNum;
	public GameObject objReplayBtn;
	public GameObject objRevengeBtn;
	public GameObject objShareBtn;
	/// <summary>
	/// Set by Init; when true the row shows only the share button and the nickname popup gets a
	/// different first argument.
	/// </summary>
	private	bool	report_share_mode = false;

	/// <summary>
	/// Report identifiers and outcome values copied from the JSON in Init; the click handlers read
	/// warsimno, opponentno and warsimServerUri afterwards.
	/// </summary>
	private	long	warsimno = 0;
	private	long	opponentno = 0;
	private	int	regdate = 0;
	private	int	winner = 0;
	private	int	destroy_percent = 0;
	private	int	defenderpower = 0;
	private	int	attacker_adjutant = 0;
	private	int	attacker_adjutant_level = 0;
	private	int	attacker_ranking = 0;
	private	int	attacker_ranking_get = 0;
	private	int	attacker_rank = 0;
	private	int	defender_ranking = 0;
	private	int	defender_ranking_get = 0;
	private	int	defender_rank = 0;
	private	int	steal_crystal = 0;
	private	int	steal_gas = 0;
	private	int	steal_antimatter = 0;
	private	int	attacker_bonus_crystal = 0;
	private	int	attacker_bonus_gas = 0;
	private	int	attacker_bonus_antimatter = 0;
	private	int	revenge = 0;
	private	string warsimServerUri = string.Empty;
	private string opponentnickname = string.Empty;
	/// <summary>
	/// Per-slot attacker fleet data, fixed at 10 slots; Init zeroes every slot before parsing, so a
	/// report whose lists are not all exactly 10 long leaves every slot empty.
	/// </summary>
	private	int[]	attacker_ship_ids = new int[10];
	private	int[]	attacker_ship_counts = new int[10];
	private	int[]	attacker_ship_remain_counts = new int[10];
	private	int[]	attacker_ship_levels = new int[10];
	private	int[]	attacker_ship_specialization_ids = new int[10];

	/// <summary>
	/// _report_idx is 1-based for placement, and _i_am_attacker equal to 1 picks the attacker
	/// layout. Any other value takes the defender layout for opponent info and buttons, though only
	/// 0 matches a result style.
	/// </summary>
	public	void Init(JSONNode report, int _report_idx, int _i_am_attacker, bool _report_share_mode)
	{
		// Rows stack 160 units apart: index 1 sits at y -30, index 2 at 130, index 3 at 290.
		transform.localPosition = new Vector3(0.0f, -30.0f + 160.0f * (_report_idx-1), 0.0f);

		report_share_mode = _report_share_mode;

		warsimno = report["warsimno"].AsLong;
		warsimServerUri = report["warserver"];
		
		opponentno = report["opponentno"].AsLong;
		opponentnickname = report["opponentnickname"];

		// A missing or zero regdate stays 0 instead of being converted from server time.
		if(report["regdate"].AsInt > 0)
		{
			regdate = GameManager.Instance.ServerTimeToClientTime(report["regdate"].AsInt);
		}
		else
		{
			regdate = 0;
		}

		// Elapsed seconds since the report, clamped at 0 so a report time ahead of the local clock
		// shows zero instead of a negative age.
		int	gap = (int)(DateTime.Now - GameUtils.ToDateTime(regdate)).TotalSeconds;
		if(gap < 0)	gap = 0;

		winner = report["winner"].AsInt;
		destroy_percent = report["destroy_percent"].AsInt;
		defenderpower = report["defenderpower"].AsInt;
		attacker_adjutant = report["attacker_adjutant"].AsInt;
		attacker_adjutant_level = report["attacker_adjutant_level"].AsInt;
		attacker_ranking = report["attacker_ranking"].AsInt;
		attacker_ranking_get = report["attacker_ranking_get"].AsInt;
		attacker_rank = report["attacker_rank"].AsInt;
		defender_ranking = report["defender_ranking"].AsInt;
		defender_ranking_get = report["defender_ranking_get"].AsInt;
		defender_rank = report["defender_rank"].AsInt;
		steal_crystal = report["steal_crystal"].AsInt;
		steal_gas = report["steal_gas"].AsInt;
		steal_antimatter = report["steal_antimatter"].AsInt;
		attacker_bonus_crystal = report["attacker_bonus_crystal"].AsInt;
		attacker_bonus_gas = report["attacker_bonus_gas"].AsInt;
		attacker_bonus_antimatter = report["attacker_bonus_antimatter"].AsInt;

		int	attacker_ship_count = 0;

		// Clear all slots first, since parsed values only overwrite them when every list has
		// exactly 10 entries.
		for(int i=0;i<10;i++)
		{
			attacker_ship_ids[i] = 0;
			attacker_ship_counts[i] = 0;
			attacker_ship_remain_counts[i] = 0;
			attacker_ship_levels[i] = 0;
			attacker_ship_specialization_ids[i] = 0;
		}

		// Each list arrives as a brace-wrapped, comma-separated string such as
		// "{3,5,0,0,0,0,0,0,0,0}"; trimming the braces and splitting on commas yields one string
		// per slot, here "3", "5" and eight "0".
		string[]	attacker_ship_ids_array = report["attacker_ship_ids"].Value.TrimStart(new char[]{'{'}).TrimEnd(new char[]{'}'}).Split(new char[]{','});
		string[]	attacker_ship_counts_array = report["attacker_ship_counts"].Value.TrimStart(new char[]{'{'}).TrimEnd(new char[]{'}'}).Split(new char[]{','});
		string[]	attacker_ship_remain_counts_array = report["attacker_ship_remain_counts"].Value.TrimStart(new char[]{'{'}).TrimEnd(new char[]{'}'}).Split(new char[]{','});
		string[]	attacker_ship_levels_array = report["attacker_ship_levels"].Value.TrimStart(new char[]{'{'}).TrimEnd(new char[]{'}'}).Split(new char[]{','});
		string[]	attacker_ship_specializations_array = report["attacker_ship_specializations"].Value.TrimStart(new char[]{'{'}).TrimEnd(new char[]{'}'}).Split(new char[]{','});

		// An empty list splits into a single empty string, so it fails the length check and all
		// slots stay zero; int.Parse throws on any entry that is not an integer.
		if(attacker_ship_ids_array != null && attacker_ship_counts_array != null && attacker_ship_remain_counts_array != null && attacker_ship_levels_array != null && attacker_ship_specializations_array != null &&
		   attacker_ship_ids_array.Length == 10 && attacker_ship_counts_array.Length == 10 && attacker_ship_remain_counts_array.Length == 10 && attacker_ship_levels_array.Length == 10 && attacker_ship_specializations_array.Length == 10)
		{
			for(int i=0;i<10;i++)
			{
				attacker_ship_ids[i] = int.Parse(attacker_ship_ids_array[i]);
				attacker_ship_counts[i] = int.Parse(attacker_ship_counts_array[i]);
				attacker_ship_remain_counts[i] = int.Parse(attacker_ship_remain_counts_array[i]);
				attacker_ship_levels[i] = int.Parse(attacker_ship_levels_array[i]);
				attacker_ship_specialization_ids[i] = int.Parse(attacker_ship_specializations_array[i]);

				// A slot counts as occupied only when both its ship id and its sent count are
				// positive.
				if(attacker_ship_ids[i] > 0 && attacker_ship_counts[i] > 0)
				{
					attacker_ship_count++;
				}
			}
		}

		revenge = report["revenge"].AsInt;


		// 함대 초기화
		Transform	objShips = transform.Find("AttackerShips");
		// instancedShipCount becomes each new icon's slot index, so icons pack from the left and
		// empty report slots are skipped; ships in report slots 0 and 3 land in icon slots 0 and
		// 1.
		int	instancedShipCount = 0;

		for(int i=0,j=attacker_ship_ids_array.Length;i<j;i++)
		{
			if(attacker_ship_ids[i] > 0 && attacker_ship_counts[i] > 0)
			{
				GameObject	objShip = ResourceManager.Instance.CreateObject("UI", "MessagePopupReportPanelShip", objShips.gameObject, false);
				MessagePopupReportPanelShip	ms = objShip.GetComponent<MessagePopupReportPanelShip>();
				ms.Init(instancedShipCount, attacker_ship_ids[i], attacker_ship_specialization_ids[i], attacker_ship_levels[i], attacker_ship_remain_counts[i], attacker_ship_counts[i]);
				ms = null;
				objShip = null;

				instancedShipCount++;
			}
		}

		// The adjutant icon takes the next free slot after the last ship icon.
		if(attacker_adjutant > 0)
		{
			GameObject	objShip = ResourceManager.Instance.CreateObject("UI", "MessagePopupReportPanelShip", objShips.gameObject, false);
			MessagePopupReportPanelShip	ms = objShip.GetComponent<MessagePopupReportPanelShip>();
			ms.InitByAdjutant(instancedShipCount, attacker_adjutant, attacker_adjutant_level);
			ms = null;
			objShip = null;

			instancedShipCount++;
		}





		// Tint for the resource numbers further down: one value for the winning outcomes, another
		// for the losing ones. If winner is neither 1 nor 2, no branch below runs and the result
		// labels keep their prefab text.
		string	color = "e7f6fb";

		// winner 1 means the attacker won and 2 means the defender won, as the result labels show.
		// Each branch shows the viewer's own ranking change as an absolute value, with the + or -
		// sign in a separate label.
		if(_i_am_attacker == 1 && winner == 1)
		{
			spBg.spriteName = "pop_basic_log_sback";
			lbResult.text = "[bed9dc]공격성공[-]";
			lbDestroyLabel.text = "[a0b7bf]파괴[-]";
			lbWinPoint.text = "[a0b7bf]승점:[-]";
			lbWinPointPlus.text = "[36cacc]+[-]";
			lbWinPointNum.text = "[36cacc]"+Mathf.Abs(attacker_ranking_get)+"[-]";
			lbRegTime.text = string.Format("[a0b7bf]{0} 전[-]", GameUtils.SecondsToTimeString(gap, true));

			color = "e7f6fb";
		}
		else if(_i_am_attacker == 1 && winner == 2)
		{
			spBg.spriteName = "pop_basic_log_fback";
			lbResult.text = "[d49fa0]공격실패[-]";
			lbDestroyLabel.text = "[bfa0a0]파괴[-]";
			lbWinPoint.text = "[a7948d]승점:[-]";
			lbWinPointPlus.text = "[cd6262]-[-]";
			lbWinPointNum.text = "[cd6262]"+Mathf.Abs(attacker_ranking_get)+"[-]";
			lbRegTime.text = string.Format("[b08686]{0} 전[-]", GameUtils.SecondsToTimeString(gap, true));

			color = "fbe7e7";
		}
		else if(_i_am_attacker == 0 && winner == 2)
		{
			spBg.spriteName = "pop_basic_log_sback";
			lbResult.text = "[bed9dc]방어성공[-]";
			lbDestroyLabel.text = "[a0b7bf]파괴[-]";
			lbWinPoint.text = "[a0b7bf]승점:[-]";
			lbWinPointPlus.text = "[36cacc]+[-]";
			lbWinPointNum.text = "[36cacc]"+Mathf.Abs(defender_ranking_get)+"[-]";
			lbRegTime.text = string.Format("[a0b7bf]{0} 전[-]", GameUtils.SecondsToTimeString(gap, true));

			color = "e7f6fb";
		}
		else if(_i_am_attacker == 0 && winner == 1)
		{
			spBg.spriteName = "pop_basic_log_fback";
			lbResult.text = "[d49fa0]방어실패[-]";
			lbDestroyLabel.text = "[bfa0a0]파괴[-]";
			lbWinPoint.text = "[a7948d]승점:[-]";
			lbWinPointPlus.text = "[cd6262]-[-]";
			lbWinPointNum.text = "[cd6262]"+Mathf.Abs(defender_ranking_get)+"[-]";
			lbRegTime.text = string.Format("[b08686]{0} 전[-]", GameUtils.SecondsToTimeString(gap, true));

			color = "fbe7e7";
		}





		// The destroy percentage drives both the label and the gauge fill; 75 gives a fill of
		// 0.75.
		lbGaugePercent.text = destroy_percent.ToString();
		spGauge.fillAmount = ((float)destroy_percent)/100.0f;
		lbNickname.text = opponentnickname;

		ResourceManager.Instance.SetSpriteAtlas("PlayerEmblemAtlas",spOpponentEmblem,false,1.0f);

		// When the viewer attacked, the opponent is the defender, so the defender's ranking point
		// and rank pick the emblem.
		if(_i_am_attacker == 1)
		{
			int	tier = 1;
			int	division = 1;
			int	emblemidx = 1;

			GameManager.Instance.GetRankingLeagueInfo(defender_ranking, defender_rank, out tier, out division, out emblemidx);
			
			lbOpponentRankingPoint.text = string.Format("{0:#,##0}", defender_ranking);
			spOpponentEmblem.gameObject.SetActive(true);
			// An emblemidx of 7 gives the sprite name offense_07_s.
			spOpponentEmblem.spriteName = string.Format("offense_{0:00}_s", emblemidx);
			spOpponentDefense.gameObject.SetActive(false);

			// An attacker sees loot plus attack bonus; 1200 stolen and 300 bonus shows as 1,500.
			lbCrystalNum.text = string.Format("[{1}]{0:#,##0}[-]", steal_crystal + attacker_bonus_crystal, color);
			lbGasNum.text = string.Format("[{1}]{0:#,##0}[-]", steal_gas + attacker_bonus_gas, color);

			// The antimatter icon and label are hidden when the total is zero or below.
			if(steal_antimatter + attacker_bonus_antimatter > 0)
			{
				spAntimatter.gameObject.SetActive(true);
				lbAntimatterNum.gameObject.SetActive(true);
				lbAntimatterNum.text = string.Format("[{1}]{0:#,##0}[-]", steal_antimatter + attacker_bonus_antimatter, color);
			}
			else
			{
				spAntimatter.gameObject.SetActive(false);
				lbAntimatterNum.gameObject.SetActive(false);
			}

			// The attacker layout never offers revenge; in share mode only the share button is
			// shown.
			if(report_share_mode == true)
			{
				objReplayBtn.SetActive(false);
				objRevengeBtn.SetActive(false);
				objShareBtn.SetActive(true);
			}
			else
			{
				objReplayBtn.SetActive(true);
				objRevengeBtn.SetActive(false);
				objShareBtn.SetActive(false);
			}
		}
		else
		{
			// The viewer defended, so the attacker is the opponent, and the resource totals show
			// stolen amounts only, without the attacker's bonus.
			int	tier = 1;
			int	division = 1;
			int	emblemidx = 1;
			
			GameManager.Instance.GetRankingLeagueInfo(attacker_ranking, attacker_rank, out tier, out division, out emblemidx);
			
			lbOpponentRankingPoint.text = string.Format("{0:#,##0}", attacker_ranking);
			spOpponentEmblem.gameObject.SetActive(true);
			spOpponentEmblem.spriteName = string.Format("offense_{0:00}_s", emblemidx);
			spOpponentDefense.gameObject.SetActive(false);

			lbCrystalNum.text = string.Format("[{1}]{0:#,##0}[-]", steal_crystal, color);
			lbGasNum.text = string.Format("[{1}]{0:#,##0}[-]", steal_gas, color);

			if(steal_antimatter > 0)
			{
				spAntimatter.gameObject.SetActive(true);
				lbAntimatterNum.gameObject.SetActive(true);
				lbAntimatterNum.text = string.Format("[{1}]{0:#,##0}[-]", steal_antimatter, color);
			}
			else
			{
				spAntimatter.gameObject.SetActive(false);
				lbAntimatterNum.gameObject.SetActive(false);
			}
			
			if(report_share_mode == true)
			{
				objReplayBtn.SetActive(false);
				objRevengeBtn.SetActive(false);
				objShareBtn.SetActive(true);
			}
			else
			{
				objReplayBtn.SetActive(true);
				
				// Revenge is offered only while the report's revenge value is 0.
				if(revenge == 0)
				{
					objRevengeBtn.SetActive(true);
				}
				else
				{
					objRevengeBtn.SetActive(false);
				}
				
				objShareBtn.SetActive(false);
			}
		}
	}



	/// <summary>
	/// Opens the nickname popup for the stored opponent, anchored at the Nickname/Info child; the
	/// first Init argument differs between share mode and normal mode.
	/// </summary>
	public void OnClickNickname()
	{
		GameObject	objPanel = UIManager.Instance.GetInstantPanelPopup("UI", "NicknameClickPanel", true);
		
		if(objPanel != null)
		{
			objPanel.SetActive(true);

			if(report_share_mode == true)
			{
				objPanel.GetComponent<NicknameClickPanel>().Init(214, transform.Find("Nickname").Find("Info"), opponentno);
			}
			else
			{
				objPanel.GetComponent<NicknameClickPanel>().Init(204, transform.Find("Nickname").Find("Info"), opponentno);
			}
		}
	}

	public void OnClickReplay()
	{
		// 전투리플레이
		if(warsimno > 0 && warsimServerUri != string.Empty)
		{
			// All the other mode flags are cleared alongside setting replay_mode, so flags left
			// from an earlier battle do not carry into the replay.
			GenericSingleton<PlayInfo>.Instance.explore_mission = false;
			GenericSingleton<PlayInfo>.Instance.replay_mode = true;
			GenericSingleton<PlayInfo>.Instance.forceshow = false;
			GenericSingleton<PlayInfo>.Instance.iam_attacking_now = false;
			GenericSingleton<PlayInfo>.Instance.is_excersice = false;
			GenericSingleton<PlayInfo>.Instance.is_revenge = false;
			GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack = false;
			GenericSingleton<PlayInfo>.Instance.is_tutorial_replay = false;
			GenericSingleton<PlayInfo>.Instance.is_resumed = false;
			GenericSingleton<PlayInfo>.Instance.warsimno = warsimno;
			// The server address and PlayInfo must be set before ChangeScene, which is why the
			// scene change comes after them.
			NetworkManager.Instance.WarsimServerUri = warsimServerUri;

			GameManager.Instance.ChangeScene("Play", null, 0);

			SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
		}
	}

	public void OnClickRevenge()
	{
		// Posts a get_revenge_info request to the login server with the opponent's account number
		// and this report's simulation number, passing GameManager.Instance to the send call.
		WWWForm	form = new WWWForm();
		form.AddField("accountno", opponentno.ToString());
		form.AddField("reportwarsimno", warsimno.ToString());
		NetworkManager.Instance.SendPacketToLoginServer(GameManager.Instance, "get_revenge_info", form, true);
		SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
	}

	public void OnClickShare()
	{
		// 메시지리포트 공유

		GameObject	objEmpireChatPopup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireChat", false);

		// Sharing does nothing unless the empire chat popup exists and is active in the hierarchy.
		if(objEmpireChatPopup != null && objEmpireChatPopup.activeInHierarchy == true)
		{
			PopupEmpireChat	scriptPopupEmpireChat = objEmpireChatPopup.GetComponent<PopupEmpireChat>();

			scriptPopupEmpireChat.SendReportMessage(warsimno);
		}
	}
}
