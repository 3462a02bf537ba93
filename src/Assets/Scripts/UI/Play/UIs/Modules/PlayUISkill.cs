using UnityEngine;

//게임 플레이중 출력하는 UI입니다.
public class PlayUISkill : MonoBehaviour
{
    public UISprite spSkill; //스킬 버튼의 스킬 아이콘(스킬 사용가능 여부에 따라 색상이 틀림)
    public UISprite spSkillGray; //스킬 버튼의 스킬 배경 그림
    public UISprite spCover; //스킬 버튼의 배경 그림
    public UISprite spCover2; //스킬 버튼의 배경 그림 2(선택 표시)
    public UILabel lbTime; //스킬 버튼의 재사용시간 문자 그림
    public UILabel lbCount; //스킬 버튼의 사용횟수 문자 그림
    public UILabel lbName; //스킬 버튼의 이름 문자 그림
    public GameObject skillEffect1; //스킬 버튼의 스킬사용 준비상태 표시 이펙트
    public GameObject skillEffect2; //스킬 버튼의 스킬사용 준비상태 표시 이펙트
    public GameObject skillEffect3; //스킬 버튼의 스킬사용 준비상태 표시 이펙트

    /// <summary>
    /// Found in Init from the grandparent transform. Until then OnClick does nothing after the
    /// battle start check.
    /// </summary>
    private PlayUISkillPanel playUISkillPanel; //playUISkillPanel
    public int active_skill_id; //액티브 스킬 일련번호
    /// <summary>
    /// 0 means ready. Otherwise the skill is ready once PlayInfo.server_timeid reaches this value.
    /// </summary>
    private int prepare_timeid; //사용 가능한 서버 시간
    /// <summary>
    /// In server time units, where Update treats 2 units as one second. For example, a cooltime of
    /// 20 is 10 seconds.
    /// </summary>
    private int cooltime; //재사용 대기시간(단위 서버시간)
    /// <summary>
    /// Used only by tactical skills. UseSkill keeps it at 0 or above.
    /// </summary>
    private int skill_count; //전술 스킬 사용횟수
    private bool waiting_target; //타겟팅 대기중 여부
    /// <summary>
    /// Starts true, so the button reads as usable until Init says otherwise.
    /// </summary>
    private bool skill_usable = true; //액티브 스킬 사용가능 확인값
    private bool tactical_active_skill = false; //전술 액티브 스킬 여부
    /// <summary>
    /// Any value other than ground, friend or enemy makes a click fire the skill at once.
    /// </summary>
    private string target_type = "no"; //타겟팅 타입(ground:지역, friend:아군, enemy:적군, no:타겟필요없음)

    private PlayScript playScript; //PlayScript

