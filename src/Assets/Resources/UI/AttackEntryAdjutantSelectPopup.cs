/*
 * Builds the adjutant picker for an attack entry and records the choice. Init restores the last
 * chosen adjutant from PlayerPrefs and fills the rows under the ScrollView child. The saved
 * adjutant comes first if still owned, then every other owned adjutant, then one empty row.
 * Existing rows are reused and new ones are created from the prefab when they run out.
 * SelectAdjutant saves the choice and asks PopupAttackEntry to search for an enemy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AttackEntryAdjutantSelectPopup : MonoBehaviour 
{
	PopupAttackEntry popupAttackEntry;
	int adjutant_id;
	bool wait_for_searching;

	public void Init(PopupAttackEntry _popupAttackEntry)
	{
		popupAttackEntry = _popupAttackEntry;

		string mapAdjutantKey = String.Format("AttackEntry_AdjutantId");
		if(PlayerPrefs.HasKey(mapAdjutantKey))
		{
			adjutant_id = PlayerPrefs.GetInt(mapAdjutantKey);

			// A saved id the user no longer owns is treated as no selection.
			if(!GenericSingleton<UserInfo>.Instance.adjutantsData.ContainsKey(adjutant_id))
			{
				adjutant_id = 0;
			}
		}
		else
		{
			adjutant_id = 0;
		}

		// Cleared on every Init, so each opening accepts a selection again.
		wait_for_searching = false;

		Transform preScrollView = transform.Find("ScrollView");
		if(preScrollView != null)
		{
			AttackEntryAdjutantSelectItem[] children = preScrollView.GetComponentsInChildren<AttackEntryAdjutantSelectItem>(true);
			int idx = 0;

			// With no saved choice, rows follow the dictionary's order. With one, the saved
			// adjutant takes row 0 and is skipped in the loop so it is not listed twice: owning 3,
			// 5 and 8 with 5 saved gives 5 first, then the other two, then the empty row.
			if(adjutant_id == 0)
			{
				foreach(KeyValuePair<int, UserAdjutantData> adjutantData in GenericSingleton<UserInfo>.Instance.adjutantsData)
				{
					if(idx < children.Length)
					{
						children[idx].Init(idx, adjutantData.Value.adjutantid);
					}
					else
					{
						GameObject o = ResourceManager.Instance.CreateObject("UI", "AttackEntryAdjutantSelectItem", preScrollView.gameObject, false);
						AttackEntryAdjutantSelectItem newitem = o.GetComponent<AttackEntryAdjutantSelectItem>();
						newitem.Init(idx, adjutantData.Value.adjutantid);
					}
					idx++;
				}
			}
			else
			{
				if(idx < children.Length)
				{
					children[idx].Init(idx, adjutant_id);
				}
				else
				{
					GameObject o = ResourceManager.Instance.CreateObject("UI", "AttackEntryAdjutantSelectItem", preScrollView.gameObject, false);
					AttackEntryAdjutantSelectItem newitem = o.GetComponent<AttackEntryAdjutantSelectItem>();
					newitem.Init(idx, adjutant_id);
				}
				idx++;
				
				foreach(KeyValuePair<int, UserAdjutantData> adjutantData in GenericSingleton<UserInfo>.Instance.adjutantsData)
				{
					if(adjutant_id != adjutantData.Value.adjutantid)
					{
						if(idx < children.Length)
						{
							children[idx].Init(idx, adjutantData.Value.adjutantid);
						}
						else
						{
							GameObject o = ResourceManager.Instance.CreateObject("UI", "AttackEntryAdjutantSelectItem", preScrollView.gameObject, false);
							AttackEntryAdjutantSelectItem newitem = o.GetComponent<AttackEntryAdjutantSelectItem>();
							newitem.Init(idx, adjutantData.Value.adjutantid);
						}
						idx++;
					}
				}
			}

			// The last row gets id 0, which the row's Init turns into the empty "no adjutant" row.
			if(idx < children.Length)
			{
				children[idx].Init(idx, 0);
			}
			else
			{
				GameObject o = ResourceManager.Instance.CreateObject("UI", "AttackEntryAdjutantSelectItem", preScrollView.gameObject, false);
				AttackEntryAdjutantSelectItem newitem = o.GetComponent<AttackEntryAdjutantSelectItem>();
				newitem.Init(idx, 0);
			}
			preScrollView.GetComponent<UIScrollView>().ResetPosition();
		}
	}

	public void SelectAdjutant(int _adjutant_id)
	{
		// Only the first selection after Init goes through; later clicks are ignored until Init
		// runs again.
		if(!wait_for_searching)
		{
			wait_for_searching = true;
			adjutant_id = _adjutant_id;

			string mapAdjutantKey = String.Format("AttackEntry_AdjutantId");
			// Saved under the same key Init reads, so the next opening lists this adjutant first;
			// a saved 0 restores as no selection.
			PlayerPrefs.SetInt(mapAdjutantKey, adjutant_id);
			PlayerPrefs.Save();

			if(popupAttackEntry != null)
			{
				popupAttackEntry.SearchEnemy();
			}
		}
	}
}
