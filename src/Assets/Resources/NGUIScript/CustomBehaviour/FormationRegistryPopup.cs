/*
 * Modal list of formations that lets the user pick a favourite for a PopupAttackEntry. Refresh
 * lays out FormationItem tiles for the current category in a four-column grid, reusing existing
 * tiles and creating new ones as needed. It then updates the usable/shown count and the entry's
 * NEW mark. Picking a tile stores its id in PlayerPrefs, closes the popup and refreshes the entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormationRegistryPopup : PopupModal
{
	private PopupAttackEntry popupAttackEntry;

	private string cate = "all";

	private bool want_reset_position = true;

	public void Init(PopupAttackEntry _popupAttackEntry)
	{
		InitModal(_popupAttackEntry);

		popupAttackEntry = _popupAttackEntry;

		Refresh();

		if (IsShow())
		{

		}
		else
		{
			Show();
		}
	}

	/// <summary>
	/// Tile position: x = -280 + 187 * column and y = 20 - 203 * row, four per row. For example,
	/// the sixth tile (itemCount 5) lands at (-93, -183).
	/// </summary>
	public void Refresh()
	{
		TabButton[] tabbuttons = trContext.Find("TabButtonGroup").GetComponentsInChildren<TabButton>(true);
		for (int i = 0, count = tabbuttons.Length; i < count; i++)
		{
			tabbuttons[i].Init();
		}

		UIScrollView svFormationList = trContext.Find("FormationScrollView").GetComponent<UIScrollView>();

		FormationItem[] items = svFormationList.transform.GetComponentsInChildren<FormationItem>(true);
		int usableFormationCount = 0;
		int showFormationCount = 0;
		int itemCount = 0;
		int paddingY = 0;
		foreach (KeyValuePair<int, FormationInfo> kvp in GameManager.Instance.formationInfos)
		{
			FormationInfo fi = kvp.Value;

			if ((cate != "all") && (fi.type != cate))
				continue;

			FormationItem item;
			if (itemCount < items.Length)
			{
				item = items[itemCount];
				item.gameObject.SetActive(true);
				item.transform.localPosition = new Vector3(-280 + 187 * (itemCount % 4), 20 + (-203 * (itemCount / 4)), 0);
				// Counts only reused tiles, so the loop below hides the reused tiles that this
				// category did not fill.
				showFormationCount++;
			}
			else
			{
				GameObject formationItem = ResourceManager.Instance.CreateObject("UI", "FormationItem", svFormationList.gameObject);
				formationItem.transform.localPosition = new Vector3(-280 + 187 * (itemCount % 4), 20 + (-203 * (itemCount / 4)), 0);

				item = formationItem.GetComponent<FormationItem>();
			}
			// Keeps the value for the last tile's row, which moves the dummy background so the
			// scroll bounds reach the bottom row.
			paddingY = 50 + (-228 * (itemCount / 4));
			item.Init(fi);

			itemCount++;

			if (GenericSingleton<UserInfo>.Instance.formationsData.ContainsKey(fi.formationid))
			{
				if (GenericSingleton<UserInfo>.Instance.formationsData[fi.formationid].usable)
				{
					usableFormationCount++;
				}
			}
		}

		for (int i = showFormationCount; i < items.Length; i++)
		{
			items[i].gameObject.SetActive(false);
		}

		// Only a first open or a tab change scrolls back to the top. Other refreshes keep the
		// scroll position.
		if (want_reset_position)
		{
			svFormationList.transform.Find("dummyPaddingBg").localPosition = new Vector3(0, paddingY, 0);

			svFormationList.ResetPosition();

			want_reset_position = false;
		}
		trContext.Find("TitleLabel").Find("Count").GetComponent<UILabel>().text =
			string.Format("( [00f0ff]{0}[-] / {1} )", usableFormationCount, itemCount);

		popupAttackEntry.RefreshFormationNewMark();
	}

	public void SelectTabButton(int _tabId)
	{
		// Unknown tab ids keep the previous category.
		if (_tabId == 1) cate = "all";
		else if (_tabId == 2) cate = "triangle";
		else if (_tabId == 3) cate = "inverse";
		else if (_tabId == 4) cate = "horizontal";
		else if (_tabId == 5) cate = "vertical";
		want_reset_position = true;

		Init(popupAttackEntry);
	}

	public void RegisterFormationFavorite(int formationid)
	{
		// Ids of 0 or less are ignored.
		if (formationid > 0)
		{
			string textj = string.Format("SelectedFormationId");
			PlayerPrefs.SetInt(textj, formationid);
			PlayerPrefs.Save();

			OnClose();

			if (popupAttackEntry != null)
			{
				popupAttackEntry.Refresh(false);
			}
		}
	}
}
