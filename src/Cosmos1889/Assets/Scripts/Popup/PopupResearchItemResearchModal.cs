/*
 * Shows one research item in a modal popup and sends the player's start, cancel or instant-finish
 * requests for it to the game server. Init stores the id, resets to the front page and calls
 * Refresh, then shows the modal, or hides and reopens it when a different item replaces the one on
 * screen. Refresh reads the static research table in GameManager, keyed as researchId*100+level,
 * and the player's progress in UserInfo. It fills the title, icon, level bar or ship spec page,
 * prerequisite slots and costs, and picks one of three button states: startable, in progress, or
 * max level. Refresh also sets the energyRequired, resourceRequired and researchRequired flags
 * that OnClickUpgrade checks, so it must run before that handler. Tapping a skill icon shows a
 * tooltip, which UpdateCallback hides three seconds later.
 */
using UnityEngine;
using System;

public class PopupResearchItemResearchModal : PopupModal
{

	/// <summary>
	/// True while the front page is visible; TogglePage flips it and Init forces it back to true.
	/// </summary>
	bool isShowFront = true;
	
	public GameObject objFrontPage;
	public GameObject objBackPage;

	public UILabel lbTitle;
	
	public UIButton btnInfo;
	public UILabel lbInfoLabel;
	
	public UISprite spImage;
	public UILabel lbQueue;

	public GameObject objLevelBar;
	public GameObject objTextBg;
	public GameObject objSpecBg;
	
	public UILabel lbLevelStatus;
	public UILabel lbLevelNumber;
	public UISprite spLevelFill;
	
	public UILabel lbTextDesc;
	
	/// <summary>
	/// The five bar roots map to the idx given to SetSpecValue: 1 hit points, 2 attack, 3 speed, 4
	/// steal, 5 attack range, matching the order ShowUnitUpgradeSpec uses.
	/// </summary>
	public Transform trUpgradeBar1;  
	public Transform trUpgradeBar2;  
	public Transform trUpgradeBar3;  
	public Transform trUpgradeBar4; 
	public Transform trUpgradeBar5; 
	
	/// <summary>
	/// Each bar group has a subject icon and label, a value label, a plus sign, a bracketed
	/// difference, and before/after fill sprites whose x scale SetSpecValue sets.
	/// </summary>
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
    
	public UISprite spUpgradeBar3Subject;
	public UILabel lbUpgradeBar3Subject;
	public UILabel lbUpgradeBar3BracketPlusValue;
	public UILabel lbUpgradeBar3BracketPlus;
	public UILabel lbUpgradeBar3Bracket;
	public UISprite spUpgradeBar3Before;
	public UISprite spUpgradeBar3After;
    
	public UISprite spUpgradeBar4Subject;
	public UILabel lbUpgradeBar4Subject;
	public UILabel lbUpgradeBar4BracketPlusValue;
	public UILabel lbUpgradeBar4BracketPlus;
	public UILabel lbUpgradeBar4Bracket;
	public UISprite spUpgradeBar4Before;
	public UISprite spUpgradeBar4After;

	public UISprite spUpgradeBar5Subject;
	public UILabel lbUpgradeBar5Subject;
	public UILabel lbUpgradeBar5BracketPlusValue;
	public UILabel lbUpgradeBar5BracketPlus;
	public UILabel lbUpgradeBar5Bracket;
	public UISprite spUpgradeBar5Before;
	public UISprite spUpgradeBar5After;
	
	/// <summary>
	/// Parent of the RequiredItemSlot components that Refresh searches, inactive ones included.
	/// </summary>
	public Transform trRequiredResearchItemBg;
	/// <summary>
	/// Cost labels filled left to right; Refresh packs whichever resources the item needs into the
	/// first free slots.
	/// </summary>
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
	
	public UILabel lbDesc;
	
	public UILabel lbSpec1;
	public UILabel lbSpec2;
	public UILabel lbSpec3;
	public UILabel lbSpec4;
	public UILabel lbSpec5;
	
	public UILabel lbCloseLabel;

	#region skill

	public UISprite spShipInfoSkillToolTip;
	public UILabel lbShipInfoSkillToolTipTitle;
	public UILabel lbShipInfoSkillToolTipText;

	public UISprite spShipInfoSkillIconBg1;
	public UISprite spShipInfoSkillIconBg2;
	public UISprite spShipInfoSkillIconBg3;
	public UISprite spShipInfoSkillIcon1;
	public UISprite spShipInfoSkillIcon2;
	public UISprite spShipInfoSkillIcon3;
	public UILabel lbShipInfoSkillIconLabel1;
	public UILabel lbShipInfoSkillIconLabel2;
	public UILabel lbShipInfoSkillIconLabel3;

	public GameObject objShipInfoSkillIconEffect1;
	public GameObject objShipInfoSkillIconEffect2;
	public GameObject objShipInfoSkillIconEffect3;

	#endregion
	
	/// <summary>
	/// Research id that every table key is built from; 0 means none, and Init then skips showing
	/// and the tutorial hooks.
	/// </summary>
	private int researchId = 0;
	/// <summary>
	/// Level the player has completed, or 0 when the player has no record for this research.
	/// </summary>
	private int current_level = 0;
	/// <summary>
	/// Taken from the level-1 table row in Refresh; stays 1 if that row is missing.
	/// </summary>
	private int maxlevel = 1;
	/// <summary>
	/// Up to three skill ids from the current unit specialization, with 0 marking an empty slot;
	/// the skill icon click handlers read it.
	/// </summary>
	private int[] skills = new int[3];
	
	/// <summary>
	/// Set by Refresh and checked by OnClickUpgrade in this order: prerequisite, resource, energy;
	/// required_code holds the first unmet prerequisite code found.
	/// </summary>
	private bool energyRequired = false;
	private bool resourceRequired = false;
	private bool researchRequired = false;
	private int required_code = 0;
	
