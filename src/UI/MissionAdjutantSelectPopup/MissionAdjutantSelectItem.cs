/*
 * Shows one adjutant row in the mission adjutant selection list and passes the player's choice to
 * the MissionAdjutantSelectPopup two levels up the hierarchy. Init copies the player's adjutant
 * record and the static adjutant info into fields. It then sets the portrait, experience bar and
 * skill-card icons, and makes the select button either active with a success bonus or locked with
 * a resting or on-mission status. While the row is locked, Update refreshes a countdown once a
 * second. When the completion time passes, Update switches the row to the selectable state Init
 * builds for a free adjutant. Because OnClickSelect reads action_state, that reset also unlocks
 * selection.
 */
using UnityEngine;

public class MissionAdjutantSelectItem : MonoBehaviour 
{
	/// <summary>
	/// Row index, used for placement and checked against the adjutant count in Init.
	/// </summary>
	private	int	idx = 0;
	/// <summary>
	/// When this is 0, OnClickSelect sends 0 to the popup instead of an adjutant id.
	/// </summary>
	private	int	adjutant_id = 0;
	private	bool	noselect = false;

	private	UserAdjutantData	userAdjutantData = null;

	private	int	levelno = 0;
	private	int	exp = 0;
	private	int	expmax = 0;
	private	int	action_complete_time = 0;
	/// <summary>
	/// 0 means free, 1 resting, and any other value on a mission, as the status labels in Init
	/// show; Update sets it back to 0 when the countdown ends.
	/// </summary>
	private	int	action_state = 0;
	private	int	additional_skillcardno1 = 0;
	private	int	additional_skillcardno2 = 0;
	private	int	additional_skillcardno3 = 0;
	private	int	additional_skillcardid1 = 0;
	private	int	additional_skillcardid2 = 0;
	private	int	additional_skillcardid3 = 0;
	private	int	additional_skillcardclass1 = 0;
	private	int	additional_skillcardclass2 = 0;
	private	int	additional_skillcardclass3 = 0;
	private	int	default_skillcardid = 0;
	private	int	adjutant_level = 0;
	private	int	adjutant_professional_type = 0;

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
	public UILabel btnSelectBonusLabel;
	public UILabel btnSelectBonusValue;
	public UILabel btnSelectBonusValuePlus;
	public GameObject objAdjutant;
	public GameObject timerContainer;
	public UILabel lbTime;
	public UILabel lbTimeColon;
	public UILabel lbMinute;
	public UILabel lbMinuteColon;
	public UILabel lbSecond;

	/// <summary>
	/// Time.time of the last countdown refresh; 0 forces a refresh on the first Update.
	/// </summary>
	private	float	lastupdatetime = 0;

	/// <summary>
	/// Horizontal timer offsets that Update applies when the hours field, or the hours and minutes
	/// fields, are hidden.
	/// </summary>
	public	int	containerShiftUnder3600 = -20;
	public	int	containerShiftUnder60 = -40;

