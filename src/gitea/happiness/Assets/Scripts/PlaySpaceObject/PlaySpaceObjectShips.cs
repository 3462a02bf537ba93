/*
 * Shows a fleet in the play space as a group of SpriteUnitShip sprites and animates it between
 * server updates. UpdatePlayUnitStatus stores each reported position and the next position, turns
 * their gap into a desired velocity, and sets a 2.5 second correction drift. UpdateCallback runs
 * each frame: it eases the real velocity toward that target, moves the transform, turns the
 * heading smoothly and passes the angle to every ship. Warps are a small state machine:
 * PrepareWarp sets step 1, then WarpIn, WarpOut or WarpInAndOut start a timed lerp that
 * UpdateCallback plays and ends. During simulation play the same callback also matches boosters,
 * force fields, ship count and per-ship hp to the fleet counters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Fleet form of PlaySpaceObject: one GameObject that parents many ship sprites and drives them all
/// from the shared unit state.
/// </summary>
public class PlaySpaceObjectShips : PlaySpaceObject
{
    float simtime = 0.0f;
    /// <summary>
    /// Last server snapshot. simPos is the reported position and simNextPos the position expected
    /// half a second later, so their difference divided by 0.5 gives desiredVelocity.
    /// </summary>
    Vector3 simPos = Vector3.zero;
    Vector3 simNextPos = Vector3.zero;
    /// <summary>
    /// Target velocity. currentVelocity eases toward it each frame, and it is zeroed while the
    /// battle is paused.
    /// </summary>
    Vector3 desiredVelocity = Vector3.zero;
    /// <summary>
    /// Position integrated locally each frame and written to the transform. It can drift from
    /// simPos, and smoothingVelocity pulls it back.
    /// </summary>
    Vector3 currentPos = Vector3.zero;
    Vector3 currentVelocity = Vector3.zero;
    /// <summary>
    /// Seconds of correction drift left. Example: if currentPos lags simPos by 50 units,
    /// smoothingVelocity is 20 units/s for 2.5 s, which closes the 50-unit gap.
    /// </summary>
    float smoothingTime = 0f;
    Vector3 smoothingVelocity = Vector3.zero;
    /// <summary>
    /// Unit heading vector. angle is its atan2 in radians, and it is what every ship receives.
    /// </summary>
    Vector3 smoothDirection = Vector3.zero;
    float angle = 0f;

    /// <summary>
    /// 0 is normal movement; 1 keeps moving while turning toward warpPos; 2 lerps the warp-in leg;
    /// 3 lerps the warp-out leg. Steps above 1 are ended by the timer checks at the top of
    /// UpdateCallback.
    /// </summary>
    int warpProcessStep;
    int warpMode;              // 1:외부에서 진입, 2:외부로 진출, 3:워프 벡터 위치에서 잠시 스킬 발동
    /// <summary>
    /// Time.time when WarpIn, WarpOut or WarpInAndOut started; every phase duration is measured
    /// from it.
    /// </summary>
    float warpTimer;
    /// <summary>
    /// Destination of every warp move, in the parent's local space. It is set by PrepareWarp.
    /// </summary>
    Vector3 warpPos;
    float warpInTime = 0.5f;
    Vector3 warpInStartPos = Vector3.zero;
    Vector3 warpInEndPos = Vector3.zero;
    float warpOutTime = 0.5f;
    Vector3 warpOutStartPos = Vector3.zero;
    Vector3 warpOutEndPos = Vector3.zero;
    bool warpInOutFlash;
    /// <summary>
    /// Set by a warp-out PrepareWarp and cleared by WarpOut. While it is true, boosters are kept
    /// off during simulation play.
    /// </summary>
    bool warpHideShip;
    /// <summary>
    /// Makes StartWarp go to the ships once, on the first frame of step 3.
    /// </summary>
    bool warpOutStartEffect;

    /// <summary>
    /// Root of the selection rings; ShowInterface toggles it.
    /// </summary>
    public GameObject objPositionCircle;
    /// <summary>
    /// Ring sprites whose names, alphas and visibility are rewritten by ShowSelected for the three
    /// selection looks.
    /// </summary>
    public UISprite spInnerCircle;
    public UISprite spInnerCircleS3;
    public UISprite spInnerCircleS4;
    public UISprite spInnerCircleS5;
    public UISprite spInnerCircleS6;
    public UISprite spMidCircle;
    public UISprite spOuterCircle;
    public UISprite spCircleDir;
    public UISprite spCircleDirArrow;
    public UISprite spCircleDeactive;
    public SpaceSkillIcon activeSpaceSkillIcon;

    // boosters
    bool showBooster = false;

    // skill effect
    GameObject objSkillBuffAggra;

    public bool isNatsBuff;
    GameObject natsBuffEffect;

    /// <summary>
    /// Index order matters: index 0 takes shield hits and is returned by GetFirstSpriteUnit, ships
    /// are removed from the end, and per-ship hp is assigned by index.
    /// </summary>
    List<SpriteUnitShip> ships = new List<SpriteUnitShip>();
    /// <summary>
    /// Gives each ship index its formation offset.
    /// </summary>
    FleetShipMatrix fleetShipMatrix = new FleetShipMatrix();

    /// <summary>
    /// SetUnit runs before base.Init, so its check against unitid sees the value held before this
    /// call.
    /// </summary>
    public override void Init(int _owner_type, int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, bool _isAttacker, int _crystal, int _gas, int _antimatter)
    {
        SetUnit(_unitid, _unitcount, _specializationId);

        base.Init(_owner_type, _unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _isAttacker, _crystal, _gas, _antimatter);

        // Resets motion so the fleet starts at rest at its current transform position.
        simtime = Time.time;
        simPos = transform.localPosition;
        simNextPos = transform.localPosition;
        desiredVelocity = Vector3.zero;

        currentPos = transform.localPosition;
        currentVelocity = Vector3.zero;

        // Starting heading is a 45-degree diagonal: attackers face (1,-1), an angle of -45
        // degrees, and defenders face (-1,1), an angle of 135 degrees.
        if (_isAttacker)
        {
            smoothDirection.x = 1;
            smoothDirection.y = -1;
        }
        else
        {
            smoothDirection.x = -1;
            smoothDirection.y = 1;
        }
        smoothDirection.Normalize();
        angle = Mathf.Atan2(smoothDirection.y, smoothDirection.x);

        ShowSelected(false);
        if (_owner_type == 1)
        {
            SetSkillIcon();
        }

        // Update runs once here, before any frame passes. Boosters are then switched off on every
        // ship, which matches showBooster starting as false.
        Update();
        for (int i = 0, laster = ships.Count; i < laster; i++)
            ships[i].ShowBooster(false);
    }

    /// <summary>
    /// Works in three stages: end timed warp phases, move and turn the fleet according to
    /// warpProcessStep, then, in simulation play, match the ship visuals to the counters.
    /// </summary>
    public override void UpdateCallback()
    {
        // Mode 1 ends 0.5 s after WarpIn by destroying this object. Mode 2 ends after warpOutTime.
        // Mode 3 chains two legs: after warpInTime it moves the fleet to warpOutStartPos and
        // enters step 3, and it ends after both times have passed (0.1 + 0.4 = 0.5 s).
        if (warpProcessStep > 1)
        {
            if (warpMode == 1)
            {
                if (warpProcessStep == 2 && Time.time > warpTimer + warpInTime)
                {
                    warpProcessStep = 0;
                    for (int i = 0, laster = ships.Count; i < laster; i++)
                    {
                        ships[i].WarpFlashSmall();
                        ships[i].EndWarp();
                    }
                    DoDestroy(true);
                }
            }
            else if (warpMode == 2)
            {
                if (warpProcessStep == 3 && Time.time > warpTimer + warpOutTime)
                {
                    warpProcessStep = 0;
                    for (int i = 0, laster = ships.Count; i < laster; i++)
                    {
                        ships[i].EndWarp();
                    }
                }
            }
            else if (warpMode == 3)
            {
                if (warpProcessStep == 2)
                {
                    if (Time.time > warpTimer + warpInTime)
                    {
                        warpProcessStep = 3;
                        for (int i = 0, laster = ships.Count; i < laster; i++)
                        {
                            ships[i].WarpFlashSmall();
                        }
                        // This placement skips part of the path. The in-leg stops 15% of the way
                        // to warpPos, and the out-leg starts at 70%.
                        transform.localPosition = warpOutStartPos;
                        for (int i = 0, laster = ships.Count; i < laster; i++)
                            ships[i].WarpFlash(false);
                    }
                }
                else if (warpProcessStep == 3)
                {
                    if (Time.time > warpTimer + warpInTime + warpOutTime)
                    {
                        warpProcessStep = 0;
                        for (int i = 0, laster = ships.Count; i < laster; i++)
                        {
                            ships[i].EndWarp();
                        }

                        // WarpInAndOut hid the fleet king's direction circle, so ShowSelected
                        // brings the rings back.
                        if (attacker_sub_formation_slotid == 1)
                            ShowSelected(isSelected);
                    }
                }
            }
        }

        // Normal movement, following the server-driven desiredVelocity.
        if (warpProcessStep == 0)
        {
            // move Ships ( by syncSimulationPlay )

            float pascene_unitspeed = 1f / (float)(unitid - 100);
            float pascene_speed = 1f / (float)((unitid - 100));

            // Each frame, currentVelocity moves a fraction d of the way toward desiredVelocity.
            // With unitid 104 at 60 fps, d = 2.25/60 ≈ 0.0375. If a long frame makes d reach 1, it
            // snaps to the target so it does not overshoot.
            float d = (2.0f + pascene_speed) * Time.deltaTime;
            if (d < 1)
                currentVelocity = currentVelocity * (1 - d) + desiredVelocity * d;
            else
                currentVelocity = desiredVelocity;

            // Pause
            if (GenericSingleton<PlayInfo>.Instance.battle_paused)
            {
                currentVelocity = Vector3.zero;
                desiredVelocity = Vector3.zero;
            }

            currentPos += currentVelocity * Time.deltaTime;

            // Drift from UpdatePlayUnitStatus is added on top of the velocity until its time runs
            // out.
            if (smoothingTime > 0)
            {
                currentPos += smoothingVelocity * Time.deltaTime;
                smoothingTime -= Time.deltaTime;
            }

            transform.localPosition = currentPos;

            // A dot product below -0.9 means heading and velocity are more than about 154 degrees
            // apart. Blending near-opposite vectors could pass through zero, so half the
            // perpendicular (-y, x) is added first, swinging the heading about 27 degrees and
            // giving the turn a side.
            if (Vector3.Dot(smoothDirection, currentVelocity.normalized) < -0.9f)
            {
                // if direction is opposite, rotate direction first
                float ox = smoothDirection.x;
                float oy = smoothDirection.y;
                smoothDirection.x += -oy * 0.5f;
                smoothDirection.y += ox * 0.5f;
            }

            // Turn rate: unitid 104 at 60 fps gives a = 0.175/60 ≈ 0.0029. currentVelocity is not
            // normalized, so its magnitude weights the blend, and faster fleets swing round
            // sooner.
            float a = (0.15f + pascene_unitspeed * 0.1f) * Time.deltaTime;
            if (a < 1)
                smoothDirection = smoothDirection * (1 - a) + currentVelocity * a;
            else
                smoothDirection = currentVelocity;

            smoothDirection.Normalize();
            // Normalizing a zero vector leaves it zero. In that case angle keeps its previous
            // value.
            if (smoothDirection.sqrMagnitude > 0)
                angle = Mathf.Atan2(smoothDirection.y, smoothDirection.x);

            // Every ship gets a zero offset and the shared fleet angle.
            for (int i = 0, laster = ships.Count; i < laster; i++)
            {
                ships[i].SetFleetPos(Vector3.zero, angle);
            }

            // Only the fleet king (slot 1) points spCircleDir at the formation controller. The
            // controller's world position is converted into the parent's local space so it can be
            // compared with localPosition, and y is scaled by 1.751313 before atan2.
            if (attacker_sub_formation_slotid == 1 && playSpaceFormationController != null)
            {
                Vector3 controllerPos = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(playSpaceFormationController.transform.position);
                Vector3 dir = controllerPos - transform.localPosition;
                float angle = Mathf.Atan2(dir.y * 1.751313f, dir.x) * Mathf.Rad2Deg;

                spCircleDir.transform.localRotation = Quaternion.Euler(0, 0, angle);
            }
        }
        else if (warpProcessStep == 1)
        {
            float pascene_unitspeed = 1f / (float)(unitid - 100);
            float pascene_speed = 1f / (float)((unitid - 100));

            float d = (2.0f + pascene_speed) * Time.deltaTime;
            if (d < 1)
                currentVelocity = currentVelocity * (1 - d) + desiredVelocity * d;
            else
                currentVelocity = desiredVelocity;

            currentPos += currentVelocity * Time.deltaTime;

            if (smoothingTime > 0)
            {
                currentPos += smoothingVelocity * Time.deltaTime;
                smoothingTime -= Time.deltaTime;
            }

            transform.localPosition = currentPos;

            // Direction to the warp point; it is zero once the fleet stands on it.
            Vector3 temp_warp_dir = (warpPos - transform.localPosition).normalized;

            if (Vector3.Dot(smoothDirection, temp_warp_dir) < -0.9f)
            {
                // if direction is opposite, rotate direction first
                float ox = smoothDirection.x;
                float oy = smoothDirection.y;
                smoothDirection.x += -oy * 0.5f;
                smoothDirection.y += ox * 0.5f;
            }

            // The unit target direction is weighted 30 times. With a ≈ 0.0029, the heading moves
            // about 0.087 of the way toward the warp point each frame, which is much faster than
            // normal turning.
            float a = (0.15f + pascene_unitspeed * 0.1f) * Time.deltaTime;
            if (a < 1)
                smoothDirection = smoothDirection * (1 - a) + temp_warp_dir * 30f * a;
            else
                smoothDirection = temp_warp_dir;

            smoothDirection.Normalize();
            if (smoothDirection.sqrMagnitude > 0)
                angle = Mathf.Atan2(smoothDirection.y, smoothDirection.x);

            for (int i = 0, laster = ships.Count; i < laster; i++)
            {
                ships[i].SetFleetPos(Vector3.zero, angle);
            }

            if (attacker_sub_formation_slotid == 1 && playSpaceFormationController != null)
            {
                Vector3 controllerPos = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(playSpaceFormationController.transform.position);
                Vector3 dir = controllerPos - transform.localPosition;
                float angle = Mathf.Atan2(dir.y * 1.751313f, dir.x) * Mathf.Rad2Deg;

                spCircleDir.transform.localRotation = Quaternion.Euler(0, 0, angle);
            }
        }
        else if (warpProcessStep == 2)
        {
            // Linear progress of the in-leg. The timer check above runs first in the same frame
            // and leaves step 2 once the time has passed, so d stays within 0 to 1 here.
            float d = (Time.time - warpTimer) / warpInTime;

            currentVelocity = Vector3.zero;
            currentPos = warpInStartPos * (1 - d) + warpInEndPos * d;

            transform.localPosition = currentPos;
            // Drift is cleared so an old correction does not resume once normal movement returns.
            smoothingTime = 0;
            smoothingVelocity = Vector3.zero;

            Vector3 warpDir = warpInEndPos - warpInStartPos;
            smoothDirection = warpDir.normalized;
            if (smoothDirection.sqrMagnitude > 0)
                angle = Mathf.Atan2(smoothDirection.y, smoothDirection.x);

            for (int i = 0, laster = ships.Count; i < laster; i++)
            {
                ships[i].SetFleetPos(Vector3.zero, angle);
            }

        }
        else if (warpProcessStep == 3)
        {
            // Mode 2 counts from warpTimer. Mode 3 subtracts warpInTime because its out-leg starts
            // after the in-leg. Example in mode 3: at 0.3 s, d = (0.3 - 0.1)/0.4 = 0.5, halfway
            // from 70% to 100%. Any other mode leaves d at 0, which holds the fleet at
            // warpOutStartPos.
            float d = 0;
            if (warpMode == 2)
                d = (Time.time - warpTimer) / warpOutTime;
            else if (warpMode == 3)
                d = (Time.time - warpTimer - warpInTime) / warpOutTime;

            currentVelocity = Vector3.zero;
            currentPos = warpOutStartPos * (1 - d) + warpOutEndPos * d;

            transform.localPosition = currentPos;
            smoothingTime = 0;
            smoothingVelocity = Vector3.zero;

            Vector3 warpDir = warpOutEndPos - warpOutStartPos;
            smoothDirection = warpDir.normalized;
            if (smoothDirection.sqrMagnitude > 0)
                angle = Mathf.Atan2(smoothDirection.y, smoothDirection.x);

            for (int i = 0, laster = ships.Count; i < laster; i++)
            {
                ships[i].SetFleetPos(Vector3.zero, angle);
            }

            // WarpOut immediately after the start
            if (!warpOutStartEffect)
            {
                // Set before the loop so StartWarp is sent once. WarpOut clears it for the next
                // run.
                warpOutStartEffect = true;
                for (int j = 0, laster_j = ships.Count; j < laster_j; j++)
                {
                    ships[j].StartWarp();
                }
            }
        }

        if (GenericSingleton<PlayInfo>.Instance.simulation_play)
        {
            // Boosters turn on above speed 20 and off below it; at exactly 20 nothing changes.
            // stealth_alpha_hidden_add is 0.1 while boosting and 0 otherwise.
            if (warpHideShip)
            {
                if (showBooster) // Stealth는 booster가 없는 것으로
                {
                    showBooster = false;
                    for (int i = 0, laster = ships.Count; i < laster; i++)
                        ships[i].ShowBooster(false);
                    stealth_alpha_hidden_add = 0;
                }
            }
            else if (currentVelocity.magnitude < 20f) // when mass-moveend
            {
                if (showBooster)
                {
                    showBooster = false;
                    for (int i = 0, laster = ships.Count; i < laster; i++)
                        ships[i].ShowBooster(false);
                    stealth_alpha_hidden_add = 0;
                }
            }
            else // when mass-moving
            {
                if (currentVelocity.magnitude > 20f && !showBooster)
                {
                    showBooster = true;
                    for (int i = 0, laster = ships.Count; i < laster; i++)
                        ships[i].ShowBooster(true);
                    stealth_alpha_hidden_add = .1f;
                }
            }

            // forceField, when moving fleet activate forceField
            if (currentVelocity.magnitude < 1f)
            {
                for (int i = 0, laster = ships.Count; i < laster; i++)
                    ships[i].SetForceFieldResistance(Vector3.zero, false);
            }
            else
            {
                for (int i = 0, laster = ships.Count; i < laster; i++)
                {
                    if (skill_temporal_forcefield == 1)
                        ships[i].SetForceFieldResistance(currentVelocity, false);
                    else if (skill_temporal_moving_forcefield_tick >= GenericSingleton<PlayInfo>.Instance.server_timeid)
                        ships[i].SetForceFieldResistance(currentVelocity, true);
                    else ships[i].SetForceFieldResistance(Vector3.zero, false);
                }
            }

            // The expected ship count uses the larger of current and next unit counts, plus
            // hallucinations. When next is larger, the difference becomes extra tail ships shown
            // at hp 0. Example: current 3, next 5 gives 5 ships with temp_total_unit_count 2.
            int ship_expected_count = 0;
            int temp_total_unit_count = 0;
            if (current_unit_count < next_unit_count)
            {
                temp_total_unit_count = next_unit_count - current_unit_count;

                ship_expected_count = next_unit_count + skill_temporal_hallucination_count;
            }
            else
            {
                ship_expected_count = current_unit_count + skill_temporal_hallucination_count;
            }

            // Undead ships also join the zero-hp tail.
            temp_total_unit_count += skill_temporal_undead_count;

            // One explosion sound plays per frame that removes ships. It is chosen by unitid
            // range: 101–103, 104–106, or any other value.
            if (ships.Count > ship_expected_count)
            {
                if (unitid >= 101 && unitid <= 103)
                    SoundManager.Instance.PlayEffectSound("함선 파괴음_take", 1.0f, 0.5f, 0.3f);
                else if (unitid >= 104 && unitid <= 106)
                    SoundManager.Instance.PlayEffectSound("중형 폭발음_take", 1.0f, 0.5f, 0.3f);
                else
                    SoundManager.Instance.PlayEffectSound("대형 폭발음_take", 1.0f, 0.5f, 0.3f);
            }

            // Ships are removed from the end. Die is called, then the GameObject is deactivated
            // rather than destroyed.
            while (ships.Count > ship_expected_count)
            {
                ships[ships.Count - 1].Die();

                ships[ships.Count - 1].gameObject.SetActive(false);
                ships.RemoveAt(ships.Count - 1);
            }

            // Hp is a fraction of unit_hp. Example with 5 ships and 2 tail ships: indices 0 and 1
            // get average_unit_hp, index 2 gets one_unit_hp, and indices 3 and 4 get 0. With
            // hallucinations, the real ships and the tail come first and the hallucination ships
            // come last. For current 3 and hallucination 3: indices 0–1 get the average, index 2
            // gets one_unit_hp, indices 3–4 get the hallucination average, and index 5 gets
            // hallucination one_unit_hp.
            if (unit_hp > 0)
            {
                for (int i = 0, laster = ships.Count; i < laster; i++)
                {
                    if (skill_temporal_hallucination_count > 0)
                    {
                        if (i < (laster - 1) - skill_temporal_hallucination_count - temp_total_unit_count)
                            ships[i].SetHp(average_unit_hp / unit_hp, isFriend);
                        else if (i == (laster - 1) - skill_temporal_hallucination_count - temp_total_unit_count)
                            ships[i].SetHp(one_unit_hp / unit_hp, isFriend);
                        else if (i <= (laster - 1) - skill_temporal_hallucination_count)
                            ships[i].SetHp(0, isFriend);
                        else if (i < laster - 1)
                            ships[i].SetHp(skill_temporal_hallucination_average_unit_hp / unit_hp, isFriend);
                        else
                            ships[i].SetHp(skill_temporal_hallucination_one_unit_hp / unit_hp, isFriend);
                    }
                    else
                    {
                        if (i < (laster - 1) - temp_total_unit_count)
                            ships[i].SetHp(average_unit_hp / unit_hp, isFriend);
                        else if (i == (laster - 1) - temp_total_unit_count)
                            ships[i].SetHp(one_unit_hp / unit_hp, isFriend);
                        else
                            ships[i].SetHp(0, isFriend);
                    }
                }
            }
            else
            {
                for (int i = 0, laster = ships.Count; i < laster; i++)
                    ships[i].SetHp(0, isFriend);
            }
        }
    }

    /// <summary>
    /// Returns the eased velocity that actually moves the transform, not the server target.
    /// </summary>
    public override Vector3 GetcurrentVelocity()
    {
        return currentVelocity;
    }

    /// <summary>
    /// Changing the unit type destroys every ship first. Existing indices are re-initialized at
    /// their own current positions, and missing ones are spawned at formation positions. Spacing is
    /// sqrt(population)*15*scale; for example, population 4 and scale 1 give 30. A zero or negative
    /// count skips creation, and the trim loop then removes every ship.
    /// </summary>
    public void SetUnit(int _unitid, int _unitcount, int _specializationId)
    {
        if (unitid != _unitid)
        {
            for (int i = 0, laster = ships.Count; i < laster; i++)
            {
                Destroy(ships[i].gameObject);
            }
            ships.Clear();
            unitcount = 0;
        }

        if (_unitid > 0 && _unitcount > 0)
        {
            UnitInfo unitInfo = GameManager.Instance.unitInfos[_unitid];
            fleetShipMatrix.Init(_unitcount, Mathf.Sqrt((float)unitInfo.population) * 15f * scale, 0);

            Vector3 pos;

            for (int i = 0; i < _unitcount; i++)
            {
                fleetShipMatrix.GetShipPos(i, out pos);

                if (i < ships.Count)
                {
                    ships[i].Init(_specializationId, ships[i].GetPos());
                }
                else
                {
                    GameObject go = null;
                    // Hired and lora fleets load prefab variants named with those suffixes; other
                    // fleets use the plain SpriteUnitShip prefab name.
                    if (is_hired)
                        go = ResourceManager.Instance.CreateObject("Units", "SpriteUnitShip" + _unitid + "_hired", gameObject);
                    else if (is_lora)
                        go = ResourceManager.Instance.CreateObject("Units", "SpriteUnitShip" + _unitid + "_lora", gameObject);
                    else
                        go = ResourceManager.Instance.CreateObject("Units", "SpriteUnitShip" + _unitid, gameObject);

                    // Each ship prefab is expected to have a child named Scaler, which carries the
                    // fleet scale.
                    go.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);

                    SpriteUnitShip spaceship = go.GetComponent<SpriteUnitShip>();
                    spaceship.Init(_specializationId, pos);
                    // New ships start at a full hp fraction; UpdateCallback then overwrites it
                    // during simulation play.
                    spaceship.SetHp(1f, isFriend);
                    
                    ships.Add(spaceship);
                }
            }
        }

        // Removes extra ships from the end so exactly _unitcount remain, or none when _unitcount
        // is 0 or less.
        while (ships.Count > _unitcount)
        {
            Destroy(ships[ships.Count - 1].gameObject);
            ships.RemoveAt(ships.Count - 1);
        }
    }

    /// <summary>
    /// The skill icon appears only outside replay mode and only when the fleet has an active skill
    /// id above 0.
    /// </summary>
    public void SetSkillIcon()
    {
        if (!GenericSingleton<PlayInfo>.Instance.replay_mode)
        {
            if (active_skill_id > 0)
            {
                activeSpaceSkillIcon.gameObject.SetActive(true);
                activeSpaceSkillIcon.Init(active_skill_id, true, GetActiveSkillPrepareTimeid(false), GetActiveSkillUsable(false));
            }
            else
            {
                activeSpaceSkillIcon.gameObject.SetActive(false);
            }
        }
        else
        {
            activeSpaceSkillIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Own fleets (owner_type 1) have three looks. A selected fleet king gets the attack_ set at
    /// full alpha with an arrow. Any other selected fleet, or any own fleet before the battle
    /// starts, gets the attack3_ set at half alpha without an arrow. Otherwise only the deactivated
    /// circle shows. Other owners get no rings.
    /// </summary>
    public override void ShowSelected(bool _isShowSelected)
    {
        isSelected = _isShowSelected;
        if (owner_type == 1)
        {
            if (_isShowSelected && attacker_sub_formation_slotid == 1) //fleet king
            {
                spInnerCircle.gameObject.SetActive(true);
                spInnerCircle.spriteName = "attack_s2";
                spInnerCircle.alpha = 1;
                spInnerCircleS3.spriteName = "attack_s3";
                spInnerCircleS4.spriteName = "attack_s4";
                spInnerCircleS5.spriteName = "attack_s5";
                spInnerCircleS6.spriteName = "attack_s6";
                spMidCircle.gameObject.SetActive(true);
                spMidCircle.spriteName = "attack_s7";
                spMidCircle.alpha = 1;
                spOuterCircle.gameObject.SetActive(true);
                spOuterCircle.spriteName = "attack_s8";
                spOuterCircle.alpha = 1;

                spCircleDeactive.gameObject.SetActive(false);

                spCircleDir.gameObject.SetActive(true);
                spCircleDir.spriteName = "attack_s1";
                spCircleDir.alpha = 1.0f;
                spCircleDirArrow.gameObject.SetActive(true);
                spCircleDirArrow.spriteName = "attack_s9";
            }
            else if (_isShowSelected || !GenericSingleton<PlayInfo>.Instance.battle_started) //fleet
            {
                spInnerCircle.gameObject.SetActive(true);
                spInnerCircle.spriteName = "attack3_s2";
                spInnerCircle.alpha = 0.5f;
                spInnerCircleS3.spriteName = "attack3_s3";
                spInnerCircleS4.spriteName = "attack3_s4";
                spInnerCircleS5.spriteName = "attack3_s5";
                spInnerCircleS6.spriteName = "attack3_s6";
                spMidCircle.gameObject.SetActive(true);
                spMidCircle.spriteName = "attack3_s7";
                spMidCircle.alpha = 0.5f;
                spOuterCircle.gameObject.SetActive(true);
                spOuterCircle.spriteName = "attack3_s8";
                spOuterCircle.alpha = 0.5f;

                spCircleDeactive.gameObject.SetActive(false);

                spCircleDir.gameObject.SetActive(true);
                spCircleDir.spriteName = "attack3_s1";
                spCircleDir.alpha = 0.5f;
                spCircleDirArrow.gameObject.SetActive(false);
            }
            else // not selected
            {
                spInnerCircle.gameObject.SetActive(false);
                spMidCircle.gameObject.SetActive(false);
                spOuterCircle.gameObject.SetActive(false);

                spCircleDeactive.gameObject.SetActive(true);

                spCircleDir.gameObject.SetActive(false);
            }

            // Refreshes the skill icon each time the selection look changes.
            SetSkillIcon();
        }
        else
        {
            spInnerCircle.gameObject.SetActive(false);
            spMidCircle.gameObject.SetActive(false);
            spOuterCircle.gameObject.SetActive(false);

            spCircleDeactive.gameObject.SetActive(false);

            spCircleDir.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Orders ships by descending y: a ship with a higher y sorts first, and equal y values compare
    /// as equal.
    /// </summary>
    static int CompareListByPos(SpriteUnitShip a, SpriteUnitShip b)
    {
        if (a.GetPos().y == b.GetPos().y)
            return 0;
        else if (a.GetPos().y < b.GetPos().y)
            return 1;
        return -1;
    }

    /// <summary>
    /// Before the first full sync, the fleet snaps to the reported position with no drift. After
    /// that it keeps its own motion and gets a 2.5 s correction toward the previous snapshot.
    /// </summary>
    public override void UpdatePlayUnitStatus(int _possesion_type, int _role_type, int _current_unit_count, int _current_crystal, int _current_gas, int _current_antimatter, int _sub_formation_no, int _sub_formation_slotno, int _average_unit_hp, int _one_unit_hp, int _alive, int _posx, int _posy, int _next_posx, int _next_posy, int _fleet_speed, bool _under_control, int _skill_temporal_operating, int _skill_temporal_stealth, int _skill_temporal_stealth_revealed, int _skill_temporal_aiming_help, int _skill_temporal_armour, int _skill_temporal_shield, int _skill_temporal_ecm, int _skill_temporal_forcefield)
    {
        if (!GenericSingleton<PlayInfo>.Instance.first_sync_ok)
        {
            Vector3 position = new Vector3(_posx, _posy, 0);
            Vector3 nextPosition = new Vector3(_next_posx, _next_posy, 0);

            simtime = GenericSingleton<PlayInfo>.Instance.simtime;
            simPos = position;
            simNextPos = nextPosition;
            // The next position is expected 0.5 s later. Example: 10 units apart gives 20 units/s.
            desiredVelocity = (simNextPos - simPos) / 0.5f;

            currentPos = position;
            currentVelocity = Vector3.zero;
            smoothingTime = 0f;
            smoothingVelocity = Vector3.zero;
            transform.localPosition = position;
        }
        else
        {
            Vector3 position = new Vector3(_posx, _posy, 0);
            Vector3 nextPosition = new Vector3(_next_posx, _next_posy, 0);

            smoothingTime = 2.5f;
            // This must run before simPos is overwritten, because it corrects toward the previous
            // snapshot, where the fleet should be now.
            smoothingVelocity = ((simPos - currentPos) / smoothingTime);

            simtime = GenericSingleton<PlayInfo>.Instance.simtime;
            simPos = position;
            simNextPos = nextPosition;

            // unit_speed is checked before the base call below. When it is 0 or less,
            // desiredVelocity keeps its previous value.
            if (unit_speed > 0)
            {
                desiredVelocity = (simNextPos - simPos) / 0.5f;
            }
        }

        base.UpdatePlayUnitStatus(_possesion_type, _role_type, _current_unit_count, _current_crystal, _current_gas, _current_antimatter, _sub_formation_no, _sub_formation_slotno, _average_unit_hp, _one_unit_hp, _alive, _posx, _posy, _next_posx, _next_posy, _fleet_speed, _under_control, _skill_temporal_operating, _skill_temporal_stealth, _skill_temporal_stealth_revealed, _skill_temporal_aiming_help, _skill_temporal_armour, _skill_temporal_shield, _skill_temporal_ecm, _skill_temporal_forcefield);

        if (owner_type == 1)
        {
            SetSkillIcon();
        }
    }

    /// <summary>
    /// Base damage is applied first. The shield-hit visual is then shown on the first ship only.
    /// </summary>
    public override void Damage(float _damage, float _uranium_cannon_damage, float _antimatter_cannon_damage, int _attack_type, Vector3 _hitWorldPos)
    {
        base.Damage(_damage, _uranium_cannon_damage, _antimatter_cannon_damage, _attack_type, _hitWorldPos);

        if (ships.Count > 0)
        {
            ships[0].HitShield(_hitWorldPos);
        }
    }

    public override SpriteUnit GetFirstSpriteUnit()
    {
        if (ships.Count > 0)
            return ships[0];
        return null;
    }

    /// <summary>
    /// Doubles the fleet with hallucination ships, each valued at 40% of average_unit_hp. Example:
    /// 4 real ships become 8. Extra ships use the plain prefab, even for hired or lora fleets, and
    /// are marked with SetHallucination. Real ships keep their positions.
    /// </summary>
    public override void HallucinationStart()
    {
        if (current_unit_count > 0)
        {
            skill_temporal_hallucination_count = current_unit_count;
            skill_temporal_hallucination_average_unit_hp = average_unit_hp * 0.4f;
            skill_temporal_hallucination_one_unit_hp = average_unit_hp * 0.4f;

            if (skill_temporal_hallucination_count > 0)
            {
                int max_count = current_unit_count + skill_temporal_hallucination_count;
                UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];
                fleetShipMatrix.Init(max_count, Mathf.Sqrt((float)unitInfo.population) * 15f * scale, current_unit_count);

                Vector3 pos;

                for (int i = 0; i < max_count; i++)
                {
                    fleetShipMatrix.GetShipPos(i, out pos);

                    if (i < ships.Count)
                    {
                        ships[i].Init(specializationId, ships[i].GetPos());
                    }
                    else
                    {
                        GameObject go = ResourceManager.Instance.CreateObject("Units", "SpriteUnitShip" + unitid, gameObject);

                        go.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);

                        SpriteUnitShip spaceship = go.GetComponent<SpriteUnitShip>();
                        spaceship.Init(specializationId, pos);
                        spaceship.SetHallucination();
                        ships.Add(spaceship);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Once the counters are zero, the expected count in UpdateCallback drops, so the extra ships
    /// are removed at the next simulation-play frame.
    /// </summary>
    public override void HallucinationStop()
    {
        skill_temporal_hallucination_count = 0;
        skill_temporal_hallucination_average_unit_hp = 0;
        skill_temporal_hallucination_one_unit_hp = 0;
    }

    /// <summary>
    /// Any value above 0 turns the shield on for every ship.
    /// </summary>
    public override void SetEmergencyShield(int _skill_temporal_emergency_shield)
    {
        skill_temporal_emergency_shield = _skill_temporal_emergency_shield;
        bool on = (skill_temporal_emergency_shield > 0) ? true : false;
        for (int i = 0, laster = ships.Count; i < laster; i++)
        {
           ships[i].SetEmergencyShield(on);
        }
    }

    public override void Aggravation(bool enable)
    {
        if (enable)
        {
            // Created once and reused. The null check after creation covers CreateObject returning
            // nothing.
            if (objSkillBuffAggra == null)
            {
                objSkillBuffAggra = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffAggra", this.gameObject);
            }

            if (objSkillBuffAggra != null)
                objSkillBuffAggra.SetActive(true);
        }
        else
        {
            if (objSkillBuffAggra != null)
                objSkillBuffAggra.SetActive(false);
        }
    }

    /// <summary>
    /// Sets step 1 with mode 0, so no timer branch applies: the fleet keeps moving and turns toward
    /// warpPos until WarpIn, WarpOut or WarpInAndOut is called. A warp-out preparation hides the
    /// fleet; any other preparation starts the ships' warp effect right away.
    /// </summary>
    public override void PrepareWarp(Vector3 _spaceLocalWarpPos, bool _isWarpOut)
    {
        warpProcessStep = 1;
        warpMode = 0;
        warpPos = _spaceLocalWarpPos;
        skill_temporal_warp_process = 1;

        if (_isWarpOut)
        {
            {
                warpHideShip = true;
                SetStealthAlphaState(StealthAlphaState.Hidden, true);

                // Without includeInactive, GetComponentsInChildren finds only active shields and
                // ECM effects. WarpOut passes true so it can find these deactivated ones again.
                SkillBuffShield[] shields = GetComponentsInChildren<SkillBuffShield>();
                for (int i = 0, laster = shields.Length; i < laster; i++)
                {
                    shields[i].gameObject.SetActive(false);
                }
                SkillBuffECM[] ecms = GetComponentsInChildren<SkillBuffECM>();
                for (int i = 0, laster = ecms.Length; i < laster; i++)
                {
                    ecms[i].gameObject.SetActive(false);
                }
            }
            
            for (int i = 0, laster = ships.Count; i < laster; i++)
            {
                ships[i].PrepareWarp();
                ships[i].WarpFlash(true);
            }
        }
        else
        {
            for (int i = 0, laster = ships.Count; i < laster; i++)
            {
                ships[i].PrepareWarp();
                ships[i].StartWarp();
            }
        }
    }

    // Fleet King Warp
    public override void WarpIn()
    {
        warpProcessStep = 2;
        warpMode = 1;
        warpTimer = Time.time;
        warpInTime = 0.5f;
        warpInStartPos = transform.localPosition;
        warpInEndPos = this.warpPos;

        skill_temporal_warp_process = 0;

        for (int i = 0, laster = ships.Count; i < laster; i++)
        {
            ships[i].WarpFlash(false);
        }

        SoundManager.Instance.PlayEffectSound("함선 퇴각워프 효과음 (공통)", 1f, 0, 0);
    }

    /// <summary>
    /// Goes straight to step 3 and restores visibility, shields and ECM. It lerps over 0.5 s to
    /// warpPos, then returns to normal movement there.
    /// </summary>
    public override void WarpOut()
    {
        warpProcessStep = 3;
        warpMode = 2;
        warpTimer = Time.time;
        warpOutTime = 0.5f;
        warpOutStartPos = transform.localPosition;
        warpOutEndPos = this.warpPos;

        skill_temporal_warp_process = 0;

        warpHideShip = false;
        warpOutStartEffect = false;
        SetStealthAlphaState(StealthAlphaState.Normal, true);

        SkillBuffShield[] shields = GetComponentsInChildren<SkillBuffShield>(true);
        for (int i = 0, laster = shields.Length; i < laster; i++)
        {
            shields[i].gameObject.SetActive(true);
        }
        SkillBuffECM[] ecms = GetComponentsInChildren<SkillBuffECM>(true);
        for (int i = 0, laster = ecms.Length; i < laster; i++)
        {
            ecms[i].gameObject.SetActive(true);
        }

        for (int i = 0, laster = ships.Count; i < laster; i++)
        {
            ships[i].WarpFlash(false);
        }

        SoundManager.Instance.PlayEffectSound("함선 퇴각워프 효과음 (공통)", 1f, 0, 0);
    }

    // Active Skill
    public override void WarpInAndOut()
    {
        warpProcessStep = 2;
        warpMode = 3;
        warpTimer = Time.time;
        warpInTime = 0.1f;
        warpOutTime = 0.4f;

        warpInStartPos = transform.localPosition;
        warpInEndPos = transform.localPosition * 0.85f + this.warpPos * 0.15f;
        warpOutStartPos = transform.localPosition * 0.3f + this.warpPos * 0.7f;
        warpOutEndPos = this.warpPos;

        warpInOutFlash = false;

        skill_temporal_warp_process = 0;

        for (int i = 0, laster = ships.Count; i < laster; i++)
        {
            ships[i].WarpFlash(false);
        }

        // The fleet king's direction circle is hidden for the dash; UpdateCallback restores it
        // through ShowSelected at the end.
        if (attacker_sub_formation_slotid == 1)
            spCircleDir.gameObject.SetActive(false);

        SoundManager.Instance.PlayEffectSound("함선 퇴각워프 효과음 (공통)", 1f, 0, 0);
    }

    // NATs
    public override void SetNatsBuff(bool equip)
    {
        // Equipping creates and initializes a new effect object on each call. Unequipping only
        // deactivates the stored one, and isNatsBuff is cleared only when that object exists.
        if (equip)
        {
            isNatsBuff = true;
            natsBuffEffect = ResourceManager.Instance.CreateObject("UnitsEffects", "NatsBuffEffect", gameObject);

            BuffEffect eff = natsBuffEffect.GetComponent<BuffEffect>();
            eff.Init(transform, 1f);
        }
        else
        {
            if (natsBuffEffect != null)
            {
                isNatsBuff = false;
                natsBuffEffect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows or hides the whole selection-ring root.
    /// </summary>
    public override void ShowInterface(bool show)
    {
        objPositionCircle.SetActive(show);
    }
}
