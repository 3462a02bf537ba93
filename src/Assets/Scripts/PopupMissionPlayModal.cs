/*
 * Runs a mission screen in two stages. The briefing stage shows the mission's title, duration,
 * description, required ships, up to three rewards and the player's free fleet. Confirming the
 * briefing checks for a free adjutant, a free mission slot and enough ships, then sends
 * get_mission_data through the parent popup. InitForAccident loads a mission data node, which
 * switches Refresh to one page per accident. Each Choice records a choice id, and once every
 * accident has one the adjutant picker opens. SelectAdjutant sends play_mission with those
 * choices, and every redraw runs Refresh followed by a hide-and-reopen or a Show.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class PopupMissionPlayModal : PopupModal
{
	public UILabel lbTitle;
	public UILabel lbTitleSub;
	public UISprite spTitleBanner;

	public UIButton btnBack;

	public GameObject objBriefing;
	public GameObject objAccident;

	public UILabel lbMission;
	public UILabel lbMissionCount;
	public UILabel lbAdjutant;
	public UILabel lbAdjutantCount;
	public UILabel lbTime;
	public UILabel lbDesc;
	public UILabel lbResource1;
	public UILabel lbResource2;
	public UILabel lbResource3;
	public UISprite spResource1Icon;
	public UISprite spResource2Icon;
	public UISprite spResource3Icon;
	public Transform trRequiredShips;
	public UILabel lbConfirm;

	public UILabel lbAccidentTitle;
	public UILabel lbAccidentTitleSub;
	public UILabel lbAccidentDesc;
	public UIButton btnAccidentChoice1;
	public UILabel btnAccidentChoice1Label;
	public UIButton btnAccidentChoice2;
	public UILabel btnAccidentChoice2Label;
	public UIButton btnAccidentChoice3;
	public UILabel btnAccidentChoice3Label;

	public Transform trFleetPanel;
	public UILabel lbFleetLabel;

	/// <summary>
	/// Key into GameManager.missionInfos; it is also sent as mission_type in both server requests.
	/// </summary>
	private int mission_type;
	/// <summary>
	/// Only tested against zero in OnClickBriefingConfirm, which blocks the mission when no slot is
	/// free.
	/// </summary>
	private int free_mission_queue;
	/// <summary>
	/// Only tested against zero in OnClickBriefingConfirm, which blocks the mission when no
	/// adjutant is free.
	/// </summary>
	private int free_adjutant;
	/// <summary>
	/// When true, the briefing confirm button just closes the modal without any checks or requests.
	/// </summary>
	private bool showOnly;
	/// <summary>
	/// Forces the briefing view even after missiondata is set; OnClickBack sets it on the first
	/// accident page and the briefing confirm clears it.
	/// </summary>
	private bool showBack = false;
	/// <summary>
	/// Null means the briefing stage; non-null means the accident planning stage.
	/// </summary>
	private JSONNode missiondata = null;
	/// <summary>
	/// Reset to true only in Init; the briefing branch of Refresh can only turn it false, so one
	/// shortage keeps the mission blocked until the next Init.
	/// </summary>
	private bool ship_ok = true;

	private List<int> accidents = new List<int>(); //응답으로 받은 키값
	/// <summary>
	/// One list of choice ids per accidentN_choices field, appended in field order 1 to 5; fields
	/// whose first token is "null" add no list.
	/// </summary>
	private List<List<int>> accident_choices = new List<List<int>>();
	/// <summary>
	/// Choice ids picked so far, one per answered page; its Count is the index of the page
	/// currently shown.
	/// </summary>
	private List<int> choices = new List<int>();

	/// <summary>
	/// InitModal plays the open sound and registers the modal. If it is already showing, Hide
	/// followed by SetReopen replays the close and open tweens after hidingTime instead of showing
	/// at once.
	/// </summary>
	public void Init(PopupFullscreen _parentFullPopup, int _mission_type, int _free_mission_queue, int _free_adjutant, bool _showOnly)
	{
		InitModal(_parentFullPopup);

		mission_type = _mission_type;
		free_mission_queue = _free_mission_queue;
		free_adjutant = _free_adjutant;
		ship_ok = true;
		showOnly = _showOnly;
		showBack = false;
		missiondata = null;

		Refresh();

		if (IsShow())
		{
			Hide();
			SetReopen();
		}
		else
			Show();
	}

	public void InitForAccident(JSONNode _missiondata)
	{
		missiondata = _missiondata;

		// Clearing all three lists restarts planning at the first accident whenever new mission
		// data arrives.
		accidents.Clear();
		accident_choices.Clear();
		choices.Clear();

		// A value such as "{12,7}" is trimmed to "12,7" and split to ["12","7"], which gives
		// accidents [12, 7]. int.Parse throws on any token that is not a plain integer.
		string[] args = missiondata["accidentnos"].Value.TrimStart('{').TrimEnd('}').Split(',');
		for (int i = 0; i < args.Length; i++)
			accidents.Add(int.Parse(args[i]));

		string[] tokens = missiondata["accident1_choices"].Value.TrimStart('{').TrimEnd('}').Split(',');
		// Split always returns at least one element, so only the "null" test can skip a field; a
		// field whose value is "null" stays "null" after trimming.
		if (tokens.Length > 0 && tokens[0] != "null")
		{
			accident_choices.Add(new List<int>());
			for (int i = 0; i < tokens.Length; i++)
				accident_choices[accident_choices.Count - 1].Add(int.Parse(tokens[i]));
		}
		tokens = missiondata["accident2_choices"].Value.TrimStart('{').TrimEnd('}').Split(',');
		if (tokens.Length > 0 && tokens[0] != "null")
		{
			accident_choices.Add(new List<int>());
			for (int i = 0; i < tokens.Length; i++)
				accident_choices[accident_choices.Count - 1].Add(int.Parse(tokens[i]));
		}
		tokens = missiondata["accident3_choices"].Value.TrimStart('{').TrimEnd('}').Split(',');
		if (tokens.Length > 0 && tokens[0] != "null")
		{
			accident_choices.Add(new List<int>());
			for (int i = 0; i < tokens.Length; i++)
				accident_choices[accident_choices.Count - 1].Add(int.Parse(tokens[i]));
		}
		tokens = missiondata["accident4_choices"].Value.TrimStart('{').TrimEnd('}').Split(',');
		if (tokens.Length > 0 && tokens[0] != "null")
		{
			accident_choices.Add(new List<int>());
			for (int i = 0; i < tokens.Length; i++)
				accident_choices[accident_choices.Count - 1].Add(int.Parse(tokens[i]));
		}
		tokens = missiondata["accident5_choices"].Value.TrimStart('{').TrimEnd('}').Split(',');
		if (tokens.Length > 0 && tokens[0] != "null")
		{
			accident_choices.Add(new List<int>());
			for (int i = 0; i < tokens.Length; i++)
				accident_choices[accident_choices.Count - 1].Add(int.Parse(tokens[i]));
		}

		Refresh();

		if (IsShow())
		{
			Hide();
			SetReopen();
		}
		else
			Show();
	}

	public void Refresh()
	{
		// If the mission type is unknown, the title and both stage panels keep their previous
		// content, but the fleet panel below is still redrawn.
		if (GameManager.Instance.missionInfos.ContainsKey(mission_type))
		{
			MissionInfo missionInfo = GameManager.Instance.missionInfos[mission_type];
			lbTitle.text = missionInfo.mission_name;
			spTitleBanner.spriteName = missionInfo.banner_image;
			ResourceManager.Instance.SetSpriteAtlas("MissionPictureAtlas", spTitleBanner, false, 1.0f);

			if (missiondata == null || showBack)
			{
				objBriefing.SetActive(true);
				objAccident.SetActive(false);
				trFleetPanel.gameObject.SetActive(true);
				lbFleetLabel.gameObject.SetActive(true);
				btnBack.gameObject.SetActive(false);

				lbTitleSub.text = "부관과 함대로 임무를 수행해보세요.";

				lbMission.text = "임무 설명";

				// required_time is in minutes. For example, 30 becomes 1800 seconds before it is
				// formatted.
				lbTime.text = GameUtils.SecondsToTimeString(missionInfo.required_time * 60, true);

				lbDesc.text = "[9ca4a7]" + missionInfo.mission_desc + "[-]";

				lbConfirm.text = "확인";

				// Index i of required_ships stands for ship id 101 + i, so required_ships needs at
				// least ten entries. Any positive count that the user's free units cannot cover
				// clears ship_ok.
				int missionship_count = 0;
				int[] requred_ship_ids = new int[10];
				int[] requred_ship_cnts = new int[10];
				for (int i = 0, cnt = 10; i < cnt; i++)
				{
					requred_ship_ids[i] = 101 + i;
					requred_ship_cnts[i] = missionInfo.required_ships[i];

					if (requred_ship_cnts[i] > 0)
					{
						missionship_count++;

						if (!GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey(requred_ship_ids[i]) ||
						   GenericSingleton<UserInfo>.Instance.unitsData[requred_ship_ids[i]].free_unit_count < requred_ship_cnts[i])
							ship_ok = false;
					}
				}

				// Includes inactive slots, so slots created on earlier refreshes are hidden here
				// and reused in order; new slots are created only when more ship types are
				// required than exist.
				PopupMissionPlayModalShip[] shipSlots = trRequiredShips.GetComponentsInChildren<PopupMissionPlayModalShip>(true);
				for (int i = 0, cnt = shipSlots.Length; i < cnt; i++)
					shipSlots[i].gameObject.SetActive(false);

				int ishow = 0;
				for (int i = 0, cnt = 10; i < cnt; i++)
				{
					if (requred_ship_cnts[i] > 0)
					{
						if (ishow < shipSlots.Length)
						{
							shipSlots[ishow].gameObject.SetActive(true);
							shipSlots[ishow].Init(ishow, requred_ship_ids[i], requred_ship_cnts[i]);
						}
						else
						{
							GameObject shipitem = ResourceManager.Instance.CreateObject("UI", "PopupMissionPlayModalShip", trRequiredShips.gameObject, false);
							shipitem.GetComponent<PopupMissionPlayModalShip>().Init(ishow, requred_ship_ids[i], requred_ship_cnts[i]);
						}
						ishow++;
					}
				}

				lbResource1.gameObject.SetActive(true);
				lbResource2.gameObject.SetActive(true);
				lbResource3.gameObject.SetActive(true);
				// Each reward type takes the first free slot in the order crystal, gas,
				// antimatter, as sprite type 2, 3 or 4. For example, crystal 0, gas 500 and
				// antimatter 200 put gas in slot 0, antimatter in slot 1 and leave slot 2 hidden.
				bool[] halfExist = { false, false, false };
				int[] halfVals = { 0, 0, 0 };
				int[] halfTypes = { 0, 0, 0 };
				for (int i = 0; i < 3; i++)
				{
					if (missionInfo.reward_crystal > 0 && !halfExist[i])
					{
						halfExist[i] = true;
						halfVals[i] = missionInfo.reward_crystal;
						halfTypes[i] = 2;
						break;
					}
				}
				for (int i = 0; i < 3; i++)
				{
					if (missionInfo.reward_gas > 0 && !halfExist[i])
					{
						halfExist[i] = true;
						halfVals[i] = missionInfo.reward_gas;
						halfTypes[i] = 3;
						break;
					}
				}
				for (int i = 0; i < 3; i++)
				{
					if (missionInfo.reward_antimatter > 0 && !halfExist[i])
					{
						halfExist[i] = true;
						halfVals[i] = missionInfo.reward_antimatter;
						halfTypes[i] = 4;
						break;
					}
				}
				UILabel[] halfLabels = { lbResource1, lbResource2, lbResource3 };
				UISprite[] halfSprites = { spResource1Icon, spResource2Icon, spResource3Icon };
				for (int i = 0; i < 3; i++)
				{
					if (halfExist[i])
					{
						// Formats with thousands separators, so 1234567 shows as "1,234,567".
						halfLabels[i].text = string.Format("{0:#,##0}", halfVals[i]);
						halfSprites[i].spriteName = "icon_resoure" + halfTypes[i];
						halfLabels[i].gameObject.SetActive(true);
					}
					else
						halfLabels[i].gameObject.SetActive(false);
				}
			}
			else
			{
				objBriefing.SetActive(false);
				objAccident.SetActive(true);
				trFleetPanel.gameObject.SetActive(false);
				lbFleetLabel.gameObject.SetActive(false);
				btnBack.gameObject.SetActive(true);

				lbTitleSub.text = "이번 임무에서는 다음과 같은 사건 발생이 예상됩니다.";
				// The page number is choices.Count + 1. After two of three answers it reads (3/3).
				lbAccidentTitle.text = "임무 계획 (" + (choices.Count + 1) + "/" + accidents.Count + ")";
				lbAccidentTitleSub.text = "- 돌발상황 시 적절한 대처 방법을 선택해주세요.";

				// Once every accident is answered, the accident texts and buttons are left as they
				// were.
				if (choices.Count < accidents.Count)
				{
					int idx = choices.Count;

					if (missionInfo.missionAccidentInfos.ContainsKey(accidents[idx]))
					{
						MissionAccidentInfo info = missionInfo.missionAccidentInfos[accidents[idx]];
						lbAccidentDesc.text = "[9ca4a7]" + info.accident_desc + "[-]";

						// Only positive ids count as real choices, and the button label is chosen
						// by the id's position (0 to 2) in the list.
						int real_choice_cnt = 0;
						var list = accident_choices[idx];
						for (int i = 0, cnt = list.Count; i < cnt; i++)
						{
							if (list[i] > 0)
							{
								real_choice_cnt++;
								if (missionInfo.missionChoiceInfos.ContainsKey(list[i]))
								{
									MissionChoiceInfo choiceInfo = missionInfo.missionChoiceInfos[list[i]];
									if (i == 0)
										btnAccidentChoice1Label.text = choiceInfo.choice_name;
									else if (i == 1)
										btnAccidentChoice2Label.text = choiceInfo.choice_name;
									else if (i == 2)
										btnAccidentChoice3Label.text = choiceInfo.choice_name;
								}
							}
						}
						// With exactly two real choices the first two buttons sit at x = -140 and
						// 140 and the third is hidden; any other count gives the three-button
						// layout at -280, 0 and 280.
						if (real_choice_cnt == 2)
						{
							Vector3 v = btnAccidentChoice1.transform.localPosition;
							btnAccidentChoice1.transform.localPosition = new Vector3(-140, v.y, 0);
							btnAccidentChoice2.transform.localPosition = new Vector3(140, v.y, 0);
							btnAccidentChoice3.gameObject.SetActive(false);
						}
						else
						{
							Vector3 v = btnAccidentChoice1.transform.localPosition;
							btnAccidentChoice1.transform.localPosition = new Vector3(-280, v.y, 0);
							btnAccidentChoice2.transform.localPosition = new Vector3(0, v.y, 0);
							btnAccidentChoice3.transform.localPosition = new Vector3(280, v.y, 0);
							btnAccidentChoice3.gameObject.SetActive(true);
						}
					}
				}
			}
		}

		// The free-fleet panel is redrawn on every Refresh, whichever stage is shown.
		if (trFleetPanel != null)
		{
			lbFleetLabel.text = "보유 함대:";

			ShipyardCurrentShipIcon[] shipIcons = trFleetPanel.GetComponentsInChildren<ShipyardCurrentShipIcon>(true);
			for (int i = 0, cnt = shipIcons.Length; i < cnt; i++)
				shipIcons[i].gameObject.SetActive(false);

			// The first pass counts unit types with free units so each icon gets the total along
			// with its index. Both passes walk the same unmodified dictionary, so the indexes
			// match the count.
			int total = 0;
			if (GenericSingleton<UserInfo>.Instance.unitsData.Count > 0)
			{
				foreach (KeyValuePair<int, UserUnitData> item in GenericSingleton<UserInfo>.Instance.unitsData)
				{
					if (item.Value.free_unit_count > 0)
						total++;
				}

				int ishow = 0;
				foreach (KeyValuePair<int, UserUnitData> item in GenericSingleton<UserInfo>.Instance.unitsData)
				{
					if (item.Value.free_unit_count > 0)
					{
						if (ishow < shipIcons.Length)
						{
							shipIcons[ishow].gameObject.SetActive(true);
							shipIcons[ishow].Init(item.Value.unitid, item.Value.free_unit_specialization_id, item.Value.free_unit_count, ishow, total);
						}
						else
						{
							GameObject shipIconItem = ResourceManager.Instance.CreateObject("UI", "ShipyardCurrentShipIcon", trFleetPanel.gameObject, false);
							shipIconItem.GetComponent<ShipyardCurrentShipIcon>().Init(item.Value.unitid, item.Value.free_unit_specialization_id, item.Value.free_unit_count, ishow, total);
						}
						ishow++;
					}
				}
			}
		}
	}

	public void OnClickChoice1()
	{
		Choice(0);
	}

	public void OnClickChoice2()
	{
		Choice(1);
	}

	public void OnClickChoice3()
	{
		Choice(2);
	}

	public void Choice(int choice_idx)
	{
		// Appends the id for the current page. When every list already has an answer, it
		// overwrites the last one instead; in both cases choice_idx is a button position from 0 to
		// 2.
		if (choices.Count < accident_choices.Count)
			choices.Add(accident_choices[choices.Count][choice_idx]);
		else if (accident_choices.Count > 0)
			choices[accident_choices.Count-1] = accident_choices[accident_choices.Count-1][choice_idx];

		// Completion is measured against accident_choices.Count. For example, with two lists, the
		// second click makes choices [a, b] and opens the adjutant picker, passing this modal.
		if (choices.Count >= accident_choices.Count) // 다음 : 부관 선택으로 넘어간다.
		{
			GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "MissionAdjutantSelectPopup", true);
			go.SetActive(true);
			go.GetComponent<MissionAdjutantSelectPopup>().Init(this);
		}
		else
		{
			Refresh();

			if (IsShow())
			{
				Hide();
				SetReopen();
			}
			else
				Show();
		}
	}

	public void OnClickBack()
	{
		// Dropping the last answer steps back one page. On the first page there is none to drop,
		// so showBack returns to the briefing while keeping missiondata, and the next confirm goes
		// back to planning without a new request.
		if (choices.Count > 0)
			choices.RemoveAt(choices.Count - 1);
		else
			showBack = true;
		
		Refresh();
		
		if (IsShow())
		{
			Hide();
			SetReopen();
		}
		else
			Show();
	}

	public void OnClickBriefingConfirm()
	{
		// Checks run in a fixed order: showOnly, then adjutant, mission slot and ships. Only the
		// first failing check shows its message.
		if (showOnly)
			OnClose();
		else if (free_adjutant == 0)
		{
			GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
			if (popup != null)
			{
				popup.GetComponent<ConfirmPopup>().Init(null, null, string.Format("임무를 수행할 부관이 없습니다."));
				popup.SetActive(true);
			}
		}
		else if (free_mission_queue == 0)
		{
			GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
			if (popup != null)
			{
				popup.GetComponent<ConfirmPopup>().Init(null, null, string.Format("수행중인 임무 수가 최대치에 도달하였습니다.\n함대관제센터를 업그레이드 해야합니다."));
				popup.SetActive(true);
			}
		}
		else if (!ship_ok)
		{
			GameObject popup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
			if (popup != null)
			{
				popup.GetComponent<ConfirmPopup>().Init(null, null, string.Format("함선이 부족합니다."));
				popup.SetActive(true);
			}
		}
		else
		{
			// The server is asked for mission data only the first time. After a return from
			// planning, the stored data is reused.
			if (missiondata == null) //첫 함대 파견
			{
				WWWForm form = new WWWForm();
				form.AddField("mission_type", mission_type);

				NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "get_mission_data", form, true);
			}
			else
			{
				showBack = false;
				Refresh();

				if (IsShow())
				{
					Hide();
					SetReopen();
				}
				else
					Show();
			}
		}
	}

	public void SelectAdjutant(int adjutantid)
	{
		WWWForm form = new WWWForm();
		form.AddField("mission_type", mission_type);

		// The choices are numbered from 1, so two answers are sent as choice1 and choice2 in page
		// order.
		for (int i = 0, cnt = choices.Count; i < cnt; i++)
			form.AddField("choice"+(i+1), choices[i]);

		form.AddField("adjutantid", adjutantid);

		NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "play_mission", form, true);
	}
}
