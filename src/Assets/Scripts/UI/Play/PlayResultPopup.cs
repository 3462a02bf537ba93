/*
 * Builds and runs the end-of-battle result screen. Init copies the server's result JSON into
 * fields and works out the league before and after from the ranking totals. It also spawns one
 * PlayResultPopupShip per shown ship plus the battle adjutant, and styles the labels, sprites and
 * sound for a win or a loss from the local player's side. Update hides the tooltip once the
 * deadline set by OnClickHelp has passed. OnClickConfirm either loads the Defense scene or starts
 * a chain of exp, level and league popups, which ShowLevelUpPopup shows step by step and
 * NextPopupCallback advances.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class PlayResultPopup : MonoBehaviour
{
	private string attackernickname;
	private string defendernickname;
	private int winner;
	/// <summary>
	/// When victory_condition1 is 1, the star rating gets one extra star. victory_condition3 is the
	/// percentage shown on screen and tested against 50 and 100 to pick the star count.
	/// </summary>
	private int victory_condition1;
	private int victory_condition2;
	private int victory_condition3;
	/// <summary>
	/// The three ranking gains are always summed. The attacker's sum sets the league after the
	/// battle and the shown points; the defender's sum sets the shown points when the local player
	/// defended.
	/// </summary>
	private int attacker_ranking;
	private int attacker_ranking_get1;
	private int attacker_ranking_get2;
	private int attacker_ranking_get3;
	private int defender_ranking;
	private int defender_ranking_get1;
	private int defender_ranking_get2;
	private int defender_ranking_get3;

	/// <summary>
	/// League and tier come from GameManager.GetRankingLeagueInfo in Init, not from the JSON. Any
	/// difference between before and after triggers the league popup step.
	/// </summary>
	private int before_league;
	private int before_league_tier;
	/// <summary>
	/// The user and adjutant levels before the battle come from PlayInfo; every other before/after
	/// value comes from the result JSON. OnClickConfirm compares these pairs to decide which popups
	/// appear.
	/// </summary>
	private int before_userlevel;
	private int before_userexp;
	private int before_userexpmax;
	private int before_adjutantlevel;
	private int before_adjutantexp;
	private int before_adjutantexpmax;

	private int after_league;
	private int after_league_tier;
	private int after_userlevel;
	private int after_userexp;
	private int after_userexpmax;
	private int after_adjutantlevel;
	private int after_adjutantexp;
	private int after_adjutantexpmax;

	private int steal_crystal;
	private int steal_gas;
	private int steal_antimatter;
	private int attacker_bonus_crystal;
	private int attacker_bonus_gas;
	private int attacker_bonus_antimatter;

	/// <summary>
	/// These are parallel lists matched by index. Init reads every list at each index of
	/// attacker_ship_ids, so the other lists must be at least as long.
	/// </summary>
	private List<int> attacker_ship_ids = new List<int>();
	private List<int> attacker_ship_specialization_ids = new List<int>();
	private List<int> attacker_ship_levels = new List<int>();
	private List<int> attacker_ship_total_counts = new List<int>();
	private List<int> attacker_ship_remain_counts = new List<int>();
	private int attacker_exp;
	private int defender_exp;

	/// <summary>
	/// Time.time deadline for the help tooltip. It starts at 0, so Update keeps the tooltip hidden
	/// until OnClickHelp moves the deadline ahead.
	/// </summary>
	private float showToolTipTimer;
	
	// 1 : exp up
	// 2 : user, adjutant level up
	// 3 : league
	private int levelup_popup_step;
	/// <summary>
	/// The popup most recently shown by ShowLevelUpPopup. It is deactivated before the next one
	/// appears, so only one popup is visible at a time. It becomes null when GetInstantPanelPopup
	/// returned nothing.
	/// </summary>
	private GameObject lastPopupObj;

	/// <summary>
	/// Does nothing when resultdata is null, leaving the prefab as authored. Relies on named
	/// children under this transform, such as AttackerShips, ResultLabel, ObjectiveBg, Bg, Confirm
	/// and ToolTip.
	/// </summary>
	public void Init(JSONNode resultdata)
	{
		// resultdata
		if(resultdata != null)
		{
			attackernickname = resultdata["attackernickname"];
			defendernickname = resultdata["defendernickname"];
			winner = resultdata["winner"].AsInt;
			victory_condition1 = resultdata["victory_condition1"].AsInt;
			victory_condition2 = resultdata["victory_condition2"].AsInt;
			victory_condition3 = resultdata["victory_condition3"].AsInt;
			attacker_ranking = resultdata["attacker_ranking"].AsInt;
			attacker_ranking_get1 = resultdata["attacker_ranking_get1"].AsInt;
			attacker_ranking_get2 = resultdata["attacker_ranking_get2"].AsInt;
			attacker_ranking_get3 = resultdata["attacker_ranking_get3"].AsInt;
			defender_ranking = resultdata["defender_ranking"].AsInt;
			defender_ranking_get1 = resultdata["defender_ranking_get1"].AsInt;
			defender_ranking_get2 = resultdata["defender_ranking_get2"].AsInt;
			defender_ranking_get3 = resultdata["defender_ranking_get3"].AsInt;

			before_userlevel = GenericSingleton<PlayInfo>.Instance.attacker_level;
			before_userexp = resultdata["before_userexp"].AsInt;
			before_userexpmax = resultdata["before_userexpmax"].AsInt;
			before_adjutantlevel = GenericSingleton<PlayInfo>.Instance.attacker_adjutant_level;
			before_adjutantexp = resultdata["before_adjutantexp"].AsInt;
			before_adjutantexpmax = resultdata["before_adjutantexpmax"].AsInt;

			after_userlevel = resultdata["after_userlevel"].AsInt;
			after_userexp = resultdata["after_userexp"].AsInt;
			after_userexpmax = resultdata["after_userexpmax"].AsInt;
			after_adjutantlevel = resultdata["after_adjutantlevel"].AsInt;
			after_adjutantexp = resultdata["after_adjutantexp"].AsInt;
			after_adjutantexpmax = resultdata["after_adjutantexpmax"].AsInt;

			steal_crystal = resultdata["steal_crystal"].AsInt;
			steal_gas = resultdata["steal_gas"].AsInt;
			steal_antimatter = resultdata["steal_antimatter"].AsInt;
			attacker_bonus_crystal = resultdata["attacker_bonus_crystal"].AsInt;
			attacker_bonus_gas = resultdata["attacker_bonus_gas"].AsInt;
			attacker_bonus_antimatter = resultdata["attacker_bonus_antimatter"].AsInt;
 
			attacker_ship_ids = GameUtils.GetPacketIntList(resultdata["attacker_ship_ids"].Value);
			attacker_ship_specialization_ids = GameUtils.GetPacketIntList(resultdata["attacker_ship_specialization_ids"].Value);
			attacker_ship_levels = GameUtils.GetPacketIntList(resultdata["attacker_ship_levels"].Value);
			attacker_ship_total_counts = GameUtils.GetPacketIntList(resultdata["attacker_ship_total_counts"].Value);
			attacker_ship_remain_counts = GameUtils.GetPacketIntList(resultdata["attacker_ship_remain_counts"].Value);
			attacker_exp = resultdata["attacker_exp"].AsInt;
			defender_exp = resultdata["defender_exp"].AsInt;

			// get before_league, after_league
			int temp_ranktype = 0;
			GameManager.Instance.GetRankingLeagueInfo(attacker_ranking, 0, out before_league, out before_league_tier, out temp_ranktype);
			// The league after the battle is looked up at the ranking plus all three attacker
			// gains. For example, ranking 1200 with gains 20, 5 and -3 is looked up at 1222. The
			// rank type output is discarded both times.
			GameManager.Instance.GetRankingLeagueInfo(attacker_ranking + attacker_ranking_get1 + attacker_ranking_get2 + attacker_ranking_get3, 0, out after_league, out after_league_tier, out temp_ranktype);
			
			// make ship prefabs
			Transform attacker_ship_parent = transform.Find("AttackerShips");
			// Only ships actually created are counted, so skipped entries leave no gap. With ids
			// [4, 0, 7], the ships take slots 0 and 1, and the adjutant, if there is one, takes
			// slot 2.
			int ship_objcount = 0;
			for(int i = 0; i < attacker_ship_ids.Count; i++)
			{
				// Entries with a non-positive id or a zero total count are skipped.
				if(attacker_ship_ids[i] > 0 && attacker_ship_total_counts[i] > 0)
				{
					GameObject ship_obj = ResourceManager.Instance.CreateObject("UI", "PlayResultPopupShip", attacker_ship_parent.gameObject, false);

					ship_obj.GetComponent<PlayResultPopupShip>().Init(ship_objcount, attacker_ship_ids[i], attacker_ship_specialization_ids[i], attacker_ship_levels[i], attacker_ship_remain_counts[i], attacker_ship_total_counts[i]);

					ship_objcount = ship_objcount + 1;
				}
			}

			// When PlayInfo has a battle adjutant, it is shown after all ships in the next free
			// slot.
			if(GenericSingleton<PlayInfo>.Instance.battle_adjutant_id > 0)
			{
				GameObject ship_obj = ResourceManager.Instance.CreateObject("UI", "PlayResultPopupShip", attacker_ship_parent.gameObject, false);
					
				ship_obj.GetComponent<PlayResultPopupShip>().InitByAdjutant(ship_objcount, GenericSingleton<PlayInfo>.Instance.battle_adjutant_id, GenericSingleton<PlayInfo>.Instance.attacker_adjutant_level);
				
				ship_objcount = ship_objcount + 1;
			}

			// win-lose depending
			bool isWin = false;
			// The screen reflects the local player's side. A defender sees the defender's gains
			// and wins when winner is 2. An attacker sees the attacker's gains and wins when
			// winner is 1.
			if(!GenericSingleton<PlayInfo>.Instance.i_am_defender)
			{
				// for attacker
				transform.Find("ResultLabel").GetComponent<UILabel>().text = "공격결과 :";
				// The points are shown as an absolute value, with the sign in the Plus child
				// label. Gains 10, -3 and 0 show "7" with "+"; a sum of -5 shows "5" with "-"; a
				// zero sum shows "0" with "+".
				transform.Find("ObjectiveBg").Find("Points").GetComponent<UILabel>().text = Mathf.Abs((attacker_ranking_get1 + attacker_ranking_get2 + attacker_ranking_get3)).ToString();
				if((attacker_ranking_get1 + attacker_ranking_get2 + attacker_ranking_get3) < 0)
				{
					transform.Find("ObjectiveBg").Find("Points").Find("Plus").GetComponent<UILabel>().text = "-";
				}
				else
				{
					transform.Find("ObjectiveBg").Find("Points").Find("Plus").GetComponent<UILabel>().text = "+";
				}
				if(winner == 1) isWin = true;
				else isWin = false;
			}
			else
			{
				// for defender
				transform.Find("ResultLabel").GetComponent<UILabel>().text = "방어결과 :";
				transform.Find("ObjectiveBg").Find("Points").GetComponent<UILabel>().text = Mathf.Abs((defender_ranking_get1 + defender_ranking_get2 + defender_ranking_get3)).ToString();
				if((defender_ranking_get1 + defender_ranking_get2 + defender_ranking_get3) < 0)
				{
					transform.Find("ObjectiveBg").Find("Points").Find("Plus").GetComponent<UILabel>().text = "-";
				}
				else
				{
					transform.Find("ObjectiveBg").Find("Points").Find("Plus").GetComponent<UILabel>().text = "+";
				}
				if(winner == 2) isWin = true;
				else isWin = false;
			}

			// Win and loss differ only in sprites, label colour tags, gradient colours, button
			// sprites, tooltip colour and the sound played. The tooltip text also switches on
			// explore_mission.
			if(isWin)
			{
				transform.Find("Bg").GetComponent<UISprite>().spriteName = "victory_back1";
				transform.Find("BigTitle").GetComponent<UISprite>().spriteName = "victory_title";
				transform.Find("ObjectiveBg").Find("Points").GetComponent<UILabel>().gradientBottom = new Color32(81, 140, 161, 255);
				transform.Find("ObjectiveBg").Find("Points").Find("Plus").GetComponent<UILabel>().gradientBottom = new Color32(81, 140, 161, 255);
				transform.Find("ObjectiveBg").Find("Label").GetComponent<UILabel>().text = "[708187]파괴율:[-]";
				transform.Find("StealTotalLabel").GetComponent<UILabel>().text = "[42b8c9]총 획득[-]";
				transform.Find("ReportLabel").GetComponent<UILabel>().text = "[559baf]보고 :[-]";
				transform.Find("AttackerShipLabel").GetComponent<UILabel>().text = "[559baf]공격함대 :[-]";
				transform.Find("Confirm").GetComponent<UISprite>().spriteName = "pop_basic_upbnt7";
				transform.Find("Confirm").GetComponent<UIButton>().normalSprite = "pop_basic_upbnt7";
				transform.Find("Confirm").GetComponent<UIButton>().pressedSprite = "pop_basic_upbnt8";
				transform.Find("Confirm").GetComponent<UIButton>().hoverSprite = "pop_basic_upbnt8";
				transform.Find("ToolTip").GetComponent<UISprite>().spriteName = "victory_say";
				if(!GenericSingleton<PlayInfo>.Instance.explore_mission)
				{
					transform.Find("ToolTip").Find("Label").GetComponent<UILabel>().text = "[969696]높은 리그에 진입할수록 [7ae8f5]승리 보상[-]이 증가합니다.[-]";
				}
				else
				{
					transform.Find("ToolTip").Find("Label").GetComponent<UILabel>().text = "[969696]토벌전 보상은 [7ae8f5]난이도[-]에 따라 증가합니다.[-]";
				}

				SoundManager.Instance.PlayUISound("전투 승리시");
			}
			else
			{
				transform.Find("Bg").GetComponent<UISprite>().spriteName = "defeat_back1";
				transform.Find("BigTitle").GetComponent<UISprite>().spriteName = "defeat_title";
				transform.Find("ObjectiveBg").Find("Points").GetComponent<UILabel>().gradientBottom = new Color32(161, 81, 81, 255);
				transform.Find("ObjectiveBg").Find("Points").Find("Plus").GetComponent<UILabel>().gradientBottom = new Color32(161, 81, 81, 255);
				transform.Find("ObjectiveBg").Find("Label").GetComponent<UILabel>().text = "[765d5d]파괴율:[-]";
				transform.Find("StealTotalLabel").GetComponent<UILabel>().text = "[ff002a]총 획득[-]";
				transform.Find("ReportLabel").GetComponent<UILabel>().text = "[db7d7d]보고 :[-]";
				transform.Find("AttackerShipLabel").GetComponent<UILabel>().text = "[db7d7d]공격함대 :[-]";
				transform.Find("Confirm").GetComponent<UISprite>().spriteName = "pop_basic_upbnt9";
				transform.Find("Confirm").GetComponent<UIButton>().normalSprite = "pop_basic_upbnt9";
				transform.Find("Confirm").GetComponent<UIButton>().pressedSprite = "pop_basic_upbnt10";
				transform.Find("Confirm").GetComponent<UIButton>().hoverSprite = "pop_basic_upbnt10";
				transform.Find("ToolTip").GetComponent<UISprite>().spriteName = "defeat_say";
				if(!GenericSingleton<PlayInfo>.Instance.explore_mission)
				{
					transform.Find("ToolTip").Find("Label").GetComponent<UILabel>().text = "[969696]높은 리그에 진입할수록 [db7d7d]승리 보상[-]이 증가합니다.[-]";
				}
				else
				{
					transform.Find("ToolTip").Find("Label").GetComponent<UILabel>().text = "[969696]토벌전 보상은 [db7d7d]난이도[-]에 따라 증가합니다.[-]";
				}

				SoundManager.Instance.PlayUISound("전투 패배시");
			}

			// The stars follow the percentage. With victory_condition1 equal to 1, 100 gives three
			// stars, 50 to 99 gives two and anything lower gives one. Without it, each case gets
			// one star fewer, so 75 gives one star and 40 gives none.
			if(victory_condition1 == 1) // 퍼스트 클리어 보너스 있을 때
			{
				if(victory_condition3 == 100) // 3별
				{
					transform.Find("ObjectiveBg").Find("Star1").gameObject.SetActive(true);
					transform.Find("ObjectiveBg").Find("Star2").gameObject.SetActive(true);
					transform.Find("ObjectiveBg").Find("Star3").gameObject.SetActive(true);
				}
				else if(victory_condition3 >= 50) // 2별
				{
					transform.Find("ObjectiveBg").Find("Star1").gameObject.SetActive(true);
					transform.Find("ObjectiveBg").Find("Star2").gameObject.SetActive(true);
					transform.Find("ObjectiveBg").Find("Star3").gameObject.SetActive(false);
				}
				else // 1별
				{
					transform.Find("ObjectiveBg").Find("Star1").gameObject.SetActive(true);
					transform.Find("ObjectiveBg").Find("Star2").gameObject.SetActive(false);
					transform.Find("ObjectiveBg").Find("Star3").gameObject.SetActive(false);
				}
			}
			else // 퍼스트 클리어 보너스 없을 때
			{
				if(victory_condition3 == 100) // 2별
				{
					transform.Find("ObjectiveBg").Find("Star1").gameObject.SetActive(true);
					transform.Find("ObjectiveBg").Find("Star2").gameObject.SetActive(true);
					transform.Find("ObjectiveBg").Find("Star3").gameObject.SetActive(false);
				}
				else if(victory_condition3 >= 50) // 1별
				{
					transform.Find("ObjectiveBg").Find("Star1").gameObject.SetActive(true);
					transform.Find("ObjectiveBg").Find("Star2").gameObject.SetActive(false);
					transform.Find("ObjectiveBg").Find("Star3").gameObject.SetActive(false);
				}
				else // 0별
				{
					transform.Find("ObjectiveBg").Find("Star1").gameObject.SetActive(false);
					transform.Find("ObjectiveBg").Find("Star2").gameObject.SetActive(false);
					transform.Find("ObjectiveBg").Find("Star3").gameObject.SetActive(false);
				}
			}
			
			transform.Find("ObjectiveBg").Find("Percent").GetComponent<UILabel>().text = victory_condition3 + "%";
			// Amounts use grouping separators, so 12345 becomes "12,345". The total column is
			// steal plus bonus and has no grey colour tag.
			transform.Find("Crystal").Find("StealAmount").GetComponent<UILabel>().text = string.Format("[828282]{0:#,##0}[-]", steal_crystal);
			transform.Find("Crystal").Find("BonusAmount").GetComponent<UILabel>().text = string.Format("[828282]{0:#,##0}[-]", attacker_bonus_crystal);
			transform.Find("Crystal").Find("TotalAmount").GetComponent<UILabel>().text = string.Format("{0:#,##0}", steal_crystal + attacker_bonus_crystal);
			transform.Find("Gas").Find("StealAmount").GetComponent<UILabel>().text = string.Format("[828282]{0:#,##0}[-]", steal_gas);
			transform.Find("Gas").Find("BonusAmount").GetComponent<UILabel>().text = string.Format("[828282]{0:#,##0}[-]", attacker_bonus_gas);
			transform.Find("Gas").Find("TotalAmount").GetComponent<UILabel>().text = string.Format("{0:#,##0}", steal_gas + attacker_bonus_gas);
			// The antimatter row appears only when steal plus bonus is positive. The crystal and
			// gas rows are always filled.
			if(steal_antimatter + attacker_bonus_antimatter > 0)
			{
				transform.Find("Antimatter").gameObject.SetActive(true);
				transform.Find("Antimatter").Find("StealAmount").GetComponent<UILabel>().text = string.Format("[828282]{0:#,##0}[-]", steal_antimatter);
				transform.Find("Antimatter").Find("BonusAmount").GetComponent<UILabel>().text = string.Format("[828282]{0:#,##0}[-]", attacker_bonus_antimatter);
				transform.Find("Antimatter").Find("TotalAmount").GetComponent<UILabel>().text = string.Format("{0:#,##0}", steal_antimatter + attacker_bonus_antimatter);
			}
			else transform.Find("Antimatter").gameObject.SetActive(false);

			// The tooltip starts hidden and appears only after OnClickHelp.
			transform.Find("ToolTip").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs every frame and hides the tooltip again whenever the help deadline is in the past,
	/// including the time before the first help click.
	/// </summary>
	void Update()
	{
		if(showToolTipTimer < Time.time)
		{
			transform.Find("ToolTip").gameObject.SetActive(false);
		}
	}

	public void OnClickHelp()
	{
		// Shows the tooltip for three seconds. Clicking again restarts the three seconds.
		showToolTipTimer = Time.time + 3f;
		transform.Find("ToolTip").gameObject.SetActive(true);
	}

	/// <summary>
	/// Popups are chained only when replay_mode is off, i_have_control is on and is_excersice is
	/// off; otherwise the Defense scene loads at once. The first branch catches any level or exp
	/// gain, so the chain starts at the exp popup. A league change alone starts at step 3.
	/// </summary>
	public void OnClickConfirm()
	{
		if(!GenericSingleton<PlayInfo>.Instance.replay_mode && GenericSingleton<PlayInfo>.Instance.i_have_control && !GenericSingleton<PlayInfo>.Instance.is_excersice)
		{
			if(before_userlevel < after_userlevel 
			   || before_userexp < after_userexp 
			   	|| before_adjutantlevel < after_adjutantlevel 
			   	|| before_adjutantexp < after_adjutantexp)
			{
				// step 1 - user, adjutant exp up
				levelup_popup_step = 1;
				ShowLevelUpPopup();
			}
			else if(before_userlevel < after_userlevel 
			        || before_adjutantlevel < after_adjutantlevel)
			{
				// step 2 - only user, adjutant lvup
				levelup_popup_step = 2;
				ShowLevelUpPopup();
			}
			else if(before_league != after_league || before_league_tier != after_league_tier)
			{
				// step 3 - tierup
				levelup_popup_step = 3;
				ShowLevelUpPopup();
			}
			else
			{
				// no change
				GameManager.Instance.ChangeScene("Defense");
			}
		}
		else
		{
			GameManager.Instance.ChangeScene("Defense");
		}
	}

	/// <summary>
	/// Shows the popup for the current levelup_popup_step after hiding the previous one; any step
	/// other than 1 to 3 shows nothing. Each popup's Init gets this gameObject and false as its
	/// last argument. If GetInstantPanelPopup returns null, nothing is shown and lastPopupObj
	/// becomes null.
	/// </summary>
	public void ShowLevelUpPopup()
	{
		// hide previous popup
		if(lastPopupObj != null) lastPopupObj.SetActive(false);

		if(levelup_popup_step == 1)
		{
			// exp_up popup
			GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "ExpUpPopup", true);
			
			if(go != null) 
			{
				go.SetActive(true);
				// Passes the before and after level, exp and exp maximum for both user and
				// adjutant, so the popup has both end points.
				go.GetComponent<ExpUpPopup>().Init(gameObject, GenericSingleton<PlayInfo>.Instance.battle_adjutant_id, 
				                                   before_userlevel, before_userexp, before_userexpmax, before_adjutantlevel, before_adjutantexp, before_adjutantexpmax,
				                                   after_userlevel, after_userexp, after_userexpmax, after_adjutantlevel, after_adjutantexp, after_adjutantexpmax,
				                                   false);
			}

			lastPopupObj = go;
		}
		else if(levelup_popup_step == 2)
		{
			GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "LevelUpPopup", true);
			
			if(go != null) 
			{
				// Parallel lists of id and new level. They hold the battle adjutant only when its
				// level rose; otherwise they are passed empty and only the user levels are given.
				List<int> howmanylvup_list_ids = new List<int>();
				List<int> howmanylvup_list_counts = new List<int>();

				if(before_adjutantlevel < after_adjutantlevel)
				{
					howmanylvup_list_ids.Add(GenericSingleton<PlayInfo>.Instance.battle_adjutant_id);
					howmanylvup_list_counts.Add(after_adjutantlevel);
				}

				go.SetActive(true);
				go.GetComponent<LevelUpPopup>().Init(gameObject, before_userlevel, after_userlevel, howmanylvup_list_ids, howmanylvup_list_counts, false);
			}
			
			lastPopupObj = go;
		}
		else if(levelup_popup_step == 3)
		{
			GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "LeagueUpPopup", true);
			
			if(go != null) 
			{
				go.SetActive(true);
				// The flag is true only for a strict rise. League 2 tier 1 to league 2 tier 3
				// gives true; a move to a lower league or tier gives false.
				go.GetComponent<LeagueUpPopup>().Init(gameObject, after_league, after_league_tier, (after_league > before_league || (after_league == before_league && after_league_tier > before_league_tier)), false);
			}
			
			lastPopupObj = go;
		}
	}

	/// <summary>
	/// Moves the chain on after the current popup ends. From step 1 it goes to the level popup if a
	/// level rose, else to the league popup if the league or tier changed, else to the Defense
	/// scene. From step 2 it goes to the league popup or the Defense scene. Step 3, or any other
	/// step, loads the Defense scene.
	/// </summary>
	public void NextPopupCallback()
	{
		if(levelup_popup_step == 1) // exp_up popup end
		{
			if(before_userlevel < after_userlevel 
			   || before_adjutantlevel < after_adjutantlevel)
			{
				// step 2 - only user, adjutant lvup
				levelup_popup_step = 2;
				ShowLevelUpPopup();
			}
			else if(before_league != after_league || before_league_tier != after_league_tier)
			{
				// step 3 - tierup
				levelup_popup_step = 3;
				ShowLevelUpPopup();
			}
			else
			{
				// end of step
				GameManager.Instance.ChangeScene("Defense");
			}
		}
		else if(levelup_popup_step == 2) // level_up popup end
		{
			if(before_league != after_league || before_league_tier != after_league_tier)
			{
				// step 3 - tier_up
				levelup_popup_step = 3;
				ShowLevelUpPopup();
			}
			else
			{
				// end of step
				GameManager.Instance.ChangeScene("Defense");
			}
		}
		else 
		{
			// end of step
			GameManager.Instance.ChangeScene("Defense");
		}
	}

}