    //초기화합니다.
    public void Init(int _active_skill_id, bool _skill_usable, int _prepare_timeid, int _skill_count, bool _tactical_active_skill)
    {
        // Targeting is cleared only when the id changes. A re-Init with the same id keeps a
        // pending target choice and its selection cover.
        if (this.active_skill_id != _active_skill_id)
        {
            //부하군의 스킬 사용대기중이 이전 스킬의 대기중에서 넘어오면 해제
            waiting_target = false;
        }

        //초기화
        this.active_skill_id = _active_skill_id; //스킬 일련번호
        this.skill_usable = _skill_usable; //사용가능한지 여부
        // Every Init overwrites prepare_timeid from the caller. The value set by UseSkill lasts
        // only until the next Init.
        this.prepare_timeid = _prepare_timeid; //사용 가능한 서버 시간
        this.tactical_active_skill = _tactical_active_skill; //전술 액티브 스킬 여부

        //instance를 아직 못구했으면
        if (this.playUISkillPanel == null)
        {
            //캐쉬되지 않은 playUISkillPanel component 가져오기
            this.playUISkillPanel = this.transform.parent.parent.GetComponent<PlayUISkillPanel>();
        }

        //전술 액티브 스킬이 아니면
        if (this.tactical_active_skill == false)
        {
            //JSON Data가 있으면
            if (GameManager.Instance.skillInfos.ContainsKey(this.active_skill_id))
            {
                //JSON Data 읽기
                SkillInfo skillInfo = GameManager.Instance.skillInfos[this.active_skill_id];
                // Reached only when the id is in the table. Otherwise cooltime, skill_count,
                // target_type and the name keep their values from the previous Init.
                this.cooltime = skillInfo.skill_cooltime; //재사용 대기시간(단위 서버시간)
                this.skill_count = 0; //전술 스킬 사용횟수
                this.target_type = skillInfo.skill_target; //타겟팅 타입(ground:지역, friend:아군, enemy:적군, no:타겟필요없음)
                this.lbName.text = skillInfo.active_skill_shortname; //이름
            }
        }
        //전술용 강화캡슐용 스킬
        else
        {
            //JSON Data가 있으면
            if (GameManager.Instance.consumableSkillInfos.ContainsKey(this.active_skill_id))
            {
                //JSON Data 읽기
                ConsumableSkillInfo skillInfo = GameManager.Instance.consumableSkillInfos[this.active_skill_id];
                // Tactical skills have no cooldown. They are limited by skill_count instead, and
                // Update never shows the time label for them.
                this.cooltime = 0; //재사용 대기시간(단위 서버시간)
                this.skill_count = _skill_count; //전술 스킬 사용횟수
                this.target_type = skillInfo.skill_target; //타겟팅 타입(ground:지역, friend:아군, enemy:적군, no:타겟필요없음)
                this.lbName.text = skillInfo.shortname; //이름
            }
        }

        //캐쉬되었으면
        if (this.spSkill != null)
        {
            //스킬의 스킬 사용가능 버튼 스킬 아이콘(스킬 사용가능 여부에 따라 색상이 틀림)
            this.spSkill.spriteName = this.active_skill_id + "_3";
            // Both sprites use the same "<id>_3" name from different atlases. The colored one
            // carries fillAmount, so a partial fill shows over the gray copy.
            ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlas", this.spSkill, false, 1.0f);
        }

        //캐쉬되었으면
        if (this.spSkillGray != null)
        {
            //스킬의 스킬 사용불가 버튼 스킬 이미지(회색)
            this.spSkillGray.spriteName = this.active_skill_id + "_3";
            ResourceManager.Instance.SetSpriteAtlas("ShipyardSkillAtlasGrayRef", this.spSkillGray, false, 1.0f);
        }

        //타겟팅 대기중이면
        if (this.waiting_target == true)
        {
            // The selection cover is rebuilt from waiting_target, so it survives a re-Init of the
            // same skill.
            this.spCover2.gameObject.SetActive(true); //선택됨
        }
        //타겟팅 대기중 아니면
        else
        {
            this.spCover2.gameObject.SetActive(false); //선택안됨
        }

        //업데이트
        Update();
    }

