/*
 * Shows one defense-unit entry in the shop popup and decides whether it can be bought. Init fills
 * the front and back pages from a DefenseItemInfo and from the player's UserInfo singleton. It
 * records each reason a purchase is blocked in private flags. A "fleet" item is checked only
 * against the fleet cap; any other item is checked against research, count, population and
 * resource limits. OnClickConstructBtn later reads those flags in a fixed priority and either
 * shows an error or asks the PopupShop to add the unit, so Init must run before any click.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopDefenseUnitItem : MonoBehaviour
{
	public int item_id;
	public int unitid;

	public GameObject objFrontPage;
	public GameObject objBackPage;

	public UILabel labelName;

	public UISprite spInfo;
	public UIButton btnInfo;

	public UISprite spBg;

	public UISprite spFrontPageImage;
	public UILabel labelFrontPageCount;
	public UILabel labelBackPage;
	public UILabel labelRequireTime;
	public UILabel labelRequirePopulation;
	public UILabel labelRequireText;

	public UIButton constructBtn;
	public ResourceIcon resourceIcon1;
	public ResourceIcon resourceIcon2;
	public UILabel resourceNum1;
	public UILabel resourceNum2;

	public UISprite spNew;
	public UILabel lbNewLabel;

	private PopupShop popupShop;

	/// <summary>
	/// Tracks which page TogglePage shows; it starts true to match Init activating the front page.
	/// </summary>
	bool showFront = true;

	/// <summary>
	/// These block flags are written by Init and read by OnClickConstructBtn to choose the error
	/// message shown on a blocked purchase.
	/// </summary>
	bool not_enough_energy = false;
	bool not_enough_resource = false;
	bool not_enough_fleet_max = false;
	bool not_enough_population = false;
	bool limited_level = false;
	bool limited_count = false;

	int required_research = 0;
	
	public void Init(PopupShop _popupShop, DefenseItemInfo itemInfo)
	{
		popupShop = _popupShop;
		item_id = itemInfo.item_id;
		unitid = itemInfo.unitid;

		// All six flags are cleared first, so re-initialising a reused item does not keep blocks
		// from its previous unit.
		not_enough_energy = false;
		not_enough_resource = false;
		not_enough_fleet_max = false;
		not_enough_population = false;
		limited_level = false;
		limited_count = false;

		labelName.text = itemInfo.name;

		objFrontPage.SetActive(true);
		objBackPage.SetActive(false);
		labelBackPage.text = itemInfo.desc;

		// The badge stays hidden unless a remaining-capacity count is computed below.
		spNew.gameObject.SetActive(false);

		if (itemInfo.item_type == "fleet")
		{
			// Counts the fleet entries among the player's defenses. Because && binds tighter than
			// ||, the test reads unitid == 0 or 100 < unitid < 200; for example 150 counts, while
			// 100 and 200 do not.
			int fleet_counter = 0;
			foreach (KeyValuePair<int, UserDefenseData> pair in GenericSingleton<UserInfo>.Instance.defensesData)
			{
				if (pair.Value.unitid == 0 || pair.Value.unitid > 100 && pair.Value.unitid < 200)
				{
					fleet_counter++;
				}
			}

			// Example: 3 fleet entries with a maximum of 5 gives a teal "3/5" label and a badge
			// showing 2.
			if (fleet_counter < GenericSingleton<UserInfo>.Instance.defense_fleet_count_max)
			{
				labelFrontPageCount.text = "[4ac0cb]" + fleet_counter + "/" + GenericSingleton<UserInfo>.Instance.defense_fleet_count_max + "[-]";

				spNew.gameObject.SetActive(true);
				lbNewLabel.text = string.Format("{0}개 가능",(GenericSingleton<UserInfo>.Instance.defense_fleet_count_max - fleet_counter)); 
			}
			else
			{
				labelFrontPageCount.text = "[ff0000]" + fleet_counter + "/" + GenericSingleton<UserInfo>.Instance.defense_fleet_count_max + "[-]";
				not_enough_fleet_max = true;
			}

			spFrontPageImage.spriteName = "fleet_store";
			ResourceManager.Instance.SetSpriteAtlas("DefenseUnitItemAtlas", spFrontPageImage, false);

			// Fleet items show zero build time and zero population here, and zero for both costs
			// in the enabled branch below.
			labelRequireTime.text = "0초";
			labelRequirePopulation.text = "0";

			if (not_enough_fleet_max)
			{
				labelName.gradientTop = new Color32(143, 143, 143, 255);
				labelName.gradientBottom = new Color32(143, 143, 143, 255);

				labelRequireText.gameObject.SetActive(true);
				// Scans the first specialization's level table of unit 1008 for the first level
				// whose add_defense_fleet_count exceeds the current fleet count. The index is
				// zero-based, so the level is i + 1. Example: count 4 with table values 2, 4, 6
				// stops at i = 2, giving level 3. If no level qualifies, or unit 1008 is absent,
				// the value stays 0 and the maximum-reached text is used.
				int required_level = 0;
				if (GameManager.Instance.unitInfos.ContainsKey(1008))
				{
					UnitInfo unitInfo = GameManager.Instance.unitInfos[1008];
					UnitSpecializationInfo unitSpecInfo = unitInfo.unitSpecializationInfos[0];
					for (int i = 0, max = unitSpecInfo.unitLevelInfos.Count; i < max; ++i)
					{
						if (fleet_counter < unitSpecInfo.unitLevelInfos[i].add_defense_fleet_count)
						{
							required_level = i + 1;
							break;
						}
					}
				}
				if (required_level > 0)
				{
					labelRequireText.text = string.Format("[ff0000]함대관제센터 {0}레벨 필요[-]", required_level);
				}
				else
				{
					labelRequireText.text = "[ff0000]최대 개수 도달[-]";
				}
				resourceNum1.gameObject.SetActive(false);
				resourceNum2.gameObject.SetActive(false);

				// Greyed-out look: the info sprite and button colors go to half alpha, the
				// background becomes shop_pan4, and the construct button is disabled.
				spInfo.alpha = 0.5f;
				btnInfo.defaultColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
				btnInfo.hover = new Color(1.0f, 1.0f, 1.0f, 0.5f);
				btnInfo.pressed = new Color(1.0f, 1.0f, 1.0f, 0.5f);

				spBg.spriteName = "shop_pan4";

				constructBtn.isEnabled = false;
			}
			else
			{
				labelName.gradientTop = new Color32(255, 255, 255, 255);
				labelName.gradientBottom = new Color32(202, 249, 247, 255);

				labelRequireText.gameObject.SetActive(false);

				resourceNum1.gameObject.SetActive(true);
				resourceNum2.gameObject.SetActive(true);
				// The enabled fleet entry shows icon 2 and icon 1, each with a cost of "0".
				resourceIcon1.SetIcon(2, false);
				resourceIcon2.SetIcon(1, false);
				resourceNum1.text = "0";
				resourceNum2.text = "0";

				spInfo.alpha = 1.0f;
				btnInfo.defaultColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				btnInfo.hover = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				btnInfo.pressed = new Color(1.0f, 1.0f, 1.0f, 1.0f);

				spBg.spriteName = "shop_pan3";

				constructBtn.isEnabled = true;
			}
		}
		else
		{
			// The unitInfos indexer throws KeyNotFoundException if unitid is missing. Cost and
			// time come from level index 0 of specialization 0.
			UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];

			UnitLevelInfo unitLevelInfo = unitInfo.unitSpecializationInfos[0].unitLevelInfos[0];

			// If the player has no unitsData entry for this unit, the cap stays 0.
			int all_unit_maxcount = 0;
			if (GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey(unitid))
			{
				UserUnitData unitData = GenericSingleton<UserInfo>.Instance.unitsData[unitid];
				all_unit_maxcount = unitData.all_unit_maxcount;
			}

			int specialization_unitlevel = 0;
			if (GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey(unitid))
			{
				// The specialization key is unitid * 100 plus the specialization index 0, so
				// unitid 301 gives 30100. The presence test is on unitsData, but the lookup is on
				// unitSpecializationsData.
				int userSpecializationNo = unitid * 100 + 0;
				UserUnitSpecializationData userUnitSpecData = GenericSingleton<UserInfo>.Instance.unitSpecializationsData[userSpecializationNo];
				specialization_unitlevel = userUnitSpecData.specialization_unitlevel;
			}

			// A unit that needs research is level-limited while its specialization level is 0,
			// including when the player has no data for the unit.
			if (unitLevelInfo.required_research > 0 && specialization_unitlevel == 0)
			{
				limited_level = true;
			}

			// Sums unitcount over every defense entry with this unitid, so several stacks of the
			// same unit add together.
			int current_unit_count = 0;
			foreach (KeyValuePair<int, UserDefenseData> pair in GenericSingleton<UserInfo>.Instance.defensesData)
			{
				if (pair.Value.unitid == unitid)
				{
					current_unit_count = current_unit_count + pair.Value.unitcount;
				}
			}

			// Only units with limit_maxcount are capped. At cap means count >= cap, so a capped
			// unit with cap 0 is limited even at count 0.
			if (unitInfo.limit_maxcount)
			{
				if (all_unit_maxcount <= current_unit_count)
				{
					limited_count = true;
				}
			}


			bool isGreyColor = false;
			// The sprite name is built from the id, so unitid 301 gives "30101_store".
			spFrontPageImage.spriteName = unitid + "01_store";
			ResourceManager.Instance.SetSpriteAtlas("DefenseUnitItemAtlas", spFrontPageImage, false);

			int population_max = GenericSingleton<UserInfo>.Instance.defense_population_max;
			int population_use = GenericSingleton<UserInfo>.Instance.defense_population_use;

			// Units with zero population are never population-blocked. Example: use 18, max 20 and
			// unit population 3 gives 21 > 20, so the unit is blocked and the value shows in red.
			if (unitInfo.population > 0 && population_use + unitInfo.population > population_max)
			{
				not_enough_population = true;
				labelRequirePopulation.text = string.Format("[ff0000]{0:#,##0}[-]", unitInfo.population);
			}
			else
			{
				labelRequirePopulation.text = string.Format("{0:#,##0}", unitInfo.population);
			}

			// Build time is cut by a percentage. Example: 120 s with reduce_defense_time 25 gives
			// 120 * 75 * 0.01 = 90 s.
			int remainTime = Mathf.RoundToInt(unitLevelInfo.build_time * (100 - GenericSingleton<UserInfo>.Instance.reduce_defense_time) * 0.01f);
			labelRequireTime.text = GameUtils.SecondsToTimeString(remainTime);

			if (limited_level)
			{
				if (GameManager.Instance.researchInfos.ContainsKey(unitLevelInfo.required_research))
				{
					var researchInfo = GameManager.Instance.researchInfos[unitLevelInfo.required_research];
					// The level shown is the last two decimal digits of required_research; for
					// example 1203 shows 3.
					labelRequireText.text = string.Format("[ff0000]{0}연구 {1}레벨 필요[-]", researchInfo.name, unitLevelInfo.required_research % 100);
				}
				else
				{
					labelRequireText.text = "[ff0000]unknown error[-]";
				}
				labelRequireText.gameObject.SetActive(true);
				resourceNum1.gameObject.SetActive(false);
				resourceNum2.gameObject.SetActive(false);

				required_research = unitLevelInfo.required_research;
				isGreyColor = true;
			}
			else if (limited_count)
			{
				// For units 1002, 1003 and 303, scans unit 1001's levels for the first one that
				// allows more than the current count. The second scan does the same for units 301
				// and 302 against unit 1005. A nonzero lab level wins over the HQ level. For any
				// other unitid both stay 0, so the maximum-reached text appears.
				int required_level_hq = 0;
				if (GameManager.Instance.unitInfos.ContainsKey(1001))
				{
					UnitInfo unitInfo1 = GameManager.Instance.unitInfos[1001];
					UnitSpecializationInfo specInfo = unitInfo1.unitSpecializationInfos[0];
					for (int i = 0, max = specInfo.unitLevelInfos.Count; i < max; ++i)
					{
						if (unitid == 1002 && current_unit_count < specInfo.unitLevelInfos[i].add_1002_count)
						{
							required_level_hq = i + 1;
							break;
						}
						else if (unitid == 1003 && current_unit_count < specInfo.unitLevelInfos[i].add_1003_count)
						{
							required_level_hq = i + 1;
							break;
						}
						else if (unitid == 303 && current_unit_count < specInfo.unitLevelInfos[i].add_303_count)
						{
							required_level_hq = i + 1;
							break;
						}
					}
				}

				int required_level_lab = 0;
				if (GameManager.Instance.unitInfos.ContainsKey(1005))
				{
					UnitInfo unitInfo1 = GameManager.Instance.unitInfos[1005];
					UnitSpecializationInfo specInfo = unitInfo1.unitSpecializationInfos[0];
					for (int i = 0, max = specInfo.unitLevelInfos.Count; i < max; ++i)
					{
						if (unitid == 301 && current_unit_count < specInfo.unitLevelInfos[i].add_301_count)
						{
							required_level_lab = i + 1;
							break;
						}
						else if (unitid == 302 && current_unit_count < specInfo.unitLevelInfos[i].add_302_count)
						{
							required_level_lab = i + 1;
							break;
						}
					}
				}

				if (required_level_lab > 0)
				{
					labelRequireText.text = string.Format("[ff0000]연구소 {0}레벨 필요[-]", required_level_lab);
				}
				else if (required_level_hq > 0)
				{
					labelRequireText.text = string.Format("[ff0000]본부 {0}레벨 필요[-]", required_level_hq);
				}
				else
				{
					labelRequireText.text = "[ff0000]최대 개수 도달[-]";
				}
				labelRequireText.gameObject.SetActive(true);
				resourceNum1.gameObject.SetActive(false);
				resourceNum2.gameObject.SetActive(false);
				isGreyColor = true;
			}
			else
			{
				labelRequireText.gameObject.SetActive(false);
				resourceNum1.gameObject.SetActive(true);
				resourceNum2.gameObject.SetActive(true);

				// The badge shows remaining capacity: cap minus count when a cap exists, otherwise
				// how many more fit by population using integer division. Example: max 20, use 14,
				// population 4 gives 6 / 4 = 1.
				if (not_enough_population == false)
				{
					if (all_unit_maxcount > 0)
					{
						spNew.gameObject.SetActive(true);
						lbNewLabel.text = string.Format("{0}개 가능",(all_unit_maxcount - current_unit_count));
					}
					else if (unitInfo.population > 0)
					{
						spNew.gameObject.SetActive(true);
						lbNewLabel.text = string.Format("{0}개 가능",((population_max - population_use) / unitInfo.population));
					}
				}
			}

			// Only the first nonzero cost among crystal, gas and antimatter, in that order, is
			// written to the first resource slot.
			if (unitLevelInfo.cost_crystal > 0)
			{
				resourceIcon1.SetIcon(2, isGreyColor);
				// Three percentage reductions are summed and taken off 100. Example: 1000 crystal
				// with reductions 10, 5 and 5 gives 1000 * 80 * 0.01 = 800. A positive
				// GetSatisfyTime result means the stock is short now, so the cost shows in red and
				// purchase is blocked.
				int unitCost = Mathf.RoundToInt(unitLevelInfo.cost_crystal * (100 - GenericSingleton<UserInfo>.Instance.reduce_defense_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_defense_cost - GenericSingleton<UserInfo>.Instance.reduce_crystal_cost) * 0.01f);
				if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetSatisfyTime(unitCost) > 0)
				{
					not_enough_resource = true;
					resourceNum1.text = string.Format("[ff0000]{0:#,##0}[-]", unitCost);
				}
				else
				{
					if (isGreyColor)
					{
						resourceNum1.text = string.Format("[a0a0a0]{0:#,##0}[-]", unitCost);
					}
					else
					{
						resourceNum1.text = string.Format("{0:#,##0}", unitCost);
					}
				}
			}
			else if (unitLevelInfo.cost_gas > 0)
			{
				resourceIcon1.SetIcon(3, isGreyColor);
				// Same rule as the crystal branch, with reduce_gas_cost as the third reduction.
				int unitCost = Mathf.RoundToInt(unitLevelInfo.cost_gas * (100 - GenericSingleton<UserInfo>.Instance.reduce_defense_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_defense_cost - GenericSingleton<UserInfo>.Instance.reduce_gas_cost) * 0.01f);
				if (GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(unitCost) > 0)
				{
					not_enough_resource = true;
					resourceNum1.text = string.Format("[ff0000]{0:#,##0}[-]", unitCost);
				}
				else
				{
					if (isGreyColor)
					{
						resourceNum1.text = string.Format("[a0a0a0]{0:#,##0}[-]", unitCost);
					}
					else
					{
						resourceNum1.text = string.Format("{0:#,##0}", unitCost);
					}
				}
			}
			else if (unitLevelInfo.cost_antimatter > 0)
			{
				resourceIcon1.SetIcon(4, isGreyColor);
				// Same rule again, with reduce_antimatter_cost as the third reduction.
				int unitCost = Mathf.RoundToInt(unitLevelInfo.cost_antimatter * (100 - GenericSingleton<UserInfo>.Instance.reduce_defense_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_defense_cost - GenericSingleton<UserInfo>.Instance.reduce_antimatter_cost) * 0.01f);
				if (GenericSingleton<UserInfo>.Instance.antimatter_updater.GetSatisfyTime(unitCost) > 0)
				{
					not_enough_resource = true;
					resourceNum1.text = string.Format("[ff0000]{0:#,##0}[-]", unitCost);
				}
				else
				{
					if (isGreyColor)
					{
						resourceNum1.text = string.Format("[a0a0a0]{0:#,##0}[-]", unitCost);
					}
					else
					{
						resourceNum1.text = string.Format("{0:#,##0}", unitCost);
					}
				}
			}

			resourceIcon2.SetIcon(1, isGreyColor);

			// The energy cost gets no reduction, but uses the same GetSatisfyTime shortage test.
			// It colors differently from the first slot.
			if (GenericSingleton<UserInfo>.Instance.energy_updater.GetSatisfyTime(unitLevelInfo.cost_energy) > 0)
			{
				not_enough_energy = true;
				resourceNum2.text = string.Format("[ff0000]{0:#,##0}[-]", unitLevelInfo.cost_energy);
			}
			else
			{
				if (isGreyColor)
				{
					resourceNum2.text = string.Format("[5c5c5c]{0:#,##0}[-]", unitLevelInfo.cost_energy);
				}
				else
				{
					resourceNum2.text = string.Format("[fff8a2]{0:#,##0}[-]", unitLevelInfo.cost_energy);
				}
			}

			// Capped units show "count/cap", in red at cap. Uncapped units show only the count.
			if (unitInfo.limit_maxcount)
			{
				if (all_unit_maxcount <= current_unit_count)
				{
					labelFrontPageCount.text = "[ff0000]" + current_unit_count + "/" + all_unit_maxcount + "[-]";
				}
				else
				{
					labelFrontPageCount.text = "[4ac0cb]" + current_unit_count + "/" + all_unit_maxcount + "[-]";
				}
			}
			else
			{
				if (isGreyColor)
				{
					labelFrontPageCount.text = "[646464]" + current_unit_count + "[-]";
				}
				else
				{
					labelFrontPageCount.text = "[4ac0cb]" + current_unit_count + "[-]";
				}
			}

			// Only the level and count limits grey out the entry and disable the button. Resource
			// and population shortfalls only recolor numbers and leave the button enabled, so
			// those cases reach the click handler's messages.
			if (isGreyColor)
			{
				labelName.gradientTop = new Color32(143, 143, 143, 255);
				labelName.gradientBottom = new Color32(143, 143, 143, 255);
				spInfo.alpha = 0.5f;
				btnInfo.defaultColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
				btnInfo.hover = new Color(1.0f, 1.0f, 1.0f, 0.5f);
				btnInfo.pressed = new Color(1.0f, 1.0f, 1.0f, 0.5f);

				spBg.spriteName = "shop_pan4";

				constructBtn.isEnabled = false;
			}
			else
			{
				labelName.gradientTop = new Color32(255, 255, 255, 255);
				labelName.gradientBottom = new Color32(202, 249, 247, 255);
				spInfo.alpha = 1.0f;
				btnInfo.defaultColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				btnInfo.hover = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				btnInfo.pressed = new Color(1.0f, 1.0f, 1.0f, 1.0f);

				spBg.spriteName = "shop_pan3";

				constructBtn.isEnabled = true;
			}
		}
	}

	public int GetItemId()
	{
		return item_id;
	}

	public void TogglePage()
	{
		showFront = !showFront;

		if(showFront)
		{
			objFrontPage.SetActive(true);
			objBackPage.SetActive(false);
		}
		else
		{
			objFrontPage.SetActive(false);
			objBackPage.SetActive(true);
		}
	}

	/// <summary>
	/// Shows the message for the first true flag in this order: energy, resource, fleet cap,
	/// population, count, research level. Only when no flag is set does it ask the shop to add the
	/// unit. The second argument is true while the "defenseunit" tutorial is not cleared.
	/// </summary>
	public void OnClickConstructBtn()
	{
		if (not_enough_energy)
		{
			UIManager.Instance.ShowInstantMessage("에너지가 부족합니다.", MessageKind.ERROR);
		}
		else if (not_enough_resource)
		{
			UIManager.Instance.ShowInstantMessage("자원이 부족합니다.", MessageKind.ERROR);
		}
		else if (not_enough_fleet_max)
		{
			UIManager.Instance.ShowInstantMessage("방어 함대수가 최대치에 도달하였습니다.\n함대관제센터를 업그레이드해야 합니다.", MessageKind.ERROR);
		}
		else if (not_enough_population)
		{
			UIManager.Instance.ShowInstantMessage("위성 인구수가 최대치에 도달하였습니다.\n본부를 업그레이드해야 합니다.", MessageKind.ERROR);
		}
		else if (limited_count)
		{
			UIManager.Instance.ShowInstantMessage("더이상 설치할 수 없습니다.", MessageKind.ERROR);
		}
		else if (limited_level)
		{
			UIManager.Instance.ShowInstantMessage("연구가 완료되지 않았습니다.", MessageKind.ERROR);
		}
		else
		{
			if (UIManager.Instance.sceneBase.GetTutorialCleared("defenseunit") == true)
			{
				popupShop.AddNewDefenseUnit(unitid, false);
			}
			else
			{
				popupShop.AddNewDefenseUnit(unitid, true);
			}
		}
		// The tutorial event fires on every click, whether or not the purchase was blocked.
		UIManager.Instance.sceneBase.SetTutorialEvent("clickshopdefensebuy", null, unitid);
	}

	/// <summary>
	/// Clicking the item itself flips between the front and back pages.
	/// </summary>
	public void OnClick()
	{
		TogglePage();
	}
}
