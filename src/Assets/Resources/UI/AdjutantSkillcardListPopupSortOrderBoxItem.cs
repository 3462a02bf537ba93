/*
 * One option in the sort-order drop-down: Init sets its background and label colour to show
 * whether it is the current choice, and a click hands its inspector-set itemid back to the owning
 * box.
 */
using UnityEngine;

public class AdjutantSkillcardListPopupSortOrderBoxItem : MonoBehaviour 
{
	public int itemid;
	public UISprite spItemBg;
	public UILabel spItemLabel;
	private bool selected;
	private AdjutantSkillcardListPopupSortOrderBox parentBox;

	public void Init(AdjutantSkillcardListPopupSortOrderBox _parentBox, bool _selected)
	{
		parentBox = _parentBox;
		selected = _selected;

		string strColor = "ffffff";
		if(selected)
		{
			spItemBg.spriteName = "adjutant_skillset_labnt2";
			strColor = "ffffff";
		}
		else
		{
			spItemBg.spriteName = "adjutant_skillset_labnt1";
			strColor = "9faeb3";
		}

		// The [rrggbb]...[-] pair is an NGUI colour tag, white when selected and grey otherwise;
		// an itemid outside 1 to 3 keeps its old label text.
		if(itemid == 1)
		{
			spItemLabel.text = "[" + strColor + "]획득순[-]";
		}
		else if(itemid == 2)
		{
			spItemLabel.text = "[" + strColor + "]등급순[-]";
		}
		else if(itemid == 3)
		{
			spItemLabel.text = "[" + strColor + "]역등급순[-]";
		}
	}
	
	public void OnClick()
	{
		// Before Init runs parentBox is null, so a click does nothing.
		if(parentBox != null)
		{
			parentBox.SetItem(itemid);
		}
	}
}
