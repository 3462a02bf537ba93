/*
 * Keeps the client-side state of one battle unit. It is filled once from the static unit, level
 * and skill tables, then refreshed from server status messages. Init works out HP, attack, speed
 * and passive skill powers, applies adjutant, formation and AI-difficulty percentages, and
 * registers effect objects in the PlayScript's shared skillObjects dictionary under keys built
 * from owner_type and unitno. UpdatePlayUnitStatus stores incoming values in the *_next fields
 * (calling Unalive when alive first falls from 1 to zero or below), while LateUpdateCallback and
 * Damage move the shown count and HP toward them. Removal is deferred through will_be_destroyed
 * until no weapon aims at the unit, then DoDestroy drops it from the PlayScript dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The empty virtual methods in this class (UpdateCallback, Unalive, Steal, the warp and
/// hallucination methods) are hooks for derived classes. The base class keeps the shared combat
/// arithmetic, skill checks and click routing.
/// </summary>
public class PlaySpaceObject : SpaceObject {
    // 모든 속성은 서버에서 넘어온 값임.
    public bool isAttacker;
    /// <summary>
    /// owner_type is set only in Init. It chooses the PlayScript dictionary that DoDestroy removes
    /// from, the prefix of every skill object key, and whether attacker adjutant bonuses apply.
    /// possesion_type and role_type start equal to it, but server updates and Hijack overwrite
    /// them.
    /// </summary>
    public int owner_type = -1;               // 1:공격자, 2:방어자, 3:중립
    public int possesion_type = -1;           // 1:공격자, 2:방어자, 3:중립
    public int role_type = -1;                // 1:공격자, 2:방어자, 3:중립
    /// <summary>
    /// The skill object keys are ((owner_type * 1000) + unitno) * 100 plus a slot offset. Owners
    /// therefore get separate key ranges only while unitno stays below 1000.
    /// </summary>
    public int unitno = -1;                   // 브로드 캐스팅에 사용하는 유니크한 번호
    public int unitid;                        // 유닛 아이디(유닛 종류ID)
    public int specializationId;
    public int unitcount = 1;                 // 칸당 유닛수(일정이상 포스가 강화되면 유닛수 증가, 최초 1)
    public int unit_population;               // (서버) 함대인구수
    public int unitlevel = 1;                 // 레벨
    /// <summary>
    /// After Init this is the full per-slot HP. Repair caps at it, and the emergency-repair
    /// usability check compares one_unit_hp against it.
    /// </summary>
    public int unit_hp;                       // (서버) 칸당 최초 전체 HP
    public int unit_attack;                   // (서버) 칸당 1회 
    public int unit_attack_range;             // (서버) 공격 범위 값
    public int unit_speed;                    // (서버) 칸당 속도
    public int unit_steal;                    // (서버) 칸당 약탈
    public int unit_detect_type;              // (서버) (0:탐색능력 없음, 1:1칸탐색, 2:1칸탐색(스텔스 시 탐색불가), 3:주변2칸내 침투기 노출)
    public int unit_attack_type;              // (서버) (0:공격능력 없음, 1:칸당탄두수, 2:칸당어뢰수, 3:칸당폭탄수, 4:칸당공식)
    /// <summary>
    /// This is the count shown on screen. Damage lowers it by prediction, and LateUpdateCallback or
    /// the drift correction in Damage moves it to next_unit_count.
    /// </summary>
    public int current_unit_count;            // 현재 함대 칸수
    public int current_crystal;               // 약탈당해서 현재 크리스탈 잔고
    public int current_gas;                   // 약탈당해서 현재 가스 잔고
    public int current_antimatter;            // 약탈당해서 현재 반물질 잔고
    /// <summary>
    /// The next_* values here and below are written by UpdatePlayUnitStatus. The shown count and HP
    /// only take them over in LateUpdateCallback once no TargetPoint reports IsAimed, or in Damage
    /// when the prediction drifts too far.
    /// </summary>
    public int next_unit_count;               // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
    public int alive; // 0:파괴됨
    public float average_unit_hp;             // 현재 전체 HP(Hit Point)
    public float average_unit_hp_next;        // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
    public float one_unit_hp;                 // 현재 맨 앞 유닛의 HP(Hit Point)(전체 HP에 나눠서 계산)
    public float one_unit_hp_next;            // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
    public int posx;                          // 현재 X 좌표   (Ui 이동 값과 동기화 )
    public int posy;                          // 현재 Y 좌표   (Ui 이동 값과 동기화 )
    public int next_posx;                     // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
    public int next_posy;                     // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
    public int fleet_speed;                   // (칸/10 초)  ( 속도 )
    /// <summary>
    /// Only UpdatePlayUnitStatus changes this flag. It goes false only for units with
    /// requireSatelliteController set.
    /// </summary>
    public bool under_control = true;         // 조종권 상실 상태
    public int skill_ability_uranium_cannon_power;       // (서버) 우라늄탄 능력치
    public int skill_ability_antimatter_cannon_power;    // (서버) 반물질탄 능력치
    public int skill_ability_titanium_armour_power;      // (서버) 티타늄장갑 능력치
    public int skill_ability_antimatter_armour_power;    // (서버) 반물질장갑 능력치
    public int skill_ability_shield_power;               // (서버) 쉴드 능력치
    public int skill_ability_ecm_power;                  // (서버) 레이다감시 능력치
    public int skill_temporal_operating;                 // (서버) 조종 불능 적용 상태(0:정상, 1:조종불능)
    /// <summary>
    /// UpdatePlayUnitStatus sets this to 1 only for units with unit_detect_type above 0 that are
    /// not stealthed or whose stealth is revealed. RefreshCollider and the skill target checks both
    /// require the value 1.
    /// </summary>
    public int skill_temporal_visible;                   // (클라이언트) 유닛의 불투명를 결정 (침투기 생성시는 +20, -20)
    public int skill_temporal_stealth;                   // (서버) 스텔스 적용 상태(0:나타남, 1:안나타남)
    public int skill_temporal_stealth_revealed;          // (서버) 침투기노출 상태(0:스텔스 적용, 1:스텔스 무시)
    public int skill_temporal_aiming_help;               // (서버) 명중보정 적용 상태(0:정상, 1:명중보정)
    public int skill_temporal_armour;                    // (서버) 장갑 적용
    public int skill_temporal_shield;                    // (서버) 쉴드 적용
    public int skill_temporal_ecm;                       // (서버) 레이다 감시 적용
    public int skill_temporal_forcefield;                // (서버) 필드 적용
    /// <summary>
    /// In this class the clone count and clone HP values are only lowered, by Damage, and only
    /// while the count is above zero. Clone hits are tracked apart from the real unit's HP.
    /// </summary>
    public int skill_temporal_hallucination_count;                // (클라이언트) 특징(true) 유닛의 클론 유닛 출력
    public float skill_temporal_hallucination_average_unit_hp;        // 현재 전체 HP(Hit Point)
    public float skill_temporal_hallucination_one_unit_hp;                 // 현재 맨 앞 유닛의 HP(Hit Point)(전체 HP에 나눠서 계산)
    /// <summary>
    /// Holds the server time id after which jamming ends. SetRadarJammed stores server_timeid + 1,
    /// and UpdatePlayUnitStatus clears the jamming once the server time passes it.
    /// </summary>
    public int skill_temporal_jammed_tick;                       // (클라이언트) 방해된 시간
    public int attack_jammed;                            // (클라이언트) 유닛의 공격 방해 (침투기 등의 EMP 스킬 사용시 1:방해받음, 0:방해없음)
    public int attack_aiming_helped;                     // (클라이언트) 유닛의 공격 명중보정 
    public int skill_temporal_emergency_shield;          // (서버) 비상보호막
    public int skill_temporal_warp_process;              // (클라이언트) 워프게이트에서 유닛을 옮기는 효과중인 unitno
    public bool isFriend = true;                         // (클라이언트) 항상 공격자를 우군으로, 수비자는 방어자가 방어선에 자리잡아 있을때 우군
    public int skill_temporal_moving_forcefield_tick;    // (클라이언트) 포스 필드 이동 중
    /// <summary>
    /// While the status is 1, Damage records how many slots a hit removed in
    /// skill_temporal_undead_count and puts the count back. The next Damage call subtracts that
    /// stored loss first.
    /// </summary>
    public int skill_temporal_undead_status;             // (클라이언트) 유닛의 자폭 버티기 (침투기 등의 자폭 스킬 사용시 1:버팀, 0:버팀없음)
    public int skill_temporal_undead_count;              // (클라이언트) 유닛의 자폭 버티기 해제시 배1값
    /// <summary>
    /// These three temporary bonuses are subtracted from 100 in Damage's armour percentage for
    /// cannon (type 1), missile (type 2) and laser (type 3) hits. The Start/End*DefenseUp methods
    /// set them and clear them to zero.
    /// </summary>
    public int skill_temporal_cannon_defense_up;         // (클라이언트) 유닛의 우라늄/반물질 방어력 상승
    public int skill_temporal_missile_defense_up;        // (클라이언트) 유닛의 플레어총 방어력 상승
    public int skill_temporal_laser_defense_up;          // (클라이언트) 유닛의 쉴드/전술방어막 방어력 상승
    // 모든 속성은 서버에서 넘어온 값임.

    // 클라이언트 자체 동작을 위한 공통 속성
    public int action_id_for_default_attack;    // 개별 기본공격 객체 ID   // playScript.skillObjects.Dictionary 의 key 값
    /// <summary>
    /// Key of the active skill's effect object, built from the skill's position in the
    /// specialization's skill list. It stays unset when the unit has no active skill.
    /// </summary>
    public int action_id_for_active_skill;      // 개별 액티브스킬 객체 ID  // playScript.skillObjects.Dictionary 의 key 값
    public int active_skill_id = 0;
    /// <summary>
    /// Cached result of GetActiveSkillPrepareTimeid. It is reread from the skill object only when
    /// the caller passes refresh true.
    /// </summary>
    private int active_skill_prepare_timeid;
    /// <summary>
    /// Cached result of GetActiveSkillUsable. It is recomputed only when the caller passes refresh
    /// true.
    /// </summary>
    private bool active_skill_usable = true;        // 현재사용여부

    /// <summary>
    /// Non-active skill ids in list order, filled from index 0 by Init. Init expects at most three
    /// non-active skills per specialization.
    /// </summary>
    protected int[] auto_skills = new int[3];

    /// <summary>
    /// SetAimTarget sets these three together. aim_timer holds an absolute Time.time moment, not a
    /// duration.
    /// </summary>
    protected PlaySpaceObject basicWeaponTarget;
    protected int aim_mode;
    protected float aim_timer;
    public bool isSelected;

    public bool requireSatelliteController = false;

    /// <summary>
    /// The last depth pushed to child SpriteDepthMods. UpdateDepth pushes again only when the
    /// computed depth differs or depthDirty is set.
    /// </summary>
    public int depth = -1;
    public float scale = 0.5f;

    public PlayScript playScript;
    /// <summary>
    /// These flags drive LateUpdateCallback's removal. will_be_destroyed starts it, silent_destroy
    /// skips the aim wait, and wait_for_self_destroy holds removal off while true. destroy_now is
    /// set just before DoDestroy so the frames after it skip removal, and forceDestroyTimer limits
    /// how long the code waits for weapons still aiming at the unit.
    /// </summary>
    public bool will_be_destroyed = false;
    public bool silent_destroy = false;
    public bool wait_for_self_destroy = false;
    public bool destroy_now = false;
    public float forceDestroyTimer = 0.5f;
    /// <summary>
    /// When true, RefreshCollider turns off every child collider, whatever the side or the
    /// skill-target state.
    /// </summary>
    public bool force_no_click = false;

    // 드래그 관련
    public int attacker_sub_formation_id;
    /// <summary>
    /// UpdatePlayUnitStatus and the destruction path both write these ids. A change triggers
    /// ShowSelected so the selection view is redrawn.
    /// </summary>
    public int attacker_sub_formation_slotid;
    public PlaySpaceFormationController playSpaceFormationController;

    /// <summary>
    /// Points that other units' weapons aim at. Destruction and HP sync wait while any of them
    /// reports IsAimed. With an empty list, destruction falls back to forceDestroyTimer, and
    /// LateUpdateCallback copies no next values.
    /// </summary>
    public List<TargetPoint> targetPoints = new List<TargetPoint>();

    public bool is_hired = false;
    public bool is_lora = false;

    // 함대 드래그
    private UIDragScrollView uiDragScrollView;
    /// <summary>
    /// Once set, PrepareWeaponCache does nothing, so each weapon controller is prepared at most
    /// once per object.
    /// </summary>
    private bool weaponCached;

    /// <summary>
    /// Buff visuals created on first use by the Start*DefenseUp methods. After that they are only
    /// switched active or inactive.
    /// </summary>
    private SkillBuffShield skillBuffShieldCannon;

    private SkillBuffShield skillBuffShieldLaser;
    private SkillBuffFlare skillBuffFlare;

    /// <summary>
    /// Needs the object to sit two levels below the PlayScript object, because playScript and the
    /// ScrollSpace lookup both go through transform.parent.parent. Stats are built in a fixed
    /// order: level table values first, then the percentage modifiers, then flat passive bonuses.
    /// The passives are therefore not scaled by the percentage.
    /// </summary>
    public virtual void Init(int _owner_type, int _unitno, int _unitid, int _unitcount, int _unitlevel, int _specializationId, int _x, int _y, bool _isAttacker, int _crystal = 0, int _gas = 0, int _antimatter = 0) {
		playScript = transform.parent.parent.GetComponent<PlayScript>();

        // 모든 속성은 서버에서 넘어온 값임.
        isAttacker = _isAttacker;
        // isFriend is relative to the local player. Attacker units start as friends, and the
        // result is flipped when this client plays the defender. Example: an attacker unit on a
        // defender's client ends with isFriend false.
        if (isAttacker == true) {
            isFriend = true;
        }
        else {
            isFriend = false;
        }
        if (GenericSingleton<PlayInfo>.Instance.i_am_defender == true) {                // 방어자 입장
            // 양쪽의 isFriend Flag가 반대가 된다.
            isFriend = !isFriend;
        }

        // All three side fields start from the same server value. Only possesion_type and
        // role_type may later diverge through updates or Hijack.
        owner_type = _owner_type;               // 1:공격자, 2:방어자, 3:중립
        possesion_type = _owner_type;               // 1:공격자, 2:방어자, 3:중립
        role_type = _owner_type;               // 1:공격자, 2:방어자, 3:중립
        unitno = _unitno;
        unitid = _unitid;                      // 유닛 아이디(유닛 종류ID)
        unitcount = _unitcount;                // 1칸당 유닛수
        unitlevel = _unitlevel;                // 레벨

        specializationId = _specializationId;              
        

        //
        current_unit_count = _unitcount;                // 현재 함대 칸수
        current_crystal = _crystal;                 // 약탈당해서 현재 크리스탈 잔고
        current_gas = _gas;                     // 약탈당해서 현재 가스 잔고
        current_antimatter = _antimatter;              // 약탈당해서 현재 반물질 잔고
        next_unit_count = _unitcount;               // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
        alive = 1;                     // 0:파괴됨
        posx = _x;                         // 현재 X 좌표   (Ui 이동 값과 동기화 )
        posy = _y;                         // 현재 Y 좌표   (Ui 이동 값과 동기화 )
        next_posx = _x;                     // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
        next_posy = _y;                     // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
        fleet_speed = 0;   // (칸/10 초)  ( 속도 )
        under_control = true;
        //
        // 모든 속성은 서버에서 넘어온 값임.

        active_skill_id = 0;
        // Clears the skill slots so ids from an earlier Init call on the same object do not
        // remain.
        for (int i = 0; i < 3; ++i) {
            auto_skills[i] = 0;
        }

        // All stat and skill work below needs both the unit id and its specialization in the
        // tables. Without them the unit keeps its field defaults (unit_hp 0, no passives), and no
        // default attack object is registered.
        if (GameManager.Instance.unitInfos.ContainsKey(unitid) && GameManager.Instance.unitInfos[unitid].unitSpecializationInfos.ContainsKey(_specializationId)) {
            UnitInfo unitInfo = GameManager.Instance.unitInfos[unitid];
            unit_population = unitInfo.population;
            // (Info 서버에서) 칸당 최초 HP 설정
            // (Info 서버에서) 칸당 1회
            unit_attack_range = unitInfo.attack_range;            // (Info 서버에서) 공격 범위 값
            // (Info 서버에서) 칸당 속도
            // (Info 서버에서) 칸당 약탈
            unit_detect_type = unitInfo.detect_type;              // (Info 서버에서) (0:탐색능력 없음, 1:1칸탐색, 2:1칸탐색(스텔스 시 탐색불가), 3:주변2칸내 침투기 노출)
            unit_attack_type = unitInfo.attack_type;              // (Info 서버에서) (0:공격능력 없음, 1:칸당탄두수, 2:칸당어뢰수, 3:칸당폭탄수, 4:칸당공식)
            UnitSpecializationInfo unitSpecializationInfo = unitInfo.unitSpecializationInfos[_specializationId];

            // Levels are 1-based: level 3 reads unitLevelInfos[2]. A level outside 1..Count only
            // logs. HP, attack, speed and steal then keep their previous values, and the rest of
            // Init still runs.
            if(_unitlevel > 0 && _unitlevel <= unitSpecializationInfo.unitLevelInfos.Count)
            {
                UnitLevelInfo unitLevelInfo = unitSpecializationInfo.unitLevelInfos[_unitlevel - 1];
                unit_hp = unitLevelInfo.hp;
                unit_attack = unitLevelInfo.attack;
                unit_speed = unitLevelInfo.speed;
                unit_steal = unitLevelInfo.steal;
            }
            else
            {
                GameManager.Instance.Log(gameObject.name + " Init error! unitid=" + unitid + ", specialization_id=" + _specializationId + ", unitlevel=" + _unitlevel, false);
            }
            // The four HP fields are set here, again after the percentage modifiers, and again
            // after each HP passive. At the end of Init they all equal the final unit_hp.
            average_unit_hp = unit_hp;
            average_unit_hp_next = unit_hp;
            one_unit_hp = unit_hp;
            one_unit_hp_next = unit_hp;

            // 함선 HP 관련 보정치
            float hpIncRate = 0;
            float attackIncRate = 0;
            // Attacker units get an attack bonus made of a size-group adjutant value (small,
            // medium or big) plus a per-id value. Unit ids outside 101 to 110 get no unit-specific
            // bonus here.
            if (owner_type == 1) // 공격자 부대 타입 관련 보정치
            {
                if (unitid == 101)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_small_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship101_attack_inc;
                }
                else if (unitid == 102)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_small_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship102_attack_inc;
                }
                else if (unitid == 103)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_small_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship103_attack_inc;
                }
                else if (unitid == 104)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_medium_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship104_attack_inc;
                }
                else if (unitid == 105)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_medium_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship105_attack_inc;
                }
                else if (unitid == 106)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_medium_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship106_attack_inc;
                }
                else if (unitid == 107)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_big_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship107_attack_inc;
                }
                else if (unitid == 108)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_big_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship108_attack_inc;
                }
                else if (unitid == 109)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_big_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship109_attack_inc;
                }
                else if (unitid == 110)
                {
                    attackIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship_big_attack_inc + GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_ship110_attack_inc;
                }

                // 진형별 보정치 설정
                if (GenericSingleton<PlayInfo>.Instance.battle_formationid == 602 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 606 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 610 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 1602)
                {
                    attackIncRate += GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_formation_triangle_bonus;
                }
                else if (GenericSingleton<PlayInfo>.Instance.battle_formationid == 603 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 607 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 611 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 1603)
                {
                    attackIncRate += GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_formation_inverse_triangle_bonus;
                }
                else if (GenericSingleton<PlayInfo>.Instance.battle_formationid == 604 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 608 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 612 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 1604)
                {
                    attackIncRate += GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_formation_horizontal_bonus;
                }
                else if (GenericSingleton<PlayInfo>.Instance.battle_formationid == 605 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 609 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 613 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 1605)
                {
                    attackIncRate += GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_formation_vertical_bonus;
                }
                else if (GenericSingleton<PlayInfo>.Instance.battle_formationid == 614 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 618 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 622)
                {
                    attackIncRate += GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_formation_dual_triangle_bonus;
                }
                else if (GenericSingleton<PlayInfo>.Instance.battle_formationid == 615 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 619 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 623)
                {
                    attackIncRate += GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_formation_dual_inverse_triangle_bonus;
                }
                else if (GenericSingleton<PlayInfo>.Instance.battle_formationid == 616 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 620 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 624)
                {
                    attackIncRate += GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_formation_dual_horizontal_bonus;
                }
                else if (GenericSingleton<PlayInfo>.Instance.battle_formationid == 617 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 621 || GenericSingleton<PlayInfo>.Instance.battle_formationid == 625)
                {
                    attackIncRate += GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_formation_dual_vertical_bonus;
                }
            }
            else if (owner_type == 2)
            {
                // Defender HP bonus by id range: 201 to 299 and 302 to 1998 use the satellite
                // value, 101 to 199 the ship value. Ids 300, 301 and others get no adjutant HP
                // bonus, but every defender unit still adds ai_difficulty.
                if ((unitid > 200 && unitid < 300) || (unitid >= 302 && unitid < 1999))
                {
                    hpIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_defender_satellite_hp_inc;
                }
                else if (unitid > 100 && unitid < 200)
                {
                    hpIncRate = GenericSingleton<PlayInfo>.Instance.adjutant_skill_defender_ship_hp_inc;
                }
                // AI 난이도 관련
                hpIncRate += GenericSingleton<PlayInfo>.Instance.ai_difficulty;

                // 유인기
                if (unitid == 301)
                {
                    // Unit 301 has its attack lowered by the attacker's adjutant value. It starts
                    // from whatever attackIncRate already holds for a defender, which is 0.
                    attackIncRate -= GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_enemy_mine_attack_dec;
                }
            }
            // 최종 보정치 적용
            unit_hp = (int)((float)unit_hp * (100f + hpIncRate) / 100d);
            unit_attack = (int)((float)unit_attack * (100f + attackIncRate) / 100d);
            average_unit_hp = unit_hp;
            average_unit_hp_next = unit_hp;
            one_unit_hp = unit_hp;
            one_unit_hp_next = unit_hp;

            // 기본 공격 객체 셋업
            action_id_for_default_attack = ((owner_type * 1000) + unitno) * 100; // 개별 기본공격 객체 ID
            // An effect object is created only when the key is not yet in the shared dictionary. A
            // second Init for the same owner and unitno keeps the existing object and creates
            // none.
            if (playScript.skillObjects.ContainsKey(action_id_for_default_attack) == false) {
                GameObject tempObject = null;
                // The prefab is chosen by unit id. Any id not listed gets the basic weapon object.
                if (unitid == 202) {
                    tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectPierceLaser", playScript.space, false);
                }
                else if (unitid == 205) {
                    tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectEmpSatellite", playScript.space, false);
                }
                else if (unitid == 206) {
                    tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectPlasma", playScript.space, false);
                }
                else if (unitid == 207) {
                    tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectNuclear", playScript.space, false);
                }
                else if (unitid == 301) {
                    tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectMine", playScript.space, false);
                }
                else if (unitid == 1004) {
                    tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectWarpGate", playScript.space, false);
                }
                else {
                    tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectBasicWeapon", playScript.space, false);
                }
                // Only a successfully created object is registered. Its SkillObject component is
                // stored without a further check.
                if (tempObject != null) {
                    playScript.skillObjects.Add(action_id_for_default_attack, tempObject.GetComponent<SkillObject>());
                }
            }

            // Ids 205 and 301 start stealthed. For friends they use the Revealed or Normal alpha
            // and for enemies Hidden. The two boolean arguments differ between the ids and are
            // handed to SetStealthAlphaState as given.
            if (unitid == 201) {
            }
            else if (unitid == 205) {
                skill_temporal_stealth = 1;
                if (isFriend) {
                    SetStealthAlphaState(StealthAlphaState.Revealed, true, true);
                }
                else {
                    SetStealthAlphaState(StealthAlphaState.Hidden, true, true);
                }
            }
            else if (unitid == 301) {
                skill_temporal_stealth = 1;
                if (isFriend) {
                    SetStealthAlphaState(StealthAlphaState.Normal, true, false);
                }
                else {
                    SetStealthAlphaState(StealthAlphaState.Hidden, true, false);
                }
            }

            // i counts filled auto-skill slots, while j is the position in the skill list that
            // also sets the action key offset.
            int i = 0;
            for (int j = 0, size = unitSpecializationInfo.unitSkills.Count; j < size; ++j) {
                int skillId = unitSpecializationInfo.unitSkills[j];
                // Ids that are non-positive or missing from skillInfos are skipped, but j still
                // advances. Key offsets therefore follow list positions, not the count of skills
                // actually used.
                if (skillId <= 0 || GameManager.Instance.skillInfos.ContainsKey(skillId) == false) {
                    continue;
                }
                SkillInfo skillInfo = GameManager.Instance.skillInfos[skillId];

                // If several active skills are listed, the last one sets both active_skill_id and
                // action_id_for_active_skill.
                if (skillInfo.is_active_skill == 1) {
                    active_skill_id = skillId;
                    action_id_for_active_skill = ((owner_type * 1000) + unitno) * 100 + j + 1;
                }
                else {
                    auto_skills[i] = skillId;
                    ++i;
                }

                // 액션을 표시할 스킬 객체를 preload함
                GameObject tempActionObject = null;
                // Passive bonuses add flat values after the percentage scaling. Attacker units
                // also add the matching adjutant bonus rounded to int. Example: skill_power 200
                // and an adjutant bonus of 49.6 add 200 + 50 = 250.
                if (skillId == 10111) {
                    // 스킬ID 10111 공격력 상승 - 패시브 스킬
                }
                else if (skillId == 10121) {
                    // 스킬ID 10121 HP 상승 - 패시브 스킬
                    if (owner_type == 1) {
                        unit_hp = unit_hp + skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10121_up);
                    }
                    else {
                        unit_hp = unit_hp + skillInfo.skill_power;
                    }
                    average_unit_hp = unit_hp;
                    average_unit_hp_next = unit_hp;
                    one_unit_hp = unit_hp;
                    one_unit_hp_next = unit_hp;
                }
                else if (skillId == 10131) {
                    // 스킬ID 10131 사격속도 상승 - 패시브 스킬
                }
                else if (skillId == 10211) {
                    // 스킬ID 10211 함포주사용 - 일정시간 / 상태시 자동 발동
                    if (playScript.skillObjects.ContainsKey(((owner_type * 1000) + unitno) * 100 + j + 1) == false) {
                        tempActionObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectCannon", playScript.space, false);
                    }
                }
                else if (skillId == 10221) {
                    // 스킬ID 10221 엔진장착 - 패시브 스킬
                    if (owner_type == 1) {
                        // Speed passives add to the level speed. A second such entry in the list
                        // would add again.
                        unit_speed = unit_speed + skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10221_up);
                    }
                    else {
                        unit_speed = unit_speed + skillInfo.skill_power;
                    }
                }
                else if (skillId == 10231) {
                    // 스킬ID 10231 반물질주사용 - 패시브 스킬
                    if (owner_type == 1) {
                        // Cannon powers are percentages of unit_attack, turned into extra damage
                        // in SetWeaponTarget. Titanium and antimatter armour powers decide in
                        // Damage which extra is counted.
                        skill_ability_antimatter_cannon_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10231_up);
                    }
                    else {
                        skill_ability_antimatter_cannon_power = skillInfo.skill_power;
                    }
                }
                else if (skillId == 10232) {
                    // 스킬ID 10232 우라늄주사용 - 패시브 스킬
                    if (owner_type == 1) {
                        skill_ability_uranium_cannon_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10232_up);
                    }
                    else {
                        skill_ability_uranium_cannon_power = skillInfo.skill_power;
                    }
                }
                else if (skillId == 10311) {
                    // 스킬ID 10311 폭격기주사용 - 일정시간 / 일정범위 모든 적 선택
                    if (playScript.skillObjects.ContainsKey(((owner_type * 1000) + unitno) * 100 + j + 1) == false) {
                        tempActionObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectBomber", playScript.space, false);
                    }
                }
                else if (skillId == 10321) {
                    // 스킬ID 10321 레이다감시추적 - 일정시간 / 일정범위 모든 적 모습공개 / 스텔스 상태가 되지 않는 한
                    if (owner_type == 1) {
                        skill_ability_ecm_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10321_up);
                    }
                    else {
                        skill_ability_ecm_power = skillInfo.skill_power;
                    }

                    // Every child SpriteUnit is told to show ECM equipment. Skills 10321 and 10611
                    // both write skill_ability_ecm_power, so a later list entry replaces an
                    // earlier one.
                    SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
                    for (int k = 0, count_k = spriteUnits.Length; k < count_k; ++k) {
                        spriteUnits[k].EquipEcm();
                    }
                }
                else if (skillId == 10411) {
                    // 스킬ID 10411 그라비톤수리 - 일정시간 / 일정범위 HP최대 가장낮은 아군
                    if (playScript.skillObjects.ContainsKey(((owner_type * 1000) + unitno) * 100 + j + 1) == false) {
                        tempActionObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectRepair", playScript.space, false);
                    }
                }
                else if (skillId == 10421) {
                    // 스킬ID 10421 그라비톤긴급수리 - 일정시간 / 일정범위 HP비율 가장낮은 아군
                    if (playScript.skillObjects.ContainsKey(((owner_type * 1000) + unitno) * 100 + j + 1) == false) {
                        tempActionObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectRepairEmergency", playScript.space, false);
                    }
                }
                else if (skillId == 10511) {
                    // 스킬ID 10511 추진력상승 - 패시브 스킬
                }
                else if (skillId == 10521) {
                    // 스킬ID 10521 쉴드주사용 - 일정시간 / 일정범위 HP됬 낮은 아군
                    if (owner_type == 1) {
                        skill_ability_shield_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10521_up);
                    }
                    else {
                        skill_ability_shield_power = skillInfo.skill_power;
                    }

                    // Reuses the first child SkillBuffShield if there is one, otherwise creates
                    // one under this object. Each shield skill passes its own float to Init (0.5,
                    // 0.65 or 3.3), and the last shield skill processed decides it.
                    SkillBuffShield skillBuffShield = GetComponentInChildren<SkillBuffShield>();
                    if (skillBuffShield == null) {
                        GameObject tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffShield", gameObject, false);
                        tempObject.GetComponent<SkillBuffShield>().Init(0.5f);
                    }
                    else {
                        skillBuffShield.Init(0.5f);
                    }
                }
                else if (skillId == 10531) {
                    // 스킬ID 10531 자원장착 - 일정시간 / 약탈 포인트 
                    if (playScript.skillObjects.ContainsKey(((owner_type * 1000) + unitno) * 100 + j + 1) == false) {
                        tempActionObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectSteal", playScript.space, false);
                    }
                }
                else if (skillId == 10611) {
                    // 스킬ID 10611 레이다감시 - 패시브 스킬
                    if (owner_type == 1) {
                        skill_ability_ecm_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10611_up);
                    }
                    else {
                        skill_ability_ecm_power = skillInfo.skill_power;
                    }

                    SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
                    for (int k = 0, count_k = spriteUnits.Length; k < count_k; ++k) {
                        spriteUnits[k].EquipEcm();
                    }
                }
                else if (skillId == 10621) {
                    // 스킬ID 10621 방어력상승 - 패시브 스킬
                    if (owner_type == 1) {
                        unit_hp = unit_hp + skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10621_up);
                    }
                    else {
                        unit_hp = unit_hp + skillInfo.skill_power;
                    }
                    average_unit_hp = unit_hp;
                    average_unit_hp_next = unit_hp;
                    one_unit_hp = unit_hp;
                    one_unit_hp_next = unit_hp;
                }
                else if (skillId == 10631) {
                    // 스킬ID 10631 티타늄장갑장착 - 패시브 스킬
                    if (owner_type == 1) {
                        skill_ability_titanium_armour_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10631_up);
                    }
                    else {
                        skill_ability_titanium_armour_power = skillInfo.skill_power;
                    }
                }
                else if (skillId == 10632) {
                    // 스킬ID 10632 스텔스 - 일정시간 성능저하 / 일정주기 스킬 사용 
                    if (playScript.skillObjects.ContainsKey(((owner_type * 1000) + unitno) * 100 + j + 1) == false) {
                        tempActionObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectStealth", playScript.space, false);
                    }
                }
                else if (skillId == 10711) {
                    // 스킬ID 10711 쉴드주장착 - 패시브 스킬
                    if (owner_type == 1) {
                        skill_ability_shield_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10711_up);
                    }
                    else {
                        skill_ability_shield_power = skillInfo.skill_power;
                    }

                    SkillBuffShield skillBuffShield = GetComponentInChildren<SkillBuffShield>();
                    if (skillBuffShield == null) {
                        GameObject tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffShield", gameObject, false);
                        tempObject.GetComponent<SkillBuffShield>().Init(0.65f);
                    }
                    else {
                        skillBuffShield.Init(0.65f);
                    }
                }
                else if (skillId == 10721) {
                    // 스킬ID 10721 EMP주사용 - 일정시간 / 지형 일정범위 모든 적
                    if (playScript.skillObjects.ContainsKey(((owner_type * 1000) + unitno) * 100 + j + 1) == false) {
                        tempActionObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectEmpCruiser", playScript.space, false);
                    }
                }
                else if (skillId == 10731) {
                    // 스킬ID 10731 반물질장갑장착 - 패시브 스킬
                    if (owner_type == 1) {
                        skill_ability_antimatter_armour_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10731_up);
                    }
                    else {
                        skill_ability_antimatter_armour_power = skillInfo.skill_power;
                    }
                }
                else if (skillId == 10811) {
                    // 스킬ID 10811 ECM주사용 - 일정시간 / 일정범위 가장낮은 아군
                    SkillBuffECM skillBuffECM = GetComponentInChildren<SkillBuffECM>();
                    if (skillBuffECM == null) {
                        // Same reuse-or-create rule for the ECM field buff, which takes no
                        // argument.
                        GameObject tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffECMField", gameObject, false);
                        tempObject.GetComponent<SkillBuffECM>().Init();
                    }
                    else {
                        skillBuffECM.Init();
                    }
                }
                else if (skillId == 10821) {
                    // 스킬ID 10821 해킹 - 일정시간 / 지형 스캔불능 감춰진 적 / 일정범위 능력이 좋은 적 1대 / 이전 대상과 동일 불가
                    if (playScript.skillObjects.ContainsKey(((owner_type * 1000) + unitno) * 100 + j + 1) == false) {
                        tempActionObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectHacking", playScript.space, false);
                    }
                }
                else if (skillId == 10911) {
                    // 스킬ID 10911 보호막주장착 - 패시브 스킬
                    SkillBuffShield skillBuffShield = GetComponentInChildren<SkillBuffShield>();
                    if (skillBuffShield == null) {
                        GameObject tempObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffShield", gameObject, false);
                        tempObject.GetComponent<SkillBuffShield>().Init(3.3f);
                    }
                    else {
                        skillBuffShield.Init(3.3f);
                    }
                }
                else if (skillId == 10921) {
                    // 스킬ID 10921 나노장갑장착 - 패시브 스킬
                    if (owner_type == 1) {
                        unit_hp = unit_hp + skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10921_up);
                    }
                    else {
                        unit_hp = unit_hp + skillInfo.skill_power;
                    }
                    average_unit_hp = unit_hp;
                    average_unit_hp_next = unit_hp;
                    one_unit_hp = unit_hp;
                    one_unit_hp_next = unit_hp;
                }
                else if (skillId == 10931) {
                    // 스킬ID 10931 반물질레이저주사용 - 일정시간 / 일정범위 1대 선택
                    if (playScript.skillObjects.ContainsKey(((owner_type * 1000) + unitno) * 100 + j + 1) == false) {
                        tempActionObject = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillObjectAntimatterLaser", playScript.space, false);
                    }
                }
                else if (skillId == 10932) {
                    // 스킬ID 10932 반물질장갑장착 - 패시브 스킬
                    if (owner_type == 1) {
                        // Skills 10731, 10932 and 11021 all assign
                        // skill_ability_antimatter_armour_power, so the last one in the list wins.
                        skill_ability_antimatter_armour_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_10932_up);
                    }
                    else {
                        skill_ability_antimatter_armour_power = skillInfo.skill_power;
                    }
                }
                else if (skillId == 11011) {
                    // 스킬ID 11011 우라늄강화 - 패시브 스킬
                }
                else if (skillId == 11021) {
                    // 스킬ID 11021 반물질강화 - 패시브 스킬
                    if (owner_type == 1) {
                        skill_ability_antimatter_armour_power = skillInfo.skill_power + Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_skill_11021_up);
                    }
                    else {
                        skill_ability_antimatter_armour_power = skillInfo.skill_power;
                    }
                }

                // Registers the preloaded effect object under this skill's slot key. Passive
                // skills leave tempActionObject null and register nothing.
                if (tempActionObject != null) {
                    playScript.skillObjects.Add(((owner_type * 1000) + unitno) * 100 + j + 1, tempActionObject.GetComponent<SkillObject>());
                }
            }
        }

        // Local 포지션을 잡는다. (완성품 개발 시에 수정 필요할 수 있음. 회면 해상도 Default 불확실하므로 해상도에 대한 로직이 고려되어야 할 수 있음.)
        this.gameObject.transform.localPosition = new Vector3(_x, _y, 0f);

        // Links the drag component to the ScrollSpace found under the grandparent, so dragging a
        // unit scrolls the battle view.
        uiDragScrollView = GetComponent<UIDragScrollView>();
        if (uiDragScrollView != null) {
            uiDragScrollView.scrollView = transform.parent.parent.Find("ScrollSpace").GetComponent<UIScrollView>();
        }

        // The weapon controllers are initialised only after all stats and skill powers are set.
        WeaponController[] weaponControllers = GetComponentsInChildren<WeaponController>();
        for (int i = 0, count = weaponControllers.Length; i < count; ++i) {
            weaponControllers[i].Init();
        }
    }

    /// <summary>
    /// Guarded by weaponCached, so repeated calls cost nothing after the first.
    /// </summary>
    public void PrepareWeaponCache () {
        if (!weaponCached) {
            weaponCached = true;
            WeaponController[] weaponControllers = GetComponentsInChildren<WeaponController>();
            for (int i = 0, count = weaponControllers.Length; i < count; ++i) {
                weaponControllers[i].PrepareWeaponCache();
            }
        }
    }

    public int GetUnitNo() {
        return unitno;
    }

    // 프레임 마다 전환되는 상태를 Update에서 처리
    public void Update() {
        // Runs each frame in this order: the subclass hook, then depth from the current y, then
        // the stealth alpha update.
        UpdateCallback();
        UpdateDepth();

        UpdateStealthAlpha(false);
    }

    public void LateUpdate() {
        // LateUpdate runs after every Update of the frame, so the aim checks in LateUpdateCallback
        // see target points already updated in that frame.
        LateUpdateCallback();
    }

    public virtual void UpdateCallback() {
    }

    /// <summary>
    /// Works in two modes. With will_be_destroyed set it runs the deferred removal. Otherwise it
    /// lets the shown count and HP fall to the server's next values, but only when no TargetPoint
    /// is aimed at the unit.
    /// </summary>
    public virtual void LateUpdateCallback() {
        if (will_be_destroyed) {
            // Clears the subformation membership once, then redraws the selection view without it.
            if (attacker_sub_formation_id > 0 && attacker_sub_formation_slotid > 0) {
                attacker_sub_formation_id = 0;
                attacker_sub_formation_slotid = 0;
                ShowSelected(isSelected);
            }
            if (destroy_now == false) {
                if (wait_for_self_destroy == false) {
                    // A silent destroy skips the aim wait and removes the unit at once.
                    if (silent_destroy) {
                        destroy_now = true;
                        DoDestroy(true);
                    }
                    else {
                        // The unit is removed as soon as no target point reports an incoming aim.
                        if (targetPoints.Count > 0) {
                            bool isAnyoneAimedToMe = false;
                            for (int i = 0, count = targetPoints.Count; i < count; ++i) {
                                if (targetPoints[i].IsAimed()) {
                                    isAnyoneAimedToMe = true;
                                    break;
                                }
                            }
                            if (isAnyoneAimedToMe == false) {
                                destroy_now = true;
                                DoDestroy(false);
                            }
                        }
                        // Fallback so removal cannot wait forever. With the default 0.5 seconds at
                        // 60 frames per second, removal comes after about 30 frames.
                        if (destroy_now == false) {
                            if (forceDestroyTimer > 0f) {
                                forceDestroyTimer -= Time.deltaTime;
                            }
                            else {
                                destroy_now = true;
                                DoDestroy(false);
                            }
                        }
                    }
                }
            }
        }
        else {
            // current_unit_count 감소 / average_unit_hp, one_unit_hp 업데이트 시점
            //  1. 내가 다른 팔레트(서버 업데이트에 의한 움직임)로 이동할 때. 해당 노드업데이트 쪽에서 처리됨.
            //  2. 적의 무기 발사 이벤트를 실행할 때. 타겟 노드에 계산값을 보낸다.
            if (next_unit_count < current_unit_count
                || one_unit_hp_next < one_unit_hp
                || average_unit_hp_next < average_unit_hp) {
                // Reached only when a next value is lower than the shown one. Rises are not
                // applied here. If the count dropped, the count and both HP values are copied.
                // With equal counts only the HP values are copied. If the next count is higher,
                // nothing changes.
                if (targetPoints.Count > 0) {
                    bool isAnyoneAimedToMe = false;
                    for (int i = 0, count = targetPoints.Count; i < count; ++i) {
                        if (targetPoints[i].IsAimed()) {
                            isAnyoneAimedToMe = true;
                            break;
                        }
                    }
                    if (isAnyoneAimedToMe == false) {
                        if (next_unit_count < current_unit_count) {
                            current_unit_count = next_unit_count;
                            average_unit_hp = average_unit_hp_next;
                            one_unit_hp = one_unit_hp_next;
                        } else if (next_unit_count == current_unit_count) {
                            average_unit_hp = average_unit_hp_next;
                            one_unit_hp = one_unit_hp_next;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Depth is int(y * -0.1), truncated toward zero. Example: y = -235 gives 23 and y = 120 gives
    /// -12, so a lower y yields a larger depth.
    /// </summary>
    public void UpdateDepth() {
        int newDepth = (int)(transform.localPosition.y * -0.1f);
        if (depth != newDepth || depthDirty) {
            depth = newDepth;
            // The true argument includes inactive children, so hidden sprites also carry the new
            // depth when shown again.
            SpriteDepthMod[] spriteDepthMods = GetComponentsInChildren<SpriteDepthMod>(true);
            for (int i = 0, count = spriteDepthMods.Length; i < count; ++i) {
                spriteDepthMods[i].SetDepth(depth);
            }
            depthDirty = false;
        }
    }

    /// <summary>
    /// UpdatePlayUnitStatus calls this once, when alive changes from 1 to zero or below.
    /// </summary>
    public virtual void Unalive() {
    }

    /// <summary>
    /// Plays Die on each active child SpriteUnit and hides it. Then it removes the unit from the
    /// PlayScript dictionary chosen by owner_type (not possesion_type), keyed by unitno, and
    /// destroys the GameObject.
    /// </summary>
    public virtual void DoDestroy(bool _silent) {
        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            spriteUnits[i].Die(_silent);

            spriteUnits[i].gameObject.SetActive(false);     // 사라짐.
        }

        if (playScript != null) {
            if (owner_type == 1) {
                playScript.attackerPlaySpaceObjects.Remove(unitno);
            } else if (owner_type == 2) {
                playScript.defensePlaySpaceObjects.Remove(unitno);
            } else if (owner_type == 3) {
                playScript.neutralPlaySpaceObjects.Remove(unitno);
            }
        }

        GameObject.Destroy(gameObject);
    }

    // 서브 포메이션 아이디 설정은 드래깅 지점을 알릴 때만 일어나면 됨.
    public void SetSubFormationId(int _attacker_sub_formation_id) {
        // Only stores the id. Unlike UpdatePlayUnitStatus it does not redraw the selection.
        attacker_sub_formation_id = _attacker_sub_formation_id;
    }

    public int GetSubFormationId() {
        return attacker_sub_formation_id;
    }

    public void SetSubFormationSlotId(int _attacker_sub_formation_slotid) {
        attacker_sub_formation_slotid = _attacker_sub_formation_slotid;
    }

    public int GetSubFormationSlotId() {
        return attacker_sub_formation_slotid;
    }

    public void SetSubFormationController(PlaySpaceFormationController _playSpaceFormationController) {
        // The controller stored here handles clicks on units with possesion_type 1 in OnClick.
        playSpaceFormationController = _playSpaceFormationController;
    }

    ////////////////////////////////////////////////////////////
    // onclick event from PlaySpaceObject
    ////////////////////////////////////////////////////////////
    public void OnClick() {
        // Before the formation is set, a click only gives the world point for the subformation
        // start. The mouse position is converted through the UI camera with z 0.
        if (playScript != null && playScript.ready_complete == true && playScript.setformation_complete == false) {
            playScript.OnClickSubformationStartPos(UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f)));
        }
        else if (GenericSingleton<PlayInfo>.Instance.battle_started == true) {
            if (playScript != null && playScript.playUISkillPanel != null && playScript.playUISkillPanel.IsActiveSkillWaitTarget() == true) {
                // Friend targets need possesion_type 1 and enemy targets possesion_type 2. A
                // neutral unit (3) fails both checks and only shows the hint. Any other target
                // type string selects the unit.
                if (playScript.playUISkillPanel.GetActiveSkillWaitTargetType() == "friend" && possesion_type != 1) {
                    PlaySkillDescription uiobj = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                    uiobj.gameObject.SetActive(true);
                    uiobj.Init("아군 유닛을 선택해야 합니다.", 0);
                }
                else if (playScript.playUISkillPanel.GetActiveSkillWaitTargetType() == "enemy" && possesion_type != 2) {
                    PlaySkillDescription uiobj = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                    uiobj.gameObject.SetActive(true);
                    uiobj.Init("적 유닛을 선택해야 합니다.", 0);
                }
                else {
                    playScript.playUISkillPanel.SkillTargetSelect(owner_type, unitno, UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f)));
                }
            }
            else if (possesion_type == 1) {
                // The first click on an own unit focuses its formation controller. A click while
                // it is selected moves the formation to the clicked point.
                if (playSpaceFormationController != null) {
                    if (playSpaceFormationController.isSelected == false) {
                        playSpaceFormationController.SetFocus();
                    }
                    else {
                        playSpaceFormationController.SetTargetPos(UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f)));
                    }
                }
            }
            else {
                // For other units, each of the two formation controllers that is currently
                // selected gets this unit as its target, so both may target it.
                if (playScript.playSpaceFormationController1 != null && playScript.playSpaceFormationController1.isSelected == true) {
                    playScript.playSpaceFormationController1.SetTargetObject(this, false);
                }
                if (playScript.playSpaceFormationController2 != null && playScript.playSpaceFormationController2.isSelected == true) {
                    playScript.playSpaceFormationController2.SetTargetObject(this, false);
                }
            }
        }
    }


    /// <summary>
    /// The base class only stores the flag. RefreshCollider reads it to make selected friendly
    /// units unclickable.
    /// </summary>
    public virtual void ShowSelected(bool _isShowSelected) {
        // 상속 제너릭 레벨 관련
        isSelected = _isShowSelected;
    }

    /// <summary>
    /// 서버에서 받는 새로운 상태로 갱신, 10Hz 마다 호출됨.
    /// </summary>
    public virtual void UpdatePlayUnitStatus(
        int _possesion_type,
        int _role_type,               // 1:공격자, 2:방어자, 3:중립
        int _current_unit_count,                // (메세지) 현재 함대 칸수
        int _current_crystal,                 // (메세지) 약탈당해서 현재 크리스탈 잔고
        int _current_gas,                     // (메세지) 약탈당해서 현재 가스 잔고
        int _current_antimatter,              // (메세지) 약탈당해서 현재 반물질 잔고
        int _sub_formation_no, // 클라이언트가 자동으로 판별함
        int _sub_formation_slotno, // 클라이언트가 자동으로 판별함
        int _average_unit_hp,             // (메세지) 현재 전체 HP(Hit Point)
        int _one_unit_hp,                 // (계산) 현재 맨 앞 유닛의 HP(Hit Point)(전체 HP에 나눠서 계산)
        int _alive,                     // 0:파괴됨 -> 분리 예정
        int _posx,                         // 현재 X 좌표
        int _posy,                         // 현재 Y 좌표
        int _next_posx,                     // 이동 X 좌표
        int _next_posy,                     // 이동 Y 좌표
        int _fleet_speed,// (칸/10 초, 속도)
        bool _under_control, // 조종 불가시 false
        int _skill_temporal_operating,
        int _skill_temporal_stealth, // 스텔스 유리 상태
		int _skill_temporal_stealth_revealed, // 스텔스 불리 상태
        int _skill_temporal_aiming_help, // 보정치 메시지가 사라진 후 10Hz후에 false 가 됨
        int _skill_temporal_armour,
        int _skill_temporal_shield,
        int _skill_temporal_ecm,
        int _skill_temporal_forcefield
        ) {

        //
        // 이전 파괴 유닛 객체 지우는 부분. 최초 파괴전에 유닛이 대상이 됬을 경우는 어자피 공격 모션이후에 1초 이상 남아 있다가 지움
        //
        if (this.alive == 1 && _alive <= 0) {
            // 임계치 이므로 이 값의 유효성은 보장됨
            Unalive();
        }

        //
        // 서브포메이션 아이디가 변경될때
        //
        if (attacker_sub_formation_id != _sub_formation_no || attacker_sub_formation_slotid != _sub_formation_slotno) {
            // The server's subformation ids replace the local ones, and ShowSelected redraws with
            // the current selection flag.
            attacker_sub_formation_id = _sub_formation_no;
            attacker_sub_formation_slotid = _sub_formation_slotno;
            ShowSelected(isSelected);
        }

        // The stealth alpha changes only when the stealth or revealed flag differs from the
        // previous message, which is why those fields are stored only further down. Detect type 3
        // switches between Normal and Hidden. Other types use Revealed or Hidden while stealthed
        // and Normal otherwise. Friends never become Hidden.
        if (unit_detect_type > 0) {
            //
            // 스텔스 상태가 변경될 때 알파값을 변경하도록 한다.
            //
            if (skill_temporal_stealth != _skill_temporal_stealth || skill_temporal_stealth_revealed != _skill_temporal_stealth_revealed) {
                if (unit_detect_type == 3) {
                    if (_skill_temporal_stealth_revealed == 1 || this.isFriend == true) {
                        SetStealthAlphaState(StealthAlphaState.Normal, true, false);
                    }
                    else {
                        SetStealthAlphaState(StealthAlphaState.Hidden, true, false);
                    }
                }
                else {
                    if (_skill_temporal_stealth == 1) {
                        // 스텔스 상태인 유망한 상태.
                        if (_skill_temporal_stealth_revealed == 1 || this.isFriend == true) {
                            SetStealthAlphaState(StealthAlphaState.Revealed, false, true);
                        }
                        else {
                            SetStealthAlphaState(StealthAlphaState.Hidden, false, true);
                        }
                    }
                    else {
                        SetStealthAlphaState(StealthAlphaState.Normal, false, true);
                    }
                }
            }
        }

        // Example: detect type 1 with stealth 1 and revealed 0 gives 0, with revealed 1 gives 1,
        // and detect type 0 gives 0 whatever the flags.
        skill_temporal_visible = 0;
        if (unit_detect_type > 0) {
            if (_skill_temporal_stealth == 0 || _skill_temporal_stealth_revealed == 1) {
                skill_temporal_visible = 1;
            }
        }

        // 항상 Update할 필요는 없음 스텔스 상태가 변경될 때는 해줘야 함
        RefreshCollider();

        //
        // DB나 서버에서 받은 갱신값
        //
        possesion_type = _possesion_type;
        // Side, resources and position are taken over directly. Count and HP only fill the next
        // fields, so the shown values drop later in LateUpdateCallback or Damage.
        role_type = _role_type;
        current_crystal = _current_crystal;                 // 크리스탈 잔고
        current_gas = _current_gas;                     // 가스 잔고
        current_antimatter = _current_antimatter;              // 반물질 잔고
        next_unit_count = _current_unit_count;               // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
        alive = _alive;                     // 0:파괴됨
        average_unit_hp_next = _average_unit_hp;
        one_unit_hp_next = _one_unit_hp;
        posx = _posx;                         // 현재 X 좌표   (Ui 이동 값과 동기화 )
        posy = _posy;                         // 현재 Y 좌표   (Ui 이동 값과 동기화 )
        next_posx = _next_posx;                     // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
        next_posy = _next_posy;                     // 10Hz 로 동기화된되는 값   (Ui 이동 값과 동기화 )
        fleet_speed = _fleet_speed;   // (칸/10 초)  ( 속도 )
        // Skill Start

        if (under_control != _under_control || skill_temporal_operating != _skill_temporal_operating) {
            // Runs when the control or operating state differs from the stored one. under_control
            // becomes false only for units that need a satellite controller. The light shows while
            // the unit is controllable and operating is above 0.
            if (requireSatelliteController == true && _under_control == false) {
                under_control = false;
            }
            else {
                under_control = true;
            }
            
            SetLight(under_control == true && _skill_temporal_operating > 0);
        }
        
        // Aiming help is passed to the weapons as 20 when the server flag is 1 and as 0 otherwise,
        // only when the flag changes.
        if (skill_temporal_aiming_help != _skill_temporal_aiming_help) {
            if (_skill_temporal_aiming_help == 1) {
                SetAimingHelped(20);
            }
            else {
                SetAimingHelped(0);
            }
        }
        // These are stored after the comparisons above, which need the previous message's values.
        skill_temporal_operating = _skill_temporal_operating;
        skill_temporal_stealth = _skill_temporal_stealth;
        skill_temporal_stealth_revealed = _skill_temporal_stealth_revealed;
        skill_temporal_aiming_help = _skill_temporal_aiming_help;
        skill_temporal_armour = _skill_temporal_armour;
        skill_temporal_shield = _skill_temporal_shield;
        skill_temporal_ecm = _skill_temporal_ecm;
        skill_temporal_forcefield = _skill_temporal_forcefield;
        // Skill End
        if (skill_temporal_jammed_tick > 0 && skill_temporal_jammed_tick < GenericSingleton<PlayInfo>.Instance.server_timeid) {
            WeaponController[] weaponControllers = GetComponentsInChildren<WeaponController>();
            for (int i = 0, count = weaponControllers.Length; i < count; ++i) {
                weaponControllers[i].SetRadarJammed(0);
            }
            skill_temporal_jammed_tick = 0;
            attack_jammed = 0;
        }


        // 어드저턴트 시스템에 따른 회복 프로세싱
        if(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_repair > 0 && owner_type == 1 && alive > 0)
        {
            // Attacker units that are alive repair half the adjutant repair value, rounded, on
            // each status message. Example: a value of 10 repairs 5.
            Repair(Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_repair * 0.5f));
        }
    }

    /// <summary>
    /// Picks a random child sprite's target point so hits spread across slots. It returns null when
    /// there are no sprites.
    /// </summary>
    public virtual TargetPoint GetWeaponTargetPoint() {
        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        if (spriteUnits.Length > 0) {
            return spriteUnits[UnityEngine.Random.Range(0, spriteUnits.Length)].GetWeaponTargetPoint();
        }
        return null;
    }

    /// <summary>
    /// Counts child sprites that are not locked down. The EMP usability check needs this to be
    /// above 0.
    /// </summary>
    public int GetNotLockdownCount() {
        int notLockdownCount = 0;
        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            if (spriteUnits[i].GetLockdowned() == false) {
                notLockdownCount += 1;
            }
        }
        return notLockdownCount;
    }

    /// <summary>
    /// firing_count 0 means no limit. Example: 2 returns the first two unlocked sprites in
    /// hierarchy order.
    /// </summary>
    public List<SpriteUnit> GetFiringSpriteUnits(int firing_count = 0) {
        List<SpriteUnit> firingSpriteUnits = new List<SpriteUnit>();
        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            if (spriteUnits[i].GetLockdowned() == false) {
                firingSpriteUnits.Add(spriteUnits[i]);
                if (firing_count > 0 && firingSpriteUnits.Count >= firing_count) {
                    break;
                }
            }
        }
        return firingSpriteUnits;
    }

    /// <summary>
    /// Returns the first sprite that is neither locked down nor already about to be, so two
    /// lockdowns do not pick the same slot. It returns null when none is left.
    /// </summary>
    public SpriteUnit GetLockdownTargetSpriteUnit() {
        SpriteUnit[] spriteUnits = this.GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            if (spriteUnits[i].GetLockdowned() == false && spriteUnits[i].GetWillLockdowned() == false) {
                return spriteUnits[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Adds the repair to both shown HP values. If they differ from the server's next values, it
    /// blends 90 percent shown with 10 percent next, rounds, and caps at unit_hp. Example: average
    /// 500, repair 20, next 400 gives 520*0.9 + 400*0.1 = 508.
    /// </summary>
    public virtual void Repair(int _repair) {
        average_unit_hp = average_unit_hp + _repair;
        one_unit_hp = one_unit_hp + _repair;
        if (average_unit_hp != average_unit_hp_next) {
            average_unit_hp = Mathf.RoundToInt(average_unit_hp * 0.9f + average_unit_hp_next * 0.1f);
        }
        if (one_unit_hp != one_unit_hp_next) {
            one_unit_hp = Mathf.RoundToInt(one_unit_hp * 0.9f + one_unit_hp_next * 0.1f);
        }
        //
        if (average_unit_hp > unit_hp) {
            average_unit_hp = unit_hp;
        }
        if (one_unit_hp > unit_hp) {
            one_unit_hp = unit_hp;
        }
    }

    // 내구도 연결없이 HP에 직접 시뮬 반영
    public virtual void Damage(float _damage, float _uranium_cannon_damage, float _antimatter_cannon_damage, int _attack_type, Vector3 _hitWorldPos) {
        // Predicts a hit on the client. It works out the effective damage from attack type and
        // armour, takes off the emergency shield, lowers the shown HP and count (or the clones'),
        // applies the undead hold, and finally snaps to the server values when the prediction is
        // off by more than one slot.
        float damage = 0f;
        float armourAbility = 0f;

        // 어드저턴트 스킬 방어력 관련 조치
        int adjutant_attacker_absorb_cannon = 0;
        int adjutant_attacker_absorb_missile = 0;
        int adjutant_attacker_absorb_laser = 0;
        // Adjutant absorb values apply only to attacker units and are rounded to int before being
        // subtracted as percentages.
        if (owner_type == 1)
        {
            adjutant_attacker_absorb_cannon = Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_absorb_cannon);
            adjutant_attacker_absorb_missile = Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_absorb_missile);
            adjutant_attacker_absorb_laser = Mathf.RoundToInt(GenericSingleton<PlayInfo>.Instance.adjutant_skill_attacker_absorb_laser);
        }

        // Type 1 armour is 100 minus the reductions, floored at 10 percent. Titanium armour leaves
        // out the uranium extra and antimatter armour leaves out the antimatter extra, with
        // titanium checked first. Example: damage 100, antimatter extra 20, titanium 30, cannon
        // defence 10 gives armour 60 and damage 120*60/100 = 72.
        if (_attack_type == 1) {
            if (skill_ability_titanium_armour_power > 0) {
                armourAbility = 100 - skill_ability_titanium_armour_power - skill_temporal_cannon_defense_up - adjutant_attacker_absorb_cannon;
                if (armourAbility < 10f) {
                    armourAbility = 10f;
                }
                damage = (_damage + _antimatter_cannon_damage) * armourAbility / 100f;
            }
            else if (skill_ability_antimatter_armour_power > 0) {
                armourAbility = 100 - skill_ability_antimatter_armour_power - skill_temporal_cannon_defense_up - adjutant_attacker_absorb_cannon;
                if (armourAbility < 10f) {
                    armourAbility = 10f;
                }
                damage = (_damage + _uranium_cannon_damage) * armourAbility / 100f;
            }
            else {
                armourAbility = 100 - skill_temporal_cannon_defense_up - adjutant_attacker_absorb_cannon;
                if (armourAbility < 10f) {
                    armourAbility = 10f;
                }
                damage = (_damage + _uranium_cannon_damage + _antimatter_cannon_damage) * armourAbility / 100f;
            }
        }
        else if (_attack_type == 2) {
            // Type 2 subtracts ECM, antimatter armour and missile defence. Example: reductions
            // totalling 95 give 5, floored to 10, so damage 200 becomes 20.
            armourAbility = 100 - skill_ability_ecm_power - skill_temporal_ecm - skill_ability_antimatter_armour_power - skill_temporal_missile_defense_up - adjutant_attacker_absorb_missile;
            if (armourAbility < 10f) {
                armourAbility = 10f;
            }
            damage = _damage * armourAbility / 100f;
        }
        else if (_attack_type == 3) {
            // Type 3 subtracts the shield powers and laser defence, with the same 10 percent
            // floor.
            armourAbility = 100 - skill_ability_shield_power - skill_temporal_shield - skill_temporal_laser_defense_up - adjutant_attacker_absorb_laser;
            if (armourAbility < 10f) {
                armourAbility = 10f;
            }
            damage = _damage * armourAbility / 100f;
        }
        else if (_attack_type == 4) {
            // Types 4 and 5 ignore armour. Unit ids 1001 and 1005 to 1008 take half. For type 5
            // that halves the percentage used below.
            if (unitid == 1001 || unitid == 1005 || unitid == 1006 || unitid == 1007 || unitid == 1008) {
                damage = _damage / 2f;
            }
            else {
                damage = _damage;
            }
        }
        else if (_attack_type == 5) {
            if (unitid == 1001 || unitid == 1005 || unitid == 1006 || unitid == 1007 || unitid == 1008) {
                damage = _damage / 2f;
            }
            else {
                damage = _damage;
            }
        }
        else {
            // Any other attack type, including the 0 that NatsDamage passes, applies the raw
            // damage.
            damage = _damage;
        }

        // 비상 보호막
        if (skill_temporal_emergency_shield > 0 && _attack_type != 5) {
            if (skill_temporal_emergency_shield < damage) {
                damage -= skill_temporal_emergency_shield;
            }
            else {
                damage = 0;
            }
        }

        // pre_unit_count keeps the count before the stored undead loss is taken, so the hold below
        // can put it back. If the stored loss covers the whole count, the count becomes 0 and no
        // HP is changed.
        int pre_unit_count = current_unit_count;
        if (skill_temporal_undead_count < current_unit_count) {
            current_unit_count -= skill_temporal_undead_count;
        }
        else {
            current_unit_count = 0;
        }
        if (current_unit_count > 0) {
            // For flares, total HP loses a quarter of the damage. The front slot loses the full
            // damage, or only the quarter while clones exist. Example: damage 80, average 1000,
            // front 50, no clones gives average 980, and since 80 is at least 50 the count drops
            // by one and the front takes 980.
            if (_attack_type == 2) {                    // 플레어
                float percent30_damage = damage * 0.25f;
                if (percent30_damage < average_unit_hp) {
                    average_unit_hp -= percent30_damage;
                    if (skill_temporal_hallucination_count > 0) {
                        if (percent30_damage < one_unit_hp) {
                            one_unit_hp -= percent30_damage;
                        }
                        else {
                            current_unit_count--;
                            one_unit_hp = average_unit_hp;
                        }
                    }
                    else {
                        if (damage < one_unit_hp) {
                            one_unit_hp -= damage;
                        }
                        else {
                            current_unit_count--;
                            one_unit_hp = average_unit_hp;
                        }
                    }
                }
                else {
                    current_unit_count = 0;
                    average_unit_hp = 0;
                    one_unit_hp = 0;
                }
                // Clones take the same quarter from their total and the full damage from their
                // front slot, each time losing a clone when the front slot runs out.
                if (skill_temporal_hallucination_count > 0) {
                    if (percent30_damage < skill_temporal_hallucination_average_unit_hp) {
                        skill_temporal_hallucination_average_unit_hp -= percent30_damage;
                        if (damage < skill_temporal_hallucination_one_unit_hp) {
                            skill_temporal_hallucination_one_unit_hp -= damage;
                        }
                        else {
                            skill_temporal_hallucination_count--;
                            skill_temporal_hallucination_one_unit_hp = skill_temporal_hallucination_average_unit_hp;
                        }
                    }
                    else {
                        skill_temporal_hallucination_count = 0;
                        skill_temporal_hallucination_average_unit_hp = 0;
                        skill_temporal_hallucination_one_unit_hp = 0;
                    }
                }
            }
            else if (_attack_type == 4) {                 // 핵
                // A nuclear hit takes the full damage from the total and the front slot. Clones
                // are hit too, separately.
                if (damage < average_unit_hp) {
                    average_unit_hp -= damage;
                    if (damage < one_unit_hp) {
                        one_unit_hp -= damage;
                    }
                    else {
                        current_unit_count--;
                        one_unit_hp = average_unit_hp;
                    }
                }
                else {
                    current_unit_count = 0;
                    average_unit_hp = 0;
                    one_unit_hp = 0;
                }
                if (skill_temporal_hallucination_count > 0) {
                    if (damage < skill_temporal_hallucination_average_unit_hp) {
                        skill_temporal_hallucination_average_unit_hp -= damage;
                        if (damage < skill_temporal_hallucination_one_unit_hp) {
                            skill_temporal_hallucination_one_unit_hp -= damage;
                        }
                        else {
                            skill_temporal_hallucination_count--;
                            skill_temporal_hallucination_one_unit_hp = skill_temporal_hallucination_average_unit_hp;
                        }
                    }
                    else {
                        skill_temporal_hallucination_count = 0;
                        skill_temporal_hallucination_average_unit_hp = 0;
                        skill_temporal_hallucination_one_unit_hp = 0;
                    }
                }
            }
            else if (_attack_type == 5) {                 // 스킬수정5
				// Type 5 treats damage as a percentage of the current HP. Example: 1000 HP with
				// damage 25 becomes 750. Damage of 100 or more leaves zero or less and wipes the
				// count.
				average_unit_hp = average_unit_hp * (100-damage)/100;
                if (average_unit_hp > 0) {
                    one_unit_hp = one_unit_hp * (100 - damage) / 100;
                    if(one_unit_hp > 0) {

                    }
                    else {
                        current_unit_count--;
                        one_unit_hp = average_unit_hp;
                    }
                }
                else {
                    current_unit_count = 0;
                    average_unit_hp = 0;
                    one_unit_hp = 0;
                }
                if (skill_temporal_hallucination_count > 0) {
                    skill_temporal_hallucination_average_unit_hp = skill_temporal_hallucination_average_unit_hp * (100 - damage)/100;
                    if (skill_temporal_hallucination_average_unit_hp > 0) {
                        skill_temporal_hallucination_one_unit_hp = skill_temporal_hallucination_one_unit_hp * (100 - damage) / 100;
                        if(skill_temporal_hallucination_one_unit_hp > 0) {
                        }
                        else {
                            skill_temporal_hallucination_count--;
                            skill_temporal_hallucination_one_unit_hp = skill_temporal_hallucination_average_unit_hp;
                        }
                    }
                    else {
                        skill_temporal_hallucination_count = 0;
                        skill_temporal_hallucination_average_unit_hp = 0;
                        skill_temporal_hallucination_one_unit_hp = 0;
                    }
                }
            } 
            else {
                // For other types, while clones exist they take the whole hit and the real unit is
                // untouched. Example: clone front 40 hit for 50 loses one clone and resets to the
                // clone total.
                if (skill_temporal_hallucination_count > 0) {
                    if (damage < skill_temporal_hallucination_one_unit_hp) {
                        skill_temporal_hallucination_one_unit_hp -= damage;
                    }
                    else {
                        skill_temporal_hallucination_count--;
                        skill_temporal_hallucination_one_unit_hp = skill_temporal_hallucination_average_unit_hp;
                    }
                }
                else {
                    if (damage < one_unit_hp) {
                        one_unit_hp -= damage;
                    }
                    else {
                        current_unit_count--;
                        one_unit_hp = average_unit_hp;
                    }
                }
            }
        }
        // With the hold status 1 (set by StartFireOrder), the slots lost in this hit go into
        // undead_count and the count is restored. Status 0 or a nuclear hit clears the stored
        // loss. Example: count 5 falls to 4, the stored loss becomes 1, and the count returns to
        // 5.
        if (skill_temporal_undead_status == 0 || _attack_type == 4) {
            skill_temporal_undead_count = 0;
        }
        else if (skill_temporal_undead_status == 1) {
            skill_temporal_undead_count = pre_unit_count - current_unit_count;
            current_unit_count = pre_unit_count;
        }

        // Drift correction: a predicted count more than one slot away from the server's next count
        // jumps to it, along with the front HP. Example: next 3 and current 5 gives 3, while
        // current 4 is kept.
        if (next_unit_count < current_unit_count - 1) {
            current_unit_count = next_unit_count;
            one_unit_hp = one_unit_hp_next;
        }
        else if (next_unit_count > current_unit_count + 1) {
            current_unit_count = next_unit_count;
            one_unit_hp = one_unit_hp_next;
        }
        // 파괴된 경우는 alive_node=0 이벤트로 다룸.
        if (current_unit_count <= 0) {
            current_unit_count = 1;
            average_unit_hp = 0;
            one_unit_hp = 0;
        }
    }

    // 내구도 연결없이 HP에 직접 시뮬 반영
    public virtual void Steal(float _steal) {
    }
    /// <summary>
    /// A target number of 0, or a target not found in the matching dictionary, changes nothing.
    /// Each weapon gets the base attack, the uranium and antimatter extras as integer percentages
    /// of it, and steal. Example: attack 300 with uranium power 25 gives 75 extra.
    /// </summary>
    public void SetWeaponTarget(int _attack_status, int _target_owner_type, int _target_unitno, int _fire_start_tick, int _fire_end_tick) {
        WeaponController[] weaponControllers = this.GetComponentsInChildren<WeaponController>();
        if (_target_unitno > 0) {
            PlaySpaceObject targetObject = null;
            if (_target_owner_type == 1) {
                if (playScript.attackerPlaySpaceObjects.ContainsKey(_target_unitno)) {
                    targetObject = (playScript.attackerPlaySpaceObjects[_target_unitno]);
                }
            }
            else if (_target_owner_type == 2) {
                if (playScript.defensePlaySpaceObjects.ContainsKey(_target_unitno)) {
                    targetObject = (playScript.defensePlaySpaceObjects[_target_unitno]);
                }
            }
            else if (_target_owner_type == 3) {
                if (playScript.neutralPlaySpaceObjects.ContainsKey(_target_unitno)) {
                    targetObject = (playScript.neutralPlaySpaceObjects[_target_unitno]);
                }
            }
            if (targetObject != null) {
                // 개별 무기가 각자 타겟을 받는 시스템임. 
                // 유닛 공격 값 창조 (유닛 공격값 * 스킬 증가값)
                for (int i = 0, count = weaponControllers.Length; i < count; ++i) {
                    weaponControllers[i].SetAttack(targetObject, _attack_status, _target_owner_type, _target_unitno, _fire_start_tick, _fire_end_tick, unit_attack, (unit_attack * skill_ability_uranium_cannon_power / 100), (unit_attack * skill_ability_antimatter_cannon_power / 100), unit_steal);
                }
                // The aim lasts half the fire tick span added to Time.time. Example: start 100 and
                // end 110 add 5.
                SetAimTarget(targetObject, 1, (_fire_end_tick - _fire_start_tick) * 0.5f);
            }
        }
    }
    public void SetAimTarget(PlaySpaceObject _basicWeaponTarget, int _aim_mode, float _mode_time) {
        basicWeaponTarget = _basicWeaponTarget;
        aim_mode = _aim_mode;
        // Stores the moment at which the aim mode ends, not the length of time.
        aim_timer = Time.time + _mode_time;
    }

    /// <summary>
    /// With refresh it rereads the active skill object's prepare time id, or 0 if no object is
    /// registered under the key.
    /// </summary>
    public int GetActiveSkillPrepareTimeid(bool refresh) {
        if (refresh) {
            active_skill_prepare_timeid = 0;
            if (playScript.skillObjects.ContainsKey(action_id_for_active_skill)) {
                active_skill_prepare_timeid = playScript.skillObjects[action_id_for_active_skill].action_prepare_timeid;
            }
        }
        return active_skill_prepare_timeid;
    }

    /// <summary>
    /// With refresh false it returns the cached answer. With refresh it starts from false, takes
    /// the first target of the default-attack skill object by its owner type, and then applies the
    /// per-skill rule. Skill ids not listed stay unusable.
    /// </summary>
    public bool GetActiveSkillUsable(bool refresh) {
        if (refresh) {
            active_skill_usable = false;
            if (active_skill_id > 0) {
                PlaySpaceObject targetPlaySpaceObject = null;
                if (playScript.skillObjects.ContainsKey(action_id_for_default_attack)) {
                    SkillObject skillObject = playScript.skillObjects[action_id_for_default_attack];
                    if (skillObject != null) {
                        if (skillObject.action_target_owner_types.Count >= 1 && skillObject.action_target_unit_nos.Count >= 1) {
                            if (skillObject.action_target_owner_types[0] == 1) {
                                if (playScript.attackerPlaySpaceObjects.ContainsKey(skillObject.action_target_unit_nos[0])) {
                                    targetPlaySpaceObject = playScript.attackerPlaySpaceObjects[skillObject.action_target_unit_nos[0]];
                                }
                            }
                            else if (skillObject.action_target_owner_types[0] == 2) {
                                if (playScript.defensePlaySpaceObjects.ContainsKey(skillObject.action_target_unit_nos[0])) {
                                    targetPlaySpaceObject = playScript.defensePlaySpaceObjects[skillObject.action_target_unit_nos[0]];
                                }
                            }
                            else if (skillObject.action_target_owner_types[0] == 3) {
                                if (playScript.neutralPlaySpaceObjects.ContainsKey(skillObject.action_target_unit_nos[0])) {
                                    targetPlaySpaceObject = playScript.neutralPlaySpaceObjects[skillObject.action_target_unit_nos[0]];
                                }
                            }
                        }
                    }
                }

                // Skills 10211 and 10531 only need the operating state 1, and 10632 is usable
                // unconditionally.
                if (active_skill_id == 10211) {
                    // 스킬ID 10211 함포주사용 - 일정시간 / 상태시 자동 발동
                    if (skill_temporal_operating == 1) {
                        active_skill_usable = true;
                    }
                }
                else if (active_skill_id == 10311) {
                    // 스킬ID 10311 폭격기주사용 - 일정시간 / 일정범위 모든 적 선택
                    if (skill_temporal_operating == 1
                        && targetPlaySpaceObject != null
                        && targetPlaySpaceObject.alive > 0
                        && targetPlaySpaceObject.unit_detect_type == 2
                        && targetPlaySpaceObject.skill_temporal_visible == 1
                        && (((posx - targetPlaySpaceObject.posx) * (posx - targetPlaySpaceObject.posx)) + ((posy - targetPlaySpaceObject.posy) * (posy - targetPlaySpaceObject.posy) * 1.751313f * 1.751313f) < (unit_attack_range * unit_attack_range * 100))) {
                        // Range test: dx squared plus dy squared times 1.751313 squared must be
                        // below range squared times 100. Example: range 5 gives a limit of 2500,
                        // and dx 30, dy 10 gives 900 + about 306.7, so the skill is usable.
                        active_skill_usable = true;
                    }
                }
                else if (active_skill_id == 10421) {
                    // 스킬ID 10421 그라비톤긴급수리 - 일정시간 / 일정범위 HP비율 가장낮은 아군
                    if (skill_temporal_operating == 1) {
                        // Emergency repair is usable when this unit's front slot is damaged.
                        // Otherwise it needs any live, damaged unit with role 1 within the skill's
                        // own range (not the attack range) in either dictionary.
                        if (one_unit_hp < unit_hp) {
                            active_skill_usable = true;
                        }
                        else {
                            bool availableEmRepair = false;
                            PlaySpaceObject tempPlaySpaceObject = null;
                            SkillInfo skillInfo = GameManager.Instance.skillInfos[active_skill_id];
                            if (availableEmRepair == false) {
                                foreach (KeyValuePair<int, PlaySpaceObject> entry in playScript.attackerPlaySpaceObjects) {
                                    if (entry.Value.role_type == 1) {
                                        tempPlaySpaceObject = entry.Value;
                                        if (tempPlaySpaceObject.alive > 0
                                            && tempPlaySpaceObject.one_unit_hp < tempPlaySpaceObject.unit_hp
                                            && ((posx - tempPlaySpaceObject.posx) * (posx - tempPlaySpaceObject.posx)) + ((posy - tempPlaySpaceObject.posy) * (posy - tempPlaySpaceObject.posy) * 1.751313f * 1.751313f) < (skillInfo.skill_range * skillInfo.skill_range * 100)) {
                                            active_skill_usable = true;
                                            availableEmRepair = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (availableEmRepair == false) {
                                foreach (KeyValuePair<int, PlaySpaceObject> entry in playScript.defensePlaySpaceObjects) {
                                    if (entry.Value.role_type == 1) {
                                        tempPlaySpaceObject = entry.Value;
                                        if (tempPlaySpaceObject.alive > 0
                                            && tempPlaySpaceObject.one_unit_hp < tempPlaySpaceObject.unit_hp
                                            && ((posx - tempPlaySpaceObject.posx) * (posx - tempPlaySpaceObject.posx)) + ((posy - tempPlaySpaceObject.posy) * (posy - tempPlaySpaceObject.posy) * 1.751313f * 1.751313f) < (skillInfo.skill_range * skillInfo.skill_range * 100)) {
                                            active_skill_usable = true;
                                            availableEmRepair = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (active_skill_id == 10531) {
                    // 스킬ID 10531 자원장착 - 일정시간 / 약탈 포인트 
                    if (skill_temporal_operating == 1) {
                        active_skill_usable = true;
                    }
                }
                else if (active_skill_id == 10632) {
                    // 스킬ID 10632 스텔스 - 일정시간 성능저하 / 일정주기 스킬 사용 
                    active_skill_usable = true;
                }
                else if (active_skill_id == 10721) {
                    // 스킬ID 10721 EMP주사용 - 일정시간 / 지형 일정범위 모든 적
                    if (skill_temporal_operating == 1) {
                        // EMP needs a live unit with role 2 that has at least one slot not locked
                        // down and is visible within attack range. Both dictionaries are searched
                        // because role_type follows server updates and Hijack.
                        bool availableEmp = false;
                        PlaySpaceObject tempPlaySpaceObject = null;
                        if (availableEmp == false) {
                            foreach (KeyValuePair<int, PlaySpaceObject> entry in playScript.attackerPlaySpaceObjects) {
                                if (entry.Value.role_type == 2) {
                                    tempPlaySpaceObject = entry.Value;
                                    if (tempPlaySpaceObject.alive > 0
                                        && tempPlaySpaceObject.GetNotLockdownCount() > 0
                                        && tempPlaySpaceObject.skill_temporal_visible == 1
                                        && ((posx - tempPlaySpaceObject.posx) * (posx - tempPlaySpaceObject.posx)) + ((posy - tempPlaySpaceObject.posy) * (posy - tempPlaySpaceObject.posy) * 1.751313f * 1.751313f) < (unit_attack_range * unit_attack_range * 100)) {
                                        active_skill_usable = true;
                                        availableEmp = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (availableEmp == false) {
                            foreach (KeyValuePair<int, PlaySpaceObject> entry in playScript.defensePlaySpaceObjects) {
                                if (entry.Value.role_type == 2) {
                                    tempPlaySpaceObject = entry.Value;
                                    if (tempPlaySpaceObject.alive > 0
                                        && tempPlaySpaceObject.GetNotLockdownCount() > 0
                                        && tempPlaySpaceObject.skill_temporal_visible == 1
                                        && ((posx - tempPlaySpaceObject.posx) * (posx - tempPlaySpaceObject.posx)) + ((posy - tempPlaySpaceObject.posy) * (posy - tempPlaySpaceObject.posy) * 1.751313f * 1.751313f) < (unit_attack_range * unit_attack_range * 100)) {
                                        active_skill_usable = true;
                                        availableEmp = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (active_skill_id == 10821) {
                    // 스킬ID 10821 해킹 - 일정시간 / 지형 스캔불능 감춰진 적 / 일정범위 능력이 좋은 적 1대 / 이전 대상과 동일 불가
                    if (skill_temporal_operating == 1) {
                        // Hacking looks for a live, visible role 2 unit of detect type 2 within
                        // attack range, searching the attacker dictionary first.
                        bool availableHacking = false;
                        PlaySpaceObject tempPlaySpaceObject = null;
                        if (availableHacking == false) {
                            foreach (KeyValuePair<int, PlaySpaceObject> entry in playScript.attackerPlaySpaceObjects) {
                                if (entry.Value.role_type == 2) {
                                    tempPlaySpaceObject = entry.Value;
                                    if (tempPlaySpaceObject.alive > 0
                                        && tempPlaySpaceObject.unit_detect_type == 2
                                        && tempPlaySpaceObject.skill_temporal_visible == 1
                                        && ((posx - tempPlaySpaceObject.posx) * (posx - tempPlaySpaceObject.posx)) + ((posy - tempPlaySpaceObject.posy) * (posy - tempPlaySpaceObject.posy) * 1.751313f * 1.751313f) < (unit_attack_range * unit_attack_range * 100)) {
                                        active_skill_usable = true;
                                        availableHacking = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (availableHacking == false) {
                            foreach (KeyValuePair<int, PlaySpaceObject> entry in playScript.defensePlaySpaceObjects) {
                                if (entry.Value.role_type == 2) {
                                    tempPlaySpaceObject = entry.Value;
                                    if (tempPlaySpaceObject.alive > 0
                                        && tempPlaySpaceObject.unit_detect_type == 2
                                        && tempPlaySpaceObject.skill_temporal_visible == 1
                                        && ((posx - tempPlaySpaceObject.posx) * (posx - tempPlaySpaceObject.posx)) + ((posy - tempPlaySpaceObject.posy) * (posy - tempPlaySpaceObject.posy) * 1.751313f * 1.751313f) < (unit_attack_range * unit_attack_range * 100)) {
                                        active_skill_usable = true;
                                        availableHacking = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (active_skill_id == 10931) {
                    // 스킬ID 10931 반물질레이저주사용 - 일정시간 / 일정범위 1대 선택
                    if (skill_temporal_operating == 1
                        && targetPlaySpaceObject != null
                        && targetPlaySpaceObject.alive > 0
                        && targetPlaySpaceObject.skill_temporal_visible == 1
                        && (((posx - targetPlaySpaceObject.posx) * (posx - targetPlaySpaceObject.posx)) + ((posy - targetPlaySpaceObject.posy) * (posy - targetPlaySpaceObject.posy) * 1.751313f * 1.751313f) < (unit_attack_range * unit_attack_range * 100))) {
                        active_skill_usable = true;
                    }
                }
            }
        }
        return active_skill_usable;
    }

    /// <summary>
    /// All colliders are off without control or with force_no_click. For friends, while a skill
    /// waits for a target, only units whose possesion_type matches (friend 1, enemy 2) stay
    /// clickable; otherwise selected friends are off and the rest are on. Enemies are clickable
    /// only while visible.
    /// </summary>
    public void RefreshCollider() {
        bool colliderEnable = true;
        if (GenericSingleton<PlayInfo>.Instance.i_have_control == true && this.force_no_click == false) {
            if (isFriend == true) {
                if (playScript != null && playScript.skill_wait_target_type != string.Empty) {
                    if (playScript.skill_wait_target_type == "friend" && possesion_type == 1) {
                        colliderEnable = true;
                    }
                    else if (playScript.skill_wait_target_type == "enemy" && possesion_type == 2) {
                        colliderEnable = true;
                    }
                    else {
                        colliderEnable = false;
                    }
                }
                else if (isSelected == true) {
                    colliderEnable = false;
                }
                else {
                    colliderEnable = true;
                }
            }
            else {
                if (this.skill_temporal_visible == 1) {
                    colliderEnable = true;
                }
                else {
                    colliderEnable = false;
                }
            }
        }
        else {
            colliderEnable = false;
        }

        // The result is applied to every collider on active children, so one flag covers all
        // slots.
        Collider[] colliders = GetComponentsInChildren<Collider>();
        for (int i = 0, count = colliders.Length; i < count; ++i) {
            colliders[i].enabled = colliderEnable;
        }
    }

    public virtual Vector3 GetcurrentVelocity() {
        // The base class reports no movement, and derived classes may return a real velocity.
        return Vector3.zero;
    }

    public virtual void HallucinationStart() {
    }

    public virtual void HallucinationStop() {
    }

    ////////////////////////////////////////////////////////////
    // (스킬) RadarJammed by EMP
    ////////////////////////////////////////////////////////////
    public void SetRadarJammed(int _attack_jammed) {
        // Stores the jam value and sets the expiry to the next server tick. Example: server time
        // 400 stores 401, and UpdatePlayUnitStatus clears the jam once the time reaches 402.
        attack_jammed = _attack_jammed;
        skill_temporal_jammed_tick = GenericSingleton<PlayInfo>.Instance.server_timeid + 1;

        WeaponController[] weaponControllers = GetComponentsInChildren<WeaponController>();
        for (int i = 0, count = weaponControllers.Length; i < count; ++i) {
            weaponControllers[i].SetRadarJammed(attack_jammed);
        }
    }
    public int GetRadarJammed() {
        return attack_jammed;
    }

    ////////////////////////////////////////////////////////////
    // (스킬) AimingHelped by 해킹
    ////////////////////////////////////////////////////////////
    public void SetAimingHelped(int _attack_aiming_helped) {
        // Stores the bonus and passes the same value to every weapon controller.
        attack_aiming_helped = _attack_aiming_helped;
        WeaponController[] weaponControllers = GetComponentsInChildren<WeaponController>();
        for (int i = 0, count = weaponControllers.Length; i < count; ++i) {
            weaponControllers[i].SetAimingHelped(attack_aiming_helped);
        }
    }
    public int GetAimingHelped() {
        return attack_aiming_helped;
    }

    // 비상 보호막
    public virtual void SetEmergencyShield(int _skill_temporal_emergency_shield) {
        // Damage reads this value as a flat reduction per hit.
        skill_temporal_emergency_shield = _skill_temporal_emergency_shield;
    }

    public virtual void Aggravation(bool enable) {
    }

    public virtual void PrepareWarp(Vector3 _spaceLocalWarpPos, bool _isWarpOut) {
    }
    public virtual void WarpIn() {
    }
    public virtual void WarpOut() {
    }
    public virtual void WarpInAndOut() {
    }

    public virtual void Hijack(int _possesion_type, int _hp_remain_rate) {     // 약탈
        // Switches possession and role, then scales the shown HP by the remaining percentage.
        // Example: 80 turns 1000 into 800. owner_type, the next values and dictionary membership
        // are not changed here.
        possesion_type = _possesion_type;
        role_type = _possesion_type;
        average_unit_hp = average_unit_hp * _hp_remain_rate / 100;
        one_unit_hp = one_unit_hp * _hp_remain_rate / 100;
        // isFriend is recomputed from the new possession with the same defender flip that Init
        // uses.
        if (possesion_type == 1) {
            isFriend = true;
        }
        else {
            isFriend = false;
        }

        if (GenericSingleton<PlayInfo>.Instance.i_am_defender == true) {                // 방어자 입장
            // 양쪽의 isFriend Flag가 반대가 된다.
            isFriend = !isFriend;
        }

        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            spriteUnits[i].ShowHpBarMoment();
        }
    }

    public virtual void StartFireOrder() {
        // Turns on the hold that Damage reads, so slots lost while the order lasts are restored
        // and recorded.
        skill_temporal_undead_status = 1;
        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            spriteUnits[i].ShowHpBarAnimation(1);
        }
    }

    public virtual void EndFireOrder() {
        // Ends the hold. The next non-nuclear Damage call still subtracts any stored loss before
        // clearing it.
        skill_temporal_undead_status = 0;
        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            spriteUnits[i].ShowHpBarAnimation(0);
        }
    }

    public virtual void StartEnhance(int _temp_attack_up2) {
        // Passes the temporary attack bonus to every weapon and shows the power-up on every slot.
        // EndEnhance reverses both with 0 and false.
        WeaponController[] weaponControllers = GetComponentsInChildren<WeaponController>();
        for (int i = 0, count = weaponControllers.Length; i < count; ++i) {
            weaponControllers[i].SetTempAttackUp2(_temp_attack_up2);
        }
        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            spriteUnits[i].ShowPowerUp(true);
        }
    }
    public virtual void EndEnhance() {
        WeaponController[] weaponControllers = GetComponentsInChildren<WeaponController>();
        for (int i = 0, count = weaponControllers.Length; i < count; ++i) {
            weaponControllers[i].SetTempAttackUp2(0);
        }
        SpriteUnit[] spriteUnits = GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            spriteUnits[i].ShowPowerUp(false);
        }
    }

    public virtual void SetNatsBuff(bool equip) {
    }

    public virtual void NatsDamage(float _damage) {
        // Does nothing when the unit has no sprites. Otherwise it spawns an explosion in the
        // parent's TrailPanel at a random target point and applies damage of type 0, which skips
        // armour.
        TargetPoint targetPoint = GetWeaponTargetPoint();
        if (targetPoint != null) {
            GameObject boomObject = ResourceManager.Instance.CreateObject("UnitsEffects", "BoomNats", transform.parent.Find("TrailPanel").gameObject, true);
            boomObject.GetComponent<ExplosionBoom>().Init(targetPoint.transform.position, 1);
            Damage(_damage, 0, 0, 0, targetPoint.transform.position);
        }
    }

    public void SetLight(bool _show_light) {
        // Passes the light state to every child sprite. UpdatePlayUnitStatus calls it when the
        // control or operating state changes.
        SpriteUnit[] spriteUnits = this.GetComponentsInChildren<SpriteUnit>();
        for (int i = 0, count = spriteUnits.Length; i < count; ++i) {
            spriteUnits[i].SetLight(_show_light);
        }
    }

	public virtual void StartCannonDefenseUp(int _up) {
        // Sets the cannon reduction used by type 1 in Damage. The shield visual is created once
        // and reactivated on later calls.
        skill_temporal_cannon_defense_up = _up;
        if (skillBuffShieldCannon == null) {
            GameObject objSkillBuffShieldCannon = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffShieldCannon", gameObject, false);
            skillBuffShieldCannon = objSkillBuffShieldCannon.GetComponent<SkillBuffShield>();
            skillBuffShieldCannon.Init(1f);
        }
        else {
            skillBuffShieldCannon.gameObject.SetActive(true);
            skillBuffShieldCannon.Init(1f);
        }
    }

    public virtual void EndCannonDefenseUp() {
        // Resets the reduction to 0 and only hides the visual, so the next Start call reuses it.
        skill_temporal_cannon_defense_up = 0;
        if (skillBuffShieldCannon != null) {
            skillBuffShieldCannon.gameObject.SetActive(false);
        }
    }

	public virtual void StartMissileDefenseUp(int _up) {
        // Sets the missile reduction used by type 2 in Damage. The flare visual gets this unit in
        // its Init.
        skill_temporal_missile_defense_up = _up;
        if (skillBuffFlare == null) {
            GameObject objSkillBuffFlare = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffFlare", gameObject, false);
            skillBuffFlare = objSkillBuffFlare.GetComponent<SkillBuffFlare>();
            skillBuffFlare.Init(this);
        }
        else {
            skillBuffFlare.gameObject.SetActive(true);
            skillBuffFlare.Init(this);
        }
    }

    public virtual void EndMissileDefenseUp() {
        skill_temporal_missile_defense_up = 0;
        if (skillBuffFlare != null) {
            skillBuffFlare.gameObject.SetActive(false);
        }
    }

	public virtual void StartLaserDefenseUp(int _up) {
        // Sets the laser reduction used by type 3 in Damage, with the same create-once,
        // reactivate-later rule.
        skill_temporal_laser_defense_up = _up;
        if (skillBuffShieldLaser == null) {		
            GameObject objSkillBuffShieldLaser = ResourceManager.Instance.CreateObject("UnitsEffects", "SkillBuffShieldLaser", gameObject, false);
            skillBuffShieldLaser = objSkillBuffShieldLaser.GetComponent<SkillBuffShield>();
            skillBuffShieldLaser.Init(1f);
        }
        else {
            skillBuffShieldLaser.gameObject.SetActive(true);
            skillBuffShieldLaser.Init(1f);
        }
    }

    public virtual void EndLaserDefenseUp() {
        skill_temporal_laser_defense_up = 0;
        if (skillBuffShieldLaser != null) {
            skillBuffShieldLaser.gameObject.SetActive(false);
        }
    }



}