    //업데이트
    private void Update()
    {
        //전술 액티브 스킬이 아니면
        if (this.tactical_active_skill == false)
        {
            //서버 시간이 없으면, 서버 시간이 지났으면
            if (this.prepare_timeid == 0 || this.prepare_timeid <= GenericSingleton<PlayInfo>.Instance.server_timeid)
            {
                //캐쉬되었으면
                if (this.spSkill != null)
                {
                    //굳이 시간처리 하지 않아도 되는 경우
                    this.spSkill.fillAmount = 1.0f;
                }

                //캐쉬되었으면
                if (this.lbTime != null)
                {
                    this.lbTime.gameObject.SetActive(false);
                }

                //캐쉬되었으면
                if (this.lbCount != null)
                {
                    this.lbCount.gameObject.SetActive(false);
                }

                //사용가능한 스킬이면
                if (this.skill_usable == true)
                {
                    //캐쉬되었으면
                    if (this.spCover != null)
                    {
                        this.spCover.spriteName = "attack_skill2"; //스킬 배경그림 바꾸기
                    }

                    //캐쉬되었고 꺼져있으면
                    if (this.skillEffect1 != null && this.skillEffect1.activeSelf == false)
                    {
                        // The activeSelf checks avoid calling SetActive every frame when the state
                        // has not changed.
                        this.skillEffect1.SetActive(true); //스킬사용 준비상태 표시 이펙트 On
                    }

                    //캐쉬되었고 꺼져있으면
                    if (this.skillEffect2 != null && this.skillEffect2.activeSelf == false)
                    {
                        this.skillEffect2.SetActive(true); //스킬사용 준비상태 표시 이펙트 On
                    }

                    //캐쉬되었고 꺼져있으면
                    if (this.skillEffect3 != null && this.skillEffect3.activeSelf == false)
                    {
                        this.skillEffect3.SetActive(true); //스킬사용 준비상태 표시 이펙트 On
                    }
                }
                //불가능한 스킬이면
                else
                {
                    //캐쉬되었으면
                    if (this.spCover != null)
                    {
                        this.spCover.spriteName = "attack_skill3"; //스킬 배경그림 바꾸기
                    }

                    //캐쉬되었고 켜져있으면
                    if (this.skillEffect1 != null && this.skillEffect1.activeSelf == true)
                    {
                        this.skillEffect1.SetActive(false); //스킬사용 준비상태 표시 이펙트 Off
                    }

                    //캐쉬되었고 켜져있으면
                    if (this.skillEffect2 != null && this.skillEffect2.activeSelf == true)
                    {
                        this.skillEffect2.SetActive(false); //스킬사용 준비상태 표시 이펙트 Off
                    }

                    //캐쉬되었고 켜져있으면
                    if (this.skillEffect3 != null && this.skillEffect3.activeSelf == true)
                    {
                        this.skillEffect3.SetActive(false); //스킬사용 준비상태 표시 이펙트 Off
                    }
                }
            }
            //서버 시간이 지났는지 체크
            else
            {
                //남은 서버 시간 구하기
                int timdid_remain = this.prepare_timeid - GenericSingleton<PlayInfo>.Instance.server_timeid;

                //기본 재사용 대기시간(단위 서버시간)이 있으면
                if (this.cooltime > 0)
                {
                    //종료될 시간 구하기
                    float end_sec = GenericSingleton<PlayInfo>.Instance.simtime + ((timdid_remain * 0.5f));

                    //남은 게임 시간 구하기
                    float timer = end_sec - Time.time;

                    //채우기
                    float amount = (this.cooltime - (timer * 2.0f)) / this.cooltime;

                    //0보다 작으면 0으로 변경
                    if (amount < 0.0f)
                    {
                        // Amount goes below 0 when the remaining server time is longer than
                        // cooltime, for example when prepare_timeid came from Init rather than
                        // from UseSkill.
                        amount = 0.0f;
                    }

                    //1보다 크면 1로 변경
                    if (amount > 1.0f)
                    {
                        // Time.time can pass end_sec before server_timeid reaches prepare_timeid.
                        // Timer then goes negative and amount climbs above 1, so it is capped.
                        amount = 1.0f;
                    }

                    //캐쉬되었으면
                    if (this.spSkill != null)
                    {
                        // Worked example of the fill: with cooltime 20, timdid_remain 10 and
                        // simtime equal to Time.time, end_sec lies 5 seconds ahead, timer is 5,
                        // and amount is (20 - 10) / 20 = 0.5. One server time unit counts as half
                        // a second here, so timer is doubled to return to server units.
                        this.spSkill.fillAmount = amount; //아직 재사용 대기시간이니 채우기
                    }
                }
                //아니면
                else
                {
                    //캐쉬되었으면
                    if (this.spSkill != null)
                    {
                        // With cooltime 0 but prepare_timeid still ahead, the icon stays full
                        // while the label still counts down.
                        this.spSkill.fillAmount = 1.0f; //아직 재사용 대기시간 아니니 채우지 않음
                    }
                }

                //캐쉬되었으면
                if (this.spCover != null)
                {
                    // During cooldown the disabled cover is used whatever skill_usable says.
                    this.spCover.spriteName = "attack_skill3"; //스킬 배경그림 바꾸기
                }

                //캐쉬되었으면
                if (this.lbTime != null)
                {
                    this.lbTime.gameObject.SetActive(true);
                    // Remaining server units are shown as whole seconds, rounded up. For example,
                    // 5 units gives 2.5, which shows as 3, so the label never reads 0 while the
                    // cooldown is still running.
                    this.lbTime.text = Mathf.CeilToInt(timdid_remain / 2.0f).ToString();
                }

                //캐쉬되었으면
                if (this.lbCount != null)
                {
                    this.lbCount.gameObject.SetActive(false);
                }

                //캐쉬되었고 켜져있으면
                if (this.skillEffect1 != null && this.skillEffect1.activeSelf == true)
                {
                    this.skillEffect1.SetActive(false); //스킬사용 준비상태 표시 이펙트 Off
                }

                //캐쉬되었고 켜져있으면
                if (this.skillEffect2 != null && this.skillEffect2.activeSelf == true)
                {
                    this.skillEffect2.SetActive(false); //스킬사용 준비상태 표시 이펙트 Off
                }

                //캐쉬되었고 켜져있으면
                if (this.skillEffect3 != null && this.skillEffect3.activeSelf == true)
                {
                    this.skillEffect3.SetActive(false); //스킬사용 준비상태 표시 이펙트 Off
                }
            }
        }
        //전술 액티브 스킬
        else
        {
            //캐쉬되었으면
            if (this.lbTime != null)
            {
                this.lbTime.gameObject.SetActive(false);
            }

            //캐쉬되었으면
            if (this.lbCount != null)
            {
                this.lbCount.gameObject.SetActive(true);
                // The count is shown even at 0.
                this.lbCount.text = this.skill_count.ToString();
            }

            //사용가능한 스킬이면
            if (this.skill_usable == true)
            {
                //캐쉬되었으면
                if (this.spSkill != null)
                {
                    this.spSkill.fillAmount = 1.0f; //굳이 시간처리 하지 않아도 되는 경우
                }

                //캐쉬되었으면
                if (this.spCover != null)
                {
                    this.spCover.spriteName = "attack_skill2_red"; //스킬 배경그림 바꾸기
                }

                //캐쉬되었고 꺼져있으면
                if (this.skillEffect1 != null && this.skillEffect1.activeSelf == false)
                {
                    this.skillEffect1.SetActive(true); //스킬사용 준비상태 표시 이펙트 On
                }

                //캐쉬되었고 꺼져있으면
                if (this.skillEffect2 != null && this.skillEffect2.activeSelf == false)
                {
                    this.skillEffect2.SetActive(true); //스킬사용 준비상태 표시 이펙트 On
                }

                //캐쉬되었고 꺼져있으면
                if (this.skillEffect3 != null && this.skillEffect3.activeSelf == false)
                {
                    this.skillEffect3.SetActive(true); //스킬사용 준비상태 표시 이펙트 On
                }
            }
            //불가능한 스킬이면
            else
            {
                //캐쉬되었으면
                if (this.spSkill != null)
                {
                    // An unusable tactical skill shows an empty icon. A ready non-tactical skill
                    // keeps a full icon even when unusable.
                    this.spSkill.fillAmount = 0.0f; //굳이 시간처리 하지 않아도 되는 경우
                }

                //캐쉬되었으면
                if (this.spCover != null)
                {
                    this.spCover.spriteName = "attack_skill3"; //스킬 배경그림 바꾸기
                }

                //캐쉬되었고 켜져있으면
                if (this.skillEffect1 != null && this.skillEffect1.activeSelf == true)
                {
                    this.skillEffect1.SetActive(false); //스킬사용 준비상태 표시 이펙트 Off
                }

                //캐쉬되었고 켜져있으면
                if (this.skillEffect2 != null && this.skillEffect2.activeSelf == true)
                {
                    this.skillEffect2.SetActive(false); //스킬사용 준비상태 표시 이펙트 Off
                }

                //캐쉬되었고 켜져있으면
                if (this.skillEffect3 != null && this.skillEffect3.activeSelf == true)
                {
                    this.skillEffect3.SetActive(false); //스킬사용 준비상태 표시 이펙트 Off
                }
            }
        }
    }

