/*
 * Fills one card entry in the skill card list and opens that card's details on click. Init stores
 * the card and equip details plus the adjutant being edited, drives the AdjutantSkillcard display,
 * picks the button background sprites and shows the used and new markers. OnClick opens
 * AdjutantSkillcardInfoPopup with everything Init stored, so Init must run before a click is
 * useful.
 */
using UnityEngine;

public class AdjutantSkillcardListPopupItem : MonoBehaviour
{
	public AdjutantSkillcard adjutantSkillcard;
	public UIButton btnBg;
	public UISprite spUsed;
	public UISprite spNew;

	public int skillcardno;
	public int skillcardid;
	public int skillcardclass;
	public int equipped_adjutantid;
	public int equipped_adjutantslot;

	public int selected_adjutant;
	public int selected_adjutant_slot;
	public int selected_adjutant_level;
	/// <summary>
	/// Passed through to the info popup on click; Init overwrites this default.
	/// </summary>
	string cate = "enhance";

	public void Init(int _skillcardno, int _skillcardid, int _skillcardclass, int _equipped_adjutantid, int _equipped_adjutantslot, string _cate, int _selected_adjutant, int _selected_adjutant_slot, bool _is_new)
	{
		skillcardno = _skillcardno;
		skillcardid = _skillcardid;
		skillcardclass = _skillcardclass;
		equipped_adjutantid = _equipped_adjutantid;
		equipped_adjutantslot = _equipped_adjutantslot;

		selected_adjutant = _selected_adjutant;
		selected_adjutant_slot = _selected_adjutant_slot;
		// The edited adjutant's level is read from UserInfo; an id the user does not own, such as
		// 0, gives level 0.
		if(GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(selected_adjutant))
		{
			UserAdjutantData userAdjutantData = GenericSingleton<UserInfo>.Instance.adjutantsData[selected_adjutant];
			selected_adjutant_level = userAdjutantData.levelno;
		}
		else
		{
			selected_adjutant_level = 0;
		}

		cate = _cate;
		adjutantSkillcard.Init(skillcardid, skillcardclass, 0, 0);

		// Card ids under 100 always get the basic background whatever their class. Above that,
		// classes 5, 4 and 3 each have their own set and every other class falls to the c set,
		// with pressed and hover sharing the 3-suffixed sprite.
		if(skillcardid < 100)
		{
			btnBg.normalSprite = "adjutant_skillcard-basic";
			btnBg.pressedSprite = "adjutant_skillcard-basic3";
			btnBg.hoverSprite = "adjutant_skillcard-basic3";
		}
		else if(skillcardclass == 5)
		{
			btnBg.normalSprite = "adjutant_skillcard-s";
			btnBg.pressedSprite = "adjutant_skillcard-s3";
			btnBg.hoverSprite = "adjutant_skillcard-s3";
		}
		else if(skillcardclass == 4)
		{
			btnBg.normalSprite = "adjutant_skillcard-a";
			btnBg.pressedSprite = "adjutant_skillcard-a3";
			btnBg.hoverSprite = "adjutant_skillcard-a3";
		}
		else if(skillcardclass == 3)
		{
			btnBg.normalSprite = "adjutant_skillcard-b";
			btnBg.pressedSprite = "adjutant_skillcard-b3";
			btnBg.hoverSprite = "adjutant_skillcard-b3";
		}
		else
		{
			btnBg.normalSprite = "adjutant_skillcardc";
			btnBg.pressedSprite = "adjutant_skillcardc3";
			btnBg.hoverSprite = "adjutant_skillcardc3";
		}

		// Any positive equipping adjutant id marks the card as in use.
		if(equipped_adjutantid > 0)
		{
			spUsed.gameObject.SetActive(true);
		}
		else
		{
			spUsed.gameObject.SetActive(false);
		}

		// The new marker is optional on the prefab, so it is only toggled when present.
		if(spNew != null)
		{
			spNew.gameObject.SetActive(_is_new);
		}
	}

	public void OnClick()
	{
		// An id of 0 or less means there is no card, so no popup opens.
		if(skillcardid > 0)
		{
			GameObject popupObject = UIManager.Instance.GetInstantPanelPopup("UI", "AdjutantSkillcardInfoPopup", true);
			if(popupObject != null)
			{
				popupObject.SetActive(true);
				AdjutantSkillcardInfoPopup popup = popupObject.GetComponent<AdjutantSkillcardInfoPopup>();
				popup.Init(skillcardno, skillcardid, skillcardclass, equipped_adjutantid, equipped_adjutantslot, 0, 0, cate, selected_adjutant, selected_adjutant_slot, selected_adjutant_level);
			}
		}
	}
}
