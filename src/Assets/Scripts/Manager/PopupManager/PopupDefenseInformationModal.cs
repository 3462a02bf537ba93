/*
 * Shows a popup for one defense unit, taken from the player's own base or from the base being
 * visited. It shows either the unit's stats at its current level, or the step to the next level
 * together with upgrade costs, build time and any requirement that blocks the upgrade, and it
 * sends the upgrade request. Init stores the unit number and the mode and then calls Refresh.
 * Refresh reads the unit's saved record and the level table in GameManager, fills up to five stat
 * rows through SetSpecValue and SetSpecOff, and sets four flags that record why an upgrade cannot
 * go ahead. OnClickUpgrade acts only on those flags, so it reflects the state as of the most
 * recent Refresh.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modal built on PopupModal. All public fields are scene references that must be assigned in the
/// inspector, because Refresh and the row helpers dereference them without null checks.
/// </summary>
public class PopupDefenseInformationModal : PopupModal
{
	/// <summary>
	/// Header widgets: the unit name with its level, and the unit picture loaded from the defense
	/// unit atlas.
	/// </summary>
	public UILabel		lbTitle;
	public UISprite spImage;

	/// <summary>
	/// Tab box that is visible only in upgrade mode, where it shows the building queue usage of the
	/// player's UserInfo.
	/// </summary>
	public UISprite spFolderTabBox;		
	public UILabel lbQueueTitle;
	public UILabel lbQueue;


	public UILabel lbTextDesc;

	/// <summary>
	/// Root transforms of the five stat rows. SetSpecValue switches a row on and fills it, and
	/// SetSpecOff switches it off; a row's index (1 to 5) picks both the transform and the matching
	/// row widgets below.
	/// </summary>
	public Transform trUpgradeBar1;
	public Transform trUpgradeBar2;
	public Transform trUpgradeBar3;
	public Transform trUpgradeBar4;
	public Transform trUpgradeBar5;

	/// <summary>
	/// Widgets of each row: a subject icon and label, three labels that together print "current (+
	/// difference )", and two bar sprites whose x scale shows the current and next value.
	/// </summary>
	public UISprite spUpgradeBar1Subject;
	public UILabel	lbUpgradeBar1Subject;
	public UILabel	lbUpgradeBar1BracketPlusValue;
	public UILabel 	lbUpgradeBar1BracketPlus;
	public UILabel	lbUpgradeBar1Bracket;
	public UISprite spUpgradeBar1Before;
	public UISprite spUpgradeBar1After;

	public UISprite spUpgradeBar2Subject;
	public UILabel 	lbUpgradeBar2Subject;
	public UILabel 	lbUpgradeBar2BracketPlusValue;
	public UILabel	lbUpgradeBar2BracketPlus;
	public UILabel	lbUpgradeBar2Bracket;
	public UISprite spUpgradeBar2Before;
	public UISprite spUpgradeBar2After;

	public UISprite spUpgradeBar3Subject;
	public UILabel 	lbUpgradeBar3Subject;
	public UILabel 	lbUpgradeBar3BracketPlusValue;
	public UILabel	lbUpgradeBar3BracketPlus;
	public UILabel	lbUpgradeBar3Bracket;
	public UISprite spUpgradeBar3Before;
	public UISprite spUpgradeBar3After;

	public UISprite spUpgradeBar4Subject;
	public UILabel 	lbUpgradeBar4Subject;
	public UILabel 	lbUpgradeBar4BracketPlusValue;
	public UILabel	lbUpgradeBar4BracketPlus;
	public UILabel	lbUpgradeBar4Bracket;
	public UISprite spUpgradeBar4Before;
	public UISprite spUpgradeBar4After;

	public UISprite spUpgradeBar5Subject;
	public UILabel 	lbUpgradeBar5Subject;
	public UILabel 	lbUpgradeBar5BracketPlusValue;
	public UILabel	lbUpgradeBar5BracketPlus;
	public UILabel	lbUpgradeBar5Bracket;
	public UISprite spUpgradeBar5Before;
	public UISprite spUpgradeBar5After;

	/// <summary>
	/// Up to four resource cost labels and icons, filled in slot order by Refresh in upgrade mode.
	/// Slots that are not used are hidden.
	/// </summary>
	public UILabel lbResource1;
	public UILabel lbResource2;
	public UILabel lbResource3;
	public UILabel lbResource4;

	public UISprite spResource1Icon;
	public UISprite spResource2Icon;
	public UISprite spResource3Icon;
	public UISprite spResource4Icon;

	/// <summary>
	/// Heading text shown before the cost labels in upgrade mode; hidden in view mode.
	/// </summary>
	public UILabel lbText1;

	/// <summary>
	/// Max-level notice shown in view mode only when the unit is already at the top level. Its
	/// tween is disabled at that point.
	/// </summary>
	public UILabel lbText2;
	public UITweener twText2Tween;

	public UISprite spLine2;

    /// <summary>
    /// Upgrade mode shows only btnUpgrade; the cancel and instant buttons are hidden in both modes
    /// by Refresh.
    /// </summary>
    public UIButton btnUpgrade;
    public UIButton btnUpgradeCancel;
    public UIButton btnUpgradeNow;

    public UILabel lbUpgrade;
    public UILabel lbUpgradeTime;

    public UILabel lbUpgradeCancel;
    public UILabel lbUpgradeNow;

	/// <summary>
	/// Not assigned anywhere in the code shown.
	/// </summary>
	public UILabel lbUpgradeNowStarCredit;
	

    /// <summary>
    /// The unit's stored level as saved in its record. It is set before level is clamped or changed
    /// for display, so it can be 0.
    /// </summary>
    private int unitLevel;

	/// <summary>
	/// Key into the defensesData dictionary. It stays -1 until Init sets it.
	/// </summary>
	private int unitno = -1;

    /// <summary>
    /// Blocking flags written by Refresh and read by OnClickUpgrade. Refresh resets them to false
    /// at the start of each call, so each flag describes only the most recent Refresh.
    /// </summary>
    private bool not_enough_energy = false;
    private bool not_enough_resource = false;
    private bool level_limited_by_mother = false;
    private bool level_limited_by_research = false;
    /// <summary>
    /// Research id recorded when the research requirement blocks the upgrade. Only Refresh writes
    /// it, and nothing in this class reads it.
    /// </summary>
    private int	required_research = 0;


    /// <summary>
    /// True shows the next-level comparison, costs and upgrade button; false shows plain stats for
    /// the current level.
    /// </summary>
    private bool showUpgrade = false;


	/// <summary>
	/// Entry point for opening the popup for one unit. The two fields must be set before Refresh,
	/// because Refresh reads them to choose the record and the mode.
	/// </summary>
	public void Init(int _unitno, bool _showUpgrade)
	{
        // Passing null gives the base modal no extra argument; this runs before any widget is
        // filled.
        InitModal(null);

        unitno = _unitno;
        showUpgrade = _showUpgrade;

        // Refresh fills the widgets before Show, so the popup never appears with stale content. If
        // the popup is already open, calling Init again only refreshes it.
        Refresh();

        if (!IsShow())
        {
            Show();
        }
    }

    /// <summary>
    /// Rebuilds every widget from the saved data and recomputes the blocking flags. If the unit
    /// record or its UnitInfo is missing, or the unit id is in the excluded range, Refresh leaves
    /// the widgets as they were but the flags have already been reset to false.
    /// </summary>
    public void Refresh()
    {
        not_enough_energy = false;
        not_enough_resource = false;
        level_limited_by_mother = false;
        level_limited_by_research = false;

        UserDefenseData select_data = null;
		// In visit mode the record comes from the visited base. The building queue counts, the
		// resource checks and the research and mother lookups further down still use the player's
		// own UserInfo.
		Dictionary<int, UserDefenseData> defense_list = GameManager.Instance.isVisitMode?GenericSingleton<VisitInfo>.Instance.defensesData:GenericSingleton<UserInfo>.Instance.defensesData;
		if (defense_list.ContainsKey(unitno)) {
            UserDefenseData value = defense_list [unitno];
			// A unit id of 0 or less means there is nothing to show.
			if (value.unitid > 0) {
                // Ids 101 to 199 (both bounds excluded) return right away and leave the popup
                // unchanged.
                if (value.unitid > 100 && value.unitid < 200)
                {
                    return;
                }

				// Only the first specialization (index 0) is used for level data. Its level list
				// length is the top level, so level N is read from index N-1.
				if (GameManager.Instance.unitInfos.ContainsKey (value.unitid)) {
					UnitInfo info = GameManager.Instance.unitInfos [value.unitid];
                    int infoMaxUnitLevel = info.unitSpecializationInfos[0].unitLevelInfos.Count;

                    unitLevel = value.unitlevel;

                    // The next level is capped at the top level. For example, with 5 levels and a
                    // stored level of 5, nextLevel becomes 6 and is clamped back to 5.
                    int nextLevel = value.unitlevel + 1;

                    int level = value.unitlevel;

                    if (nextLevel > infoMaxUnitLevel)
                        nextLevel = infoMaxUnitLevel;

                    // level is the level shown in the title and the picture. In upgrade mode it is
                    // the next level; in view mode a stored level of 0 is shown as 1, so the index
                    // level-1 never becomes -1.
                    if(showUpgrade)
                    {
                        level = nextLevel;
                    }
                    else if (level == 0)
                    {
                        level = 1;
                    }

                    // The current and next values all start at 0. When only one level is loaded,
                    // the next values stay 0, and SetSpecValue then takes its single-value branch
                    // because cur is not below next.
                    int now_hp = 0;
                    int now_attack = 0;
                    int now_attack_range = 0;

                    int now_add_satellite_pop = 0;
                    int now_add_starport_pop = 0;
                    int now_add_starport_reserve = 0;
                    int now_add_starport_queue = 0;
                    int now_add_attack_fleet_pop = 0;
                    int now_add_defense_fleet_pop = 0;
                    int now_add_defense_fleet_count = 0;
                    int now_add_crystal_inc_hour = 0;
                    int now_add_gas_inc_hour = 0;
                    int now_add_antimatter_inc_hour = 0;
                    int now_add_301_count = 0;
                    int now_add_302_count = 0;
                    int now_add_303_count = 0;

                    int now_add_1002_count = 0;
                    int now_add_1003_count = 0;
                    int now_add_research_queue = 0;
                    int now_add_robot_queue = 0;
                    int now_add_support_pop = 0;
                    int now_add_mission_queue = 0;
                    int now_add_storage_pop = 0;

                    int next_hp = 0;
                    int next_attack = 0;
                    int next_attack_range = 0;
                    
                    int next_add_satellite_pop = 0;
                    int next_add_starport_pop = 0;
                    int next_add_starport_reserve = 0;
                    int next_add_starport_queue = 0;
                    int next_add_attack_fleet_pop = 0;
                    int next_add_defense_fleet_pop = 0;
                    int next_add_defense_fleet_count = 0;
                    int next_add_crystal_inc_hour = 0;
                    int next_add_gas_inc_hour = 0;
                    int next_add_antimatter_inc_hour = 0;
                    int next_add_301_count = 0;
                    int next_add_302_count = 0;
                    int next_add_303_count = 0;

                    int next_add_1002_count = 0;
                    int next_add_1003_count = 0;
                    int next_add_research_queue = 0;
                    int next_add_robot_queue = 0;
                    int next_add_support_pop = 0;
                    int next_add_mission_queue = 0;
                    int next_add_storage_pop = 0;

                    // Global maxima across all units. SetSpecValue gets them as allmax, alongside
                    // each unit's own top-level value, to scale the bars.
                    int max_hp = GameManager.Instance.unitSpecMaxInfo.max_hp;
                    int max_attack = GameManager.Instance.unitSpecMaxInfo.max_attack;
                    int max_attack_range = GameManager.Instance.unitSpecMaxInfo.max_attack_range;

                    int max_add_satellite_pop = GameManager.Instance.unitSpecMaxInfo.max_add_satellite_pop;
                    int max_add_starport_pop = GameManager.Instance.unitSpecMaxInfo.max_add_starport_pop;
                    int max_add_starport_reserve = GameManager.Instance.unitSpecMaxInfo.max_add_starport_reserve;
                    int max_add_starport_queue = GameManager.Instance.unitSpecMaxInfo.max_add_starport_queue;
                    int max_add_attack_fleet_pop = GameManager.Instance.unitSpecMaxInfo.max_add_attack_fleet_pop;
                    int max_add_defense_fleet_pop = GameManager.Instance.unitSpecMaxInfo.max_add_defense_fleet_pop;
                    int max_add_defense_fleet_count = GameManager.Instance.unitSpecMaxInfo.max_add_defense_fleet_count;
                    int max_add_crystal_inc_hour = GameManager.Instance.unitSpecMaxInfo.max_add_crystal_inc_hour;
                    int max_add_gas_inc_hour = GameManager.Instance.unitSpecMaxInfo.max_add_gas_inc_hour;
                    int max_add_antimatter_inc_hour = GameManager.Instance.unitSpecMaxInfo.max_add_antimatter_inc_hour;
                    int max_add_301_count = GameManager.Instance.unitSpecMaxInfo.max_add_301_count;
                    int max_add_302_count = GameManager.Instance.unitSpecMaxInfo.max_add_302_count;
                    int max_add_303_count = GameManager.Instance.unitSpecMaxInfo.max_add_303_count;

                    int max_add_1002_count = GameManager.Instance.unitSpecMaxInfo.max_add_1002_count;
                    int max_add_1003_count = GameManager.Instance.unitSpecMaxInfo.max_add_1003_count;
                    int max_add_research_queue = GameManager.Instance.unitSpecMaxInfo.max_add_research_queue;
                    int max_add_robot_queue = GameManager.Instance.unitSpecMaxInfo.max_add_robot_queue;
                    int max_add_support_pop = GameManager.Instance.unitSpecMaxInfo.max_add_support_pop;
                    int max_add_mission_queue = GameManager.Instance.unitSpecMaxInfo.max_add_mission_queue;
                    int max_add_storage_pop = GameManager.Instance.unitSpecMaxInfo.max_add_storage_pop;

                    // A real comparison is possible only when the unit already exists (level above
                    // 0) and is below the top level. Example: a stored level of 3 out of 5 reads
                    // the current values from index 2 and the next values from index 3.
                    if(showUpgrade && unitLevel > 0 && unitLevel < infoMaxUnitLevel)
                    {
                        now_hp = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].hp;
                        now_attack = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].attack;
                        now_attack_range = info.attack_range;
                        
                        now_add_satellite_pop = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_satellite_pop;
                        now_add_starport_pop = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_starport_pop;
                        now_add_starport_reserve = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_starport_reserve;
                        now_add_starport_queue = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_starport_queue;
                        now_add_attack_fleet_pop = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_attack_fleet_pop;
                        now_add_defense_fleet_pop = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_defense_fleet_pop;
                        now_add_defense_fleet_count = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_defense_fleet_count;
                        now_add_crystal_inc_hour = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_crystal_inc_hour;
                        now_add_gas_inc_hour = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_gas_inc_hour;
                        now_add_antimatter_inc_hour = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_antimatter_inc_hour;
                        now_add_301_count = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_301_count;
                        now_add_302_count = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_302_count;
                        now_add_303_count = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_303_count;

                        now_add_1002_count = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_1002_count;
                        now_add_1003_count = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_1003_count;
                        now_add_research_queue = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_research_queue;
                        now_add_robot_queue = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_robot_queue;
                        now_add_support_pop = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_support_pop;
                        now_add_mission_queue = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_mission_queue;
                        now_add_storage_pop = info.unitSpecializationInfos[0].unitLevelInfos[unitLevel - 1].add_storage_pop;


						// Next
						next_hp = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].hp;
						next_attack = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].attack;
						next_attack_range = info.attack_range;

						next_add_satellite_pop = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_satellite_pop;
						next_add_starport_pop = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_starport_pop;
						next_add_starport_reserve = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_starport_reserve;
						next_add_starport_queue = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_starport_queue;
						next_add_attack_fleet_pop = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_attack_fleet_pop;
						next_add_defense_fleet_pop = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_defense_fleet_pop;
						next_add_defense_fleet_count = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_defense_fleet_count;
						next_add_crystal_inc_hour = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_crystal_inc_hour;
						next_add_gas_inc_hour = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_gas_inc_hour;
						next_add_antimatter_inc_hour = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_antimatter_inc_hour;
						next_add_301_count = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_301_count;
						next_add_302_count = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_302_count;
						next_add_303_count = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_303_count;

						next_add_1002_count = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_1002_count;
						next_add_1003_count = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_1003_count;
						next_add_research_queue = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_research_queue;
						next_add_robot_queue = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_robot_queue;
						next_add_support_pop = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_support_pop;
						next_add_mission_queue = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_mission_queue;
						next_add_storage_pop = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1].add_storage_pop;
                    }
                    else
                    {
                        // Single-level case: view mode, a stored level of 0 in upgrade mode, or a
                        // unit at the top level. Examples: a stored level of 0 in upgrade mode
                        // gives level = 1 and shows the level-1 values; a unit at level 5 of 5 in
                        // upgrade mode shows the level-5 values, with no comparison.
                        now_hp = info.unitSpecializationInfos[0].unitLevelInfos[level-1].hp;
                        now_attack = info.unitSpecializationInfos[0].unitLevelInfos[level-1].attack;
                        now_attack_range = info.attack_range;

                        now_add_satellite_pop = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_satellite_pop;
                        now_add_starport_pop = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_starport_pop;
                        now_add_starport_reserve = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_starport_reserve;
                        now_add_starport_queue = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_starport_queue;
                        now_add_attack_fleet_pop = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_attack_fleet_pop;
                        now_add_defense_fleet_pop = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_defense_fleet_pop;
                        now_add_defense_fleet_count = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_defense_fleet_count;
                        now_add_crystal_inc_hour = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_crystal_inc_hour;
                        now_add_gas_inc_hour = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_gas_inc_hour;
                        now_add_antimatter_inc_hour = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_antimatter_inc_hour;
                        now_add_301_count = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_301_count;
                        now_add_302_count = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_302_count;
                        now_add_303_count = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_303_count;

                        now_add_1002_count = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_1002_count;
                        now_add_1003_count = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_1003_count;
                        now_add_research_queue = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_research_queue;
                        now_add_robot_queue = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_robot_queue;
                        now_add_support_pop = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_support_pop;
                        now_add_mission_queue = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_mission_queue;
                        now_add_storage_pop = info.unitSpecializationInfos[0].unitLevelInfos[level-1].add_storage_pop;
                    }

                    // The last entry of the level table gives each stat's maximum for this unit.
                    // Together with the global maximum, it makes up the two scales that
                    // SetSpecValue passes on.
                    UnitLevelInfo maxInfo = info.unitSpecializationInfos[0].unitLevelInfos[info.unitSpecializationInfos[0].unitLevelInfos.Count - 1];

                    // The unit id picks which stats go into the five rows. Rows a unit does not
                    // use are hidden with SetSpecOff, and the final else covers every other id
                    // with health, attack and range.
                    if (value.unitid == 1001){
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecValue(2, "위성 인구수", "pop2", now_add_satellite_pop, next_add_satellite_pop, maxInfo.add_satellite_pop, max_add_satellite_pop);

						SetSpecValue(3, "위성제어장치", "build", now_add_303_count, next_add_303_count, maxInfo.add_303_count, max_add_303_count);
						SetSpecValue(4, "수정 교역소", "build", now_add_1002_count, next_add_1002_count, maxInfo.add_1002_count, max_add_1002_count);
						SetSpecValue(5, "가스 교역소", "build", now_add_1003_count, next_add_1003_count, maxInfo.add_1003_count, max_add_1003_count);
					}

					else if (value.unitid == 1002){
						// Like 1003 and 1004, this id shows health and one stat of its own, and
						// hides rows 3 to 5.
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecValue(2, "시간당 수정 생산량", "production", now_add_crystal_inc_hour, next_add_crystal_inc_hour, maxInfo.add_crystal_inc_hour, max_add_crystal_inc_hour);
						SetSpecOff(3);
						SetSpecOff(4);
						SetSpecOff(5);
					}

					else if (value.unitid == 1003){
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecValue(2, "시간당 가스 생산량", "production", now_add_gas_inc_hour, next_add_gas_inc_hour, maxInfo.add_gas_inc_hour, max_add_gas_inc_hour);
						SetSpecOff(3);
						SetSpecOff(4);
						SetSpecOff(5);
					}

					else if (value.unitid == 1004){
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecValue(2, "지원 함대 인구수", "population", now_add_support_pop, next_add_support_pop, maxInfo.add_support_pop, max_add_support_pop);
						SetSpecOff(3);
						SetSpecOff(4);
						SetSpecOff(5);
					}

					else if (value.unitid == 1005){
						// This id uses four rows: health, the research queue, and two count stats.
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecValue(2, "연구 큐", "cube", now_add_research_queue, next_add_research_queue, maxInfo.add_research_queue, max_add_research_queue);
						SetSpecValue(3, "기뢰", "build", now_add_301_count, next_add_301_count, maxInfo.add_301_count, max_add_301_count);
						SetSpecValue(4, "역장", "build", now_add_302_count, next_add_302_count, maxInfo.add_302_count, max_add_302_count);
						SetSpecOff(5);
					}

					else if (value.unitid == 1006){
						// This id uses three rows: health, the robot queue and storage population.
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecValue(2, "건설 로봇", "build", now_add_robot_queue, next_add_robot_queue, maxInfo.add_robot_queue, max_add_robot_queue);
						SetSpecValue(3, "위성 격납고 인구수", "pop2", now_add_storage_pop, next_add_storage_pop, maxInfo.add_storage_pop, max_add_storage_pop);
						SetSpecOff(4);
						SetSpecOff(5);
					}

					else if (value.unitid == 1007){
						// This id uses four rows: health plus three stats.
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecValue(2, "조선소 큐", "cube", now_add_starport_queue, next_add_starport_queue, maxInfo.add_starport_queue, max_add_starport_queue);
						SetSpecValue(3, "조선소 예약 가능 함선수", "fleetpopulation", now_add_starport_reserve, next_add_starport_reserve, maxInfo.add_starport_reserve, max_add_starport_reserve);
						SetSpecValue(4, "함대 보유량", "population", now_add_starport_pop, next_add_starport_pop, maxInfo.add_starport_pop, max_add_starport_pop);
						SetSpecOff(5);
					}

					else if (value.unitid == 1008){
						// This id is the only one besides 1001 that fills all five rows.
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecValue(2, "공격 함대 인구수", "population", now_add_attack_fleet_pop, next_add_attack_fleet_pop, maxInfo.add_attack_fleet_pop, max_add_attack_fleet_pop);
						SetSpecValue(3, "방어 함대 인구수", "population", now_add_defense_fleet_pop, next_add_defense_fleet_pop, maxInfo.add_defense_fleet_pop, max_add_defense_fleet_pop);
						SetSpecValue(4, "방어 함대수", "fleetpopulation", now_add_defense_fleet_count, next_add_defense_fleet_count, maxInfo.add_defense_fleet_count, max_add_defense_fleet_count);
						SetSpecValue(5, "임무 수행", "fleetpopulation", now_add_mission_queue, next_add_mission_queue, maxInfo.add_mission_queue, max_add_mission_queue);
					}
					else if(value.unitid == 303){
						// This id shows health only.
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecOff(2);
						SetSpecOff(3);
						SetSpecOff(4);
						SetSpecOff(5);
					}
					else {
						SetSpecValue(1, "체력", "strength", now_hp, next_hp, maxInfo.hp, max_hp);
						SetSpecValue(2, "공격력", "attack", now_attack, next_attack, maxInfo.attack, max_attack);
						// Range comes from the UnitInfo and not from the level table, so the
						// current and next values are equal and no difference is shown. The global
						// range maximum is passed as both the per-unit maximum and the global
						// maximum.
						SetSpecValue(3, "사거리", "intersection", now_attack_range, next_attack_range, max_attack_range, max_attack_range);
						SetSpecOff(4);
						SetSpecOff(5);
					}
					                            
					// The text inside the [60e5f5]...[-] tags is drawn in that colour by the
					// label's colour markup. level here is the display level chosen above, not the
					// stored level.
					lbTitle.text = info.unitname + " [60e5f5]Lv." + level + "[-]";

					// The picture name is the unit id plus the level padded to two digits. For
					// example, id 1005 at level 3 gives "100503_poppic".
					spImage.spriteName = value.unitid + string.Format ("{0:00}", level) + "_poppic";

					// The sprite name has to be set before this call.
					ResourceManager.Instance.SetSpriteAtlas ("DefenseUnitItemAtlas", spImage, true);

					// The queue tab is shown only in upgrade mode; in view mode it is hidden.
					if(showUpgrade)
					{
                        spFolderTabBox.gameObject.SetActive(true);
						lbQueueTitle.text = "건설로봇";
						// These counts come from the player's UserInfo even in visit mode.
						lbQueue.text = (GenericSingleton<UserInfo>.Instance.building_queue_use + " / " + GenericSingleton<UserInfo>.Instance.building_queue_max);
                    }
					else
                        spFolderTabBox.gameObject.SetActive(false);

					// The description is wrapped in colour markup for a grey tint.
					lbTextDesc.text = "[bebebe]" + info.desc + "[-]";

                    if (showUpgrade)
                    {
                        // The costs, build time and research requirement all come from the next
                        // level's entry. At the top level, nextLevel is clamped, so this is the
                        // current level's entry.
                        UnitLevelInfo nextInfo = info.unitSpecializationInfos[0].unitLevelInfos[nextLevel-1];

                        lbText1.gameObject.SetActive(true);
                        lbText1.text = "소요자원 : ";

                        lbText2.gameObject.SetActive(false);

                        spLine2.gameObject.SetActive(true);

                        // All four cost labels are switched on here; the slot loop below switches
                        // off any that end up unused.
                        lbResource1.gameObject.SetActive(true);
                        lbResource2.gameObject.SetActive(true);
                        lbResource3.gameObject.SetActive(true);
                        lbResource4.gameObject.SetActive(true);

                        // Four parallel slot arrays, indexed by display slot. cost_available marks
                        // a filled slot, checkEnough records whether the player can afford it,
                        // cost_value holds the amount and cost_type holds the resource code (1
                        // energy, 2 crystal, 3 gas, 4 antimatter) that picks the icon.
                        bool[] cost_available = { false, false, false, false };
                        bool[] checkEnough = { false, false, false, false };
                        int[] cost_value = { 0, 0, 0, 0 };
                        int[] cost_type = { 0, 0, 0, 0 };

						// Each of the four resource loops puts its cost into the first free slot
						// and then breaks, so resources with a cost are packed from slot 0 in the
						// order energy, crystal, gas, antimatter. A resource with a cost of 0
						// takes no slot.
						for (int i = 0; i < 4; i++)
						{
							if (nextInfo.cost_energy > 0 && !cost_available[i])
							{
                                // A positive waiting time from the updater means the current
                                // amount is below the cost. That sets the energy flag and colours
                                // the label red. Energy cost has no reductions applied.
                                if ( GenericSingleton<UserInfo>.Instance.energy_updater.GetSatisfyTime(nextInfo.cost_energy) > 0)
                                {
                                    not_enough_energy = true;
                                    checkEnough[i] = false;
                                }
                                
                                else
                                    checkEnough[i] = true;

								// Marking the slot as taken is what makes the later resource loops
								// skip it.
								cost_available[i] = true;
                                cost_value[i] = nextInfo.cost_energy;
                                cost_type[i] = 1;
								break;
							}
						}
						
						for (int i = 0; i < 4; i++)
						{
                            // Crystal 소모 유닛 중 1~4번째 소모 Resource 란이 비어있는 유닛이라면 기입.
							if (nextInfo.cost_crystal > 0 && !cost_available[i])
							{
                                // Crystal cost minus three percentage reductions, rounded to the
                                // nearest integer. For example, a base cost of 1000 with
                                // reductions of 10, 5 and 0 gives 1000 * 85 * 0.01 = 850.
                                int cost = Mathf.RoundToInt(nextInfo.cost_crystal * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_defense_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_defense_cost - GenericSingleton<UserInfo>.Instance.reduce_crystal_cost) * 0.01f);

                                // Crystal, gas and antimatter shortfalls all set the shared
                                // not_enough_resource flag, unlike energy, which has its own flag.
                                if (GenericSingleton<UserInfo>.Instance.crystal_updater.GetSatisfyTime(cost) > 0)
                                {
                                    not_enough_resource = true;
                                    checkEnough[i] = false;
                                }
                                else
                                    checkEnough[i] = true;

								cost_available[i] = true;
                                cost_value[i] = cost;
                                cost_type[i] = 2;
								break;
							}
						}

						for (int i = 0; i < 4; i++)
						{
							if (nextInfo.cost_gas > 0 && !cost_available[i])
							{
                                // Same formula as for crystal, using the gas-specific reduction.
                                int cost = Mathf.RoundToInt(nextInfo.cost_gas * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_defense_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_defense_cost - GenericSingleton<UserInfo>.Instance.reduce_gas_cost) * 0.01f);

                                if (GenericSingleton<UserInfo>.Instance.gas_updater.GetSatisfyTime(cost) > 0)
                                {
                                    not_enough_resource = true;
                                    checkEnough[i] = false;
                                }
                                else
                                    checkEnough[i] = true;

								cost_available[i] = true;
                                cost_value[i] = cost;
                                cost_type[i] = 3;
								break;
							}
						}

						for (int i = 0; i < 4; i++)
						{
							if (nextInfo.cost_antimatter > 0 && !cost_available[i])
							{
                                // Same formula as for crystal, using the antimatter-specific
                                // reduction.
                                int cost = Mathf.RoundToInt(nextInfo.cost_antimatter * (100.0f - GenericSingleton<UserInfo>.Instance.reduce_defense_cost_by_research - GenericSingleton<UserInfo>.Instance.reduce_defense_cost - GenericSingleton<UserInfo>.Instance.reduce_antimatter_cost) * 0.01f);

                                if (GenericSingleton<UserInfo>.Instance.antimatter_updater.GetSatisfyTime(cost) > 0)
                                {
                                    not_enough_resource = true;
                                    checkEnough[i] = false;
                                }
                                else
                                    checkEnough[i] = true;

								cost_available[i] = true;
                                cost_value[i] = cost;
                                cost_type[i] = 4;
								break;
							}
						}

						UILabel[] resourceLabelList = new UILabel[4]{ lbResource1, lbResource2, lbResource3, lbResource4 };
						UISprite[] resourceIconList = new UISprite[4]{ spResource1Icon, spResource2Icon, spResource3Icon, spResource4Icon };
						// Copies the slot arrays into the widgets in slot order. For example, a
						// cost of energy and gas only fills slots 0 and 1 and hides labels 3 and
						// 4.
						for (int i = 0; i < 4; i++)
						{
                            if (cost_available[i])
							{
                                if (checkEnough[i])
                                {
                                    // Affordable costs are formatted with thousands separators,
                                    // for example 12500 becomes "12,500".
                                    resourceLabelList[i].text = string.Format("{0:#,##0}", cost_value[i]);
                                }
                                else
                                {
                                    // Costs the player cannot afford are shown in red with the
                                    // same number format.
                                    resourceLabelList[i].text = string.Format("[ff0000]{0:#,##0}[-]", cost_value[i]);
                                }

								// The icon name is the prefix plus the resource code, for example
								// "icon_resoure3" for gas.
								resourceIconList[i].spriteName = "icon_resoure" + cost_type[i];
								resourceLabelList[i].gameObject.SetActive(true);
							
							}
							else
							{
								// Only the label is hidden; its icon is not touched here.
								resourceLabelList[i].gameObject.SetActive(false);
							}
						}

                        // Stays 0 when the player has no entry for this unit in unitsData, so any
                        // research requirement above 0 then blocks the upgrade.
                        int	required_research_level = 0;
						
                        if(GenericSingleton<UserInfo>.Instance.unitsData.ContainsKey(value.unitid))
                        {
							// The specialization key is the unit id times 100, for example 1005
							// gives 100500. The dictionary indexer is used directly, so the key is
							// expected to exist whenever unitsData has the unit.
							int unitspec_no = value.unitid * 100;

                            UserUnitSpecializationData spec = GenericSingleton<UserInfo>.Instance.unitSpecializationsData [unitspec_no];

                            required_research_level = spec.specialization_unitlevel;
                        }

                        // Level of the first defense in the player's base whose id matches
                        // mother_unitid. It stays 0 when there is no such building, which blocks
                        // the upgrade under the check below.
                        int mother_base_level = 0;

						if (info.mother_unitid > 0) {
							foreach (KeyValuePair<int, UserDefenseData> data in GenericSingleton<UserInfo>.Instance.defensesData) {
                                if(data.Value.unitid == info.mother_unitid)
                                {
									mother_base_level = data.Value.unitlevel;
									break;
								}
							}
						}

                        // In upgrade mode only the upgrade button shows. Its label is set below
                        // according to the first blocking requirement found.
                        btnUpgrade.gameObject.SetActive(true);
                        btnUpgradeCancel.gameObject.SetActive(false);
						btnUpgradeNow.gameObject.SetActive(false);

						// The build time is reduced by a percentage and rounded. For example, 600
						// seconds with a 20 percent reduction gives 480 seconds, which is then
						// formatted for display.
						int calc_upgrade_time = Mathf.RoundToInt(nextInfo.build_time * (100f - GenericSingleton<UserInfo>.Instance.reduce_defense_time) * 0.01f);

                        lbUpgradeTime.text = GameUtils.SecondsToTimeString(calc_upgrade_time);

                        // The mother building check comes first. The mother building must be at
                        // least the next level, so upgrading to level 4 needs it at level 4. That
                        // order matches OnClickUpgrade, which also tests this flag first.
                        if (info.mother_unitid > 0 && mother_base_level < nextLevel)
                        {
                            lbUpgrade.text = string.Format("[ff0000]본부 {0}레벨 필요[-]", nextLevel);
                            level_limited_by_mother = true;
                        }
						else if (nextInfo.required_research > 0 && required_research_level < nextLevel)
						{
							// The research requirement is checked only when the mother building is
							// not blocking. The player's specialization level must reach the next
							// level.
							if (GameManager.Instance.researchInfos.ContainsKey (nextInfo.required_research)) {
								ResearchInfo researchInfo = GameManager.Instance.researchInfos [nextInfo.required_research];
                                // The level shown is the requirement id modulo 100, for example
                                // 1204 gives 4.
                                lbUpgrade.text = string.Format("[ff0000]{0}연구 {1}레벨 필요[-]", researchInfo.name, nextInfo.required_research % 100);
							} else {
                                // Fallback text for a requirement id that has no ResearchInfo; the
                                // upgrade is still marked as blocked.
                                lbUpgrade.text = "unknown error";
							}

                            required_research = nextInfo.required_research;
                            level_limited_by_research = true;
                        }
                        else
                        {
                            // No blocking requirement, so the label reads as a plain upgrade.
                            // Resource shortfalls are reported only when the button is clicked.
                            lbUpgrade.text = string.Format("업그레이드");
                        }
                    }
                    else
                    {
                        // View mode: costs, cost heading, divider and all buttons are hidden.
                        lbResource1.gameObject.SetActive(false);
                        lbResource2.gameObject.SetActive(false);
                        lbResource3.gameObject.SetActive(false);
                        lbResource4.gameObject.SetActive(false);
                        lbText1.gameObject.SetActive(false);

                        // The max-level notice appears only when the stored level has reached the
                        // top level.
                        if (unitLevel < infoMaxUnitLevel){
                            lbText2.gameObject.SetActive(false);
                        }
                        else {
							lbText2.gameObject.SetActive(true);
                            lbText2.text = "[a4d2d7]최고 레벨에 도달하였습니다.[-]";
							// The tween is disabled so it does not animate the notice.
							twText2Tween.enabled = false;
						}

                        spLine2.gameObject.SetActive(false);

                        btnUpgrade.gameObject.SetActive(false);
                        btnUpgradeCancel.gameObject.SetActive(false);
                        btnUpgradeNow.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Handles the upgrade button. The checks run in a fixed order, mother building, research,
	/// energy, resources, and only the first failing one is reported with a short message. The
	/// flags come from the most recent Refresh, so changes made since then are not seen until
	/// Refresh runs again.
	/// </summary>
	public void OnClickUpgrade()
	{
        if (level_limited_by_mother)
        {
            UIManager.Instance.ShowInstantMessage("본부를 먼저 업그레이드해야합니다.");
        }
		else if (level_limited_by_research)
		{
			UIManager.Instance.ShowInstantMessage("연구가 완료되지 않았습니다.");
		}
		else if (not_enough_energy)
		{
			UIManager.Instance.ShowInstantMessage("에너지가 부족합니다.");
		}
		else if (not_enough_resource)
        {
			UIManager.Instance.ShowInstantMessage("자원이 부족합니다.");
		}
		else if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(unitno))
		{
            // The request is built from the player's UserInfo, not from the visit data. If the
            // record for unitno is missing, the click does nothing.
            UserDefenseData value = GenericSingleton<UserInfo>.Instance.defensesData[unitno];
			
			// The form carries the unit number, its id and the target level, which is the stored
			// level plus one. For example, a unit at level 3 asks for level 4.
			WWWForm itemParam11 = new WWWForm();

			itemParam11.AddField("unitno", unitno);
            itemParam11.AddField("unitid", value.unitid);
            itemParam11.AddField("unitlevel", value.unitlevel + 1);
			
            // GameManager.Instance is passed as the first argument of the send call.
            NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "upgrade_defense_unit", itemParam11, true);
       		
            // The popup closes right after the request is sent, without waiting for the server's
            // answer.
            OnClose();	
        }
    }

    /// <summary>
    /// Fills one stat row. idx 1 to 4 choose that row, and any other value falls through to row 5.
    /// cur and next are the two values, levelmax is this unit's top-level value and allmax is the
    /// global maximum; both are passed to GetLogscaleSpecValue to size the bars.
    /// </summary>
    private void SetSpecValue(int idx, string name, string icon, int cur, int next, int levelmax, int allmax)
    {
        Transform objRow = null;
        UISprite spSubject = null;
        UILabel lbSubject = null;
        UILabel lbBracketPlusValue = null;
        UILabel lbBracketPlus = null;
        UILabel lbBracket = null;
        UISprite spBefore = null;
        UISprite spAfter = null;

        // Picks the matching set of row widgets, so one body below can fill any of the five rows.
        if (idx == 1)
        {
            objRow = trUpgradeBar1;
            spSubject = spUpgradeBar1Subject;
            lbSubject = lbUpgradeBar1Subject;
            lbBracketPlusValue = lbUpgradeBar1BracketPlusValue;
            lbBracketPlus = lbUpgradeBar1BracketPlus;
            lbBracket = lbUpgradeBar1Bracket;
            spBefore = spUpgradeBar1Before;
            spAfter = spUpgradeBar1After;
        }
        else if (idx == 2)
        {
			objRow = trUpgradeBar2;
			spSubject = spUpgradeBar2Subject;
            lbSubject = lbUpgradeBar2Subject;
            lbBracketPlusValue = lbUpgradeBar2BracketPlusValue;
            lbBracketPlus = lbUpgradeBar2BracketPlus;
            lbBracket = lbUpgradeBar2Bracket;
            spBefore = spUpgradeBar2Before;
            spAfter = spUpgradeBar2After;
        }
        else if (idx == 3)
        {
			objRow = trUpgradeBar3;
			spSubject = spUpgradeBar3Subject;
            lbSubject = lbUpgradeBar3Subject;
            lbBracketPlusValue = lbUpgradeBar3BracketPlusValue;
            lbBracketPlus = lbUpgradeBar3BracketPlus;
            lbBracket = lbUpgradeBar3Bracket;
            spBefore = spUpgradeBar3Before;
            spAfter = spUpgradeBar3After;
        }
        else if (idx == 4)
        {
			objRow = trUpgradeBar4;
			spSubject = spUpgradeBar4Subject;
            lbSubject = lbUpgradeBar4Subject;
            lbBracketPlusValue = lbUpgradeBar4BracketPlusValue;
            lbBracketPlus = lbUpgradeBar4BracketPlus;
            lbBracket = lbUpgradeBar4Bracket;
            spBefore = spUpgradeBar4Before;
            spAfter = spUpgradeBar4After;
        }
        else
        {
			objRow = trUpgradeBar5;
			spSubject = spUpgradeBar5Subject;
            lbSubject = lbUpgradeBar5Subject;
            lbBracketPlusValue = lbUpgradeBar5BracketPlusValue;
            lbBracketPlus = lbUpgradeBar5BracketPlus;
            lbBracket = lbUpgradeBar5Bracket;
            spBefore = spUpgradeBar5Before;
            spAfter = spUpgradeBar5After;
        }

        // Both values are converted with the same scales, so the two bars are directly comparable
        // within a row.
        float scaleCur = GameManager.Instance.GetLogscaleSpecValue(cur, levelmax, allmax);
        float scaleNext = GameManager.Instance.GetLogscaleSpecValue(next, levelmax, allmax);

        // The row is switched on in both branches; SetSpecOff is the only thing here that hides a
        // row.
        objRow.gameObject.SetActive(true);

        // A comparison is drawn only when the next value is strictly greater. An equal value, a
        // lower value, or a next value of 0 (single-level mode) takes the plain branch.
        if (cur < next)
        {
            lbSubject.text = name + ":";
            spSubject.spriteName = "popupicon_d_" + icon;
            // The three labels together read "current (+ difference )". For example, cur 1200 and
            // next 1500 show "1,200 (", "+" and "300 )".
            lbBracket.text = string.Format("{0:#,##0} )", next - cur);
            lbBracketPlus.text = "+";
            lbBracketPlusValue.text = string.Format("[7eebf8]{0:#,##0}[-] (", cur);

            // The before bar shows the current value and the after bar the next value, both scaled
            // only along x.
            spBefore.transform.localScale = new Vector3(scaleCur, 1.0f, 1.0f);
            spAfter.transform.localScale = new Vector3(scaleNext, 1.0f, 1.0f);
        }
        else
        {
            lbSubject.text = name + ":";
            spSubject.spriteName = "popupicon_d_" + icon;
            // In the plain branch the bracket labels are cleared and only the coloured current
            // value remains.
            lbBracket.text = string.Empty;
            lbBracketPlus.text = string.Empty;
            lbBracketPlusValue.text = string.Format("[7eebf8]{0:#,##0}[-]", cur);

            spBefore.transform.localScale = new Vector3(scaleCur, 1.0f, 1.0f);
            // A zero scale hides the next-value bar without deactivating its object.
            spAfter.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Hides one stat row. As in SetSpecValue, idx 1 to 4 choose that row and any other value hides
    /// row 5.
    /// </summary>
    private void SetSpecOff(int idx)
    {
        Transform objRow = null;

        if (idx == 1)
        {
            objRow = trUpgradeBar1;
        }
        else if (idx == 2)
        {
            objRow = trUpgradeBar2;
        }
        else if (idx == 3)
        {
            objRow = trUpgradeBar3;
        }
        else if (idx == 4)
        {
            objRow = trUpgradeBar4;
        }
        else
        {
            objRow = trUpgradeBar5;
        }

        // Only the row root is deactivated; its child widgets keep their last text and scale until
        // SetSpecValue fills the row again.
        objRow.gameObject.SetActive(false);
    }
}
