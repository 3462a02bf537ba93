/*
 * Modal popup showing one adjutant's profile, level and experience, its default and three extra
 * skillcards, and the combined effect of those cards. Init chooses the data source, sets the panel
 * depth, opens the front page and calls Refresh. Refresh copies the slot data into fields that the
 * click handlers read later. Clicking a filled slot opens the skillcard info popup. Clicking an
 * open empty slot asks for confirmation, then opens the skillcard list in select mode for that
 * slot; if the shop is open, it closes the shop first. AccumulateSkillEffect merges the effects of
 * all four cards by effect type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdjutantInfoPopup : PopupModal
{
	public UIPanel panel;
	public GameObject objFrontPage;
	public GameObject objBackPage;

	public UISprite spImage;
	public UILabel lbTitleLabel;
	public UILabel lbInfoLabel;
	public UILabel lbAgeLabel;
	public UILabel lbWeightLabel;
	public UILabel lbTallLabel;
	public UILabel lbRaceLabel;
	public UILabel lbProfessionLabel;
	public UILabel lbEffectDesc;
	public UILabel lbDescLabel;

	public Transform trExpBarFill;
	public UILabel lbExpBarLabel;
	public UILabel lbExpBarExp;
	
	/// <summary>
	/// Default card id, level and professional type are cached by Refresh for the click handlers
	/// and the effect sums.
	/// </summary>
	public AdjutantSkillcardIcon defaultSkillcard;
	int adjutantid;
	int default_skillcardid;
	int adjutant_level;
	int adjutant_professional_type;

	public AdjutantSkillcardIcon addSkillcard1;
	public AdjutantSkillcardIcon addSkillcard2;
	public AdjutantSkillcardIcon addSkillcard3;
	/// <summary>
	/// Per-slot number, id and class, copied from user data in Refresh; an id of 0 means the slot
	/// is empty.
	/// </summary>
	int additional_skillcardno1;
	int additional_skillcardno2;
	int additional_skillcardno3;
	int additional_skillcardid1;
	int additional_skillcardid2;
	int additional_skillcardid3;
	int additional_skillcardclass1;
	int additional_skillcardclass2;
	int additional_skillcardclass3;

	public AdjutantSkillcardEmptySlot emptySlot1;
	public AdjutantSkillcardEmptySlot emptySlot2;
	public AdjutantSkillcardEmptySlot emptySlot3;

	/// <summary>
	/// Slot and role remembered when the equip confirmation opens, so OnClickAddSkillOk can pass
	/// them to the skillcard list.
	/// </summary>
	int temp_selection_slot;
	char temp_selection_role = ' ';

	/// <summary>
	/// When true, filled slots open in "showonly" mode and empty slots do not start equipping.
	/// </summary>
	bool show_only;

	/// <summary>
	/// Adjutant data to display; when the caller passes none, the current user's own data is used.
	/// </summary>
	Dictionary<int, UserAdjutantData> adjutantsData;
	Dictionary<int, UserAdjutantSkillcardData> adjutantSkillcardsData;
	bool isShowFront = true;

	public void Init(PopupFullscreen _popupFullscreen, int _adjutantid, bool _show_only, Dictionary<int, UserAdjutantData> _adjutantsData = null, Dictionary<int, UserAdjutantSkillcardData> _adjutantSkillcardsData = null)
	{
		InitModal(_popupFullscreen);

		adjutantid = _adjutantid;
		show_only = _show_only;
		adjutantsData = _adjutantsData;
		adjutantSkillcardsData = _adjutantSkillcardsData;
		// The fallback depends only on adjutantsData being null; a skillcard dictionary passed
		// alone is then replaced as well.
		if (adjutantsData == null)
		{
			adjutantsData = GenericSingleton<UserInfo>.Instance.adjutantsData;
			adjutantSkillcardsData = GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData;
		}
		
		// Depth 335 instead of 235 when the shop popup is active, so this popup draws above it.
		GameObject shopPopup = UIManager.Instance.GetInstantPanelPopup ("UI", "PopupShop", false);
		if (shopPopup != null && shopPopup.activeSelf)
		{
			panel.depth = 335;
		} else
		{
			panel.depth = 235;
		}

		isShowFront = true;
		objFrontPage.SetActive(true);
		objBackPage.SetActive(false);
		lbInfoLabel.text = "스토리";

		UIManager.Instance.sceneBase.SetTutorialCondition ("adjutantinfofront", "true");

		Refresh();

		// An already visible popup is hidden and marked for reopening; otherwise it is shown.
		if (IsShow ()) 
		{
			Hide ();
			SetReopen();
		} else 
		{
			Show ();	
		}
	}

	/// <summary>
	/// Fills every label and slot from the static adjutant info and the user's data. It does
	/// nothing unless the id is positive and present in both, and cached fields then keep earlier
	/// values.
	/// </summary>
	public void Refresh()
	{
		if (adjutantid > 0 && GameManager.Instance.adjutantInfos.ContainsKey(adjutantid))
		{
			AdjutantInfo adjutantInfo = GameManager.Instance.adjutantInfos[adjutantid];

			if (adjutantsData.ContainsKey(adjutantid))
			{
				UserAdjutantData userdata = adjutantsData[adjutantid];

				lbTitleLabel.text = adjutantInfo.name + " " + "[60e5f5]Lv." + userdata.levelno + "[-]";
				// The {0:000} format pads the id to three digits: id 7 gives "commander_allch007".
				spImage.spriteName = string.Format("commander_allch{0:000}", adjutantid);
				ResourceManager.Instance.SetSpriteAtlas("CommonAdjutantAtlas", spImage, false);
				
				lbAgeLabel.text = string.Format("[869fa3]나이:[-] [bebebe]{0}세[-]", adjutantInfo.age);
				lbWeightLabel.text = string.Format("[869fa3]몸무게:[-] [bebebe]{0}Kg[-]", adjutantInfo.weight);
				lbTallLabel.text = string.Format("[869fa3]키:[-] [bebebe]{0}cm[-]", adjutantInfo.tall);
				lbRaceLabel.text = string.Format("[869fa3]종족:[-] [bebebe]{0}[-]", adjutantInfo.race);
				lbProfessionLabel.text = string.Format("[869fa3]직업:[-] [bebebe]{0}[-]", adjutantInfo.profession);
				
				additional_skillcardno1 = userdata.additional_skillcardno1;
				additional_skillcardno2 = userdata.additional_skillcardno2;
				additional_skillcardno3 = userdata.additional_skillcardno3;

				additional_skillcardid1 = userdata.additional_skillcardid1;
				additional_skillcardid2 = userdata.additional_skillcardid2;
				additional_skillcardid3 = userdata.additional_skillcardid3;
				additional_skillcardclass1 = userdata.additional_skillcardclass1;
				additional_skillcardclass2 = userdata.additional_skillcardclass2;
				additional_skillcardclass3 = userdata.additional_skillcardclass3;

				default_skillcardid = adjutantInfo.default_skillcard;
				adjutant_level = userdata.levelno;
				adjutant_professional_type = adjutantInfo.professional_type;


				// Three parallel lists indexed alike: one entry per distinct effect type, with its
				// summed value and display text.
				List<int> total_effecttypes = new List<int>();
				List<float> total_effectvalues = new List<float>();
				List<string> total_effecttexts = new List<string>();

				// The default card always counts as class 1; empty extra slots have id 0 and are
				// skipped inside AccumulateSkillEffect.
				AccumulateSkillEffect(total_effecttypes, total_effectvalues, total_effecttexts, default_skillcardid, 1, adjutant_level, adjutant_professional_type);
				AccumulateSkillEffect(total_effecttypes, total_effectvalues, total_effecttexts, additional_skillcardid1, additional_skillcardclass1, adjutant_level, adjutant_professional_type);
				AccumulateSkillEffect(total_effecttypes, total_effectvalues, total_effecttexts, additional_skillcardid2, additional_skillcardclass2, adjutant_level, adjutant_professional_type);
				AccumulateSkillEffect(total_effecttypes, total_effectvalues, total_effecttexts, additional_skillcardid3, additional_skillcardclass3, adjutant_level, adjutant_professional_type);

				lbEffectDesc.text = string.Empty;
				// One line per distinct effect type, so two cards of the same type produce a
				// single combined line.
				for (int i = 0, max = total_effecttypes.Count; i < max; ++i)
				{
					lbEffectDesc.text += total_effecttexts[i] + "\n";
				}

				lbDescLabel.text = "[818e90]" + adjutantInfo.desc + "[-]";

				// With exp 250 and expmax 1000 the bar's x scale is 0.25 and the label reads 250 /
				// 1,000; an expmax of 0 or below shows a full bar and MAX.
				if (userdata.expmax > 0)
				{
					trExpBarFill.localScale = new Vector3(((float)userdata.exp / (float)userdata.expmax), 1f, 1f);
					lbExpBarExp.text = string.Format("[7eebf8]{0:#,##0}[-] / {1:#,##0}", userdata.exp, userdata.expmax);
				} else
				{
					trExpBarFill.localScale = new Vector3(1f, 1f, 1f);
					lbExpBarExp.text = "[7eebf8]MAX[-]";
				}
				lbExpBarLabel.text = "경험치 : ";

				defaultSkillcard.Init(adjutantInfo.default_skillcard, 1, userdata.levelno, adjutant_professional_type);
				addSkillcard1.Init(userdata.additional_skillcardid1, userdata.additional_skillcardclass1, userdata.levelno, adjutant_professional_type);
				addSkillcard2.Init(userdata.additional_skillcardid2, userdata.additional_skillcardclass2, userdata.levelno, adjutant_professional_type);
				addSkillcard3.Init(userdata.additional_skillcardid3, userdata.additional_skillcardclass3, userdata.levelno, adjutant_professional_type);

				// An empty slot shows its required role; slot 2 is shown locked below level 5 and
				// slot 3 below level 10, the same thresholds OnClickAddSkill enforces, while slot
				// 1 is never locked.
				if (userdata.additional_skillcardid1 > 0)
				{
					emptySlot1.gameObject.SetActive(false);
				} else
				{
					emptySlot1.gameObject.SetActive(true);
					emptySlot1.Init(adjutantInfo.additional_skillcard_role1, false);
				}

				if (userdata.additional_skillcardid2 > 0)
				{
					emptySlot2.gameObject.SetActive(false);
				} else
				{
					emptySlot2.gameObject.SetActive(true);
					emptySlot2.Init(adjutantInfo.additional_skillcard_role2, adjutant_level < 5 ? true : false);
				}
				
				if (userdata.additional_skillcardid3 > 0)
				{
					emptySlot3.gameObject.SetActive(false);
				} else
				{
					emptySlot3.gameObject.SetActive(true);
					emptySlot3.Init(adjutantInfo.additional_skillcard_role3, adjutant_level < 10 ? true : false);
				}
			}
		}
	}

	/// <summary>
	/// Flips between the front and back page and reports which one is visible through the
	/// "adjutantinfofront" tutorial condition.
	/// </summary>
	public void TogglePage()
	{
		isShowFront = !isShowFront;
		objFrontPage.SetActive(isShowFront);
		objBackPage.SetActive(!isShowFront);
		if (isShowFront)
		{
			UIManager.Instance.sceneBase.SetTutorialCondition ("adjutantinfofront", "true");
		} else
		{
			UIManager.Instance.sceneBase.SetTutorialCondition ("adjutantinfofront", "false");
		}
	}

	public void OnClickDefaultSkill()
	{
		GameObject adjutantSkillcardInfoPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardInfoPopup", true);
		if (adjutantSkillcardInfoPopup != null)
		{
			adjutantSkillcardInfoPopup.SetActive(true);
			// The default card opens with card number 0, slot 0 and mode "show", even when
			// show_only is set.
			adjutantSkillcardInfoPopup.GetComponent<AdjutantSkillcardInfoPopup>().Init(0, default_skillcardid, 1, adjutantid, 0, adjutant_level, adjutant_professional_type, "show");
		}
	}
	
	public void OnClickAddSkill1()
	{
		OnClickAddSkill(1);
	}
	
	public void OnClickAddSkill2()
	{
		OnClickAddSkill(2);
	}
	
	public void OnClickAddSkill3()
	{
		OnClickAddSkill(3);
	}

	/// <summary>
	/// Handles a tap on extra slot 1, 2 or 3: a filled slot opens the card's info, an empty one
	/// starts equipping. Any other slot number reads as empty with a blank role and no level
	/// requirement.
	/// </summary>
	public void OnClickAddSkill(int _slot)
	{
		UIManager.Instance.sceneBase.SetTutorialEvent ("clickadjutantskillcardslot", null);
		int skillcardid = 0;
		int skillcardclass = 0;
		int skillcardno = 0;
		if (_slot == 1)
		{
			skillcardid = additional_skillcardid1;
			skillcardclass = additional_skillcardclass1;
			skillcardno = additional_skillcardno1;
		} else if (_slot == 2)
		{
			skillcardid = additional_skillcardid2;
			skillcardclass = additional_skillcardclass2;
			skillcardno = additional_skillcardno2;
		} else if (_slot == 3)
		{
			skillcardid = additional_skillcardid3;
			skillcardclass = additional_skillcardclass3;
			skillcardno = additional_skillcardno3;
		}

		// A positive id marks the slot as filled; its number, id and class come from the values
		// cached by Refresh.
		if (skillcardid > 0)
		{
			GameObject adjutantSkillcardInfoPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardInfoPopup", true);
			if (adjutantSkillcardInfoPopup != null)
			{
				adjutantSkillcardInfoPopup.SetActive(true);
				adjutantSkillcardInfoPopup.GetComponent<AdjutantSkillcardInfoPopup>().Init(skillcardno, skillcardid, skillcardclass, adjutantid, _slot, adjutant_level, adjutant_professional_type, show_only ? "showonly" : "show");
			}
		} else if (!show_only && adjutantid > 0 && GameManager.Instance.adjutantInfos.ContainsKey(adjutantid))
		{
			AdjutantInfo adjutantInfo = GameManager.Instance.adjutantInfos[adjutantid];

			char role = ' ';
			int requiredlevel = 0;
			if (_slot == 1)
			{
				role = adjutantInfo.additional_skillcard_role1;
				requiredlevel = 0;
			} else if (_slot == 2)
			{
				role = adjutantInfo.additional_skillcard_role2;
				requiredlevel = 5;
			} else if (_slot == 3)
			{
				role = adjutantInfo.additional_skillcard_role3;
				requiredlevel = 10;
			}

			// For example, a level 4 adjutant tapping slot 2 only gets a message that it opens at
			// level 5.
			if (adjutant_level < requiredlevel)
			{
				GameObject confirmPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopup", true);
				if (confirmPopup != null)
				{
					confirmPopup.GetComponent<ConfirmPopup>().Init(null, null, string.Format("부관 레벨[b]{0}[/b]에서 개방됩니다.", requiredlevel));
					confirmPopup.SetActive(true);
				}
			} else
			{
				GameObject okCccelPopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if (okCccelPopup != null)
				{
					string confirmText = string.Empty;
					if (role == 'A')
					{
						confirmText = "[d49494]액티브[-] 스킬 카드를 장착할 수 있습니다.\n지금 장착하시겠습니까?";
					} else if (role == 'P')
					{
						confirmText = "[74a1b0]패시브[-] 스킬 카드를 장착할 수 있습니다.\n지금 장착하시겠습니까?";
					} else if (role == 'I')
					{
						confirmText = "[479e6c]내정[-] 스킬 카드를 장착할 수 있습니다.\n지금 장착하시겠습니까?";
					}
					// Stored before the confirmation opens because the OK callback is given only a
					// method name on this object, with no arguments.
					temp_selection_slot = _slot;
					temp_selection_role = role;
					okCccelPopup.SetActive(true);
					okCccelPopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickAddSkillOk", null, confirmText);
				}
			}
		}
	}

	/// <summary>
	/// Runs after the player confirms equipping. If the shop is open, it closes the shop, opens the
	/// adjutant popup and then opens the skillcard list after a short delay. Otherwise it opens the
	/// list at once for the remembered slot and role.
	/// </summary>
	public void OnClickAddSkillOk()
	{
		GameObject shopPopup = UIManager.Instance.GetInstantPanelPopup ("UI", "PopupShop", false);
		if (shopPopup != null && shopPopup.activeSelf)
		{
			shopPopup.GetComponent<PopupShop>().OnClose();

			GameObject popupAdjutant = UIManager.Instance.GetInstantPanelPopup ("UI", "PopupAdjutant", true);
			if (popupAdjutant != null)
			{
				popupAdjutant.SetActive(true);
				popupAdjutant.GetComponent<PopupAdjutant>().Init();
			}
			StartCoroutine(GotoAdjutantSkillCardAdd());
		} else
		{
			GameObject adjutantSkillcardListPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", true);
			if (adjutantSkillcardListPopup != null)
			{
				adjutantSkillcardListPopup.SetActive(true);
				adjutantSkillcardListPopup.GetComponent<AdjutantSkillcardListPopup>().Init("select", adjutantid, temp_selection_slot, temp_selection_role, 0);
			}
		}
	}

	IEnumerator GotoAdjutantSkillCardAdd()
	{
		yield return new WaitForSeconds(0.2f);
		// The shop has just been closed, so depth returns to the value used when no shop is open.
		panel.depth = 235;

		GameObject adjutantSkillcardListPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", true);
		if (adjutantSkillcardListPopup != null)
		{
			adjutantSkillcardListPopup.SetActive(true);
			adjutantSkillcardListPopup.GetComponent<AdjutantSkillcardListPopup>().Init("select", adjutantid, temp_selection_slot, temp_selection_role, 0);
		}
	}

	/// <summary>
	/// Adds one card's effect into the running totals, merging cards that share an effect type. For
	/// example, base_effect 2 and level_factor 0.5 at level 10 add 7; a second card of that type
	/// adding 3 makes 10, which is cut to an effect_max of 8. The text then shows the total with at
	/// most one decimal, so 7.5 shows as "7.5" and 8 as "8".
	/// </summary>
	public void AccumulateSkillEffect(List<int> _effecttypes, List<float> _effectvalues, List<string> _effecttexts, int _skillcard_id, int _skillcard_class, int _adjutant_level, int _adjutant_professional_type)
	{
		// Skips empty slots (id 0), a class of 0 or below, a level of 0 or below, and ids unknown
		// to the game data.
		if (_skillcard_id > 0 && _skillcard_class > 0 && _adjutant_level > 0 && GameManager.Instance.adjutantSkillcardInfos.ContainsKey(_skillcard_id))
		{
			AdjutantSkillcardInfo adjutantSkillcardInfo = GameManager.Instance.adjutantSkillcardInfos[_skillcard_id];
			AdjutantSkillcardClassInfo adjutantSkillcardClassInfo = adjutantSkillcardInfo.adjutantSkillcardClassInfos[_skillcard_class];
			
			int effect_index = _effecttypes.Count;
			for (int i = 0, max = _effecttypes.Count; i < max; ++i)
			{
				if (_effecttypes[i] == adjutantSkillcardInfo.effect_type)
				{
					effect_index = i;
					break;
				}
			}
			
			// A new effect type is added with value 0 and empty text, keeping the three lists the
			// same length.
			if (effect_index == _effecttypes.Count)
			{
				_effecttypes.Add(adjutantSkillcardInfo.effect_type);
				_effectvalues.Add(0f);
				_effecttexts.Add(string.Empty);
			}
			
			// Without effect type info the entry keeps value 0 and empty text, which becomes an
			// empty line in the effect description.
			if (GameManager.Instance.adjutantSkillcardEffectTypeInfos.ContainsKey(adjutantSkillcardInfo.effect_type))
			{
				AdjutantSkillcardEffectTypeInfo aesInfo = GameManager.Instance.adjutantSkillcardEffectTypeInfos[adjutantSkillcardInfo.effect_type];
				// Professional values apply only when the card names a professional type above 0
				// that equals the adjutant's.
				if (adjutantSkillcardInfo.adjutant_professional_type > 0 && adjutantSkillcardInfo.adjutant_professional_type == _adjutant_professional_type)
				{
					_effectvalues[effect_index] += adjutantSkillcardClassInfo.professional_base_effect + adjutantSkillcardClassInfo.professional_level_factor * _adjutant_level;
				} else
				{
					_effectvalues[effect_index] += adjutantSkillcardClassInfo.base_effect + adjutantSkillcardClassInfo.level_factor * _adjutant_level;
				}
				
				// The cap applies to the running total, so later cards of the same type cannot
				// push it past effect_max.
				if (_effectvalues[effect_index] > aesInfo.effect_max)
				{
					_effectvalues[effect_index] = aesInfo.effect_max;
				}
				
				// effect_text2 is used as the format string, and the coloured total is inserted at
				// its {0}.
				_effecttexts[effect_index] = string.Format("[7f7f7f]" + aesInfo.effect_text2 + "[-]", string.Format("[7ba3ac]{0:#0.#}[-]", _effectvalues[effect_index]));
			}
		}
	}
}
