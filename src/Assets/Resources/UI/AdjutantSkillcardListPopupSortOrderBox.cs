/*
 * Drop-down for choosing the skill card sort order. Init maps the saved sorting string to one of
 * three items. SetItem is reached from Init or from an item's click: it updates the label and item
 * highlights, closes the list, saves the choice to PlayerPrefs under SkillcardSortingMethod and
 * passes it to the parent popup's SetSortOrder.
 */
using UnityEngine;
using System;

public class AdjutantSkillcardListPopupSortOrderBox : MonoBehaviour 
{
	public UISprite spDownBtn;
	public UILabel spCurrentLabel;

	public GameObject objListBg;
	public AdjutantSkillcardListPopupSortOrderBoxItem item01;
	public AdjutantSkillcardListPopupSortOrderBoxItem item02;
	public AdjutantSkillcardListPopupSortOrderBoxItem item03;

	private AdjutantSkillcardListPopup parentPopup;
	public int selected_index = 1;

	public void Init(AdjutantSkillcardListPopup _parentPopup, string sorting)
	{
		parentPopup = _parentPopup;

		// Unknown or empty strings fall back to item 1. Because every branch goes through SetItem,
		// Init also rewrites PlayerPrefs and asks the parent to re-sort.
		if(sorting == "bytime")
		{
			SetItem(1);
		}
		else if(sorting == "byclass")
		{
			SetItem(2);
		}
		else if(sorting == "byreverseclass")
		{
			SetItem(3);
		}
		else
		{
			SetItem(1);
		}
	}

	public void SetItem(int itemid)
	{
		selected_index = itemid;
		if(itemid == 1)
		{
			spCurrentLabel.text = "획득순";
			item01.Init(this, true);
			item02.Init(this, false);
			item03.Init(this, false);
		}
		else if(itemid == 2)
		{
			spCurrentLabel.text = "등급순";
			item01.Init(this, false);
			item02.Init(this, true);
			item03.Init(this, false);
		}
		else
		{
			spCurrentLabel.text = "역등급순";
			item01.Init(this, false);
			item02.Init(this, false);
			item03.Init(this, true);
		}
		objListBg.SetActive(false);

		string strPlayerPrefsKey = String.Format("SkillcardSortingMethod");
		string sorting = "bytime";
		if(itemid == 1)
		{
			sorting = "bytime";
		}
		else if(itemid == 2)
		{
			sorting = "byclass";
		}
		else if(itemid == 3)
		{
			sorting = "byreverseclass";
		}
		else
		{
			sorting = "bytime";
		}

		PlayerPrefs.SetString(strPlayerPrefsKey, sorting);
		PlayerPrefs.Save();

		if(parentPopup != null)
		{
			parentPopup.SetSortOrder(sorting);
		}
	}

	public void OnClick()
	{
		// Clicking the box toggles the item list; picking an item closes it again in SetItem.
		objListBg.SetActive(!objListBg.activeSelf);
	}

	public void CloseItems()
	{
		objListBg.SetActive(false);
	}
}