    //클릭되었습니다.
    public void OnClick()
    {
        //게임이 시작되지 않은 상태이면
        if (GenericSingleton<PlayInfo>.Instance.battle_started == false)
        {
            // Clicks before the battle starts are ignored, including cancelling a pending target.
            return; //함수 종료
        }

        //instance를 구했으면
        if (this.playUISkillPanel != null)
        {
            //스킬 사용불가의 경우
            if (this.skill_usable == false)
            {
                // The usable check comes before the cooldown check. An unusable skill therefore
                // shows the no-target message even while it is cooling down.
                this.playUISkillPanel.CancelSkill();

                //게임 스킬 설명 팝업 출력
                PlaySkillDescription playSkillDescription = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                playSkillDescription.gameObject.SetActive(true);
                playSkillDescription.Init("타겟이 없습니다.", 3.0f);

                SoundManager.Instance.PlayUISound("공용멘트05_스킬을사용할수없습니다");
            }
            //발동되지 않은 스킬의 경우
            else if (this.prepare_timeid != 0 && this.prepare_timeid > GenericSingleton<PlayInfo>.Instance.server_timeid)
            {
                // This is the inverse of Update's ready test, so the button looks ready exactly
                // when this branch is skipped.
                this.playUISkillPanel.CancelSkill();

                //게임 스킬 설명 팝업 출력
                PlaySkillDescription playSkillDescription = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                playSkillDescription.gameObject.SetActive(true);
                playSkillDescription.Init("스킬이 준비되지 않았습니다.", 3.0f);

                SoundManager.Instance.PlayUISound("공용멘트02_아직은사용할수없습니다");
            }
            //이미 타겟 스킬 사용대기중인 경우
            else if (this.waiting_target == true)
            {
                // A second click on a pending skill cancels through the panel. Empty text with
                // duration 0 only clears the popup.
                this.playUISkillPanel.CancelSkill();

                //게임 스킬 설명 팝업 출력(말과 시간을 지우고 사용대기중인 스킬에 영향을 주지 않고 팝업만 지움)
                PlaySkillDescription playSkillDescription = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                playSkillDescription.gameObject.SetActive(true);
                playSkillDescription.Init(string.Empty, 0.0f);
            }
            //발동 타겟이 있으면
            else if (this.target_type == "ground" || this.target_type == "friend" || this.target_type == "enemy")
            {
                //스킬에 타겟팅 대기 상태 표시
                this.waiting_target = true;

                //선택됨
                this.spCover2.gameObject.SetActive(true);

                // The flag is set before the panel is told. UseSkill or CancelTarget is what
                // clears it later.
                this.playUISkillPanel.SkillWaitTarget(this.active_skill_id, this.target_type);
            }
            //발동 타겟이 없으면
            else
            {
                // UseSkill runs before the panel is told, so the local cooldown or count is
                // updated first. Owner type 0 matches none of the 1/2/3 lookups in UseSkill, so no
                // target check applies.
                this.UseSkill(0, 0);
                this.playUISkillPanel.UseSkillImmediately(this.active_skill_id);
            }
        }
    }

