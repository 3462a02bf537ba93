/*
 * One option in the sort dropdown. Init sets its highlight sprite and caption from the
 * inspector-set itemid, and a click reports that itemid back to the box.
 */
using UnityEngine;

public class FriendPopupSortOrderBoxItem : MonoBehaviour
{
	public int itemid;
	bool selected = false;
	FriendPopupSortOrderBox parentBox;

	public UISprite spItemBg;
	public UILabel spItemLabel;

	// Use this for initialization
	public void Init(FriendPopupSortOrderBox _parentBox, bool _selected)
	{
		parentBox = _parentBox;
		selected = _selected;

		if (selected)
		{
			spItemBg.spriteName = "adjutant_skillset_labnt2";
		}
		else
		{
			spItemBg.spriteName = "adjutant_skillset_labnt1";
		}

		if (itemid == 1)
		{
			spItemLabel.text = "[ffffff]획득순[-]";
		}
		else if (itemid == 2)
		{
			spItemLabel.text = "[9eafb5]등급순[-]";
		}
	}
	
	public void OnClick()
	{
		// Clicks before Init are ignored, because parentBox is still null.
		if (parentBox != null)
		{
			parentBox.SetItem(itemid);
		}
	}
}
