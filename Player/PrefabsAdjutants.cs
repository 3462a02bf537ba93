// The start: what the adjutant and skill-card popups' prefab files hold beyond wired fields: the lists the code finds
// by name, the tab buttons and their receiver, the sort items' and composite slots' numbers, the card reveal's timings.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Boot
	{
		static readonly bool adjutants = Values(new Dictionary<string, Action<GameObject>>
		{
			{ "PopupAdjutant", go =>
				{
					PopupAdjutant p = go.GetComponent<PopupAdjutant>();
					p.objContextManagePage = Child(p.trContext.gameObject, "ManagePage");
					Child(p.objContextManagePage, "ScrollView").AddComponent<UIScrollView>();
				} },
			{ "AdjutantSkillcardListPopup", go =>
				{
					AdjutantSkillcardListPopup p = go.GetComponent<AdjutantSkillcardListPopup>();
					ScrollList(p.svFullScrollView.gameObject, p.objFullScrollBg);
					ScrollList(p.svRightScrollView.gameObject, p.objRightScrollBg);
					GameObject tabs = Child(go, "Tabs");
					string[] names = { "카드 도감", "카드 강화", "카드 조합", "카드 수집" };
					for (int i = 1; i <= names.Length; i++)
					{
						GameObject tab = Child(tabs, "Tab" + i);
						tab.AddComponent<UIButton>();
						Child(tab, "Label").AddComponent<UILabel>();
						TabButton t = tab.AddComponent<TabButton>();
						t.labelString = names[i - 1];
						t.eventReceiver = go;
						t.eventid = i;
					}
					p.sortOrderBox.item01.itemid = 1;
					p.sortOrderBox.item02.itemid = 2;
					p.sortOrderBox.item03.itemid = 3;
					CompositeSlots(p.objEnhanceBg, 2);
					CompositeSlots(p.objCompositeBg, 6);
				} },
			{ "AdjutantAcquireSkillcardPopup", go =>
				{
					AdjutantAcquireSkillcardPopup p = go.GetComponent<AdjutantAcquireSkillcardPopup>();
					p.showSkillCardTime = 0.8f;
					p.startResultAnimationTime = 1.2f;
					p.skipTime = 0.5f;
				} },
		});

		// A scroll view inside its background page, with its panel and the padding widget that marks the end of the list.
		static void ScrollList(GameObject view, GameObject page)
		{
			view.transform.parent = page.transform;
			view.AddComponent<UIPanel>();
			Child(view, "dummyPaddingBg").AddComponent<UISprite>();
		}

		// The material slots of the enhance (2) and combine (6) pages, numbered from 0.
		static void CompositeSlots(GameObject page, int count)
		{
			for (int i = 0; i < count; i++)
			{
				AdjutantSkillcardListPopupCompositeSlot slot = Child(page, "Slot" + i).AddComponent<AdjutantSkillcardListPopupCompositeSlot>();
				slot.slotid = i;
				EngineHost.FillWiredFields(slot, 2);
			}
		}
	}
}
