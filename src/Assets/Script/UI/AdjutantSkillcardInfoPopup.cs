/*
 * Shows one skill card's details in a popup and turns its buttons into the action that the
 * caller's mode allows: sell, equip, pick for enhance or composite, enhance an equipped card,
 * unequip, or just close. Init must run first. It stores the card and both adjutants in fields and
 * sets method1 and method2, which OnClickBtn1 and OnClickBtn2 read to decide what a click does.
 * Sell and unequip go through a confirm popup that calls back by method name, and the callback
 * sends the request to the game server. A tutorial condition is set true in Init and false on
 * disable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdjutantSkillcardInfoPopup : MonoBehaviour {
	public AdjutantSkillcard adjutantSkillcard;

	public UILabel lbRoleLabel;
	public UILabel lbNameBig;
	public UILabel lbDesc;
	
	public UIButton btn1;
	public UILabel lbBtn1;

	public UIButton btn2;
	public UILabel lbBtn2;

	public UISprite spToolTip;
	public UILabel lbToolTipLabel;

	/// <summary>
	/// Mode set by Init's caller. The values checked below are show, showonly, showall, gather,
	/// select, enhance and composite.
	/// </summary>
	private string cate = string.Empty;		// show, showall, select, gather
	private int skillcard_no = 0;
	private int skillcard_id = 0;
	private int skillcard_class = 0;
	/// <summary>
	/// These fields describe the adjutant already holding this card, and the code treats an id
	/// above 0 as equipped.
	/// </summary>
	private int equipped_adjutant_id = 0;		// 스킬카드가 장착되어 있는 부관.
	private int equipped_adjutant_slot = 0;
	private int equipped_adjutant_level = 0;
	private int equipped_adjutant_professional_type = 0;
	/// <summary>
	/// These fields describe the adjutant the card would be equipped to in select mode.
	/// </summary>
	private int selected_adjutant_id = 0;		// 선택된 부관.
	private int selected_adjutant_slot = 0;
	private int selected_adjutant_level = 0;
	private char role_type = ' ';

	/// <summary>
	/// Action keys that Init picks and the click handlers dispatch on; an empty string makes a
	/// click just close the popup.
	/// </summary>
	private string method1 = string.Empty;
	private string method2 = string.Empty;

	/// <summary>
	/// Time.time when the tooltip opened; 0 means no tooltip is waiting to close.
	/// </summary>
	private float tooltipTimer = 0f;

	private Dictionary<int,UserAdjutantSkillcardData> adjutantSkillcardData;

	/// <summary>
	/// All arguments are stored before the card lookup. If the card id is missing from GameManager,
	/// the fields still update, but the labels, buttons and methods keep what an earlier Init set.
	/// </summary>
	public void Init(int _skillcard_no, int _skillcard_id, int _skillcard_class, int _equipped_adjutant_id, int _equipped_adjutant_slot, int _equipped_adjutant_level, 
		int _equipped_adjutant_professional_type,string _cate, int _selected_adjutant_id = 0, int _selected_adjutant_slot = 0, int _selected_adjutant_level = 0)
	{
		skillcard_no = _skillcard_no;
		skillcard_id = _skillcard_id;
		skillcard_class = _skillcard_class;
		equipped_adjutant_id = _equipped_adjutant_id;
		equipped_adjutant_slot = _equipped_adjutant_slot;
		equipped_adjutant_level = _equipped_adjutant_level;
		equipped_adjutant_professional_type = _equipped_adjutant_professional_type;
		cate = _cate;
		selected_adjutant_id = _selected_adjutant_id;
		selected_adjutant_slot = _selected_adjutant_slot;
		selected_adjutant_level = _selected_adjutant_level;

		// 튜토리얼 컨디션 업데이트.
		UIManager.Instance.sceneBase.SetTutorialCondition("skillcardinfopopup", "true");
		

		if (GameManager.Instance.adjutantSkillcardInfos.ContainsKey(_skillcard_id))
		{
			// 정보.
			AdjutantSkillcardInfo skillcardInfo = GameManager.Instance.adjutantSkillcardInfos[_skillcard_id];
			AdjutantSkillcardClassInfo classInfo = skillcardInfo.adjutantSkillcardClassInfos[_skillcard_class];

            // Third format argument of the description; it stays 0 when the effect type has no
            // entry.
            int skillMaxLevel = 0;
            if (GameManager.Instance.adjutantSkillcardEffectTypeInfos.ContainsKey(skillcardInfo.effect_type))
            {
                AdjutantSkillcardEffectTypeInfo effectTypeInfo = GameManager.Instance.adjutantSkillcardEffectTypeInfos[skillcardInfo.effect_type];
                skillMaxLevel = effectTypeInfo.effect_max;
            }


            // Only an equipped card in a show mode draws level-scaled effect text. Every other
            // case passes level 0, so the card shows its generic text.
            if (equipped_adjutant_id > 0 && (cate == "show" || cate == "showonly"))
            {
                // 이미 장착한 스킬카드인 경우는 카드 이미지에 부관정보를 적용한다.
                adjutantSkillcard.Init(_skillcard_id, _skillcard_class, _equipped_adjutant_level,_equipped_adjutant_professional_type);
            }
            else
            {
                // 장착하지 않은 스킬카드는 부관정보는 적용하지 않는다.
                adjutantSkillcard.Init(_skillcard_id, _skillcard_class, 0, 0);
            }            

			// The description template receives base_effect, level_factor and the max level as
			// arguments 0, 1 and 2.
			string desc = string.Format(skillcardInfo.desc, classInfo.base_effect, classInfo.level_factor, skillMaxLevel);
			if (skillcardInfo.role_type == 'A')
			{
				lbRoleLabel.text = "액티브 타입";
			}
			else if (skillcardInfo.role_type == 'I')
			{
				lbRoleLabel.text = "내정 타입";
			}
			else if (skillcardInfo.role_type == 'P')
			{
				lbRoleLabel.text = "패시브 타입";
			}

			role_type = skillcardInfo.role_type;
            lbNameBig.text = skillcardInfo.skillcard_name;
			lbDesc.text = "[8f8f8f]" + desc + "[-]";
			spToolTip.gameObject.SetActive(false);

			// The checks run in order, so a basic card (id below 100) gets the single confirm
			// button even in a sell or equip mode.
			if(cate == "gather" || cate == "showonly" || _skillcard_id < 100)	// 기본 카드.
			{
				btn1.gameObject.SetActive(true);
				btn2.gameObject.SetActive(false);
				
				lbBtn1.text = "확인";
				
				method1 = string.Empty;
				method2 = string.Empty;
			}
			else if(cate == "show" || cate == "showall")
			{
				// 장착 상태가 아닌 경우는 판매 / 장착된 경우는 강화/장착 해제
				if(equipped_adjutant_id > 0)
				{
					btn1.gameObject.SetActive(true);
					btn2.gameObject.SetActive(true);
					lbBtn1.text = "강화";
					method1 = "enhance_equipped";
					method2 = "unequip";
				}
				else
				{
					btn1.gameObject.SetActive(true);
					btn2.gameObject.SetActive(false);
					lbBtn1.text = "판매";
					method1 = "sell";

					method2 = string.Empty;
				}
			}
			else if(cate == "select" || cate == "enhance" || cate == "composite")
			{
				// For an equipped card in these modes, both buttons are hidden and no action is
				// set, so nothing can be picked from here.
				if(equipped_adjutant_id > 0)
				{
					btn1.gameObject.SetActive(false);
					btn2.gameObject.SetActive(false);
					method1 = string.Empty;
					method2 = string.Empty;
				}
				else
				{
					btn1.gameObject.SetActive(true);
					btn2.gameObject.SetActive(false);
					if(cate == "select")
					{
						lbBtn1.text = "장착";
					}
					else
					{
						lbBtn1.text = "선택";
					}
					// The mode itself becomes the action key, which OnClickBtn1 matches as select,
					// enhance or composite.
					method1 = cate;
					method2 = string.Empty;
				}
			}

		}
	}

	public void OnClickBtn1()
	{
		if(method1 == "sell")
		{
			// Nothing happens when the card number or class is 0.
			if(skillcard_no > 0 && skillcard_class > 0)
			{
				string sellText = string.Empty;
				// The prompt depends only on the class: 5 or higher uses the top tier, and 1 to 4
				// each have their own tier.
				if(skillcard_class >= 5){
					sellText = "[00ffff]수정 10000[-], [79ff79]가스 10000[-] 및 [ff00ff]반물질 100[-]에 S등급 스킬카드를 판매하시겠습니까?";
				}else if(skillcard_class == 4){
					sellText = "[00ffff]수정 5000[-], [79ff79]가스 5000[-] 및 [ff00ff]반물질 50[-]에 A등급 스킬카드를 판매하시겠습니까?";
				}else if(skillcard_class == 3){
					sellText = "[00ffff]수정 1000[-], [79ff79]가스 1000[-]에 B등급 스킬카드를 판매하시겠습니까?";
				}else if(skillcard_class == 2){
					sellText = "[00ffff]수정 500[-], [79ff79]가스 500[-]에 C등급 스킬카드를 판매하시겠습니까?";
				}else if(skillcard_class == 1){
					sellText = "[00ffff]수정 200[-], [79ff79]가스 200[-]에 D등급 스킬카드를 판매하시겠습니까?";
				}
				
				GameObject goCheck = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if(goCheck != null){
					// The confirm popup calls back into this object by the method name
					// OnClickSellCardOk.
					goCheck.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickSellCardOk", null, sellText); // delegate 안씀.
					goCheck.SetActive(true);
				}
			}
		}
		else if(method1 == "select")
		{
			if(skillcard_id > 0 && skillcard_class > 0)
			{
				AdjutantSkillcardInfo skillcardInfo = GameManager.Instance.adjutantSkillcardInfos[skillcard_id];
				AdjutantSkillcardClassInfo classInfo = skillcardInfo.adjutantSkillcardClassInfos[skillcard_class];
				// selected_adjutant_id must be a key of the user's adjutant data, because it is
				// read without a check.
				UserAdjutantData selectedAdjutant = GenericSingleton<UserInfo>.Instance.adjutantsData[selected_adjutant_id];

				int fixedAdjutantId = skillcardInfo.fixed_adjutant;

				// The duplicate check applies to active cards only. If the adjutant's additional
				// slots 1 to 3 already include this card id, a message is shown and nothing is
				// sent.
				if( skillcardInfo.role_type == 'A' ){
					if( selectedAdjutant.additional_skillcardid1 == skillcard_id ||
					   selectedAdjutant.additional_skillcardid2 == skillcard_id ||
					   selectedAdjutant.additional_skillcardid3 == skillcard_id )
					{
						UIManager.Instance.ShowInstantMessage("같은 종류의 액티브 스킬은 하나만 장착할 수 있습니다.", 2);
						return;
					}
				}

				// The checks run in order: the card's fixed adjutant first, then the required
				// level. The request is sent only when both pass.
				if (fixedAdjutantId > 0 && fixedAdjutantId != selected_adjutant_id)
				{
					string message = string.Format("이 스킬카드는 [00ff00]{0}[-] 전용 스킬입니다.",GameManager.Instance.adjutantInfos[fixedAdjutantId].name);
					UIManager.Instance.ShowInstantMessage(message, 2);
				}
				else if(selected_adjutant_level < skillcardInfo.adjutant_required_level)
				{
					UIManager.Instance.ShowInstantMessage("부관의 레벨이 요구조건에 미달합니다.", 2);
				}
				else
				{
					// If the card number, adjutant id or slot is zero, nothing is sent and this
					// popup stays open.
					if (skillcard_no > 0 && selected_adjutant_id > 0 && selected_adjutant_slot > 0)
					{
						WWWForm form = new WWWForm();
						form.AddField("skillcardno", skillcard_no);
						form.AddField("adjutantid", selected_adjutant_id);
						form.AddField("adjutantslot", selected_adjutant_slot);

						NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "equip_skillcard", form, true);

						// 해당 부관에 스킬카드 등록창 닫기.
						GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", false);
						if (obj != null && obj.activeInHierarchy)
						{
							obj.SetActive(false);
						}
						
						// 스킬카드정보창 닫기.
						this.gameObject.SetActive(false);
					}
				}		
			}			
		}
		else if(method1 == "enhance" || method1 == "composite")
		{
			// 강화/복합창을 열어준다.
			GameObject objPopupShop = UIManager.Instance.GetInstantPanelPopup("UI", "PopupShop", false);
			// When the shop popup is open, the flow leaves it: the shop closes, the adjutant popup
			// opens, and the coroutine selects the card in the list popup after a short delay.
			// Otherwise the open list popup selects the card directly.
			if(objPopupShop != null && objPopupShop.activeSelf) {
				objPopupShop.GetComponent<PopupShop>().OnClose();

                GameObject objPopupAdjutant = UIManager.Instance.GetInstantPanelPopup("UI", "PopupAdjutant", true);
                if(objPopupAdjutant != null)
                {
                    objPopupAdjutant.SetActive(true);
                    objPopupAdjutant.GetComponent<PopupAdjutant>().Init();
                }
                StartCoroutine(GotoAdjutantSkillCardAdd());
			}else{
				GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", false);
				if (obj != null && obj.activeInHierarchy)
				{
					obj.GetComponent<AdjutantSkillcardListPopup>().SetSelectedCard(skillcard_no);
				}
			}
            
            //창 닫기
            this.gameObject.SetActive(false);
		}
		else if(method1 == "enhance_equipped")
		{
			// 스킬카드 강화하기 창 열기.
			GameObject obj = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", true);
			if (obj != null)
			{
                obj.SetActive(true);
				AdjutantSkillcardListPopup adjutantSkillcardListPopup = obj.GetComponent<AdjutantSkillcardListPopup>();
				adjutantSkillcardListPopup.Init("enhance", 0, 0, ' ', skillcard_no);
			}
			
			// 스킬카드정보창 닫기.
			this.gameObject.SetActive(false);
		}
		else
		{
			// With no action set, as for basic cards or gather mode, the button only closes the
			// popup.
			this.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Runs after the shop has closed and the adjutant popup has opened. The 0.2 second wait comes
    /// before touching the info and list popups, and each is changed only if it is already active.
    /// </summary>
    IEnumerator GotoAdjutantSkillCardAdd()
    {
        yield return new WaitForSeconds(0.2f);
        GameObject objAdjutantInfoPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantInfoPopup", false);
        if (objAdjutantInfoPopup != null && objAdjutantInfoPopup.activeSelf)
        {
            objAdjutantInfoPopup.GetComponent<AdjutantInfoPopup>().panel.depth = 235;
        }

        GameObject objAdjutantSkillcardListPopup = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardListPopup", false);
        if (objAdjutantSkillcardListPopup != null && objAdjutantSkillcardListPopup.activeInHierarchy)
        {
            objAdjutantSkillcardListPopup.GetComponent<AdjutantSkillcardListPopup>().SetSelectedCard(skillcard_no);
        }
    }

	// 스킬카드 판매하기 OK.
	public void OnClickSellCardOk()
	{
		// Only the card number is sent; the price shown in the prompt is not part of the request.
		WWWForm form = new WWWForm();
		form.AddField("skillcardno", skillcard_no);
		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "sell_skillcard", form, true);

		// 스킬카드정보창 닫기.
		this.gameObject.SetActive(false);
	}

	public void OnClickBtn2()
	{
		if(method2 == "unequip")
		{
			if (skillcard_no > 0)
			{
				// Only an equipped card in a show mode sets unequip. This path needs a card number
				// above 0 and goes through a confirm popup that calls OnClickUnequipOk by name.
				GameObject goCheck = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
				if(goCheck != null){
					goCheck.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickUnequipOk", null, "[ff0079][b]5[/b]스타크레딧[-]을 사용하여 스킬 장착을 해제합니다."); // delegate 안씀.
					goCheck.SetActive(true);
				}
			}
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}

	public void OnClickUnequipOk()
	{
		WWWForm form = new WWWForm();
		form.AddField("skillcardno", skillcard_no);
		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "unequip_skillcard", form, true);

		// 스킬카드정보창 닫기.
		this.gameObject.SetActive(false);
	}

	public void OnClickRoleInfo()
	{
		// Each click restarts the four-second countdown that Update checks.
		tooltipTimer = Time.time;
		
		spToolTip.gameObject.SetActive(true);
		
		if (role_type == 'A')
		{
			lbToolTipLabel.text = "[6b979d]액티브 타입[-]\n[999999]액티브 타입의 스킬은 부관에 장착하여 전투에서 실시간으로 사용할 수 있습니다.[-]";
		}
		else if (role_type == 'I')
		{
			lbToolTipLabel.text = "[6b979d]내정 타입[-]\n[999999]내정 타입의 스킬은 어떤 부관에 장착해도 효과가 누적되어 항상 적용됩니다.[-]";
		}
		else if (role_type == 'P')
		{
			lbToolTipLabel.text = "[6b979d]패시브 타입[-]\n[999999]패시브 타입의 스킬은 부관에 장착하여 전투에 참여할 때 버프 효과로 적용됩니다.[-]";
		}
	}

	void Update()
	{
		// Example: if the tooltip opened at Time.time 10, it hides on the first frame after 14,
		// and the timer returns to 0 so this check stays idle.
		if (tooltipTimer > 0 && (tooltipTimer + 4f) < Time.time)
		{
			tooltipTimer = 0;
			spToolTip.gameObject.SetActive(false);
		}
	}

	private void OnDisable()
	{
        // Pairs with the tutorial condition set in Init, and is skipped when SafeInstance is null.
        if (UIManager.SafeInstance != null)
        {
            
            UIManager.SafeInstance.sceneBase.SetTutorialCondition("skillcardinfopopup", "false");
        }
	}
}
