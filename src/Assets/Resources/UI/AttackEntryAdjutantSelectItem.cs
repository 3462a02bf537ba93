/*
 * Renders one row of the adjutant picker shown before an attack. Init places the row by index and
 * copies the adjutant's user data. It then fills the portrait, name, level, exp gauge, skill icons
 * and select button from the UserInfo and GameManager tables, or shows an empty "no adjutant" row
 * for id 0. A busy adjutant (action_state not 0) gets a greyed button and a countdown, which
 * Update refreshes about once a second and clears when time runs out, making the row selectable
 * again. OnClickSelect reports the choice to AttackEntryAdjutantSelectPopup two levels up;
 * OnClickAdjutant opens the adjutant info popup.
 */
using UnityEngine;
using System;

public class AttackEntryAdjutantSelectItem : MonoBehaviour 
{
	private int idx;
	private int adjutant_id;
	//유저 데이터 관련
	bool noselect;
	int levelno;
	int exp;
	int expmax;
	int action_complete_time;
	/// <summary>
	/// 0 means free; 1 is shown as resting and any other value as on a mission, both blocking
	/// selection.
	/// </summary>
	int action_state;
	int additional_skillcardno1;
	int additional_skillcardno2;
	int additional_skillcardno3;
	int additional_skillcardid1;
	int additional_skillcardid2;
	int additional_skillcardid3;
	int additional_skillcardclass1;
	int additional_skillcardclass2;
	int additional_skillcardclass3;
	int default_skillcardid;
	int adjutant_level;
	int adjutant_professional_type;

	//ui 오브젝트 관련
	public UISprite spBg;
	public UISprite spImage;
	public UILabel lbName;
	public UISprite spExpGauge;
	public UISprite spSkillIconDefault;
	public UISprite spSkillIconAdd1;
	public UISprite spSkillIconAdd2;
	public UISprite spSkillIconAdd3;
	public UISprite spSelect;
	public UIButton btnSelect;
	public UILabel btnSelectLabel;
	public UISprite btnSelectStatusBg;
	public UILabel btnSelectStatusLabel;
	public GameObject objAdjutant;
	public UILabel lbEmptyLabel;

	//부대 휴식 타이머 컨트롤 관련
	public GameObject timerContainer;
	public UILabel lbTime;
	public UILabel lbTimeColon;
	public UILabel lbMinute;
	public UILabel lbMinuteColon;
	public UILabel lbSecond;
	/// <summary>
	/// Time.time of the last countdown refresh; 0 forces an immediate refresh.
	/// </summary>
	float lastupdatetime;
	/// <summary>
	/// X offsets for the timer container when the hour digits, or the hour and minute digits, are
	/// hidden, so the remaining digits move left.
	/// </summary>
	public int containerShiftUnder3600 = -20;
	public int containerShiftUnder60 = -40;

