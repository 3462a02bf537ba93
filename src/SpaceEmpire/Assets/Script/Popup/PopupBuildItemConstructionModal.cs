/*
 * Shows a modal that describes one building's next level and lets the player start, cancel or
 * instantly finish its construction. Init stores the building id and calls Refresh. Refresh reads
 * static level data from GameManager.Instance.buildingInfos and the player's level and upgrade
 * time from UserInfo.buildingData, then fills the title, effect bars, resource costs and buttons.
 * Refresh also sets nextlevel and the three cannot_build flags, which the click handlers read
 * later, so Refresh must run before any handler. OnClickUpgrade sends its request directly, while
 * abort and build-now first open an OK/Cancel popup whose confirm callbacks send the request to
 * the game server.
 */
using UnityEngine;

public class PopupBuildItemConstructionModal : PopupModal
{
	public UILabel lbTitle;
	public UISprite spImage;
	public UILabel lbTextDesc;
	public UISprite spTextSubImage;

	public Transform trUpgradeBar1;
	public Transform trUpgradeBar2;
	public UISprite spUpgradeBar1Subject;
	public UILabel lbUpgradeBar1Subject;
	public UILabel lbUpgradeBar1BracketPlusValue;
	public UILabel lbUpgradeBar1BracketPlus;
	public UILabel lbUpgradeBar1Bracket;
	public UISprite spUpgradeBar1Before;
	public UISprite spUpgradeBar1After;
	public UISprite spUpgradeBar2Subject;
	public UILabel lbUpgradeBar2Subject;
	public UILabel lbUpgradeBar2BracketPlusValue;
	public UILabel lbUpgradeBar2BracketPlus;
	public UILabel lbUpgradeBar2Bracket;
	public UISprite spUpgradeBar2Before;
	public UISprite spUpgradeBar2After;

	public UILabel lbResource1;
	public UILabel lbResource2;
	public UILabel lbResource3;
	public UILabel lbResource4;

	public UISprite spResource1Icon;
	public UISprite spResource2Icon;
	public UISprite spResource3Icon;
	public UISprite spResource4Icon;

	public UILabel lbText1;
	public UILabel lbText2;

	public UITweener twText2Tween;

	public UIButton btnUpgrade;
	public UIButton btnUpgradeCancel;
	public UIButton btnUpgradeNow;
	public UILabel lbUpgrade;
	public UILabel lbUpgradeTime;
	public UILabel lbUpgradeCancel;
	public UILabel lbUpgradeNow;
	public UILabel lbUpgradeNowStarCredit;

	/// <summary>
	/// Set by Init and used by every request; nextlevel is recomputed on each Refresh and sent with
	/// upgrade and build-now requests.
	/// </summary>
	int buildingid;
	int nextlevel;

	/// <summary>
	/// Reset to false at the start of each Refresh and set only in the branch that lists costs.
	/// OnClickUpgrade blocks the request if any of them is true.
	/// </summary>
	bool cannot_build_by_building;
	bool cannot_build_by_resource;
	bool cannot_build_by_energy;

	/// <summary>
	/// Refresh runs before the show or reopen choice, so the panel is filled before it appears. If
	/// the modal is already visible, it is hidden and SetReopen is called instead of a plain Show.
	/// </summary>
	public void Init(PopupFullscreen _parentFullPopup, int _buildingid)
	{
		this.InitModal(_parentFullPopup);

		this.buildingid = _buildingid;

		this.Refresh();

		if (this.IsShow())
		{
			this.Hide();
			SetReopen();
		}
		else
			Show();
	}

