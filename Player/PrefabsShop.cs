// The start: what the prefab files of the shop, quest, message, coupon and recommender popups hold beyond wired
// fields: the shop's category buttons, scroll views nested as the code climbs to its popup, panels on scroll views,
// the report panel's children found by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Boot
	{
		static readonly bool shop = Values(new Dictionary<string, Action<GameObject>>
		{
			{ "PopupShop", go => {
				var popup = go.GetComponent<PopupShop>();
				foreach (string cate in new[] { "starcredit", "resource", "adjutant", "defense", "skillcard", "etc" })
				{
					var category = Child(popup.objContextCatePage, "Category_" + cate).AddComponent<ShopCategory>();
					category.category = cate;
					EngineHost.FillWiredFields(category, 3);
				}
			} },
			// QuestPopupQuestPanel sends its order to transform.parent.parent.parent: the popup above its scroll view's frame
			{ "QuestPopup", go => go.GetComponent<QuestPopup>().svScrollView.transform.parent = go.GetComponent<QuestPopup>().trContext },
			{ "MessagePopup", go => {
				var popup = go.GetComponent<MessagePopup>();
				foreach (var sv in new[] { popup.svDefenseReportScrollView, popup.svAttackReportScrollView, popup.svMessageScrollView, popup.svMissionScrollView })
					sv.gameObject.AddComponent<UIPanel>();
			} },
			{ "MessagePopupReportPanel", go => { Child(go, "AttackerShips"); Child(Child(go, "Nickname"), "Info"); } },
		});
	}
}