    #region 외부 호출 함수
    //타겟 스킬 사용대기를 종료합니다.
    public void CancelTarget()
    {
        // Only local state is reset here, and the panel is not notified.
        this.waiting_target = false;
        this.spCover2.gameObject.SetActive(false);
    }

    //스킬을 사용합니다.
    public bool UseSkill(int _active_skill_target_owner_type, int _active_skill_target_unitno)
    {
        //전술 액티브 스킬이 아니면
        if (this.tactical_active_skill == false)
        {
            //액티브 스킬 발동 가능 시간 재설정
            this.prepare_timeid = GenericSingleton<PlayInfo>.Instance.server_timeid + this.cooltime;
        }
        //전술 액티브 스킬인 경우
        else
        {
            //전술 스킬 사용횟수 갱신
            this.skill_count = this.skill_count - 1;
            // Keeps the count at 0 when a tactical skill is used with none left.
            if (this.skill_count < 0)
            {
                //0회 이하인경우
                this.skill_count = 0;
            }
        }

        //스킬에 타겟팅 대기 취소 표시
        this.waiting_target = false;

        //선택 해제
        this.spCover2.gameObject.SetActive(false);

        //강화 캡슐인경우
        if (this.active_skill_id == GenericSingleton<PlayInfo>.Instance.battle_consumable_skill_id)
        {
            //JSON Data가 있으면
            if (GameManager.Instance.consumableSkillInfos.ContainsKey(this.active_skill_id))
            {
                //게임 스킬 설명 팝업 출력
                PlaySkillDescription playSkillDescription = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                // The popup appears only when the id is in the consumable table. Otherwise no
                // message is shown at all.
                playSkillDescription.gameObject.SetActive(true);

                //JSON Data 읽기
                ConsumableSkillInfo skillInfo = GameManager.Instance.consumableSkillInfos[this.active_skill_id];

                //팝업 출력
                bool skill_use_possible = true;
                // Skill 1003 is checked against its target. It is allowed only when possesion_type
                // is not 1 and unitid is in 201..299. Otherwise skillcancel is shown. Cooldown or
                // count was already updated above, and the method still returns true.
                if (this.active_skill_id == 1003) //차단 실드 예외처리
                {
                    //객체가 없으면
                    if (this.playScript == null)
                    {
                        //기존 PlayScript 구하기
                        this.playScript = UIManager.Instance.uiRoot.GetComponent<PlayScript>();
                    }

                    //캐쉬되었으면
                    if (this.playScript != null)
                    {
                        PlaySpaceObject target = null;
                        // Owner type 1 reads the attacker table, 2 the defense table and 3 the
                        // neutral table. Any other value, or a unitno not in the table, leaves
                        // target null. A null target means the check is skipped and the skill
                        // counts as possible.
                        if (_active_skill_target_owner_type == 1) //공격측
                        {
                            if (this.playScript.attackerPlaySpaceObjects.ContainsKey(_active_skill_target_unitno))
                            {
                                target = this.playScript.attackerPlaySpaceObjects[_active_skill_target_unitno];
                            }
                        }
                        else if (_active_skill_target_owner_type == 2) //방어측
                        {
                            if (this.playScript.defensePlaySpaceObjects.ContainsKey(_active_skill_target_unitno))
                            {
                                target = this.playScript.defensePlaySpaceObjects[_active_skill_target_unitno];
                            }
                        }
                        else if (_active_skill_target_owner_type == 3) //중립
                        {
                            if (this.playScript.neutralPlaySpaceObjects.ContainsKey(_active_skill_target_unitno))
                            {
                                target = this.playScript.neutralPlaySpaceObjects[_active_skill_target_unitno];
                            }
                        }

                        //타겟을 찾으면
                        if (target != null)
                        {
                            //항황형 함대가 아니거나, 전함이 아닌 경우는 제외
                            if (this.active_skill_id == 1003)
                            {
                                if (target.possesion_type != 1 && target.unitid >= 201 && target.unitid < 300)
                                {
                                }
                                else
                                {
                                    skill_use_possible = false;

                                    playSkillDescription.Init(skillInfo.skillcancel, 3.0f);
                                }
                            }
                        }
                    }
                }

                if (skill_use_possible == true)
                {
                    // String.Format is called with no arguments here. The skilluse text must
                    // contain no {n} placeholders, and literal braces must be doubled.
                    playSkillDescription.Init(string.Format(skillInfo.skilluse), 3.0f);
                }
            }
        }
        //참모 능력인 경우
        else
        {
            //JSON Data가 있으면
            if (GameManager.Instance.skillInfos.ContainsKey(this.active_skill_id))
            {
                //게임 스킬 설명 팝업 출력
                PlaySkillDescription playSkillDescription = UIManager.Instance.GetInstantPanelPopup("UI", "PlaySkillDescription", true).GetComponent<PlaySkillDescription>();
                playSkillDescription.gameObject.SetActive(true);

                //JSON Data 읽기
                SkillInfo skillInfo = GameManager.Instance.skillInfos[this.active_skill_id];

                //스킬카드 여부
                bool is_adjutant_active_skillcard = false;
                int adjutant_active_skillcard_index = 0;
                // The loop does not stop at the first match. If the id appears more than once, the
                // last index wins.
                for(int i = 0, count = GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_ids.Count; i < count; i++)
                {
                    if (GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_ids[i] == this.active_skill_id)
                    {
                        is_adjutant_active_skillcard = true;
                        adjutant_active_skillcard_index = i;
                    }
                }

                //스킬카드 여부
                if (is_adjutant_active_skillcard == true)
                {
                    //팝업 출력
                    bool skill_use_possible = true;
                    if (this.active_skill_id == 309 || this.active_skill_id == 325 || this.active_skill_id == 328) //무적 스킬 예외처리
                    {
                        //객체가 없으면
                        if (this.playScript == null)
                        {
                            //기존 PlayScript 구하기
                            this.playScript = UIManager.Instance.uiRoot.GetComponent<PlayScript>();
                        }

                        //캐쉬되었으면
                        if (this.playScript != null)
                        {
                            PlaySpaceObject target = null;
                            if (_active_skill_target_owner_type == 1) //공격측
                            {
                                if (this.playScript.attackerPlaySpaceObjects.ContainsKey(_active_skill_target_unitno))
                                {
                                    target = this.playScript.attackerPlaySpaceObjects[_active_skill_target_unitno];
                                }
                            }
                            else if (_active_skill_target_owner_type == 2) //방어측
                            {
                                if (this.playScript.defensePlaySpaceObjects.ContainsKey(_active_skill_target_unitno))
                                {
                                    target = this.playScript.defensePlaySpaceObjects[_active_skill_target_unitno];
                                }
                            }
                            else if (_active_skill_target_owner_type == 3) //중립
                            {
                                if (this.playScript.neutralPlaySpaceObjects.ContainsKey(_active_skill_target_unitno))
                                {
                                    target = this.playScript.neutralPlaySpaceObjects[_active_skill_target_unitno];
                                }
                            }

                            //타겟을 찾으면
                            if (target != null)
                            {
                                //항황형 함대, 타격형 함대가 아니거나, 항공모함이 아닌 경우는 제외
                                if (this.active_skill_id == 309)
                                {
                                    // Skill 309 tests owner_type, not possesion_type. It requires
                                    // owner type 1 and unitid in 101..110 inclusive.
                                    if (target.owner_type == 1 && target.unitid >= 101 && target.unitid <= 110)
                                    {
                                    }
                                    else
                                    {
                                        skill_use_possible = false;

                                        playSkillDescription.Init(skillInfo.skillcancel, 3.0f);
                                    }
                                }

                                //항황형 함대가 아니거나, 항공모함이 아닌 경우는 제외
                                if (this.active_skill_id == 325)
                                {
                                    // Skill 325 requires possesion_type other than 1 and unitid in
                                    // 101..110 inclusive.
                                    if (target.possesion_type != 1 && target.unitid >= 101 && target.unitid <= 110)
                                    {
                                    }
                                    else
                                    {
                                        skill_use_possible = false;

                                        playSkillDescription.Init(skillInfo.skillcancel, 3.0f);
                                    }
                                }

                                //항황형 함대가 아니거나, 전함이 아닌 경우는 제외
                                if (this.active_skill_id == 328)
                                {
                                    // Skill 328 requires possesion_type other than 1 and unitid in
                                    // 201..299, the same rule as skill 1003.
                                    if (target.possesion_type != 1 && target.unitid >= 201 && target.unitid < 300)
                                    {
                                    }
                                    else
                                    {
                                        skill_use_possible = false;

                                        playSkillDescription.Init(skillInfo.skillcancel, 3.0f);
                                    }
                                }
                            }
                        }
                    }

                    if (skill_use_possible == true)
                    {
                        // The effects list is read with the index found in the ids list, so it
                        // must be at least as long as the matching id position.
                        playSkillDescription.Init(string.Format(skillInfo.skilluse, GenericSingleton<PlayInfo>.Instance.attacker_adjutant_active_skillcard_effects[adjutant_active_skillcard_index]), 3.0f);
                    }
                }
                else
                {
                    //팝업 출력
                    playSkillDescription.Init(skillInfo.skilluse, 3.0f);
                }
            }
        }

        // Always returns true, whether or not the skill was rejected for its target.
        return true;
    }
    #endregion
}
