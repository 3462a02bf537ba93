/*
 * Drives the row of action buttons shown under a selected defense unit. SetSelectedUnitNo stores
 * the unit number and calls Refresh. Refresh looks the unit up in either the player's or the
 * visited player's defense data, sets the name label and builds the list of buttons allowed for
 * that unit type and mode. It then centres those buttons in a row, parks all the others below it,
 * and shows or hides the bar with tweens. Every click handler works on the stored unit number:
 * some open popups, while removing, saving, paying or cancelling first show an OK/Cancel popup
 * whose OK handler sends a request to the game server.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenseBottomButtons : MonoBehaviour {

	public GameObject objNameBg;
	public UILabel lbName;
	public Transform trAnchor;

	/// <summary>
	/// Selected unit number; -1, or any value of 0 or below, means nothing is selected and the bar
	/// hides.
	/// </summary>
	int unitno = -1;
	/// <summary>
	/// Holds the last argument passed to Show, so IsShow can report visibility without inspecting
	/// the tweens.
	/// </summary>
	bool isShow = false;
	/// <summary>
	/// Fetched from the UI root the first time SetSelectedUnitNo runs, and reused after that.
	/// </summary>
	DefenseScript defenseScript;

	/// <summary>
	/// Tweens on the anchor are split by tweenGroup: group 1 is the show animation and group 2 the
	/// hide animation. Each call restarts one group from its beginning and disables the other, so
	/// the two never run at the same time. Tweens in any other group are left untouched.
	/// </summary>
	public void Show(bool show)
	{
		isShow = show;
		UITweener[] uiTweens = trAnchor.GetComponents<UITweener>();
		if (show)
		{
			for(int x = 0; x < uiTweens.Length; x++)
			{
				if(uiTweens[x].tweenGroup == 1)
				{
					uiTweens[x].ResetToBeginning();
					uiTweens[x].enabled = true;
				}
				else if(uiTweens[x].tweenGroup == 2)
				{
					uiTweens[x].enabled = false;
				}
			}
		}
		else
		{
			for(int x = 0; x < uiTweens.Length; x++)
			{
				if(uiTweens[x].tweenGroup == 2)
				{
					uiTweens[x].ResetToBeginning();
					uiTweens[x].enabled = true;
				}
				else if(uiTweens[x].tweenGroup == 1)
				{
					uiTweens[x].enabled = false;
				}
			}
		}
		// Refresh always ends by calling Show, so this line decides the final state of the name
		// background: it is on whenever a unit number above 0 is selected.
		objNameBg.SetActive(show);
	}

	public bool IsShow()
	{
		return isShow;
	}

	public void SetSelectedUnitNo(int _unitno)
	{
		if (defenseScript == null)
			defenseScript = UIManager.Instance.uiRoot.GetComponent<DefenseScript>();

		// Stored before Refresh runs, because Refresh reads it for both the tutorial condition and
		// the data lookup.
		unitno = _unitno;

		Refresh();
	}

	public void Refresh()
	{
		if (defenseScript != null)
			defenseScript.SetTutorialCondition("selectedunitno", unitno.ToString());

		// Hidden first, and switched back on only once the unit and its item info are both found.
		objNameBg.SetActive(false);

		List<string> activableBtnList = new List<string>();
		if (unitno > 0)
		{
			Dictionary<int, UserDefenseData> defensesData;
			// Visiting another player's base reads that player's defense data instead of the local
			// player's.
			if(GameManager.Instance.isVisitMode == false)
				defensesData = GenericSingleton<UserInfo>.Instance.defensesData;
			else
				defensesData = GenericSingleton<VisitInfo>.Instance.defensesData;

			if (defensesData.ContainsKey(unitno))
			{
				UserDefenseData userDefenseData = defensesData [unitno];

				// Item info is keyed by an item id derived from the unit id; a unit with no item
				// entry gets no name and no buttons.
				int itemid = defenseScript.GetDefenseItemIdByUnitId(userDefenseData.unitid);
				if (GameManager.Instance.defenseItemInfos.ContainsKey(itemid))
				{
					objNameBg.SetActive(true);

					// Unit id 0 and ids 101 to 199 show the name without a level and offer only
					// the organization button, and that only outside visit mode.
					if(userDefenseData.unitid == 0 || (userDefenseData.unitid > 100 && userDefenseData.unitid < 200))
					{
						lbName.text = GameManager.Instance.defenseItemInfos[itemid].name;

						if(GameManager.Instance.isVisitMode == false)
							activableBtnList.Add("OrganizaionBtn");
					}
					else
					{
						lbName.text = "[1cbdec]Lv."+userDefenseData.unitlevel+"[-] "+GameManager.Instance.defenseItemInfos[itemid].name;

						// Unit 9997, the type the gather requests act on, gets only the two gather
						// buttons, and only outside visit mode.
						if(userDefenseData.unitid == 9997)
						{
							// 데브리
							if(GameManager.Instance.isVisitMode == false)
							{
								activableBtnList.Add("GatherBtn");
								activableBtnList.Add("GatherAllBtn");
							}
						}
						else
						{
							// Every other unit type gets the information button, even in visit
							// mode; the buttons below it require the player's own base.
							activableBtnList.Add("InformationBtn");

							if(GameManager.Instance.isVisitMode == false)
							{
								UnitInfo unitInfo = GameManager.Instance.unitInfos[userDefenseData.unitid];
								
								// A nonzero completion time means an upgrade is running, so
								// finish-now and cancel are offered instead of upgrade, remove and
								// save.
								if(userDefenseData.upgrade_complete_time > 0)
								{
									activableBtnList.Add("CompleteNowBtn");
									activableBtnList.Add("CancelBtn");
								}
								else
								{
									// Upgrade is offered while the level is below the number of
									// level entries in the first specialization; with 10 entries,
									// level 9 can upgrade and level 10 cannot.
									if(userDefenseData.unitlevel < unitInfo.unitSpecializationInfos[0].unitLevelInfos.Count)
										activableBtnList.Add("UpgradeBtn");

									// Remove is withheld from unit 1001 and from ids 1004 to 1008;
									// every other id in this branch can be removed.
									if(userDefenseData.unitid != 1001)				// 본성
									{
										if(userDefenseData.unitid < 1004 || userDefenseData.unitid > 1008)		// 본성 지원건물
											activableBtnList.Add("RemoveBtn");
									}

									// Ids 201 to 299 can also be stored away with the save button.
									if(userDefenseData.unitid >= 201 && userDefenseData.unitid <= 299) // 순찰정
										activableBtnList.Add("SaveBtn");
								}
								
								// These building-specific buttons are added whether or not an
								// upgrade is running.
								if(userDefenseData.unitid == 1001)
									activableBtnList.Add("PlanetBtn");
								else if(userDefenseData.unitid == 1004)
								{
									activableBtnList.Add("SupportBtn");
									activableBtnList.Add("ExploreBtn");
								}
								else if(userDefenseData.unitid == 1005)
									activableBtnList.Add("ResearchBtn");
								else if(userDefenseData.unitid == 1006)
									activableBtnList.Add("StorageBtn");
								else if(userDefenseData.unitid == 1007)
								{
									activableBtnList.Add("ShipyardBtn");
									activableBtnList.Add("FlagshipBtn");
								}
								else if(userDefenseData.unitid == 1008)
									activableBtnList.Add("MissionBtn");
							}		// 탐방 모드가 아닐 때
						}
					}
				}
			}
		}

		// Each key names a child of trAnchor, and its flag records whether that button joined the
		// active row. A button name missing from this table would never be parked below the row.
		Dictionary<string, bool> btnCheck = new Dictionary<string, bool>();
		btnCheck.Add("InformationBtn", false);
		btnCheck.Add("UpgradeBtn", false);
		btnCheck.Add("RemoveBtn", false);
		btnCheck.Add("CompleteNowBtn", false);
		btnCheck.Add("CancelBtn", false);
		btnCheck.Add("OrganizaionBtn", false);
		btnCheck.Add("GatherBtn", false);
		btnCheck.Add("GatherAllBtn", false);
		btnCheck.Add("PlanetBtn", false);
		btnCheck.Add("ShipyardBtn", false);
		btnCheck.Add("ResearchBtn", false);
		btnCheck.Add("SupportBtn", false);
		btnCheck.Add("MissionBtn", false);
		btnCheck.Add("ExploreBtn", false);
		btnCheck.Add("SaveBtn", false);
		btnCheck.Add("StorageBtn", false);
		btnCheck.Add("FlagshipBtn", false);

		// Active buttons sit at y -216, 100 apart and centred on 0, in the order they were added.
		// The maths is integer: for 3 buttons the offset is (3-1)*100/2 = 100, giving x = -100, 0,
		// 100; for 4 buttons it is 150, giving -150, -50, 50, 150.
		for(int x = 0, count = activableBtnList.Count; x < count; x++)
		{
			if(btnCheck.ContainsKey(activableBtnList[x]))
				btnCheck[activableBtnList[x]] = true;

			trAnchor.Find(activableBtnList[x]).localPosition = new Vector3(100 * x - (count - 1) * 100 / 2, -216f, 0f);
		}

		// Buttons that are not active are moved down to y -316, below the row, rather than being
		// deactivated.
		foreach(KeyValuePair<string, bool> kvp in btnCheck)
		{
			if(kvp.Value == false)
				trAnchor.Find(kvp.Key).localPosition = new Vector3(0f, -316f, 0f);
		}

		// Calling Refresh with no selection therefore plays the hide tweens.
		if (unitno > 0)
			Show(true);
		else
			Show(false);
	}

	public int GetSelectedUnitNo()
	{
		return unitno;
	}

	/// <summary>
	/// Looks the button up by its child name under trAnchor, the same names Refresh uses.
	/// </summary>
	public Transform GetButton(string btnName)
	{
		return trAnchor.Find(btnName);
	}

	public void OnClickInformation()
	{
		// Every focused space object under the Space child of the grandparent gets ValidatePos
		// with its own unit number before the popup opens; the upgrade and organization handlers
		// do the same.
		DefenseSpaceObject[] defenseSpaceObjs = transform.parent.parent.Find("Space").GetComponentsInChildren<DefenseSpaceObject>();
		for (int x = 0, xcount = defenseSpaceObjs.Length; x < xcount; x++)
			if (defenseSpaceObjs[x].isFocused())
				defenseSpaceObjs[x].ValidatePos(defenseSpaceObjs[x].GetUnitNo());

		GameObject popupInformation = UIManager.Instance.GetInstantPanelPopup("UI", "PopupDefenseInformationModal", true);
		if (popupInformation != null)
		{
			popupInformation.SetActive(true);
			popupInformation.GetComponent<PopupDefenseInformationModal>().Init(unitno, false);
		}
	}

	public void OnClickUpgrade()
	{
		DefenseSpaceObject[] defenseSpaceObjs = transform.parent.parent.Find("Space").GetComponentsInChildren<DefenseSpaceObject>();
		for (int x = 0, xcount = defenseSpaceObjs.Length; x < xcount; x++)
			if (defenseSpaceObjs[x].isFocused())
				defenseSpaceObjs[x].ValidatePos(defenseSpaceObjs[x].GetUnitNo());

		GameObject popupInformation = UIManager.Instance.GetInstantPanelPopup("UI", "PopupDefenseInformationModal", true);
		if (popupInformation != null)
		{
			popupInformation.SetActive(true);
			// Opens the same information popup as OnClickInformation, but passes true where that
			// handler passes false.
			popupInformation.GetComponent<PopupDefenseInformationModal>().Init(unitno, true);
		}

		UIManager.Instance.sceneBase.SetTutorialEvent("clickupgrade", null, unitno);
	}

	public void OnClickRemove()
	{
		GameObject okcancelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (okcancelPopup != null)
		{
			// The refund shown is 30 plus the player's bonus. With a bonus of 5.5 the text reads
			// 35.5; the #.## format drops trailing zeros, so a bonus of 0 shows 30.
			string message = string.Format("선택한 유닛을 제거하시겠습니까?\n유닛 제거 시 소모된 자원의 {0:#.##}%를 회수할 수 있습니다.", 30f + GenericSingleton<UserInfo>.Instance.increase_satellite_refund);
			// The popup receives this object and the OK handler's name as a string, so renaming
			// OnClickRemoveOk, or the other OK handlers used this way, means changing the matching
			// string too.
			okcancelPopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickRemoveOk", null, message);
			okcancelPopup.SetActive(true);
		}
	}

	public void OnClickRemoveOk()
	{
		// Checks the local player's data, not visit data, and sends the request only if the unit
		// number is still present.
		if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(unitno))
		{
			WWWForm form = new WWWForm();
			form.AddField("unitno", unitno);

			// GameManager.Instance is passed to the network manager together with the request name
			// and the form carrying the unit number.
			NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "remove_defense_unit", form, true);
		}
	}

	public void OnClickSave()
	{
		GameObject okcancelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (okcancelPopup != null)
		{
			string message = string.Format("선택한 유닛을 위성 격납고에 보관하시겠습니까?\n보관된 위성은 로봇관리소의 위성 격납고에서 꺼내올 수 있습니다.");
			okcancelPopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickSaveOk", null, message);
			okcancelPopup.SetActive(true);
		}
	}

	public void OnClickSaveOk()
	{
		if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(unitno))
		{
			WWWForm form = new WWWForm();
			form.AddField("unitno", unitno);

			NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "save_defense_unit", form, true);
		}
	}

	public void OnClickConstructNow()
	{
		if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(unitno))
		{
				int upgradeCompleteTime = GenericSingleton<UserInfo>.Instance.defensesData[unitno].upgrade_complete_time;
				System.DateTime completeDateTime = GameUtils.ToDateTime(upgradeCompleteTime);
				// Seconds left until the stored completion time, measured against the local clock.
				int timeLeft = (int)(completeDateTime - System.DateTime.Now).TotalSeconds;

				GameObject popupOKCancel = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if (popupOKCancel != null)
				{
					// The price is one per started minute, because timeLeft / 60 is integer
					// division: 125 seconds gives 2 + 1 = 3, and anything under 60 seconds gives
					// 1.
					popupOKCancel.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickConstructNowOk", null,
					                                                 string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 건설을 즉시 완료합니다.", (timeLeft / 60) + 1));
					popupOKCancel.SetActive(true);
				}
		}
	}

	public void OnClickConstructNowOk()
	{
		if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(unitno))
		{
			WWWForm form = new WWWForm();
			form.AddField("unitno", unitno);
			
			NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "upgrade_defense_unit_now", form, true);

			// The tutorial event is raised in the same call that hands the request to the network
			// manager.
			UIManager.Instance.sceneBase.SetTutorialEvent("clickupgradenow", null, unitno);
		}
	}

	public void OnClickConstructCancel()
	{
		GameObject popupOKCancel = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if (popupOKCancel != null)
		{
			popupOKCancel.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickConstructCancelOk", null,
			                                                 string.Format("업그레이드를 중단합니다.\n중단 시 자원의 50%를 돌려받을 수 있습니다."));
			popupOKCancel.SetActive(true);
		}
	}

	public void OnClickConstructCancelOk()
	{
		if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(unitno))
		{
			WWWForm form = new WWWForm();
			form.AddField("unitno", unitno);

			NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "upgrade_defense_unit_cancel", form, true);
		}
	}

	public void OnClickOrganization()
	{
		DefenseSpaceObject[] defenseSpaceObjs = transform.parent.parent.Find("Space").GetComponentsInChildren<DefenseSpaceObject>();
		for (int x = 0, xcount = defenseSpaceObjs.Length; x < xcount; x++)
			if (defenseSpaceObjs[x].isFocused())
				defenseSpaceObjs[x].ValidatePos(defenseSpaceObjs[x].GetUnitNo());

		GameObject popupFleet = UIManager.Instance.GetInstantPanelPopup("UI", "DefenseFleetPopup", true);
		if (popupFleet != null)
		{
			popupFleet.SetActive(true);
			popupFleet.GetComponent<DefenseFleetPopup>().Init(unitno);
		}
	}

	public void OnClickGather()
	{
		if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(unitno))
		{
			UserDefenseData userDefenseData = GenericSingleton<UserInfo>.Instance.defensesData[unitno];
			
			// If adding this unit's stored crystal, gas or antimatter to the current amount would
			// push any one of them past its maximum, the player must confirm first; otherwise the
			// gather request goes out at once.
			if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetCurrentValue() + userDefenseData.crystal > GenericSingleton<UserInfo>.Instance.crystal_max ||
			    GenericSingleton<UserInfo>.Instance.gas_updater.GetCurrentValue() + userDefenseData.gas > GenericSingleton<UserInfo>.Instance.gas_max ||
			    GenericSingleton<UserInfo>.Instance.antimatter_updater.GetCurrentValue() + userDefenseData.antimatter > GenericSingleton<UserInfo>.Instance.antimatter_max)
			{
				GameObject popupOKCancel = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if (popupOKCancel != null)
				{
					popupOKCancel.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickGatherConfirmOk", null, "데브리 자원이 저장고를 초과합니다.\n수거를 진행하시겠습니까?");
					popupOKCancel.SetActive(true);
				}
			}
			else
			{
				// The take sound plays only on this direct path, not after confirming in the
				// popup.
				OnClickGatherConfirmOk();

				SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
			}
		}
	}

	public void OnClickGatherAll()
	{
		int totalCrystal = 0;
		int totalGas = 0;
		int totalAntimatter = 0;

		// Sums the resources of every 9997 unit the local player owns, so the overflow check
		// covers the whole batch.
		foreach (KeyValuePair<int, UserDefenseData> kvp in GenericSingleton<UserInfo>.Instance.defensesData)
		{
			if (kvp.Value.unitid == 9997)
			{
				totalCrystal += kvp.Value.crystal;
				totalGas += kvp.Value.gas;
				totalAntimatter += kvp.Value.antimatter;
			}
		}

		if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetCurrentValue() + totalCrystal > GenericSingleton<UserInfo>.Instance.crystal_max ||
		    GenericSingleton<UserInfo>.Instance.gas_updater.GetCurrentValue() + totalGas > GenericSingleton<UserInfo>.Instance.gas_max ||
		    GenericSingleton<UserInfo>.Instance.antimatter_updater.GetCurrentValue() + totalAntimatter > GenericSingleton<UserInfo>.Instance.antimatter_max)
		{
			GameObject popupOKCancel = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
			if (popupOKCancel != null)
			{
				popupOKCancel.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickGatherAllConfirmOk", null, "데브리 자원이 저장고를 초과합니다.\n수거를 진행하시겠습니까?");
				popupOKCancel.SetActive(true);
			}
		}
		else
		{
			OnClickGatherAllConfirmOk();
			SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
		}
	}

	public void OnClickGatherConfirmOk()
	{
		// Requires only a positive unit number, and sends no request when nothing is selected.
		if (unitno > 0)
		{
			WWWForm form = new WWWForm();
			form.AddField("unitno", unitno);
			
			NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "gather_debris", form, true);
		}
	}

	public void OnClickGatherAllConfirmOk()
	{
		// Sent with no form data, so no unit number is included.
		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "gather_debris_all", null, true);
	}

	public void OnClickPlanetManage()
	{
		GameObject popupBuild = UIManager.Instance.GetInstantPanelPopup("UI", "PopupBuild", true);
		if (popupBuild != null)
		{
			popupBuild.SetActive(true);
			popupBuild.GetComponent<PopupBuild>().Init();
		}

		// The tutorial event carries the selected unit number even though the popup's Init takes
		// no arguments.
		UIManager.Instance.sceneBase.SetTutorialEvent("clickbuild", null, unitno);
	}

	public void OnClickShipyard()
	{
		GameObject popupShipyard = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShipyard", true);
		if (popupShipyard != null)
		{
			popupShipyard.SetActive(true);
			popupShipyard.GetComponent<PopupShipyard>().Init();
		}

		UIManager.Instance.sceneBase.SetTutorialEvent("clickshipyard", null, unitno);
	}

	public void OnClickResearch()
	{
		GameObject popupResearch = UIManager.Instance.GetInstantPanelPopup("UI", "PopupResearch", true);
		if (popupResearch != null)
		{
			popupResearch.SetActive(true);
			popupResearch.GetComponent<PopupResearch>().Init(0, 0);
		}

		UIManager.Instance.sceneBase.SetTutorialEvent("clicklab", null, unitno);
	}

	public void OnClickSupport()
	{
		GameObject popupSupport = UIManager.Instance.GetInstantPanelPopup("UI", "PopupSupport", true);
		if (popupSupport != null)
		{
			popupSupport.SetActive(true);
			popupSupport.GetComponent<PopupSupport>().Init();
		}
	}

	public void OnClickMission()
	{
		GameObject popupMission = UIManager.Instance.GetInstantPanelPopup("UI", "PopupMission", true);
		if (popupMission != null)
		{
			popupMission.SetActive(true);
			popupMission.GetComponent<PopupMission>().Init();
		}

		UIManager.Instance.sceneBase.SetTutorialEvent("clickmission", null, unitno);
	}

	public void OnClickExplore()
	{
		GameObject popupExplore = UIManager.Instance.GetInstantPanelPopup("UI", "PopupExplore", true);
		if (popupExplore != null)
		{
			popupExplore.SetActive(true);
			popupExplore.GetComponent<PopupExplore>().Init(0);
		}
	}

	public void OnClickStorage()
	{
		GameObject popupStorage = UIManager.Instance.GetInstantPanelPopup("UI", "StoragePopup", true);
		if (popupStorage != null)
		{
			popupStorage.SetActive(true);
			popupStorage.GetComponent<StoragePopup>().Init();
		}
	}

	public void OnClickFlagship()
	{
		// Only shows an instant message; no popup or request is made.
		UIManager.Instance.ShowInstantMessage("업데이트 준비중입니다.", 2);
	}
}