	/// <summary>
	/// If buildingid has no entry in buildingInfos, only the flags are cleared and every widget
	/// keeps its previous contents.
	/// </summary>
	public void Refresh()
	{
		cannot_build_by_building = false;
		cannot_build_by_resource = false;
		cannot_build_by_energy = false;

		if (GameManager.Instance.buildingInfos.ContainsKey(buildingid))
		{
			BuildingInfo buildingInfo = GameManager.Instance.buildingInfos[buildingid];

			// maxlevel is the number of defined levels. A building missing from the player's
			// buildingData is treated as level 0 with no running upgrade.
			int maxlevel = buildingInfo.buildingLevels.Count;

			int curlevel = 0;
			int upgradetime = 0;
			if (GenericSingleton<UserInfo>.Instance.buildingData.ContainsKey(buildingid))
			{
				UserBuildingData userBuildingData = GenericSingleton<UserInfo>.Instance.buildingData[buildingid];

				curlevel = userBuildingData.level;
				upgradetime = userBuildingData.upgradeTime;
			}

			// nextlevel is clamped to the last entry's levelno, so at max level the title shows
			// the max level rather than one past it.
			nextlevel = curlevel + 1;

			BuildingLevel nextBuildingLevel = new BuildingLevel();
			BuildingLevel curBuildingLevel = new BuildingLevel();

			BuildingLevel maxBuildingLevel = buildingInfo.buildingLevels[buildingInfo.buildingLevels.Count - 1];

			if (nextlevel > maxBuildingLevel.levelno)
				nextlevel = maxBuildingLevel.levelno;

			// buildingLevels is indexed as level minus one. For example, curlevel 3 takes index 2
			// as the current level and index 3 as the next level. Out-of-range sides fall back to
			// a fresh BuildingLevel with Init called on it.
			if (curlevel > 0)
				curBuildingLevel = buildingInfo.buildingLevels[curlevel - 1];
			else
				curBuildingLevel.Init();

			if (curlevel < maxlevel)
				nextBuildingLevel = buildingInfo.buildingLevels[curlevel];
			else
				nextBuildingLevel.Init();

			// The bracketed hex codes are NGUI color markup, and [-] ends the color. The same
			// markup marks shortages in red with [ff0000] further down.
			lbTitle.text = buildingInfo.buildingName + " [60e5f5]Lv." + nextlevel + "[-]";

			// Only the last two digits of the id choose the picture. For example, id 105 gives
			// "pop_basic_buildpic005".
			spImage.spriteName = "pop_basic_buildpic00" + buildingid % 100;

			lbTextDesc.text = buildingInfo.buildingDesc;

			// Ids 101 to 107 pick a sub-image in pairs. Any other id leaves the sprite as it was.
			if (buildingid == 101 || buildingid == 102)
			{
				spTextSubImage.spriteName = "pop_basic_buildresoure1";
			}
			else if (buildingid == 103 || buildingid == 104)
			{
				spTextSubImage.spriteName = "pop_basic_buildresoure2";
			}
			else if (buildingid == 105 || buildingid == 106)
			{
				spTextSubImage.spriteName = "pop_basic_buildresoure3";
			}
			else if (buildingid == 107)
			{
				spTextSubImage.spriteName = "pop_basic_buildresoure4";
			}

			// The first effect bar appears only when the building defines effect1. Ids 101, 103
			// and 105 get a production icon, 102, 104 and 106 a storage icon, and 107 an energy
			// icon.
			if (buildingInfo.effect1 != string.Empty)
			{
				string effectIconName = string.Empty;

				if (buildingid == 101 || buildingid == 103 || buildingid == 105)
				{
					effectIconName = "popupicon_d_production";
				}
				else if (buildingid == 102 || buildingid == 104 || buildingid == 106)
				{
					effectIconName = "popupicon_d_storage";
				}
				else if (buildingid == 107)
				{
					effectIconName = "popupicon_d_energy";
				}

				trUpgradeBar1.gameObject.SetActive(true);

				lbUpgradeBar1Subject.text = buildingInfo.effect1;
				spUpgradeBar1Subject.spriteName = effectIconName;

				// Three label layouts follow. Current levelno 0 with a next level shows the next
				// value alone. A current level with next levelno 0 shows the current value alone.
				// Both present gives "current (" then "+" then the difference, e.g. 300 and 450
				// give "300 (" "+" "150 )".
				if ((curBuildingLevel.levelno == 0) && (nextBuildingLevel.levelno > 0))
				{
					lbUpgradeBar1BracketPlusValue.text = "[7eebf8]"
						+ string.Format("{0:#,##0}", nextBuildingLevel.effectvalue1) + "[-]";
					lbUpgradeBar1BracketPlus.text = string.Empty;
					lbUpgradeBar1Bracket.text = string.Empty;
				}
				else if ((curBuildingLevel.levelno > 0) && (nextBuildingLevel.levelno == 0))
				{
					lbUpgradeBar1BracketPlusValue.text = "[7eebf8]"
						+ string.Format("{0:#,##0}", curBuildingLevel.effectvalue1) + "[-]";
					lbUpgradeBar1BracketPlus.text = string.Empty;
					lbUpgradeBar1Bracket.text = string.Empty;
				}
				else if ((curBuildingLevel.levelno > 0) && (nextBuildingLevel.levelno > 0))
				{
					lbUpgradeBar1BracketPlusValue.text = "[7eebf8]"
						+ string.Format("{0:#,##0}", curBuildingLevel.effectvalue1) + "[-] (";
					lbUpgradeBar1BracketPlus.text = "+";
					lbUpgradeBar1Bracket.text = (nextBuildingLevel.effectvalue1 - curBuildingLevel.effectvalue1) + " )";
				}

				// Both bars are scaled against the last level's effect value. For example, current
				// 300 against max 1200 gives an x scale of 0.25. A zero max or absent level gives
				// width 0, so nothing is divided by zero.
				if (curBuildingLevel.levelno > 0 && maxBuildingLevel.effectvalue1 > 0)
				{
					spUpgradeBar1Before.transform.localScale = new Vector3((float)curBuildingLevel.effectvalue1 / (float)maxBuildingLevel.effectvalue1, 1, 1);
				}
				else
				{
					spUpgradeBar1Before.transform.localScale = new Vector3(0, 1, 1);
				}

				if (nextBuildingLevel.levelno > 0 && maxBuildingLevel.effectvalue1 > 0)
				{
					spUpgradeBar1After.transform.localScale = new Vector3((float)nextBuildingLevel.effectvalue1 / (float)maxBuildingLevel.effectvalue1, 1, 1);
				}
				else
				{
					spUpgradeBar1After.transform.localScale = new Vector3(0, 1, 1);
				}
			}
			else
			{
				trUpgradeBar1.gameObject.SetActive(false);
			}

			// The second bar follows the same layout and scaling as the first, using effect2 and
			// effectvalue2.
			if (buildingInfo.effect2 != string.Empty)
			{
				string effectIconName = string.Empty;

				trUpgradeBar2.gameObject.SetActive(true);

				lbUpgradeBar2Subject.text = buildingInfo.effect2;
				spUpgradeBar2Subject.spriteName = effectIconName;

				if ((curBuildingLevel.levelno == 0) && (nextBuildingLevel.levelno > 0))
				{
					lbUpgradeBar2BracketPlusValue.text = "[7eebf8]"
						+ string.Format("{0:#,##0}", nextBuildingLevel.effectvalue2) + "[-]";
					lbUpgradeBar2BracketPlus.text = string.Empty;
					lbUpgradeBar2Bracket.text = string.Empty;
				}
				else if ((curBuildingLevel.levelno > 0) && (nextBuildingLevel.levelno == 0))
				{
					lbUpgradeBar2BracketPlusValue.text = "[7eebf8]"
						+ string.Format("{0:#,##0}", curBuildingLevel.effectvalue2) + "[-]";
					lbUpgradeBar2BracketPlus.text = string.Empty;
					lbUpgradeBar2Bracket.text = string.Empty;
				}
				else if ((curBuildingLevel.levelno > 0) && (nextBuildingLevel.levelno > 0))
				{
					lbUpgradeBar2BracketPlusValue.text = "[7eebf8]"
						+ string.Format("{0:#,##0}", curBuildingLevel.effectvalue2) + "[-] (";
					lbUpgradeBar2BracketPlus.text = "+";
					lbUpgradeBar2Bracket.text = (nextBuildingLevel.effectvalue2 - curBuildingLevel.effectvalue2) + " )";
				}

				if (curBuildingLevel.levelno > 0 && maxBuildingLevel.effectvalue2 > 0)
				{
					spUpgradeBar2Before.transform.localScale = new Vector3((float)curBuildingLevel.effectvalue2 / (float)maxBuildingLevel.effectvalue2, 1, 1);
				}
				else
				{
					spUpgradeBar2Before.transform.localScale = new Vector3(0, 1, 1);
				}

				if (nextBuildingLevel.levelno > 0 && maxBuildingLevel.effectvalue2 > 0)
				{
					spUpgradeBar2After.transform.localScale = new Vector3((float)nextBuildingLevel.effectvalue2 / (float)maxBuildingLevel.effectvalue2, 1, 1);
				}
				else
				{
					spUpgradeBar2After.transform.localScale = new Vector3(0, 1, 1);
				}
			}
			else
			{
				trUpgradeBar2.gameObject.SetActive(false);
			}

			// A next level with levelno above 0 means the building can still be built or upgraded.
			// Otherwise the else branch shows the max-level message.
			if (nextBuildingLevel.levelno > 0)
			{
				// A positive upgradeTime means construction is running. Costs are hidden and the
				// cancel and build-now buttons replace the upgrade button.
				if (upgradetime > 0)
				{
					System.DateTime dt = GameUtils.ToDateTime(upgradetime);
					int diffseconds = (int)(dt - System.DateTime.Now).TotalSeconds;

					lbResource1.gameObject.SetActive(false);
					lbResource2.gameObject.SetActive(false);
					lbResource3.gameObject.SetActive(false);
					lbResource4.gameObject.SetActive(false);

					lbText1.gameObject.SetActive(false);
					lbText2.gameObject.SetActive(true);
					lbText2.text = "[a4d2d7]" + "건설이 진행중입니다." + "[-]";

					twText2Tween.ResetToBeginning();
					twText2Tween.enabled = true;

					btnUpgrade.gameObject.SetActive(false);
					btnUpgradeCancel.gameObject.SetActive(true);
					btnUpgradeNow.gameObject.SetActive(true);

					lbUpgradeCancel.text = "건설 취소";
					lbUpgradeNow.text = "즉시 건설";
					// The star-credit price is one per started minute left, using integer
					// division. For example, 150 seconds left gives 2 + 1 = 3. A time already
					// past, such as -30 seconds, still gives 1.
					lbUpgradeNowStarCredit.text = string.Format("{0:#,##0}", (diffseconds / 60) + 1);
				}
				else
				{
					lbText1.gameObject.SetActive(true);
					lbText1.text = "소요자원 : ";
					lbText2.gameObject.SetActive(false);

					lbResource1.gameObject.SetActive(true);
					lbResource2.gameObject.SetActive(true);
					lbResource3.gameObject.SetActive(true);
					lbResource4.gameObject.SetActive(true);

					// Four parallel arrays hold, per display slot, whether it is used, whether the
					// player can afford it, the amount, and a resource type from 1 to 4.
					bool[] showflag = new bool[4];
					bool[] satisfyflag = new bool[4];
					int[] showvalue = new int[4];
					int[] showtype = new int[4];

					// Each of the four loops drops its resource into the first unused slot and
					// breaks, so non-zero costs are packed in the order energy, crystal, gas,
					// antimatter. For example, costs of only crystal and antimatter fill slots 0
					// and 1 with types 2 and 4.
					for (int i = 0; i < 4; i++)
					{
						if (nextBuildingLevel.energy > 0 && showflag[i] == false)
						{
							if (GenericSingleton<UserInfo>.Instance.energy_updater.GetSatisfyTime(nextBuildingLevel.energy) > 0)
							{
								cannot_build_by_energy = true;
								satisfyflag[i] = false;
							}
							else
								satisfyflag[i] = true;
							showflag[i] = true;
							showvalue[i] = nextBuildingLevel.energy;
							showtype[i] = 1;
							break;
						}
					}
					for (int i = 0; i < 4; i++)
					{
						if (nextBuildingLevel.crystal > 0 && showflag[i] == false)
						{
							// Costs are reduced by three percentages summed together. For example,
							// 1000 crystal with reductions of 10, 5 and 5 gives 1000 * 80 * 0.01 =
							// 800. A positive GetSatisfyTime for that amount counts as a shortage.
							int challengedValue = Mathf.RoundToInt(nextBuildingLevel.crystal
									* (100f - GenericSingleton<UserInfo>.Instance.reduce_build_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_build_cost - GenericSingleton<UserInfo>.Instance.reduce_crystal_cost) * 0.01f);

							if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetSatisfyTime(challengedValue) > 0)
							{
								cannot_build_by_resource = true;
								satisfyflag[i] = false;
							}
							else
								satisfyflag[i] = true;
							showflag[i] = true;
							
							showvalue[i] = challengedValue;
							showtype[i] = 2;
							break;
						}
					}
					for (int i = 0; i < 4; i++)
					{
						if (nextBuildingLevel.gas > 0 && showflag[i] == false)
						{
							int challengedValue = Mathf.RoundToInt(nextBuildingLevel.gas
								* (100f - GenericSingleton<UserInfo>.Instance.reduce_build_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_build_cost - GenericSingleton<UserInfo>.Instance.reduce_gas_cost) * 0.01f);

							if (GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(challengedValue) > 0)
							{
								cannot_build_by_resource = true;
								satisfyflag[i] = false;
							}
							else
								satisfyflag[i] = true;
							showflag[i] = true;
							showvalue[i] = challengedValue;
							showtype[i] = 3;
							break;
						}
					}
					for (int i = 0; i < 4; i++)
					{
						if (nextBuildingLevel.antimatter > 0 && showflag[i] == false)
						{
							int challengedValue = Mathf.RoundToInt(nextBuildingLevel.antimatter
								* (100f - GenericSingleton<UserInfo>.Instance.reduce_build_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_build_cost - GenericSingleton<UserInfo>.Instance.reduce_antimatter_cost) * 0.01f);

							if (
								GenericSingleton<UserInfo>.Instance.antimatter_updater.GetSatisfyTime(challengedValue) > 0)
							{
								cannot_build_by_resource = true;
								satisfyflag[i] = false;
							}
							else
								satisfyflag[i] = true;
							showflag[i] = true;
							showvalue[i] = challengedValue;
							showtype[i] = 4;
							break;
						}
					}

					// Slots are written in index order. Unaffordable amounts are wrapped in red
					// markup, the icon name ends with the slot's type number, and unused slots are
					// hidden.
					UILabel[] showLabels = new UILabel[] { lbResource1, lbResource2, lbResource3, lbResource4 };
					UISprite[] spriteIcons = new UISprite[] { spResource1Icon, spResource2Icon, spResource3Icon, spResource4Icon };

					for (int i = 0; i < 4; i++)
					{
						if (showflag[i])
						{
							if (satisfyflag[i])
								showLabels[i].text = string.Format("{0:#,##0}", showvalue[i]);
							else
								showLabels[i].text = "[ff0000]" + string.Format("{0:#,##0}", showvalue[i]) + "[-]";

							spriteIcons[i].spriteName = "icon_resoure" + showtype[i];
							showLabels[i].gameObject.SetActive(true);
						}
						else
						{
							showLabels[i].gameObject.SetActive(false);
						}
					}

					#region --- canupgrade check

					// The building counts as blocked by buildings whenever its own buildingData
					// entry lists any required buildings. The loop exits on its first pass.
					int requiredCount = GenericSingleton<UserInfo>.Instance.buildingData.ContainsKey(buildingid)
						? GenericSingleton<UserInfo>.Instance.buildingData[buildingid].requiredBuildings.Count : 0;

					for (int i = 0; i < requiredCount; i++)
					{
						cannot_build_by_building = true;
						break;
					}

					#endregion --- canupgrade check

					btnUpgrade.gameObject.SetActive(true);
					btnUpgradeCancel.gameObject.SetActive(false);
					btnUpgradeNow.gameObject.SetActive(false);

					if (nextBuildingLevel.levelno > 0)
					{
						// Build time is shortened by the percentage in reduce_build_time. For
						// example, 600 seconds with 25 gives 450 seconds before formatting.
						int grownedCreditCost = Mathf.RoundToInt(nextBuildingLevel.buildtime
							* (100f - GenericSingleton<UserInfo>.Instance.reduce_build_time) * 0.01f);

						lbUpgradeTime.text = GameUtils.SecondsToTimeString(grownedCreditCost, true);
					}
					else
						lbUpgradeTime.text = string.Empty;

					// The button text shows the first required building in red when a requirement
					// blocks the upgrade. This check runs before the shortage check, so a building
					// block takes precedence.
					if (cannot_build_by_building)
					{
						if (GenericSingleton<UserInfo>.Instance.buildingData[buildingid].requiredBuildings.Count > 0)
						{
							lbUpgrade.text = string.Format("[ff0000]{0} 필요[-]", GenericSingleton<UserInfo>.Instance.buildingData[buildingid].requiredBuildings[0]);
						}
						else
						{
							lbUpgrade.text = string.Empty;
						}
					}
					else if (!cannot_build_by_resource && !cannot_build_by_energy)
					{
						// Level 0 gets the build label and higher levels get an upgrade label
						// naming curlevel + 1. The same texts are used in red when energy or
						// resources are short.
						if (curlevel == 0)
							lbUpgrade.text = "건설하기";
						else
							lbUpgrade.text = "Lv." + (curlevel + 1) + " 업그레이드";
					}
					else
					{
						if (curlevel == 0)
							lbUpgrade.text = "[ff0000]건설하기[-]";
						else
							lbUpgrade.text = "[ff0000]Lv." + (curlevel + 1) + " 업그레이드[-]";
					}
				}
			}
			else
			{
				// At max level, every cost label and button is hidden, and the tween is disabled
				// so the max-level message stays still.
				lbResource1.gameObject.SetActive(false);
				lbResource2.gameObject.SetActive(false);
				lbResource3.gameObject.SetActive(false);
				lbResource4.gameObject.SetActive(false);

				lbText1.gameObject.SetActive(false);
				lbText2.gameObject.SetActive(true);
				lbText2.text = "[00ffff]" + "건물이 최대 레벨에 도달하였습니다." + "[-]";

				twText2Tween.enabled = false;

				btnUpgrade.gameObject.SetActive(false);
				btnUpgradeCancel.gameObject.SetActive(false);
				btnUpgradeNow.gameObject.SetActive(false);
			}
		}
	}

	public void OnClickUpgrade()
	{
		// The flags come from the last Refresh. The message picks the first that applies in the
		// order building, energy, resource, and no request is sent.
		if (cannot_build_by_building || cannot_build_by_energy || cannot_build_by_resource)
		{
			GameObject g = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);

			if (g != null)
			{
				if (cannot_build_by_building)
				{
					g.GetComponent<ConfirmPopup>().Init(null, null, "필요건물을 먼저 건설해야 합니다.");
				}
				else if (cannot_build_by_energy)
				{
					g.GetComponent<ConfirmPopup>().Init(null, null, "에너지가 부족합니다.");
				}
				else if (cannot_build_by_resource)
				{
					g.GetComponent<ConfirmPopup>().Init(null, null, "자원이 부족합니다.");
				}

				g.SetActive(true);
			}

			return;
		}

		// The request carries the building id and the nextlevel stored by Refresh. The modal
		// closes right after sending, so it does not wait for the server reply.
		WWWForm f = new WWWForm();
		f.AddField("buildingid", buildingid);
		f.AddField("level", nextlevel);

		NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "upgrade_building", f, true);

		OnClose();
	}

	public void OnClickAbort()
	{
		GameManager.Instance.Log("OnClickAbort", false);

		// The OK/Cancel popup is given this game object and the method name OnClickAbortOK as its
		// confirm target. Its message states that half of the spent resources come back.
		GameObject g = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);

		if (g != null)
		{
			g.GetComponent<OkCancelPopup>().Init(this.gameObject, "OnClickAbortOK", null, "건설을 취소합니다. 소모한 자원의 50%를 돌려받을 수 있습니다.");
			g.SetActive(true);
		}
	}

	public void OnClickBuildNow()
	{
		GameManager.Instance.Log("OnClickBuildNow", false);

		int upgradetime = 0;
		if (GenericSingleton<UserInfo>.Instance.buildingData.ContainsKey(buildingid))
		{
			UserBuildingData userBuildingData = GenericSingleton<UserInfo>.Instance.buildingData[buildingid];

			upgradetime = userBuildingData.upgradeTime;

			System.DateTime dt = GameUtils.ToDateTime(upgradetime);
			// The remaining time is recomputed from upgradeTime at click time, so the price can
			// differ from the label set by Refresh. If the building has no buildingData entry, no
			// popup opens.
			int diffseconds = (int)(dt - System.DateTime.Now).TotalSeconds;

			GameObject g = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);

			if (g != null)
			{
				g.GetComponent<OkCancelPopup>().Init(this.gameObject, "OnClickBuildNowOK", null,
					string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 건설을 즉시 완료합니다.", (diffseconds / 60) + 1));
				g.SetActive(true);
			}
		}
	}

	public void OnClickAbortOK()
	{
		// The modal closes before the cancel request is sent. parentFullPopup, set through
		// InitModal, is passed so the network call is tied to the full-screen parent.
		this.OnClose();

		WWWForm f = new WWWForm();
		f.AddField("buildingid", buildingid);

		NetworkManager.Instance.SendPacketToGameServer(parentFullPopup,
			"upgrade_building_cancel", f, true);
	}

	public void OnClickBuildNowOK()
	{
		this.OnClose();

		WWWForm f = new WWWForm();
		f.AddField("buildingid", buildingid);
		// The stored nextlevel is sent with the instant-finish request, as in OnClickUpgrade.
		f.AddField("level", nextlevel);

		NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "upgrade_building_now", f, true);
	}
}
