/*
 * Builds and drives the battle's row of skill buttons. Init lays out the formation's own skills,
 * up to two adjutant skills and one consumable tactical skill as PlayUISkill children of
 * SkillContainer, centred in a single row. A pressed skill then either fires at once through
 * UseSkillImmediately or waits for a target through SkillWaitTarget, which switches PlayScript's
 * colliders. SkillTargetSelect then hands the touched unit or ground point to that skill's button.
 * Tactical and adjutant results go into the use and target fields, are read through the getters
 * and are cleared by FlushSkillUseData; the methods here leave at most one slot waiting for a
 * target at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayUISkillPanel : MonoBehaviour
{
    /// <summary>
    /// Supplies the formation skills laid out in Init and receives any immediately used skill that
    /// is neither tactical nor adjutant. Init does nothing when it is null.
    /// </summary>
    private PlaySpaceFormationController playSpaceFormationController;
    /// <summary>
    /// Found two levels up the hierarchy on the first Init. It supplies the skillObjects counts and
    /// timers, the collider mode for targeting and the space transform for ground points.
    /// </summary>
    private PlayScript playScript;
    /// <summary>
    /// Child named SkillContainer that holds the pooled PlayUISkill buttons. Every method that
    /// touches buttons skips them while this is null.
    /// </summary>
    private GameObject objSkillContainer;

    // 일반지휘스킬 관련 변수
    private int tactical_active_skill_id;
    /// <summary>
    /// Uses left on the tactical skill, copied from skillObjects key 101 in Init. It keeps its last
    /// value, 0 at first, when that key is absent.
    /// </summary>
    private int tactical_active_skill_count;
    /// <summary>
    /// Starts true and turns false in Init only when skillObjects key 101 exists with no uses left.
    /// </summary>
    private bool tactical_active_skill_usable = true;
    /// <summary>
    /// Set by SkillWaitTarget for the tactical button. It is cleared when a target is picked or
    /// rejected, when another skill is pressed and on cancel.
    /// </summary>
    private bool tactical_active_skill_wait_target;
    /// <summary>
    /// Ground, friend or enemy decides how SkillTargetSelect fills the target fields. The value is
    /// kept after the wait ends.
    /// </summary>
    private string tactical_active_skill_wait_target_type = "no";
    /// <summary>
    /// Raised once the tactical skill has been used, with its target in the fields below, and stays
    /// raised until FlushSkillUseData.
    /// </summary>
    private bool tactical_active_skill_use;
    private int tactical_active_skill_target_owner_type;
    private int tactical_active_skill_target_unitno;
    /// <summary>
    /// Ground targets store the touch point rounded to whole units in PlayScript.space's local
    /// frame. Unit targets and immediate use leave both coordinates at 0.
    /// </summary>
    private int tactical_active_skill_target_posx;
    private int tactical_active_skill_target_posy;

    // 부관스킬 관련 변수
    private int[] adjutant_active_skill_ids = new int[2];
    /// <summary>
    /// Every adjutant array holds two slots, indexed like attacker_adjutant_active_skillcard_ids,
    /// and plays the same per-slot role as the matching tactical field above.
    /// </summary>
    private int[] adjutant_active_skill_prepare_timeids = new int[2];
    /// <summary>
    /// Start true; Init only ever sets them to true again, so nothing here makes them false.
    /// </summary>
    private bool[] adjutant_active_skill_usables = new bool[2] { true, true };
    private bool[] adjutant_active_skill_wait_targets = new bool[2];
    private string[] adjutant_active_skill_wait_target_types = new string[2]{ "no", "no" };
    private bool[] adjutant_active_skill_uses = new bool[2];
    private int[] adjutant_active_skill_target_owner_types = new int[2];
    private int[] adjutant_active_skill_target_unitnos = new int[2];
    private int[] adjutant_active_skill_target_posxs = new int[2];
    private int[] adjutant_active_skill_target_posys = new int[2];

    /// <summary>
    /// Must run before the other methods, since objSkillContainer and playScript are set only here.
    /// skill_cnt counts the buttons to show: each formation skill, each adjutant id above 0, and
    /// the tactical skill when PlayInfo holds a consumable skill with id, level and count all above
    /// 0. Buttons are filled in that order, reusing PlayUISkill children first and creating
    /// PlaySkill prefabs when they run out.
    /// </summary>
    public void Init(PlaySpaceFormationController _playSpaceFormationController)
    {
        playSpaceFormationController = _playSpaceFormationController;
        if (playSpaceFormationController != null)
        {
            if (playScript == null) playScript = transform.parent.parent.GetComponent<PlayScript>();
            if (objSkillContainer == null) objSkillContainer = transform.Find("SkillContainer").gameObject;
            if (objSkillContainer != null)
            {
                // The true argument includes inactive children, so buttons hidden by an earlier
                // Init can be reused.
                PlayUISkill[] playUISkills = objSkillContainer.GetComponentsInChildren<PlayUISkill>(true);
                int skill_cnt = playSpaceFormationController.playSkillInfos.Count;
                if (GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_id > 0 
                    && GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_level > 0 
                    && GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_count > 0)
                {
                    tactical_active_skill_id = GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_id;
                    skill_cnt += 1;

                    // 해당 버튼의 개수를 체크함
                    int skillobject_key = 101;
                    SkillObject skillObject = null;
                    // Key 101 is the tactical skill's entry. Without it the count keeps its last
                    // value and the button stays usable.
                    if (playScript.skillObjects.ContainsKey(skillobject_key))
                    {
                        skillObject = playScript.skillObjects[skillobject_key];
                        tactical_active_skill_count = skillObject.action_remain_count;
                        // 시간 텀이 없음, 횟수 제한만 남음
                        if (tactical_active_skill_count > 0)
                        {
                            tactical_active_skill_usable = true;
                        }
                        else
                        {
                            // 시간 텀이 없음, 횟수가 모두 소진
                            tactical_active_skill_usable = false;
                        }
                    }
                }
                else
                {
                    // A zero id keeps the tactical button out of the layout, which checks for an
                    // id above 0.
                    tactical_active_skill_id = 0;
                }

                // 부관스킬이 있으면 화면에 표시해줌
                for (int i = 0, max = GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_ids.Count; i < max; i++)
                {
                    if (GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_ids[i] > 0)
                    {
                        adjutant_active_skill_ids[i] = GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_ids[i];
                        skill_cnt += 1;

                        // Adjutant slot i maps to skillObjects key i + 1, so slot 0 reads key 1
                        // and slot 1 reads key 2.
                        int skillobject_key = i + 1;
                        SkillObject skillObject = null;
                        if (playScript.skillObjects.ContainsKey(skillobject_key))
                        {
                            skillObject = playScript.skillObjects[skillobject_key];
                            adjutant_active_skill_prepare_timeids[i] = skillObject.action_prepare_timeid;
                            adjutant_active_skill_usables[i] = true;
                        }
                    }
                    else
                    {
                        // Zero marks an empty slot that the placement loop below skips.
                        adjutant_active_skill_ids[i] = 0;
                    }
                }
                
                // The next free position in the row. It is shared by the three placement loops and
                // also indexes the pooled buttons.
                int display_idx = 0;
                foreach (KeyValuePair<int, PlaySpaceFormationController.PlaySkillInfo> pair_playSkillInfo in playSpaceFormationController.playSkillInfos)
                {
                    PlaySpaceFormationController.PlaySkillInfo playSkillInfo = pair_playSkillInfo.Value;
                    if (display_idx < playUISkills.Length)
                    {
                        playUISkills[display_idx].gameObject.SetActive(true);
                        playUISkills[display_idx].Init(playSkillInfo.play_skill_id, 
                            playSkillInfo.play_skill_usable, 
                            playSkillInfo.play_skill_prepare_timeid, 
                            0, 
                            false);
                        // Centres the row with 100 units between buttons. For skill_cnt 3 the
                        // offset is (3 - 1) * 100 / 2 = 100, so the buttons sit at -100, 0 and
                        // 100. For 4 they sit at -150, -50, 50 and 150.
                        playUISkills[display_idx].transform.localPosition = new Vector3(100 * display_idx - (skill_cnt - 1) * 100 / 2, 0, 0);
                    }
                    else
                    {
                        // Once the pool is used up, a new PlaySkill button is created under the
                        // container. It is not added to playUISkills, so the hiding loop below
                        // does not touch it.
                        GameObject newSkillInfo = ResourceManager.Instance.CreateObject("UI", "PlaySkill", objSkillContainer, false);
                        newSkillInfo.GetComponent<PlayUISkill>().Init(playSkillInfo.play_skill_id,
                            playSkillInfo.play_skill_usable, 
                            playSkillInfo.play_skill_prepare_timeid, 
                            0,
                            false);
                        newSkillInfo.transform.localPosition = new Vector3(100 * display_idx - (skill_cnt - 1) * 100 / 2, 0, 0);
                    }
                    ++display_idx;
                }
                
                // 부관스킬 갯수 추가해서 자리 배치
                for (int i = 0, max = adjutant_active_skill_ids.Length; i < max; i++)
                {
                    if (adjutant_active_skill_ids[i] > 0)
                    {
                        if (display_idx < playUISkills.Length)
                        {
                            playUISkills[display_idx].gameObject.SetActive(true);
                            playUISkills[display_idx].Init(adjutant_active_skill_ids[i], 
                                adjutant_active_skill_usables[i], 
                                adjutant_active_skill_prepare_timeids[i], 
                                0, false);
                            playUISkills[display_idx].transform.localPosition = new Vector3(100 * display_idx - (skill_cnt - 1) * 100 / 2, 0, 0);
                        }
                        else
                        {
                            GameObject newSkillInfo = ResourceManager.Instance.CreateObject("UI", "PlaySkill", objSkillContainer, false);
                            newSkillInfo.GetComponent<PlayUISkill>().Init(adjutant_active_skill_ids[i], 
                                adjutant_active_skill_usables[i], 
                                adjutant_active_skill_prepare_timeids[i],
                                0, false);
                            newSkillInfo.transform.localPosition = new Vector3(100 * display_idx - (skill_cnt - 1) * 100 / 2, 0, 0);
                        }
                        ++display_idx;
                    }
                }

                // 지휘스킬 추가
                if (tactical_active_skill_id > 0)
                {
                    if (display_idx < playUISkills.Length)
                    {
                        playUISkills[display_idx].gameObject.SetActive(true);
                        playUISkills[display_idx].Init(GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_id, tactical_active_skill_usable, 0, tactical_active_skill_count, true);
                        playUISkills[display_idx].transform.localPosition = new Vector3(100 * display_idx - (skill_cnt - 1) * 100 / 2, 0, 0);
                    }
                    else
                    {
                        GameObject newSkillInfo = ResourceManager.Instance.CreateObject("UI", "PlaySkill", objSkillContainer, false);
                        newSkillInfo.GetComponent<PlayUISkill>().Init(GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_id, tactical_active_skill_usable, 0, tactical_active_skill_count, true);
                        newSkillInfo.transform.localPosition = new Vector3(100 * display_idx - (skill_cnt - 1) * 100 / 2, 0, 0);
                    }
                    ++display_idx;
                }

                // 사용하지 않는 나머지 스킬은 꺼줌
                for (int i = skill_cnt, max = playUISkills.Length; i < max; ++i)
                {
                    playUISkills[i].gameObject.SetActive(false);
                }
            }
        }
    }
    
    /// <summary>
    /// True while any of the three slots awaits a target.
    /// </summary>
    public bool IsActiveSkillWaitTarget()
    {
        if (tactical_active_skill_wait_target) return true;
        if (adjutant_active_skill_wait_targets[0] || adjutant_active_skill_wait_targets[1]) return true;
        return false;
    }

    /// <summary>
    /// Returns the awaited target kind, or an empty string when nothing waits. The tactical slot is
    /// checked first; the adjutant slots are then checked by kind in the order ground, friend,
    /// enemy.
    /// </summary>
    public string GetActiveSkillWaitTargetType()
    {
        if(tactical_active_skill_wait_target && (tactical_active_skill_wait_target_type == "ground"
            || tactical_active_skill_wait_target_type == "friend"
            || tactical_active_skill_wait_target_type == "enemy"))
        {
            return tactical_active_skill_wait_target_type;
        }else if((adjutant_active_skill_wait_targets[0] && adjutant_active_skill_wait_target_types[0] == "ground") || (adjutant_active_skill_wait_targets[1] && adjutant_active_skill_wait_target_types[1] == "ground"))
        {
            return "ground";
        }else if ((adjutant_active_skill_wait_targets[0] && adjutant_active_skill_wait_target_types[0] == "friend") || (adjutant_active_skill_wait_targets[1] && adjutant_active_skill_wait_target_types[1] == "friend"))
        {
            return "friend";
        }
        else if ((adjutant_active_skill_wait_targets[0] && adjutant_active_skill_wait_target_types[0] == "enemy") || (adjutant_active_skill_wait_targets[1] && adjutant_active_skill_wait_target_types[1] == "enemy"))
        {
            return "enemy";
        }
        return string.Empty;
    }

    // 일반지휘스킬 사용여부
    public bool IsTacticalActiveSkillUse()
    {
        return tactical_active_skill_use;
    }

    // 일반 지휘스킬 타겟 소유자 타입(npc:1, 함대:2, 기체:3)
    public int GetTacticalActiveSkillTargetOwnerType()
    {
        return tactical_active_skill_target_owner_type;
    }

    // 일반지휘스킬 유닛번호
    public int GetTacticalActiveSkillTargetUnitNo()
    {
        return tactical_active_skill_target_unitno;
    }

    // 일반지휘스킬 지점 x좌표
    public int GetTacticalActiveSkillTargetPosX()
    {
        return tactical_active_skill_target_posx;
    }

    // 일반지휘스킬 지점 y좌표
    public int GetTacticalActiveSkillTargetPosY()
    {
        return tactical_active_skill_target_posy;
    }

    // 부관스킬 사용여부
    public bool IsAdjutantActiveSkillUse(int idx)
    {
        // idx is the adjutant slot, 0 or 1, matching the two-entry arrays.
        return adjutant_active_skill_uses[idx];
    }

    // 부관스킬 타겟 소유자 타입
    public int GetAdjutantActiveSkillTargetOwnerType(int idx)
    {
        return adjutant_active_skill_target_owner_types[idx];
    }

    // 부관스킬 유닛번호
    public int GetAdjutantActiveSkillTargetUnitNo(int idx)
    {
        return adjutant_active_skill_target_unitnos[idx];
    }

    // 부관스킬 지점 x좌표
    public int GetAdjutantActiveSkillTargetPosX(int idx)
    {
        return adjutant_active_skill_target_posxs[idx];
    }

    // 부관스킬 지점 y좌표
    public int GetAdjutantActiveSkillTargetPosY(int idx)
    {
        return adjutant_active_skill_target_posys[idx];
    }

    /// <summary>
    /// Clears every recorded use and target. Wait flags and wait types are left untouched, so a
    /// pending target selection survives.
    /// </summary>
    public void FlushSkillUseData()
    {
        tactical_active_skill_use = false;
        tactical_active_skill_target_owner_type = 0;
        tactical_active_skill_target_unitno = 0;
        tactical_active_skill_target_posx = 0;
        tactical_active_skill_target_posy = 0;
        adjutant_active_skill_uses[0] = false;
        adjutant_active_skill_uses[1] = false;
        adjutant_active_skill_target_owner_types[0] = 0;
        adjutant_active_skill_target_owner_types[1] = 0;
        adjutant_active_skill_target_unitnos[0] = 0;
        adjutant_active_skill_target_unitnos[1] = 0;
        adjutant_active_skill_target_posxs[0] = 0;
        adjutant_active_skill_target_posxs[1] = 0;
        adjutant_active_skill_target_posys[0] = 0;
        adjutant_active_skill_target_posys[1] = 0;        
    }

    /// <summary>
    /// Fires a skill that needs no target. Pending waits are dropped first, and active buttons with
    /// other ids cancel their targeting. For the button with this id, a tactical or adjutant slot
    /// records a use with every target field at 0; any other id goes to the formation controller.
    /// Only active buttons are scanned, so an id with no active button causes only the cancels.
    /// </summary>
    public void UseSkillImmediately(int _active_skill_id)
    {
        tactical_active_skill_wait_target = false;
        
        adjutant_active_skill_wait_targets[0] = false;
        adjutant_active_skill_wait_targets[1] = false;
        if (objSkillContainer != null)
        {
            PlayUISkill[] playSkillPanels = objSkillContainer.GetComponentsInChildren<PlayUISkill>();
            for (int i = 0, max = playSkillPanels.Length; i < max; i++)
            {
                if (playSkillPanels[i].active_skill_id == _active_skill_id)
                {
                    // Tactical is checked before adjutant 0 and adjutant 0 before 1, so an id held
                    // by two slots counts for the first.
                    if(tactical_active_skill_id == _active_skill_id)
                    {
                        tactical_active_skill_use = true;
                        tactical_active_skill_target_owner_type = 0;
                        tactical_active_skill_target_unitno = 0;
                        tactical_active_skill_target_posx = 0;
                        tactical_active_skill_target_posy = 0;
                    } else if (adjutant_active_skill_ids[0] == _active_skill_id)
                    {
                        adjutant_active_skill_uses[0] = true;
                        adjutant_active_skill_target_owner_types[0] = 0;
                        adjutant_active_skill_target_unitnos[0] = 0;
                        adjutant_active_skill_target_posxs[0] = 0;
                        adjutant_active_skill_target_posys[0] = 0;
                    }
                    else if (adjutant_active_skill_ids[1] == _active_skill_id)
                    {
                        adjutant_active_skill_uses[1] = true;
                        adjutant_active_skill_target_owner_types[1] = 0;
                        adjutant_active_skill_target_unitnos[1] = 0;
                        adjutant_active_skill_target_posxs[1] = 0;
                        adjutant_active_skill_target_posys[1] = 0;
                    }else if (playSpaceFormationController != null)
                    {
                        playSpaceFormationController.UseActiveSkill(_active_skill_id);
                    }
                }
                else
                {
                    playSkillPanels[i].CancelTarget();
                }
            }
        }
    }

    /// <summary>
    /// Drops every pending wait and makes each active button cancel its targeting. Recorded uses
    /// are kept, and PlayScript's collider mode is not reset here.
    /// </summary>
    public void CancelSkill()
    {
        tactical_active_skill_wait_target = false;
        
        adjutant_active_skill_wait_targets[0] = false;
        adjutant_active_skill_wait_targets[1] = false;
        if (objSkillContainer != null)
        {
            PlayUISkill[] playSkillPanels = objSkillContainer.GetComponentsInChildren<PlayUISkill>();
            for (int i = 0, max = playSkillPanels.Length; i < max; i++)
            {
                playSkillPanels[i].CancelTarget();
            }
        }
    }

    /// <summary>
    /// Starts target selection for the skill with this id. All waits are cleared first, and other
    /// active buttons cancel their targeting. The matching tactical or adjutant slot stores the
    /// wait type and switches PlayScript's colliders to that kind. An id owned by neither slot sets
    /// no wait, so no prompt appears.
    /// </summary>
    public void SkillWaitTarget(int _active_skill_id, string _wait_target_type)
    {
        tactical_active_skill_wait_target = false;
        
        adjutant_active_skill_wait_targets[0] = false;
        adjutant_active_skill_wait_targets[1] = false;
        if (objSkillContainer != null)
        {
            PlayUISkill[] playSkillPanels = objSkillContainer.GetComponentsInChildren<PlayUISkill>();
            for (int i = 0, max = playSkillPanels.Length; i < max; i++)
            {
                if (playSkillPanels[i].active_skill_id == _active_skill_id)
                {
                    if (tactical_active_skill_id == _active_skill_id)
                    {
                        tactical_active_skill_wait_target = true;
                        tactical_active_skill_wait_target_type = _wait_target_type;
                        playScript.RefreshCollider(_wait_target_type);
                    }
                    else if (adjutant_active_skill_ids[0] == _active_skill_id)
                    {
                        adjutant_active_skill_wait_targets[0] = true;
                        adjutant_active_skill_wait_target_types[0] = _wait_target_type;

                        playScript.RefreshCollider(_wait_target_type);
                    }
                    else if (adjutant_active_skill_ids[1] == _active_skill_id)
                    {
                        adjutant_active_skill_wait_targets[1] = true;
                        adjutant_active_skill_wait_target_types[1] = _wait_target_type;

                        playScript.RefreshCollider(_wait_target_type);
                    }
                }
                else
                {
                    playSkillPanels[i].CancelTarget();
                }
            }
        }

        if (tactical_active_skill_wait_target 
            || adjutant_active_skill_wait_targets[0] 
            || adjutant_active_skill_wait_targets[1])
        {
            // Shows a prompt popup and plays a matching voice line, one pair each for ground,
            // friend and enemy.
            PlaySkillDescription playSkillDescription = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
            playSkillDescription.gameObject.SetActive(true);
            if (_wait_target_type == "ground")
            {
                playSkillDescription.Init("목표 지점을 설정해주세요.", 0.0f);
                SoundManager.Instance.PlayUISound("공용멘트19_목표지점을선택하세요");
            }
            else if (_wait_target_type == "friend")
            {
                playSkillDescription.Init("대상이 되는 아군을 터치해주세요.", 0.0f);
                SoundManager.Instance.PlayUISound("공용멘트18_아군함대를선택하세요");
            }
            else if (_wait_target_type == "enemy")
            {
                playSkillDescription.Init("대상이 되는 적군을 터치하세요.", 0.0f);
                SoundManager.Instance.PlayUISound("공용멘트17_목표유닛을선택하세요");
            }
        }
        
    }

    /// <summary>
    /// Completes a pending target selection with the touched unit or world point. The tactical slot
    /// comes before adjutant 0, which comes before adjutant 1. The first active button with that
    /// slot's id checks the target in UseSkill. On success, the slot records a use with the unit
    /// for friend or enemy, or with the rounded point for ground. On failure, the slot is cleared.
    /// Each of these outcomes ends the wait and resets colliders with an empty string. Nothing
    /// happens when no slot waits.
    /// </summary>
    public void SkillTargetSelect(int _active_skill_target_owner_type, int _active_skill_target_unitno, Vector3 _worldPos)
    {

        bool wait_target = false;
        // Used only by the adjutant branch; it stays 0 for the tactical case.
        int wait_target_skill_idx = 0;
        if (tactical_active_skill_wait_target)
        {
            wait_target = true;
        }
        else if (adjutant_active_skill_wait_targets[0])
        {
            wait_target = true;
            wait_target_skill_idx = 0;
        }
        else if (adjutant_active_skill_wait_targets[1])
        {
            wait_target = true;
            wait_target_skill_idx = 1;
        }

        // 스킬버튼에 타겟을 전달해줌
        if (wait_target)
        {
            if (objSkillContainer != null)
            {
                PlayUISkill[] playSkillPanels = objSkillContainer.GetComponentsInChildren<PlayUISkill>();
                for (int i = 0, max = playSkillPanels.Length; i < max; i++)
                {
                    // While the tactical slot waits, only its button is acted on; the adjutant
                    // branch is reached only when it does not wait.
                    if (tactical_active_skill_wait_target)
                    {
                        if (playSkillPanels[i].active_skill_id == tactical_active_skill_id)
                        {
                            if (playSkillPanels[i].UseSkill(_active_skill_target_owner_type, _active_skill_target_unitno)) // 사용 가능을 체크하고 애니메이션을 시작시킴
                            {
                                if (tactical_active_skill_wait_target_type == "friend" || tactical_active_skill_wait_target_type == "enemy")
                                {
                                    // 컨디션 충족시 컨디션 충족에 따른 액션을 진행시킴
                                    // 여기에서 사용 시작 
                                    tactical_active_skill_wait_target = false;

                                    tactical_active_skill_use = true;
                                    tactical_active_skill_target_owner_type = _active_skill_target_owner_type;
                                    tactical_active_skill_target_unitno = _active_skill_target_unitno;
                                    tactical_active_skill_target_posx = 0;
                                    tactical_active_skill_target_posy = 0;

                                    playScript.RefreshCollider(string.Empty);
                                }else if(tactical_active_skill_wait_target_type == "ground")
                                {
                                    // 컨디션 충족시 컨디션 충족에 따른 액션을 진행시킴
                                    // 여기에서 사용 시작 
                                    Vector3 targetPos = playScript.space.transform.worldToLocalMatrix.MultiplyPoint3x4(_worldPos);

                                    tactical_active_skill_wait_target = false;


                                    tactical_active_skill_use = true;
                                    tactical_active_skill_target_owner_type = 0;
                                    tactical_active_skill_target_unitno = 0;
                                    // The local point from the conversion above is rounded, so a
                                    // local point of (12.6, -3.4) gives posx 13 and posy -3.
                                    tactical_active_skill_target_posx = Mathf.RoundToInt(targetPos.x);
                                    tactical_active_skill_target_posy = Mathf.RoundToInt(targetPos.y);

                                    playScript.RefreshCollider(string.Empty);
                                }
                            }
                            else
                            {
                                // 아니면 종료
                                tactical_active_skill_wait_target = false;
                                // A rejected target ends the wait without recording a use and
                                // restores the colliders.
                                tactical_active_skill_use = false;
                                tactical_active_skill_target_owner_type = 0;
                                tactical_active_skill_target_unitno = 0;
                                tactical_active_skill_target_posx = 0;
                                tactical_active_skill_target_posy = 0;
                                playScript.RefreshCollider(string.Empty);
                            }
                            // Only the first button with the tactical id is used; the scan ends
                            // here.
                            break;
                        }
                    }else if(playSkillPanels[i].active_skill_id == adjutant_active_skill_ids[wait_target_skill_idx])
                    {
                        if (playSkillPanels[i].UseSkill(_active_skill_target_owner_type, _active_skill_target_unitno)) // 사용 가능을 체크하고 애니메이션을 시작시킴
                        {
                            if (adjutant_active_skill_wait_target_types[wait_target_skill_idx] == "friend" 
                                || adjutant_active_skill_wait_target_types[wait_target_skill_idx] == "enemy")
                            {
                                // 컨디션 충족시 컨디션 충족에 따른 액션을 진행시킴
                                // 여기에서 사용 시작 
                                adjutant_active_skill_wait_targets[wait_target_skill_idx] = false;

                                adjutant_active_skill_uses[wait_target_skill_idx] = true;
                                adjutant_active_skill_target_owner_types[wait_target_skill_idx] = _active_skill_target_owner_type;
                                adjutant_active_skill_target_unitnos[wait_target_skill_idx] = _active_skill_target_unitno;
                                adjutant_active_skill_target_posxs[wait_target_skill_idx] = 0;
                                adjutant_active_skill_target_posys[wait_target_skill_idx] = 0;

                                playScript.RefreshCollider(string.Empty);
                            }else if(adjutant_active_skill_wait_target_types[wait_target_skill_idx] == "ground"){
                                // Same conversion as the tactical ground case: world point into
                                // PlayScript.space's local frame, then rounded to whole units.
                                Vector3 targetPos = playScript.space.transform.worldToLocalMatrix.MultiplyPoint3x4(_worldPos);
                                
                                adjutant_active_skill_wait_targets[wait_target_skill_idx] = false;
                                adjutant_active_skill_uses[wait_target_skill_idx] = true;
                                adjutant_active_skill_target_owner_types[wait_target_skill_idx] = 0;
                                adjutant_active_skill_target_unitnos[wait_target_skill_idx] = 0;
                                adjutant_active_skill_target_posxs[wait_target_skill_idx] = Mathf.RoundToInt(targetPos.x);
                                adjutant_active_skill_target_posys[wait_target_skill_idx] = Mathf.RoundToInt(targetPos.y);
                                playScript.RefreshCollider(string.Empty);
                            }
                        }
                        else
                        {
                            // 아니면 종료
                            adjutant_active_skill_wait_targets[wait_target_skill_idx] = false;
                            adjutant_active_skill_uses[wait_target_skill_idx] = false;
                            adjutant_active_skill_target_owner_types[wait_target_skill_idx] = 0;
                            adjutant_active_skill_target_unitnos[wait_target_skill_idx] = 0;
                            adjutant_active_skill_target_posxs[wait_target_skill_idx] = 0;
                            adjutant_active_skill_target_posys[wait_target_skill_idx] = 0;
                            playScript.RefreshCollider(string.Empty);
                        }
                        // Only the first button matching the waiting adjutant slot is used.
                        break;
                    }
                }
            }
        }
    }
}