	public void Init(int _idx, int _adjutant_id)
	{
		idx = _idx;
		adjutant_id = _adjutant_id;

		// Rows stack downward 105 units apart from y 109: index 2 sits at 109 - 210 = -101.
		transform.localPosition = new Vector3(0, 109-(idx*105), 0);

		// A row is filled only for an index below the adjutant count and a positive id, and the id
		// is then used as the UserInfo key, so that entry must exist. Everything else, including
		// the trailing id-0 row, becomes the empty row.
		if(idx >= 0 && idx < GenericSingleton<UserInfo>.Instance.adjutantsData.Count && adjutant_id > 0)
		{
			UserAdjutantData userData = GenericSingleton<UserInfo>.Instance.adjutantsData[adjutant_id];
			adjutant_id = userData.adjutantid;
			levelno = userData.levelno;
			exp = userData.exp;
			expmax = userData.expmax;
			action_complete_time = userData.action_complete_time;
			action_state = userData.action_state;
			additional_skillcardno1 = userData.additional_skillcardno1;
			additional_skillcardno2 = userData.additional_skillcardno2;
			additional_skillcardno3 = userData.additional_skillcardno3;
			additional_skillcardid1 = userData.additional_skillcardid1;
			additional_skillcardid2 = userData.additional_skillcardid2;
			additional_skillcardid3 = userData.additional_skillcardid3;
			additional_skillcardclass1 = userData.additional_skillcardclass1;
			additional_skillcardclass2 = userData.additional_skillcardclass2;
			additional_skillcardclass3 = userData.additional_skillcardclass3;
			// The default skill card and professional type stay 0 unless the adjutant table has
			// this id.
			default_skillcardid = 0;
			adjutant_level = userData.levelno;
			adjutant_professional_type = 0;

			spBg.spriteName = "attackselect_pan1";
			objAdjutant.SetActive(true);
			lbEmptyLabel.gameObject.SetActive(false);

			if(GameManager.Instance.adjutantInfos.ContainsKey(adjutant_id))
			{
				AdjutantInfo adjutantInfo = GameManager.Instance.adjutantInfos[adjutant_id];
				default_skillcardid = adjutantInfo.default_skillcard;
				adjutant_professional_type = adjutantInfo.professional_type;
				ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spImage, false);
				spImage.spriteName = string.Format("result_ch{0:000}", adjutant_id);
				lbName.text = adjutantInfo.name + " [60e5f5]Lv."+levelno+"[-]";
				// Gauge width is exp over expmax: 30 of 120 scales x to 0.25. An expmax of 0 shows
				// a full bar instead of dividing by zero.
				if(userData.expmax > 0)
				{
					spExpGauge.transform.localScale = new Vector3((float)userData.exp / (float)userData.expmax, 1, 1);
				}
				else
				{
					spExpGauge.transform.localScale = new Vector3(1, 1, 1);
				}

				// Free adjutants get the active select button; busy ones get the greyed button, a
				// status label and the countdown.
				if(action_state == 0)
				{
					spSelect.spriteName = "attackselect_bnt1";
					btnSelect.normalSprite = "attackselect_bnt1";
					btnSelect.hoverSprite = "attackselect_bnt2";
					btnSelect.pressedSprite = "attackselect_bnt2";
					btnSelectLabel.gameObject.SetActive(true);
					btnSelectLabel.text = "선택";
					btnSelectStatusBg.gameObject.SetActive(false);
					timerContainer.SetActive(false);
				}
				else
				{
					spSelect.spriteName = "attackselect_bnt3";
					btnSelect.normalSprite = "attackselect_bnt3";
					btnSelect.hoverSprite = "attackselect_bnt3";
					btnSelect.pressedSprite = "attackselect_bnt3";
					btnSelectLabel.gameObject.SetActive(false);
					btnSelectStatusBg.gameObject.SetActive(true);
					if(action_state == 1)
					{
						btnSelectStatusLabel.text = "[ac0000]휴식중[-]";
					}
					else
					{
						btnSelectStatusLabel.text = "[ac0000]임무중[-]";
					}
					timerContainer.SetActive(true);
				}

				if(GameManager.Instance.adjutantSkillcardInfos.ContainsKey(default_skillcardid))
				{
					AdjutantSkillcardInfo skillcardInfo = GameManager.Instance.adjutantSkillcardInfos[default_skillcardid];
					if(skillcardInfo.role_type == 'A')
					{
						spSkillIconDefault.spriteName = "icon_skillcardicon_a2";
					}
					else if(skillcardInfo.role_type == 'I')
					{
						spSkillIconDefault.spriteName = "icon_skillcardicon_i2";
					}
					else if(skillcardInfo.role_type == 'P')
					{
						spSkillIconDefault.spriteName = "icon_skillcardicon_p2";
					}
				}

				// Each of the three extra slots works the same way. An equipped card (positive
				// number) shows the filled 2-suffixed sprite at full alpha; an empty slot shows
				// the plain sprite at 0.55 alpha. The icon letter comes from the slot's role in
				// AdjutantInfo, not from the equipped card.
				string postfix = String.Empty;
				if(additional_skillcardno1 > 0)//equipped
				{
					spSkillIconAdd1.alpha = 1.0f;
					postfix = "2";
				}
				else
				{
					spSkillIconAdd1.alpha = 0.55f;
					postfix = String.Empty;
				}
				if(adjutantInfo.additional_skillcard_role1 == 'A')
				{
					spSkillIconAdd1.spriteName = "icon_skillcardicon_a" + postfix;
				}
				else if(adjutantInfo.additional_skillcard_role1 == 'I')
				{
					spSkillIconAdd1.spriteName = "icon_skillcardicon_i" + postfix;
				}
				else if(adjutantInfo.additional_skillcard_role1 == 'P')
				{
					spSkillIconAdd1.spriteName = "icon_skillcardicon_p" + postfix;
				}
				if(additional_skillcardno2 > 0)//equipped
				{
					spSkillIconAdd2.alpha = 1.0f;
					postfix = "2";
				}
				else
				{
					spSkillIconAdd2.alpha = 0.55f;
					postfix = String.Empty;
				}
				if(adjutantInfo.additional_skillcard_role2 == 'A')
				{
					spSkillIconAdd2.spriteName = "icon_skillcardicon_a" + postfix;
				}
				else if(adjutantInfo.additional_skillcard_role2 == 'I')
				{
					spSkillIconAdd2.spriteName = "icon_skillcardicon_i" + postfix;
				}
				else if(adjutantInfo.additional_skillcard_role2 == 'P')
				{
					spSkillIconAdd2.spriteName = "icon_skillcardicon_p" + postfix;
				}
				if(additional_skillcardno3 > 0)//equipped
				{
					spSkillIconAdd3.alpha = 1.0f;
					postfix = "2";
				}
				else
				{
					spSkillIconAdd3.alpha = 0.55f;
					postfix = String.Empty;
				}
				if(adjutantInfo.additional_skillcard_role3 == 'A')
				{
					spSkillIconAdd3.spriteName = "icon_skillcardicon_a" + postfix;
				}
				else if(adjutantInfo.additional_skillcard_role3 == 'I')
				{
					spSkillIconAdd3.spriteName = "icon_skillcardicon_i" + postfix;
				}
				else if(adjutantInfo.additional_skillcard_role3 == 'P')
				{
					spSkillIconAdd3.spriteName = "icon_skillcardicon_p" + postfix;
				}
			}
		}
		else
		{
			// The empty row still shows a select button, which sends id 0 to clear the choice.
			spBg.spriteName = "attackselect_pan2";
			objAdjutant.SetActive(false);
			lbEmptyLabel.gameObject.SetActive(true);
			lbEmptyLabel.text = "부관을 선택하지 않음";
			btnSelectLabel.gameObject.SetActive(true);
			btnSelectLabel.text = "선택";
			btnSelectStatusBg.gameObject.SetActive(false);
			timerContainer.SetActive(false);
		}
	}

	public void OnClickSelect()
	{
		// Id 0 is the empty row and always selects no adjutant. Otherwise only a free adjutant is
		// passed on; busy ones only show a message.
		if(adjutant_id == 0)
		{
			transform.parent.parent.GetComponent<AttackEntryAdjutantSelectPopup>().SelectAdjutant(0);
			SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
		}
		else
		{
			if(action_state == 0)
			{
				transform.parent.parent.GetComponent<AttackEntryAdjutantSelectPopup>().SelectAdjutant(adjutant_id);
				SoundManager.Instance.PlayUISound("일반 버튼 선택 효과음_Take");
			}
			else if(action_state == 1)
			{
				UIManager.Instance.ShowInstantMessage("휴식중인 부관입니다.", 3);
			}
			else
			{
				UIManager.Instance.ShowInstantMessage("임무중인 부관입니다.", 3);
			}
		}
	}

	public void OnClickAdjutant()
	{
		// Only a real adjutant opens the info popup.
		if(adjutant_id > 0)
		{
			GameObject infoPopupObject = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantInfoPopup", true);
			
			if(infoPopupObject != null)
			{
				infoPopupObject.SetActive(true);
				AdjutantInfoPopup infoPopup = infoPopupObject.GetComponent<AdjutantInfoPopup>();
				infoPopup.Init(null, adjutant_id, true);
			}
		}
	}

	void Update()
	{
		// Runs only while the countdown is visible and a completion time is set; the check against
		// lastupdatetime limits the work to once per second.
		if(timerContainer.activeSelf && action_complete_time > 0)
		{
			if(lastupdatetime == 0 || lastupdatetime + 1 <= Time.time)
			{
				lastupdatetime = Time.time;
				
				// Remaining time is the completion timestamp, converted by GameUtils, minus local
				// now, truncated to whole seconds.
				TimeSpan ts = GameUtils.ToDateTime(action_complete_time) - System.DateTime.Now;
				int leftSeconds = (int)System.Math.Truncate(ts.TotalSeconds);
				
				// Once the time has passed, the row switches locally to the same free state Init
				// sets for action_state 0. Zeroing action_complete_time stops further updates.
				if(leftSeconds < 0)
				{
					leftSeconds = 0;
					action_complete_time = 0;
					action_state = 0;
					spSelect.spriteName = "attackselect_bnt1";
					btnSelect.normalSprite = "attackselect_bnt1";
					btnSelect.hoverSprite = "attackselect_bnt2";
					btnSelect.pressedSprite = "attackselect_bnt2";
					btnSelectLabel.gameObject.SetActive(true);
					btnSelectLabel.text = "선택";
					btnSelectStatusBg.gameObject.SetActive(false);
					timerContainer.SetActive(false);
				}
				else
				{
					// Splits the seconds into parts: 3725 gives hour 1, min 2, sec 5, shown as
					// 01:02:05. 125 gives 0, 2, 5, hides the hour and shifts the container by
					// containerShiftUnder3600. The y position is kept as it was.
					int hour = leftSeconds / 60 / 60;
					int sec = leftSeconds % 60;
					int min = leftSeconds % 3600 / 60;
					int prevxpos = (int)timerContainer.transform.localPosition.y;
					
					if(hour > 0)
					{
						timerContainer.transform.localPosition = new Vector3(0, prevxpos, 0);
						lbTime.gameObject.SetActive(true);
						lbTimeColon.gameObject.SetActive(true);
						lbMinute.gameObject.SetActive(true);
						lbMinuteColon.gameObject.SetActive(true);
						lbTime.text = string.Format("{0:00}", hour);
						lbMinute.text = string.Format("{0:00}", min);
						lbSecond.text = string.Format("{0:00}", sec);
					}
					else if(min > 0)
					{
						timerContainer.transform.localPosition = new Vector3(containerShiftUnder3600, prevxpos, 0);
						lbTime.gameObject.SetActive(false);
						lbTimeColon.gameObject.SetActive(false);
						lbMinute.gameObject.SetActive(true);
						lbMinuteColon.gameObject.SetActive(true);
						lbTime.text = string.Empty;
						lbMinute.text = string.Format("{0:00}", min);
						lbSecond.text = string.Format("{0:00}", sec);
					}
					else
					{
						timerContainer.transform.localPosition = new Vector3(containerShiftUnder60, prevxpos, 0);
						lbTime.gameObject.SetActive(false);
						lbTimeColon.gameObject.SetActive(false);
						lbMinute.gameObject.SetActive(false);
						lbMinuteColon.gameObject.SetActive(false);
						lbTime.text = string.Empty;
						lbMinute.text = string.Empty;
						lbSecond.text = string.Format("{0:00}", sec);
					}
				}
			}
		}
	}
}
