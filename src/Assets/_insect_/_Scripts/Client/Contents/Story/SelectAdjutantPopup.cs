/*
 * Lets the player pick one of three adjutants in a popup and sends the choice to the game server.
 * Init loads the background atlas and calls ShowAdjutant. ShowAdjutant reads the entry for
 * currentAdjutant from GameManager's adjutant tables and fills in the name, profile text,
 * portrait, skill card, description and role icons. The arrow handlers move currentAdjutant within
 * 1 to 3 and redraw. Confirm opens an OK/Cancel popup, which is given OnClickSetAdjutantConfirm by
 * name to post the chosen id.
 */
using UnityEngine;
using SimpleJSON;

public class SelectAdjutantPopup : MonoBehaviour {				// 부관 선택 팝업

	public UISprite spBgImage;			// 팝업 배경 이미지
	public UILabel lbAdjutantName;		// 부관 이름
	public UILabel lbAdjutantInfo;		// 부관 정보
	public UISprite spAdjutantPortrait;	// 부관 캐릭터 초상화

	public AdjutantSkillcard adjutantSkillcard;		// 부관 스킬카드

	public UILabel lbSkillCardDesc;		// 스킬카드 설명
	public UISprite spSkillIconDefault;	// 스킬 아이콘
	public UISprite spSkillIconAdd1;	// 추가 스킬 1
	public UISprite spSkillIconAdd2;	// 추가 스킬 2
	public UISprite spSkillIconAdd3;	// 추가 스킬 3

	/// <summary>
	/// 1-based index into GameManager.Instance.adjutantInfos, kept within 1 to 3 by the arrow
	/// handlers; it also builds the portrait sprite name and is the id sent to the server.
	/// </summary>
	private int currentAdjutant = 1;


	public void Init() {
		ResourceManager.Instance.SetSpriteAtlas("FullBgAtlas", spBgImage, false, 1f);
		
		ShowAdjutant();
	}

	public void OnClickLeft() {
		currentAdjutant--;
		// The index is clamped rather than wrapped, so pressing left on adjutant 1 stays on 1 and
		// just redraws it.
		if( currentAdjutant < 1 ) currentAdjutant = 1;

		ShowAdjutant();
	}

	public void OnClickRight() {
		currentAdjutant++;
		if( currentAdjutant > 3 ) currentAdjutant = 3;

		ShowAdjutant();
	}


	public void ShowAdjutant() {
		AdjutantInfo info = GameManager.Instance.adjutantInfos[currentAdjutant];

		lbAdjutantName.text = info.name;
		lbAdjutantInfo.text = string.Format("나이: {0}세\n키: {1}cm\n몸무게: {2}Kg\n종족: {3}\n직업: {4}", info.age, info.tall, info.weight, info.race, info.profession);

		// The sprite name follows the index, e.g. adjutant 2 gives "cselect_ch2"; its atlas is
		// assigned at the end of this method.
		spAdjutantPortrait.spriteName = "cselect_ch" + currentAdjutant;

		adjutantSkillcard.Init( info.default_skillcard, 1, 1, info.professional_type );

		// The description and default icon are set only when the card id is in the skill card
		// table; otherwise they keep what the previously shown adjutant set.
		if( GameManager.Instance.adjutantSkillcardInfos.ContainsKey(info.default_skillcard) ) {
			AdjutantSkillcardInfo skillcard = GameManager.Instance.adjutantSkillcardInfos[ info.default_skillcard ];
			AdjutantSkillcardClassInfo skillClass = skillcard.adjutantSkillcardClassInfos[1];

			int effectMax = 0;
			if( GameManager.Instance.adjutantSkillcardEffectTypeInfos.ContainsKey(skillcard.effect_type) ) {
				AdjutantSkillcardEffectTypeInfo effectType = GameManager.Instance.adjutantSkillcardEffectTypeInfos[skillcard.effect_type];
				effectMax = effectType.effect_max;
			}
			// The card's desc is used as a format string: {0} is base_effect and {1} is
			// level_factor from class entry 1, and {2} is effect_max, which stays 0 when the
			// effect type is not in its table.
			lbSkillCardDesc.text = string.Format("[c6c7c8]" + skillcard.desc + "[-]", skillClass.base_effect, skillClass.level_factor, effectMax);

			if(skillcard.role_type == 'A') {
				spSkillIconDefault.spriteName = "icon_skillcardicon_a2";
			}
			else if(skillcard.role_type == 'I') {
				spSkillIconDefault.spriteName = "icon_skillcardicon_i2";
			}
			else if(skillcard.role_type == 'P') {
				spSkillIconDefault.spriteName = "icon_skillcardicon_p2";
			}
		}

		// Each extra slot maps role 'A', 'I' or 'P' to its icon; any other char leaves that sprite
		// as it was.
		if(info.additional_skillcard_role1 == 'A') {
			spSkillIconAdd1.spriteName = "icon_skillcardicon_a2";
		}
		else if(info.additional_skillcard_role1 == 'I') {
			spSkillIconAdd1.spriteName = "icon_skillcardicon_i2";
		}
		else if(info.additional_skillcard_role1 == 'P') {
			spSkillIconAdd1.spriteName = "icon_skillcardicon_p2";
		}

		if(info.additional_skillcard_role2 == 'A') {
			spSkillIconAdd2.spriteName = "icon_skillcardicon_a2";
		}
		else if(info.additional_skillcard_role2 == 'I') {
			spSkillIconAdd2.spriteName = "icon_skillcardicon_i2";
		}
		else if(info.additional_skillcard_role2 == 'P') {
			spSkillIconAdd2.spriteName = "icon_skillcardicon_p2";
		}

		if(info.additional_skillcard_role3 == 'A') {
			spSkillIconAdd3.spriteName = "icon_skillcardicon_a2";
		}
		else if(info.additional_skillcard_role3 == 'I') {
			spSkillIconAdd3.spriteName = "icon_skillcardicon_i2";
		}
		else if(info.additional_skillcard_role3 == 'P') {
			spSkillIconAdd3.spriteName = "icon_skillcardicon_p2";
		}

		ResourceManager.Instance.SetSpriteAtlas("TutorialCharacterAtlas", spAdjutantPortrait, false, 1f);
	}

	public void OnClickConfirm() {
		GameObject okcancelpopup = UIManager.Instance.GetInstantPanelPopup("System", "OKCancelPopup", true);
		if( okcancelpopup != null ) {
			// OnClickSetAdjutantConfirm is passed by name as a string, so renaming that method
			// means changing this call too.
			okcancelpopup.GetComponent<OkCancelPopup>().Init(gameObject, "OnClickSetAdjutantConfirm", null
					, "좌우 화살표를 눌러서 다른 부관을 선택할 수 있습니다.\n현재의 부관으로 확정하시겠습니까?");
			okcancelpopup.SetActive(true);
		}
	}

	public void OnClickSetAdjutantConfirm() {
		WWWForm requestForm = new WWWForm();
		requestForm.AddField("adjutantid", currentAdjutant);

		// The reply is routed to GameManager.Instance as handler, not to this popup.
		NetworkManager.Instance.SendPacketToGameServer(GameManager.Instance, "set_first_adjutant", requestForm, true );
	}
}
