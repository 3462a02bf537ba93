// The start: what the planet popups' prefab files hold beyond wired fields — the building list's place under the context,
// the research tree (categories, items, relations, project slots, requirement slots) and the shipyard's build queues and
// specialization icons.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Boot
	{
		static readonly bool planet = Values(new Dictionary<string, Action<GameObject>>
		{
			{ "PopupBuild", go => { var p = go.GetComponent<PopupBuild>(); p.scrollView.transform.parent = p.trContext; } },
			{ "PopupBuildItem", go => { var p = go.GetComponent<PopupBuildItem>(); p.lbUpgradingTimer.transform.parent = p.spUpgrading.transform; } },
			{ "PopupResearch", ResearchTree },
			{ "PopupResearchItemResearchModal", go =>
				{
					var m = go.GetComponent<PopupResearchItemResearchModal>();
					for (int i = 1; i <= 4; i++) PlanetPart<RequiredItemSlot>(m.trRequiredResearchItemBg.gameObject, "RequiredItemSlot" + i).slotIndex = i;
				} },
			{ "PopupShipyard", go =>
				{
					var p = go.GetComponent<PopupShipyard>();
					for (int i = 0; i < 5; i++) PlanetPart<ShipBuildQueue>(p.trBuildWindow.gameObject, "ShipBuildQueue" + (i + 1)).queueno = i;
					var icons = new[] { p.shipyardSpecializationIcon11, p.shipyardSpecializationIcon21, p.shipyardSpecializationIcon22, p.shipyardSpecializationIcon31, p.shipyardSpecializationIcon32 };
					int[] ids = { 11, 21, 22, 31, 32 };
					for (int i = 0; i < icons.Length; i++)
					{
						if (icons[i].popupShipyard != null) UnityEngine.Object.Destroy(icons[i].popupShipyard.gameObject);
						icons[i].popupShipyard = p;
						icons[i].specialization_id = ids[i];
					}
				} },
		});

		// The research tree: the category page, one page per category with its items (named Item<research id>) and the
		// lines between them, and the project slots (outside the pages, which the popup switches).
		static readonly (int cate, int[] ids, (int parent, int child)[] lines)[] researchPages =
		{
			(1, new[] { 101, 102, 103 }, new[] { (101, 102), (101, 103) }),
			(100, new[] { 10111, 10211, 10221, 10311, 10611, 10621, 10631, 10632 }, new[] { (10211, 10221), (10611, 10621), (10621, 10631), (10621, 10632) }),
		};

		static void ResearchTree(GameObject go)
		{
			Transform context = go.GetComponent<PopupResearch>().trContext;
			GameObject categories = Child(context.gameObject, "CatagoryScrollView");
			categories.AddComponent<UIPanel>();
			foreach (int cate in new[] { 1, 100, 7, 8 }) Child(categories, "Category" + cate).AddComponent<ResearchCategory>().category = cate;
			foreach (var page in researchPages)
			{
				GameObject panel = Child(context.gameObject, "ResearchScrollViewCate" + page.cate);
				panel.AddComponent<UIPanel>();
				foreach (int id in page.ids)
				{
					GameObject item = Child(panel, "Item" + id);
					item.AddComponent<UISprite>();
					item.AddComponent<UIButton>();
					item.AddComponent<Item>().researchId = id;
					foreach (string s in new[] { "Icon", "Researching" }) Child(item, s).AddComponent<UISprite>();
					foreach (string l in new[] { "Name", "NameDisabled", "Level" }) Child(item, l).AddComponent<UILabel>();
				}
				foreach (var line in page.lines)
				{
					GameObject relation = Child(panel, "Line" + line.parent + "_" + line.child);
					relation.AddComponent<ItemRelation>().parentResearchId = line.parent;
					Child(relation, "Enabled");
					Child(relation, "Disabled");
				}
			}
			GameObject projects = Child(context.gameObject, "Projects");
			for (int q = 1; q <= 3; q++) PlanetPart<ResearchProject>(projects, "ResearchProject" + q).queueid = q;
		}

		// A child carrying a component whose own fields the prefab wires.
		static T PlanetPart<T>(GameObject parent, string name) where T : Component
		{
			T c = Child(parent, name).AddComponent<T>();
			EngineHost.FillWiredFields(c, 3);
			return c;
		}
	}
}