	public	void	Init(int _idx, int _adjutant_id)
	{
		idx = _idx;
		adjutant_id = _adjutant_id;

		// Rows stack downward 100 units apart from y 130: idx 0 at 130, idx 2 at -70.
		transform.localPosition = new Vector3(0.0f, 130.0f - 100.0f * idx, 0.0f);

		// Nothing is filled in unless idx is within the adjutant count and adjutant_id is
		// positive. The record is looked up by adjutant_id, and the id is then re-read from that
		// record.
		if(idx >= 0 && idx < GenericSingleton<UserInfo>.Instance.adjutantsData.Count && adjutant_id > 0)
		{
			userAdjutantData = GenericSingleton<UserInfo>.Instance.adjutantsData[adjutant_id];

			adjutant_id = userAdjutantData.adjutantid;
			levelno = userAdjutantData.levelno;
			exp = userAdjutantData.exp;
			expmax = userAdjutantData.expmax;
			action_complete_time = userAdjutantData.action_complete_time;
			action_state = userAdjutantData.action_state;
			additional_skillcardno1 = userAdjutantData.additional_skillcardno1;
			additional_skillcardno2 = userAdjutantData.additional_skillcardno2;
			additional_skillcardno3 = userAdjutantData.additional_skillcardno3;
			additional_skillcardid1 = userAdjutantData.additional_skillcardid1;
			additional_skillcardid2 = userAdjutantData.additional_skillcardid2;
			additional_skillcardid3 = userAdjutantData.additional_skillcardid3;
			additional_skillcardclass1 = userAdjutantData.additional_skillcardclass1;
			additional_skillcardclass2 = userAdjutantData.additional_skillcardclass2;
			additional_skillcardclass3 = userAdjutantData.additional_skillcardclass3;
			// The default skill card and professional type stay 0 unless the static adjutant table
			// has this id.
			default_skillcardid = 0;
			adjutant_level = userAdjutantData.levelno;
			adjutant_professional_type = 0;

			spBg.spriteName = "attackselect_pan1";

			objAdjutant.SetActive(true);

			// Without a static info entry for the id, the row keeps its prefab visuals apart from
			// the background and the shown adjutant object.
			if(GameManager.Instance.adjutantInfos.ContainsKey(adjutant_id) == true)
			{
				AdjutantInfo	adjutantinfo = GameManager.Instance.adjutantInfos[adjutant_id];

				default_skillcardid = adjutantinfo.default_skillcard;
				adjutant_professional_type = adjutantinfo.professional_type;

				ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas",spImage,false,1.0f);
				spImage.spriteName = string.Format("result_ch{0:000}", adjutant_id);
				lbName.text = adjutantinfo.name + " [60e5f5]Lv."+levelno+"[-]";
			
				// The bar scales on x by exp over expmax, so 30 of 120 gives 0.25; an expmax of 0
				// shows a full bar instead of dividing by zero.
				if(userAdjutantData.expmax > 0)
				{
					spExpGauge.transform.localScale = new Vector3((float)userAdjutantData.exp/(float)userAdjutantData.expmax, 1.0f, 1.0f);
				}
				else
				{
					spExpGauge.transform.localScale = Vector3.one;
				}

				if(action_state == 0)
				{
					spSelect.spriteName = "attackselect_bnt1";
					btnSelect.normalSprite = "attackselect_bnt1";
					btnSelect.hoverSprite = "attackselect_bnt2";
					btnSelect.pressedSprite = "attackselect_bnt2";
					btnSelectLabel.gameObject.SetActive(true);
					btnSelectLabel.text = "선택";
					btnSelectStatusLabel.gameObject.SetActive(false);
					btnSelectBonusLabel.gameObject.SetActive(true);
					btnSelectBonusValue.gameObject.SetActive(true);

					// Integer division rounds down: level 5 with skill card classes 1, 2 and 0
					// gives 100*(5+10+20+0)/1000 = 3500/1000 = 3 percent.
					int	bonusvalue = 100 * (userAdjutantData.levelno + additional_skillcardclass1 * 10 + additional_skillcardclass2 * 10 + additional_skillcardclass3 * 10) / 1000;

					btnSelectBonusLabel.text = "[a2a2a2]성공률[-]";
					btnSelectBonusValue.text = "[e9dc46]"+bonusvalue+" %[-]";
					btnSelectBonusValuePlus.text = "[e9dc46]+[-]";
					timerContainer.SetActive(false);
				}
				else
				{
					// The locked state uses the same sprite for normal, hover and pressed, so the
					// button shows no press feedback.
					spSelect.spriteName = "attackselect_bnt3";
					btnSelect.normalSprite = "attackselect_bnt3";
					btnSelect.hoverSprite = "attackselect_bnt3";
					btnSelect.pressedSprite = "attackselect_bnt3";
					btnSelectLabel.gameObject.SetActive(false);
					btnSelectStatusLabel.gameObject.SetActive(true);
					btnSelectBonusLabel.gameObject.SetActive(false);
					btnSelectBonusValue.gameObject.SetActive(false);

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

				if(GameManager.Instance.adjutantSkillcardInfos.ContainsKey(default_skillcardid) == true)
				{
					AdjutantSkillcardInfo	info = GameManager.Instance.adjutantSkillcardInfos[default_skillcardid];
					
					if(info.role_type == 'A')
					{
						spSkillIconDefault.spriteName = "icon_skillcardicon_a2";
					}
					else if(info.role_type == 'I')
					{
						spSkillIconDefault.spriteName = "icon_skillcardicon_i2";
					}
					else if(info.role_type == 'P')
					{
						spSkillIconDefault.spriteName = "icon_skillcardicon_p2";
					}
				}

				// A filled extra slot gets full alpha and the sprite suffix 2, and an empty one
				// gets alpha 0.55 and no suffix; a filled role-I slot shows icon_skillcardicon_i2.
				// postfix is reassigned before each slot, so one slot's state never carries into
				// the next.
				string	postfix = string.Empty;

				if(additional_skillcardno1 > 0)
				{
					spSkillIconAdd1.alpha = 1.0f;
					postfix = "2";
				}
				else
				{
					spSkillIconAdd1.alpha = 0.55f;
					postfix = string.Empty;
				}

				if(adjutantinfo.additional_skillcard_role1 == 'A')
				{
					spSkillIconAdd1.spriteName = "icon_skillcardicon_a"+postfix;
				}
				else if(adjutantinfo.additional_skillcard_role1 == 'I')
				{
					spSkillIconAdd1.spriteName = "icon_skillcardicon_i"+postfix;
				}
				else if(adjutantinfo.additional_skillcard_role1 == 'P')
				{
					spSkillIconAdd1.spriteName = "icon_skillcardicon_p"+postfix;
				}

				if(additional_skillcardno2 > 0)
				{
					spSkillIconAdd2.alpha = 1.0f;
					postfix = "2";
				}
				else
				{
					spSkillIconAdd2.alpha = 0.55f;
					postfix = string.Empty;
				}

				if(adjutantinfo.additional_skillcard_role2 == 'A')
				{
					spSkillIconAdd2.spriteName = "icon_skillcardicon_a"+postfix;
				}
				else if(adjutantinfo.additional_skillcard_role2 == 'I')
				{
					spSkillIconAdd2.spriteName = "icon_skillcardicon_i"+postfix;
				}
				else if(adjutantinfo.additional_skillcard_role2 == 'P')
				{
					spSkillIconAdd2.spriteName = "icon_skillcardicon_p"+postfix;
				}

				if(additional_skillcardno3 > 0)
				{
					spSkillIconAdd3.alpha = 1.0f;
					postfix = "2";
				}
				else
				{
					spSkillIconAdd3.alpha = 0.55f;
					postfix = string.Empty;
				}

				if(adjutantinfo.additional_skillcard_role3 == 'A')
				{
					spSkillIconAdd3.spriteName = "icon_skillcardicon_a"+postfix;
				}
				else if(adjutantinfo.additional_skillcard_role3 == 'I')
				{
					spSkillIconAdd3.spriteName = "icon_skillcardicon_i"+postfix;
				}
				else if(adjutantinfo.additional_skillcard_role3 == 'P')
				{
					spSkillIconAdd3.spriteName = "icon_skillcardicon_p"+postfix;
				}
			}
		}
	}

	public	void	OnClickSelect()
	{
		// The popup is found two parents up, so this row must stay at that depth under
		// MissionAdjutantSelectPopup; a resting or on-mission adjutant is not selected and a
		// message is shown instead.
		if(adjutant_id == 0)
		{
			transform.parent.parent.GetComponent<MissionAdjutantSelectPopup>().SelectAdjutant(0);
		}
		else
		{
			if(action_state == 0)
			{
				transform.parent.parent.GetComponent<MissionAdjutantSelectPopup>().SelectAdjutant(adjutant_id);
			}
			else
			{
				if(action_state == 1)
				{
					UIManager.Instance.ShowInstantMessage("휴식중인 부관입니다.", 3);
				}
				else
				{
					UIManager.Instance.ShowInstantMessage("임무중인 부관입니다.", 3);
				}
			}
		}
	}

	public	void	OnClickAdjutant()
	{
		// Opens the adjutant info popup for this row's adjutant; rows with id 0 do nothing.
		if(adjutant_id > 0)
		{
			GameObject	objInfo = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantInfoPopup", true);

			if(objInfo != null)
			{
				objInfo.SetActive(true);

				objInfo.GetComponent<AdjutantInfoPopup>().Init(null, adjutant_id, true, null, null);
			}
		}
	}

	private void Update()
	{
		// Runs only while the timer is visible and a completion time is set, and recomputes at
		// most once per second of Time.time.
		if(timerContainer.activeSelf == true && action_complete_time > 0)
		{
			if(lastupdatetime == 0 || lastupdatetime + 1.0f <= Time.time)
			{
				lastupdatetime = Time.time;
				
				// Seconds remaining until the completion time, measured by the local clock.
				int seconds = (int)(GameUtils.ToDateTime(action_complete_time) - System.DateTime.Now).TotalSeconds;
				
				// Once the time has passed, the row goes back to the same selectable state Init
				// builds for action_state 0, so a change to one copy should be made to the other.
				if(seconds < 0)
				{
					action_complete_time = 0;
					action_state = 0;

					spSelect.spriteName = "attackselect_bnt1";
					btnSelect.normalSprite = "attackselect_bnt1";
					btnSelect.hoverSprite = "attackselect_bnt2";
					btnSelect.pressedSprite = "attackselect_bnt2";
					btnSelectLabel.gameObject.SetActive(true);
					btnSelectLabel.text = "선택";
					btnSelectStatusLabel.gameObject.SetActive(false);
					btnSelectBonusLabel.gameObject.SetActive(true);
					btnSelectBonusValue.gameObject.SetActive(true);

					int	bonusvalue = 100 * (userAdjutantData.levelno + additional_skillcardclass1 * 10 + additional_skillcardclass2 * 10 + additional_skillcardclass3 * 10) / 1000;
					
					btnSelectBonusLabel.text = "[a2a2a2]성공률[-]";
					btnSelectBonusValue.text = "[e9dc46]"+bonusvalue+" %[-]";
					btnSelectBonusValuePlus.text = "[e9dc46]+[-]";
					timerContainer.SetActive(false);
				}
				else
				{
					// 3725 seconds splits into 1 hour, 2 minutes and 5 seconds and shows all three
					// fields; 125 seconds hides the hours and shifts by containerShiftUnder3600;
					// 45 seconds shows seconds only and shifts by containerShiftUnder60.
					int hour = seconds / 3600;
					int minute = (seconds % 3600) / 60;
					int second = seconds % 60;
					// Only x changes; the container's current y is kept.
					int posy = (int)timerContainer.transform.localPosition.y;
					
					if(hour > 0)
					{
						timerContainer.transform.localPosition = new Vector3(0.0f, posy, 0.0f);

						lbTime.gameObject.SetActive(true);
						lbTimeColon.gameObject.SetActive(true);
						lbMinute.gameObject.SetActive(true);
						lbMinuteColon.gameObject.SetActive(true);
						
						lbTime.text = string.Format("{0:00}", hour);
						lbMinute.text = string.Format("{0:00}", minute);
						lbSecond.text = string.Format("{0:00}", second);
					}
					else if(minute > 0)
					{
						timerContainer.transform.localPosition = new Vector3(containerShiftUnder3600, posy, 0.0f);
						
						lbTime.gameObject.SetActive(false);
						lbTimeColon.gameObject.SetActive(false);
						lbMinute.gameObject.SetActive(true);
						lbMinuteColon.gameObject.SetActive(true);
						
						lbTime.text = string.Empty;
						lbMinute.text = string.Format("{0:00}", minute);
						lbSecond.text = string.Format("{0:00}", second);
					}
					else
					{
						timerContainer.transform.localPosition = new Vector3(containerShiftUnder60, posy, 0.0f);
						
						lbTime.gameObject.SetActive(false);
						lbTimeColon.gameObject.SetActive(false);
						lbMinute.gameObject.SetActive(false);
						lbMinuteColon.gameObject.SetActive(false);
						
						lbTime.text = string.Empty;
						lbMinute.text = string.Empty;
						lbSecond.text = string.Format("{0:00}", second);
					}
				}
			}
		}
	}
}