	/// <summary>
	/// level is the level shown and offered next, clamped to maxlevel; a nonzero complete_time
	/// means research is running; researchcode is researchId*100+level.
	/// </summary>
	private int level = 0;
	private int complete_time = 0;
	private int researchcode = 0;
	
	/// <summary>
	/// Time.time at which the skill tooltip hides; 0 means no hide is pending.
	/// </summary>
	private float skillDescShowTime = 0f;
		
	/// <summary>
	/// Must be called before showing the modal; it also handles the case where the modal is already
	/// open for another item.
	/// </summary>
	public void Init(PopupFullscreen _parentFullPopup, int _researchId)
    {
        // Runs first so parentFullPopup is set before Refresh and the slot Init calls use it.
        InitModal(_parentFullPopup);
		
		// Keeps the previous id so an open modal can tell whether it is being switched to another
		// item.
		int oldResearchId = researchId;
		researchId = _researchId;
		
		// Every open starts on the front page, whatever page was visible last.
		isShowFront = true;
		objFrontPage.SetActive(true);
		objBackPage.SetActive(false);
		
		lbInfoLabel.text = "정보";
		
		Refresh();
		
		// When the modal is already open for the same id, it is only refreshed in place; for a
		// different id it is hidden and flagged to reopen.
		if(researchId > 0)
		{
			if (IsShow())
			{
				if (oldResearchId != researchId)
				{
					Hide();
					SetReopen();
				}
			}
			else
			{		
				Show();
			}

			UIManager.Instance.sceneBase.SetTutorialCondition("researchmodal", researchId.ToString());
            UIManager.Instance.sceneBase.SetTutorialCondition("researchmodalfront", "true");
		}
    }
    
