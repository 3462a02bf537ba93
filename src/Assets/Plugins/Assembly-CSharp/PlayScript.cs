/*
 * Runs the battle scene for a live attack, a watched or replayed battle, or a tutorial replay, and
 * mirrors a battle-simulation server's state onto scene objects. OnStart builds the UI and sends
 * the first request; ProcessNetworkMessage handles each reply and sets a chain of boolean phase
 * flags that Update reads every frame: bundle loading, viewing the defender base, choosing warp
 * points, loading ship data, warping in, starting the battle, then syncing about twice a second.
 * Attacker, defender and neutral objects sit in three dictionaries keyed by unit number, and each
 * sync reply rewrites their status and drives the skill objects. Shared state in the PlayInfo
 * singleton (timing, control rights, replay, explore and tutorial modes) decides most branches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Derives from SceneBase and overrides its network handler, tutorial hooks, failure callback and
/// OnEndScene; any order this class does not handle is passed to the base handler.
/// </summary>
public class PlayScript : SceneBase
{
	/// <summary>
	/// Parent for every unit, link line, controller and skill object made here. Its local
	/// coordinates are the positions sent to and received from the server. Its TrailPanel child
	/// holds the cached explosions.
	/// </summary>
	public GameObject space;
	/// <summary>
	/// Created once in OnStart. The skill panel and resource label fields below are copied from it
	/// right after it is initialised.
	/// </summary>
	PlayUI mUI;

	/// <summary>
	/// Units keyed by unit number. Sync replies send owner type 1 here, 2 to the defense dictionary
	/// and 3 to the neutral one. Attacker keys come from SetFormation's running counter, and
	/// defender keys come from the setup data.
	/// </summary>
	public Dictionary<int, PlaySpaceObject> attackerPlaySpaceObjects = new Dictionary<int, PlaySpaceObject>();
	public Dictionary<int, PlaySpaceObject> defensePlaySpaceObjects = new Dictionary<int, PlaySpaceObject>();
	public Dictionary<int, PlaySpaceObject> neutralPlaySpaceObjects = new Dictionary<int, PlaySpaceObject>();
	
	/// <summary>
	/// Centers of subformation 1 and 2 in space-local coordinates. SetFormation lays out slots
	/// around them, and StartBattle sends them rounded to the server. A new battle takes them from
	/// the player's taps; a resumed one takes them from PlayInfo.
	/// </summary>
	Vector3 attacker_base_pos1 = new Vector3(0, 0, 0);
	Vector3 attacker_base_pos2 = new Vector3(0, 0, 0);

	/// <summary>
	/// Deferred camera command read by Update. It holds a step name and the Time.time after which
	/// the step runs; a timer of 0 runs it on the next frame. Each handled step clears both values.
	/// </summary>
	float nextStepTimer = 0.0f;
	string nextFocusStep = null;

	/// <summary>
	/// Line objects drawn between linked formation slots. PrepareFormation destroys them and
	/// LinkFormation creates them again after the first sync.
	/// </summary>
	public List<PlaySpaceFormationLink> playSpaceFormationLinks = new List<PlaySpaceFormationLink>();
	/// <summary>
	/// Request guards. want_to_exit, want_to_search and want_to_start_battle keep EndBattle from
	/// sending while another request is pending. will_exit stops the whole Update phase chain once
	/// the scene is leaving.
	/// </summary>
	bool want_to_exit = false;
	bool will_exit = false;
	/// <summary>
	/// While this is set, Update counts wait_to_result_timer down and asks for the battle result
	/// each time the timer drops below zero. It then adds 0.5 s back, so polling repeats about
	/// twice a second until a reply sets will_exit.
	/// </summary>
	bool wait_to_result = false;
	float wait_to_result_timer = 0.5f;
	bool want_to_search = false;
	bool want_to_start_battle = false;
	/// <summary>
	/// Set by the retry popup. Update reloads the Play scene once Time.time passes
	/// want_to_reload_timer.
	/// </summary>
	bool want_to_reload = false;
	float want_to_reload_timer = 0.0f;

	/// <summary>
	/// Result kept back during the first-attack tutorial; tutorial step 15 shows it and then clears
	/// it.
	/// </summary>
	JSONNode resultdata;

	/// <summary>
	/// One controller per subformation, created on demand in PrepareController. A controller stays
	/// null when its subformation has no ships, so every use of these fields checks for null.
	/// </summary>
	public PlaySpaceFormationController playSpaceFormationController1;
	public PlaySpaceFormationController playSpaceFormationController2;

	/// <summary>
	/// Skill objects keyed by the action id the server uses. Adjutant skills take keys 1, 2 and so
	/// on, and the tactical skill takes 101. Auto battle looks up per-unit keys of (owner_type *
	/// 1000 + unitno) * 100.
	/// </summary>
	public Dictionary<int, SkillObject> skillObjects = new Dictionary<int, SkillObject>();

    public PlayUISkillPanel playUISkillPanel;

    /// <summary>
    /// Floating resource counters copied from the UI. Update rewrites them whenever a repository
    /// reports stolen amounts.
    /// </summary>
    public SpaceFloatingResourceLabel attackerCrystal;
    public SpaceFloatingResourceLabel attackerGas;
    public SpaceFloatingResourceLabel attackerAntimatter;
    public SpaceFloatingResourceLabel defenderCrystal;
    public SpaceFloatingResourceLabel defenderGas;
    public SpaceFloatingResourceLabel defenderAntimatter;

    /// <summary>
    /// Sets up effects, the UI and the auto-battle state, then sends the first network request.
    /// From there the reply handlers in ProcessNetworkMessage move the scene forward.
    /// </summary>
    protected override void OnStart()
    {
        GameManager.Instance.isVisitMode = false;

        // For the first-attack tutorial, the play tutorial starts here, and its cleared flag is
        // written as false if it is not already cleared.
        if (GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack)
        {
            this.InitTutorial("play");

            if (!UIManager.Instance.sceneBase.GetTutorialCleared("play"))
                UIManager.Instance.sceneBase.SetTutorialCleared("play", false);
        }
        InitShipVoiceSound();

        // Explosions are parented to the TrailPanel child, which is moved onto the Particle layer.
        GameObject spacehitEffectParent = space.transform.Find("TrailPanel").gameObject;
        spacehitEffectParent.layer = LayerMask.NameToLayer("Particle"); 

        GameObject exp;

        // Five Boom and five BoomBig effects are created up front and hidden through
        // HideForCaching, so their creation happens during loading and not when the first hits
        // land.
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "Boom", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "Boom", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "Boom", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "Boom", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "Boom", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomBig", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomBig", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomBig", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomBig", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
        exp = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomBig", spacehitEffectParent);
        exp.GetComponent<ExplosionBoom>().HideForCaching();
	
        // mUI is null on a fresh scene, so the UI, the auto-battle setting and the label
        // references are set up only once.
        if (mUI == null)
        {
            //Get Auto Battle Option
            if (GameManager.Instance.optionSaveAutoBattle)
            {
                int AutoBattleOn = 0;
                string keyname = "AutoBattle";
                if (PlayerPrefs.HasKey(keyname))
                {
                    AutoBattleOn = PlayerPrefs.GetInt(keyname);
                }
                if (AutoBattleOn == 0)
                    isAutoBattle = false;
                else
                    isAutoBattle = true;
            }
            else
            {
                isAutoBattle = false;
            }

            // The UI prefab is created under this object and renamed UI. Init receives this scene,
            // and then the skill panel and the six resource labels are read from the UI.
            mUI = ResourceManager.Instance.CreateObject("UI", "PlayUI", gameObject).GetComponent<PlayUI>();
            mUI.name = "UI";
            mUI.Init(this);
            playUISkillPanel = mUI.playUISkillPanel;
            attackerCrystal = mUI.attackerCrystal;
            attackerGas = mUI.attackerGas;
            attackerAntimatter = mUI.attackerAntimatter;
            defenderCrystal = mUI.defenderCrystal;
            defenderGas = mUI.defenderGas;
            defenderAntimatter = mUI.defenderAntimatter;

            // In a tutorial replay the whole play UI stays hidden.
            if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
                mUI.gameObject.SetActive(false);
        }

        // A live battle first asks the login server for the battle number and the simulation
        // server address. A replay already has its warsimno and goes straight to the setup
        // request. A replay whose warsimno is 0 sends nothing.
        if (!GenericSingleton<PlayInfo>.Instance.replay_mode)
        {
            NetworkManager.Instance.SendPacketToLoginServer(this, "get_warsim_info", null);
        }
        else
        {
            if (GenericSingleton<PlayInfo>.Instance.warsimno != 0)
            {
                var post_data = new WWWForm();
                post_data.AddField("warsimno", GenericSingleton<PlayInfo>.Instance.warsimno.ToString());

                NetworkManager.Instance.SendPacketToWarsimServer(this, "get_warsim_setup_multiplay_info", post_data);
            }
        }

        // Battle and sync state in PlayInfo is reset, so a new scene starts from tick 0 with no
        // first sync yet. Because synctime equals the current time, the first sync goes out as
        // soon as Update reaches the battle phase.
        GenericSingleton<PlayInfo>.Instance.battle_started = false;
        GenericSingleton<PlayInfo>.Instance.battle_ended = false;

        GenericSingleton<PlayInfo>.Instance.simulation_play = false;
        GenericSingleton<PlayInfo>.Instance.synctime = Time.time;
        GenericSingleton<PlayInfo>.Instance.simtime = Time.time;
        GenericSingleton<PlayInfo>.Instance.server_timeid = 0;
        GenericSingleton<PlayInfo>.Instance.first_sync_ok = false;

        // The loading layout shows first; resumeSimulation is set again by the setup reply if a
        // battle is already running.
        SetUIForLoading();
        resumeSimulation = false;

        // Attackers get back the zoom that OnEndScene saved, explore missions reset the zoom to 1,
        // and other cases keep the current zoom.
        if (!GenericSingleton<PlayInfo>.Instance.explore_mission)
        {
            if (GenericSingleton<PlayInfo>.Instance.iam_attacking_now)
                GetComponent<TouchZoom>().SetZoom(GenericSingleton<PlayInfo>.Instance.last_zoom);
        }
        else
        {
            GetComponent<TouchZoom>().SetZoom(1.0f);
        }
    }

    /// <summary>
    /// LoadbundleData sets bundle_load_complete. bundle_load_start makes Update start that
    /// coroutine only once, and every later phase waits until loading completes.
    /// </summary>
    public bool bundle_load_complete = false;
    public bool bundle_load_start = false;
    
    /// <summary>
    /// Loads the shipyardskill asset bundle through ResourceManager's coroutine and raises
    /// bundle_load_complete when that nested coroutine ends.
    /// </summary>
    IEnumerator LoadbundleData()
    {
        yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile("shipyardskill"));
        bundle_load_complete = true;
    }

    /// <summary>
    /// Phase flags that Update checks in order. loading_complete means setup arrived,
    /// ready_complete means Ready was pressed, setformation_complete means all warp points are
    /// chosen, setformation_load_complete means ship data is loaded, followed by warp_complete and
    /// prepare_complete. The resume paths in ProcessNetworkMessage set several of them at once.
    /// </summary>
    public bool loading_complete = false;
    public bool ready_complete = false;
    public bool setformation_complete = false;
    public bool setformation_load_complete = false;
    public bool warp_complete = false;
    public bool prepare_complete = false;

    /// <summary>
    /// prepare_start makes Update launch CoAttackerWeaponLoading once. prepare_skill makes
    /// PrepareSkills do its work once. loading_weapon_ok lets Update start the warp timing.
    /// </summary>
    public bool prepare_start = false;
    public bool prepare_skill = false;
    bool loading_weapon_ok = false;

    /// <summary>
    /// True for each subformation that has at least one slot with a saved unit in PlayerPrefs.
    /// OnClickSubformationStartPosOk handles subformation 1 first, then 2.
    /// </summary>
    bool need_subformation1_start_pos = false;
    bool need_subformation2_start_pos = false;

    /// <summary>
    /// Set when a subformation's ships are loaded and waiting to warp. Update warps them out once
    /// the matching timer passes; the timer is set to Time.time + 2 at load.
    /// </summary>
    bool warp_outing_subformation1 = false;
    bool warp_outing_subformation2 = false;

    float warp_timer_subformation1 = 0.0f;
    float warp_timer_subformation2 = 0.0f;

    /// <summary>
    /// Time after the most recent warp-out at which the warp counts as complete; it is set 0.5 s
    /// after that warp-out.
    /// </summary>
    float warp_complete_timer = 0.0f;

    /// <summary>
    /// Pending times for the prompts that ask for the first and second warp point. A value of 0
    /// means no prompt is pending.
    /// </summary>
    float say_warp_pos_timer1 = 0.0f;
    float say_warp_pos_timer2 = 0.0f;

    /// <summary>
    /// The last tapped warp point in space-local coordinates. It is kept here while the
    /// confirmation popup is open.
    /// </summary>
    Vector3 attackerWarpSpaceLocalPos = Vector3.zero;

    /// <summary>
    /// Update starts this once all setup flags are set. It shows a loading animation, waits for
    /// ship data, builds each attacker's weapon cache one attacker per frame, then prepares skills
    /// and, for the commanding client, the controllers. Finally it sets loading_weapon_ok so the
    /// warp can proceed.
    /// </summary>
    IEnumerator CoAttackerWeaponLoading()
    {
        UIManager.Instance.StartLoadingAnimation();

        // Polls every frame until one of the ship loaders sets setformation_load_complete, so
        // weapon caches are built only after the ships have their real unit ids.
        while (!setformation_load_complete)
        {
            yield return new WaitForEndOfFrame();
        }


        // Replays wait an extra 1.5 s at this point.
        if (GenericSingleton<PlayInfo>.Instance.replay_mode)
        {
            yield return new WaitForSeconds(1.5f);
        }

        foreach(KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
        {
            kv.Value.PrepareWeaponCache();

            yield return new WaitForEndOfFrame();
        }

        PrepareSkills();

        // Formation controllers are built only on the client that commands the attack.
        if (GenericSingleton<PlayInfo>.Instance.i_have_control)
            PrepareController();

        loading_weapon_ok = true;

        UIManager.Instance.EndLoadingAnimation();
    }

    /// <summary>
    /// Each exit-warp stage runs once, as the server-announced termination tick gets close.
    /// </summary>
    bool attackerExitWarpPrepared = false;
    bool attackerExitWarpIn = false;

    /// <summary>
    /// One-shot camera moves for the tutorial replay. The first fires after tick 3 and the second
    /// after tick 30.
    /// </summary>
    bool tutorial_replay_focus_first = false;
    bool tutorial_replay_focus_second = false;

    /// <summary>
    /// Set when the setup reply finds a battle already running, for the commander or for someone
    /// watching.
    /// </summary>
    bool resumeSimulation = false;

    /// <summary>
    /// Fills the placeholder ships made by SetFormation with the composition the server recorded.
    /// The battle_* lists in PlayInfo are parallel, with index i describing one unit, and the unit
    /// number picks the placeholder. Units without a placeholder or a roster match are skipped. The
    /// coroutine yields one frame per ship and sets setformation_load_complete at the end.
    /// </summary>
    IEnumerator CoLoadFormationShipsForResume()
    {
        total_attacker_count = 0;

        PlaySpaceObject playSpaceObject = null;

        for (int i = 0; i < GenericSingleton<PlayInfo>.Instance.battle_subformation_nos.Count; ++i)
        {
            int subformation_no = GenericSingleton<PlayInfo>.Instance.battle_subformation_nos[i];
            int slot_no = GenericSingleton<PlayInfo>.Instance.battle_slot_nos[i];
            int unitno = GenericSingleton<PlayInfo>.Instance.battle_unit_nos[i];
            int unitid = GenericSingleton<PlayInfo>.Instance.battle_unit_ids[i];
            int unitcount = GenericSingleton<PlayInfo>.Instance.battle_unit_counts[i];

            // Slots with a unit id or count of 0 are empty and are skipped.
            if (unitid > 0 && unitcount > 0)
            {
                // Level and specialization come from the attacker roster. Only its first 10
                // entries are searched for the unit id, and a unit not found there is not loaded.
                int find_attacker_index = -1;
                for (int idx = 0; idx < 10; ++idx)
                {
                    if (GenericSingleton<PlayInfo>.Instance.attacker_unit_ids[idx] == unitid)
                    {
                        find_attacker_index = idx;
                        break;
                    }
                }

                if (find_attacker_index >= 0)
                {
                    var specialization_id = GenericSingleton<PlayInfo>.Instance.attacker_unit_specialization_ids[find_attacker_index];
                    var unitlevel = GenericSingleton<PlayInfo>.Instance.attacker_unit_levels[find_attacker_index];

                    if (attackerPlaySpaceObjects.ContainsKey(unitno))
                    {
                        playSpaceObject = attackerPlaySpaceObjects[unitno];
                        if (playSpaceObject != null)
                        {
                            // Before the warp, the ship is placed at x − 200, y + 150 and told to
                            // warp to its slot; for example, slot (300, 100) starts at (100, 250).
                            // Once warp_complete is set, the ship is placed directly on its slot.
                            if (!warp_complete)
                            {
                                int x = playSpaceObject.posx - 200;
                                int y = playSpaceObject.posy + 150;

                                Vector3 spaceLocalWarpPos = new Vector3(playSpaceObject.posx, playSpaceObject.posy, 0);

                                playSpaceObject.Init(1, unitno, unitid, unitcount, unitlevel, specialization_id, x, y, true);
                                playSpaceObject.PrepareWarp(spaceLocalWarpPos, true);
                            }
                            else
                            {
                                int x = playSpaceObject.posx;
                                int y = playSpaceObject.posy;

                                playSpaceObject.Init(1, unitno, unitid, unitcount, unitlevel, specialization_id, x, y, true);
                            }
                            // Counts ships, not slots; for example, two slots holding 5 and 3
                            // ships add 8.
                            total_attacker_count += unitcount;
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
            }
        }

        // In a replay this releases CoAttackerWeaponLoading. The live resume path sets
        // prepare_complete at once, so that coroutine never starts there.
        setformation_load_complete = true;      
    }

    /// <summary>
    /// Loads one subformation for a new battle. For each formation slot that has a placeholder from
    /// SetFormation, it reads the unit id and count the player saved in PlayerPrefs, looks up level
    /// and specialization in the attacker roster, and starts the warp-in. It does nothing if the
    /// formation id is unknown.
    /// </summary>
    IEnumerator CoLoadFormationShipsForStartBattle(int subformation)
    {
        if (GameManager.Instance.formationInfos.ContainsKey(GenericSingleton<PlayInfo>.Instance.battle_formationid))
        {
            FormationInfo formationInfo = GameManager.Instance.formationInfos[GenericSingleton<PlayInfo>.Instance.battle_formationid];

            int _unitid = 0;
            int _unitcount = 0;
            var unitlevel = 0;
            var specialization_id = 0;

            PlaySpaceObject playSpaceObject = null;

            string unitidkey;
            string unitcountkey;

            // The subformation 1 and 2 branches differ only in the subformation number and in when
            // setformation_load_complete is raised.
            if (subformation == 1)
            {
                for (int i = 0, imax = formationInfo.subFormation1Slots.Count; i < imax; ++i)
                {
                    FormationInfo.Slot slot = formationInfo.subFormation1Slots[i];

                    playSpaceObject = GetPlaySpaceObjectByFormationSlotId(1, slot.slotid);

                    if (playSpaceObject != null)
                    {
                        // The keys follow SubFormation{n}_Slot{s}_UnitId and _UnitCount. Both keys
                        // must exist, and both values must be above 0, for the slot to be loaded.
                        unitidkey = string.Format("SubFormation{0}_Slot{1}_UnitId", 1, slot.slotid);
                        unitcountkey = string.Format("SubFormation{0}_Slot{1}_UnitCount", 1, slot.slotid);

                        if (PlayerPrefs.HasKey(unitidkey) && PlayerPrefs.HasKey(unitcountkey))
                        {
                            _unitid = PlayerPrefs.GetInt(unitidkey);
                            _unitcount = PlayerPrefs.GetInt(unitcountkey);

                            if (_unitid > 0 && _unitcount > 0)
                            {
                                int find_attacker_index = -1;
                                for (int idx = 0; idx < 10; ++idx)
                                {
                                    if (GenericSingleton<PlayInfo>.Instance.attacker_unit_ids[idx] == _unitid)
                                    {
                                        find_attacker_index = idx;
                                        break;
                                    }
                                }

                                if (find_attacker_index >= 0)
                                {

                                    specialization_id = GenericSingleton<PlayInfo>.Instance.attacker_unit_specialization_ids[find_attacker_index];
                                    unitlevel = GenericSingleton<PlayInfo>.Instance.attacker_unit_levels[find_attacker_index];


                                    // Same start offset as the resume path: x − 200, y + 150, with
                                    // the warp ending on the slot.
                                    int x = playSpaceObject.posx - 200;
                                    int y = playSpaceObject.posy + 150;

                                    Vector3 spaceLocalWarpPos = new Vector3(playSpaceObject.posx, playSpaceObject.posy, 0);

                                    playSpaceObject.Init(1, playSpaceObject.unitno, _unitid, _unitcount, unitlevel, specialization_id, x, y, true);
                                    playSpaceObject.PrepareWarp(spaceLocalWarpPos, true);
                                    total_attacker_count += _unitcount;
                                    yield return new WaitForEndOfFrame();
                                }
                            }
                        }
                    }
                }

                // Schedules the warp-out for 2 s from now. Loading is complete at this point
                // unless a second subformation still needs its warp point; in that case the
                // subformation 2 run raises the flag.
                warp_outing_subformation1 = true;
                warp_timer_subformation1 = Time.time + 2.0f;
                if (!need_subformation2_start_pos)
                    setformation_load_complete = true;
            }
            else if (subformation == 2)
            {
                for (int i = 0, imax = formationInfo.subFormation2Slots.Count; i < imax; ++i)
                {
                    FormationInfo.Slot slot = formationInfo.subFormation2Slots[i];

                    playSpaceObject = GetPlaySpaceObjectByFormationSlotId(2, slot.slotid);

                    if (playSpaceObject != null)
                    {
                        unitidkey = string.Format("SubFormation{0}_Slot{1}_UnitId", 2, slot.slotid);
                        unitcountkey = string.Format("SubFormation{0}_Slot{1}_UnitCount", 2, slot.slotid);

                        if (PlayerPrefs.HasKey(unitidkey) && PlayerPrefs.HasKey(unitcountkey))
                        {
                            _unitid = PlayerPrefs.GetInt(unitidkey);
                            _unitcount = PlayerPrefs.GetInt(unitcountkey);

                            if (_unitid > 0 && _unitcount > 0)
                            {
                                int find_attacker_index = -1;
                                for (int idx = 0; idx < 10; ++idx)
                                {
                                    if (GenericSingleton<PlayInfo>.Instance.attacker_unit_ids[idx] == _unitid)
                                    {
                                        find_attacker_index = idx;
                                        break;
                                    }
                                }

                                if (find_attacker_index >= 0)
                                {
                                    specialization_id = GenericSingleton<PlayInfo>.Instance.attacker_unit_specialization_ids[find_attacker_index];
                                    unitlevel = GenericSingleton<PlayInfo>.Instance.attacker_unit_levels[find_attacker_index];


                                    int x = playSpaceObject.posx - 200;
                                    int y = playSpaceObject.posy + 150;

                                    Vector3 spaceLocalWarpPos = new Vector3(playSpaceObject.posx, playSpaceObject.posy, 0);

                                    playSpaceObject.Init(1, playSpaceObject.unitno, _unitid, _unitcount, unitlevel, specialization_id, x, y, true);
                                    playSpaceObject.PrepareWarp(spaceLocalWarpPos, true);

                                    total_attacker_count += _unitcount;
                                    yield return new WaitForEndOfFrame();
                                }
                            }
                        }
                    }
                }

                // Subformation 2 is always loaded last, so this branch raises
                // setformation_load_complete unconditionally.
                warp_outing_subformation2 = true;
                warp_timer_subformation2 = Time.time + 2.0f;
                setformation_load_complete = true;
            }
        }
    }


    #region Update

    /// <summary>
    /// Runs the scene's phase machine every frame. Only one branch of the first chain runs: result
    /// polling, scene reload, bundle loading, or, once setup, Ready and the warp points are done,
    /// preparation followed by the live battle. Stolen-resource labels, warp prompts, tutorial
    /// replay camera moves and queued focus steps are handled after that chain.
    /// </summary>
    void Update()
    {
        // Tutorial steps are advanced first, but only while some tutorial is registered.
        if (tutorialPlayList.Count > 0)
            UpdateTutorial();

        // Once will_exit is set, nothing in the chain runs, so no further requests go out while
        // the scene is leaving.
        if (!will_exit)
        {
            if (wait_to_result)
            {
                // The timer starts at 0.5, so the first result request is sent half a second after
                // polling begins.
                if (wait_to_result_timer > 0.0f)
                {
                    wait_to_result_timer -= Time.deltaTime;
                    if (wait_to_result_timer < 0.0f)
                    {
                        wait_to_result_timer += 0.5f;

                        var post_data = new WWWForm();
                        post_data.AddField("warsimno", GenericSingleton<PlayInfo>.Instance.warsimno.ToString());
                        NetworkManager.Instance.SendPacketToWarsimServer(this, "get_warsim_result_multiplay_info", post_data, false);
                    }
                }
            }
            else if (want_to_reload)
            {
                // The timer is checked against Time.time; a value of 0 means no reload is pending.
                if (want_to_reload_timer > 0.0f && want_to_reload_timer < Time.time)
                {
                    want_to_reload = false;
                    want_to_reload_timer = 0.0f;
                    GameManager.Instance.ChangeScene("Play");
                }
            }
            else if (!bundle_load_complete)
            {
                if(!bundle_load_start)
                {
                    bundle_load_start = true;
                    StartCoroutine(LoadbundleData());
                }
            }
            else if (loading_complete && ready_complete && setformation_complete)
            {
                // Preparation: weapon loading starts once. After loading_weapon_ok, each waiting
                // subformation warps out once its timer passes.
                if (!prepare_complete)
                {
                    if (!prepare_start)
                    {
                        prepare_start = true;
                        StartCoroutine(CoAttackerWeaponLoading());
                    }

                    if (loading_weapon_ok)
                    {
                        if (warp_outing_subformation1)
                        {
                            if (warp_timer_subformation1 < Time.time)
                            {
                                warp_outing_subformation1 = false;
                                // Each warp-out pushes warp_complete_timer to 0.5 s after that
                                // moment, so the later of the two warp-outs decides when the warp
                                // ends.
                                warp_complete_timer = Time.time + 0.5f;

                                foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
                                {
                                    if (kv.Value.GetSubFormationId() == 1)
                                    {
                                        kv.Value.WarpOut();
                                    }
                                }
                            }
                        }

                        if (warp_outing_subformation2)
                        {
                            if (warp_timer_subformation2 < Time.time)
                            {
                                warp_outing_subformation2 = false;
                                warp_complete_timer = Time.time + 0.5f;

                                foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
                                {
                                    if (kv.Value.GetSubFormationId() == 2)
                                    {
                                        kv.Value.WarpOut();
                                    }
                                }
                            }
                        }

                        // warp_complete is set only when neither subformation is still waiting and
                        // 0.5 s have passed since the last warp-out. On the next frame,
                        // prepare_complete is set and StartBattle is sent if the battle has not
                        // started yet.
                        if (!warp_complete)
                        {
                            if (!warp_outing_subformation1 && !warp_outing_subformation2)
                            {
                                if (warp_complete_timer < Time.time)
                                {
                                    warp_complete = true;

                                    // 튜토리얼이 아닌 일반 상황에서만 
                                    if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
                                    {
                                        // A battle-start notice shows for 3 s, except in tutorial
                                        // replays.
                                        PlaySkillDescription skillDesc = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                                        skillDesc.gameObject.SetActive(true);
                                        skillDesc.Init("전투를 개시합니다!", 3.0f);
                                    }
                                }
                            }
                        }
                        else
                        {
                            prepare_complete = true;

                            if (!GenericSingleton<PlayInfo>.Instance.battle_started)
                                StartBattle();
                        }
                    }
                }
                else
                {
                    // Live phase: nothing runs while the battle is paused, and after battle_ended
                    // only replays keep syncing.
                    if (GenericSingleton<PlayInfo>.Instance.battle_started)
                    {
                        if (!GenericSingleton<PlayInfo>.Instance.battle_paused)
                        {
                            if (!GenericSingleton<PlayInfo>.Instance.battle_ended || GenericSingleton<PlayInfo>.Instance.replay_mode)
                            {
                                // Auto battle picks new targets at most once a second. For each
                                // subformation it takes the first attacker not marked destroyed
                                // whose own skill object has an action_end_tick below the current
                                // server tick, and uses that ship's position as the reference
                                // point. Owner 1 with unit 3 gives key (1000 + 3) * 100 = 100300.
                                if (isAutoBattle)
                                {
                                    if (autoBattleTimer < Time.time)
                                    {
                                        autoBattleTimer = Time.time + 1.0f;

                                        bool dirty_first = false;
                                        bool dirty_second = false;
                                        Vector3 attacker_first_pos = Vector3.zero;
                                        Vector3 attacker_second_pos = Vector3.zero;

                                        foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
                                        {
                                            if (!kv.Value.will_be_destroyed)
                                            {
                                                if ((kv.Value.attacker_sub_formation_id == 1 && !dirty_first) ||
                                                    (kv.Value.attacker_sub_formation_id == 2 && !dirty_second))
                                                {
                                                    // Attackers without a skill object under this key
                                                    // are never picked as a reference ship.
                                                    var skill_id_key = (kv.Value.owner_type * 1000 + kv.Value.unitno) * 100;
                                                    if (skillObjects.ContainsKey(skill_id_key))
                                                    {
                                                        if (skillObjects[skill_id_key].action_end_tick < GenericSingleton<PlayInfo>.Instance.server_timeid)
                                                        {
                                                            if (kv.Value.attacker_sub_formation_id == 1)
                                                            {
                                                                dirty_first = true;
                                                                attacker_first_pos = kv.Value.transform.localPosition;
                                                            }
                                                            else if (kv.Value.attacker_sub_formation_id == 2)
                                                            {
                                                                dirty_second = true;
                                                                attacker_second_pos = kv.Value.transform.localPosition;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Candidate targets are defenders not marked destroyed,
                                        // with alive == 1, possesion_type other than 1, and not
                                        // hidden by stealth.
                                        if (dirty_first || dirty_second)
                                        {
                                            var availableTarget = new List<PlaySpaceObject>();

                                            foreach (KeyValuePair<int, PlaySpaceObject> kv in defensePlaySpaceObjects)
                                            {
                                                if (!kv.Value.will_be_destroyed
                                                    && kv.Value.alive == 1
                                                    && kv.Value.possesion_type != 1
                                                    && kv.Value.stealth_alpha_state != SpaceObject.StealthAlphaState.Hidden)
                                                {
                                                    availableTarget.Add(kv.Value);
                                                }
                                            }

                                            // sortingPos is static and shared with SortByDistance,
                                            // so it is set just before each sort. After sorting,
                                            // the best target is at index 0.
                                            if (dirty_first && playSpaceFormationController1 != null && availableTarget.Count > 0)
                                            {
                                                //sort distance
                                                sortingPos = attacker_first_pos;
                                                availableTarget.Sort(SortByDistance);
                                                playSpaceFormationController1.SetTargetObject(availableTarget[0], true);
                                            }

                                            if (dirty_second && playSpaceFormationController2 != null && availableTarget.Count > 0)
                                            {
                                                //sort distance
                                                sortingPos = attacker_second_pos;
                                                availableTarget.Sort(SortByDistance);
                                                playSpaceFormationController2.SetTargetObject(availableTarget[0], true);
                                            }
                                        }
                                    }
                                }
                                
                                // synctime moves forward by 0.5 per request, so syncs go out about
                                // twice a second. The sync reply also nudges it toward the
                                // server's clock.
                                if (GenericSingleton<PlayInfo>.Instance.synctime < Time.time)
                                {   
                                    GenericSingleton<PlayInfo>.Instance.synctime += 0.5f;

                                    // The commanding client sends sync_attackunits with its
                                    // orders. Everyone else, replays included, sends sync_allunits
                                    // just to read the state.
                                    if (GenericSingleton<PlayInfo>.Instance.i_have_control)
                                    {
                                        var post_data = new WWWForm();
                                        post_data.AddField("warsimno", GenericSingleton<PlayInfo>.Instance.warsimno.ToString());

                                        // Orders are attached only after the first sync reply has
                                        // been applied. Until then, the request carries
                                        // first_sync_ok 0 and no orders.
                                        if (GenericSingleton<PlayInfo>.Instance.first_sync_ok)
                                        {
                                            int target_posx1 = 0;
                                            int target_posy1 = 0;
                                            int target_posx2 = 0;
                                            int target_posy2 = 0;

                                            int target_owner_type1 = 0;
                                            int target_owner_type2 = 0;

                                            int target_unitno1 = 0;
                                            int target_unitno2 = 0;

                                            string skilluses1 = string.Empty;
                                            string skilluses2 = string.Empty;

                                            // Defaults to 1 and becomes 2 when controller 2 is
                                            // selected, even if controller 1 is also selected.
                                            var selected_subformation = 1;

                                            if (playSpaceFormationController1 != null)
                                            {
                                                playSpaceFormationController1.GetTargetPos(out target_posx1, out target_posy1, out target_owner_type1, out target_unitno1);
                                                skilluses1 = playSpaceFormationController1.GetSkillUseData();
                                                if (playSpaceFormationController1.isSelected)
                                                    selected_subformation = 1;
                                            }
                                            if (playSpaceFormationController2 != null)
                                            {
                                                playSpaceFormationController2.GetTargetPos(out target_posx2, out target_posy2, out target_owner_type2, out target_unitno2);
                                                skilluses2 = playSpaceFormationController2.GetSkillUseData();
                                                if (playSpaceFormationController2.isSelected)
                                                    selected_subformation = 2;
                                            }


                                            // Skill fields default to 0 when no skill is in use,
                                            // so every field is posted in each orders request
                                            // whether a skill was used or not.
                                            int tactical_skill_use = 0;
                                            int tactical_skill_target_owner_type = 0;
                                            int tactical_skill_target_unitno = 0;
                                            int tactical_skill_target_posx = 0;
                                            int tactical_skill_target_posy = 0;

                                            if (playUISkillPanel != null && playUISkillPanel.IsTacticalActiveSkillUse())
                                            {
                                                tactical_skill_use = 1;
                                                tactical_skill_target_owner_type = playUISkillPanel.GetTacticalActiveSkillTargetOwnerType();
                                                tactical_skill_target_unitno = playUISkillPanel.GetTacticalActiveSkillTargetUnitNo();
                                                tactical_skill_target_posx = playUISkillPanel.GetTacticalActiveSkillTargetPosX();
                                                tactical_skill_target_posy = playUISkillPanel.GetTacticalActiveSkillTargetPosY();
                                            }

                                            int adjutant_skill_use1 = 0;
                                            int adjutant_skill_use2 = 0;
                                            int adjutant_skill_target_owner_type1 = 0;
                                            int adjutant_skill_target_owner_type2 = 0;
                                            int adjutant_skill_target_unitno1 = 0;
                                            int adjutant_skill_target_unitno2 = 0;
                                            int adjutant_skill_target_posx1 = 0;
                                            int adjutant_skill_target_posx2 = 0;
                                            int adjutant_skill_target_posy1 = 0;
                                            int adjutant_skill_target_posy2 = 0;
                                            
                                            // Slots 0 and 1 of the skill panel map to the two
                                            // adjutant skills, sent as the …1 and …2 fields.
                                            if (playUISkillPanel != null && playUISkillPanel.IsAdjutantActiveSkillUse(0))
                                            {
                                                adjutant_skill_use1 = 1;
                                                adjutant_skill_target_owner_type1 = playUISkillPanel.GetAdjutantActiveSkillTargetOwnerType(0);
                                                adjutant_skill_target_unitno1 = playUISkillPanel.GetAdjutantActiveSkillTargetUnitNo(0);
                                                adjutant_skill_target_posx1 = playUISkillPanel.GetAdjutantActiveSkillTargetPosX(0);
                                                adjutant_skill_target_posy1 = playUISkillPanel.GetAdjutantActiveSkillTargetPosY(0);
                                            }
                                            if (playUISkillPanel != null && playUISkillPanel.IsAdjutantActiveSkillUse(1))
                                            {
                                                adjutant_skill_use2 = 1;
                                                adjutant_skill_target_owner_type2 = playUISkillPanel.GetAdjutantActiveSkillTargetOwnerType(1);
                                                adjutant_skill_target_unitno2 = playUISkillPanel.GetAdjutantActiveSkillTargetUnitNo(1);
                                                adjutant_skill_target_posx2 = playUISkillPanel.GetAdjutantActiveSkillTargetPosX(1);
                                                adjutant_skill_target_posy2 = playUISkillPanel.GetAdjutantActiveSkillTargetPosY(1);
                                            }

                                            // FlushSkillUseData runs only after every pending
                                            // skill value has been read into the request.
                                            playUISkillPanel.FlushSkillUseData();

                                            post_data.AddField("target_posx1", target_posx1);
                                            post_data.AddField("target_posy1", target_posy1);
                                            post_data.AddField("target_posx2", target_posx2);
                                            post_data.AddField("target_posy2", target_posy2);

                                            post_data.AddField("target_owner_type1", target_owner_type1);
                                            post_data.AddField("target_owner_type2", target_owner_type2);

                                            post_data.AddField("target_unitno1", target_unitno1);
                                            post_data.AddField("target_unitno2", target_unitno2);

                                            post_data.AddField("skilluses1", skilluses1);
                                            post_data.AddField("skilluses2", skilluses2);

                                            post_data.AddField("adjutant_skill_use1", adjutant_skill_use1);
                                            post_data.AddField("adjutant_skill_use2", adjutant_skill_use2);
                                            post_data.AddField("adjutant_skill_target_owner_type1", adjutant_skill_target_owner_type1);
                                            post_data.AddField("adjutant_skill_target_owner_type2", adjutant_skill_target_owner_type2);
                                            post_data.AddField("adjutant_skill_target_unitno1", adjutant_skill_target_unitno1);
                                            post_data.AddField("adjutant_skill_target_unitno2", adjutant_skill_target_unitno2);
                                            post_data.AddField("adjutant_skill_target_posx1", adjutant_skill_target_posx1);
                                            post_data.AddField("adjutant_skill_target_posx2", adjutant_skill_target_posx2);
                                            post_data.AddField("adjutant_skill_target_posy1", adjutant_skill_target_posy1);
                                            post_data.AddField("adjutant_skill_target_posy2", adjutant_skill_target_posy2);

                                            post_data.AddField("tactical_skill_use", tactical_skill_use);
                                            post_data.AddField("tactical_skill_target_owner_type", tactical_skill_target_owner_type);
                                            post_data.AddField("tactical_skill_target_unitno", tactical_skill_target_unitno);
                                            post_data.AddField("tactical_skill_target_posx", tactical_skill_target_posx);
                                            post_data.AddField("tactical_skill_target_posy", tactical_skill_target_posy);

                                            post_data.AddField("selected_subformation", selected_subformation);

                                            post_data.AddField("first_sync_ok", 1);
                                        }
                                        else
                                        {
                                            post_data.AddField("first_sync_ok", 0);
                                        }

                                        NetworkManager.Instance.SendPacketToWarsimServer(this, "sync_attackunits", post_data, false);
                                    }
                                    else
                                    {
                                        var post_data = new WWWForm();
                                        post_data.AddField("warsimno", GenericSingleton<PlayInfo>.Instance.warsimno.ToString());

                                        // Replays ask for the tick after the last one applied,
                                        // stepping through the recording one tick per request.
                                        if (GenericSingleton<PlayInfo>.Instance.replay_mode)
                                        {
                                            post_data.AddField("replay_next_timeid", (GenericSingleton<PlayInfo>.Instance.server_timeid + 1).ToString());
                                        }

                                        NetworkManager.Instance.SendPacketToWarsimServer(this, "sync_allunits", post_data, false);
                                    }
                                }


                                // end_battle sets want_to_terminate to the current tick + 6.
                                // Attackers still alive prepare an exit warp to +500 on x and y
                                // from where they stand once the tick reaches terminate − 6, and
                                // warp once it reaches terminate − 1. For example, ending at tick
                                // 40 gives 46, with preparation at 40 and the warp at 45.
                                if (GenericSingleton<PlayInfo>.Instance.want_to_terminate > 0)
                                {
                                    if (GenericSingleton<PlayInfo>.Instance.want_to_terminate - 6 <= GenericSingleton<PlayInfo>.Instance.server_timeid)
                                    {
                                        if (!attackerExitWarpPrepared)
                                        {
                                            attackerExitWarpPrepared = true;

                                            foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
                                            {
                                                if (kv.Value.alive > 0)
                                                {
                                                    kv.Value.PrepareWarp(kv.Value.transform.localPosition + new Vector3(500, 500, 0), false);
                                                }
                                            }
                                        }
                                    }

                                    if (GenericSingleton<PlayInfo>.Instance.want_to_terminate - 1 <= GenericSingleton<PlayInfo>.Instance.server_timeid)
                                    {
                                        if (!attackerExitWarpIn)
                                        {
                                            attackerExitWarpIn = true;

                                            foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
                                            {
                                                if (kv.Value.alive > 0)
                                                {
                                                    kv.Value.WarpIn();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // The stolen totals in each repository are summed. The defender label shows its base
        // amount minus the sum and the attacker label shows its base amount plus it; for example,
        // defender crystal 1000 with repositories at 120 and 80 shows 800. Explore missions update
        // no labels.
        if (isStealed)
        {
            isStealed = false;

            var total_crystal = 0;
            foreach(KeyValuePair<int, int> kv in crystalRepositories)
            {
                total_crystal += kv.Value;
            }

            var total_gas = 0;
            foreach (KeyValuePair<int, int> kv in gasRepositories)
            {
                total_gas += kv.Value;
            }

            var total_antimatter = 0;
            foreach (KeyValuePair<int, int> kv in antimatterRepositories)
            {
                total_antimatter += kv.Value;
            }

            if (!GenericSingleton<PlayInfo>.Instance.explore_mission)
            {
                if (defenderCrystal != null)
                    defenderCrystal.SetResourceAmount(GenericSingleton<PlayInfo>.Instance.defender_crystal - total_crystal);

                if (defenderGas != null)
                    defenderGas.SetResourceAmount(GenericSingleton<PlayInfo>.Instance.defender_gas - total_gas);

                if (defenderAntimatter != null)
                    defenderAntimatter.SetResourceAmount(GenericSingleton<PlayInfo>.Instance.defender_antimatter - total_antimatter);
                
                if (attackerCrystal != null)
                    attackerCrystal.SetResourceAmount(GenericSingleton<PlayInfo>.Instance.attacker_crystal + total_crystal);
                
                if (attackerGas != null)
                    attackerGas.SetResourceAmount(GenericSingleton<PlayInfo>.Instance.attacker_gas + total_gas);
                
                if (attackerAntimatter != null)
                    attackerAntimatter.SetResourceAmount(GenericSingleton<PlayInfo>.Instance.attacker_antimatter + total_antimatter);
            }
        }

        // Warp-point prompts appear once their time passes, then reset to 0, so each plays once
        // per scheduling.
        if (say_warp_pos_timer1 > 0.0f)
        {
            if (say_warp_pos_timer1 < Time.time)
            {
                say_warp_pos_timer1 = 0.0f;

                PlaySkillDescription skillDesc = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                skillDesc.gameObject.SetActive(true);
                skillDesc.Init("함대를 워프시킬 위치를 터치하세요.");

                SoundManager.Instance.PlayUISound("공용멘트16_워프지점을선택하세요");
            }
        }
        if (say_warp_pos_timer2 > 0.0f)
        {
            if (say_warp_pos_timer2 < Time.time)
            {
                say_warp_pos_timer2 = 0.0f;

                PlaySkillDescription skillDesc = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                skillDesc.gameObject.SetActive(true);
                skillDesc.Init("두번째 함대를 워프시킬 위치를 터치하세요.");

                SoundManager.Instance.PlayUISound("공용멘트16_워프지점을선택하세요");
            }
        }

        // Tutorial replay camera script tied to server ticks: one move after tick 3 and a closer
        // one after tick 30.
        if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
        {
            if (!tutorial_replay_focus_first)
            {
                if (GenericSingleton<PlayInfo>.Instance.server_timeid > 3)
                {
                    tutorial_replay_focus_first = true;

                    MoveFocus(new Vector3(-400f, -300f, 0), 1.0f);
                    GetComponent<TouchZoom>().SetTargetZoom(1.5f, 0.5f);
                }
            }
            else if (!tutorial_replay_focus_second)
            {
                if (GenericSingleton<PlayInfo>.Instance.server_timeid > 30)
                {
                    tutorial_replay_focus_second = true;

                    MoveFocus(new Vector3(-150f, -400f, 0), 2.0f);
                    GetComponent<TouchZoom>().SetTargetZoom(1.2f, 1.0f);
                }
            }
        }

        // Queued focus steps. find_defender_core targets defender unit 1, show_attacker_base
        // targets the first subformation center, and find_moving_attacker targets the first
        // attacker not marked destroyed. Every recognized step clears the queue after running,
        // even if it found nothing to focus on.
        if (nextFocusStep != null)
        {
            if (nextStepTimer == 0 || nextStepTimer < Time.time)
            {
                if (nextFocusStep == "find_defender_core")
                {
                    if (defensePlaySpaceObjects.ContainsKey(1))
                        MoveFocus(defensePlaySpaceObjects[1].transform.localPosition, 3.0f);

                    nextFocusStep = null;
                    nextStepTimer = 0.0f;
                }
                else if (nextFocusStep == "show_attacker_base")
                {
                    MoveFocus(attacker_base_pos1, 2.5f);

                    nextFocusStep = null;
                    nextStepTimer = 0.0f;
                }
                else if (nextFocusStep == "find_moving_attacker")
                {
                    foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
                    {
                        if (!kv.Value.will_be_destroyed)
                        {
                            MoveFocus(kv.Value.transform.localPosition, 2.0f);
                            break;
                        }
                    }

                    nextFocusStep = null;
                    nextStepTimer = 0.0f;
                }
            } 
        }
    }

    /// <summary>
    /// Moves the camera at spring strength 3 and drops any queued focus step, so that step cannot
    /// override this move.
    /// </summary>
    public void FocusPosition(Vector3 spaceLocalPos)
    {
        MoveFocus(spaceLocalPos, 3.0f);

        nextFocusStep = null;
        nextStepTimer = 0.0f;
    }

    #endregion

    #region Network
    /// <summary>
    /// Set by the SetSteal methods and consumed by Update, which recomputes the resource labels.
    /// </summary>
    bool isStealed = false;

    /// <summary>
    /// One-shot milestone flags, so each announcement and sound plays only once per scene.
    /// OnClickGotoHome also reads them to choose its warning.
    /// </summary>
    bool defender_core_destroyed = false;
    bool defender_50_percent_destroyed = false;
    bool defender_100_percent_destroyed = false;

    /// <summary>
    /// total_defender_count is counted at setup from defenders with a level above 0 and a detect
    /// type of 1 or 2, and it is the divisor for defeat_rate. total_attacker_count sums the ship
    /// counts that were loaded.
    /// </summary>
    int total_defender_count = 0;
    int total_attacker_count = 0;
    bool isAutoBattle = false;
    /// <summary>
    /// Next Time.time at which auto battle may pick new targets.
    /// </summary>
    float autoBattleTimer = 0.0f;

    /// <summary>
    /// Time of the last ship voice line. PlayShipVoiceSound ignores calls made within 2.5 s of it.
    /// </summary>
    float shipVoiceTime = 0.0f;

    /// <summary>
    /// Voice clip names keyed by 100000 + ship id for idle lines and 200000 + ship id for attack
    /// lines. shipVoiceNoises holds the radio background clips played with them.
    /// </summary>
    Dictionary<int, List<string>> shipVoices = new Dictionary<int, List<string>>();
    List<string> shipVoiceNoises = new List<string>();

    /// <summary>
    /// Handles the replies to every request this scene sends, keyed by order name. In each case, a
    /// ret value above 0 means success.
    /// </summary>
    public override void ProcessNetworkMessage(string order, JSONNode data)
	{
		switch(order)
		{
			case "get_warsim_info":
			{
				if(data["ret"].AsInt > 0)
				{
                    // The log line records the simulation server, battle number and role, without
                    // showing it on screen.
                    GameManager.Instance.Log("WarsimServerUri: " + (string)data["warserver"] + ", warsimno: " + data["warsimno"].AsLong +
                                                    ", i_am_attacker: " + data["i_am_attacker"].AsInt + ", explorestageid: " + data["explorestageid"].AsInt + ", battleid: " + data["battleid"].AsInt, false);

					GenericSingleton<PlayInfo>.Instance.warsimno = data["warsimno"].AsLong;
                    GenericSingleton<PlayInfo>.Instance.iam_attacking_now = data["i_am_attacker"].AsInt == 1 ? true : false;
                    
                    GenericSingleton<PlayInfo>.Instance.explorestageid = data["explorestageid"].AsInt;
                    GenericSingleton<PlayInfo>.Instance.battleid = data["battleid"].AsInt;

                    // A defender resuming into a battle flags a shield refresh.
                    if (GenericSingleton<PlayInfo>.Instance.is_resumed && !GenericSingleton<PlayInfo>.Instance.iam_attacking_now)
                        GenericSingleton<PlayInfo>.Instance.shield_refresh_need = true;

					NetworkManager.Instance.WarsimServerUri = (string)data["warserver"];

                    // An explorestageid of 0 means a normal battle; any other value marks an
                    // explore mission, which changes the camera, scoring and resource labels later
                    // on.
                    if (GenericSingleton<PlayInfo>.Instance.explorestageid == 0)
                    {
                        GenericSingleton<PlayInfo>.Instance.explore_mission = false;
                    }
                    else
                    {
                        GenericSingleton<PlayInfo>.Instance.explore_mission = true;
                    }

					var post_data = new WWWForm();
					post_data.AddField("warsimno", GenericSingleton<PlayInfo>.Instance.warsimno.ToString());

                    // The attacker adds its saved adjutant, formation and consumable skill to the
                    // setup request, using 0 for missing adjutant or skill and 1602 when no
                    // formation is saved. Defenders and watchers send only warsimno.
                    if (GenericSingleton<PlayInfo>.Instance.iam_attacking_now)
                    {
                        string keyname = string.Format("AttackEntry_AdjutantId");
                        if (PlayerPrefs.HasKey(keyname))
                        {
                            GenericSingleton<PlayInfo>.Instance.battle_adjutant_id = PlayerPrefs.GetInt(keyname);
                        }
                        else
                        {
                            GenericSingleton<PlayInfo>.Instance.battle_adjutant_id = 0;
                        }

                        keyname = string.Format("SelectedFormationId");
                        if (PlayerPrefs.HasKey(keyname))
                        {
                            GenericSingleton<PlayInfo>.Instance.battle_formationid = PlayerPrefs.GetInt(keyname);
                        }
                        else
                        {
                            GenericSingleton<PlayInfo>.Instance.battle_formationid = 1602;
                        }

						post_data.AddField("adjutant_id", GenericSingleton<PlayInfo>.Instance.battle_adjutant_id);
						post_data.AddField("formationid", GenericSingleton<PlayInfo>.Instance.battle_formationid);

                        keyname = string.Format("ConsumableSkillId");
                        if (PlayerPrefs.HasKey(keyname))
                        {
                            GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_id = PlayerPrefs.GetInt(keyname);
                        }
                        else
                        {
                            GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_id = 0;
                        }

						post_data.AddField("consumable_skill_id", GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_id);
                    }

					NetworkManager.Instance.SendPacketToWarsimServer(this, "get_warsim_setup_multiplay_info", post_data);
				}
				else
				{
                    // No battle to join: a popup leads back to the Defense scene through
                    // OnClickConfirmExit.
                    GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
                    if (go != null)
                    {
                        go.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickConfirmExit", "전투가 이미 종료되었습니다.\n홈으로 돌아갑니다.");
                        go.SetActive(true);
                    }
				}
				
				break;
			}
			case "get_warsim_setup_multiplay_info":
			{
				if(data["ret"].AsInt > 0)
				{
					// The server clock offset is stored before the setup data is applied.
					GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);
                    GenericSingleton<PlayInfo>.Instance.SetupMultiplayInfo(data["setupdata"]);

                    // SpaceBg is created only when it is missing, so a repeated setup reply does
                    // not add a second one.
                    Transform tf = transform.Find("SpaceBg");
                    if (tf == null)
                    {
					    GameObject spaceBg = ResourceManager.Instance.CreateObject("Maps", "SpaceBg", gameObject);
					    if(spaceBg != null)
					    {
						    spaceBg.name = "SpaceBg";

						    spaceBg.GetComponent<SpaceBg>().Init();
					    }
                    }

                    // Defenders are destroyed and rebuilt from scratch on every setup reply, and
                    // their count is reset.
                    foreach (KeyValuePair<int, PlaySpaceObject> kv in defensePlaySpaceObjects)
                    {
                        Destroy(kv.Value.gameObject);
                    }
                    defensePlaySpaceObjects.Clear();
                    total_defender_count = 0;

                    // Defender data comes as parallel arrays in PlayInfo, indexed by ud.
                    for (int ud = 0, udcount = GenericSingleton<PlayInfo>.Instance.defense_unit_count; ud < udcount; ud++)
                    {
                        var unitno = GenericSingleton<PlayInfo>.Instance.defender_unit_nos[ud];
                        var unitid = GenericSingleton<PlayInfo>.Instance.defender_unit_ids[ud];
                        var specialization_id = GenericSingleton<PlayInfo>.Instance.defender_unit_specialization_ids[ud];
                        var unitlevel = GenericSingleton<PlayInfo>.Instance.defender_unit_levels[ud];
                        var unitcount = GenericSingleton<PlayInfo>.Instance.defender_unit_counts[ud];
                        var unit_posx = GenericSingleton<PlayInfo>.Instance.defender_unit_xs[ud];
                        var unit_posy = GenericSingleton<PlayInfo>.Instance.defender_unit_ys[ud];

                        var crystal = GenericSingleton<PlayInfo>.Instance.defender_unit_crystals[ud];
                        var gas = GenericSingleton<PlayInfo>.Instance.defender_unit_gass[ud];
                        var antimatter = GenericSingleton<PlayInfo>.Instance.defender_unit_antimatters[ud];

                        GameObject playSpaceObjectGo = null;
                        // The unit id picks the prefab: 101–199 ships, 201–299 satellites, 301
                        // mine, 302 force field, 303 controller, 1001 core, 1002–1003 trade
                        // center, 1004 warp gate, 1005–1008 core building, 9997 debris.
                        // Satellites, 301–303 and 1002–1003 also need a level above 0. Any other
                        // id creates nothing and is skipped.
                        if (unitid > 100 && unitid < 200)
                        {
                            playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectShips", space);
                        }
                        else if (unitid > 200 && unitid < 300 && unitlevel > 0)
                        {
                            playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectSatellite", space);
                        }
                        else if (unitid == 301 && unitlevel > 0)
                        {
                            playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectEtcMine", space);
                        }
                        else if (unitid == 302 && unitlevel > 0)
                        {
                            playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectEtcForceField", space);
                        }
                        else if (unitid == 303 && unitlevel > 0)
                        {
                            playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectController", space);
                        }
						else if (unitid == 1001)
						{
							playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectCore", space);
						}
						else if (unitid >= 1002 && unitid <= 1003 && unitlevel > 0)
						{
							playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectEtcTradeCenter", space);
						}
						else if (unitid == 1004)
						{
							playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectWarpGate", space);
						}
						else if (unitid >= 1005 && unitid <= 1008)
						{
							playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectCoreBuilding", space);
						}
						else if (unitid == 9997)
						{
							playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectDebris", space);
                        }

                        if (playSpaceObjectGo != null)
                        {
                            PlaySpaceObject playSpaceObject = playSpaceObjectGo.GetComponent<PlaySpaceObject>();
                            if (playSpaceObject != null)
                            {
                                // Owner type 2 marks the defense side; the resources each unit
                                // carries are passed in for later theft.
                                playSpaceObject.Init(2, unitno, unitid, unitcount, unitlevel, specialization_id, unit_posx, unit_posy, false, crystal, gas, antimatter);
                                defensePlaySpaceObjects.Add(unitno, playSpaceObject);
                                // Only built units of detect type 1 or 2 count toward
                                // total_defender_count.
                                if (unitlevel > 0)
                                {
                                    if (playSpaceObject.unit_detect_type == 1 || playSpaceObject.unit_detect_type == 2)
                                        total_defender_count++;
                                }
                            }
                        }
                    }

                    // Weapon caches are prepared after every defender exists.
                    foreach (KeyValuePair<int, PlaySpaceObject> kv in defensePlaySpaceObjects)
                    {
                        kv.Value.PrepareWeaponCache();
                    }
			
					// Lights the units that depend on a satellite controller, now that all
					// controller positions are known.
					SetDefenderUnderControl();

					// Four cases follow. The commanding client with a running battle resumes it.
					// The commanding client before the start goes to viewing the defender base and
					// waits for Ready. A watcher before the start gets a retry popup. A watcher
					// after the start resumes as a spectator.
					if(GenericSingleton<PlayInfo>.Instance.i_have_control)
					{
                        if (GenericSingleton<PlayInfo>.Instance.battle_started)
                        {
                            SetUIForStartingBattle();

                            resumeSimulation = true;
                        }
                        else
                        {
                            // Before the battle, every later phase flag is cleared, so Update
                            // waits for Ready and the warp points.
                            SetUIForSeeingDefenderBase();

                            loading_complete = true;
                            ready_complete = false;
                            setformation_complete = false;
                            setformation_load_complete = false;
                            warp_complete = false;
                            prepare_complete = false;
                        }

						UIManager.Instance.sceneBase.SetTutorialCleared("firstattack", true);
					}
					else if(!GenericSingleton<PlayInfo>.Instance.battle_started)
                    {
                        GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
                        if (go != null)
                        {
                            go.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickConformRetryGetWarsimInfo", "공격자가 아직 전투 시작을 결정하지 않았습니다.\n잠시 후 다시 시도해주세요.");
                            go.SetActive(true);
                        }
					}
                    else
					{
                        SetUIForStartingBattle();

                        resumeSimulation = true;
					}

                    if (resumeSimulation)
                    {
                        // Resuming rebuilds both subformations as empty placeholders at the
                        // server's start positions, without showing their interface.
                        // CoLoadFormationShipsForResume fills them afterwards.
                        PrepareFormation(true);
                        attacker_base_pos1 = new Vector3(GenericSingleton<PlayInfo>.Instance.battle_subformation1_start_posx, GenericSingleton<PlayInfo>.Instance.battle_subformation1_start_posy, 0);
                        attacker_base_pos2 = new Vector3(GenericSingleton<PlayInfo>.Instance.battle_subformation2_start_posx, GenericSingleton<PlayInfo>.Instance.battle_subformation2_start_posy, 0);

                        SetFormation(GenericSingleton<PlayInfo>.Instance.battle_formationid, true, 1);
                        SetFormation(GenericSingleton<PlayInfo>.Instance.battle_formationid, true, 2);

                        ShowFormationInterface(false);

                        // Replays play the warp again: both subformations warp out 2 s after
                        // loading. A live resume marks the warp and preparation as done, so weapon
                        // loading never starts there; skills and controllers are prepared directly
                        // below for that reason.
                        if (GenericSingleton<PlayInfo>.Instance.replay_mode)
                        {
                            loading_complete = true;
                            ready_complete = true;
                            setformation_complete = true;
                            setformation_load_complete = false;
                            warp_complete = false;
                            prepare_complete = false;

                            warp_outing_subformation1 = true;
                            warp_outing_subformation2 = true;
                            warp_timer_subformation1 = Time.time + 2.0f;
                            warp_timer_subformation2 = Time.time + 2.0f;
                            // The tutorial replay opens with its narration, which also queues the
                            // focus on a moving attacker.
                            if (GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
                                ShowTutorialReplayStart();
                            else
                            {
                                nextFocusStep = "find_moving_attacker";
                                nextStepTimer = Time.time + 0.2f;
                            }
                        }
                        else
                        {
                            loading_complete = true;
                            ready_complete = true;
                            setformation_complete = true;
                            setformation_load_complete = false;
                            warp_complete = true;
                            prepare_complete = true;
                        }

                        StartCoroutine(CoLoadFormationShipsForResume());

                        // PrepareSkills is guarded by prepare_skill, so a later call from the
                        // weapon-loading coroutine in replay mode adds nothing.
                        PrepareSkills();

                        if (GenericSingleton<PlayInfo>.Instance.i_have_control)
                            PrepareController();
                    }
				}
				else
				{
                    // The popup shows the ret value, with wording that differs for replays and
                    // live battles, and leads back to Defense.
                    int retvalue = data["ret"].AsInt;

                    GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
                    if (go != null)
                    {
                        if (GenericSingleton<PlayInfo>.Instance.replay_mode)
                        {
                            go.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickConfirmExit", "전쟁 정보를 가져오는데 실패하였습니다.\n홈으로 돌아갑니다.(" + retvalue + ")");
                        }
                        else
                        {
                            go.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickConfirmExit", "적이 퇴각하였습니다.\n홈으로 돌아갑니다.(" + retvalue + ")");
                        }

                        go.SetActive(true);
                    }
                }
				
				break;
			}
            // With ret above 0, the result is shown, or during the first-attack tutorial it is
            // kept and handed over through the battleresult event. With ret −1, the scene leaves
            // for Defense.
            case "get_warsim_result_multiplay_info":
            {
				if(data["ret"].AsInt > 0)
				{
                    will_exit = true;

                    if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack)
                    {
                        ShowResult(data["resultdata"]);
                    }
                    else
                    {
                        resultdata = data["resultdata"];
                        UIManager.Instance.sceneBase.SetTutorialEvent("battleresult");
                    }
				}
				else if(data["ret"].AsInt == -1)
				{
                    GenericSingleton<PlayInfo>.Instance.simulation_play = false;
                    will_exit = true;
                    GameManager.Instance.ChangeScene("Defense");
				}
				
				break;
			}
			// Resets the tick, timing and first-sync state, so the first sync after the start goes
			// out at once. It then clears the start-request guard and advances the tutorial.
			case "start_battle":
			{
				if(data["ret"].AsInt > 0)
				{
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

                    GenericSingleton<PlayInfo>.Instance.battle_started = true;
                    GenericSingleton<PlayInfo>.Instance.battle_ended = false;
                    GenericSingleton<PlayInfo>.Instance.synctime = Time.time;
                    GenericSingleton<PlayInfo>.Instance.simtime = Time.time;
                    GenericSingleton<PlayInfo>.Instance.server_timeid = 0;
                    GenericSingleton<PlayInfo>.Instance.first_sync_ok = false;

                    SetUIForStartingBattle();

                    want_to_start_battle = false;
                    UIManager.Instance.sceneBase.SetTutorialEvent("startbattle");
				}
				else
				{
                    GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
                    if (go != null)
                    {
                        go.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickConfirmExit", "전투를 시작할 수 없습니다.\n홈으로 돌아갑니다.");
                        go.SetActive(true);
                    }
				}
				
				break;
			}
			
			// Outside a tutorial replay, a running battle schedules the exit warp 6 ticks ahead
			// and announces the retreat; a battle not yet started ends at once and starts polling
			// for the result. A tutorial replay ends with its final narration. In every success
			// case the skill panel is hidden.
			case "end_battle":
			{
				if(data["ret"].AsInt > 0)
				{
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

                    if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
                    {
                        if (GenericSingleton<PlayInfo>.Instance.battle_started)
                        {

                            GenericSingleton<PlayInfo>.Instance.want_to_terminate = GenericSingleton<PlayInfo>.Instance.server_timeid + 6;
                            PlaySkillDescription skillDesc = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                            skillDesc.gameObject.SetActive(true);
                            skillDesc.Init("전 함대 퇴각을 개시합니다!", 3.0f);
                        }
                        else
                        {
                            GenericSingleton<PlayInfo>.Instance.battle_ended = true;
                            wait_to_result = true;
                            wait_to_result_timer = 0.5f;
                        }
                    }
                    else
                    {
                        GenericSingleton<PlayInfo>.Instance.battle_ended = true;
                        will_exit = true;
                        ShowTutorialReplayFinal();
                    }
                    if (playUISkillPanel != null)
                        playUISkillPanel.gameObject.SetActive(false);
                }
				else
				{
                    // On failure, want_to_exit is cleared so EndBattle can be tried again.
                    UIManager.Instance.ShowInstantMessage("Fatal Error. (" + data["ret"].AsInt + ")", 2);
					want_to_exit = false;
				}
				
				break;
			}

            // Resuming resets synctime to now. Without this, synctime would lag by the length of
            // the pause and Update would send a sync every frame until it caught up.
            case "pause_battle":
            {
                if (data["ret"].AsInt > 0)
                {
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

                    if (data["pause"].AsInt == 1)
                        GenericSingleton<PlayInfo>.Instance.battle_paused = true;
                    else
                    {
                        GenericSingleton<PlayInfo>.Instance.battle_paused = false;
                        GenericSingleton<PlayInfo>.Instance.synctime = Time.time;
                    }
                }

                break;
            }

			// Both sync orders share one handler. Replies whose tick is not above the last applied
			// one are dropped, so a late reply cannot roll the state back.
			case "sync_attackunits":
			case "sync_allunits":
			{
                if (data["ret"].AsInt > 0)
				{
                    GameManager.Instance.SetServerTimeDiff(data["time"].AsInt);

					JSONNode allunitdata = data["allunitdata"];
					
					if(allunitdata != null)
					{
						if(allunitdata["timeid"].AsInt <= GenericSingleton<PlayInfo>.Instance.server_timeid)
						{
							break;
						}
						GenericSingleton<PlayInfo>.Instance.server_timeid = allunitdata["timeid"].AsInt;

                        // Live play blends synctime toward Time.time + syncdiff + 0.1 with weight
                        // 0.1. For example, synctime 10.0, Time.time 10.0 and syncdiff 0.2 give
                        // 10.0 × 0.9 + 10.3 × 0.1 = 10.03. Replays pin simtime to the local clock.
                        if (!GenericSingleton<PlayInfo>.Instance.replay_mode)
                        {
                            //server diff
                            float simdiff = allunitdata["syncdiff"].AsFloat;
                            float local_simtime = Time.time + simdiff + 0.1f;
                            GenericSingleton<PlayInfo>.Instance.synctime = GenericSingleton<PlayInfo>.Instance.synctime * 0.9f + local_simtime * 0.1f;

                            GenericSingleton<PlayInfo>.Instance.simtime = Time.time + simdiff;
                        }
                        else
                        {
                            GenericSingleton<PlayInfo>.Instance.simtime = Time.time;
                        }
                        
						bool core_destroyed = false;

						int destroyedCount = 0;
						int destroyedAttackerCount = 0;

                        // Unit state arrives as parallel lists decoded by
                        // GameUtils.GetPacketIntList; index i across all the lists describes one
                        // unit.
                        List<int> owner_types = GameUtils.GetPacketIntList(allunitdata["owner_types"].Value);
                        List<int> role_types = GameUtils.GetPacketIntList(allunitdata["role_types"].Value);
                        List<int> possesion_types = GameUtils.GetPacketIntList(allunitdata["possesion_types"].Value);
						List<int> unit_nos = GameUtils.GetPacketIntList(allunitdata["unit_nos"].Value);
						List<int> current_unit_counts = GameUtils.GetPacketIntList(allunitdata["current_unit_counts"].Value);
						List<int> current_crystals = GameUtils.GetPacketIntList(allunitdata["current_crystals"].Value);
						List<int> current_gass = GameUtils.GetPacketIntList(allunitdata["current_gass"].Value);
						List<int> current_antimatters = GameUtils.GetPacketIntList(allunitdata["current_antimatters"].Value);
						List<int> sub_formation_nos = GameUtils.GetPacketIntList(allunitdata["sub_formation_nos"].Value);
						List<int> sub_formation_slotnos = GameUtils.GetPacketIntList(allunitdata["sub_formation_slotnos"].Value);
						List<int> average_unit_hps = GameUtils.GetPacketIntList(allunitdata["average_unit_hps"].Value);
						List<int> one_unit_hps = GameUtils.GetPacketIntList(allunitdata["one_unit_hps"].Value);
						List<int> alives = GameUtils.GetPacketIntList(allunitdata["alives"].Value);
						List<int> posxs = GameUtils.GetPacketIntList(allunitdata["posxs"].Value);
						List<int> posys = GameUtils.GetPacketIntList(allunitdata["posys"].Value);
                        List<int> next_posxs = GameUtils.GetPacketIntList(allunitdata["next_posxs"].Value);
                        List<int> next_posys = GameUtils.GetPacketIntList(allunitdata["next_posys"].Value);
                        List<int> fleet_speeds = GameUtils.GetPacketIntList(allunitdata["fleet_speeds"].Value);

                        List<int> under_controls = GameUtils.GetPacketIntList(allunitdata["under_controls"].Value);

                        List<int> skill_temporal_operatings = GameUtils.GetPacketIntList(allunitdata["skill_temporal_operatings"].Value);
                        List<int> skill_temporal_stealths = GameUtils.GetPacketIntList(allunitdata["skill_temporal_stealths"].Value);
                        List<int> skill_temporal_stealth_revealeds = GameUtils.GetPacketIntList(allunitdata["skill_temporal_stealth_revealeds"].Value);
                        List<int> skill_temporal_aiming_helps = GameUtils.GetPacketIntList(allunitdata["skill_temporal_aiming_helps"].Value);
                        List<int> skill_temporal_armours = GameUtils.GetPacketIntList(allunitdata["skill_temporal_armours"].Value);
                        List<int> skill_temporal_shields = GameUtils.GetPacketIntList(allunitdata["skill_temporal_shields"].Value);
                        List<int> skill_temporal_ecms = GameUtils.GetPacketIntList(allunitdata["skill_temporal_ecms"].Value);
                        List<int> skill_temporal_forcefields = GameUtils.GetPacketIntList(allunitdata["skill_temporal_forcefields"].Value);

                        // Every unit is first marked will_be_destroyed. Units present in this
                        // packet with alive >= 0 are unmarked again, so units missing from the
                        // packet or reported below 0 stay marked.
                        if (owner_types != null && owner_types.Count > 0)
                        {

                            foreach (KeyValuePair<int, PlaySpaceObject> kv in defensePlaySpaceObjects)
                            {
                                kv.Value.will_be_destroyed = true;
                            }
                            foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
                            {
                                kv.Value.will_be_destroyed = true;
                            }
                            foreach (KeyValuePair<int, PlaySpaceObject> kv in neutralPlaySpaceObjects)
                            {
                                kv.Value.will_be_destroyed = true;
                            }

                            for (int i = 0, imax = owner_types.Count; i < imax; ++i)
                            {
                                int owner_type = owner_types[i];
                                int role_type = role_types[i];
                                int possesion_type = possesion_types[i];
                                int unitno = unit_nos[i];
                                int current_unit_count = current_unit_counts[i];
                                int current_crystal = current_crystals[i];
                                int current_gas = current_gass[i];
                                int current_antimatter = current_antimatters[i];
                                int sub_formation_no = sub_formation_nos[i];
                                int sub_formation_slotno = sub_formation_slotnos[i];
                                int average_unit_hp = average_unit_hps[i];
                                int one_unit_hp = one_unit_hps[i];
                                int alive = alives[i];
                                int posx = posxs[i];
                                int posy = posys[i];
                                int next_posx = next_posxs[i];
                                int next_posy = next_posys[i];
                                int fleet_speed = fleet_speeds[i];
                                bool under_control = under_controls[i] > 0 ? true : false;
                                int skill_temporal_operating = skill_temporal_operatings[i];
                                int skill_temporal_stealth = skill_temporal_stealths[i];
                                int skill_temporal_stealth_revealed = skill_temporal_stealth_revealeds[i];
                                int skill_temporal_aiming_help = skill_temporal_aiming_helps[i];
                                int skill_temporal_armour = skill_temporal_armours[i];
                                int skill_temporal_shield = skill_temporal_shields[i];
                                int skill_temporal_ecm = skill_temporal_ecms[i];
                                int skill_temporal_forcefield = skill_temporal_forcefields[i];

                                PlaySpaceObject playSpaceObject = null;
                                // Owner type picks the dictionary; entries whose unit number is
                                // unknown on this client are ignored.
                                if (owner_type == 1)
                                {
                                    if (attackerPlaySpaceObjects.ContainsKey(unitno))
                                    {
                                        playSpaceObject = attackerPlaySpaceObjects[unitno];
                                    }
                                }
                                else if (owner_type == 2)
                                {
                                    if (defensePlaySpaceObjects.ContainsKey(unitno))
                                    {
                                        playSpaceObject = defensePlaySpaceObjects[unitno];
                                    }
                                }
                                else if (owner_type == 3)
                                {
                                    if (neutralPlaySpaceObjects.ContainsKey(unitno))
                                    {
                                        playSpaceObject = neutralPlaySpaceObjects[unitno];
                                    }
                                }

                                if (playSpaceObject != null)
                                {
                                    if (alive >= 0)
                                    {
                                        playSpaceObject.will_be_destroyed = false;
                                        playSpaceObject.silent_destroy = false;
                                    }

                                    // The score counters use only entries with alive == 1.
                                    // Attacker entries with possesion_type 1 add their ship count
                                    // to destroyedAttackerCount. Defender entries with
                                    // possesion_type 2 and detect type 1 or 2 add one to
                                    // destroyedCount, and any of ids 1001 or 1005–1008 sets
                                    // core_destroyed.
                                    if (alive == 1)
                                    {
                                        if (owner_type == 1)
                                        {
                                            if (possesion_type == 1)
                                            {
                                                destroyedAttackerCount += current_unit_count;
                                            }
                                        }
                                        else if (owner_type == 2)
                                        {
                                            if (possesion_type == 2)
                                            {
                                                if (playSpaceObject.unit_detect_type == 1 || playSpaceObject.unit_detect_type == 2)
                                                {
                                                    destroyedCount++;
                                                }
                                            }

                                            if (playSpaceObject.unitid == 1001
                                                || playSpaceObject.unitid == 1005
                                                || playSpaceObject.unitid == 1006
                                                || playSpaceObject.unitid == 1007
                                                || playSpaceObject.unitid == 1008)
                                            {
                                                core_destroyed = true;
                                            }
                                        }
                                    }

                                    playSpaceObject.UpdatePlayUnitStatus(possesion_type, role_type, current_unit_count, current_crystal, current_gas, current_antimatter, sub_formation_no,
                                        sub_formation_slotno, average_unit_hp, one_unit_hp, alive, posx, posy, next_posx, next_posy, fleet_speed, under_control, skill_temporal_operating,
                                        skill_temporal_stealth, skill_temporal_stealth_revealed, skill_temporal_aiming_help, skill_temporal_armour, skill_temporal_shield, skill_temporal_ecm, skill_temporal_forcefield);
                                }
                            }

                            // Only on the first applied sync are units still marked also flagged
                            // silent_destroy; later syncs clear that flag for the units they
                            // report.
                            if (!GenericSingleton<PlayInfo>.Instance.first_sync_ok)
                            {
                                foreach (KeyValuePair<int, PlaySpaceObject> kv in defensePlaySpaceObjects)
                                {
                                    if (kv.Value.will_be_destroyed)
                                        kv.Value.silent_destroy = true;
                                }
                                foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
                                {
                                    if (kv.Value.will_be_destroyed)
                                        kv.Value.silent_destroy = true;
                                }
                                foreach (KeyValuePair<int, PlaySpaceObject> kv in neutralPlaySpaceObjects)
                                {
                                    if (kv.Value.will_be_destroyed)
                                        kv.Value.silent_destroy = true;
                                }
                            }

                            string messages = string.Empty;
                            int won_point = 0;
                            int defeat_rate = 0;

                            bool core_destroyed_this_sync = false;

                            // Outside explore missions, won_point gains 1 when no core entry was
                            // counted above, and defeat_rate = round(100 − destroyedCount × 100 /
                            // total_defender_count). A rate of 100 adds 2 more points and 50 or
                            // more adds 1. For example, a total of 10 with destroyedCount 4 gives
                            // 60 and one point.
                            if (!GenericSingleton<PlayInfo>.Instance.explore_mission)
                            {
                                if (!core_destroyed)
                                {
                                    won_point++;

                                    // Each milestone message and sound plays once. The 50% sound
                                    // is skipped in the same sync as the core sound, and a later
                                    // message in the same sync replaces an earlier one.
                                    if (!defender_core_destroyed)
                                    {
                                        defender_core_destroyed = true;
                                        core_destroyed_this_sync = true;
                                        messages = "본부를 파괴하였습니다.";
                                        if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
                                            SoundManager.Instance.PlayUISound("공용멘트06_본부가파괴되었습니다");
                                    }
                                }
                                if (total_defender_count > 0)
                                {
                                    defeat_rate = Mathf.RoundToInt(100 - ((float)destroyedCount * 100 / (float)total_defender_count));

                                    if (defeat_rate == 100)
                                    {
                                        won_point += 2;

                                        if (!defender_100_percent_destroyed)
                                        {
                                            defender_100_percent_destroyed = true;
                                            messages = "100% 파괴하였습니다.";
                                            if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
                                                SoundManager.Instance.PlayUISound("공용멘트08_시설을전부파괴하였습니다");
                                        }
                                    }
                                    else if (defeat_rate >= 50)
                                    {
                                        won_point++;

                                        if (!defender_50_percent_destroyed)
                                        {
                                            defender_50_percent_destroyed = true;
                                            messages = "50%를 파괴하였습니다.";
                                            if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay && !core_destroyed_this_sync)
                                                SoundManager.Instance.PlayUISound("공용멘트07_시설을50%로이상파괴하였습니다");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Explore missions only compute defeat_rate, with no points and no
                                // messages. A total of 0 leaves the rate at 0.
                                if (total_defender_count > 0)
                                {
                                    defeat_rate = Mathf.RoundToInt(100 - ((float)destroyedCount * 100 / (float)total_defender_count));
                                }
                            }

                            if (messages != string.Empty)
                            {
                                if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
                                {
                                    PlaySkillDescription skillDesc = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                                    skillDesc.gameObject.SetActive(true);
                                    skillDesc.Init(messages, 3.0f);
                                }
                            }
                            mUI.SetBattleStatus(defeat_rate, won_point);
						}
						
                        // Actions also arrive as parallel lists, with target owner types and unit
                        // numbers as lists of lists. Each action is passed to the skill object
                        // registered under its action id; unknown ids are logged and skipped.
                        List<int> action_ids = GameUtils.GetPacketIntList(allunitdata["action_ids"].Value);
                        List<int> action_statuss = GameUtils.GetPacketIntList(allunitdata["action_statuss"].Value);
                        List<int> action_owner_types = GameUtils.GetPacketIntList(allunitdata["action_owner_types"].Value);
                        List<int> action_unit_nos = GameUtils.GetPacketIntList(allunitdata["action_unit_nos"].Value);
                        List<int> action_sub_formation_nos = GameUtils.GetPacketIntList(allunitdata["action_sub_formation_nos"].Value);
                        List<int> action_unitids = GameUtils.GetPacketIntList(allunitdata["action_unitids"].Value);
                        List<int> action_skillids = GameUtils.GetPacketIntList(allunitdata["action_skillids"].Value);
                        List<int> action_prepare_timeids = GameUtils.GetPacketIntList(allunitdata["action_prepare_timeids"].Value);
                        List<int> action_remain_counts = GameUtils.GetPacketIntList(allunitdata["action_remain_counts"].Value);
                        List<List<int>> action_target_owner_typess = GameUtils.GetPacketIntListOfList(allunitdata["action_target_owner_typess"].Value);
                        List<List<int>> action_target_unit_noss = GameUtils.GetPacketIntListOfList(allunitdata["action_target_unit_noss"].Value);
                        List<int> action_firecounts = GameUtils.GetPacketIntList(allunitdata["action_firecounts"].Value);
                        List<int> action_start_ticks = GameUtils.GetPacketIntList(allunitdata["action_start_ticks"].Value);
                        List<int> action_end_ticks = GameUtils.GetPacketIntList(allunitdata["action_end_ticks"].Value);
                        List<int> action_aim_posxs = GameUtils.GetPacketIntList(allunitdata["action_aim_posxs"].Value);
                        List<int> action_aim_posys = GameUtils.GetPacketIntList(allunitdata["action_aim_posys"].Value);

                        if (action_ids != null && action_ids.Count > 0)
						{
							for (int i = 0, imax = action_ids.Count; i < imax; ++i)
							{
                                int action_id = action_ids[i];
                                int action_status = action_statuss[i];
                                int action_owner_type = action_owner_types[i];
                                int action_unit_no = action_unit_nos[i];
                                int action_sub_formation_no = action_sub_formation_nos[i];
                                int action_unitid = action_unitids[i];
                                int action_skillid = action_skillids[i];
                                int action_prepare_timeid = action_prepare_timeids[i];
                                int action_remain_count = action_remain_counts[i];
                                List<int> action_target_owner_types = action_target_owner_typess[i];
                                List<int> action_target_unit_nos = action_target_unit_noss[i];

                                
                                int action_firecount = action_firecounts[i];
                                int action_start_tick = action_start_ticks[i];
                                int action_end_tick = action_end_ticks[i];

                                int action_aim_posx = action_aim_posxs[i];
                                int action_aim_posy = action_aim_posys[i];

                                SkillObject skillObj = null;
                                if (skillObjects.ContainsKey(action_id))
                                {
                                    skillObj = skillObjects[action_id];
                                }
                                else
                                {
                                    GameManager.Instance.Log("SkillObject does not exist! action_id:" + action_id, false);
                                }

                                if (skillObj != null)
                                {
                                    skillObj.Init(this, action_id, action_status, action_owner_type, action_unit_no, action_sub_formation_no, action_unitid, action_skillid,
                                    action_prepare_timeid, action_remain_count, action_target_owner_types, action_target_unit_nos, action_firecount, action_start_tick, action_end_tick, action_aim_posx, action_aim_posy);
                                }
							}
						}
					}
                    
					// After the first applied reply, the focus on an attacker is queued if the
					// battle is already past tick 1. Formation links are then drawn, interfaces
					// shown, and StartControl is called on each existing controller.
					if(!GenericSingleton<PlayInfo>.Instance.first_sync_ok)
					{
						GenericSingleton<PlayInfo>.Instance.first_sync_ok = true;

                        if (GenericSingleton<PlayInfo>.Instance.server_timeid > 1)
                        {
                            nextFocusStep = "find_moving_attacker";
                            nextStepTimer = Time.time + 0.2f;
                        }

						LinkFormation(GenericSingleton<PlayInfo>.Instance.battle_formationid);
						ShowFormationInterface(true);

						if(playSpaceFormationController1 != null)
							playSpaceFormationController1.StartControl();

						if(playSpaceFormationController2 != null)
							playSpaceFormationController2.StartControl();
					}

                    // If one controller has lost control and the other has not, focus moves to the
                    // one still in control unless it is already selected.
                    if (playSpaceFormationController1 != null && playSpaceFormationController1.isControllLost)
                    {
                        if (playSpaceFormationController2 != null && !playSpaceFormationController2.isControllLost)
                        {
                            if (!playSpaceFormationController2.isSelected)
                                playSpaceFormationController2.SetFocus();
                        }
                    }
                    else if (playSpaceFormationController1 != null && playSpaceFormationController2 != null && playSpaceFormationController2.isControllLost && !playSpaceFormationController1.isControllLost)
                    {
                        if (!playSpaceFormationController1.isSelected)
                            playSpaceFormationController1.SetFocus();
                    }

                    // Active skill buttons are refreshed after every successful sync.
                    if (playSpaceFormationController1 != null)
                        playSpaceFormationController1.RefreshActiveSkill();

                    if (playSpaceFormationController2 != null)
                        playSpaceFormationController2.RefreshActiveSkill();

					// ret 2 marks the battle as over. Results are then polled through
					// wait_to_result, or the tutorial replay ends with its narration; the skill
					// panel is hidden either way.
					if(data["ret"].AsInt == 2)
					{
						GenericSingleton<PlayInfo>.Instance.battle_ended = true;
                        if (!GenericSingleton<PlayInfo>.Instance.is_tutorial_replay)
                        {
                            wait_to_result = true;
                            wait_to_result_timer = 0.5f;
                        }
                        else
                        {
                            will_exit = true;
                            ShowTutorialReplayFinal();
                        }

                        if (playUISkillPanel != null)
                            playUISkillPanel.gameObject.SetActive(false);
                    }
				}
				else if(data["ret"].AsInt == -1)
				{
                    GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
                    if (go != null)
                    {
                        go.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickConfirmExit", "전투가 종료되었습니다.\n홈으로 돌아갑니다.");
                        go.SetActive(true);
                    }
					GenericSingleton<PlayInfo>.Instance.battle_ended = true;
				}
				
				break;
			}
			
		    default:
			{
				base.ProcessNetworkMessage(order, data);
				break;
			}
		}
	}
    #endregion

    /// <summary>
    /// Saves the zoom for the next attack scene; OnStart restores it for attackers.
    /// </summary>
    public override void OnEndScene(string nextSceneName)
    {
        GenericSingleton<PlayInfo>.Instance.last_zoom = GetComponent<TouchZoom>().GetZoom();
        base.OnEndScene(nextSceneName);
    }

	#region API
	/// <summary>
	/// Returns the first attacker not marked will_be_destroyed in the given subformation and slot,
	/// or null if there is none.
	/// </summary>
	public PlaySpaceObject GetPlaySpaceObjectByFormationSlotId(int sub_formation_id, int slotid)
	{
		PlaySpaceObject psObj = null;
        foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
        {
            psObj = kv.Value;
            if (!psObj.will_be_destroyed && psObj.GetSubFormationId() == sub_formation_id && psObj.GetSubFormationSlotId() == slotid)
            {
                return psObj;
            }
        }

		return null;
	}
	
	/// <summary>
	/// Counts the attackers in a subformation that are not marked will_be_destroyed.
	/// </summary>
	public int GetPlaySpaceObjectCountByFormation(int sub_formation_id)
	{
		int count = 0;
		PlaySpaceObject psObj = null;
        foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
        {
            psObj = kv.Value;
            if (!psObj.will_be_destroyed && psObj.GetSubFormationId() == sub_formation_id)
            {
                count++;
            }
        }
		
		return count;
	}
	
	/// <summary>
	/// Optionally destroys all attacker objects, and always destroys the formation link lines.
	/// Unity's Destroy is deferred to the end of the frame, so the collections are cleared right
	/// away to keep later lookups from seeing those objects.
	/// </summary>
	public void PrepareFormation(bool _clear_ships)
	{
		if(_clear_ships)
		{
			foreach(KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
			{
				Destroy(kv.Value.gameObject);
			}
			
			attackerPlaySpaceObjects.Clear();
		}

		for(int k = 0, kmax = playSpaceFormationLinks.Count; k < kmax; k++)
		{
			Destroy(playSpaceFormationLinks[k].gameObject);
		}
		playSpaceFormationLinks.Clear();
	}
	
	
	
	/// <summary>
	/// Creates one link line for each slot pair of each subformation in the formation. An unknown
	/// formation id creates nothing.
	/// </summary>
	public void LinkFormation(int _formationid)
	{
		if(GameManager.Instance.formationInfos.ContainsKey(_formationid))
		{
			FormationInfo formationInfo = GameManager.Instance.formationInfos[_formationid];

			for(int i = 0, imax = formationInfo.subFormation1SlotLinks.Count; i < imax; ++i)
			{
				FormationInfo.SlotLink slot = formationInfo.subFormation1SlotLinks[i];
				
				GameObject playSpaceFormationLinkGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceFormationLink", space);
				if(playSpaceFormationLinkGo != null)
				{
					PlaySpaceFormationLink playSpaceFormationLink = playSpaceFormationLinkGo.GetComponent<PlaySpaceFormationLink>();
					if(playSpaceFormationLink != null)
					{
						playSpaceFormationLink.Init(1, slot.slot1, slot.slot2);
						playSpaceFormationLinks.Add(playSpaceFormationLink);
					}
				}
			}
			
			for(int i = 0, imax = formationInfo.subFormation2SlotLinks.Count; i < imax; ++i)
			{
				FormationInfo.SlotLink slot = formationInfo.subFormation2SlotLinks[i];
				
				GameObject playSpaceFormationLinkGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceFormationLink", space);
				if(playSpaceFormationLinkGo != null)
				{
					PlaySpaceFormationLink playSpaceFormationLink = playSpaceFormationLinkGo.GetComponent<PlaySpaceFormationLink>();
					if(playSpaceFormationLink != null)
					{
						playSpaceFormationLink.Init(2, slot.slot1, slot.slot2);
						playSpaceFormationLinks.Add(playSpaceFormationLink);
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides each attacker's interface and all the link lines together.
	/// </summary>
	public void ShowFormationInterface(bool show)
	{
        foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
        {
            kv.Value.ShowInterface(show);
        }

		for(int k = 0, kmax = playSpaceFormationLinks.Count; k < kmax; k++)
		{
			playSpaceFormationLinks[k].gameObject.SetActive(show);
		}
	}
	
	/// <summary>
	/// Computes each slot's position around its subformation center. It either creates empty
	/// placeholder ships for one subformation (_create_new) or moves the existing ships there. Unit
	/// numbers come from a counter shared by both loops that advances for each slot created or
	/// skipped, so numbering is the same whichever subformation is built; with 5 slots in
	/// subformation 1, subformation 2 starts at 6.
	/// </summary>
	public void SetFormation(int _formationid, bool _create_new, int _create_subformaion_no)
	{
		if(GameManager.Instance.formationInfos.ContainsKey(_formationid))
		{
			FormationInfo formationInfo = GameManager.Instance.formationInfos[_formationid];

			int newUnitNo = 1;
			
			for(int i = 0, imax = formationInfo.subFormation1Slots.Count; i < imax; ++i)
			{
				FormationInfo.Slot slot = formationInfo.subFormation1Slots[i];
				
                // Slot offsets lie along diagonal axes. Front (1, −1) normalized is about (0.707,
                // −0.707) and right is (−0.707, −0.707), with 50 units per slot step. For example,
                // slot (1, 0) gives (−35.36, −35.36), and y then becomes −20.19 before it is added
                // to the center and rounded.
                Vector3 frontDirection = new Vector3(1, -1, 0);
                frontDirection.Normalize();
                Vector3 rightFrontDirection = new Vector3(frontDirection.y, -frontDirection.x, 0);
                Vector3 relativePos = rightFrontDirection * slot.x * 50 + frontDirection * slot.y * 50;
                relativePos.y *= 0.571f;      //remap to 1000 x 1000, +500 X. rhombus 700x400


                Vector3 attacker_base_pos = attacker_base_pos1 + relativePos;
                
                int x = Mathf.RoundToInt(attacker_base_pos.x);
                int y = Mathf.RoundToInt(attacker_base_pos.y);
				
				if(_create_new)
				{
					if(_create_subformaion_no == 1)
					{
						GameObject playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectShips", space);
						if(playSpaceObjectGo != null)
						{
							PlaySpaceObject playSpaceObject = playSpaceObjectGo.GetComponent<PlaySpaceObject>();
							if(playSpaceObject != null)
							{
								// Placeholders have unit id, count, level and specialization set
								// to 0 until a loader fills them.
								playSpaceObject.Init(1, newUnitNo, 0, 0, 0, 0, x, y, true);
								playSpaceObject.SetSubFormationId(1);
								playSpaceObject.SetSubFormationSlotId(slot.slotid);
								
								attackerPlaySpaceObjects.Add(newUnitNo, playSpaceObject);
								
								newUnitNo++;
							}
						}
					}
					else
					{
						newUnitNo++;
					}
				}
				else
				{
					// Without _create_new, the ship in that slot keeps its unit data and is only
					// initialised again at the new position.
					PlaySpaceObject psObj = GetPlaySpaceObjectByFormationSlotId(1, slot.slotid);
					if(psObj != null)
					{
						psObj.Init(1, psObj.unitno, psObj.unitid, psObj.unitcount, psObj.unitlevel, psObj.specializationId, x, y, true);
					}
				}
			}
			
			for(int i = 0, imax = formationInfo.subFormation2Slots.Count; i < imax; ++i)
			{
				FormationInfo.Slot slot = formationInfo.subFormation2Slots[i];

                Vector3 frontDirection = new Vector3(1, -1, 0);
                frontDirection.Normalize();
                Vector3 rightFrontDirection = new Vector3(frontDirection.y, -frontDirection.x, 0);
                Vector3 relativePos = rightFrontDirection * slot.x * 50 + frontDirection * slot.y * 50;
                relativePos.y *= 0.571f;      //remap to 1000 x 1000, +500 X. rhombus 700x400


                Vector3 attacker_base_pos = attacker_base_pos2 + relativePos;
                
                int x = Mathf.RoundToInt(attacker_base_pos.x);
                int y = Mathf.RoundToInt(attacker_base_pos.y);
				
				if(_create_new)
				{
					if(_create_subformaion_no == 2)
					{
						GameObject playSpaceObjectGo = ResourceManager.Instance.CreateObject("Units", "PlaySpaceObjectShips", space);
						if(playSpaceObjectGo != null)
						{
							PlaySpaceObject playSpaceObject = playSpaceObjectGo.GetComponent<PlaySpaceObject>();
							if(playSpaceObject != null)
							{
								playSpaceObject.Init(1, newUnitNo, 0, 0, 0, 0, x, y, true);
								playSpaceObject.SetSubFormationId(2);
								playSpaceObject.SetSubFormationSlotId(slot.slotid);
								
								attackerPlaySpaceObjects.Add(newUnitNo, playSpaceObject);
								
								newUnitNo++;
							}
						}
					}
					else
					{
						newUnitNo++;
					}
				}
				else
				{
					PlaySpaceObject psObj = GetPlaySpaceObjectByFormationSlotId(2, slot.slotid);
					if(psObj != null)
					{
						psObj.Init(1, psObj.unitno, psObj.unitid, psObj.unitcount, psObj.unitlevel, psObj.specializationId, x, y, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Asks the game server for another enemy. want_to_search blocks EndBattle until a network
	/// failure clears it.
	/// </summary>
	public void OnClickSearchNextEnemy()
	{
        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");

        var post_data = new WWWForm();
		post_data.AddField("wantnew", 1);
		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "search_enemy", post_data);
		want_to_search = true;
	}
	
	/// <summary>
	/// Sends end_battle only from the commanding client, and only when no exit, search or start
	/// request is pending. want_to_exit stays set unless an error reply clears it.
	/// </summary>
	public void EndBattle()
	{
		if(GenericSingleton<PlayInfo>.Instance.i_have_control && !want_to_exit && !want_to_search && !want_to_start_battle)
		{
			var post_data = new WWWForm();
			post_data.AddField("warsimno", GenericSingleton<PlayInfo>.Instance.warsimno.ToString());
			NetworkManager.Instance.SendPacketToWarsimServer(this, "end_battle", post_data);
			want_to_exit = true;
		}
	}

    /// <summary>
    /// A failed request clears the search guard, so EndBattle works again.
    /// </summary>
    public override void NetworkFailCallback()
    {
        base.NetworkFailCallback();

        want_to_search = false;
    }
	
	/// <summary>
	/// In a replay this leaves at once. In a running live battle it asks for confirmation, adding a
	/// defeat warning when neither the core nor 50% of the base has been destroyed, except in an
	/// exercise. Before the start it calls EndBattle directly.
	/// </summary>
	public void OnClickGotoHome()
	{
        if (!GenericSingleton<PlayInfo>.Instance.replay_mode)
        {
            if (GenericSingleton<PlayInfo>.Instance.battle_started)
            {
                GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
                if (go != null)
                {
                    string question;
                    if (GenericSingleton<PlayInfo>.Instance.is_excersice)
                    {
                        question = "모의전투를 종료하시겠습니까?";
                    }
                    else if (!defender_core_destroyed && !defender_50_percent_destroyed)
                    {
                        question = "전투를 종료하시겠습니까?\n" + "지금 종료하시면 패배하게 됩니다.";
                    }
                    else
                    {
                        question = "전투를 종료하시겠습니까?";
                    }

                    go.SetActive(true);
                    go.GetComponent<OkCancelPopup>().Init(gameObject, "EndBattle", null, question);
                }
            }
            else
            {
                EndBattle();
                SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
            }
        }
        else
        {
            GenericSingleton<PlayInfo>.Instance.simulation_play = false;
            will_exit = true;
            GameManager.Instance.ChangeScene("Defense");

            SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");

        }
	}
	
	/// <summary>
	/// Common exit used by the popups: simulation stops, the Update chain freezes, and the Defense
	/// scene loads.
	/// </summary>
	public void OnClickConfirmExit()
	{
        GenericSingleton<PlayInfo>.Instance.simulation_play = false;
        will_exit = true;
        GameManager.Instance.ChangeScene("Defense");
	}
	
	/// <summary>
	/// Reloads the scene one second later through Update, which sends a fresh get_warsim_info.
	/// </summary>
	public void OnClickConformRetryGetWarsimInfo()
	{
        want_to_reload = true;
        want_to_reload_timer = Time.time + 1.0f;
	}

    /// <summary>
    /// Handles the Ready press. It marks ready_complete, works out which subformations have a saved
    /// unit in any slot (the first filled slot is enough), and schedules the warp-point prompt 0.8
    /// s later. It then clears the attacker objects and resets total_attacker_count.
    /// </summary>
    public void OnClickReadyBattle()
    {
        UIManager.Instance.sceneBase.SetTutorialEvent("clickreadybattle");

        SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");

        SetUIForReadyBattle();

        ready_complete = true;

        need_subformation1_start_pos = false;
        need_subformation2_start_pos = false;

        string keyname;
        string keyname2;

        int unitid = 0;
        int unitcount = 0;
        if (GameManager.Instance.formationInfos.ContainsKey(GenericSingleton<PlayInfo>.Instance.battle_formationid))
        {
            FormationInfo formationInfo = GameManager.Instance.formationInfos[GenericSingleton<PlayInfo>.Instance.battle_formationid];

            for (int i = 0, imax = formationInfo.subFormation1Slots.Count; i < imax; ++i)
            {
                FormationInfo.Slot slot = formationInfo.subFormation1Slots[i];

                keyname = string.Format("SubFormation{0}_Slot{1}_UnitId", 1, slot.slotid);
                keyname2 = string.Format("SubFormation{0}_Slot{1}_UnitCount", 1, slot.slotid);
                if (PlayerPrefs.HasKey(keyname) && PlayerPrefs.HasKey(keyname2))
                {
                    unitid = PlayerPrefs.GetInt(keyname);
                    unitcount = PlayerPrefs.GetInt(keyname2);

                    if (unitid > 0 && unitcount > 0)
                    {
                        need_subformation1_start_pos = true;
                        break;
                    }
                }
            }

            for (int i = 0, imax = formationInfo.subFormation2Slots.Count; i < imax; ++i)
            {
                FormationInfo.Slot slot = formationInfo.subFormation2Slots[i];

                keyname = string.Format("SubFormation{0}_Slot{1}_UnitId", 2, slot.slotid);
                keyname2 = string.Format("SubFormation{0}_Slot{1}_UnitCount", 2, slot.slotid);
                if (PlayerPrefs.HasKey(keyname) && PlayerPrefs.HasKey(keyname2))
                {
                    unitid = PlayerPrefs.GetInt(keyname);
                    unitcount = PlayerPrefs.GetInt(keyname2);

                    if (unitid > 0 && unitcount > 0)
                    {
                        need_subformation2_start_pos = true;
                        break;
                    }
                }
            }
        }

        //Say Choose start position
        say_warp_pos_timer1 = Time.time + 0.8f;

        PrepareFormation(true);

        total_attacker_count = 0;
    }

    /// <summary>
    /// Flips auto battle and saves it to the AutoBattle preference only when the save option is on;
    /// it returns the new state.
    /// </summary>
    public bool ToggleAutoBattle()
    {
        isAutoBattle = !isAutoBattle;

        if (GameManager.Instance.optionSaveAutoBattle)
        {
            if (isAutoBattle)
                PlayerPrefs.SetInt("AutoBattle", 1);
            else
                PlayerPrefs.SetInt("AutoBattle", 0);

            PlayerPrefs.Save();
        }

        return isAutoBattle;
    }

    public bool IsAutoBattle()
    {
        return isAutoBattle;
    }

    /// <summary>
    /// Converts the tapped world point to space-local. A point inside any force field (id 302) is
    /// refused. A point within attack range of the core (1001) or a controller (303) asks for
    /// confirmation. Otherwise the warp point is taken at once.
    /// </summary>
    public void OnClickSubformationStartPos(Vector3 _worldPos)
    {
        attackerWarpSpaceLocalPos = space.transform.worldToLocalMatrix.MultiplyPoint3x4(_worldPos);
        
        bool isDefenseTower = false;
        bool isForceField = false;

        
        foreach (KeyValuePair<int, PlaySpaceObject> kv in defensePlaySpaceObjects)
        {
            if (kv.Value.unitid == 302)
            {
                Vector3 pos = kv.Value.transform.localPosition;
                // Distance test on an ellipse: y differences are scaled by 1.751313, about 1 /
                // 0.571, which undoes the vertical squash SetFormation applies, and the result is
                // compared with (range × 10)². Force fields use a fixed range of 60, giving a
                // radius of 600 along x and about 343 along y.
                float dis = (attackerWarpSpaceLocalPos.x - pos.x) * (attackerWarpSpaceLocalPos.x - pos.x) + (attackerWarpSpaceLocalPos.y - pos.y) * (attackerWarpSpaceLocalPos.y - pos.y) * 1.751313f * 1.751313f;
                float tot = 60 * 60 * 100;
                if (dis < tot)
                {
                    isForceField = true;
                }
            }
            else if (kv.Value.unitid == 1001 || kv.Value.unitid == 303)
            {
                Vector3 pos = kv.Value.transform.localPosition;
                int unit_attack_range = kv.Value.unit_attack_range;
                float dis = (attackerWarpSpaceLocalPos.x - pos.x) * (attackerWarpSpaceLocalPos.x - pos.x) + (attackerWarpSpaceLocalPos.y - pos.y) * (attackerWarpSpaceLocalPos.y - pos.y) * 1.751313f * 1.751313f;
                float tot = unit_attack_range * unit_attack_range * 100;
                if (dis < tot)
                {
                    isDefenseTower = true;
                }
            }
        }

        if (isForceField)
        {
            GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
            if (go != null)
            {
                go.SetActive(true);
                go.GetComponent<ConfirmPopup>().Init(null, null, "역장의 영향범위 안쪽으로는 워프할 수 없습니다.");
            }
        }
        else if (isDefenseTower)
        {
            GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
            if (go != null)
            {
                go.SetActive(true);
                go.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickSubformationStartPosOk", null, "적의 본진과 너무 가깝습니다.\n이대로 워프를 진행하시겠습니까?");
            }
        }
        else
        {
            OnClickSubformationStartPosOk();
        }
    }

    /// <summary>
    /// The tapped point goes to the first subformation still waiting for one. That subformation's
    /// placeholders are created and loaded, and the next prompt is scheduled 0.5 s later if another
    /// subformation waits. Otherwise setformation_complete is set and the skill tooltip is hidden.
    /// </summary>
    public void OnClickSubformationStartPosOk()
    {
        if (need_subformation1_start_pos)
        {
            need_subformation1_start_pos = false;
            attacker_base_pos1 = attackerWarpSpaceLocalPos;
            SetFormation(GenericSingleton<PlayInfo>.Instance.battle_formationid, true, 1);
            StartCoroutine(CoLoadFormationShipsForStartBattle(1));
            say_warp_pos_timer1 = 0.0f;
            if (!need_subformation2_start_pos)
            {
                setformation_complete = true;
                setformation_load_complete = false;

                //Hide Skill Tooltip
                PlaySkillDescription skillDesc = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                skillDesc.gameObject.SetActive(false);
            }
            else
            {
                //Say Choose start position
                say_warp_pos_timer2 = Time.time + 0.5f;
            }

            ShowFormationInterface(false);
        }
        else if (need_subformation2_start_pos)
        {
            need_subformation2_start_pos = false;
            attacker_base_pos2 = attackerWarpSpaceLocalPos;
            SetFormation(GenericSingleton<PlayInfo>.Instance.battle_formationid, true, 2);
            StartCoroutine(CoLoadFormationShipsForStartBattle(2));
            say_warp_pos_timer2 = 0.0f;

            setformation_complete = true;
            setformation_load_complete = false;

            //Hide Skill Tooltip
            PlaySkillDescription skillDesc = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
            skillDesc.gameObject.SetActive(false);

            ShowFormationInterface(false);
        }
    }

	/// <summary>
	/// Sends the attacker composition as comma-terminated lists built in dictionary order, for
	/// example subformationnos '1,1,2,', with entries at the same position describing one ship,
	/// plus both centers rounded to integers.
	/// </summary>
	public void StartBattle()
	{
		bool allunitempty = true;
        
        string subformationnos = string.Empty;
        string slotnos = string.Empty;
        string nos = string.Empty;
        string ids = string.Empty;
        string counts = string.Empty;

		foreach(KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
		{
            subformationnos = subformationnos + kv.Value.GetSubFormationId().ToString() + ",";
            slotnos = slotnos + kv.Value.GetSubFormationSlotId().ToString() + ",";
            nos = nos + kv.Value.unitno.ToString() + ",";
            ids = ids + kv.Value.unitid.ToString() + ",";
            counts = counts + kv.Value.unitcount.ToString() + ",";

			// If no ship has both a unit id and a count above 0, an exit popup is shown in place
			// of the request.
			if(allunitempty && kv.Value.unitid > 0 && kv.Value.unitcount > 0)
			{
				allunitempty = false;
			}
		}

        if (!allunitempty)
        {
            var post_data = new WWWForm();
			post_data.AddField("warsimno", GenericSingleton<PlayInfo>.Instance.warsimno.ToString());
            post_data.AddField("subformationnos", subformationnos);
            post_data.AddField("slotnos", slotnos);
			post_data.AddField("nos", nos);
            post_data.AddField("ids", ids);
            post_data.AddField("counts", counts);

            post_data.AddField("subformation1_start_posx", Mathf.RoundToInt(attacker_base_pos1.x));
            post_data.AddField("subformation1_start_posy", Mathf.RoundToInt(attacker_base_pos1.y));

            post_data.AddField("subformation2_start_posx", Mathf.RoundToInt(attacker_base_pos2.x));
            post_data.AddField("subformation2_start_posy", Mathf.RoundToInt(attacker_base_pos2.y));

            want_to_start_battle = true;
            NetworkManager.Instance.SendPacketToWarsimServer(this, "start_battle", post_data);
        }
        else
        {
            GameObject go = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
            if (go != null)
            {
                go.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickConfirmExit", "함대가 세팅되지 않았습니다.\n홈으로 돌아갑니다.");
                go.SetActive(true);
            }
        }
    }
    #endregion

    #region View
    private void SetUIForLoading()
    {
        mUI.SetUIForLoading();
    }
	
	/// <summary>
	/// Switches to the pre-battle view. Normal battles queue the camera on the defender core;
	/// explore missions zoom to 1.5 instead.
	/// </summary>
	private void SetUIForSeeingDefenderBase()
	{
        mUI.SetUIForSeeingDefenderBase();

        if (!GenericSingleton<PlayInfo>.Instance.explore_mission)
        {
            nextFocusStep = "find_defender_core";
            nextStepTimer = 0.0f;
        }
        else
        {
            GetComponent<TouchZoom>().SetTargetZoom(1.5f, 1.0f);
        }

        SoundManager.Instance.SetBgmMode("battle_wait");
    }

    private void SetUIForReadyBattle()
	{
        mUI.SetUIForReadyBattle();

        if (!GenericSingleton<PlayInfo>.Instance.explore_mission)
        {
            // If the camera is still within 10 units of defender unit 1 (a squared distance below
            // 100), a move to the attacker base is queued.
            UIPanel panel = transform.Find("ScrollSpace").GetComponent<UIPanel>();
            if (panel != null && defensePlaySpaceObjects.ContainsKey(1))
            {
                Vector2 defensePlaySpacePos = new Vector2(defensePlaySpaceObjects[1].transform.localPosition.x, defensePlaySpaceObjects[1].transform.localPosition.y);

                if ((panel.clipOffset - defensePlaySpacePos).sqrMagnitude < 100.0f)
                {
                    nextFocusStep = "show_attacker_base";
                    nextStepTimer = 0.0f;
                }
            }
        }
	}

	/// <summary>
	/// Switches the UI and music to battle mode; used both for a fresh start and for a resume.
	/// </summary>
	private void SetUIForStartingBattle()
	{
        mUI.SetUIForStartingBattle();

        SoundManager.Instance.SetBgmMode("battle");
	}
	
	/// <summary>
	/// Springs the ScrollSpace panel so the given space-local point comes into view. The point is
	/// turned into a world position, the panel's target offset is its negated local position, and
	/// that target is clamped to the scroll view bounds. Axes the scroll view cannot move on keep
	/// their current value. The default spring strength is 6.
	/// </summary>
	public void MoveFocus(Vector3 _focusSpacePos, float _spring_strength = 6.0f)
	{
		UIPanel panel = transform.Find("ScrollSpace").GetComponent<UIPanel>();
		if(panel != null)
		{
			Vector3 worldPos = panel.transform.localToWorldMatrix.MultiplyPoint3x4(_focusSpacePos);
			
			UIScrollView scrollView = panel.GetComponent<UIScrollView>();
			Vector3 pos = -panel.cachedTransform.InverseTransformPoint(worldPos);
			

			Bounds b = scrollView.bounds;
			Vector3 mov = pos - panel.cachedTransform.localPosition;
            
			// The bounds are shifted by the planned move before clamping, so the offset keeps
			// content edges inside the panel at the destination.
			Vector3 offset = panel.CalculateConstrainOffset(b.min + mov, b.max + mov);

            pos += offset;

			if(!scrollView.canMoveHorizontally) pos.x = panel.cachedTransform.localPosition.x;
			if(!scrollView.canMoveVertically) pos.y = panel.cachedTransform.localPosition.y;

            SpringPanel.Begin(panel.cachedGameObject, pos, _spring_strength);

		}
	}

    /// <summary>
    /// Stolen totals per repository index. The Add methods hand out sequential indices equal to the
    /// current count: 0, 1, 2 and so on.
    /// </summary>
    Dictionary<int, int> crystalRepositories = new Dictionary<int, int>();
    Dictionary<int, int> gasRepositories = new Dictionary<int, int>();
    Dictionary<int, int> antimatterRepositories = new Dictionary<int, int>();
    public int AddCrystalRepository()
    {
        int count = crystalRepositories.Count;
        crystalRepositories.Add(count, 0);
        return count;
    }
    public int AddGasRepository()
    {
        int count = gasRepositories.Count;
        gasRepositories.Add(count, 0);
        return count;
    }
    public int AddAntimatterRepository()
    {
        int count = antimatterRepositories.Count;
        antimatterRepositories.Add(count, 0);
        return count;
    }

    /// <summary>
    /// Stores the repository's running total, replacing the old value rather than adding to it, and
    /// flags Update to recompute the labels. An unknown index still raises the flag.
    /// </summary>
    public void SetStealFromCrystalRepository(int idx, int total_stealed)
    {
        if (crystalRepositories.ContainsKey(idx))
        {
            crystalRepositories[idx] = total_stealed;
        }
        isStealed = true;
    }
    public void SetStealFromGasRepository(int idx, int total_stealed)
    {
        if (gasRepositories.ContainsKey(idx))
        {
            gasRepositories[idx] = total_stealed;
        }
        isStealed = true;
    }
    public void SetStealFromAntimatterRepository(int idx, int total_stealed)
    {
        if (antimatterRepositories.ContainsKey(idx))
        {
            antimatterRepositories[idx] = total_stealed;
        }
        isStealed = true;
    }

    /// <summary>
    /// Stores the awaited target type and refreshes the colliders on every unit. While a skill
    /// waits for a friend, enemy or ground target, the drag controller and formation controller
    /// colliders are turned off; any other value turns them back on.
    /// </summary>
    public string skill_wait_target_type = string.Empty;
	public void RefreshCollider(string _skill_wait_target_type)
	{
        skill_wait_target_type = _skill_wait_target_type;
        
        foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
        {
			kv.Value.RefreshCollider();
		}
        foreach (KeyValuePair<int, PlaySpaceObject> kv in defensePlaySpaceObjects)
        {
			kv.Value.RefreshCollider();
		}
        foreach (KeyValuePair<int, PlaySpaceObject> kv in neutralPlaySpaceObjects)
        {
            kv.Value.RefreshCollider();
        }

        if (skill_wait_target_type != "friend" && skill_wait_target_type != "enemy" && skill_wait_target_type != "ground")
        {
            var go = space.transform.Find("FloatingDragController");
            if (go != null)
            {
                UnityEngine.Collider[] arrayCollider = go.GetComponentsInChildren<UnityEngine.Collider>();
                for (int i = 0, imax = arrayCollider.Length; i < imax; ++i)
                {
                    arrayCollider[i].enabled = true;
                }
            }

            if (playSpaceFormationController1 != null)
            {
                UnityEngine.Collider[] arrayCollider = playSpaceFormationController1.GetComponentsInChildren<UnityEngine.Collider>();
                for (int i = 0, imax = arrayCollider.Length; i < imax; ++i)
                {
                    arrayCollider[i].enabled = true;
                }
            }
            if (playSpaceFormationController2 != null)
            {
                UnityEngine.Collider[] arrayCollider = playSpaceFormationController2.GetComponentsInChildren<UnityEngine.Collider>();
                for (int i = 0, imax = arrayCollider.Length; i < imax; ++i)
                {
                    arrayCollider[i].enabled = true;
                }
            }
        }
        else
        {
            var go = space.transform.Find("FloatingDragController");
            if (go != null)
            {
                UnityEngine.Collider[] arrayCollider = go.GetComponentsInChildren<UnityEngine.Collider>();
                for (int i = 0, imax = arrayCollider.Length; i < imax; ++i)
                {
                    arrayCollider[i].enabled = false;
                }
            }

            if (playSpaceFormationController1 != null)
            {
                UnityEngine.Collider[] arrayCollider = playSpaceFormationController1.GetComponentsInChildren<UnityEngine.Collider>();
                for (int i = 0, imax = arrayCollider.Length; i < imax; ++i)
                {
                    arrayCollider[i].enabled = false;
                }
            }
            if (playSpaceFormationController2 != null)
            {
                UnityEngine.Collider[] arrayCollider = playSpaceFormationController2.GetComponentsInChildren<UnityEngine.Collider>();
                for (int i = 0, imax = arrayCollider.Length; i < imax; ++i)
                {
                    arrayCollider[i].enabled = false;
                }
            }
        }
    }	
    #endregion

    #region DefaultEngagement

    /// <summary>
    /// Lights each defender that needs a satellite controller when it lies inside the range ellipse
    /// of any unit with id 303, using the same y-scaled distance test as warp-point checking.
    /// Defenders outside every range are set unlit.
    /// </summary>
    public void SetDefenderUnderControl()
    {
        foreach (KeyValuePair<int, PlaySpaceObject> kv in defensePlaySpaceObjects)
        {
            if (kv.Value.requireSatelliteController)
            {
                Vector3 psPos = kv.Value.transform.localPosition;

                bool isControlled = false;

                foreach (KeyValuePair<int, PlaySpaceObject> ins in defensePlaySpaceObjects)
                {
                    if (ins.Value.unitid == 303)
                    {
                        Vector3 pos = ins.Value.transform.localPosition;
                        int detectRange = ins.Value.unit_attack_range;
                        float dis = (psPos.x - pos.x) * (psPos.x - pos.x) + (psPos.y - pos.y) * (psPos.y - pos.y) * 1.751313f * 1.751313f;
                        float tot = detectRange * detectRange * 100;
                        if (dis < tot)
                        {
                            isControlled = true;
                            break;
                        }
                    }
                }

                kv.Value.SetLight(isControlled);
            }
        }
    }
    #endregion

    #region Tutorial
    /// <summary>
    /// Runs the tutorial each frame. It first reevaluates play conditions (the play tutorial needs
    /// loading_complete) and drops the current tutorial if its condition fails. It then picks the
    /// first eligible tutorial, runs step actions when the step changes, and swaps the displayed
    /// step object.
    /// </summary>
    public void UpdateTutorial()
    {
        for (int i = 0, imax = tutorialPlayList.Count; i < imax; ++i)
        {
            tutorialPlayList[i].new_step = tutorialPlayList[i].current_step;

            if (tutorialPlayList[i].tutorial_name == "play")
            {
                if (!loading_complete)
                    tutorialPlayList[i].play_condition_ok = false;
                else
                    tutorialPlayList[i].play_condition_ok = true;
            }
        }

        if (currentTutorialPlay != null)
        {
            if (!currentTutorialPlay.play_condition_ok)
            {
                currentTutorialPlay.playing = false;

                if (currentTutorialObject != null && currentTutorialObject.activeSelf)
                    currentTutorialObject.SetActive(false);

                currentTutorialPlay = null;
            }
        } 
        
        if (currentTutorialPlay == null)
        {
            for (int i = 0, imax = tutorialPlayList.Count; i < imax; ++i)
            {
                if (tutorialPlayList[i].play_condition_ok)
                {
                    tutorialPlayList[i].playing = true;
                    tutorialPlayList[i].step_changed = true;
                    currentTutorialPlay = tutorialPlayList[i];
                    break;
                }
            }
        }

        if (currentTutorialPlay != null)
        {
            if (currentTutorialPlay.playing && currentTutorialPlay.step_changed)
            {
                var show = true;

                float alpha = 0.01f;
                bool useCircle = false;
                Transform tutorialObjectParentTf = null;

                bool flip = false;
                int offset_left = 0;
                int offset_top = 0;
                int offset_right = 0;
                int offset_bottom = 0;

                // Step actions for the play tutorial: step 3 zooms in, steps 7, 9 and 11 pause the
                // battle, steps 8, 10 and 12 resume it, and step 15 shows the stored result once.
                if (currentTutorialPlay.tutorial_name == "play")
                {
                    if (currentTutorialPlay.current_step == 3)
                    {
                        GetComponent<TouchZoom>().SetTargetZoom(1.5f, 1.0f);
                    }
                    else if (currentTutorialPlay.current_step == 7 || currentTutorialPlay.current_step == 9 || currentTutorialPlay.current_step == 11)
                    {
                        PauseBattle();
                    }
                    else if (currentTutorialPlay.current_step == 8 || currentTutorialPlay.current_step == 10 || currentTutorialPlay.current_step == 12)
                    {
                        ResumeBattle();
                    }
                    else if (currentTutorialPlay.current_step == 15)
                    {
                        if (resultdata != null)
                        {
                            ShowResult(resultdata);
                            resultdata = null;
                        }
                    }
                }

                if (currentTutorialObject != null)
                {
                    currentTutorialObject.SetActive(false);
                    currentTutorialObject = null;
                }

                if (show)
                {
                    currentTutorialPlay.step_changed = false;
                    currentTutorialObject = ShowTutorialStep(currentTutorialPlay.tutorial_name, currentTutorialPlay.current_step, alpha, useCircle, 0.8f, tutorialObjectParentTf, flip, offset_left, offset_top, offset_right, offset_bottom);
                    
                    if (tutorialObjectParentTf != null )
                        currentTutorialObjectParent = tutorialObjectParentTf.gameObject;
                    else
                        currentTutorialObjectParent = null;
                }
            }
        }

        // The step object follows its parent's visibility; with no current tutorial, it is hidden.
        if (currentTutorialObject != null)
        {
            if (currentTutorialPlay != null)
            {
                if (currentTutorialObjectParent != null && currentTutorialObjectParent.activeInHierarchy != currentTutorialObject.activeInHierarchy)
                    currentTutorialObject.SetActive(currentTutorialObjectParent.activeInHierarchy);
            }
            else
            {
                if (currentTutorialObject.activeSelf)
                    currentTutorialObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Advances tutorial steps on scene events, and only while a tutorial is playing outside visit
    /// mode. A full-screen click always moves one step. A timeout moves one step from steps 3, 6,
    /// 8, 10 and 14. Ready jumps from step 3 or 4 to step 5, battle start moves step 5 on, and the
    /// result jumps to step 13.
    /// </summary>
    public override void SetTutorialEvent(string eventname, GameObject objParent = null, int param = 0)
    {
        if (!GameManager.Instance.isVisitMode && currentTutorialPlay != null && currentTutorialPlay.playing)
        {
            switch (eventname)
            {
                case "clickfullscreen":
                    {
                        currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
                        currentTutorialPlay.step_changed = true;
                    }
                    break;
                case "timeover":
                    {
                        if (currentTutorialPlay.tutorial_name == "play")
                        {
                            if (currentTutorialPlay.current_step == 3 || currentTutorialPlay.current_step == 6
                                || currentTutorialPlay.current_step == 8 || currentTutorialPlay.current_step == 10
                                || currentTutorialPlay.current_step == 14)
                            {
                                currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
                                currentTutorialPlay.step_changed = true;
                            }
                        }
                    }
                    break;
                case "clickreadybattle":
                    {
                        if (currentTutorialPlay.tutorial_name == "play")
                        {
                            if (currentTutorialPlay.current_step == 3 || currentTutorialPlay.current_step == 4)
                            {
                                currentTutorialPlay.current_step = 5;
                                currentTutorialPlay.step_changed = true;
                            }
                        }
                    }
                    break;
                case "startbattle":
                    {
                        if (currentTutorialPlay.tutorial_name == "play")
                        {
                            if (currentTutorialPlay.current_step == 5)
                            {
                                currentTutorialPlay.current_step = currentTutorialPlay.current_step + 1;
                                currentTutorialPlay.step_changed = true;
                            }
                        }
                    }
                    break;
                case "battleresult":
                    {
                        if (currentTutorialPlay.tutorial_name == "play")
                        {
                            currentTutorialPlay.current_step = 13;
                            currentTutorialPlay.step_changed = true;
                        }
                    }
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Builds one formation controller per subformation when it is missing, hands each attacker to
    /// its controller, focuses controller 1, shows the skill panel and refreshes the active skills.
    /// Calling it again reuses the existing controllers.
    /// </summary>
    public void PrepareController()
    {
        PlaySpaceObject attacker = null;
        foreach (KeyValuePair<int, PlaySpaceObject> kv in attackerPlaySpaceObjects)
        {
            attacker = kv.Value;
            attacker.ShowSelected(false);

            if (attacker.GetSubFormationId() == 1)
            {
                if (playSpaceFormationController1 == null)
                {
                    GameObject controlObj = ResourceManager.Instance.CreateObject("Units", "PlaySpaceFormationController", space);
                    playSpaceFormationController1 = controlObj.GetComponent<PlaySpaceFormationController>();
                    playSpaceFormationController1.Init(1);
                }
                attacker.SetSubFormationController(playSpaceFormationController1);
            }
            else if (attacker.GetSubFormationId() == 2)
            {
                if (playSpaceFormationController2 == null)
                {
                    GameObject controlObj = ResourceManager.Instance.CreateObject("Units", "PlaySpaceFormationController", space);
                    playSpaceFormationController2 = controlObj.GetComponent<PlaySpaceFormationController>();
                    playSpaceFormationController2.Init(2);
                }
                attacker.SetSubFormationController(playSpaceFormationController2);
            }
        }

        if (playSpaceFormationController1 != null)
        {
            playSpaceFormationController1.SetFocus();
        }

        playUISkillPanel.gameObject.SetActive(true);

        if (playSpaceFormationController1 != null)
            playSpaceFormationController1.RefreshActiveSkill();

        if (playSpaceFormationController2 != null)
            playSpaceFormationController2.RefreshActiveSkill();
    }

    #region Skills
    /// <summary>
    /// Creates the skill objects once per scene. An adjutant skill card with an id above 0 at index
    /// i gets key i + 1. A tactical skill with an id, level and count above 0 gets key 101, with
    /// its remaining uses preset from the count.
    /// </summary>
    public void PrepareSkills()
    {
        if (!prepare_skill)
        {
            prepare_skill = true;

            for (int i = 0, imax = GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_ids.Count; i < imax; ++i)
            {
                if (GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_ids[i] > 0)
                {
                    GameObject skillObjGo = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectAdjutant", space);
                    if (skillObjGo != null)
                    {
                        skillObjects.Add(i + 1, skillObjGo.GetComponent<SkillObject>());
                    }
                }
            }

            //Tactical Skill
            if (GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_id > 0 && GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_level > 0 && GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_count > 0)
            {
                GameObject skillObjGo = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectTactical", space);
                if (skillObjGo != null)
                {
                    SkillObject skillObj = skillObjGo.GetComponent<SkillObject>();
                    skillObj.action_remain_count = GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_count;
                    skillObjects.Add(101, skillObj);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Stops simulation, opens the result popup with the server's data, disables the particle
    /// camera and hides any skill description panel.
    /// </summary>
    public void ShowResult(JSONNode _resultdata)
    {
        GenericSingleton<PlayInfo>.Instance.simulation_play = false;

        GameObject go = UIManager.Instance.GetInstantPanelPopup("UI", "PlayResultPopup", true);
        if (go != null)
        {
            go.GetComponent<PlayResultPopup>().Init(_resultdata);
            go.SetActive(true);
        }

        UIManager.Instance.GetParticleCamera().enabled = false;

        GameObject pp = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", false);
        if (pp != null)
        {
            pp.SetActive(false);
        }
    }

    /// <summary>
    /// Pauses through the server, and only during the first-attack tutorial of a started battle
    /// that is not already paused. The pause_battle reply sets battle_paused.
    /// </summary>
    public void PauseBattle()
    {
        if (GenericSingleton<PlayInfo>.Instance.battle_started)
        {
            if (GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack)
            {
                if (!GenericSingleton<PlayInfo>.Instance.battle_paused)
                {
                    var post_data = new WWWForm();
                    post_data.AddField("warsimno", GenericSingleton<PlayInfo>.Instance.warsimno.ToString());
                    post_data.AddField("pause", 1);
                    NetworkManager.Instance.SendPacketToWarsimServer(this, "pause_battle", post_data);
                }
            }
        }
    }

    /// <summary>
    /// Mirror of PauseBattle: it sends pause 0 only when the battle is paused, and the reply resets
    /// synctime.
    /// </summary>
    public void ResumeBattle()
    {
        if (GenericSingleton<PlayInfo>.Instance.battle_started)
        {
            if (GenericSingleton<PlayInfo>.Instance.is_tutorial_first_attack)
            {
                if (GenericSingleton<PlayInfo>.Instance.battle_paused)
                {
                    var post_data = new WWWForm();
                    post_data.AddField("warsimno", GenericSingleton<PlayInfo>.Instance.warsimno.ToString());
                    post_data.AddField("pause", 0);
                    NetworkManager.Instance.SendPacketToWarsimServer(this, "pause_battle", post_data);
                }
            }
        }
    }

	/// <summary>
	/// Overridden with an empty body, so tutorial step callbacks have no effect in this scene.
	/// </summary>
	public override void ShowTutorialStepCallback(string tutorialname, int substep_id, AdviceStepInfo tutorialStepInfo)
	{
    }

    /// <summary>
    /// Comparison for List.Sort. Units with unit_attack above 0 come first, then units with
    /// unit_attack_type above 0, then the one nearest sortingPos by squared distance. For example,
    /// an armed unit 900 away sorts before an unarmed one 100 away.
    /// </summary>
    public static int SortByDistance(PlaySpaceObject oa, PlaySpaceObject ob)
    {
        int firstAttack = (oa.unit_attack > 0) ? 1 : 0;
        int secondAttack = (ob.unit_attack > 0) ? 1 : 0;

        int ret = secondAttack.CompareTo(firstAttack);
        if (ret == 0)
        {
            int firstDirectAttack = (oa.unit_attack_type > 0) ? 1 : 0;
            int secondDirectAttack = (ob.unit_attack_type > 0) ? 1 : 0;

            int ret2 = secondDirectAttack.CompareTo(firstDirectAttack);
            if (ret2 == 0)
            {
                float pos = (sortingPos - oa.transform.localPosition).sqrMagnitude;
                float opos = (sortingPos - ob.transform.localPosition).sqrMagnitude;
                return pos.CompareTo(opos);
            }
            else
            {
                return ret2;
            }
        }
        else
        {
            return ret;
        }
    }

    /// <summary>
    /// Reference point for SortByDistance; it is static because the comparison is a static method.
    /// </summary>
    static Vector3 sortingPos = Vector3.zero;


    /// <summary>
    /// Shows the opening narration for the tutorial replay for 5 s and queues the camera onto a
    /// moving attacker 0.2 s later. The narration calls ShowTutorialReplayStartTimeOver by name
    /// when it ends.
    /// </summary>
    public void ShowTutorialReplayStart()
    {
        FullscreenNarration fscScript = UIManager.Instance.GetInstantPanelPopup("UI", "FullscreenNarration", true).GetComponent<FullscreenNarration>();
        fscScript.gameObject.SetActive(true);
        fscScript.Init(gameObject, "ShowTutorialReplayStartTimeOver", 5.0f, "밖이 매우 소란스럽다.\n적의 공격이 시작된 것 같다.", 0.1f, 1.0f, true);

        nextFocusStep = "find_moving_attacker";
        nextStepTimer = Time.time + 0.2f;
    }

    /// <summary>
    /// Shows the closing narration for the tutorial replay. When it ends, it calls
    /// ShowTutorialReplayFinalTimeOver by name.
    /// </summary>
    public void ShowTutorialReplayFinal()
    {
        FullscreenNarration fscScript = UIManager.Instance.GetInstantPanelPopup("UI", "FullscreenNarration", true).GetComponent<FullscreenNarration>();
        fscScript.gameObject.SetActive(true);
        fscScript.Init(gameObject, "ShowTutorialReplayFinalTimeOver", 5.0f, "안드로메다력 3437년\n벨시움 섹터 디아스 행성의 본부와 시설은 적의 공격으로 폐허가 되었다.", 0.5f, 0.01f, false, true);
    }

    /// <summary>
    /// Hides the narration object that finished.
    /// </summary>
    public void ShowTutorialReplayStartTimeOver(GameObject caller)
    {
        if (caller != null)
        {
            caller.SetActive(false);
        }
    }

    /// <summary>
    /// Leaves for the Defense scene with forceDestroyDefense set in GameManager.
    /// </summary>
    public void ShowTutorialReplayFinalTimeOver(GameObject caller)
    {
        GameManager.Instance.forceDestroyDefense = true;
        GameManager.Instance.ChangeScene("Defense");
    }

    /// <summary>
    /// Fills the voice table once per scene start. Each ship id has an idle list (100000 + id) and
    /// an attack list (200000 + id), and one shared list of radio noises is added on top.
    /// </summary>
    public void InitShipVoiceSound()
    {
        shipVoices.Add(100101, new List<string> {
                                                    "01.탐사정01_스탠바이",
                                                    "01.탐사정02_레디",
                                                    "01.탐사정03_레이더",
                                                    "01.탐사정04_스캔",
                                                    "01.탐사정05_무브"
                                                });
        shipVoices.Add(200101, new List<string> {
                                                    "01.탐사정06_오케이",
                                                    "01.탐사정07_예스",
                                                    "01.탐사정08_라저",
                                                    "01.탐사정09_샷",
                                                    "01.탐사정10_스타트",
                                                });
        shipVoices.Add(100102, new List<string> {
                                                    "02.전투기01_출격대기-01",
                                                    "02.전투기02_예사령관님-01",
                                                    "02.전투기03_이동합니다",
                                                    "02.전투기04_확인완료",
                                                    "02.전투기05_사격준비"
                                                });
        shipVoices.Add(200102, new List<string> {
                                                    "02.전투기06_공격합니다",
                                                    "02.전투기07_아주좋군",
                                                    "02.전투기08_박살내라",
                                                    "02.전투기09_타겟확인",
                                                });
        shipVoices.Add(100103, new List<string> {
                                                    "03.전략폭격기01_준비중",
                                                    "03.전략폭격기02_이동",
                                                    "03.전략폭격기03_조준대기",
                                                    "03.전략폭격기04_좌표설정",
                                                    "03.전략폭격기06_재장전"
                                                });
        shipVoices.Add(200103, new List<string> {
                                                    "03.전략폭격기05_발사",
                                                    "03.전략폭격기07_공격",
                                                    "03.전략폭격기08_폭격",
                                                });
        shipVoices.Add(100104, new List<string> {
                                                    "04.초계함01_불러만주십시요",
                                                    "04.초계함02_수리대기중",
                                                    "04.초계함03_수리드론준비",
                                                    "04.초계함07_파괴율분석",
                                                    "04.초계함08_장난아닙니다"
                                                });
        shipVoices.Add(200104, new List<string> {
                                                    "04.초계함04_좋습니다",
                                                    "04.초계함05_공격시작",
                                                });
        shipVoices.Add(100105, new List<string> {
                                                    "05.강습함01_강습대기중",
                                                    "05.강습함02_약탈준비중",
                                                    "05.강습함03_드론준비완료_1",
                                                    "05.강습함04_예사령관님-01"
                                                });
        shipVoices.Add(200105, new List<string> {
                                                    "05.강습함05_공격하라",
                                                    "05.강습함06_접근중입니다",
                                                    "05.강습함07_목표물확보",
                                                    "05.강습함08_알겠습니다"
                                                });
        shipVoices.Add(100106, new List<string> {
                                                    "06.구축함01_방어막준비",
                                                    "06.구축함02_명령대기중",
                                                    "06.구축함03_은폐대기중",
                                                    "06.구축함04_다없애버리겠습니다"
                                                });
        shipVoices.Add(200106, new List<string> {
                                                    "06.구축함05_가루로만들겠습니다",
                                                    "06.구축함07_공격합니다",
                                                    "06.구축함08_별것아닙니다",
                                                    "06.구축함09_사라지게해주지"
                                                });
        shipVoices.Add(100107, new List<string> {
                                                    "07.순양함01_센서확인",
                                                    "07.순양함02_준비중",
                                                    "07.순양함03_발사대기중",
                                                    "07.순양함04_명령만해주십시요",
                                                    "07.순양함09_시스템온"
                                                });
        shipVoices.Add(200107, new List<string> {
                                                    "07.순양함05_다쓸어버리겠습니다",
                                                    "07.순양함06_파괴하라",
                                                    "07.순양함07_좌표확인",
                                                    "07.순양함08_제거합니다"
                                                });
        shipVoices.Add(100108, new List<string> {
                                                    "08.지원함01_후방대기중",
                                                    "08.지원함02_지원대기중",
                                                    "08.지원함03_유도방해기준비완료",
                                                    "08.지원함04_이동합니다",
                                                    "08.지원함05_적이앞에있습니다",
                                                    "08.지원함08_전파방해"
                                                });
        shipVoices.Add(200108, new List<string> {
                                                    "08.지원함06_공격",
                                                    "08.지원함07_전부파괴하라"
                                                });
        shipVoices.Add(100109, new List<string> {
                                                    "09.전함01_쓸만하군",
                                                    "09.전함02_보호막준비",
                                                    "09.전함03_문제없소",
                                                    "09.전함04_준비되었소",
                                                    "09.전함06_방어막을확인해",
                                                    "09.전함07_애송이같은녀석들"
                                                });
        shipVoices.Add(200109, new List<string> {
                                                    "09.전함05_쓸어버려라",
                                                    "09.전함08_살아남지못할것이다"
                                                });
        shipVoices.Add(100110, new List<string> {
                                                    "10.행성파괴함01_이동합니다",
                                                    "10.행성파괴함02_은폐장가동중",
                                                    "10.행성파괴함03_특수장갑사용중",
                                                    "10.행성파괴함04_은폐장유지",
                                                    "10.행성파괴함05_속도가느립니다",
                                                    "10.행성파괴함09_시스템가동"
                                                });
        shipVoices.Add(200110, new List<string> {
                                                    "10.행성파괴함06_입자포가동",
                                                    "10.행성파괴함07_레이저빔준비",
                                                    "10.행성파괴함08_먼지조차남지않을것입니다",
                                                    "10.행성파괴함10_전부파괴하라"
                                                });
        shipVoiceNoises = new List<string> {
                                                    "교신음_백그라운드_type1",
                                                    "교신음_백그라운드_type2",
                                                    "교신음_백그라운드_type3",
                                                    "교신음_백그라운드_type4",
                                                    "교신음_백그라운드_type5(long_ver)",
                                                    "교신음_백그라운드_type6"
                                                };

    }

    /// <summary>
    /// Plays one random voice line for the ship, idle or attack, along with one random radio noise.
    /// Calls within 2.5 s of the last played line are ignored, and ships without a table entry play
    /// nothing and do not reset the timer.
    /// </summary>
    public void PlayShipVoiceSound(int shipid, bool attack)
    {
        if (shipVoiceTime == 0 || shipVoiceTime + 2.5f < Time.time)
        {
            shipVoiceTime = Time.time;

            // For example, ship 105 attacking gives key 200105, and the same ship idle gives key
            // 100105.
            int key = attack ? 200000 + shipid : 100000 + shipid;

            if (shipVoices.ContainsKey(key))
            {
                int rnd = UnityEngine.Random.Range(0, shipVoices[key].Count);
                SoundManager.Instance.PlayUISound(shipVoices[key][rnd]);

                rnd = UnityEngine.Random.Range(0, shipVoiceNoises.Count);
                SoundManager.Instance.PlayUISound(shipVoiceNoises[rnd]);
            }
        }
    }
}
