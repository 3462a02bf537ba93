/*
 * Places a fleet of ship sprites on the defense map and animates it patrolling between its home
 * cell (x, y) and a patrol point (patrol_x, patrol_y). Init rebuilds the ships through SetUnit,
 * reads the speed from the unit level table, places the patrol marker and runs one Update. Each
 * frame, Update then moves currentVisualPos toward movingTargetPos and advances the four-step
 * patrol cycle held in moveStep. The drag handlers move the home cell or the patrol point, and
 * retarget the fleet only when moveStep shows it is heading there. SetState and SetNotifyingStatus
 * pick the marker sprites and alerts for selection, position validity and an empty fleet.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenseSpaceObjectShips : DefenseSpaceObject
{
    /// <summary>
    /// Set once, by the first SetUnit call. Until then Update stops after depth and alpha, and Init
    /// seeds both the visual and target positions from the home cell.
    /// </summary>
    private bool dirInitialized = false;
    /// <summary>
    /// Heading in radians handed to every ship; it is taken from smoothDirection, not from dir, so
    /// turns are eased.
    /// </summary>
    private float angle = 0.0f;

    //안착 포지션
    Vector3 currentVisualPos = Vector3.zero;
    /// <summary>
    /// Where the fleet is heading now: the patrol point from step 1 and the home cell from step 3.
    /// </summary>
    Vector3 movingTargetPos = Vector3.zero;
    int moveStep = 0; //현재 머물러 있는[0], 출발시 중간 위치로 이동중[1], 중간 멈춤[2], 중간-원점 이동 중[3]
    /// <summary>
    /// Counts down in steps 0 and 2. It starts at 0, so the first Update in step 0 sends the fleet
    /// out at once.
    /// </summary>
    float patrolStopTimer = 0.0f;

    /// <summary>
    /// One SpriteUnitShip per unit. SetUnit keeps its length equal to the last unit count it
    /// received.
    /// </summary>
    List<SpriteUnitShip> ships = new List<SpriteUnitShip>();
    /// <summary>
    /// Last normalized travel direction. SetUnit first sets it to (-1, 1) normalized.
    /// </summary>
    Vector3 dir = Vector3.one;

    /// <summary>
    /// Gives each ship index its offset within the formation.
    /// </summary>
    FleetShipMatrix fleetShipMatrix = new FleetShipMatrix();

    /// <summary>
    /// Small drift added to every ship. Each frame it gains smoothDirection times deltaTime, then
    /// loses 5% of itself.
    /// </summary>
    Vector3 smoothPosition = Vector3.zero;
    Vector3 smoothDirection = Vector3.zero;
    Vector3 smoothDirectionAccel = Vector3.zero;

    /// <summary>
    /// Movement per second, from UnitLevelInfo.speed. It starts at 0 and keeps its last value when
    /// the unit id or level is out of range.
    /// </summary>
    int unit_speed = 0;

    public UISprite spPositionCircle;
    public UISprite spDirectionCircle;
    public UISprite spDirectionCircle2;
    public UISprite spDirectionLine;
    public UISprite spPositionCircleDeactive;
    public UISprite spPositionSizeCircle;
    
    public GameObject patrolPoint;
    public UISprite spPatrolCircleDeactive;
    public UISprite spPatrolCircle1;
    public UISprite spPatrolCircle2;

    public UISprite spNoShipAlert;
    public UISprite spNoShipAlertTextBg;
    public UILabel lbNoShipAlertText;

    public override void Init( int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, int _patrol_x, int _patrol_y, int _placement_size, int _crystal, int _gas, int _antimatter, bool _destroyed, bool _under_construction)
    {
        // Nothing changed and not selected, so nothing is rebuilt. A selected object always goes
        // through the full init.
        if (isSelected == false && unitno == _unitno && unitid == _unitid && unitcount == _unitcount && unitlevel == _unitlevel && specializationId == _specializationId &&
            x == _x && y == _y && patrol_x == _patrol_x && patrol_y == _patrol_y && placement_size == _placement_size && crystal == _crystal && gas == _gas && antimatter == _antimatter &&
            destroyed == _destroyed && under_construction == _under_construction)
            return;
        
        // Only before the first SetUnit. Later refreshes keep the animated position, so new data
        // does not snap the fleet to its home cell.
        if (!dirInitialized)
        {
            currentVisualPos = new Vector3(_x, _y, 0.0f);
            movingTargetPos = new Vector3(_x, _y, 0.0f);
        }
        
        // Called ahead of base.Init. SetUnit compares _unitid with the current unitid field to
        // decide whether the old ships must be destroyed.
        SetUnit(_unitid, _unitcount, _specializationId);
        // 불필요한 hp 이미지를  hide함
        SpriteUnit[] sprites = GetComponentsInChildren<SpriteUnit>();
        // Covers every SpriteUnit child, including ships SetUnit has just created.
        for (int i = 0, imax = sprites.Length; i < imax; ++i)
        {
            sprites[i].ShowHp(false);
        }

        // 데이터에 수신.
        base.Init(_unitno, _unitid, _unitcount, _unitlevel, _specializationId, _x, _y, _patrol_x, _patrol_y, _placement_size, _crystal, _gas, _antimatter, _destroyed, _under_construction);

        //속도 계산
        if (_unitid > 0)
        {
            UnitInfo u = GameManager.Instance.unitInfos[_unitid];
            // Levels are 1-based: level 3 reads index 2. Level 0, or a level above the count,
            // leaves unit_speed unchanged.
            if (_unitlevel > 0 && _unitlevel <= u.unitSpecializationInfos[_specializationId].unitLevelInfos.Count)
            {
                UnitLevelInfo li = u.unitSpecializationInfos[_specializationId].unitLevelInfos[_unitlevel - 1];

                unit_speed = li.speed;
            }
        }
       
        //순찰 포지션
        patrolPoint.transform.position = transform.parent.localToWorldMatrix.MultiplyPoint3x4(new Vector3(_patrol_x, _patrol_y, 0.0f));
            
        //초기화
        Update();
        
        // 부스터는 모두 다 끔
        for (int i = 0, imax = ships.Count; i < imax; ++i)
        {
            // The Update call above may have turned boosters on. This leaves them off until the
            // next frame decides again.
            ships[i].ShowBooster(false);
        }

        // 트레일
        ShipTrail[] trails = GetComponentsInChildren<ShipTrail>(true);
        // The true argument includes inactive children, so trails on hidden ships are marked too.
        for (int i = 0, imax = trails.Length; i < imax; ++i)
        {
            trails[i].isSefenseShipTrail = true;            
        }

        // Without defenseScript the trails keep whatever visibility they had.
        if (defenseScript != null)
        {
            for (int i = 0, imax = ships.Count; i < imax; ++i)
            {
                ships[i].ShowTrail(!defenseScript.hideTrail);
            }

        }

        
    }

    /// <summary>
    /// Runs every frame and once from Init. The fleet moves at most unit_speed × deltaTime toward
    /// movingTargetPos and is clamped so it never overshoots. Then the patrol step is advanced, and
    /// the patrol direction marker is aimed at patrolPoint.
    /// </summary>
    void Update()
    {        
        //우선순위
        UpdateDepth();

        UpdateStealthAlpha();

        // Before SetUnit has run there are no ships and no heading to move.
        if (!dirInitialized)
        {
            return;
        }

        //목표 포지션
        Vector3 diffPosition = movingTargetPos - currentVisualPos;

        //보유 위치        
        if (diffPosition.sqrMagnitude > 1.0f)
        {
            //정규화
            dir = (diffPosition).normalized;

            //유닛 속도 계산
            Vector3 advance = dir * unit_speed * Time.deltaTime;

            // Clamp example: speed 100 at deltaTime 0.02 gives a step of 2. If 1.5 units remain,
            // advance becomes diffPosition and the fleet lands exactly on the target.
            if (advance.sqrMagnitude > diffPosition.sqrMagnitude)
            {
                advance = diffPosition;
            }

            //방향 계산
            smoothDirection = smoothDirection * 0.95f + dir * 0.05f;

            //실제 위치
            currentVisualPos += advance;

            //앵글 계산
            angle = Mathf.Atan2(smoothDirection.y, smoothDirection.x);

            //booster on
            for (int i = 0, imax = ships.Count; i < imax; ++i)
            {
                // Boosters stay on while more than 1 unit remains.
                ships[i].ShowBooster(true);
            }

        }
        else
        {        
            //booster off
            for (int i = 0, imax = ships.Count; i < imax; ++i)
            {
                ships[i].ShowBooster(false);
            }

            
        }

        //부드러운 이동
        smoothPosition = smoothPosition + smoothDirection * Time.deltaTime;
        // smoothDirection keeps its last value after arrival, so the drift settles rather than
        // vanishing. With a unit-length direction at 60 fps it levels off near 19 × 0.0167 ≈ 0.32.
        // The amount depends on frame rate.
        smoothPosition -= smoothPosition * 0.05f;

        

        for (int i = 0, imax = ships.Count; i < imax; i++)
        {
            // Ships are children, so they get the fleet position relative to this object's own
            // localPosition, plus the drift.
            ships[i].SetFleetPos(currentVisualPos - transform.localPosition + smoothPosition, angle);
        }

        //순찰포인트 로직
        if (moveStep == 0)
        {
            // Step 0: waiting at home. When the timer runs out, the target switches to the patrol
            // point read from the fields at that moment.
            patrolStopTimer -= Time.deltaTime;
            if (patrolStopTimer <= 0.0f)
            {
                patrolStopTimer = 0.0f;
                moveStep = 1;
                movingTargetPos = new Vector3(patrol_x, patrol_y, 0.0f);
            }
        }
        else if (moveStep == 1)
        {
            // diffPosition was measured before this frame's advance, so arrival is seen the frame
            // after the fleet comes within 1 unit.
            if (diffPosition.magnitude < 1.0f)
            {
                // Pauses one second at the patrol point.
                patrolStopTimer = 1.0f;
                moveStep = 2;
            }
        }
        else if (moveStep == 2)
        {
            patrolStopTimer -= Time.deltaTime;
            if (patrolStopTimer <= 0.0f)
            {
                patrolStopTimer = 0.0f;
                moveStep = 3;
                // Reads x and y now, so a home cell moved by MoveByDrag during the trip is used.
                movingTargetPos = new Vector3(x, y, 0.0f);
            }
        }
        else
        {
            if (diffPosition.magnitude < 1.0f)
            {
                patrolStopTimer = 1.0f;
                // One second at home before the next round trip.
                moveStep = 0;
            }
        }
        
        if (patrolPoint != null)
        {
            // Puts the patrol marker in this object's local space. y is scaled by a fixed factor
            // before the angle r1 and the length r2 are taken.
            Vector3 localPos = transform.worldToLocalMatrix.MultiplyPoint3x4(patrolPoint.transform.position);
            float r1 = Mathf.Atan2(localPos.y * 1.751313f, localPos.x) * Mathf.Rad2Deg;
            float r2 = new Vector3(localPos.x, localPos.y * 1.751313f, 0.0f).magnitude;

            spDirectionCircle.transform.localRotation = Quaternion.Euler(0, 0, r1);
            // The line sprite is turned 90 degrees less than the circle, so it points the same
            // way.
            spDirectionLine.transform.localRotation = Quaternion.Euler(0, 0, r1 - 90);
            // The line's y scale grows with distance: r2 = 80 gives 80 / 8 × 1.19 = 11.9.
            spDirectionLine.transform.localScale = new Vector3(2,  (r2 / 8.0f) * 1.19f, 1);
        }
    }


    /// <summary>
    /// The first call sets the heading to (-1, 1) normalized, an angle of 135 degrees. A new unit
    /// id destroys every ship. The same id reuses existing ships, refits them to new formation
    /// slots, then adds or removes ships to reach _unitcount.
    /// </summary>
    public void SetUnit(int _unitid, int _unitcount, int _specializationId)
    {
        if (!dirInitialized)
        {
            dirInitialized = true;
            
            dir.x = -1.0f;
            dir.y = 1.0f;
            dir.Normalize();

            smoothDirection = dir;
            angle = Mathf.Atan2(dir.y, dir.x);
        }

        if (unitid != _unitid)
        {
            for (int i = 0, imax = ships.Count; i < imax; ++i)
            {
                Object.Destroy(ships[i].gameObject);
            }

            ships.Clear();

            unitcount = 0;
        }

        // A zero id or count creates nothing. The trim below then removes every remaining ship.
        if (_unitid > 0 && _unitcount > 0)
        {
            UnitInfo u = GameManager.Instance.unitInfos[_unitid];
            // The second argument grows with population and scale: population 4 at scale 1 gives
            // √4 × 15 = 30.
            fleetShipMatrix.Init(_unitcount, Mathf.Sqrt(u.population) * 15 * scale, 0);

            Vector3 pos;
            for (int i = 0; i < _unitcount; ++i)
            {
                fleetShipMatrix.GetShipPos(i, out pos);

                // Existing ships are re-initialized in place, so a change in count only creates or
                // destroys the difference.
                if (i < ships.Count)
                {
                    ships[i].Init(_specializationId, pos);
                }
                else
                {
                    // The prefab name ends with the unit id, for example "SpriteUnitShip" + 12
                    // gives "SpriteUnitShip12". The prefab needs a child named "Scaler", or the
                    // next line fails.
                    GameObject obj = ResourceManager.Instance.CreateObject("Units", "SpriteUnitShip" + _unitid, gameObject, false);
                    obj.transform.Find("Scaler").localScale = new Vector3(scale, scale, scale);

                    SpriteUnitShip ship = obj.GetComponent<SpriteUnitShip>();
                    ship.Init(_specializationId, pos);
                    ships.Add(ship);
                }
            }
        }

        // Going from 5 ships to 3 destroys indices 4 and 3, then removes the range starting at 3
        // with length 2.
        if (ships.Count > _unitcount)
        {
            for (int i = ships.Count - 1; i >= _unitcount; --i)
            {
                Destroy(ships[i].gameObject);
            }

            ships.RemoveRange(_unitcount, ships.Count - _unitcount);
        }
    }

    /// <summary>
    /// Moves the home cell. x and y are only rounded here, with no grid snapping. The patrol
    /// point's world position is saved before this transform moves and restored after it, so the
    /// marker stays put even if it moves with this object.
    /// </summary>
    public override void MoveByDrag(Vector3 pos)
    {
        Vector3 point = patrolPoint.transform.position;
        x = Mathf.RoundToInt(pos.x);
        y = Mathf.RoundToInt(pos.y);
        transform.localPosition = pos;
        patrolPoint.transform.position = point;

        // The target follows the drag only while heading home. In the other steps, step 3 reads
        // the new x, y when it starts.
        if (moveStep == 3)
            movingTargetPos = pos;

        for (int i = 0, imax = ships.Count; i < imax; i++)
        {
            // Re-places the ships against the new localPosition, so they stay where they were on
            // screen, without the drift term.
            ships[i].SetFleetPos(currentVisualPos - transform.localPosition, angle);
        }
    }

    /// <summary>
    /// Stores the flags, then picks a sprite set. An empty fleet uses its own set. Otherwise the
    /// set depends on whether both home and patrol positions are valid with no collision, and then
    /// on selection. After that it routes dragging, sets the blink colour and refreshes the alerts,
    /// in that order.
    /// </summary>
    public override void SetState(bool _isSelected, bool _isShowSize, bool _isValidPos, bool _isValidPosPatrol)
    {
        isSelected = _isSelected;
        isShowSize = _isShowSize;
        isValidPos = _isValidPos;
        isValidPosPatrol = _isValidPosPatrol;

        if (objArrow != null)
        {
            objArrow.SetActive(isSelected);
        }

        if (spAttackRange != null)
        {
            //불필요한 활성화 방지
            if (unit_attack_range > 0)
            {
                spAttackRange.gameObject.SetActive(isSelected);
            }
            else
            {
                spAttackRange.gameObject.SetActive(false);
            }
        }

        if (useController)
        {
            // An empty fleet shows the same warning-style set whether or not it is selected, with
            // the direction marker hidden.
            if (unitcount == 0)
            {
                                
                spPositionCircle.gameObject.SetActive(false);

                spInnerCircle.gameObject.SetActive(true);
                spInnerCircle1.gameObject.SetActive (true);
                spInnerCircle2.gameObject.SetActive(true);
                spInnerCircle3.gameObject.SetActive(true);
                spInnerCircle4.gameObject.SetActive(true);
                spOuterCircle.gameObject.SetActive(true);
                spDirectionCircle.gameObject.SetActive(false);
                spDirectionLine.gameObject.SetActive(false);
                spPositionCircleDeactive.gameObject.SetActive(false);
                spPositionSizeCircle.gameObject.SetActive(true);

                //디폴트
                spInnerCircle.spriteName = "attack2_s2";
                spInnerCircle1.spriteName = "attack2_s3";
                spInnerCircle2.spriteName = "attack2_s4";
                spInnerCircle3.spriteName = "attack2_s5";
                spInnerCircle4.spriteName = "attack2_s6";
                spOuterCircle.spriteName = "attack2_s8";
                spPositionSizeCircle.spriteName = "attack2_s7";
            }
            else if (_isValidPos == true && _isValidPosPatrol == true && isCollided == false)
            {
                //외곽이 꺼진 함대 정박 모드
                //위치 잡기 뷰

                if (_isSelected == true)
                {
                    spPositionCircle.gameObject.SetActive(false);

                    spInnerCircle.gameObject.SetActive(true);
                    spInnerCircle1.gameObject.SetActive (true);
                    spInnerCircle2.gameObject.SetActive(true);
                    spInnerCircle3.gameObject.SetActive(true);
                    spInnerCircle4.gameObject.SetActive(true);
                    spOuterCircle.gameObject.SetActive(true);
                    spDirectionCircle.gameObject.SetActive(true);
                    spDirectionLine.gameObject.SetActive(true);
                    spPositionCircleDeactive.gameObject.SetActive(false);
                    spPositionSizeCircle.gameObject.SetActive(true);

                    //디폴트
                    spInnerCircle.spriteName = "attack_s2";
                    spInnerCircle1.spriteName = "attack_s3";
                    spInnerCircle2.spriteName = "attack_s4";
                    spInnerCircle3.spriteName = "attack_s5";
                    spInnerCircle4.spriteName = "attack_s6";
                    spOuterCircle.spriteName = "attack_s8";
                    spDirectionCircle.spriteName = "attack_s9";
                    spDirectionCircle2.spriteName = "attack_s1";
                    spDirectionLine.spriteName = "attack_line_b";
                    spPositionSizeCircle.spriteName = "attack_s7";
                }
                else
                {
                    spPositionCircle.gameObject.SetActive(false);

                    spInnerCircle.gameObject.SetActive(true);
                    spInnerCircle1.gameObject.SetActive (false);
                    spInnerCircle2.gameObject.SetActive(false);
                    spInnerCircle3.gameObject.SetActive(false);
                    spInnerCircle4.gameObject.SetActive(false);
                    spOuterCircle.gameObject.SetActive(false);
                    spDirectionCircle.gameObject.SetActive(false);
                    spDirectionLine.gameObject.SetActive(true);
                    spPositionCircleDeactive.gameObject.SetActive(true);
                    spPositionSizeCircle.gameObject.SetActive(true);

                    //디폴트
                    spInnerCircle.spriteName = "attack3_s2";
                    spInnerCircle1.spriteName = "attack3_s3";
                    spInnerCircle2.spriteName = "attack3_s4";
                    spInnerCircle3.spriteName = "attack3_s5";
                    spInnerCircle4.spriteName = "attack3_s6";
                    spDirectionLine.spriteName = "attack_line_k";
                    spPositionSizeCircle.spriteName = "attack_s7";
                }
            }            
            else 
            {
                //경고
                if (_isSelected == true)
                {
                    spPositionCircle.gameObject.SetActive(false);

                    spInnerCircle.gameObject.SetActive(true);
                    spInnerCircle1.gameObject.SetActive (true);
                    spInnerCircle2.gameObject.SetActive(true);
                    spInnerCircle3.gameObject.SetActive(true);
                    spInnerCircle4.gameObject.SetActive(true);
                    spOuterCircle.gameObject.SetActive(true);
                    spDirectionCircle.gameObject.SetActive(true);
                    spDirectionLine.gameObject.SetActive(true);
                    spPositionCircleDeactive.gameObject.SetActive(false);
                    spPositionSizeCircle.gameObject.SetActive(true);

                    spInnerCircle.spriteName = "attack2_s2";
                    spInnerCircle1.spriteName = "attack2_s3";
                    spInnerCircle2.spriteName = "attack2_s4";
                    spInnerCircle3.spriteName = "attack2_s5";
                    spInnerCircle4.spriteName = "attack2_s6";
                    spOuterCircle.spriteName = "attack2_s8";
                    spDirectionCircle.spriteName = "attack2_s9";
                    spDirectionCircle2.spriteName = "attack2_s1";
                    spDirectionLine.spriteName = "attack_line_r";
                    spPositionSizeCircle.spriteName = "attack2_s7";
                }
                else
                {
                    //선택 안됨
                    spPositionCircle.gameObject.SetActive(false);

                    spInnerCircle.gameObject.SetActive(true);
                    spInnerCircle1.gameObject.SetActive (false);
                    spInnerCircle2.gameObject.SetActive(false);
                    spInnerCircle3.gameObject.SetActive(false);
                    spInnerCircle4.gameObject.SetActive(false);
                    spOuterCircle.gameObject.SetActive(false);
                    spDirectionCircle.gameObject.SetActive(false);
                    spDirectionLine.gameObject.SetActive(true);
                    spPositionCircleDeactive.gameObject.SetActive(true);
                    spPositionSizeCircle.gameObject.SetActive(true);

                    spInnerCircle.spriteName = "attack2_s2";
                    spInnerCircle1.spriteName = "attack2_s3";
                    spInnerCircle2.spriteName = "attack2_s4";
                    spInnerCircle3.spriteName = "attack2_s5";
                    spInnerCircle4.spriteName = "attack2_s6";
                    spDirectionLine.spriteName = "attack_line_r";
                    spPositionSizeCircle.spriteName = "attack2_s7";
                }
            }

            //초기화
            if (patrolPoint != null)
            {
                // The patrol marker shows only when the fleet has ships. Its sprites follow the
                // same validity test as above.
                if (unitcount > 0)
                {
                    patrolPoint.SetActive(true);

                    if (isSelected == true)
                    {
                        spPatrolCircle1.gameObject.SetActive(true);
                        spPatrolCircle2.gameObject.SetActive(true);
                        spPatrolCircleDeactive.gameObject.SetActive(false);

                        if (_isValidPos == true && _isValidPosPatrol == true && isCollided == false)
                        {
                            spPatrolCircle1.spriteName = "attack_t1";
                            spPatrolCircle2.spriteName = "attack_t2";                        
                        }
                        else
                        {
                            spPatrolCircle1.spriteName = "attack2_t1";
                            spPatrolCircle2.spriteName = "attack2_t2";
                        }
                    }
                    else
                    {
                        spPatrolCircle1.gameObject.SetActive(false);
                        spPatrolCircle2.gameObject.SetActive(false);
                        spPatrolCircleDeactive.gameObject.SetActive(true);
                    }
                }
                else
                {
                    patrolPoint.SetActive(false);
                }
            }
        }
        else
        {
            // Without the controller, this object needs a child named "PositionCircle".
            transform.Find("PositionCircle").gameObject.SetActive(false);

            if (patrolPoint != null)
            {
                patrolPoint.SetActive(false);
            }
        }

        if (useController)
        {

            if (dragObject == null)
            {
                dragObject = this.GetComponent<UIDragObject>();
            }

            if (dragScrollView == null)
            {
                dragScrollView = this.GetComponent<UIDragScrollView>();
            }

            // When selected outside visit mode, drags go to the sibling "FloatingDragController"
            // and the scroll view is detached, so dragging moves the fleet instead of scrolling.
            // Otherwise dragging scrolls "ScrollSpace" under the grandparent.
            if (isSelected && !GameManager.Instance.isVisitMode)
            {
                if (dragObject != null)
                    dragObject.target = transform.parent.Find("FloatingDragController");

                if (dragScrollView != null)
                    dragScrollView.scrollView = null;
            }
            else
            {
                if (dragObject != null)
                    dragObject.target = null;

                if (dragScrollView != null)
                    dragScrollView.scrollView = transform.parent.parent.Find("ScrollSpace").GetComponent<UIScrollView>();
            }
        }

        //선택타일 흔들림 연출
        if (isSelected == true)
        {
            // The blink or alert colour uses only isValidPos, not the patrol validity.
            if (isValidPos == true)
            {
                SetColorState(SpaceObject.ColorState.Blink);
            }
            else
            {
                SetColorState(SpaceObject.ColorState.Alert);
            }
        }
        else
        {
            SetColorState(SpaceObject.ColorState.Normal);
        }

        // Runs last so it reads the flags just stored.
        SetNotifyingStatus();
    }

    /// <summary>
    /// Scale = range × 10 / 250, so a range of 50 gives a scale of 2.
    /// </summary>
    public override void SetRangeCircle()
    {
        if (unit_attack_range > 0)
        {
            if (spAttackRange != null)
            {
                float circle_size = ((float)unit_attack_range * 10f) / 250f;
                spAttackRange.transform.localScale = new Vector3(circle_size, circle_size, 1);
            }
        }
    }

    /// <summary>
    /// Besides the base focus, it enables the sibling patrol-point drag controller and binds it to
    /// this fleet, but only when there are ships.
    /// </summary>
    public override void Focus()
    {
        base.Focus();

        //컨트롤 - 정찰 포인트도 활성화해줌
        Transform floatingForPatrolPoint = transform.parent.Find("FloatingDragControllerForPatrolPoint");

        if (unitcount > 0)
        {
            floatingForPatrolPoint.gameObject.SetActive(true);
            floatingForPatrolPoint.GetComponent<DefenseFloatingDragControllerForPatrolPoint>().Init(this);
        }
        else
        {
            floatingForPatrolPoint.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ignored unless selected. The drag position snaps to multiples of 10: 127 → 12.7 → 13 → 130.
    /// Nothing happens if the snapped point equals the current patrol point.
    /// </summary>
    public void OnDragByFloatingControllerForPatrolPoint(Vector3 pos)
    {
        if (!isSelected)
            return;


        int _x = Mathf.RoundToInt((float)pos.x * 0.1f) * 10;
        int _y = Mathf.RoundToInt((float)pos.y * 0.1f) * 10;
        
        int _patrol_x = this.patrol_x;
        int _patrol_y = this.patrol_y;

        if (_x != _patrol_x || _y != _patrol_y)
        {
            
            isModified = true;
            
            pos.x = _x;
            pos.y = _y;
            pos.z = 0;

            MoveByDragForPatrolPoint(pos);

            if (defenseScript != null)
            {
                defenseScript.SizeShow(true);

                bool isValidPosPatrol = false;
                bool isValid = false;

                // The snapped patrol coordinates are checked. Only the patrol result is applied;
                // isValidPos keeps its current value.
                defenseScript.IsAvailableDefenseUnitPos(out isValidPosPatrol, out isValid, placement_size, _x, _y, unitno, false, false);

                if (isValidPosPatrol == true)
                {
                    SetState(isSelected, isShowSize, isValidPos, true);
                    // Records the last patrol point that passed the check.
                    lastValidPosPatrol = pos;
                }
                else
                {
                    SetState(isSelected, isShowSize, isValidPos, false);
                }
            }
        }
    }

    /// <summary>
    /// pos is in the parent's local space. The fleet is retargeted only while it is heading out in
    /// step 1.
    /// </summary>
    public override void MoveByDragForPatrolPoint(Vector3 pos)
    {
        patrol_x = Mathf.RoundToInt(pos.x);
        patrol_y = Mathf.RoundToInt(pos.y);

        patrolPoint.transform.position = transform.parent.localToWorldMatrix.MultiplyPoint3x4(pos);

        if (moveStep == 1)
            movingTargetPos = pos;
    }

    /// <summary>
    /// Returns the animated position, which can differ from the home cell while patrolling.
    /// </summary>
    public override Vector3 GetCurrentVisualPos()
    {
        return currentVisualPos;
    }

    public override void HideTrail(bool _hide)
    {
        for (int i = 0, imax = ships.Count; i < imax; ++i)
        {
            ships[i].ShowTrail (!_hide);
        }
    }

    /// <summary>
    /// The no-ship alert shows only with the controller, no ships and outside visit mode. Its text
    /// background also needs the fleet to be selected.
    /// </summary>
    public override void SetNotifyingStatus()
    {
        if (!GameManager.Instance.isVisitMode)
        {
            if (useController && unitcount == 0)
            {
                spNoShipAlert.gameObject.SetActive(true);

                if (isSelected)
                {
                    spNoShipAlertTextBg.gameObject.SetActive(true);

                    lbNoShipAlertText.text = "함대 미편성";
                }
                else
                {
                    spNoShipAlertTextBg.gameObject.SetActive(false);
                }
            }
            else
            {
                spNoShipAlert.gameObject.SetActive(false);
            }
        }
        else
        {
            spNoShipAlert.gameObject.SetActive(false);
        }
    }
}