    /// <summary>
    /// Recomputes all display state and the action flags from the tables and the player's data;
    /// call it again whenever either changes.
    /// </summary>
    public void Refresh()
    { 
		// Flags are cleared first so values from a previously shown item cannot block or allow the
		// next one.
		energyRequired = false;
		resourceRequired = false;
		researchRequired = false;
		required_code = 0;

		level = 0;
		complete_time = 0;
		researchcode = 0;
		maxlevel = 1;
		
		// The level-1 row holds maxlevel for the whole research; e.g. researchId 1203 reads key
		// 120301.
		if (GameManager.Instance.researchInfos.ContainsKey(researchId*100 + 1))
		{
			ResearchInfo rInfo = GameManager.Instance.researchInfos[researchId*100 + 1];	
			maxlevel = rInfo.maxlevel;			
		}
		
		// The offered level is completed level + 1, clamped. E.g. research_level 3 with maxlevel 5
		// gives level 4 and researchcode 120304; research_level 5 keeps level 5, so the max-level
		// row is shown.
		if (GenericSingleton<UserInfo>.Instance.researchsData.ContainsKey(researchId))
		{
			level = GenericSingleton<UserInfo>.Instance.researchsData[researchId].research_level;
			current_level = level;
			complete_time = GenericSingleton<UserInfo>.Instance.researchsData[researchId].complete_time;
			
			level = level + 1;
			
			if (level > maxlevel)
			{
				level = maxlevel;
			}
		
			researchcode = researchId*100 + level;
		}
		else
		{
			// With no player record the item is shown at level 1 with nothing completed and
			// nothing running.
			level = 1;
			current_level = 0;
			complete_time = 0;
			researchcode = researchId*100 + 1;
		}

        // With no row for researchcode nothing on screen changes, and the flags stay at their
        // cleared false values.
        if (GameManager.Instance.researchInfos.ContainsKey(researchcode))
        {
            ResearchInfo researchInfo = GameManager.Instance.researchInfos[researchcode];	

			lbTitle.text = researchInfo.name + " [60e5f5]Lv." + level + "[-]";
			spImage.spriteName = researchId + "_L";
			// Bounds are exclusive: ids 10001 to 19998 use one large-icon atlas, ids 1001 to 1998
			// another, and all other ids the default.
			if(researchId > 10000 && researchId < 19999)
			{
				ResourceManager.Instance.SetSpriteAtlas("ResearchIconLargeAtlas10011", spImage, false, 1f);
			}
			else if(researchId > 1000 && researchId < 1999)
			{
				ResourceManager.Instance.SetSpriteAtlas("ResearchIconLargeAtlas10", spImage, false, 1f);
			}
			else
			{
				ResourceManager.Instance.SetSpriteAtlas("ResearchIconLargeAtlas6", spImage, false, 1f);
			}
		
			lbQueue.text = GenericSingleton<UserInfo>.Instance.research_queue_use + " / " + GenericSingleton<UserInfo>.Instance.research_queue_max;
			
			// Ids 10101 to 19998 are ship research: the id splits into unit id and specialization,
			// e.g. 10203 gives unit 102, specialization 3, and the spec page replaces the level
			// bar.
			if(researchId > 10100 && researchId < 19999)//전함
			{
				objLevelBar.SetActive(false);
				objTextBg.SetActive(false);
				objSpecBg.SetActive(true);
				ShowUnitUpgradeSpec(researchId/100, researchId%100, current_level, level);
				btnInfo.gameObject.SetActive(true);
			}
			else
			{
				objLevelBar.SetActive(true);
				objTextBg.SetActive(true);
				objSpecBg.SetActive(false);
				lbLevelStatus.text = "현재상태 : " + "Level " + current_level;
				lbLevelNumber.text = "[7eebf8]" + current_level + "[-]" + " / " + researchInfo.maxlevel;
				// Fill width is the completed fraction, e.g. level 2 of 5 scales x to 0.4.
				spLevelFill.transform.localScale = new Vector3((float)current_level/(float)researchInfo.maxlevel, 1f, 1f);
				lbTextDesc.text = "[bebebe]" + researchInfo.desc + "[-]";
				btnInfo.gameObject.SetActive(false);
			}
			
			// Slots are matched by their slotIndex field, not by child order, to required_code1 to
			// required_code4; a false return from Init counts as an unmet prerequisite.
			RequiredItemSlot[] requiredItemSlots = trRequiredResearchItemBg.GetComponentsInChildren<RequiredItemSlot>(true);
			
			for(int i = 0, cnt = requiredItemSlots.Length; i < cnt; i++)
			{
				if (requiredItemSlots[i].slotIndex == 1)
				{
					if (!requiredItemSlots[i].Init(parentFullPopup, researchInfo.required_code1))
					{
						researchRequired = true;
						// Only the first unmet code, in slot iteration order, is kept.
						if (required_code == 0) required_code = researchInfo.required_code1;
					}
				}
				else if (requiredItemSlots[i].slotIndex == 2)
				{
					if (!requiredItemSlots[i].Init(parentFullPopup, researchInfo.required_code2))
					{
						researchRequired = true;
						if (required_code == 0) required_code = researchInfo.required_code2;
					}
				}
				else if (requiredItemSlots[i].slotIndex == 3)
				{
					if (!requiredItemSlots[i].Init(parentFullPopup, researchInfo.required_code3))
					{
						researchRequired = true;
						if (required_code == 0) required_code = researchInfo.required_code3;
					}
				}
				else if (requiredItemSlots[i].slotIndex == 4)
				{
					if (!requiredItemSlots[i].Init(parentFullPopup, researchInfo.required_code4))
					{
						researchRequired = true;
						if (required_code == 0) required_code = researchInfo.required_code4;
					}
				}
			}		
			
			// Below max level the item is either startable or in progress; otherwise the max-level
			// branch hides every action.
			if (current_level < researchInfo.maxlevel)
			{	
				// A complete_time of 0 means no research is running for this item.
				if(complete_time == 0)
                {
					lbText1.gameObject.SetActive(true);
                    lbText1.text = "소요자원 : ";
                    lbText2.gameObject.SetActive(false);
                    
					lbResource1.gameObject.SetActive(true);
					lbResource2.gameObject.SetActive(true);
					lbResource3.gameObject.SetActive(true);
					lbResource4.gameObject.SetActive(true);

					// Four parallel arrays describe the cost slots: filled or not, affordable or
					// not, amount, and type (1 energy, 2 crystal, 3 gas, 4 antimatter, also used
					// as the icon suffix).
					bool[] isRequiredResource = new bool[4] {false, false, false, false};
					bool[] isSatisfyResources = new bool[4] {false, false, false, false};
					
					int[] requiredResource = new int[4] {0, 0, 0, 0};
					int[] requiredResourceTypes = new int[4] {0, 0, 0, 0};
								
					// Each resource loop puts its cost in the first free slot and breaks, so costs
					// pack left in the order energy, crystal, gas, antimatter. E.g. only crystal
					// and gas fill slots 0 and 1, and slots 2 and 3 are hidden.
					for (int i = 0; i < 4; i++)
					{
						if (researchInfo.energy > 0 && !isRequiredResource[i])
						{
							// A positive satisfy time counts as not enough yet: the amount turns
							// red and the energy flag blocks the upgrade.
							if (GenericSingleton<UserInfo>.Instance.energy_updater.GetSatisfyTime(researchInfo.energy) > 0)
							{
								energyRequired = true;
								isSatisfyResources[i] = false;
							}
							else
								isSatisfyResources[i] = true;
										
							isRequiredResource[i] = true;
							
							requiredResource[i] = researchInfo.energy;
							requiredResourceTypes[i] = 1;
							break;
						}
					}
                    
					for (int i = 0; i < 4; i++)
					{
						if (researchInfo.crystal > 0 && !isRequiredResource[i])
						{	
							// The three percentage reductions are subtracted from 100, then
							// applied and rounded. E.g. base 1000 with reductions 10, 5 and 5
							// gives 1000*80*0.01 = 800. Energy gets no discount.
							int costCrystal =  Mathf.RoundToInt(researchInfo.crystal*(100f - GenericSingleton<UserInfo>.Instance.reduce_research_cost_by_research - 
								GenericSingleton<UserInfo>.Instance.reduce_research_cost - GenericSingleton<UserInfo>.Instance.reduce_crystal_cost)*0.01f);
							
							if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetSatisfyTime(costCrystal) > 0)
							{
								resourceRequired = true;
								isSatisfyResources[i] = false;
							}
							else
								isSatisfyResources[i] = true;
										
							isRequiredResource[i] = true;
							
							requiredResource[i] = costCrystal;
							requiredResourceTypes[i] = 2;
							break;
						}
					}
					
					for (int i = 0; i < 4; i++)
					{
						if (researchInfo.gas > 0 && !isRequiredResource[i])
						{	
							int costGas =  Mathf.RoundToInt(researchInfo.gas*(100f - GenericSingleton<UserInfo>.Instance.reduce_research_cost_by_research - 
								GenericSingleton<UserInfo>.Instance.reduce_research_cost - GenericSingleton<UserInfo>.Instance.reduce_gas_cost)*0.01f);
							
							if (GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(costGas) > 0)
							{
								resourceRequired = true;
								isSatisfyResources[i] = false;
							}
							else
								isSatisfyResources[i] = true;
										
							isRequiredResource[i] = true;
							
							requiredResource[i] = costGas;
							requiredResourceTypes[i] = 3;
							break;
						}
					}
					
					for (int i = 0; i < 4; i++)
					{
						if (researchInfo.antimatter > 0 && !isRequiredResource[i])
						{	
							int costAntimatter =  Mathf.RoundToInt(researchInfo.antimatter*(100f - GenericSingleton<UserInfo>.Instance.reduce_research_cost_by_research - 
								GenericSingleton<UserInfo>.Instance.reduce_research_cost - GenericSingleton<UserInfo>.Instance.reduce_antimatter_cost)*0.01f);
							
							if (GenericSingleton<UserInfo>.Instance.antimatter_updater.GetSatisfyTime(costAntimatter) > 0)
							{
								resourceRequired = true;
								isSatisfyResources[i] = false;
							}
							else
								isSatisfyResources[i] = true;
										
							isRequiredResource[i] = true;
							
							requiredResource[i] = costAntimatter;
							requiredResourceTypes[i] = 4;
							break;
						}
					}		
					
					// These arrays line up index by index with the packed cost slots above.
					UILabel[] lbCosts = new UILabel[4] {lbResource1, lbResource2, lbResource3, lbResource4};
					UISprite[] spCostIcons = new UISprite[4] {spResource1Icon, spResource2Icon, spResource3Icon, spResource4Icon};
					
					for (int i = 0; i < 4; i++)
					{
						if (isRequiredResource[i])
						{
							if (isSatisfyResources[i])
								lbCosts[i].text = string.Format("{0:#,##0}", requiredResource[i]);
							else
								lbCosts[i].text = string.Format("[ff0000]{0:#,##0}[-]", requiredResource[i]);
							
							spCostIcons[i].spriteName = "icon_resoure" + requiredResourceTypes[i];
							lbCosts[i].gameObject.SetActive(true);
						}
						else
						{
							lbCosts[i].gameObject.SetActive(false);
						}
					}

					btnUpgrade.gameObject.SetActive(true);
					btnUpgradeCancel.gameObject.SetActive(false);
					btnUpgradeNow.gameObject.SetActive(false);
					
					 // Time is cut by reduce_research_time percent, e.g. 3600 s with 20 gives 2880
					 // s.
					 int costTime =  Mathf.RoundToInt(researchInfo.time * (100f - GenericSingleton<UserInfo>.Instance.reduce_research_time) * 0.01f);
					
					lbUpgradeTime.text = GameUtils.SecondsToTimeString(costTime, true);
					
					// The prerequisite message wins over the cost state; otherwise the button
					// names the next level, shown in red markup when any resource or energy is
					// short.
					if(researchRequired)
					{
						int prevResearchId = required_code/100;
						int prevReseachLevel = required_code%100;
						if(GameManager.Instance.researchInfos.ContainsKey(required_code))
						{
							lbUpgrade.text = "[ff0000]선행연구 필요[-]";
						}
						else
						{
							lbUpgrade.text = "[ff0000]선행연구 필요[-]";
						}
					}
					else if (!resourceRequired && !energyRequired)
					{
						lbUpgrade.text = " Lv." + (current_level + 1) + " 연구하기";
					}
					else
					{
						lbUpgrade.text = "[ff0000]Lv." + (current_level + 1) + " 연구하기[-]";
					}
					
				}
				else
				{
	                // Remaining seconds until completion set the instant-finish price: minutes
	                // truncated plus one, e.g. 125 s gives 2 + 1 = 3. OnClickUpgradeNow uses the
	                // same formula, so label and confirm text agree.
	                DateTime CompleteTime = GameUtils.ToDateTime(complete_time);
	                int quststoretime = (int)(CompleteTime - DateTime.Now).TotalSeconds;
					
					lbResource1.gameObject.SetActive(false);
					lbResource2.gameObject.SetActive(false);
					lbResource3.gameObject.SetActive(false);
					lbResource4.gameObject.SetActive(false);
	                
					lbText1.gameObject.SetActive(false);
					lbText2.gameObject.SetActive(true);
	                lbText2.text = "[a4d2d7]현재 연구를 진행중입니다.[-]";
					// The progress text tween restarts on every refresh and is turned off again in
					// the max-level branch.
					twText2Tween.ResetToBeginning();
					twText2Tween.enabled = true;
	                btnUpgrade.gameObject.SetActive(false);
					btnUpgradeCancel.gameObject.SetActive(true);
                    btnUpgradeNow.gameObject.SetActive(true);
					
					lbUpgradeCancel.text = "연구 취소";
                    lbUpgradeNow.text = "즉시 연구";
                    lbUpgradeNowStarCredit.text = string.Format("{0:#,##0}", quststoretime/60 + 1);
	                
	            }
			} 
			else//max level        
			{
				// At max level all cost labels and all three action buttons are hidden.
				lbResource1.gameObject.SetActive(false);
				lbResource2.gameObject.SetActive(false);
				lbResource3.gameObject.SetActive(false);
				lbResource4.gameObject.SetActive(false);

				lbText1.gameObject.SetActive(false);
				lbText2.gameObject.SetActive(true);
				
				lbText2.text = "[00ffff]최대 레벨에 도달하였습니다.[-]";
				twText2Tween.enabled = false;
				
				btnUpgrade.gameObject.SetActive(false);
				btnUpgradeCancel.gameObject.SetActive(false);
				btnUpgradeNow.gameObject.SetActive(false);
			}
        }
    }
	
	/// <summary>
	/// The tutorial condition mirrors the page, so tutorial steps can wait on the front or back
	/// page.
	/// </summary>
	public void TogglePage()
	{
		isShowFront = !isShowFront;
		
		objFrontPage.SetActive(isShowFront);
		objBackPage.SetActive(!isShowFront);
		
		if (isShowFront)
			UIManager.Instance.sceneBase.SetTutorialCondition("researchmodalfront", "true");			
		else
			UIManager.Instance.sceneBase.SetTutorialCondition("researchmodalfront", "false");
	}
	
    /// <summary>
    /// Fills the ship spec page. Both ids must be present in the unit tables, because they are read
    /// with direct indexing.
    /// </summary>
    public void ShowUnitUpgradeSpec(int unitid, int specializationid, int current_level, int next_level)
	{
 		UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];
		UnitSpecializationInfo unitSpecInfo = unitInfo.unitSpecializationInfos[specializationid];
		// Levels are stored one entry per level, so level n is at index n-1 and the last entry is
		// the top level; maxlevel1 is the level count.
		UnitLevelInfo maxunitLevelInfo = unitSpecInfo.unitLevelInfos[unitSpecInfo.unitLevelInfos.Count-1];
		
		int maxlevel1 = unitSpecInfo.unitLevelInfos.Count;
		
		int current_hp = 0;
		int current_attack = 0;
		int current_speed = 0;
		int current_steal = 0;
		int current_attack_range = 0;
		
		int next_hp = 0;
		int next_attack = 0;
		int next_speed = 0;
		int next_steal = 0;
		int next_attack_range = 0;
		
		int max_hp = GameManager.Instance.unitSpecMaxInfo.max_hp_ship;
		int max_attack = GameManager.Instance.unitSpecMaxInfo.max_attack;
		int max_speed = GameManager.Instance.unitSpecMaxInfo.max_speed;
		int max_steal = GameManager.Instance.unitSpecMaxInfo.max_steal;
		int max_attack_range = GameManager.Instance.unitSpecMaxInfo.max_attack_range;

		// With nothing completed, the current stats stay 0.
		if(current_level>0)
		{
			current_hp = unitSpecInfo.unitLevelInfos[current_level-1].hp;
			current_attack = unitSpecInfo.unitLevelInfos[current_level-1].attack;
			current_speed = unitSpecInfo.unitLevelInfos[current_level-1].speed;
			current_steal = unitSpecInfo.unitLevelInfos[current_level-1].steal;
			// Attack range comes from the unit, not the level entry, so current and next range are
			// equal.
			current_attack_range = unitInfo.attack_range;
		}
		
		if(next_level>0)
		{
			next_hp = unitSpecInfo.unitLevelInfos[next_level-1].hp;
			next_attack = unitSpecInfo.unitLevelInfos[next_level-1].attack;
			next_speed = unitSpecInfo.unitLevelInfos[next_level-1].speed;
			next_steal = unitSpecInfo.unitLevelInfos[next_level-1].steal;
			next_attack_range = unitInfo.attack_range;
		}
		
		// At top level, Refresh clamps next_level to current_level; at level 0 next_level is 1. In
		// both cases next=0 is passed, so SetSpecValue shows one plain value with no increase.
		if(current_level == maxlevel1 || current_level == 0)
		{
			SetSpecValue(1, "체력", "strength", next_hp, 0, maxunitLevelInfo.hp, max_hp);
			SetSpecValue(2, "공격력", "attack", next_attack, 0, maxunitLevelInfo.attack, max_attack);
			SetSpecValue(3, "이동속도", "movement", next_speed, 0, maxunitLevelInfo.speed, max_speed);
			SetSpecValue(4, "약탈능력", "storage", next_steal, 0, maxunitLevelInfo.steal, max_steal);
			// Range uses the global max as both the level max and the overall max.
			SetSpecValue(5, "사거리", "intersection", next_attack_range, 0, max_attack_range, max_attack_range);
		}
		else
		{
			SetSpecValue(1, "체력", "strength", current_hp, next_hp, maxunitLevelInfo.hp, max_hp);
			SetSpecValue(2, "공격력", "attack", current_attack, next_attack, maxunitLevelInfo.attack, max_attack);
			SetSpecValue(3, "이동속도", "movement", current_speed, next_speed, maxunitLevelInfo.speed, max_speed);
			SetSpecValue(4, "약탈능력", "storage", current_steal, next_steal, maxunitLevelInfo.steal, max_steal);
			SetSpecValue(5, "사거리", "intersection", current_attack_range, next_attack_range, max_attack_range, max_attack_range);
		}
		
		lbDesc.text = "[818e90]" + unitSpecInfo.desc + "[-]";
                  
		lbSpec1.text = string.Format("[818e90]전장:[-] [97d9ea]{0}[-]", unitSpecInfo.spec1);
		lbSpec2.text = string.Format("[818e90]전폭:[-] [97d9ea]{0}[-]", unitSpecInfo.spec2);                  
		lbSpec3.text = string.Format("[818e90]전고:[-] [97d9ea]{0}[-]", unitSpecInfo.spec3);                  
		lbSpec4.text = string.Format("[818e90]속도:[-] [97d9ea]{0}[-]", unitSpecInfo.spec5);
		lbSpec5.text = string.Format("[818e90]무장:[-] [97d9ea]{0}[-]", unitSpecInfo.spec4);
		
		lbCloseLabel.text = "확인";

		#region skill

		// Clears all three slots first so a unit with fewer skills does not keep ids from the last
		// one shown.
		for(int i=0; i<3; i++)
		{
			skills[i] =0;
		}
		
		for ( int i=0, j=unitSpecInfo.unitSkills.Count; i<j; i++)
		{
			skills[i] = unitSpecInfo.unitSkills[i];
		}

		// A filled slot shows icon sprite id + "_2" and the short name, or the full skill name
		// when the short name is empty. An active skill (is_active_skill == 1) gets the effect
		// object and the alternate background.
		if(skills[0] > 0)
		{
			ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spShipInfoSkillIcon1, false, 1f);
			lbShipInfoSkillIconLabel1.gameObject.SetActive(true);
			spShipInfoSkillIcon1.gameObject.SetActive(true);
			spShipInfoSkillIcon1.spriteName = skills[0] + "_2";

			// If the id has no skill entry, the icon still shows but the label keeps its previous
			// text.
			if (GameManager.Instance.skillInfos.ContainsKey(skills[0]))
			{
				SkillInfo skillInfo = GameManager.Instance.skillInfos[skills[0]];
				if(skillInfo.active_skill_shortname != string.Empty)
				{
					lbShipInfoSkillIconLabel1.text = skillInfo.active_skill_shortname;
				}
				else
				{
					lbShipInfoSkillIconLabel1.text = skillInfo.skillname;
				}

				if (skillInfo.is_active_skill == 1)
				{
					objShipInfoSkillIconEffect1.SetActive(true);
					spShipInfoSkillIconBg1.spriteName = "fleet_upgrade_skill2";
				}
				else
				{
					objShipInfoSkillIconEffect1.SetActive(false);
					spShipInfoSkillIconBg1.spriteName = "fleet_upgrade_skill1";
				}
			}
		}
		else
		{
			lbShipInfoSkillIconLabel1.gameObject.SetActive(false);
			spShipInfoSkillIcon1.gameObject.SetActive(false);
			objShipInfoSkillIconEffect1.SetActive(false);
			spShipInfoSkillIconBg1.spriteName = "fleet_upgrade_skill1";
		}

		if(skills[1] > 0)
		{
			ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spShipInfoSkillIcon2, false, 1f);
			lbShipInfoSkillIconLabel2.gameObject.SetActive(true);
			spShipInfoSkillIcon2.gameObject.SetActive(true);
			spShipInfoSkillIcon2.spriteName = skills[1] + "_2";

			if (GameManager.Instance.skillInfos.ContainsKey(skills[1]))
			{
				SkillInfo skillInfo = GameManager.Instance.skillInfos[skills[1]];
				if(skillInfo.active_skill_shortname != string.Empty)
				{
					lbShipInfoSkillIconLabel2.text = skillInfo.active_skill_shortname;
				}
				else
				{
					lbShipInfoSkillIconLabel2.text = skillInfo.skillname;
				}

				if (skillInfo.is_active_skill == 1)
				{
					objShipInfoSkillIconEffect2.SetActive(true);
					spShipInfoSkillIconBg2.spriteName = "fleet_upgrade_skill2";
				}
				else
				{
					objShipInfoSkillIconEffect2.SetActive(false);
					spShipInfoSkillIconBg2.spriteName = "fleet_upgrade_skill1";
				}
			}

		}
		else
		{
			lbShipInfoSkillIconLabel2.gameObject.SetActive(false);
			spShipInfoSkillIcon2.gameObject.SetActive(false);
			objShipInfoSkillIconEffect2.SetActive(false);
			spShipInfoSkillIconBg2.spriteName = "fleet_upgrade_skill1";
		}

		if(skills[2] > 0)
		{
			ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", spShipInfoSkillIcon3, false, 1f);
			lbShipInfoSkillIconLabel3.gameObject.SetActive(true);
			spShipInfoSkillIcon3.gameObject.SetActive(true);
			spShipInfoSkillIcon3.spriteName = skills[2] + "_2";

			
			if (GameManager.Instance.skillInfos.ContainsKey(skills[2]))
			{
				SkillInfo skillInfo = GameManager.Instance.skillInfos[skills[2]];
				if(skillInfo.active_skill_shortname !=string.Empty)
				{
					lbShipInfoSkillIconLabel3.text = skillInfo.active_skill_shortname;
				}
				else
				{
					lbShipInfoSkillIconLabel3.text = skillInfo.skillname;
				}

				if (skillInfo.is_active_skill == 1)
				{
					objShipInfoSkillIconEffect3.SetActive(true);
					spShipInfoSkillIconBg3.spriteName = "fleet_upgrade_skill2";
				}
				else
				{
					objShipInfoSkillIconEffect3.SetActive(false);
					spShipInfoSkillIconBg3.spriteName = "fleet_upgrade_skill1";
				}
			}
		}
		else
		{
			lbShipInfoSkillIconLabel3.gameObject.SetActive(false);
			spShipInfoSkillIcon3.gameObject.SetActive(false);
			objShipInfoSkillIconEffect3.SetActive(false);
			spShipInfoSkillIconBg3.spriteName = "fleet_upgrade_skill1";
		}

		// Any open tooltip is hidden whenever the spec page is rebuilt.
		spShipInfoSkillToolTip.gameObject.SetActive(false);

		#endregion
	}

	/// <summary>
	/// Any idx other than 1 to 4 falls through to bar 5.
	/// </summary>
	private void SetSpecValue(int idx, string name, string icon, int current, int next, int levelmax, int allmax)
	{
		Transform tr = null;
		UISprite spicon = null;
		UILabel lbspecsubject = null;
		UILabel lbvalue = null;
		UILabel lbplus = null;
		UILabel lbbracketplus = null;
		UISprite spbefore = null;
		UISprite spafter = null;
		
		if (idx == 1)
		{
			tr = trUpgradeBar1;
			spicon = spUpgradeBar1Subject;
			lbspecsubject = lbUpgradeBar1Subject;
			lbvalue = lbUpgradeBar1BracketPlusValue;
			lbplus = lbUpgradeBar1BracketPlus;
			lbbracketplus = lbUpgradeBar1Bracket;
			spbefore = spUpgradeBar1Before;
			spafter = spUpgradeBar1After;
		}
		else if ( idx == 2)
		{
			tr = trUpgradeBar2;
			spicon = spUpgradeBar2Subject;
			lbspecsubject = lbUpgradeBar2Subject;
			lbvalue = lbUpgradeBar2BracketPlusValue;
			lbplus = lbUpgradeBar2BracketPlus;
			lbbracketplus = lbUpgradeBar2Bracket;
			spbefore = spUpgradeBar2Before;
			spafter = spUpgradeBar2After;	
		}
		else if ( idx == 3)
		{
			tr = trUpgradeBar3;
			spicon = spUpgradeBar3Subject;
			lbspecsubject = lbUpgradeBar3Subject;
			lbvalue = lbUpgradeBar3BracketPlusValue;
			lbplus = lbUpgradeBar3BracketPlus;
			lbbracketplus = lbUpgradeBar3Bracket;
			spbefore = spUpgradeBar3Before;
			spafter = spUpgradeBar3After;	
		}	
		else if ( idx == 4)
		{
			tr = trUpgradeBar4;
			spicon = spUpgradeBar4Subject;
			lbspecsubject = lbUpgradeBar4Subject;
			lbvalue = lbUpgradeBar4BracketPlusValue;
			lbplus = lbUpgradeBar4BracketPlus;
			lbbracketplus = lbUpgradeBar4Bracket;
			spbefore = spUpgradeBar4Before;
			spafter = spUpgradeBar4After;		
		}
		else
		{
			tr = trUpgradeBar5;
			spicon = spUpgradeBar5Subject;
			lbspecsubject = lbUpgradeBar5Subject;
			lbvalue = lbUpgradeBar5BracketPlusValue;
			lbplus = lbUpgradeBar5BracketPlus;
			lbbracketplus = lbUpgradeBar5Bracket;
			spbefore = spUpgradeBar5Before;
			spafter = spUpgradeBar5After;		
		}
		
		// Bar widths come from GetLogscaleSpecValue, with both the unit's top-level value and the
		// global maximum passed in.
		float currentscale = GameManager.Instance.GetLogscaleSpecValue(current, (int)levelmax, (int)allmax);
		float nextscale = GameManager.Instance.GetLogscaleSpecValue(next, (int)levelmax, (int)allmax);
		
		tr.gameObject.SetActive(true);
		
		// On an increase the labels read as value, "(", "+", difference, ")": e.g. current 1200
		// and next 1500 show "1,200 (" "+" "300 )", and the after bar grows to next's scale.
		if(current < next)
		{
			lbspecsubject.text = name + ":";
			spicon.spriteName = "popupicon_d_" + icon;
			lbbracketplus.text = string.Format("{0:#,##0} )", next - current);
			lbplus.text = "+";
			lbvalue.text = string.Format("[7eebf8]{0:#,##0}[-] (", current);
			
			spbefore.transform.localScale = new Vector3(currentscale, 1f, 1f);
			spafter.transform.localScale = new Vector3(nextscale, 1f, 1f);
		}
		else
		{
			// With no increase (equal, lower or next=0) only the value shows and the after bar is
			// scaled to zero.
			lbspecsubject.text = name + ":";
			spicon.spriteName = "popupicon_d_" + icon;
			lbbracketplus.text = string.Empty;
			lbplus.text = string.Empty;
			lbvalue.text = string.Format("[7eebf8]{0:#,##0}[-]", current);
			
			spbefore.transform.localScale = new Vector3(currentscale, 1f, 1f);
			spafter.transform.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// Hides one bar, using the same idx mapping as SetSpecValue.
	/// </summary>
	private void SetSpecOff(int idx)
	{
		Transform tr = null;
		if (idx == 1)
		{
			tr = trUpgradeBar1;
		}
		else if ( idx == 2)
		{
			tr = trUpgradeBar2;
		}
		else if ( idx == 3)
		{
			tr = trUpgradeBar3;
		}	
		else if ( idx == 4)
		{
			tr = trUpgradeBar4;
		}
		else
		{
			tr = trUpgradeBar5;
		}
		
		tr.gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Relies on the flags from the last Refresh; checks run in order prerequisite, resources,
	/// energy, then free queue slots, each showing its own message and stopping.
	/// </summary>
	public void OnClickUpgrade()
	{   
		if (researchRequired)
		{
			UIManager.Instance.ShowInstantMessage("선행 연구가 완료되지 않았습니다.", 2);
			return;
		}
		
		if (resourceRequired)
		{
			UIManager.Instance.ShowInstantMessage("자원이 부족합니다.", 2);
			return;
		}
		
		if (energyRequired)
		{
			UIManager.Instance.ShowInstantMessage("에너지가 부족합니다.", 2);
			return;
		}
		
		if (GenericSingleton<UserInfo>.Instance.research_queue_use >= GenericSingleton<UserInfo>.Instance.research_queue_max)
		{
			UIManager.Instance.ShowInstantMessage("연구 프로젝트를 진행할 큐가 부족합니다. 연구소를 업그레이드하세요.", 2);
			return;
		}
       
		WWWForm sendForm = new WWWForm();
		sendForm.AddField("researchid", researchId);
        // Requests the level after the completed one, the same level Refresh offered.
        sendForm.AddField("level", current_level+1);
		NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "research", sendForm, true);
		
		// The modal closes right after sending, without waiting for the server reply.
		OnClose();
		
		UIManager.Instance.sceneBase.SetTutorialEvent("clickresearch", null, 0);
	}
	
	/// <summary>
	/// Only acts while research is running; the confirm popup names OnClickUpgradeCancelOK on this
	/// object as its OK callback.
	/// </summary>
	public void OnClickUpgradeCancel()
	{
		if(researchId > 0 && complete_time > 0)
		{
			GameObject objOKCancelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
			if (objOKCancelPopup != null)
			{
				objOKCancelPopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickUpgradeCancelOK", null, "연구를 취소합니다. 소모한 자원의 50%를 돌려받을 수 있습니다.");
				
				objOKCancelPopup.SetActive(true);
			}
		}
	}
   
	/// <summary>
	/// Asks for confirmation only while time remains; the credit price shown matches the one
	/// Refresh puts on the button.
	/// </summary>
	public void OnClickUpgradeNow()
	{	
        if(researchId > 0 && complete_time > 0)
        {
			DateTime CompleteTime = GameUtils.ToDateTime(complete_time);
            int quststoretime = (int)(CompleteTime - DateTime.Now).TotalSeconds;
			
			if (quststoretime > 0)
            {
				GameObject objOKCancelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if (objOKCancelPopup != null)
				{
					// The OK callback is named by string, so it must match the
					// OnClickUpgradeNowConfirmOk method name.
					objOKCancelPopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickUpgradeNowConfirmOk", null, string.Format("[ff0079][b]{0:#,##0}[/b] 스타크레딧[-]을 소모하여 연구를 즉시 완료합니다.", quststoretime/60 + 1));
					
					objOKCancelPopup.SetActive(true);
				}
            }
        }
	}

	/// <summary>
	/// Confirm callback from the cancel popup; sends only the research id and closes.
	/// </summary>
	public void OnClickUpgradeCancelOK()
	{
		if(researchId > 0)
		{
			WWWForm sendForm = new WWWForm();
	        sendForm.AddField("researchid", researchId);
			NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "research_cancel", sendForm, true);
			OnClose();
		}
	}
	
	/// <summary>
	/// Confirm callback from the instant-finish popup; sends only the research id and closes.
	/// </summary>
	public void OnClickUpgradeNowConfirmOk()
	{
		if(researchId > 0)
		{
			WWWForm sendForm = new WWWForm();
	        sendForm.AddField("researchid", researchId);
			NetworkManager.Instance.SendPacketToGameServer(parentFullPopup, "research_now", sendForm, true);
			OnClose();
		}
	}

	/// <summary>
	/// Hides the skill tooltip once its deadline passes, then resets the deadline to 0 so the check
	/// stops.
	/// </summary>
	public override void UpdateCallback()
	{
		if (skillDescShowTime > 0f)
		{
			if (skillDescShowTime < Time.time)
			{
				skillDescShowTime = 0f;
				spShipInfoSkillToolTip.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Tooltip for skill slot 1; empty slots or ids with no skill entry do nothing.
	/// </summary>
	public void OnClickSkillIcon1()
	{
		int skillId = skills[0];

		if (skillId > 0)
		{
			if (GameManager.Instance.skillInfos.ContainsKey(skillId))
			{
				SkillInfo skillInfo = GameManager.Instance.skillInfos[skillId];
				
				if (skillInfo.is_active_skill == 1)
				{
					// Active skills get an active marker appended to the title.
					lbShipInfoSkillToolTipTitle.text = skillInfo.skillname + " (액티브)";
				}
				else
				{
					lbShipInfoSkillToolTipTitle.text = skillInfo.skillname;
				}

				lbShipInfoSkillToolTipText.text = "[969696]" + skillInfo.skilldesc + "[-]";
				
				spShipInfoSkillToolTip.gameObject.SetActive(true);
				// The tooltip sits 65 units right of this slot's background at a fixed height of
				// 111.
				spShipInfoSkillToolTip.transform.localPosition = new Vector3(spShipInfoSkillIconBg1.transform.localPosition.x + 65f, 111f, 0f);
				
				// Sets a three-second deadline; a new tap restarts it.
				skillDescShowTime = Time.time + 3f;
			}
		}
	}

	/// <summary>
	/// Same as OnClickSkillIcon1 for skill slot 2, placed beside that slot's background.
	/// </summary>
	public void OnClickSkillIcon2()
	{
		int skillId = skills[1];

		if (skillId > 0)
		{
			if (GameManager.Instance.skillInfos.ContainsKey(skillId))
			{
				SkillInfo skillInfo = GameManager.Instance.skillInfos[skillId];
				
				if (skillInfo.is_active_skill == 1)
				{
					lbShipInfoSkillToolTipTitle.text = skillInfo.skillname + " (액티브)";
				}
				else
				{
					lbShipInfoSkillToolTipTitle.text = skillInfo.skillname;
				}

				lbShipInfoSkillToolTipText.text = "[969696]" + skillInfo.skilldesc + "[-]";
				
				spShipInfoSkillToolTip.gameObject.SetActive(true);
				spShipInfoSkillToolTip.transform.localPosition = new Vector3(spShipInfoSkillIconBg2.transform.localPosition.x + 65f, 111f, 0f);
				
				skillDescShowTime = Time.time + 3f;
			}
		}
	}
	
	/// <summary>
	/// Same as OnClickSkillIcon1 for skill slot 3, placed beside that slot's background.
	/// </summary>
	public void OnClickSkillIcon3()
	{
		int skillId = skills[2];

		if (skillId > 0)
		{
			if (GameManager.Instance.skillInfos.ContainsKey(skillId))
			{
				SkillInfo skillInfo = GameManager.Instance.skillInfos[skillId];
				
				if (skillInfo.is_active_skill == 1)
				{
					lbShipInfoSkillToolTipTitle.text = skillInfo.skillname + " (액티브)";
				}
				else
				{
					lbShipInfoSkillToolTipTitle.text = skillInfo.skillname;
				}

				lbShipInfoSkillToolTipText.text = "[969696]" + skillInfo.skilldesc + "[-]";
				
				spShipInfoSkillToolTip.gameObject.SetActive(true);
				spShipInfoSkillToolTip.transform.localPosition = new Vector3(spShipInfoSkillIconBg3.transform.localPosition.x + 65f, 111f, 0f);
				
				skillDescShowTime = Time.time + 3f;
			}
		}
	}
}
