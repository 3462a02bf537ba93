/*
 * Shows one skill card in a slot of the skill card list popup. It looks the card up by its
 * user-owned number in UserInfo, then by its card id in GameManager's card table, and uses both to
 * pick the border, icon atlas, icon, class and role sprites. SetSelected toggles the selection
 * background. A click reports slotid to the AdjutantSkillcardListPopup two levels up the
 * hierarchy.
 */
using UnityEngine;
using System;

public class AdjutantSkillcardListPopupCompositeSlot : MonoBehaviour 
{
	public int slotid;
	public int skillcardno;
	public bool selected;
	public UISprite spBorder;
	public UISprite spIcon;
	public UISprite spClass;
	public UISprite spRole;
	public UISprite spSelectionBg;

	/// <summary>
	/// Keeps selected and the selection background in step; the background is optional, so a slot
	/// without one only records the flag.
	/// </summary>
	public void SetSelected(bool _selected)
	{
		selected = _selected;

		if(spSelectionBg != null)
		{
			spSelectionBg.gameObject.SetActive(selected);
		}
	}

	public void SetSkillcardNo(int _skillcardno)
	{
		skillcardno = _skillcardno;
		// A number of zero or less marks an empty slot and hides border and icon; a positive
		// number whose user data or card info is missing leaves every sprite as it was.
		if(skillcardno > 0)
		{
			if(GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData.ContainsKey(skillcardno))
			{
				UserAdjutantSkillcardData adjutantSkillcardData = GenericSingleton<UserInfo>.Instance.adjutantSkillcardsData[skillcardno];
				
				if(GameManager.Instance.adjutantSkillcardInfos.ContainsKey(adjutantSkillcardData.skillcardid))
				{
					AdjutantSkillcardInfo adjutantskillcardInfo = GameManager.Instance.adjutantSkillcardInfos[adjutantSkillcardData.skillcardid];
					
					spBorder.gameObject.SetActive (true);
					spBorder.spriteName = GetSkillIconBgName(adjutantSkillcardData.skillcardclass);
					
					spIcon.gameObject.SetActive(true);
					
					// Icons are split across three atlases by card id: id 245 is under 300 and
					// loads AdjutantSkillCard2, and the sprite name below becomes card_245 (id 7
					// gives card_007).
					if(adjutantSkillcardData.skillcardid < 200)
						ResourceManager.Instance.SetSpriteAtlas("AdjutantSkillCard", spIcon, false);
					else if(adjutantSkillcardData.skillcardid < 300)
						ResourceManager.Instance.SetSpriteAtlas("AdjutantSkillCard2", spIcon, false);
					else
						ResourceManager.Instance.SetSpriteAtlas("AdjutantSkillCard3", spIcon, false);
					
					spIcon.spriteName = String.Format("card_{0:000}", adjutantSkillcardData.skillcardid);
					spClass.spriteName = GetSkillClassIconName(adjutantSkillcardData.skillcardclass);
					
					spRole.spriteName = "adjutant_icon-" + adjutantskillcardInfo.role_type;
					// The role char is appended as written, so 'A' gives adjutant_icon-A, which is
					// then lowercased to adjutant_icon-a.
					spRole.spriteName = spRole.spriteName.ToLower();
				}
			}
		}
		else
		{
			spBorder.gameObject.SetActive (false);
			spIcon.gameObject.SetActive(false);
		}
	}

	public void OnClick()
	{
		// Relies on the slot sitting two transforms below the popup; moving it elsewhere in the
		// hierarchy makes GetComponent return null here.
		transform.parent.parent.GetComponent<AdjutantSkillcardListPopup>().SetSelectedSlot(slotid);
	}

	/// <summary>
	/// Classes 5, 4 and 3 each have their own border; every other value, including 0 and anything
	/// above 5, falls to the c border.
	/// </summary>
	public string GetSkillIconBgName(int _class)
	{
		if(_class == 5)
		{
			return "adjutant_skillicons";
		}
		else if(_class == 4)
		{
			return "adjutant_skillicona";
		}	
		else if(_class == 3)
		{
			return "adjutant_skilliconb";
		}
		else
		{
			return "adjutant_skilliconc";
		}
	}

	/// <summary>
	/// Same mapping as the border plus its own icon for class 2, so only 1, 0, negatives and values
	/// above 5 reach the d icon.
	/// </summary>
	public string GetSkillClassIconName(int _class)
	{
		if(_class == 5)
		{
			return "adjutant_skillclass-s";
		}
		else if(_class == 4)
		{
			return "adjutant_skillclass-a";
		}	
		else if(_class == 3)
		{
			return "adjutant_skillclass-b";
		}	
		else if(_class == 2)
		{
			return "adjutant_skillclass-c";
		}	
		else
		{
			return "adjutant_skillclass-d";
		}
	}
}
