/*
 * Drives the friend popup's two-choice sort dropdown. Init maps a saved sort string to an item,
 * and SetItem, which item clicks also reach, updates the highlight and caption, closes the list,
 * stores the choice in PlayerPrefs and forwards it to the parent popup.
 */
using UnityEngine;

public class FriendPopupSortOrderBox : MonoBehaviour
{
	public UISprite spDownBtn;
	public UILabel spCurrentLabel;
	public GameObject objListBg;
	public FriendPopupSortOrderBoxItem item01;
	public FriendPopupSortOrderBoxItem item02;

	FriendPopup parentPopup;
	public int selected_index = 1;

	public void Init(FriendPopup _parentPopup, string sorting)
	{
		parentPopup = _parentPopup;

		// Any string other than "byclass", including null, falls back to item 1.
		if (sorting == "bytime")
		{
			SetItem(1);
		}
		else if (sorting == "byclass")
		{
			SetItem(2);
		}
		else
		{
			SetItem(1);
		}
	}

	public void SetItem(int itemid)
	{
		selected_index = itemid;

		if (itemid == 1)
		{
			spCurrentLabel.text = "획득순";

			item01.Init(this, true);
			item02.Init(this, false);
		}
		else
		{
			spCurrentLabel.text = "등급순";

			item01.Init(this, false);
			item02.Init(this, true);
		}

        objListBg.SetActive(false);

		string sort_key = string.Format("FriendSortingMethod");
		string sort_value = "bytime";
		if (itemid == 1)
		{
			sort_value = "bytime";
		}
		else if (itemid == 2)
		{
			sort_value = "byclass";
		}
		else
		{
			sort_value = "bytime";
		}
		PlayerPrefs.SetString(sort_key, sort_value);
		PlayerPrefs.Save();

		// Because Init goes through SetItem, the parent's SetSortOrder also runs during Init
		// whenever a parent was passed.
		if (parentPopup != null)
		{
			parentPopup.SetSortOrder(sort_value);
		}
	}

	public void OnClick()
	{
		objListBg.SetActive(!objListBg.activeSelf);
	}

    public void CloseItems()
    {
        objListBg.SetActive(false);
    }
}
