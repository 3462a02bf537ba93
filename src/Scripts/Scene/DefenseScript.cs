/*
 * Runs the defense base scene for the player's own base or a visited one. Refresh rebuilds the
 * space view from the defense data, reusing or creating one DefenseSpaceObject per entry and
 * marking units outside satellite-controller coverage. Placement helpers test random grid points
 * for overlap, coverage and map bounds before asking the game server to add or install a unit; the
 * reply arrives in ProcessNetworkMessage and triggers another Refresh. Update keeps one message
 * slot shared by tutorials, advice and queued popups, recomputes stealth twice a second and polls
 * empire status each minute, while UpdateTutorial and SetTutorialEvent move tutorial steps.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Scene controller for the defense view. tutorialPlayList, tutorialConditions,
/// currentTutorialPlay, currentTutorialObject and the advice fields are not declared here and come
/// from SceneBase, several of whose hooks are overridden below.
/// </summary>
public class DefenseScript : SceneBase
{
	/// <summary>
	/// Parent of every DefenseSpaceObject, plus the TrailPanel and the two floating drag
	/// controllers that Refresh and ReleaseFocus look up by name. All unit searches in this class
	/// scan its active children, so objects parented elsewhere or hidden are ignored.
	/// </summary>
	public GameObject space;
	/// <summary>
	/// Public flag set together with hiding each unit's trail while a popup is open (see
	/// ShowPopupCallback); this class only writes it.
	/// </summary>
	public bool hideTrail = false;
	
	private DefenseUI mUI;
	private GameObject objDefenseArea;
	private GameObject objOuterZone;
	/// <summary>
	/// Time.time when the size overlay was requested, 0 when no overlay is running; Update drives
	/// sizeShowAlpha from it.
	/// </summary>
	private float sizeShowTimer = 0f;
	private float sizeShowAlpha = 0f;
	/// <summary>
	/// Single slot naming what currently owns the screen: none, tutorial, advice, notice,
	/// dailyreward, levelup, leagueup or briefing. Update opens a new queued popup only from none,
	/// so queued messages appear one after another as the slot is released.
	/// </summary>
	private string popupMessageState = "none";
	/// <summary>
	/// Seconds the slot has said tutorial while no tutorial plays; after 2 seconds UpdateTutorial
	/// releases the slot.
	/// </summary>
	private float tutorial_none_timer = 0f;
	/// <summary>
	/// Each request flag keeps its server call to at most one per scene object; the matching show
	/// flag is set only by a successful reply and gates the tutorial steps that display that
	/// reward.
	/// </summary>
	private bool first_reward_request = false;
	private bool first_reward_show = false;
	private bool first_skillcard_request = false;
	private bool first_skillcard_show = false;
	private bool congratulation_player5_request = false;
	private bool congratulation_player5_show = false;
	private bool event_recommender_request = false;
	private bool event_recommender_show = false;
	/// <summary>
	/// Popups opened from Update, kept so NextPopupCallback can hide the one matching
	/// popupMessageState.
	/// </summary>
	private GameObject objDailyRewardPopup;
	private GameObject objLevelUpPopup;
	private GameObject objLeagueUpPopup;
	private GameObject objMainBriefingPopup;
	/// <summary>
	/// Set by Refresh when any shown entry is marked destroyed and consumed by Update, which
	/// repairs everything at once; repair_total_hp sums the hp of the destroyed units.
	/// </summary>
	private bool repair_required = false;
	private int repair_total_hp = 0;
	/// <summary>
	/// Time.time at which the repair message appears, 3.5 seconds after repair starts; 0 means no
	/// message is pending.
	/// </summary>
	private float repairdMessageTime = 0f;
	/// <summary>
	/// debrisExist is recomputed by every Refresh from entries with unitid 9997; showDebrisAdvice
	/// limits the debris advice to one showing per scene object.
	/// </summary>
	private bool debrisExist = false;
	private bool showDebrisAdvice = false;
	/// <summary>
	/// Time.time of the last stealth pass; passes run every 0.5 s and a value of 0 forces one on
	/// the next Update.
	/// </summary>
	private float last_update_stealth = 0f;
	/// <summary>
	/// Time.time of the last empire status poll; polls run every 60 s and a value of 0 forces one
	/// on the first Update.
	/// </summary>
	private float empireRefreshTimer = 0f;

	/// <summary>
	/// Point either at the player's own data or at the visited player's data, chosen by Refresh
	/// from isVisitMode. The dictionaries belong to those singletons, so Refresh writes each
	/// created DefenseSpaceObject back into the shared entries.
	/// </summary>
	private Dictionary<int, UserUnitData> unitsData;
	private Dictionary<int, UserDefenseData> defensesData;
	
	protected override void OnStart()
	{
		// Visit mode turns off every message and tutorial; otherwise the main tutorial set is
		// loaded before Refresh so that Refresh's call to RefreshTutorial has a list to work on.
		if (!GameManager.Instance.isVisitMode) {
			GameManager.Instance.showMessageMode = true;
			InitTutorial("main");
		}
		else {
			GameManager.Instance.showMessageMode = false;
		}

		// The first refresh also centres the view on the main core (unitid 1001).
		Refresh(true); 

		// A pending explore mission is consumed once and opens the explore popup at the stage
		// rounded down to its hundred: explorestageid 1234 gives 1234 / 100 * 100 = 1200 by
		// integer division. The shield refresh is sent only when no explore popup opens, so
		// otherwise shield_refresh_need stays set for a later start.
		if (GenericSingleton<PlayInfo>.Instance.explore_mission) {
			GenericSingleton<PlayInfo>.Instance.explore_mission = false;
			GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupExplore", true);
			popup.SetActive(true);
			popup.GetComponent<PopupExplore>().Init(GenericSingleton<PlayInfo>.Instance.explorestageid / 100 * 100);
		}
		else if (GenericSingleton<PlayInfo>.Instance.shield_refresh_need) {
			GenericSingleton<PlayInfo>.Instance.shield_refresh_need = false;
			// The reply arrives as get_shield_status in ProcessNetworkMessage, which stores the
			// shield time and refreshes again.
			NetworkManager.Instance.SendPacketToLoginServer(this, "get_shield_status", null, false);
		}
	}
	
	/// <summary>
	/// Rebuilds the view from the defense data. Every active DefenseSpaceObject is hidden first,
	/// then each data entry re-activates its own object, reusing or creating it, so units no longer
	/// in the data stay hidden. firstRefresh is passed to the UI and also decides whether the view
	/// jumps to the main core. OnStart, the placement and reward replies and AddNewExploreMapUnit
	/// call it.
	/// </summary>
	public override void Refresh(bool firstRefresh)
	{
	    // TrailPanel is moved to the Particle layer on every call; space must have a child named
	    // TrailPanel, because Find returns null otherwise and reading gameObject from it throws.
	    space.transform.Find("TrailPanel").gameObject.layer = LayerMask.NameToLayer("Particle");

		// Background and UI are created once and found again on later calls; naming the instance
		// SpaceBg is what lets this Find succeed next time.
		Transform t = transform.Find("SpaceBg");
		if (t == null) {
	        GameObject objBg = ResourceManager.Instance.CreateObject("Maps", "SpaceBg", gameObject, false);
	        if (objBg != null) {
	            objBg.name = "SpaceBg";
	            objBg.GetComponent<SpaceBg>().Init();
	        }
		}
		
        // The UI is created once per scene object with its bottom buttons hidden; Init runs on
        // every refresh with the firstRefresh flag.
        if (mUI == null) {
            GameObject objUI = ResourceManager.Instance.CreateObject("UI", "DefenseUI", gameObject, false);
            mUI = objUI.GetComponent<DefenseUI>();
            objUI.name = "UI";
			mUI.bottomButtons.Show(false);
		}
		mUI.Init(firstRefresh);

		// The defense area is built once and bound to the ScrollSpace panel so it scrolls with the
		// space view; objOuterZone is its OuterZone child, hidden at the end of every refresh and
		// shown by ShowDefenseArea.
		if (objDefenseArea == null){
			UIPanel panel = transform.Find("ScrollSpace").GetComponent<UIPanel>();	

            objDefenseArea = ResourceManager.Instance.CreateObject("UI", "DefenseArea", gameObject, false);
			objDefenseArea.GetComponent<ScrollRelative>().scrollViewPanel = panel;
            objDefenseArea.name = "DefenseArea";
			objOuterZone = objDefenseArea.transform.Find("OuterZone").gameObject;
        }

		// Hide every unit before walking the data; the entries found below re-activate their
		// objects, and the list taken here is also searched when an entry has lost its cached
		// object.
		DefenseSpaceObject[] DefenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
		for(int i=0; i<DefenseSpaceObjectList.Length; i++){
			DefenseSpaceObjectList[i].gameObject.SetActive(false);
		}
		
		// Per-refresh aggregates are reset here and rebuilt inside the loop.
		repair_required = false;
		repair_total_hp = 0;
		debrisExist = false;
		Vector3 mainCorePos = Vector3.zero;
		bool isMainCore = false;
        DefenseSpaceObject defenseSpaceObject = null;
		
		if (!GameManager.Instance.isVisitMode) {
			unitsData = GenericSingleton<UserInfo>.Instance.unitsData;
			defensesData = GenericSingleton<UserInfo>.Instance.defensesData;
		}
		else {
			unitsData = GenericSingleton<VisitInfo>.Instance.unitsData;
			defensesData = GenericSingleton<VisitInfo>.Instance.defensesData;
		}

		// One pass per defense entry: derive specialization, placement size and whether a builder
		// is working, find or create the scene object, initialise it, then add, re-initialise or
		// remove its builder child.
		foreach(KeyValuePair<int, UserDefenseData> row in defensesData){
			int specializationid = 0;
			int placementSize = 0;
			
			if (GameManager.Instance.isVisitMode && (row.Value.unitid == 301 || row.Value.unitid == 205 || row.Value.unitcount == 0)) {
				// 자원 스팟과 고정 유닛(방해전파발신기,방어위성 격납고)은 가드로봇에 개방하지 않는다.
				continue;
			}
		
			// Ship ids are 101..199; their specialization comes from unitsData, which must hold an
			// entry for that id because the dictionary indexer throws on a missing key.
			if (row.Value.unitid > 100 && row.Value.unitid < 200) {
				specializationid = unitsData[row.Value.unitid].free_unit_specialization_id;
			}

			// placementSize stays 0 when no item matches, since GetDefenseItemIdByUnitId then
			// returns 0 and 0 is looked up as an item key.
			int itemid = GetDefenseItemIdByUnitId(row.Value.unitid);
			if (GameManager.Instance.defenseItemInfos.ContainsKey(itemid)) {
            	placementSize = GameManager.Instance.defenseItemInfos[itemid].placement_size;
			}

            // A builder is shown while an upgrade finish time is set, except on debris (9997),
            // which never gets one.
            bool builderRequired = false;
			if (row.Value.upgrade_complete_time > 0 && row.Value.unitid != 9997) {
				builderRequired = true;
			}
			else {
				builderRequired = false;
			}

			if (row.Value.unitid == 9997) {
				debrisExist = true;
			}

			// The created object is cached on the data entry. When the entry has none, for example
			// after its data was replaced from a server reply, the scene is searched for an object
			// with the same unitno before anything new is created, which keeps one object per unit
			// across refreshes.
			if (row.Value.defenseSpaceObject == null) {
				for(int j=0; j<DefenseSpaceObjectList.Length; j++){
					if (DefenseSpaceObjectList[j].GetUnitNo() == row.Value.unitno){
						row.Value.defenseSpaceObject = DefenseSpaceObjectList[j];
						break;
					}
				}
			}
			
			// Prefab by unitid: 0 and 101..199 use the ships prefab, 201..299 the satellite one,
			// 301, 302 and 303 each their own, 1001 the core, 1002..1003 the trade centre, 1004
			// the warp gate, 1005..1008 the core building and 9997 the debris. Any other id, such
			// as 200, 300 or 304, gets no object and the rest of the pass is skipped for it.
			if (row.Value.defenseSpaceObject == null) {
                GameObject obj = null;

				if (row.Value.unitid == 0 || (row.Value.unitid > 100 && row.Value.unitid < 200)) {
                	obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectShips", space, false);
				}
				else if (row.Value.unitid > 200 && row.Value.unitid < 300) {
					obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectSatellite", space, false);
				}
				else if (row.Value.unitid == 301) {
					obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectEtcMine", space, false);
				}
				else if (row.Value.unitid == 302) {
					obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectEtcForceField", space, false);
				}
				else if (row.Value.unitid == 303) {
					obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectController", space, false);
				}
				else if (row.Value.unitid == 1001) {
					obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectCore", space, false);
				}
				else if (row.Value.unitid >= 1002 && row.Value.unitid <= 1003) {
					obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectEtcTradeCenter", space, false);
				}
				else if (row.Value.unitid == 1004) {
					obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectWarpGate", space, false);
				}
				else if (row.Value.unitid >= 1005 && row.Value.unitid <= 1008) {
					obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectCoreBuilding", space, false);
				}
				else if (row.Value.unitid == 9997) {
					obj = ResourceManager.Instance.CreateObject("Units", "DefenseSpaceObjectDebris", space, false);
				}
                
                if (obj != null) {
                    row.Value.defenseSpaceObject = obj.GetComponent<DefenseSpaceObject>();
                }
			}

            defenseSpaceObject = row.Value.defenseSpaceObject;
			if (defenseSpaceObject != null) {
                // forceDestroyDefense marks every shown entry destroyed; it stays set until
                // buildcore tutorial step 4 clears it, and while it is set Update does not start
                // repairs.
                if (GameManager.Instance.forceDestroyDefense) {
                    row.Value.destroyed = true;
                }
                defenseSpaceObject.gameObject.SetActive(true);
                // Init receives position, patrol point, placement size, resources and the
                // destroyed and builder flags; unit_hp and unitid are read back from the object
                // after this call.
                defenseSpaceObject.Init(row.Value.unitno,
						                row.Value.unitid,
						                row.Value.unitcount,
						                row.Value.unitlevel,
						                specializationid,
						                row.Value.x,
						                row.Value.y,
						                row.Value.patrol_x,
						                row.Value.patrol_y,
						                placementSize,						                
						                row.Value.crystal,
						                row.Value.gas,
						                row.Value.antimatter,
						                row.Value.destroyed,
                                        builderRequired);														

				// Destroyed entries add their hp to repair_total_hp and raise repair_required;
				// Update later repairs them together.
				if (row.Value.destroyed == true) {
					repair_total_hp = repair_total_hp + defenseSpaceObject.unit_hp;
					repair_required = true;
				}

				// Only the first refresh records the core position, so later refreshes leave the
				// view where the player scrolled it.
				if (firstRefresh && defenseSpaceObject.unitid == 1001) {
					mainCorePos = defenseSpaceObject.transform.localPosition;
					isMainCore = true;
				}

				// The builder child is always renamed DefenseBuilderUnit whatever prefab is used,
				// so one Find serves reuse and removal. Prefab: the core 1001 has its own,
				// 1005..1008 append the unitid to the name (1006 loads
				// DefenseBuilderUnitCoreBuilding1006), 1002..1004 use the big one and everything
				// else the default.
				if (builderRequired) {
					DefenseBuilderUnit buller = null;

					if (defenseSpaceObject.transform.Find("DefenseBuilderUnit") == null) {
						GameObject obj = null;
						if (row.Value.unitid == 1001) {
							obj = ResourceManager.Instance.CreateObject("Units", "DefenseBuilderUnitCore", defenseSpaceObject.gameObject, false);
						}
                        else if (row.Value.unitid == 1005 || row.Value.unitid == 1006 || row.Value.unitid == 1007 || row.Value.unitid == 1008) {
							obj = ResourceManager.Instance.CreateObject("Units", "DefenseBuilderUnitCoreBuilding" + row.Value.unitid, defenseSpaceObject.gameObject, false);
						}
						else if (row.Value.unitid == 1002 || row.Value.unitid == 1003 || row.Value.unitid == 1004) {
							obj = ResourceManager.Instance.CreateObject("Units", "DefenseBuilderUnitBig", defenseSpaceObject.gameObject, false);
						}
						else {
							obj = ResourceManager.Instance.CreateObject("Units", "DefenseBuilderUnit", defenseSpaceObject.gameObject, false);
						}
						
						obj.name = "DefenseBuilderUnit";	
						buller = obj.GetComponent<DefenseBuilderUnit>();
						buller.Init(row.Value.unitid, row.Value.unitlevel, row.Value.upgrade_complete_time);
					}
					else {
						// An existing builder is re-initialised so a changed level or finish time
						// reaches it.
						buller = defenseSpaceObject.transform.Find("DefenseBuilderUnit").GetComponent<DefenseBuilderUnit>();
						buller.Init(row.Value.unitid, row.Value.unitlevel, row.Value.upgrade_complete_time);
					}
				}
				else {
					// With no upgrade in progress, any builder left from an earlier refresh is
					// destroyed.
					if (defenseSpaceObject.transform.Find("DefenseBuilderUnit") != null) {
						Destroy(defenseSpaceObject.transform.Find("DefenseBuilderUnit").gameObject);
					}
				}
			}

		}

		// Coverage pass over the active units after placement: a unit that needs a satellite
		// controller is covered when any controller (303) lies inside an ellipse of radius 10 ×
		// attack range, with the y distance stretched by 1.751313. Example: range 30 gives maxr2 =
		// 90000; a unit 200 to the side and 100 above gives 40000 + 10000 × 3.067 ≈ 70670, so it
		// is covered.
		DefenseSpaceObject[] cList = space.GetComponentsInChildren<DefenseSpaceObject>();
		for(int j=0; j<cList.Length; j++){
			if (cList[j].requireSatelliteController == true) {
				Vector3 a = cList[j].transform.localPosition;
				bool underControlled = false;
				
				for(int k=0; k<cList.Length; k++){
					if (cList[k].unitid == 303) {
						Vector3 b = cList[k].transform.localPosition;
						int r = cList[k].unit_attack_range;

						float dist2 = (a.x-b.x)*(a.x-b.x) + (a.y-b.y)*(a.y-b.y) * 1.751313f * 1.751313f;
						float maxr2 = r * r * 100;
						
						if (dist2 < maxr2) {
							underControlled = true;
							break;
						}
					}
				}

				cList[j].SetUnderControlled(underControlled);
			}
			else {
				// Units that need no controller get their ordinary status instead.
				cList[j].SetNotifyingStatus();
			}
		}

		// Scroll to the core recorded on the first refresh.
		if (isMainCore == true) {
			MoveFocus(mainCorePos);
		}

		if (objOuterZone != null) {
			objOuterZone.SetActive(false);
		}
		
        // Both drag controllers must exist under space; they and the outer zone are hidden so a
        // refresh leaves no unit in edit mode, the same state ReleaseFocus produces.
        Transform floatingController = space.transform.Find("FloatingDragController");
		Transform floatingControllerPP = space.transform.Find("FloatingDragControllerForPatrolPoint");
		floatingController.gameObject.SetActive(false);
		floatingControllerPP.gameObject.SetActive(false);
		
		// An OK/Cancel popup left from before is hidden if one exists.
		GameObject p = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", false);
		if (p != null) {
			p.SetActive(false);
		}
		
		// New counts and tutorial conditions apply only to the player's own base.
		if (GameManager.Instance.isVisitMode == false) {
			RefreshNewCount();
			RefreshTutorial();
		}
		
		SoundManager.Instance.SetBgmMode("main");
		// Update runs once at once so popups, repair and stealth reflect the new data without
		// waiting a frame.
		Update();
	}
	
	/// <summary>
	/// Passes straight through to the UI; called after notices are shown and after empire status
	/// arrives.
	/// </summary>
	public void RefreshNewCount()
	{
		mUI.RefreshNewCount();
	}
	
	/// <summary>
	/// Maps a unit id to its shop item id by scanning every item; ships (101..199) all share the
	/// item whose unitid is 0. Returns the first match in dictionary order, or 0 when nothing
	/// matches. Example: 105 becomes 0 and returns the item id of the item with unitid 0.
	/// </summary>
	public int GetDefenseItemIdByUnitId(int unitid)
	{
		if (unitid > 100 && unitid < 200) {
			unitid = 0;
		}
		
		foreach(KeyValuePair<int, DefenseItemInfo> uRow in GameManager.Instance.defenseItemInfos){
			if (uRow.Value.unitid == unitid) {
				return uRow.Value.item_id;
			}
		}
		return 0;
	}
	
    /// <summary>
    /// A focused unit has its position validated with -1 before the scene ends, the same step
    /// ReleaseFocus takes.
    /// </summary>
    public override void OnEndScene(string nextSceneName)
    {
        DefenseSpaceObject[] cList = space.GetComponentsInChildren<DefenseSpaceObject>();
        for (int j = 0; j < cList.Length; j++)
        {
            if (cList[j].isFocused())
            {
                cList[j].ValidatePos(-1);
            }
        }
        base.OnEndScene(nextSceneName);
    }

	/// <summary>
	/// Focuses the first active unit with the given unitno, and with bScroll also springs the view
	/// to it; when no active unit matches, nothing happens.
	/// </summary>
	public void FocusDefenseUnit(int focus_unitno, bool bScroll = true)
	{
		DefenseSpaceObject[] cList = space.GetComponentsInChildren<DefenseSpaceObject>();
		for (int j = 0; j < cList.Length; j++){
			if (cList[j].GetUnitNo() == focus_unitno) {
				cList[j].Focus();

				if (bScroll) {
					MoveFocus(cList[j].transform.localPosition);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Springs the ScrollSpace panel so the given space position comes to the panel origin, clamped
	/// to the scroll bounds. _spring_strength sets the animation speed: 6 by default, 2 for advice
	/// and 1 for the slow tutorial pan.
	/// </summary>
	public void MoveFocus(Vector3 _focusSpacePos, float _spring_strength = 6f)
	{
		UIPanel panel = transform.Find("ScrollSpace").GetComponent<UIPanel>();
		if (panel != null) {
			// Transforms from spacePos to uiPos
			Vector3 p = panel.transform.localToWorldMatrix.MultiplyPoint3x4(_focusSpacePos);
			
			UIScrollView scrollView = panel.GetComponent<UIScrollView>();
			// The target panel position is the negative of the point's local position, which moves
			// that point onto the panel origin.
			Vector3 fp = -panel.cachedTransform.InverseTransformPoint(p);
	
	        Bounds b = scrollView.bounds;
	        // CalculateConstrainOffset gives the correction that keeps the content bounds, shifted
	        // to the target position, inside the clip area; adding it stops the spring from
	        // scrolling past the edges.
	        Vector3 co = panel.CalculateConstrainOffset(b.min + fp - panel.cachedTransform.localPosition, b.max + fp - panel.cachedTransform.localPosition);
	
	        fp += co;
	
	        // An axis the scroll view cannot move keeps its current panel position.
	        if (!scrollView.canMoveHorizontally) {
	            fp.x = panel.cachedTransform.localPosition.x;
	        }
	
	        if (!scrollView.canMoveVertically) {
	            fp.y = panel.cachedTransform.localPosition.y;
	        }
			
			SpringPanel.Begin(panel.cachedGameObject, fp, _spring_strength);
		}		
	}
	
	/// <summary>
	/// Map editor path: adds the unit to the local explore map data without contacting the server,
	/// then refreshes and focuses it. Ships match the shared item whose unitid is 0. When no item
	/// matches or no free spot is found, nothing is added and the caller gets no signal.
	/// </summary>
	public void AddNewExploreMapUnit(int unitid, int specializationid, int unitlevel, int unitcount)
	{
		bool isValidPos = false;
		int x = 0, y = 0;
		
		foreach(KeyValuePair<int, DefenseItemInfo> uRow in GameManager.Instance.defenseItemInfos){
			DefenseItemInfo uInfo = uRow.Value;
			if (uInfo.unitid == unitid || (uInfo.unitid == 0 && (unitid > 100 && unitid < 200))) {
				isValidPos = FindNewDefenseUnitPos(uInfo.placement_size, out x, out y, false);
				break;
			}
		}

		if (isValidPos) {
			// The editor counter is bumped before use so each new unit gets the next number;
			// owner_type 2 units are keyed as owner_type × 1000 + unitno, so unitno 15 becomes
			// 2015, and Dictionary.Add throws if that key already exists.
			GameManager.Instance.mapEditorLastUnitNo = GameManager.Instance.mapEditorLastUnitNo + 1;
			ExploreMapUnitData unitData = new ExploreMapUnitData();
			unitData.owner_type = 2;
			unitData.unitno = GameManager.Instance.mapEditorLastUnitNo;
			unitData.unitid = unitid;
			unitData.unitlevel = unitlevel;
			unitData.unitcount = unitcount;
			unitData.specialization_id = specializationid;
			unitData.posx = x;
			unitData.posy = y;
			// The patrol point starts at the unit's own position.
			unitData.patrol_posx = x;
			unitData.patrol_posy = y;
			unitData.crystal = 0;
			unitData.gas = 0;
			unitData.antimatter = 0;
			
			GameManager.Instance.exploreMapUnitsData.Add(unitData.owner_type * 1000 + unitData.unitno, unitData);
			
			Refresh(false);
			FocusDefenseUnit(unitData.unitno, true);
		}
	}
	
	/// <summary>
	/// Asks the game server to place a newly bought unit on a free spot. Satellites (201..299) and
	/// 1004 must also fall inside controller coverage unless forceAdd is set. Returns true once the
	/// request is sent, with the result arriving as add_new_defense_unit; returns false with a
	/// two-second message when no item matches or no spot is found.
	/// </summary>
	public bool AddNewDefenseUnit(int unitid, bool forceAdd)
	{
		bool isValidPos = false;
		int x = 0, y = 0;
		
		foreach(KeyValuePair<int, DefenseItemInfo> uRow in GameManager.Instance.defenseItemInfos){
			DefenseItemInfo uInfo = uRow.Value;
			if (uInfo.unitid == unitid) {
				if (forceAdd == false && ((unitid > 200 && unitid < 300) || unitid == 1004)) {
					isValidPos = FindNewDefenseUnitPos(uInfo.placement_size, out x, out y, true);
				}
				else {
					isValidPos = FindNewDefenseUnitPos(uInfo.placement_size, out x, out y, false);
				}
			
				break;
			}
		}

		
		if (isValidPos) {
			WWWForm form = new WWWForm();
			form.AddField("unitid", unitid);
			form.AddField("x", x);
			form.AddField("y", y);
			NetworkManager.Instance.SendPacketToGameServer(this, "add_new_defense_unit", form, true);
			return true;
		}
		else {
			UIManager.Instance.ShowInstantMessage("방어유닛을 설치할 공간이 부족합니다.", 2);
			return false;
		}
	}
	
	/// <summary>
	/// Works like AddNewDefenseUnit for a unit taken out of storage, except that coverage is always
	/// required and the stored unit level is sent too; the reply arrives as install_storage_item.
	/// </summary>
	public bool InstallStoragedUnit(int unitid, int unitlevel)
	{
		bool isValidPos = false;
		int x = 0, y = 0;
		
		foreach(KeyValuePair<int, DefenseItemInfo> uRow in GameManager.Instance.defenseItemInfos){
			DefenseItemInfo uInfo = uRow.Value;
			if (uInfo.unitid == unitid) {
				isValidPos = FindNewDefenseUnitPos(uInfo.placement_size, out x, out y, true);
				break;
			}
		}

		
		if (isValidPos) {
			WWWForm form = new WWWForm();
			form.AddField("unitid", unitid);
			form.AddField("unitlevel", unitlevel);
			form.AddField("x", x);
			form.AddField("y", y);
			NetworkManager.Instance.SendPacketToGameServer(this, "install_storage_item", form, true);
			return true;
		}
		else {
			UIManager.Instance.ShowInstantMessage("방어유닛을 설치할 공간이 부족합니다.", 2);
			return false;
		}
	}
	
	/// <summary>
	/// Picks a random free spot in three growing rectangles around the centre of map 1's defender
	/// area, trying 100 points in each (300 at most) on a 10-unit grid. x and y hold the centre
	/// when nothing is found, so callers must check the return value. Example: minx 0, maxx 1000,
	/// miny 0, defender_maxy 600 give centre (500, 300) and steps 166 and 100; ring 1 spans x
	/// 330..660 and y 200..400.
	/// </summary>
	public bool FindNewDefenseUnitPos(int placement_size, out int x, out int y, bool require_satellite_controller)
	{
		bool valid = false;
		bool isValidPos = false;
		bool isUnderControl = false;
		
		// Only map 1's bounds are used, and the vertical centre and step use defender_maxy instead
		// of maxy, which keeps the search in the defender part of the map.
		MapInfo mapInfo = GameManager.Instance.mapInfos[1];
		int centerx = (mapInfo.minx + mapInfo.maxx) / 2;
		int centery = (mapInfo.miny + mapInfo.defender_maxy) / 2;
		x = centerx;
		y = centery;
		
		int check_range_count = 3;
		int range_x_step = (mapInfo.maxx - centerx) / check_range_count;
		int range_y_step = (mapInfo.defender_maxy - centery) / check_range_count;
		int try_count = 0;

		int checkx = 0;
		int checky = 0;
		int zranLeft = 0;
		int zranTop = 0;
		int zranRight = 0;
		int zranBottom = 0;

		for(int c = 1; c <= check_range_count; c++)
		{
			try_count = 0;

			// Bounds are divided by 10 with integer division and the random result multiplied
			// back, so every candidate lies on a multiple of 10; the +1 makes the upper bound
			// reachable because the integer Random.Range excludes its max.
			zranLeft = (-range_x_step * c + centerx) / 10;
			zranTop = (-range_y_step * c + centery) / 10;
			zranRight = (range_x_step * c + centerx) / 10;
			zranBottom = (range_y_step * c + centery) / 10;
			while(try_count < 100)
			{
				try_count++;

				checkx = Random.Range(zranLeft, zranRight+1) * 10;
				checky = Random.Range(zranTop, zranBottom+1) * 10;
				// Each try also rewrites the collision highlight of every active unit, so after
				// the search the highlights reflect the last point tried.
				IsAvailableDefenseUnitPos(out isValidPos, out isUnderControl, placement_size, checkx, checky, -1, true, require_satellite_controller);
				if (isValidPos) {
					// With coverage required, a spot counts only when it is both free and inside a
					// controller's range.
					if (require_satellite_controller == true) {
						if (isUnderControl == true) {
							valid = true;
						}
					}
					else {
						valid = true;
					}
				}
				
				if (valid) {
					x = checkx;
					y = checky;
					break;
				}
			}
			
			if (valid) {
				break;
			}
		}
	
		return valid;
	}
	
	/// <summary>
	/// Tests a point for a unit of the given placement_size. isValidPos fails on overlap with
	/// another unit (unitno excludes the unit being moved), outside the map rectangle, or when the
	/// footprint crosses defender_maxy; isUnderControl fails only when coverage is requested and no
	/// controller reaches the point. Both start true, so an overlap returns early with
	/// isUnderControl still true and without the bounds check.
	/// </summary>
	public void IsAvailableDefenseUnitPos(out bool isValidPos, out bool isUnderControl, int placement_size, int x, int y, int unitno = -1, bool intersection_check = true, bool require_satellite_controller = false)
	{
		isValidPos = true;
		isUnderControl = true;
		
		if (intersection_check) {
			// 유닛 간의 거리(배치 공간)체크
			int intersection_count = 0;
			float dist2, r2;
			
			DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
			bool wasCollided = false;
			Vector3 a;
			
			for(int j = 0, jmax = defenseSpaceObjectList.Length; j < jmax; j++){
				// Every unit's isCollided flag is cleared and recomputed for this point, and
				// RefreshState runs only on units whose flag changed, which is how overlapping
				// units are highlighted.
				wasCollided = defenseSpaceObjectList[j].isCollided;				
				defenseSpaceObjectList[j].isCollided = false;
				if (defenseSpaceObjectList[j].GetUnitNo() != unitno) {
					a = defenseSpaceObjectList[j].transform.localPosition;
					dist2 = (a.x-x)*(a.x-x) + (a.y-y)*(a.y-y) * 1.751313f * 1.751313f;
					// Two units overlap when closer than 5 × the sum of their sizes, with y
					// stretched by 1.751313. Example: sizes 2 and 3 give r2 = 625, radius 25;
					// being 20 apart horizontally gives 400 < 625, an overlap, while 15 apart
					// vertically gives 225 × 3.067 ≈ 690, no overlap.
					r2 = (defenseSpaceObjectList[j].placement_size + placement_size)*(defenseSpaceObjectList[j].placement_size + placement_size)* 25;
					if (dist2 < r2) {
						defenseSpaceObjectList[j].isCollided = true;
						intersection_count++;
					}
				}				
				if (wasCollided != defenseSpaceObjectList[j].isCollided) {
					defenseSpaceObjectList[j].RefreshState();
				}
			}
			
			if (intersection_count > 0) {
				isValidPos = false;
				return;
			}
		}
		
		if (require_satellite_controller) {
			// 유닛 관리 시스템 커버리지 체크
			bool isSleepArea = true;
			// Coverage uses the same ellipse as Refresh: radius 10 × the controller's attack
			// range.
			DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
			Vector3 a;
			float dist2, r2;

			for(int j = 0, jmax = defenseSpaceObjectList.Length; j < jmax; j++){
				if (defenseSpaceObjectList[j].unitid == 303) {
					a = defenseSpaceObjectList[j].transform.localPosition;
					dist2 = (a.x-x)*(a.x-x) + (a.y-y)*(a.y-y) * 1.751313f * 1.751313f;
					r2 = defenseSpaceObjectList[j].unit_attack_range * defenseSpaceObjectList[j].unit_attack_range * 100;
					if (dist2 < r2) {
						isSleepArea = false;
						break;
					}
				}				
			}
			
			if (isSleepArea) {
				isUnderControl = false;
			}
		}
				    	          
        // 설치 가능 범위 체크
	    MapInfo mapInfo = GameManager.Instance.mapInfos[1];

	    // The bounds check runs even when intersection_check is false. Outside the map rectangle
	    // the point is invalid; inside it, y + size × 2.855 must stay at or below defender_maxy.
	    // Example: size 4 adds 11.42, so with defender_maxy 600 the highest allowed y is 588.58.
	    if (x < mapInfo.minx || x > mapInfo.maxx || y < mapInfo.miny || y > mapInfo.maxy) {
			isValidPos = false;
	    }
		else if (y + (placement_size * 5 * 0.571f) > mapInfo.defender_maxy) {
			isValidPos = false;
		}
	}
	
	/// <summary>
	/// Same ellipse as the coverage checks: true when the y-stretched squared distance is below (10
	/// × range)². Example: range 5 gives 2500; dx 40 and dy 10 give 1600 + 100 × 3.067 ≈ 1907, so
	/// the target is in range.
	/// </summary>
	public bool IsDefenseUnitInRange(int cx, int cy, int tx, int ty, int range)
	{
		float dist2 = (cx - tx) * (cx - tx) + (cy - ty) * (cy - ty) * 1.751313f * 1.751313f;
		if (dist2 < range * range * 100) {
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Starts or cancels the placement-size overlay. Starting only records the time and Update does
	/// the fading; cancelling clears timer and alpha at once and brings back the bottom buttons if
	/// they are hidden.
	/// </summary>
	public void SizeShow(bool show = true)
	{
		if (show) {
			sizeShowTimer = Time.time;
		}
		else {
			if (mUI.bottomButtons.IsShow() == false) {
				mUI.bottomButtons.Refresh();
			}
			sizeShowTimer = 0f;
			sizeShowAlpha = 0f;
		}
	}
	
	/// <summary>
	/// Opacity of the size overlay, kept between 0 and 1 by Update.
	/// </summary>
	public float GetSizeShowAlpha()
	{
		return sizeShowAlpha;
	}
	
	/// <summary>
	/// Called with true when a popup opens and false when it closes: pinch zoom on the UI root is
	/// switched off and every active unit's trail is hidden while a popup is up.
	/// </summary>
	public override void ShowPopupCallback(bool _show)
	{
		if (_show) {
			UIManager.Instance.uiRoot.GetComponent<TouchZoom>().SetEnable(false);
			hideTrail = true;
			DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
			for (int j = 0, jmax = defenseSpaceObjectList.Length; j < jmax; j++){
				defenseSpaceObjectList[j].HideTrail(true);
			}	
		}
		else {
			UIManager.Instance.uiRoot.GetComponent<TouchZoom>().SetEnable(true);
			hideTrail = false;
			DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
			for (int j = 0, jmax = defenseSpaceObjectList.Length; j < jmax; j++){
				defenseSpaceObjectList[j].HideTrail(false);
			}	
		}		
	}
	
	/// <summary>
	/// Callback handed by name to the notice popup in Update; it frees the message slot.
	/// </summary>
	public void CloseNotice()
	{
		popupMessageState = "none";
	}
	
	/// <summary>
	/// Callback handed to the daily reward, level up, league up and briefing popups: hides the
	/// popup matching the current state, frees the slot and runs Update at once so the next queued
	/// message can open without waiting a frame. Any other state is left as it is.
	/// </summary>
	public void NextPopupCallback()
	{
		if (popupMessageState == "dailyreward") {
			popupMessageState = "none";
			if (objDailyRewardPopup != null) {
				objDailyRewardPopup.SetActive(false);
			}
		}
		else if (popupMessageState == "levelup") {
			popupMessageState = "none";
			if (objLevelUpPopup != null) {
				objLevelUpPopup.SetActive(false);
			}
		}
		else if (popupMessageState == "leagueup") {
			popupMessageState = "none";
			if (objLeagueUpPopup != null) {
				objLeagueUpPopup.SetActive(false);
			}
		}
		else if (popupMessageState == "briefing") {
			popupMessageState = "none";
			if (objMainBriefingPopup != null) {
				objMainBriefingPopup.SetActive(false);
			}
		}
		
		Update();
	}
	
	/// <summary>
	/// Keeps the base class refresh and also updates the credit display of this scene's UI.
	/// </summary>
	public override void RefreshStarCredit()
	{
		base.RefreshStarCredit();
		mUI.RefreshStarCredit();
	}
	
	/// <summary>
	/// Shows or hides the OuterZone outline created with the defense area.
	/// </summary>
	public void ShowDefenseArea(bool show)
	{
		if (objOuterZone != null) {
			objOuterZone.SetActive(show);
		}
	}
	
	/// <summary>
	/// Drops any selection: hides the drag controllers and outer zone, validates the focused unit's
	/// position, resets every active unit's state, clears the bottom bar's selected unit and
	/// cancels the size overlay.
	/// </summary>
	public void ReleaseFocus()
	{
        Transform floatingController = space.transform.Find("FloatingDragController");
		Transform floatingControllerPP = space.transform.Find("FloatingDragControllerForPatrolPoint");
		floatingController.gameObject.SetActive(false);
		floatingControllerPP.gameObject.SetActive(false);

		if (objOuterZone != null) {
			objOuterZone.SetActive(false);
		}
		
		DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
		for (int j = 0, jmax = defenseSpaceObjectList.Length; j < jmax; ++j){
			if (defenseSpaceObjectList[j].isFocused()) {
				defenseSpaceObjectList[j].ValidatePos(-1);
			}
			defenseSpaceObjectList[j].SetState(false, false, true, true);
		}

		mUI.bottomButtons.SetSelectedUnitNo(-1);
		SizeShow(false);
	}
	
	/// <summary>
	/// Forwards the selection to the bottom bar; selecting unitid 1007 or debris 9997 also advances
	/// the current advice through ShowNextAdvice.
	/// </summary>
	public void SetSelectedUnitNo(int unitno, int unitid)
	{
		mUI.bottomButtons.SetSelectedUnitNo(unitno);

		if (unitid == 1007) {
			ShowNextAdvice();
		}
		else if (unitid == 9997) {
			ShowNextAdvice();
		}
	}
	
	/// <summary>
	/// Runs every frame and also directly from Refresh and NextPopupCallback. Order: size overlay
	/// fade, then in message mode the tutorial, popup queue, repair and repair message, then the
	/// half-second stealth pass and the one-minute empire poll.
	/// </summary>
	private void Update()
	{
		// Timeline after SizeShow(true): for the first 0.3 s the bottom buttons hide and alpha
		// rises by 3 per second (about 0.9 by then, capped at 1); from 0.3 s to 0.9 s nothing
		// changes; after 0.9 s the buttons return and alpha falls at 3 per second, and on reaching
		// 0 the timer is cleared.
		if (sizeShowTimer > 0f) {
			if (sizeShowTimer + 0.9f < Time.time) {
				if (mUI.bottomButtons.IsShow() == false) {
					mUI.bottomButtons.Refresh();
				}
				sizeShowAlpha = sizeShowAlpha - Time.deltaTime * 3;
				if (sizeShowAlpha < 0) {
					sizeShowAlpha = 0;
					sizeShowTimer = 0f;
				}
			}
			else if (sizeShowTimer + 0.3f > Time.time) {
				if (mUI.bottomButtons.IsShow()) {
					mUI.bottomButtons.Show(false);
				}
				sizeShowAlpha = sizeShowAlpha + Time.deltaTime * 3;
				if (sizeShowAlpha > 1) {
					sizeShowAlpha = 1;
				}
			}
		}
		
		if (GameManager.Instance.showMessageMode) {
			// Tutorials update while any remain; once the list is empty, a leftover tutorial state
			// is released.
			if (tutorialPlayList.Count > 0) {
				UpdateTutorial();
			} else if (popupMessageState == "tutorial") {
				popupMessageState = "none";
			}
			
			if (popupMessageState == "tutorial") {
				// 튜토리얼이 재생중이면 나머지 메시지는 나중에 띄운다.
			}
			else if (popupMessageState == "advice") {
				// Advice holds the slot until its name becomes null. Its object shows only while
				// the popup condition is none or missing, so opening a popup hides it and closing
				// the popup brings it back.
				if (current_advice_name == null) {
					popupMessageState = "none";		
				}
				else {
					bool advice_popup_show = false;
					if (tutorialConditions.ContainsKey("popup")){
						if (tutorialConditions["popup"] == "none"){
							advice_popup_show = true;
						}
					}
					else {
						advice_popup_show = true;
					}
						
					if (currentAdviceObject != null) {
						if (currentAdviceObject.activeSelf != advice_popup_show) {
							currentAdviceObject.SetActive(advice_popup_show);
						}
					}
				}
			}
			else if (popupMessageState == "none") {
				// From the empty slot, the first pending item in this order opens: notice, daily
				// reward, level up, league up, briefing, debris advice. Each clears its own
				// trigger data so it opens only once.
				if (GameManager.Instance.showNoticeRequired && GameManager.Instance.gameNoticeInfos.Count > 0) {
					popupMessageState = "notice";
					
					// Only the last notice in the list is considered. A PlayerPrefs key per notice
					// id marks it seen; a seen notice frees the slot again at once, and
					// showNoticeRequired is cleared either way so the check is not repeated.
					GameNoticeInfo gameNoticeInfo = GameManager.Instance.gameNoticeInfos[GameManager.Instance.gameNoticeInfos.Count-1];
					string key = "AppNoticeId" + gameNoticeInfo.notice_id;
					int value = 0;
					if (PlayerPrefs.HasKey(key)) {
						value = PlayerPrefs.GetInt(key);
					}

					if (value == 0) {
						PlayerPrefs.SetInt(key, 1);
						PlayerPrefs.Save();

						GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "NoticeEventPopup", true);
						popup.SetActive(true);
						// Escaped line breaks become real ones; the double-backslash form is
						// replaced first, because replacing the single form first would leave a
						// stray backslash before each break.
						popup.GetComponent<NoticeEventPopup>().Init(this.gameObject, "CloseNotice", gameNoticeInfo.notice_context.Replace("\\\\n", System.Environment.NewLine).Replace("\\n", System.Environment.NewLine));

						// A new notice is flagged in PlayerPrefs before the new counts are
						// refreshed.
						PlayerPrefs.SetInt("AppNewNotice", 1);
						PlayerPrefs.Save();
						RefreshNewCount();
					}
					else {
						popupMessageState = "none";
					}
					
					GameManager.Instance.showNoticeRequired = false;
				}
				else if (GenericSingleton<UserInfo>.Instance.daily_point_now > 0) {
					popupMessageState = "dailyreward";
					
					objDailyRewardPopup = UIManager.Instance.GetInstantPanelPopup("UI", "DailyRewardPopup", true);
					objDailyRewardPopup.SetActive(true);
					objDailyRewardPopup.GetComponent<DailyRewardPopup>().Init(this.gameObject);

					// Zeroing the daily point keeps this popup from opening again.
					GenericSingleton<UserInfo>.Instance.daily_point_now = 0;
				}
				else if (GenericSingleton<UserInfo>.Instance.levelup_notify_required == 1 || GenericSingleton<UserInfo>.Instance.levelup_adjutant_ids.Count > 0) {
					popupMessageState = "levelup";

					objLevelUpPopup = UIManager.Instance.GetInstantPanelPopup("UI", "LevelUpPopup", true);
					objLevelUpPopup.SetActive(true);
					// A notify flag of 1 means the player levelled, so the popup runs from
					// userlevel - 1 (userlevel 7 shows 6 to 7); an adjutant-only level up passes
					// the same level twice. The flag and both adjutant lists are reset after the
					// popup is initialised.
					objLevelUpPopup.GetComponent<LevelUpPopup>().Init(this.gameObject, 
							GenericSingleton<UserInfo>.Instance.levelup_notify_required == 1 ? GenericSingleton<UserInfo>.Instance.userlevel-1 : GenericSingleton<UserInfo>.Instance.userlevel,
							GenericSingleton<UserInfo>.Instance.userlevel, 
							GenericSingleton<UserInfo>.Instance.levelup_adjutant_ids,
							GenericSingleton<UserInfo>.Instance.levelup_adjutant_levels, 
							true);

					GenericSingleton<UserInfo>.Instance.levelup_notify_required = 0;	
					GenericSingleton<UserInfo>.Instance.levelup_adjutant_ids.Clear();
					GenericSingleton<UserInfo>.Instance.levelup_adjutant_levels.Clear();
				}
				else if (GenericSingleton<UserInfo>.Instance.leagueup_notify_required != 0) {
					popupMessageState = "leagueup";
					
					int leagueName1 = 1, leagueName2 = 1, leagueRank = 1;
					// League names come from the current ranking points; a positive notify value
					// passes true to the popup and a negative one false.
					GameManager.Instance.GetRankingLeagueInfo(GenericSingleton<UserInfo>.Instance.ranking_point, 0, out leagueName1, out leagueName2, out leagueRank);

					objLeagueUpPopup = UIManager.Instance.GetInstantPanelPopup("UI", "LeagueUpPopup", true);
					objLeagueUpPopup.SetActive(true);
					objLeagueUpPopup.GetComponent<LeagueUpPopup>().Init(this.gameObject, leagueName1, leagueName2, (GenericSingleton<UserInfo>.Instance.leagueup_notify_required > 0 ? true : false), false);

					GenericSingleton<UserInfo>.Instance.leagueup_notify_required = 0;	
				}
				else if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0 && (GenericSingleton<UserInfo>.Instance.briefing_stolen_crystal > 0 ||
						GenericSingleton<UserInfo>.Instance.briefing_stolen_gas > 0 ||
						GenericSingleton<UserInfo>.Instance.briefing_stolen_antimatter > 0 ||
						GenericSingleton<UserInfo>.Instance.briefing_gather_crystal > 100 ||
						GenericSingleton<UserInfo>.Instance.briefing_gather_gas > 100 ||
						GenericSingleton<UserInfo>.Instance.briefing_gather_antimatter > 100)) {
				 		// The briefing needs a main adjutant and either any stolen resource or
				 		// more than 100 of any gathered one; all six counters are zeroed once the
				 		// popup opens.
				 		popupMessageState = "briefing";
						
						objMainBriefingPopup = UIManager.Instance.GetInstantPanelPopup("UI", "MainBriefingPopup", true);
						objMainBriefingPopup.SetActive(true);
						objMainBriefingPopup.GetComponent<MainBriefingPopup>().Init(this.gameObject);
						
						GenericSingleton<UserInfo>.Instance.briefing_gather_crystal = 0;
						GenericSingleton<UserInfo>.Instance.briefing_gather_gas = 0;
						GenericSingleton<UserInfo>.Instance.briefing_gather_antimatter = 0;
						GenericSingleton<UserInfo>.Instance.briefing_stolen_crystal = 0;
						GenericSingleton<UserInfo>.Instance.briefing_stolen_gas = 0;
						GenericSingleton<UserInfo>.Instance.briefing_stolen_antimatter = 0;
				}
				else if (debrisExist && !showDebrisAdvice) {
					// Debris advice is shown at most once per scene object, when the last Refresh
					// found debris.
					popupMessageState = "advice";
					ShowAdviceStep("debris", 1, null);
					showDebrisAdvice = true;
				}
			}
			
			// Destroyed defenses are repaired only while the slot is free or held by a tutorial
			// and forced destruction is off. Every active unit gets StartRepair, the player's
			// destroyed flags are cleared so the next Refresh shows them intact, and the repair
			// message is scheduled 3.5 s later.
			if (repair_required && !GameManager.Instance.forceDestroyDefense) {
				if (popupMessageState == "tutorial" || popupMessageState == "none") {
					
					DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
					for(int j = 0, jmax = defenseSpaceObjectList.Length; j < jmax; j++){
						defenseSpaceObjectList[j].StartRepair();
					}			
					
					repairdMessageTime = Time.time + 3.5f;
					repair_required = false;
					
					foreach(KeyValuePair<int, UserDefenseData> row in GenericSingleton<UserInfo>.Instance.defensesData){
						if (row.Value.destroyed) {
							row.Value.destroyed = false;
						}
					}			
				}
			}
			
			// Shows the repair message once, for three seconds, when its scheduled time passes.
			if (repairdMessageTime > 0f && repairdMessageTime < Time.time) {
				repairdMessageTime = 0f;
				
				UIManager.Instance.ShowInstantMessage(string.Format("[00ff00]본부와 방어시설을 복구하였습니다.[-]", (1 + Mathf.RoundToInt(Mathf.Log(1 + repair_total_hp)))), 3);
			}
		}

		// Stealth pass, at most every 0.5 s, and immediately while last_update_stealth is still 0.
		if (last_update_stealth == 0f || last_update_stealth + 0.5f < Time.time) {
			last_update_stealth = Time.time;

			DefenseSpaceObject[] cList = space.GetComponentsInChildren<DefenseSpaceObject>();

			// 모든 유닛 은신 초기화
			for (int j = 0, jmax = cList.Length; j < jmax; j++){
				// Only detect type 1 units are reset, so other units keep whatever stealth flag
				// they already had.
				if (cList[j].unit_detect_type == 1) { // 은신 유닛을 감지할 수 없는 유닛
					cList[j].stealth = false;
				}
			}
			
			// 차폐 유닛 은신 설정
			for (int j = 0, jmax = cList.Length; j < jmax; j++){
				// A unit with a stealth field cloaks every ship (101..199) of detect type 1 within
				// radius 10 × field range of its current visual position, using the
				// IsDefenseUnitInRange ellipse; ships already cloaked in this pass are skipped.
				if (cList[j].skill_ability_stealth_field_range > 0) {
					Vector3 a = cList[j].GetCurrentVisualPos();

					for (int k = 0, kmax = cList.Length; k < kmax; k++){
						if (cList[k].unitid > 100 && cList[k].unitid < 200) {
							if (cList[k].unit_detect_type == 1 && cList[k].stealth == false) {
								Vector3 b = cList[k].GetCurrentVisualPos();

								if (IsDefenseUnitInRange((int)a.x, (int)a.y, (int)b.x, (int)b.y, cList[j].skill_ability_stealth_field_range)) {
									cList[k].stealth = true;
								}
							}
						}
					}
				}
			}

			// 은신 상태 갱신
			for (int j = 0, jmax = cList.Length; j < jmax; j++){
				// The alpha state is reapplied to every active unit on each pass: stealth units
				// get Revealed and all others Normal.
				if (cList[j].stealth) {
					cList[j].SetStealthAlphaState(SpaceObject.StealthAlphaState.Revealed, false);
				}
				else {
					cList[j].SetStealthAlphaState(SpaceObject.StealthAlphaState.Normal, false);
				}
			}
		}

		// Empire status is polled every 60 s while the player belongs to an empire, but not while
		// the empire chat popup is active; the reply is handled as get_empire_status.
		if (empireRefreshTimer == 0f || empireRefreshTimer + 60f < Time.time) {
			empireRefreshTimer = Time.time;

			if (GenericSingleton<UserInfo>.Instance.empireno > 0) {
				GameObject p = UIManager.Instance.GetInstantPanelPopup("UI", "PopupEmpireChat", false);
				if (p == null || p.activeInHierarchy == false) {
					NetworkManager.Instance.SendPacketToLoginServer(this, "get_empire_status", null, false);
				}
			}
		}		
	}
	
	/// <summary>
	/// Recomputes tutorial conditions from the player's defense data while any tutorial remains.
	/// Entries with keys 6 and 1 are read, defaulting to level 1 and not upgrading when absent.
	/// buildcore and buildrobot are marked cleared once their entry reaches level 2, and the
	/// firstattack, firstskillcard and defenseunit cleared conditions are true unless that tutorial
	/// is still in the list.
	/// </summary>
	public override void RefreshTutorial()
	{
		if (tutorialPlayList.Count > 0) {
			int robotlevel = 1;
			bool robotupgradeing = false;
			if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(6)) {
				robotlevel = GenericSingleton<UserInfo>.Instance.defensesData[6].unitlevel;
				robotupgradeing = GenericSingleton<UserInfo>.Instance.defensesData[6].upgrade_complete_time > 0 ? true : false;
			}
			
			int corelevel = 1;
			bool coreupgradeing = false;
			if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(1)) {
				corelevel = GenericSingleton<UserInfo>.Instance.defensesData[1].unitlevel;
				coreupgradeing = GenericSingleton<UserInfo>.Instance.defensesData[1].upgrade_complete_time > 0 ? true : false;
			}

			bool firstattackcleared = true;
			bool firstskillcardcleared = true;
			bool defenseunitcleared = true;

			for(int i = 0, imax = tutorialPlayList.Count; i < imax; i++){
				if (tutorialPlayList[i].tutorial_name == "buildcore") {
					if (corelevel >= 2) {
						SetTutorialCleared(tutorialPlayList[i].tutorial_name, true);
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "buildrobot") {
					if (robotlevel >= 2) {
						SetTutorialCleared(tutorialPlayList[i].tutorial_name, true);
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "firstattack") {
					firstattackcleared = false;
				}
				else if (tutorialPlayList[i].tutorial_name == "firstskillcard") {
					firstskillcardcleared = false;
				}
				else if (tutorialPlayList[i].tutorial_name == "defenseunit") {
					defenseunitcleared = false;
				}
			}

			// Values are stored as strings, which UpdateTutorial compares against "true" and
			// numeric text.
			SetTutorialCondition("corelevel", corelevel.ToString());
			SetTutorialCondition("coreupgradeing", coreupgradeing ? "true" : "false");
			SetTutorialCondition("robotlevel", robotlevel.ToString());
			SetTutorialCondition("robotupgradeing", robotupgradeing ? "true" : "false");
			SetTutorialCondition("firstattackcleared", firstattackcleared ? "true" : "false");
			SetTutorialCondition("firstskillcardcleared", firstskillcardcleared ? "true" : "false");
			SetTutorialCondition("defenseunitcleared", defenseunitcleared ? "true" : "false");
		}
	}
	
	/// <summary>
	/// Per-frame tutorial driver. It drops finished tutorials, pauses the current one while another
	/// popup holds the slot, otherwise decides for every tutorial which step may show under the
	/// popup, selection and progress conditions, makes the first playable one current, and rebuilds
	/// its step object when the step changed.
	/// </summary>
	public void UpdateTutorial()
	{
		// A step past max_step means the tutorial has run through, so it is marked cleared;
		// completed entries are then removed from the back so RemoveAt does not shift entries not
		// yet visited.
		for (int i = 0, imax = tutorialPlayList.Count; i < imax; i++) {
			if (tutorialPlayList[i].current_step > tutorialPlayList[i].max_step) {
				SetTutorialCleared(tutorialPlayList[i].tutorial_name, true);
			}
		}
		
		for (int i = tutorialPlayList.Count - 1; i >= 0 ; i--) {
			if (tutorialPlayList[i].complete) {
				// Removing the playing tutorial hides its object and frees the current slot.
				if (tutorialPlayList[i].playing) {
					if (currentTutorialObject != null) {
						currentTutorialObject.SetActive(false);
					}
					currentTutorialPlay = null;
				}
				
				tutorialPlayList.RemoveAt(i);
			}
		}
		
		// The current tutorial is paused rather than removed: its step is kept and it can be
		// chosen again once the slot returns to none or tutorial.
		if (popupMessageState != "none" && popupMessageState != "tutorial") {
			// 메시지 팝업이 확인을 기다리는 중이면 튜토리얼 메시지는 표시할 수 없다.
			
			if (currentTutorialPlay != null) {
				currentTutorialPlay.play_condition_ok = false;
				currentTutorialPlay.playing = false;
				if (currentTutorialObject != null && currentTutorialObject.activeSelf) {
					currentTutorialObject.SetActive(false);
				}
				currentTutorialPlay = null;
			}
		}
		else {
			bool coreupgradeing = false;
			bool robotupgradeing = false;
			bool building101 = false;
			bool building103 = false;
			bool selectedunit1 = false;
			bool selectedunit5 = false;
			bool selectedunit6 = false;
			bool selectedunit7 = false;
			bool selectedunit8 = false;
			bool popup_none = false;
			bool popup_unitinfo = false;
			bool popup_build = false;
			bool popup_research = false;
			bool popup_researchmodal = false;
			bool popup_shipyard = false;
			bool popup_mission = false;
			bool popup_shop = false;
			bool popup_attackentry = false;
			bool popup_adjutant = false;
			bool popup_adjutantinfo = false;
			
			// Conditions are strings set through SetTutorialCondition; a missing key leaves its
			// flag false, except popup, whose absence counts as no popup.
			if (tutorialConditions.ContainsKey("coreupgradeing")){
				if (tutorialConditions["coreupgradeing"] == "true"){
					coreupgradeing = true;
				}
			}
			
			if (tutorialConditions.ContainsKey("robotupgradeing")){
				if (tutorialConditions["robotupgradeing"] == "true"){
					robotupgradeing = true;
				}
			}
			
			if (tutorialConditions.ContainsKey("building101")){
				if (tutorialConditions["building101"] == "ok") {
					building101 = true;
				}
			}
			
			if (tutorialConditions.ContainsKey("building103")){
				if (tutorialConditions["building103"] == "ok") {
					building103 = true;
				}
			}
			
			// Only unit numbers 1, 5, 6, 7 and 8 matter to the rules below.
			if (tutorialConditions.ContainsKey("selectedunitno")){
				if (tutorialConditions["selectedunitno"] == "1"){
					selectedunit1 = true;
				}				
				else if (tutorialConditions["selectedunitno"] == "5"){
					selectedunit5 = true;
				}
				else if (tutorialConditions["selectedunitno"] == "6"){
					selectedunit6 = true;
				}
				else if (tutorialConditions["selectedunitno"] == "7"){
					selectedunit7 = true;
				}
				else if (tutorialConditions["selectedunitno"] == "8"){
					selectedunit8 = true;
				}
			}
			
			if (tutorialConditions.ContainsKey("popup")){
				if (tutorialConditions["popup"] == "none"){
					popup_none = true;
				}
				else if (tutorialConditions["popup"] == "PopupDefenseInformationModal"){
					popup_unitinfo = true;
				}
				else if (tutorialConditions["popup"] == "PopupBuild"){
					popup_build = true;
				}
				else if (tutorialConditions["popup"] == "PopupResearch"){
					popup_research = true;
				}
				else if (tutorialConditions["popup"] == "PopupResearchItemResearchModal"){
					popup_researchmodal = true;
				}
				else if (tutorialConditions["popup"] == "PopupShipyard"){
					popup_shipyard = true;
				}
				else if (tutorialConditions["popup"] == "PopupMission"){
					popup_mission = true;
				}
				else if (tutorialConditions["popup"] == "PopupShop"){
					popup_shop = true;
				}
				else if (tutorialConditions["popup"] == "PopupAttackEntry"){
					popup_attackentry = true;
				}
				else if (tutorialConditions["popup"] == "PopupAdjutant"){
					popup_adjutant = true;
				} 
				else if (tutorialConditions["popup"] == "AdjutantInfoPopup"){
					popup_adjutantinfo = true;
				}
			}
			else {
				popup_none = true;
			}
			
			// screenCondition[k] says whether step k may show now; index 0 is a placeholder so
			// indices match step numbers. Every step starts allowed and the per-tutorial rules
			// switch steps off. Each tutorial's max_step must reach the highest index its branch
			// writes, 17 for shipyard, or the indexer throws.
			List<bool> screenCondition = new List<bool>();
			// recheckpanel marks that a step was forced forward; it is declared outside the loop,
			// so once set it stays set for the tutorials after it in this pass too.
			bool recheckpanel = false;
			
			for(int i = 0, imax = tutorialPlayList.Count; i < imax; i++){
				// new_step starts at the current step and may be moved by the rules below before
				// it is committed.
				tutorialPlayList[i].new_step = tutorialPlayList[i].current_step;
				
				screenCondition.Clear();
				screenCondition.Add(false);
				for(int j = 1; j <= tutorialPlayList[i].max_step; j++){
					screenCondition.Add(true);
				}
				
				// resourcelack steps 1 and 2 need no popup, crystal or gas at or below 1000, and a
				// granted first reward; when the other conditions hold the reward is requested
				// once, and first_reward_show opens the steps when the reply arrives.
				if (tutorialPlayList[i].tutorial_name == "resourcelack") {
					if (!popup_none) {
						screenCondition[1] = false;
						screenCondition[2] = false;
					}
					else if (GenericSingleton<UserInfo>.Instance.crystal > 1000 && GenericSingleton<UserInfo>.Instance.gas > 1000) {
						screenCondition[1] = false;
						screenCondition[2] = false;
					}
					else {
						if (!first_reward_request) {
							first_reward_request = true;
							NetworkManager.Instance.SendPacketToGameServer(this, "get_first_reward", null, true);
						}
						
						if (!first_reward_show) {
							screenCondition[1] = false;
							screenCondition[2] = false;
						}
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "buildcore") {
					// buildcore: with no popup only steps 8-9 are blocked; with a popup only 8-9
					// may show, and only in the unit info popup for unit 1. An upgrading core
					// forces step 10 or later, otherwise the step is held at 9 or below; selecting
					// unit 1 moves 6 to 7 and 10 to 11, deselecting moves them back. Example:
					// upgrading at step 3 becomes 10, then 11 with unit 1 selected.
					if (popup_none) {
						screenCondition[8] = false;
						screenCondition[9] = false;
					}
					else {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
						screenCondition[4] = false;
						screenCondition[5] = false;
						screenCondition[6] = false;
						screenCondition[7] = false;
						if (!popup_unitinfo || !selectedunit1) {
							screenCondition[8] = false;
							screenCondition[9] = false;
						}
						screenCondition[10] = false;
						screenCondition[11] = false;
						screenCondition[12] = false;
					}
					
					if (coreupgradeing) {
						if (tutorialPlayList[i].new_step < 10) {
							tutorialPlayList[i].new_step = 10;
							recheckpanel = true;
						}
					}
					else {
						if (tutorialPlayList[i].new_step > 9) {
							tutorialPlayList[i].new_step = 9;
						}
					}
					
					if (selectedunit1) {
						if (tutorialPlayList[i].new_step == 6 || tutorialPlayList[i].new_step == 10) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step + 1;
						}
					}
					else {
						if (tutorialPlayList[i].new_step == 7 || tutorialPlayList[i].new_step == 11) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step - 1;
						}
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "buildrobot") {
					// buildrobot follows the buildcore pattern for unit 6: step 4 is the unit info
					// step, an upgrade in progress forces step 5 or later, and selecting unit 6
					// moves 2 to 3 and 5 to 6.
					if (popup_none) {
						screenCondition[4] = false;
					}
					else {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
						if (!popup_unitinfo || !selectedunit6) {
							screenCondition[4] = false;
						}
						screenCondition[5] = false;
						screenCondition[6] = false;
						screenCondition[7] = false;
					}
					
					if (robotupgradeing) {
						if (tutorialPlayList[i].new_step < 5) {
							tutorialPlayList[i].new_step = 5;
							recheckpanel = true;
						}						
					}
					else {
						if (tutorialPlayList[i].new_step > 4) {
							tutorialPlayList[i].new_step = 4;
						}
					}
					
					if (selectedunit6) {
						if (tutorialPlayList[i].new_step == 2 || tutorialPlayList[i].new_step == 5) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step + 1;
						}
					}
					else {
						if (tutorialPlayList[i].new_step == 3 || tutorialPlayList[i].new_step == 6) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step - 1;
						}
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "planet") {
					// planet: steps 1-3 need no popup and 4-7 the build popup; once building101 or
					// building103 is ok the tutorial is pushed to at least step 6 or 7. Selecting
					// unit 1 moves step 2 to 3.
					if (!popup_none) {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
					}

					if (!popup_build) {
						screenCondition[4] = false;
						screenCondition[5] = false;
						screenCondition[6] = false;
						screenCondition[7] = false;
					}
					
					if (building101) {
						if (tutorialPlayList[i].new_step < 6) {
							tutorialPlayList[i].new_step = 6;
							recheckpanel = true;
						}
					}
					
					if (building103) {
						if (tutorialPlayList[i].new_step < 7) {
							tutorialPlayList[i].new_step = 7;
							recheckpanel = true;
						}
					}

					if (selectedunit1) {
						if (tutorialPlayList[i].new_step == 2) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step + 1;
						}
					}
					else {
						if (tutorialPlayList[i].new_step == 3) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step - 1;
						}
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "planetcomplete") {
					if (!popup_none){
						screenCondition[1] = false;
						screenCondition[2] = false;
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "lab") {
					// lab: steps 1-2 need no popup, 3, 4, 5 and 7 the research popup, and 6 the
					// research modal showing item 10211 in front. From step 7 on recheckpanel is
					// set, so a blocked step is not rolled back. Selecting unit 5 moves step 1 to
					// 2.
					if (!popup_none) {
						screenCondition[1] = false;
						screenCondition[2] = false;
					}

					if (!popup_research) {
						screenCondition[3] = false;
						screenCondition[4] = false;
						screenCondition[5] = false;
						screenCondition[7] = false;
					}

					if (!popup_researchmodal) {
						screenCondition[6] = false;
					}
					else {
						if (tutorialConditions.ContainsKey("researchmodal") && tutorialConditions.ContainsKey("researchmodalfront")
								&& tutorialConditions["researchmodal"] == "10211" && tutorialConditions["researchmodalfront"] == "true") {
						}
						else {
							screenCondition[6] = false;
						}
					}	
					
					if (tutorialPlayList[i].new_step >= 7) {
						recheckpanel = true;
					}

					if (selectedunit5) {
						if (tutorialPlayList[i].new_step == 1) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step + 1;
						}
					}
					else {
						if (tutorialPlayList[i].new_step == 2) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step - 1;
						}
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "shipyard") {
					// shipyard: steps 1-3 need no popup, 4-17 the shipyard popup and 10-16 also
					// its ship page; selecting unit 7 moves step 2 to 3.
					if (!popup_none) {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
					}

					if (!popup_shipyard) {
						screenCondition[4] = false;
						screenCondition[5] = false;
						screenCondition[6] = false;
						screenCondition[7] = false;
						screenCondition[8] = false;
						screenCondition[9] = false;
						screenCondition[10] = false;
						screenCondition[11] = false;
						screenCondition[12] = false;
						screenCondition[13] = false;
						screenCondition[14] = false;
						screenCondition[15] = false;
						screenCondition[16] = false;
						screenCondition[17] = false;
					}
					else {
						if (tutorialConditions.ContainsKey("shipyardshippage") && tutorialConditions["shipyardshippage"] == "true") {
						}
						else {
							screenCondition[10] = false;
							screenCondition[11] = false;
							screenCondition[12] = false;
							screenCondition[13] = false;
							screenCondition[14] = false;
							screenCondition[15] = false;
							screenCondition[16] = false;
						}
					}
					
					if (selectedunit7) {
						if (tutorialPlayList[i].new_step == 2) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step + 1;
						}
					}
					else {
						if (tutorialPlayList[i].new_step == 3) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step - 1;
						}
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "controlcenter") {
					// controlcenter: steps 1-3 need no popup and 4-5 the mission popup; selecting
					// unit 8 moves step 2 to 3.
					if (!popup_none) {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
					}
					
					if (!popup_mission) {
						screenCondition[4] = false;
						screenCondition[5] = false;
					}
					
					if (selectedunit8) {
						if (tutorialPlayList[i].new_step == 2) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step + 1;
						}
					}
					else {
						if (tutorialPlayList[i].new_step == 3) {
							tutorialPlayList[i].new_step = tutorialPlayList[i].new_step - 1;
						}
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "adjutantintro") {
					// adjutantintro is fully blocked until a main adjutant exists; then steps 1-8
					// need no popup, 9 needs the shop on the all category and 10-13 the shop on
					// the defense category.
					if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0) {
						if (!popup_none) {
							screenCondition[1] = false;
							screenCondition[2] = false;
							screenCondition[3] = false;
							screenCondition[4] = false;
							screenCondition[5] = false;
							screenCondition[6] = false;
							screenCondition[7] = false;
							screenCondition[8] = false;
						}

						if (!popup_shop) {
							screenCondition[9] = false;
							screenCondition[10] = false;
							screenCondition[11] = false;
							screenCondition[12] = false;
							screenCondition[13] = false;
						}
						else {
							if (tutorialConditions.ContainsKey("shopcate") && tutorialConditions["shopcate"] == "all") {
							}
							else {
								screenCondition[9] = false;
							}

							if (tutorialConditions.ContainsKey("shopcate") && tutorialConditions["shopcate"] == "defense") {
							}
							else {
								screenCondition[10] = false;
								screenCondition[11] = false;
								screenCondition[12] = false;
								screenCondition[13] = false;
							}
						}						
					}
					else {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
						screenCondition[4] = false;
						screenCondition[5] = false;
						screenCondition[6] = false;
						screenCondition[7] = false;
						screenCondition[8] = false;
						screenCondition[9] = false;
						screenCondition[10] = false;
						screenCondition[11] = false;
						screenCondition[12] = false;
						screenCondition[13] = false;						
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "defenseunit") {
					// defenseunit also waits for a main adjutant. Owning any 303 entry in the
					// player's defenses pushes it to at least step 5, and from step 5 on
					// recheckpanel prevents rolling back.
					if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0) {
						if (!popup_none) {
							screenCondition[1] = false;
							screenCondition[2] = false;
							screenCondition[5] = false;
							screenCondition[6] = false;
						}

						if (!popup_shop) {
							screenCondition[3] = false;
							screenCondition[4] = false;
						}
						else {
							if (tutorialConditions.ContainsKey("shopcate") && tutorialConditions["shopcate"] == "all") {
							}
							else {
								screenCondition[3] = false;
							}

							if (tutorialConditions.ContainsKey("shopcate") && tutorialConditions["shopcate"] == "defense") {
							}
							else {
								screenCondition[4] = false;
							}
						}
						
						if (true) {
							bool building_controlsystem = false;
							
							foreach(KeyValuePair<int, UserDefenseData> row in GenericSingleton<UserInfo>.Instance.defensesData){
								if (row.Value.unitid == 303) {
									building_controlsystem = true;
									break;
								}
							}

							if (building_controlsystem && tutorialPlayList[i].new_step < 5) {
								tutorialPlayList[i].new_step = 5;
							}
						}
						
						if (tutorialPlayList[i].new_step >= 5) {
							recheckpanel = true;
						}
					}
					else {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
						screenCondition[4] = false;
						screenCondition[5] = false;
						screenCondition[6] = false;
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "firstattack") {
					// firstattack also needs defenseunit cleared; steps 1-3 need no popup and 4-11
					// the attack entry popup.
					if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0
						&& tutorialConditions.ContainsKey("defenseunitcleared") && tutorialConditions["defenseunitcleared"] == "true") {
						if (!popup_none) {
							screenCondition[1] = false;
							screenCondition[2] = false;
							screenCondition[3] = false;
						}

						if (!popup_attackentry) {
							screenCondition[4] = false;
							screenCondition[5] = false;
							screenCondition[6] = false;
							screenCondition[7] = false;
							screenCondition[8] = false;
							screenCondition[9] = false;
							screenCondition[10] = false;
							screenCondition[11] = false;
						}
					}
					else {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
						screenCondition[4] = false;
						screenCondition[5] = false;
						screenCondition[6] = false;
						screenCondition[7] = false;
						screenCondition[8] = false;
						screenCondition[9] = false;
						screenCondition[10] = false;
						screenCondition[11] = false;
					}					
				}
				else if (tutorialPlayList[i].tutorial_name == "firstskillcard") {
					// firstskillcard needs firstattack cleared. With no popup, the skill card is
					// requested once and step 3 is blocked; with a popup, step 3 needs the message
					// popup. Steps 6-7 need the adjutant manage view and 8 the adjutant popup
					// without it, and an open skill card list blocks 6-8. Nothing from 1 to 8
					// shows until the reply sets first_skillcard_show.
					if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0
						&& tutorialConditions.ContainsKey("firstattackcleared") && tutorialConditions["firstattackcleared"] == "true") {
						if (!popup_none) {
							screenCondition[1] = false;
							screenCondition[2] = false;
							screenCondition[4] = false;
							screenCondition[5] = false;
							if (!tutorialConditions.ContainsKey("popup") || tutorialConditions["popup"] != "MessagePopup") {
								screenCondition[3] = false;
							}
						}
						else {
							if (!first_skillcard_request) {
								first_skillcard_request = true;
								NetworkManager.Instance.SendPacketToGameServer(this, "get_first_skillcard", null, true);
							}
							
							screenCondition[3] = false;
						}

						if (!popup_adjutant) {
							screenCondition[6] = false;
							screenCondition[7] = false;
							screenCondition[8] = false;
						}
						else {
							if (!tutorialConditions.ContainsKey("adjutantmanageshow") || tutorialConditions["adjutantmanageshow"] != "true") {
								screenCondition[6] = false;
								screenCondition[7] = false;
							}
							else {
								screenCondition[8] = false;
							}
							
							if (tutorialConditions.ContainsKey("skillcardlistpopup") && tutorialConditions["skillcardlistpopup"] == "true") {
								screenCondition[6] = false;
								screenCondition[7] = false;
								screenCondition[8] = false;
							}
						}
						
						if (!first_skillcard_show) {
							screenCondition[1] = false;
							screenCondition[2] = false;
							screenCondition[3] = false;
							screenCondition[4] = false;
							screenCondition[5] = false;
							screenCondition[6] = false;
							screenCondition[7] = false;
							screenCondition[8] = false;
						}
					}
					else {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
						screenCondition[4] = false;
						screenCondition[5] = false;
						screenCondition[6] = false;
						screenCondition[7] = false;
						screenCondition[8] = false;
					}					
				}
				else if (tutorialPlayList[i].tutorial_name == "equipskillcard") {
					// equipskillcard needs firstskillcard cleared; step 3 needs the adjutant
					// manage view without the skill card list, and step 4 the adjutant info popup
					// in front without the skill card info popup.
					if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0
						&& tutorialConditions.ContainsKey("firstskillcardcleared") && tutorialConditions["firstskillcardcleared"] == "true") {
						if (!popup_none) {
							screenCondition[1] = false;
							screenCondition[2] = false;
						}

						if (!popup_adjutant) {
							screenCondition[3] = false;
						}
						else {
							if (!tutorialConditions.ContainsKey("adjutantmanageshow") || tutorialConditions["adjutantmanageshow"] != "true") {
								screenCondition[3] = false;
							}
							
							if (tutorialConditions.ContainsKey("skillcardlistpopup") && tutorialConditions["skillcardlistpopup"] == "true") {
								screenCondition[3] = false;
							}
						}
						
						if (!popup_adjutantinfo) {
							screenCondition[4] = false;
						}
						else {
							if (tutorialConditions.ContainsKey("skillcardinfopopup") && tutorialConditions["skillcardinfopopup"] == "true") {
								screenCondition[4] = false;
							}
							if (tutorialConditions.ContainsKey("adjutantinfofront") && tutorialConditions["adjutantinfofront"] == "false") {
								screenCondition[4] = false;
							}
						}
					}
					else {
						screenCondition[1] = false;
						screenCondition[2] = false;
						screenCondition[3] = false;
						screenCondition[4] = false;
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "congratulationplayer5") {
					// congratulationplayer5 waits for user level 5 with no popup, requests the
					// reward once, and shows steps 1-2 only after the reply sets
					// congratulation_player5_show.
					if (!popup_none) {
						screenCondition[1] = false;
						screenCondition[2] = false;
					}
					else {
						if (GenericSingleton<UserInfo>.Instance.userlevel < 5) {
							screenCondition[1] = false;
							screenCondition[2] = false;
						}
						else {
							if (!congratulation_player5_request) {
								congratulation_player5_request = true;
								NetworkManager.Instance.SendPacketToGameServer(this, "get_congratulation_reward", null, true);
							}
							
							if (!congratulation_player5_show) {
								screenCondition[1] = false;
								screenCondition[2] = false;
							}
						}
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "quest") {
					// quest, like rank below, unlocks after firstskillcard is cleared and shows
					// steps 1-2 only with no popup.
					if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0
						&& tutorialConditions.ContainsKey("firstskillcardcleared") && tutorialConditions["firstskillcardcleared"] == "true") {
						if (!popup_none) {
							screenCondition[1] = false;
							screenCondition[2] = false;
						}
					}
					else {
						screenCondition[1] = false;
						screenCondition[2] = false;
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "rank") {
					if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0
						&& tutorialConditions.ContainsKey("firstskillcardcleared") && tutorialConditions["firstskillcardcleared"] == "true") {
						if (!popup_none) {
							screenCondition[1] = false;
							screenCondition[2] = false;
						}
					}
					else {
						screenCondition[1] = false;
						screenCondition[2] = false;
					}
				}
				else if (tutorialPlayList[i].tutorial_name == "check_recommend") {
					// check_recommend requests the recommender event once with no popup and shows
					// step 1 only after a positive reply.
					if (GenericSingleton<UserInfo>.Instance.main_adjutant_id > 0
						&& tutorialConditions.ContainsKey("firstskillcardcleared") && tutorialConditions["firstskillcardcleared"] == "true") {
						if (!popup_none) {
							screenCondition[1] = false;
						}
						else {
							if (!event_recommender_request) {
								event_recommender_request = true;
								NetworkManager.Instance.SendPacketToGameServer(this, "get_event_recommender", null, true);
							}
							
							if (!event_recommender_show) {
								screenCondition[1] = false;
							}
						}
					}
					else {
						screenCondition[1] = false;
					}
				}
				else {
					// Tutorial names not handled above can never show.
					for(int j = 1; j <= tutorialPlayList[i].max_step; j++){
						screenCondition[j] = false;
					}
				}
				
				// When the wanted step is blocked the tutorial is not playable; unless a step was
				// forced forward, it falls back to the nearest lower allowed step. Example:
				// buildcore at step 8 with no popup finds 8 blocked and 7 allowed, so it plays
				// step 7.
				if (screenCondition[tutorialPlayList[i].new_step] == false) {
					tutorialPlayList[i].play_condition_ok = false;
					
					if (!recheckpanel) {
						for(int j = (tutorialPlayList[i].new_step - 1); j >= 1; j--){
							if (screenCondition[j]) {
								tutorialPlayList[i].new_step = j;
								tutorialPlayList[i].play_condition_ok = true;
								break;
							}
						}
					}
				}
				else {
					tutorialPlayList[i].play_condition_ok = true;
				}
				
				// Only a playable tutorial commits its new step; step_changed asks the display
				// part below to rebuild the step object.
				if (tutorialPlayList[i].play_condition_ok && tutorialPlayList[i].new_step != tutorialPlayList[i].current_step) {
					tutorialPlayList[i].current_step = tutorialPlayList[i].new_step;
					tutorialPlayList[i].step_changed = true;
				}
			}
			
			// A current tutorial that became unplayable is stopped and its object hidden.
			if (currentTutorialPlay != null && currentTutorialPlay.play_condition_ok == false) {
				currentTutorialPlay.playing = false;
				if (currentTutorialObject != null && currentTutorialObject.activeSelf) {
					currentTutorialObject.SetActive(false);
				}
				currentTutorialPlay = null;
			}
			
			// The first playable tutorial in list order becomes current and claims the message
			// slot.
			if (currentTutorialPlay == null) {
				for(int j = 0, jmax = tutorialPlayList.Count; j < jmax; j++){
					if (tutorialPlayList[j].play_condition_ok) {
						tutorialPlayList[j].playing = true;
						tutorialPlayList[j].step_changed = true;
						currentTutorialPlay = tutorialPlayList[j];
						popupMessageState = "tutorial";
						break;
					}
				}
			}
		}
		
		// Display part, run only when the playing step changed. Each tutorial step picks an anchor
		// (parent) such as a unit, bottom button or popup item, and sometimes a darkening level or
		// camera move; when a popup anchor is missing, shouldShow is false, step_changed stays set
		// and the step is retried on the next call.
		if (currentTutorialPlay != null && currentTutorialPlay.playing && currentTutorialPlay.step_changed)
		{
			bool shouldShow = true;
			// Defaults: almost transparent darkening, no transition animation, no anchor and no
			// full-screen button.
			float darken_alpha = 0.01f;
			bool hasTransAnim = false;
			Transform parent = null;
			bool fullscreen_button = false;
			int fullscreen_button_y = 0;
			int fullscreen_button_ymin = 0;
			int fullscreen_button_ymax = 0;
			int fullscreen_button_x = 0;
			
			if (currentTutorialPlay.tutorial_name == "buildcore") {
				// buildcore step 1 is fully darkened and pans to (-800, 400) at zoom 3; step 2
				// stays dark and adds the transition animation.
				if (currentTutorialPlay.current_step == 1) {
					darken_alpha = 1f;
					MoveFocus(new Vector3(-800f, 400f, 0f));
					GetComponent<TouchZoom>().SetZoom(3f);
				}
				else if (currentTutorialPlay.current_step == 2) {
					darken_alpha = 1f;
					hasTransAnim = true;
				}
				else if (currentTutorialPlay.current_step == 4) {
					// Step 4 pans slowly (strength 1) to entry 1's stored position, eases the zoom
					// back to 1 and ends forced destruction, so later refreshes stop marking units
					// destroyed.
					if (GenericSingleton<UserInfo>.Instance.defensesData.ContainsKey(1)) {
						MoveFocus(new Vector3((float)GenericSingleton<UserInfo>.Instance.defensesData[1].x, (float)GenericSingleton<UserInfo>.Instance.defensesData[1].y, 0f), 1f);
					}
					GetComponent<TouchZoom>().SetTargetZoom(1f, 1f);
					GameManager.Instance.forceDestroyDefense = false;
				}
				else if (currentTutorialPlay.current_step == 6 || currentTutorialPlay.current_step == 10) {
					// Steps 6 and 10 anchor on the core (1001); steps 7 and 11 below anchor on the
					// upgrade and complete-now buttons.
					DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
					for(int i=0, max=defenseSpaceObjectList.Length; i<max; i++){
						if (defenseSpaceObjectList[i].unitid == 1001) {
							parent = defenseSpaceObjectList[i].transform;
							break;
						}							
					}
				}
				else if (currentTutorialPlay.current_step == 7 || currentTutorialPlay.current_step == 11) {
					if (currentTutorialPlay.current_step == 7) {
						parent = mUI.bottomButtons.GetButton("UpgradeBtn");
					}
					else if (currentTutorialPlay.current_step == 11) {
						parent = mUI.bottomButtons.GetButton("CompleteNowBtn");
					}
				}
			}
			else if (currentTutorialPlay.tutorial_name == "buildrobot") {
				if (currentTutorialPlay.current_step == 2 || currentTutorialPlay.current_step == 5) {
					DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
					for(int i=0, max=defenseSpaceObjectList.Length; i<max; i++){
						if (defenseSpaceObjectList[i].unitid == 1006) {
							parent = defenseSpaceObjectList[i].transform;
							break;
						}							
					}
				}
				else if (currentTutorialPlay.current_step == 3 || currentTutorialPlay.current_step == 6) {
					if (currentTutorialPlay.current_step == 3) {
						parent = mUI.bottomButtons.GetButton("UpgradeBtn");
					}
					else if (currentTutorialPlay.current_step == 6) {
						parent = mUI.bottomButtons.GetButton("CompleteNowBtn");
					}
				}
			}
			else if (currentTutorialPlay.tutorial_name == "planet") {
				if (currentTutorialPlay.current_step == 2) {
					DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
					for(int i=0, max=defenseSpaceObjectList.Length; i<max; i++){
						if (defenseSpaceObjectList[i].unitid == 1001) {
							parent = defenseSpaceObjectList[i].transform;
							break;
						}							
					}
				}
				else if (currentTutorialPlay.current_step == 5 || currentTutorialPlay.current_step == 6) {
					// planet steps 5-6 use a full-screen button (x 250, y from -1000 to 1000) and
					// anchor on build items 101 and 103 of an open build popup.
					fullscreen_button = true;
					fullscreen_button_x = 250;
					fullscreen_button_ymin = -1000;
					fullscreen_button_ymax = 1000;
					fullscreen_button_y = -1000;
					
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupBuild", false);
					if (popup != null) {
						if (currentTutorialPlay.current_step == 5) {
							parent = popup.GetComponent<PopupBuild>().GetBuildItem(101);
						}
						else if (currentTutorialPlay.current_step == 6) {
							parent = popup.GetComponent<PopupBuild>().GetBuildItem(103);
						}
					}
					if (parent == null) {
						shouldShow = false;
					}
				}
				else if (currentTutorialPlay.current_step == 3) {
					parent = mUI.bottomButtons.GetButton("PlanetBtn");
				}
			}
			else if (currentTutorialPlay.tutorial_name == "lab") {
				if (currentTutorialPlay.current_step == 1) {
					DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
					
					for(int i=0, max=defenseSpaceObjectList.Length; i<max; i++){
						if (defenseSpaceObjectList[i].unitid == 1005) {
							parent = defenseSpaceObjectList[i].transform;
							break;
						}							
					}
				}
				else if (currentTutorialPlay.current_step == 2) {
					parent = mUI.bottomButtons.GetButton("ResearchBtn");
				}
				else if (currentTutorialPlay.current_step == 4 || currentTutorialPlay.current_step == 5) {
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupResearch", false);
					if (popup != null) {
						if (currentTutorialPlay.current_step == 4) {
							parent = popup.GetComponent<PopupResearch>().GetCategory(100);
						}
						else if (currentTutorialPlay.current_step == 5) {
							parent = popup.GetComponent<PopupResearch>().GetItem(10211);
						}
					}
					if (parent == null) {
						shouldShow = false;
					}
				}
			}
			else if (currentTutorialPlay.tutorial_name == "shipyard") {
				if (currentTutorialPlay.current_step == 2) {
					DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
					
					for(int i=0, max=defenseSpaceObjectList.Length; i<max; i++){
						if (defenseSpaceObjectList[i].unitid == 1007) {
							parent = defenseSpaceObjectList[i].transform;
							break;
						}							
					}					
				}
				else if (currentTutorialPlay.current_step == 3) {
					parent = mUI.bottomButtons.GetButton("ShipyardBtn");
				}
				else if (currentTutorialPlay.current_step == 4 || currentTutorialPlay.current_step == 7 || currentTutorialPlay.current_step == 9) {
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShipyard", false);
					if (popup != null) {
						parent = popup.GetComponent<PopupShipyard>().GetShipPanel(102);
					}
					if (parent == null) {
						shouldShow = false;
					}
				}
			}
			else if (currentTutorialPlay.tutorial_name == "controlcenter") {
				if (currentTutorialPlay.current_step == 2) {
					DefenseSpaceObject[] defenseSpaceObjectList = space.GetComponentsInChildren<DefenseSpaceObject>();
					
					for(int i=0, max=defenseSpaceObjectList.Length; i<max; i++){
						if (defenseSpaceObjectList[i].unitid == 1008) {
							parent = defenseSpaceObjectList[i].transform;
							break;
						}							
					}					
				}
				else if (currentTutorialPlay.current_step == 3) {
					parent = mUI.bottomButtons.GetButton("MissionBtn");
				}
			}
			else if (currentTutorialPlay.tutorial_name == "adjutantintro") {
				if (currentTutorialPlay.current_step == 13) {
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", false);
					if (popup != null) {
						parent = popup.GetComponent<PopupShop>().GetShopDefenseItem(204);
					}
					if (parent == null) {
						shouldShow = false;
					}
				}
			}
			else if (currentTutorialPlay.tutorial_name == "defenseunit") {
				if (currentTutorialPlay.current_step == 4) {
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", false);
					if (popup != null) {
						parent = popup.GetComponent<PopupShop>().GetShopDefenseItem(303);
					}
					if (parent == null) {
						shouldShow = false;
					}
				}
			}
			else if (currentTutorialPlay.tutorial_name == "firstattack") {
				if (currentTutorialPlay.current_step == 7 || currentTutorialPlay.current_step == 9) {
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAttackEntry", false);
					if (popup != null) {
						if (currentTutorialPlay.current_step == 7) {
							parent = popup.GetComponent<PopupAttackEntry>().GetFleetSlot(2);
						}
						else if (currentTutorialPlay.current_step == 9) {
							parent = popup.GetComponent<PopupAttackEntry>().GetFleetSlot(3);
						}
					}
					if (parent == null) {
						shouldShow = false;
					}
				}
			}
			else if (currentTutorialPlay.tutorial_name == "firstskillcard") {
				if (currentTutorialPlay.current_step == 3) {
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "MessagePopup", false);
					if (popup != null) {
						parent = popup.GetComponent<MessagePopup>().GetMessageTypeItem(99);
					}
					if (parent == null) {
						shouldShow = false;
					}					
				}
				else if (currentTutorialPlay.current_step == 7) {
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAdjutant", false);
					if (popup != null) {
						parent = popup.GetComponent<PopupAdjutant>().GetAdjutantItem(0);
					}
					if (parent == null) {
						shouldShow = false;
					}
				}
			}
			else if (currentTutorialPlay.tutorial_name == "equipskillcard") {
				if (currentTutorialPlay.current_step == 3) {
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAdjutant", false);
					if (popup != null) {
						parent = popup.GetComponent<PopupAdjutant>().GetAdjutantItem(0);
					}
					if (parent == null) {
						shouldShow = false;
					}
				}
			}
			else if (currentTutorialPlay.tutorial_name == "check_recommend") {
				if (currentTutorialPlay.current_step == 1) {
					// Step 1 opens the recommender input popup, whose OK button calls
					// OnClickSetRecommendBtnOk by name; because step_changed is cleared once the
					// step shows, the popup opens once per step change.
					GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "RecommenderInputPopup", true);
					if (popup != null) {
						popup.SetActive(true);
						popup.GetComponent<RecommenderInputPopup>().Init("추천인 입력", "추천인의 닉네임을 입력해주세요. 추천인으로 등록된 사람은 통치자님께서 10레벨을 달성할 때 큰 보상을 획득합니다. 통치자님도 추천인으로 등록될 수 있으며 자세한 사항은 이벤트를 확인해주세요.", this.gameObject, "OnClickSetRecommendBtnOk");
					}
				}
			}
			
			// The previous step's object is always hidden first, even if the new step then fails
			// to show.
			if (currentTutorialObject != null) {
				currentTutorialObject.SetActive(false);
				currentTutorialObject = null;
			}
			
			if (shouldShow) {
				currentTutorialPlay.step_changed = false;
				// ShowTutorialStep builds the step object; the anchor's GameObject is remembered
				// so the visibility sync below can follow it.
				currentTutorialObject = ShowTutorialStep(currentTutorialPlay.tutorial_name, currentTutorialPlay.current_step, darken_alpha, hasTransAnim, 0.8f, parent, fullscreen_button, fullscreen_button_y, fullscreen_button_ymin, fullscreen_button_ymax, fullscreen_button_x);
				if (parent != null) {
					currentTutorialObjectParent = parent.gameObject;
				}
				else {
					currentTutorialObjectParent = null;
				}
			}
		}
		
		// Keeps the step object's visibility matching its anchor, so it disappears while the
		// anchor's panel is closed; with no current tutorial it is hidden.
		if (currentTutorialObject != null) {
			if (currentTutorialPlay != null) {
				if (currentTutorialObjectParent != null && currentTutorialObjectParent.activeInHierarchy != currentTutorialObject.activeInHierarchy) {
					currentTutorialObject.SetActive(currentTutorialObjectParent.activeInHierarchy);
				}
			}
			else {
				if (currentTutorialObject.activeSelf == true) {
					currentTutorialObject.SetActive(false);
				}
			}
		}

		// When the slot says tutorial but nothing plays for more than 2 seconds of accumulated
		// frame time, the slot is released.
		if (currentTutorialPlay == null) {
			if (popupMessageState == "tutorial") {
				tutorial_none_timer = tutorial_none_timer + Time.deltaTime;
				if (tutorial_none_timer > 2f) {
					popupMessageState = "none";
				}
			}
		}
		else {
			tutorial_none_timer = 0f;
		}
	}
	
	/// <summary>
	/// Entry point for UI events while a tutorial plays. Most events advance the current step by
	/// one only when tutorial name, current step and, for some, param match; clicklabback steps
	/// back from 5 to 4. clickfullscreen and timeover always advance. A step past max_step makes
	/// UpdateTutorial clear the tutorial, and UpdateTutorial may still move the step again under
	/// its screen rules.
	/// </summary>
	public override void SetTutorialEvent(string eventname, GameObject objParent = null, int param = 0)
	{	
		if (GameManager.Instance.showMessageMode && currentTutorialPlay != null && currentTutorialPlay.playing) {
			switch(eventname) {
			case "clickfullscreen":
				// The last control center step clears the tutorial and sends a player without a
				// main adjutant to adjutant selection; the step is still advanced afterwards.
				if (currentTutorialPlay.tutorial_name == "controlcenter" && currentTutorialPlay.current_step == 5) {
					SetTutorialCleared(currentTutorialPlay.tutorial_name, true);
					
					if (GenericSingleton<UserInfo>.Instance.main_adjutant_id == 0) {
						GameManager.Instance.ChangeScene("SelectAdjutant");
					}
				}
				
				currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
				currentTutorialPlay.step_changed = true;
				break;
			case "timeover":
				currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
				currentTutorialPlay.step_changed = true;
				break;
			case "clickupgrade":
				// param 1 matches buildcore and 6 buildrobot, the same numbers as the
				// selected-unit conditions in UpdateTutorial.
				if (currentTutorialPlay.tutorial_name == "buildcore" && param == 1) {
					if (currentTutorialPlay.current_step == 7) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				else if (currentTutorialPlay.tutorial_name == "buildrobot" && param == 6 && currentTutorialPlay.current_step == 3) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickupgradenow":
				if (currentTutorialPlay.tutorial_name == "buildcore" && param == 1) {
					if (currentTutorialPlay.current_step == 11) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				else if (currentTutorialPlay.tutorial_name == "buildrobot" && param == 6 && currentTutorialPlay.current_step == 6) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickbuild":
				if (currentTutorialPlay.tutorial_name == "planet"&& currentTutorialPlay.current_step == 3) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickbuildexit":
				if (currentTutorialPlay.tutorial_name == "planet"&& currentTutorialPlay.current_step == 8) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clicklab":
				if (currentTutorialPlay.tutorial_name == "lab"&& currentTutorialPlay.current_step == 2) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clicklabback":
				if (currentTutorialPlay.tutorial_name == "lab"&& currentTutorialPlay.current_step == 5) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step - 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clicklabexit":
				if (currentTutorialPlay.tutorial_name == "lab"&& currentTutorialPlay.current_step == 7) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickresearch":
				if (currentTutorialPlay.tutorial_name == "lab"&& currentTutorialPlay.current_step == 6) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "selectresearchcate":
				if (currentTutorialPlay.tutorial_name == "lab"&& param == 100 && currentTutorialPlay.current_step == 4) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "selecresearchitem":
				if (currentTutorialPlay.tutorial_name == "lab"&& param == 10211 && currentTutorialPlay.current_step == 5) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshipyard":
				if (currentTutorialPlay.tutorial_name == "shipyard" && currentTutorialPlay.current_step == 3) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshipbuild":
				if (currentTutorialPlay.tutorial_name == "shipyard" && currentTutorialPlay.current_step == 4) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshipbuildmax":
				if (currentTutorialPlay.tutorial_name == "shipyard" && currentTutorialPlay.current_step == 7) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshippanel":
				if (currentTutorialPlay.tutorial_name == "shipyard" && currentTutorialPlay.current_step == 9) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshipinfo":
				if (currentTutorialPlay.tutorial_name == "shipyard") {
					if (currentTutorialPlay.current_step == 10 || currentTutorialPlay.current_step == 11) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				break;
			case "clickshipskillinfo":
				if (currentTutorialPlay.tutorial_name == "shipyard" && currentTutorialPlay.current_step == 12) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshiptype":
				if (currentTutorialPlay.tutorial_name == "shipyard" && currentTutorialPlay.current_step == 14) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshipyardexit":
				if (currentTutorialPlay.tutorial_name == "shipyard" && currentTutorialPlay.current_step == 17) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickmission":
				if (currentTutorialPlay.tutorial_name == "controlcenter"&& currentTutorialPlay.current_step == 3) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshield":
				if (currentTutorialPlay.tutorial_name == "adjutantintro"&& currentTutorialPlay.current_step == 4 ) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshop":
				if (currentTutorialPlay.tutorial_name == "adjutantintro") {
					if (currentTutorialPlay.current_step == 8) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				else if (currentTutorialPlay.tutorial_name == "defenseunit"&& currentTutorialPlay.current_step == 2 ) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshopdefense":
				if (currentTutorialPlay.tutorial_name == "adjutantintro") {
					if (currentTutorialPlay.current_step == 9) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				else if (currentTutorialPlay.tutorial_name == "defenseunit"&& currentTutorialPlay.current_step == 3 ) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickshopdefensebuy":
				if (currentTutorialPlay.tutorial_name == "adjutantintro") {
					if (currentTutorialPlay.current_step == 13 && param == 204) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				else if (currentTutorialPlay.tutorial_name == "defenseunit"&& currentTutorialPlay.current_step == 4 && param == 303) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickfirstattack":
				if (currentTutorialPlay.tutorial_name == "firstattack"&& currentTutorialPlay.current_step == 3 ) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			// Steps 6, 8 and 10 each wait for a specific ship id (102, 106, 103); steps 7 and 9
			// below wait for fleet slots 2 and 3, the anchors UpdateTutorial picks for them.
			case "firstattackshipmax":
				if (currentTutorialPlay.tutorial_name == "firstattack") {
					if (currentTutorialPlay.current_step == 6 && param == 102) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
					else if (currentTutorialPlay.current_step == 8 && param == 106) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
					else if (currentTutorialPlay.current_step == 10 && param == 103) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}					
				}
				break;
			case "firstattackselectslot":
				if (currentTutorialPlay.tutorial_name == "firstattack") {
					if (currentTutorialPlay.current_step == 7 && param == 2) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
					else if (currentTutorialPlay.current_step == 9 && param == 3) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				break;
			// clickmessage advances step 2 of three message-based tutorials.
			case "clickmessage":
				if (currentTutorialPlay.tutorial_name == "resourcelack") {
					if (currentTutorialPlay.current_step == 2) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				else if (currentTutorialPlay.tutorial_name == "firstskillcard") {
					if (currentTutorialPlay.current_step == 2) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				else if (currentTutorialPlay.tutorial_name == "congratulationplayer5") {
					if (currentTutorialPlay.current_step == 2) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				break;
			case "clickmessagereward":
				// firstskillcard step 3 advances either on the reward click for message type 99 or
				// on leaving the message.
				if (currentTutorialPlay.tutorial_name == "firstskillcard" && currentTutorialPlay.current_step == 3 && param == 99) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickmessageexit":
				if (currentTutorialPlay.tutorial_name == "firstskillcard" && currentTutorialPlay.current_step == 3) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickquest":
				if (currentTutorialPlay.tutorial_name == "quest" && currentTutorialPlay.current_step == 3) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickrank":
				if (currentTutorialPlay.tutorial_name == "rank" && currentTutorialPlay.current_step == 2) {
					currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
					currentTutorialPlay.step_changed = true;
				}
				break;
			case "clickadjutant":
				if (currentTutorialPlay.tutorial_name == "firstskillcard") {
					if (currentTutorialPlay.current_step == 5) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				else if (currentTutorialPlay.tutorial_name == "equipskillcard") {
					if (currentTutorialPlay.current_step == 2) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				break;
			case "clickadjutantinfo":
				if (currentTutorialPlay.tutorial_name == "equipskillcard") {
					if (currentTutorialPlay.current_step == 3) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				break;
			case "clickadjutantskillcardslot":
				if (currentTutorialPlay.tutorial_name == "equipskillcard") {
					if (currentTutorialPlay.current_step == 4) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				break;
			case "clickskillcard":
				if (currentTutorialPlay.tutorial_name == "firstskillcard") {
					if (currentTutorialPlay.current_step == 6) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				break;
			case "clickadjutantconversation":
				if (currentTutorialPlay.tutorial_name == "firstskillcard") {
					if (currentTutorialPlay.current_step == 7) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				break;
			case "clickadjutantassign":
				if (currentTutorialPlay.tutorial_name == "firstskillcard") {
					if (currentTutorialPlay.current_step == 8) {
						currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
						currentTutorialPlay.step_changed = true;
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Advances the current advice by one substep. At step 2, debris and attacknoship advice pan
	/// (strength 2) to the first unit with unitid 9997 or 1007 and anchor there; otherwise the
	/// anchor from an earlier step is reused.
	/// </summary>
	public override void ShowNextAdvice()
	{
		if (current_advice_name != null) {
			current_advice_step = current_advice_step + 1;
			
			if (current_advice_name == "debris" && current_advice_step == 2) {
				DefenseSpaceObject[] cList = space.GetComponentsInChildren<DefenseSpaceObject>();
				for (int j = 0, jmax = cList.Length; j < jmax; j++){
					if (cList[j].unitid == 9997) {
						MoveFocus(cList[j].transform.localPosition, 2f);
						adviceParentTransform = cList[j].transform;
						break;
					}
				}
			}
			else if (current_advice_name == "attacknoship" && current_advice_step == 2) {
				DefenseSpaceObject[] cList = space.GetComponentsInChildren<DefenseSpaceObject>();
				for (int j = 0, jmax = cList.Length; j < jmax; j++){
					if (cList[j].unitid == 1007) {
						MoveFocus(cList[j].transform.localPosition, 2f);
						adviceParentTransform = cList[j].transform;
						break;
					}
				}
			}

			
			ShowAdviceStep(current_advice_name, current_advice_step, adviceParentTransform);
		}
	}
	
	/// <summary>
	/// Every advice shown from this scene claims the message slot, which Update releases once the
	/// advice name is null.
	/// </summary>
	public override void ShowAdviceStep(string advicename, int substep_id, Transform parentTransform)
	{
		base.ShowAdviceStep(advicename, substep_id, parentTransform);
		popupMessageState = "advice";
	}

	/// <summary>
	/// Handles replies to requests sent from this scene; unknown orders go to the base class. A
	/// positive ret means success in every branch.
	/// </summary>
	public override void ProcessNetworkMessage(string order, JSONNode data)
    {
		switch (order)
		{
            // Both placement replies carry the same payload: server time, user, unit and defense
            // data are applied, the scene refreshes, the shop or storage popup closes, and the
            // view focuses on the unit number given in the reply.
            case "add_new_defense_unit":
            case "install_storage_item":
                if (data["ret"].AsInt > 0)
                {
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateUnitInfo(data["unitdata"]);
					GenericSingleton<UserInfo>.Instance.UpdateDefenseInfo(data["defensedata"]);
					
					// The refresh goes through UIManager.sceneBase rather than calling Refresh on
					// this object directly.
					UIManager.Instance.sceneBase.Refresh(false);
					
					if (order == "add_new_defense_unit") {
						GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", false);
						if (popup != null && popup.activeInHierarchy) {
							popup.GetComponent<PopupShop>().OnClose();
						}
					}
					else if (order == "install_storage_item") {
						GameObject popup = UIManager.Instance.GetInstantPanelPopup("UI", "StoragePopup", false);
						if (popup != null && popup.activeInHierarchy) {
							popup.GetComponent<StoragePopup>().OnClose();
						}
					}
					
					FocusDefenseUnit(data["focus_unitno"].AsInt, true);
                }
                else
                {
					// Failure restores the UI through NetworkFailCallback; 0 is silent, known
					// codes show a two-second message and any other code goes to ShowError.
					UIManager.Instance.sceneBase.NetworkFailCallback();
					
					switch (data["ret"].AsInt)
					{
					case 0:
						break;
					case -1:
						UIManager.Instance.ShowInstantMessage("잘못된 위치입니다.", 2);
						break;
					case -7:
						UIManager.Instance.ShowInstantMessage("건설로봇이 부족합니다.\n"
							+ "[로봇관리소]를 업그레이드하거나 건설 작업을 즉시 완료하세요.", 2);
						break;
					case -8:
						UIManager.Instance.ShowInstantMessage("위성을 꺼낼 수 없습니다.\n"
							+ "방어 위성 인구수를 초과합니다.", 2);
						break;
					case -100:
						UIManager.Instance.ShowInstantMessage("유닛의 개수 제한에 도달하였습니다.", 2);
						break;
					case -101:
						UIManager.Instance.ShowInstantMessage("위성 인구수를 초과합니다.", 2);
						break;
					case -102:
						UIManager.Instance.ShowInstantMessage("방어 유닛이 너무 많습니다.\n"
							+ "설치할 수 있는 방어 유닛의 총 개수를 초과하였습니다.", 2);
						break;
					default:
						UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
						break;
					}
                }
                break;
            // A granted first reward unlocks resourcelack steps 1-2; a refusal clears that
            // tutorial so it is not attempted again.
            case "get_first_reward":
                if (data["ret"].AsInt > 0)
                {
					first_reward_show = true;
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					Refresh(false);
                }
                else
                {
					SetTutorialCleared("resourcelack", true);
                }
                break;
            // Either way firstskillcardcleared becomes true, which unlocks equipskillcard, quest,
            // rank and check_recommend; a refusal also clears firstskillcard itself.
            case "get_first_skillcard":
                if (data["ret"].AsInt > 0)
                {
					first_skillcard_show = true;
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					Refresh(false);
					SetTutorialCondition("firstskillcardcleared", "true");
                }
                else
                {
					SetTutorialCleared("firstskillcard", true);
					SetTutorialCondition("firstskillcardcleared", "true");
				}
                break;
            // A granted reward unlocks congratulationplayer5 steps 1-2; a refusal clears that
            // tutorial.
            case "get_congratulation_reward":
                if (data["ret"].AsInt > 0)
                {
					congratulation_player5_show = true;
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
					GenericSingleton<UserInfo>.Instance.UpdateUserInfo(data["userdata"]);
					Refresh(false);
                }
                else
                {
					SetTutorialCleared("congratulationplayer5", true);
                }
                break;
            // Negative results clear check_recommend; a zero result leaves it in place, but
            // event_recommender_request stays set, so the request is not sent again from this
            // scene object.
            case "get_event_recommender":
                if (data["ret"].AsInt > 0)
                {
					event_recommender_show = true;
                }
                else
                {
					int result = data["ret"].AsInt;
					if (result < 0) {
						SetTutorialCleared("check_recommend", true);
					}
					else {
						// 서버와의 통신 오류로 다음 번에 시도한다.
					}
                }
                break;
            // Reply to OnClickSetRecommendBtnOk. Success and codes -1, -4 and -10 close the input
            // popup and clear check_recommend; -2, -3 and -11 only show a message and leave the
            // popup open for another nickname.
            case "set_event_recommender":
                if (data["ret"].AsInt > 0)
                {
					GameObject inputPopup = UIManager.Instance.GetInstantPanelPopup("UI", "RecommenderInputPopup", false);
					if (inputPopup != null && inputPopup.activeInHierarchy) {
						Destroy(inputPopup);
					}
					UIManager.Instance.ShowInstantMessage("추천인을 입력하였습니다.", 2);
					
					SetTutorialCleared("check_recommend", true);
                }
                else
                {
					int result = data["ret"].AsInt;
					if (result < 0) {
						if (result == -1) {
							GameObject inputPopup = UIManager.Instance.GetInstantPanelPopup("UI", "RecommenderInputPopup", false);
							if (inputPopup != null && inputPopup.activeInHierarchy) {
								Destroy(inputPopup);
							}
							UIManager.Instance.ShowInstantMessage("이미 추천인을 입력하였습니다.", 2);
							
							SetTutorialCleared("check_recommend", true);
						}
						else if (result == -2) {
							UIManager.Instance.ShowInstantMessage("추천인을 찾을 수 없습니다. 닉네임을 다시 입력하세요.", 2);
						}
						else if (result == -3) {
							UIManager.Instance.ShowInstantMessage("자기 자신은 추천할 수 없습니다. 친구들에게 추천인 등록을 요청해보세요.", 2);
						}
						else if (result == -4) {
							GameObject inputPopup = UIManager.Instance.GetInstantPanelPopup("UI", "RecommenderInputPopup", false);
							if (inputPopup != null && inputPopup.activeInHierarchy) {
								Destroy(inputPopup);
							}
							UIManager.Instance.ShowInstantMessage("이벤트 기간내에 가입한 플레이어만 추천인을 입력할 수 있습니다.", 2);
							
							SetTutorialCleared("check_recommend", true);
						}
						else if (result == -10) {
							GameObject inputPopup = UIManager.Instance.GetInstantPanelPopup("UI", "RecommenderInputPopup", false);
							if (inputPopup != null && inputPopup.activeInHierarchy) {
								Destroy(inputPopup);
							}
							UIManager.Instance.ShowInstantMessage("이벤트 기간이 아닙니다.", 2);
							
							SetTutorialCleared("check_recommend", true);
						}
						else if (result == -11) {
							UIManager.Instance.ShowInstantMessage("닉네임을 입력해주세요.", 2);
						}
					}
					else {
						// 서버와의 통신 오류로 다음 번에 시도한다.
					}
				}
                break;
            // Stores empire membership and notification counts; the new-count display refreshes
            // only for empire members.
            case "get_empire_status":
                if (data["ret"].AsInt > 0)
                {
					GenericSingleton<UserInfo>.Instance.empireno = data["empireno"].AsLong;
					GenericSingleton<UserInfo>.Instance.notify_newbie = data["notify_newbie"].AsInt;
					GenericSingleton<UserInfo>.Instance.notify_applyer = data["notify_applyer"].AsInt;
					GenericSingleton<UserInfo>.Instance.notify_message = data["notify_message"].AsInt;
					GenericSingleton<UserInfo>.Instance.notify_explore = data["notify_explore"].AsInt;
					
					if (GenericSingleton<UserInfo>.Instance.empireno > 0) {
						RefreshNewCount();
					}
				}
				break;
			// Loads the explore map into GameManager and reloads the Defense scene after ending
			// this one.
			case "get_explore_map_data":
				if (data["ret"].AsInt > 0) {
					GameManager.Instance.mapEditorBattleId = data["battleid"].AsInt;
					GameManager.Instance.LoadExploreMapData(data["mapdata"]);

					GameManager.Instance.Log("Change scene immediatly : Defense");
			        UIManager.Instance.sceneBase.OnEndScene("Defense");
			        Application.LoadLevel("Defense"); // don't use GameManager.Instance.ChangeScene
				}
				else {
					UIManager.Instance.sceneBase.ShowError(data["ret"].AsInt);
				}
				break;
			// A positive shield end time is converted to client time and 0 stored for none, then
			// the view refreshes.
			case "get_shield_status":
                if (data["ret"].AsInt > 0)
                {
					if (data["shieldtime"].AsInt > 0) {
						GenericSingleton<UserInfo>.Instance.shieldtime = GameManager.Instance.ServerTimeToClientTime(data["shieldtime"].AsInt);
					}
					else {
						GenericSingleton<UserInfo>.Instance.shieldtime = 0;
					}

					Refresh(false);
				}
				break;

            default:
				base.ProcessNetworkMessage(order, data);
            	break;
        }
    }

	/// <summary>
	/// Callback from the recommender input popup with the typed nickname; the reply is handled as
	/// set_event_recommender.
	/// </summary>
	public void OnClickSetRecommendBtnOk(string _msg)
    {
		WWWForm form = new WWWForm();
		form.AddField("nickname", _msg);
		NetworkManager.Instance.SendPacketToGameServer(this, "set_event_recommender", form, true);
	}
}
